// Stand-in for the SQL Server that holds the report requests, the error log and the FTP settings.
// It speaks TDS 7.4 on 127.0.0.1 without encryption, checks the one login it was started with,
// and answers the RPC requests that DBAction sends: the three report procedures and
// sp_executesql with GetFTPInformation's statement. Its tables live in a DataSet XML file,
// read at start and written back after each change.
// Start: mono SqlServerStub.exe PORT DATAFILE USER PASSWORD
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

public class SqlServerStub
{
    public const string RequestTable = "DW_REPORT_REQUEST";
    public const string ErrorLogTable = "DW_REPORT_ERROR_LOG";

    private static readonly string[] RequestColumns = { "OU_ID", "Batch_Id", "XML_INPUT_STRING", "REP_CATEGORY", "REPORT_FLAG", "REPORT_ID", "BATCH_STATUS", "SRC_COMPONENT", "REQUESTED_BY" };
    private static readonly string[] FTPColumns = { "FTPPATH", "DEFDESTPATH", "USERNAME", "PWD", "DESTPATH" };
    private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    private TcpListener _Listener;
    private string _DataFile, _User, _Password;

    /// <summary>
    /// The tables; lock it while reading or changing them.
    /// </summary>
    public DataSet Data = new DataSet("AVNReports");

    public static void Main(string[] args)
    {
        SqlServerStub objStub = new SqlServerStub(Convert.ToInt32(args[0]), args[1], args[2], args[3]);
        objStub.Start();
        Console.WriteLine("SQL Server stand-in on 127.0.0.1," + args[0] + ", data in " + args[1]);
        Thread.Sleep(Timeout.Infinite);
    }

    public SqlServerStub(int iPort, string sDataFile, string sUser, string sPassword)
    {
        _Listener = new TcpListener(IPAddress.Loopback, iPort);
        _DataFile = sDataFile;
        _User = sUser;
        _Password = sPassword;
    }

    public void Start()
    {
        Data.ReadXml(_DataFile);
        _Listener.Start();
        Thread thAccept = new Thread(() =>
        {
            while (true)
            {
                TcpClient objClient = _Listener.AcceptTcpClient();
                Thread thClient = new Thread(() => Serve(objClient));
                thClient.IsBackground = true;
                thClient.Start();
            }
        });
        thAccept.IsBackground = true;
        thAccept.Start();
    }

    /// <summary>
    /// Serves one connection until the client closes it; pooled connections stay open.
    /// </summary>
    private void Serve(TcpClient objClient)
    {
        using (objClient)
        {
            Stream stNet = objClient.GetStream();
            bool bLoggedIn = false;
            try
            {
                byte bType;
                byte[] bMessage;
                while ((bMessage = ReadMessage(stNet, out bType)) != null)
                {
                    if (bType == 0x12)
                    {
                        // Pre-login: version 15.0, encryption not supported.
                        Send(stNet, new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 0x02 });
                    }
                    else if (bType == 0x10)
                    {
                        bLoggedIn = Login(stNet, bMessage);
                        if (!bLoggedIn)
                        {
                            return;
                        }
                    }
                    else if (bType == 0x03 && bLoggedIn)
                    {
                        Send(stNet, Rpc(bMessage));
                    }
                    else
                    {
                        // SQL batches (type 1) and attention signals also end up here with error
                        // 40000, whereas SQL Server runs a batch and answers an attention with a
                        // DONE token carrying the attention flag.
                        Send(stNet, ErrorReply(40000, 16, "This server answers only the RPC requests of the report service.", 0xFD));
                    }
                }
            }
            catch (IOException)
            {
            }
        }
    }

    private bool Login(Stream stNet, byte[] bLogin)
    {
        // Only SQL logins are checked: a Windows-authentication login carries no user name and
        // fails here, while SQL Server can accept it.
        string sUser = Encoding.Unicode.GetString(bLogin, BitConverter.ToUInt16(bLogin, 40), BitConverter.ToUInt16(bLogin, 42) * 2);
        byte[] bPassword = new byte[BitConverter.ToUInt16(bLogin, 46) * 2];
        for (int i = 0; i < bPassword.Length; i++)
        {
            int iByte = bLogin[BitConverter.ToUInt16(bLogin, 44) + i] ^ 0xA5;
            bPassword[i] = (byte)(((iByte << 4) | (iByte >> 4)) & 0xFF);
        }
        string sDatabase = Encoding.Unicode.GetString(bLogin, BitConverter.ToUInt16(bLogin, 68), BitConverter.ToUInt16(bLogin, 70) * 2);
        if (sUser != _User || Encoding.Unicode.GetString(bPassword) != _Password)
        {
            Send(stNet, ErrorReply(18456, 14, "Login failed for user '" + sUser + "'.", 0xFD));
            return false;
        }
        TdsWriter twReply = new TdsWriter();
        // Any database name is accepted and echoed back, even one that does not exist, whereas SQL
        // Server refuses such a login with error 4060.
        twReply.EnvChange(1, Encoding.Unicode.GetBytes(sDatabase == "" ? Data.DataSetName : sDatabase), true);
        twReply.EnvChange(7, Collation, false);
        byte[] bName = Encoding.Unicode.GetBytes("SqlServerStub");
        twReply.Byte(0xAD);
        twReply.UShort(10 + bName.Length);
        twReply.Bytes(new byte[] { 0x01, 0x74, 0x00, 0x00, 0x04, (byte)(bName.Length / 2) });
        twReply.Bytes(bName);
        twReply.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
        twReply.Done(0xFD, 0, 0);
        Send(stNet, twReply.ToArray());
        return true;
    }

    /// <summary>
    /// Runs one RPC request and returns its reply tokens.
    /// </summary>
    private byte[] Rpc(byte[] bRequest)
    {
        try
        {
            return RunRpc(bRequest);
        }
        catch (Exception ex)
        {
            return ErrorReply(50000, 16, ex.Message, 0xFE);
        }
    }

    private byte[] RunRpc(byte[] bRequest)
    {
        TdsReader trRequest = new TdsReader(bRequest);
        trRequest.Position = (int)BitConverter.ToUInt32(bRequest, 0);
        int iNameLength = trRequest.UShort();
        // Of the procedure ids, only 10 (sp_executesql) is known. Any other id, such as that of
        // sp_prepare or sp_execute, becomes an unnamed procedure and gets error 2812, whereas SQL
        // Server would run it.
        string sProc = iNameLength == 0xFFFF ? (trRequest.UShort() == 10 ? "sp_executesql" : "") : trRequest.Text(iNameLength * 2, true);
        trRequest.UShort();
        Dictionary<string, string> dictParams = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        while (trRequest.Position < bRequest.Length)
        {
            string sName = trRequest.Text(trRequest.Byte() * 2, true);
            if (sName == "")
            {
                // sp_executesql's statement and parameter list come without names.
                sName = dictParams.Count == 0 ? "@stmt" : "@params";
            }
            // The status flags are skipped, so output parameters get no RETURNVALUE token, unlike
            // SQL Server. A parameter sent twice overwrites the earlier value instead of raising
            // an error.
            trRequest.Byte();
            dictParams[sName] = trRequest.Value();
        }

        TdsWriter twReply = new TdsWriter();
        List<string[]> lstFTP;
        lock (Data)
        {
            if (Same(sProc, "CMN_DW_Report_Fetch_Request_SP"))
            {
                twReply.Rows(RequestColumns, FetchRequests(dictParams));
            }
            else if (Same(sProc, "Cmn_DW_Report_Status_Update_Sp"))
            {
                UpdateStatus(dictParams);
                Data.WriteXml(_DataFile);
            }
            else if (Same(sProc, "Cmn_Dw_Report_Error_Log_Sp"))
            {
                DataRow drLog = Table(ErrorLogTable, dictParams.Keys.Select(k => k.TrimStart('@')).ToArray()).NewRow();
                foreach (KeyValuePair<string, string> kvParam in dictParams)
                {
                    drLog[kvParam.Key.TrimStart('@')] = kvParam.Value;
                }
                drLog.Table.Rows.Add(drLog);
                Data.WriteXml(_DataFile);
            }
            else if (sProc == "sp_executesql" && (lstFTP = FTPInformation(dictParams)) != null)
            {
                twReply.Rows(FTPColumns, lstFTP);
            }
            else
            {
                return ErrorReply(2812, 16, "Could not find stored procedure '" + sProc + "'.", 0xFE);
            }
        }
        // The return status is always 0, whereas SQL Server sends the value that the procedure
        // returned.
        twReply.Bytes(new byte[] { 0x79, 0, 0, 0, 0 });
        twReply.Done(0xFE, 0, 0);
        return twReply.ToArray();
    }

    /// <summary>
    /// CMN_DW_Report_Fetch_Request_SP: the requests in @Status, filtered by @Ou_Id, @Batch_id and
    /// @Report_Id unless they are absent or the placeholders -915 and ~#~.
    /// </summary>
    private List<string[]> FetchRequests(Dictionary<string, string> dictParams)
    {
        return Table(RequestTable, RequestColumns).Rows.Cast<DataRow>()
            .Where(r => Same(Field(r, "BATCH_STATUS"), dictParams["@Status"])
                && Matches(r, "OU_ID", dictParams, "@Ou_Id") && Matches(r, "Batch_Id", dictParams, "@Batch_id") && Matches(r, "REPORT_ID", dictParams, "@Report_Id"))
            .Select(r => RequestColumns.Select(c => Field(r, c)).ToArray()).ToList();
    }

    /// <summary>
    /// Cmn_DW_Report_Status_Update_Sp: the status, report id (unless -915) and error of the
    /// requests of @ou_id and @batch_id.
    /// </summary>
    private void UpdateStatus(Dictionary<string, string> dictParams)
    {
        DataTable dtRequests = Table(RequestTable, "ERROR_TYPE", "ERROR_ID", "ERROR_DESC");
        foreach (DataRow drRequest in dtRequests.Rows.Cast<DataRow>().Where(r => Same(Field(r, "OU_ID"), dictParams["@ou_id"]) && Same(Field(r, "Batch_Id"), dictParams["@batch_id"])))
        {
            drRequest["BATCH_STATUS"] = dictParams["@status"];
            if (dictParams["@report_id"] != "-915")
            {
                drRequest["REPORT_ID"] = dictParams["@report_id"];
            }
            drRequest["ERROR_TYPE"] = dictParams["@error_type"];
            drRequest["ERROR_ID"] = dictParams["@error_id"];
            drRequest["ERROR_DESC"] = dictParams["@error_desc"];
        }
    }

    /// <summary>
    /// GetFTPInformation's statement: the settings rows of the OU it names, left-joined with that
    /// OU's folder rows of @comp_name; null when the statement is another one.
    /// </summary>
    private List<string[]> FTPInformation(Dictionary<string, string> dictParams)
    {
        // The statement must match this pattern exactly, with the letter case and spacing as
        // written. Any other text ends in error 2812 for sp_executesql, while SQL Server would run
        // it.
        Match mOU = Regex.Match(dictParams["@stmt"] ?? "", @"from da_dfset_def_setting .* WHERE dfset_ouinstance = (-?\d+) AND ISNULL\(dffld_comp_name,@comp_name\) = @comp_name$", RegexOptions.Singleline);
        if (!mOU.Success || !dictParams.ContainsKey("@comp_name"))
        {
            return null;
        }
        string sComponent = dictParams["@comp_name"];
        DataTable dtFolders = Table("da_dffld_def_folder", "dffld_ouinstance", "dffld_comp_name", "dffld_dest_path");
        List<string[]> lstRows = new List<string[]>();
        foreach (DataRow drSetting in Table("da_dfset_def_setting", "dfset_ouinstance", "dfset_ftp_servername", "dfset_dest_path", "dfset_uploadusr_name", "dfset_uploadusr_pwd").Rows)
        {
            if (!Same(Field(drSetting, "dfset_ouinstance"), mOU.Groups[1].Value))
            {
                continue;
            }
            string sServer = Field(drSetting, "dfset_ftp_servername");
            string[] sSetting = { sServer == null ? null : "ftp://" + sServer, Field(drSetting, "dfset_dest_path"), Field(drSetting, "dfset_uploadusr_name"), Field(drSetting, "dfset_uploadusr_pwd"), null };
            List<DataRow> lstFolders = dtFolders.Rows.Cast<DataRow>()
                .Where(f => Same(Field(f, "dffld_ouinstance"), Field(drSetting, "dfset_ouinstance")) && Same(Field(f, "dffld_comp_name"), sComponent)).ToList();
            if (lstFolders.Count == 0)
            {
                lstRows.Add(sSetting);
            }
            foreach (DataRow drFolder in lstFolders)
            {
                lstRows.Add(sSetting.Take(4).Concat(new[] { Field(drFolder, "dffld_dest_path") }).ToArray());
            }
        }
        return lstRows;
    }

    /// <summary>
    /// The table, created with any of the columns it lacks.
    /// </summary>
    private DataTable Table(string sName, params string[] sColumns)
    {
        DataTable dtTable = Data.Tables[sName] ?? Data.Tables.Add(sName);
        foreach (string sColumn in sColumns.Where(c => !dtTable.Columns.Contains(c)))
        {
            dtTable.Columns.Add(sColumn);
        }
        return dtTable;
    }

    private static string Field(DataRow drRow, string sColumn)
    {
        return drRow.Table.Columns.Contains(sColumn) && !drRow.IsNull(sColumn) ? drRow[sColumn].ToString() : null;
    }

    private static bool Matches(DataRow drRow, string sColumn, Dictionary<string, string> dictParams, string sParam)
    {
        string sValue;
        return !dictParams.TryGetValue(sParam, out sValue) || sValue == null || sValue == "-915" || sValue == "~#~" || Same(Field(drRow, sColumn), sValue);
    }

    /// <summary>
    /// Equality as the server's case-insensitive collation compares; NULL equals nothing.
    /// </summary>
    private static bool Same(string sLeft, string sRight)
    {
        return sLeft != null && sRight != null && string.Equals(sLeft.TrimEnd(), sRight.TrimEnd(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// An error message followed by a DONE (0xFD) or DONEPROC (0xFE) token with the error flag.
    /// </summary>
    private static byte[] ErrorReply(int iNumber, int iClass, string sMessage, int iDoneToken)
    {
        TdsWriter twReply = new TdsWriter();
        twReply.Error(iNumber, iClass, sMessage);
        twReply.Done(iDoneToken, 0x0002, 0);
        return twReply.ToArray();
    }

    private static byte[] ReadMessage(Stream stNet, out byte bType)
    {
        MemoryStream msMessage = new MemoryStream();
        byte[] bHeader = new byte[8];
        bType = 0;
        do
        {
            if (!ReadFully(stNet, bHeader))
            {
                return null;
            }
            bType = bHeader[0];
            byte[] bPayload = new byte[((bHeader[2] << 8) | bHeader[3]) - 8];
            if (!ReadFully(stNet, bPayload))
            {
                return null;
            }
            msMessage.Write(bPayload, 0, bPayload.Length);
        } while ((bHeader[1] & 0x01) == 0);
        return msMessage.ToArray();
    }

    private static bool ReadFully(Stream stNet, byte[] bBuffer)
    {
        int iRead = 0, iCount;
        while (iRead < bBuffer.Length)
        {
            if ((iCount = stNet.Read(bBuffer, iRead, bBuffer.Length - iRead)) <= 0)
            {
                return false;
            }
            iRead += iCount;
        }
        return true;
    }

    /// <summary>
    /// Sends a reply message (type 4) in packets of at most 4096 bytes.
    /// </summary>
    private static void Send(Stream stNet, byte[] bMessage)
    {
        int iOffset = 0;
        byte bPacket = 1;
        do
        {
            // Packets are fixed at 4096 bytes and no packet-size change is sent, while SQL Server
            // uses the size negotiated at login. The header's session id also stays 0 rather than
            // the connection's SPID.
            int iCount = Math.Min(4088, bMessage.Length - iOffset);
            bool bLast = iOffset + iCount == bMessage.Length;
            byte[] bHeader = { 0x04, (byte)(bLast ? 1 : 0), (byte)((iCount + 8) >> 8), (byte)((iCount + 8) & 0xFF), 0, 0, bPacket++, 0 };
            stNet.Write(bHeader, 0, 8);
            stNet.Write(bMessage, iOffset, iCount);
            iOffset += iCount;
        } while (iOffset < bMessage.Length);
        stNet.Flush();
    }

    /// <summary>
    /// Builds reply tokens.
    /// </summary>
    private class TdsWriter
    {
        private MemoryStream _Stream = new MemoryStream();

        public void Byte(int iValue)
        {
            _Stream.WriteByte((byte)iValue);
        }

        public void UShort(int iValue)
        {
            Bytes(BitConverter.GetBytes((ushort)iValue));
        }

        public void Bytes(byte[] bValue)
        {
            _Stream.Write(bValue, 0, bValue.Length);
        }

        public void Error(int iNumber, int iClass, string sMessage)
        {
            byte[] bMessage = Encoding.Unicode.GetBytes(sMessage);
            Byte(0xAA);
            UShort(14 + bMessage.Length);
            Bytes(BitConverter.GetBytes(iNumber));
            Byte(1);
            Byte(iClass);
            UShort(sMessage.Length);
            Bytes(bMessage);
            Bytes(new byte[] { 0, 0, 1, 0, 0, 0 });
        }

        public void EnvChange(int iType, byte[] bNewValue, bool bUnicode)
        {
            Byte(0xE3);
            UShort(3 + bNewValue.Length);
            Byte(iType);
            Byte(bUnicode ? bNewValue.Length / 2 : bNewValue.Length);
            Bytes(bNewValue);
            Byte(0);
        }

        public void Done(int iToken, int iStatus, long lCount)
        {
            Byte(iToken);
            UShort(iStatus);
            UShort(0);
            Bytes(BitConverter.GetBytes(lCount));
        }

        /// <summary>
        /// A result set of nvarchar(4000) columns; a null value is sent as NULL.
        /// </summary>
        public void Rows(string[] sColumns, List<string[]> lstRows)
        {
            Byte(0x81);
            UShort(sColumns.Length);
            foreach (string sColumn in sColumns)
            {
                // Every column is declared nvarchar(4000), even one holding numbers, whereas SQL
                // Server describes each column with its own type.
                Bytes(new byte[] { 0, 0, 0, 0, 0x01, 0x00, 0xE7, 0x40, 0x1F });
                Bytes(Collation);
                Byte(sColumn.Length);
                Bytes(Encoding.Unicode.GetBytes(sColumn));
            }
            foreach (string[] sRow in lstRows)
            {
                Byte(0xD1);
                foreach (string sValue in sRow)
                {
                    UShort(sValue == null ? 0xFFFF : sValue.Length * 2);
                    Bytes(Encoding.Unicode.GetBytes(sValue ?? ""));
                }
            }
            Done(0xFF, 0x0010, lstRows.Count);
        }

        public byte[] ToArray()
        {
            return _Stream.ToArray();
        }
    }

    /// <summary>
    /// Reads RPC parameters: int, varchar and nvarchar values, each handed on as text.
    /// </summary>
    private class TdsReader
    {
        private byte[] _Data;
        public int Position;

        public TdsReader(byte[] bData)
        {
            _Data = bData;
        }

        public int Byte()
        {
            return _Data[Position++];
        }

        public int UShort()
        {
            Position += 2;
            return BitConverter.ToUInt16(_Data, Position - 2);
        }

        public string Text(int iBytes, bool bUnicode)
        {
            Position += iBytes;
            return (bUnicode ? Encoding.Unicode : Encoding.GetEncoding(28591)).GetString(_Data, Position - iBytes, iBytes);
        }

        /// <summary>
        /// The type info and value of one parameter; null for NULL.
        /// </summary>
        public string Value()
        {
            int iType = Byte();
            if (iType == 0x26 || iType == 0x38)
            {
                if (iType == 0x26)
                {
                    Byte();
                }
                int iLength = iType == 0x38 ? 4 : Byte();
                Position += iLength;
                return iLength == 0 ? null : (iLength == 8 ? BitConverter.ToInt64(_Data, Position - 8) : iLength == 4 ? BitConverter.ToInt32(_Data, Position - 4) : iLength == 2 ? BitConverter.ToInt16(_Data, Position - 2) : _Data[Position - 1]).ToString();
            }
            if (iType == 0xA7 || iType == 0xAF || iType == 0xE7 || iType == 0xEF)
            {
                bool bUnicode = iType == 0xE7 || iType == 0xEF;
                int iMaxLength = UShort();
                // The collation is skipped, so varchar text is decoded as Latin-1 whatever
                // collation was sent, while SQL Server decodes it with that collation's code page.
                Position += 5;
                if (iMaxLength != 0xFFFF)
                {
                    int iLength = UShort();
                    return iLength == 0xFFFF ? null : Text(iLength, bUnicode);
                }
                // A (max) value is sent in chunks.
                Position += 8;
                if (BitConverter.ToInt64(_Data, Position - 8) == -1)
                {
                    return null;
                }
                StringBuilder sbValue = new StringBuilder();
                for (int iChunk = BitConverter.ToInt32(_Data, Position); iChunk != 0; iChunk = BitConverter.ToInt32(_Data, Position))
                {
                    Position += 4;
                    sbValue.Append(Text(iChunk, bUnicode));
                }
                Position += 4;
                return sbValue.ToString();
            }
            // Other parameter types, such as bit, datetime or decimal, throw here and reach the
            // client as error 50000, while SQL Server accepts them.
            throw new NotSupportedException("Parameter type 0x" + iType.ToString("X2") + " is not supported.");
        }
    }
}

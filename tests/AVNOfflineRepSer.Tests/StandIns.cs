using System;
using System.Data;
using System.IO;
using Xunit;

/// <summary>
/// Starts the SQL Server and DW report service stand-ins, in this process, on the ports of the
/// shipped settings file, with a copy of the sample data less its requests.
/// </summary>
public class StandIns
{
    public static readonly IniFile Settings = new IniFile(Path.Combine(Environment.CurrentDirectory, "AVNOfflineRepSettings.ini"));
    public static readonly string ConnectionString = "server=" + Settings.INIRead("ServerInformation", "<Server Name>") + ";database=" + Settings.INIRead("ServerInformation", "<Database Name>")
        + ";uid=" + Settings.INIRead("ServerInformation", "<User Name>") + ";pwd=" + Settings.INIRead("ServerInformation", "<Password>");
    public SqlServerStub Sql;

    public StandIns()
    {
        File.Copy("SampleData.xml", "TestData.xml", true);
        Sql = new SqlServerStub(Convert.ToInt32(Settings.INIRead("ServerInformation", "<Server Name>").Split(',')[1]), "TestData.xml",
            Settings.INIRead("ServerInformation", "<User Name>"), Settings.INIRead("ServerInformation", "<Password>"));
        Sql.Start();
        Sql.Data.Tables[SqlServerStub.RequestTable].Clear();
        new DwRepServiceStub(new Uri(Settings.INIRead("GeneralInformation", "<DW WebService URL>")).Port).Start();
    }

    /// <summary>
    /// A DWRepGen joined as Initialize's success branch joins it (under the test host,
    /// Application.StartupPath is the host's folder, so Initialize itself is run by StartTests).
    /// </summary>
    public DWRepGen.DWRepGen NewService()
    {
        DWRepGen.DWRepGen objRep = new DWRepGen.DWRepGen();
        objRep.gi.LogFilePath = Directory.CreateDirectory("Logs").FullName + "/";
        objRep.gi.ReportPath = Directory.CreateDirectory("Reports").FullName + "/";
        objRep.DB = new DBAction(ConnectionString, 1, "DWRepGenService", "SYSTEM");
        objRep.Gen = new GeneralFun(objRep.gi.LogFilePath, ref objRep.DB);
        objRep.DWRepSer = new DWRepService(Settings.INIRead("GeneralInformation", "<DW WebService URL>"));
        objRep.FDU = new FileDownloadUpload(objRep.gi.ReportPath, Settings.INIRead("GeneralInformation", "<DocAttch WebService URL>"));
        return objRep;
    }

    /// <summary>
    /// Adds a request of OU 1, component SALES, whose input XML names its batch.
    /// </summary>
    public DataRow AddRequest(string sBatchId, string sReportFlag, string sStatus, string sXMLInput = null)
    {
        lock (Sql.Data)
        {
            DataTable dtRequests = Sql.Data.Tables[SqlServerStub.RequestTable];
            return dtRequests.Rows.Add("1", sBatchId, sXMLInput ?? "<INPUTXML><LANG_ID>1</LANG_ID><BATCH>" + sBatchId + "</BATCH></INPUTXML>", "SALES", sReportFlag, sStatus, "SALES", "tester");
        }
    }

    public DataRow[] ErrorLogRows(string sFilter)
    {
        lock (Sql.Data)
        {
            DataTable dtLog = Sql.Data.Tables[SqlServerStub.ErrorLogTable];
            return dtLog == null ? new DataRow[0] : dtLog.Select(sFilter);
        }
    }

    /// <summary>
    /// The attachment store of the document attachment stand-in, as it resolves the shipped setting.
    /// </summary>
    public static string AttachmentStore
    {
        get { return Path.Combine(Path.GetDirectoryName(typeof(AVN.DocAth.Helper.AvnDocAthHelper).Assembly.Location), Settings.INIRead("GeneralInformation", "<DocAttch WebService URL>")); }
    }

    public static string MonthlyLog()
    {
        return File.ReadAllText(Path.Combine("Logs", "AVNOfflineReportingLog_" + DateTime.Now.ToString("yyyy_MM") + ".log"));
    }
}

[CollectionDefinition("stand-ins")]
public class StandInsCollection : ICollectionFixture<StandIns>
{
}

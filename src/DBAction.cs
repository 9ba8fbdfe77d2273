/*
 * Wraps one SQL Server connection string plus a fixed language, service and user context, and runs
 * the report-request stored procedures and one FTP settings query against it. Each call opens its
 * own SqlConnection, runs a single command and closes it, so calls share no connection and the
 * only state is the four values set in the constructor. Before each stored-procedure call, empty
 * or null strings are replaced with "~#~" and zero ids with -915, and the context goes out as the
 * three @ctxt_ parameters. Database exceptions reach the caller everywhere except
 * ValidateSQLConnection.
 */
using System;
using System.Data;
using System.Data.SqlClient;

public class DBAction
{
    private int _language;
    /// <summary>
    /// The connection string is used to build a new SqlConnection in every method. It is also the
    /// only field GetFTPInformation uses, since that query sends no context parameters.
    /// </summary>
    private string _Constr;
    private string _Service;
    private string _User;

    public DBAction(string Constr, int Language, string Service, string User)
    {
        _Constr = Constr;
        _language = Language;
        _Service = Service;
        _User = User;
    }

    /// <summary>
    /// To check SQL connection
    /// </summary>
    /// <param name="sErrorMessage"></param>
    /// <returns></returns>
    public bool ValidateSQLConnection(ref string sErrorMessage)
    {
        // Opens and closes a connection only to prove the connection string works. Any failure,
        // including a malformed string rejected by the SqlConnection constructor, lands in the
        // catch, which copies the message into sErrorMessage and returns false. On success
        // sErrorMessage is left as the caller passed it.
        try
        {
            SqlConnection objCon = new SqlConnection(_Constr);
            objCon.Open();
            objCon.Close();
            objCon = null;
            return true;
        }
        catch (Exception ex)
        {
            sErrorMessage = ex.Message;
            return false;
        }
    }

    /// <summary>
    /// Poll Report Request based on the Status
    /// </summary>
    /// <param name="Status">Status of the Request</param>
    /// <returns></returns>
    public DataTable GetReportRequest(string Status)
    {
        // A null or empty status is sent as "~#~", so GetReportRequest(null) and
        // GetReportRequest("") send the same @Status.
        if (Status == "" || Status == null)
        {
            Status = "~#~";
        }

        // The connection is created outside the try so the finally can close it. If Open or Fill
        // throws, the exception still reaches the caller after the connection is closed.
        SqlConnection objCon = new SqlConnection(_Constr);
        try
        {
            objCon.Open();

            SqlCommand objCom = new SqlCommand("CMN_DW_Report_Fetch_Request_SP", objCon);
            objCom.CommandType = CommandType.StoredProcedure;
            objCom.Parameters.Add("@ctxt_language", SqlDbType.Int).Value = _language;
            objCom.Parameters.Add("@ctxt_service", SqlDbType.VarChar).Value = _Service;
            objCom.Parameters.Add("@ctxt_user", SqlDbType.VarChar).Value = _User;
            objCom.Parameters.Add("@Status", SqlDbType.VarChar).Value = Status;

            SqlDataAdapter dap = new SqlDataAdapter(objCom);
            DataTable dt = new DataTable();
            // Fill adds one column per result column. If the procedure returns no rows, the caller
            // gets an empty table, not null.
            dap.Fill(dt);
            return dt;
        }
        finally
        {
            objCon.Close();
            objCon = null;
        }
    }

    /// <summary>
    /// Poll Report Reqiest filter by OU/BatchId/ReportId/Status
    /// </summary>
    /// <param name="iOuId">OU Id</param>
    /// <param name="sBatchId">Batch Id</param>
    /// <param name="iReportId">Report Id</param>
    /// <param name="sStatus">Status</param>
    /// <returns></returns>
    public DataTable GetReportRequest(int iOuId, string sBatchId, int iReportId, string sStatus)
    {
        // Filters are normalized as in the one-argument overload. For example, (0, null, 7, "") is
        // sent as @Ou_Id -915, @Batch_id "~#~", @Report_Id 7 and @Status "~#~". This means an id
        // of 0 is never sent as 0.
        if (sBatchId == "" || sBatchId == null)
        {
            sBatchId = "~#~";
        }
        if (sStatus == "" || sStatus == null)
        {
            sStatus = "~#~";
        }

        if (iOuId == 0)
        {
            iOuId = -915;
        }

        if (iReportId == 0)
        {
            iReportId = -915;
        }


        SqlConnection objCon = new SqlConnection(_Constr);
        try
        {
            objCon.Open();

            // This calls the same procedure as the single-status overload, with three more
            // parameters. The procedure therefore receives either four or seven parameters,
            // depending on which overload is called.
            SqlCommand objCom = new SqlCommand("CMN_DW_Report_Fetch_Request_SP", objCon);
            objCom.CommandType = CommandType.StoredProcedure;

            objCom.Parameters.Add("@ctxt_language", SqlDbType.Int).Value = _language;
            objCom.Parameters.Add("@ctxt_service", SqlDbType.VarChar).Value = _Service;
            objCom.Parameters.Add("@ctxt_user", SqlDbType.VarChar).Value = _User;
            objCom.Parameters.Add("@Status", SqlDbType.VarChar).Value = sStatus;
            objCom.Parameters.Add("@Ou_Id", SqlDbType.Int).Value = iOuId;
            objCom.Parameters.Add("@Batch_id", SqlDbType.VarChar).Value = sBatchId;
            objCom.Parameters.Add("@Report_Id", SqlDbType.VarChar).Value = iReportId;


            SqlDataAdapter dap = new SqlDataAdapter(objCom);
            DataTable dt = new DataTable();
            dap.Fill(dt);
            return dt;
        }
        finally
        {
            objCon.Close();
            objCon = null;
        }
    }

    /// <summary>
    /// Update Report Request Status based on the Batch Id
    /// </summary>
    /// <param name="OUId">OU Id</param>
    /// <param name="sBatchId">Batch Id</param>
    /// <param name="ReportId">Report Id</param>
    /// <param name="sStatus">Status</param>
    /// <param name="Error_Type"> Error Type
    /// 1 : Database error
    /// 2 : Extraction error
    /// 3 : Report format error
    /// 4 : Ftp error </param>
    /// <param name="ErrorId"></param>
    /// <param name="ErrorDesc"></param>
    public void RequestStatusUpdate(int OUId, string sBatchId, int ReportId, string sStatus, int Error_Type, int ErrorId, string ErrorDesc)
    {
        // Only the batch id, status, description and the two ids are normalized; Error_Type and
        // ErrorId go out unchanged. For example, (0, "B1", 4, "F", 2, 0, null) sends @ou_id -915,
        // @report_id 4, @error_type 2, @error_id 0 and @error_desc "~#~".
        if (sBatchId == "" || sBatchId == null)
        {
            sBatchId = "~#~";
        }
        if (sStatus == "" || sStatus == null)
        {
            sStatus = "~#~";
        }
        if (ErrorDesc == "" || ErrorDesc == null)
        {
            ErrorDesc = "~#~";
        }
        if (OUId == 0)
        {
            OUId = -915;
        }
        if (ReportId == 0)
        {
            ReportId = -915;
        }

        SqlConnection objCon = new SqlConnection(_Constr);
        try
        {
            objCon.Open();
            SqlCommand objCom = new SqlCommand("Cmn_DW_Report_Status_Update_Sp", objCon);
            objCom.CommandType = CommandType.StoredProcedure;

            objCom.Parameters.Add("@ctxt_language", SqlDbType.Int).Value = _language;
            objCom.Parameters.Add("@ctxt_service", SqlDbType.VarChar).Value = _Service;
            objCom.Parameters.Add("@ctxt_user", SqlDbType.VarChar).Value = _User;
            objCom.Parameters.Add("@ou_id", SqlDbType.Int).Value = OUId;
            objCom.Parameters.Add("@batch_id", SqlDbType.VarChar).Value = sBatchId;
            objCom.Parameters.Add("@status", SqlDbType.VarChar).Value = sStatus;
            objCom.Parameters.Add("@report_id", SqlDbType.VarChar).Value = ReportId;
            objCom.Parameters.Add("@error_type", SqlDbType.Int).Value = Error_Type;
            objCom.Parameters.Add("@error_id", SqlDbType.Int).Value = ErrorId;
            objCom.Parameters.Add("@error_desc", SqlDbType.VarChar).Value = ErrorDesc;


            // The row count returned by ExecuteNonQuery is discarded, so an update that matches no
            // rows is not reported to the caller.
            objCom.ExecuteNonQuery();
        }
        finally
        {
            // Closes the connection whether or not the procedure threw; any exception still
            // reaches the caller.
            objCon.Close();
        }
    }

    /// <summary>
    /// Populate Error Log
    /// </summary>
    /// <param name="OUId">OU Id</param>
    /// <param name="sBatchId">Batch Id</param>
    /// <param name="ReportId">Report Id</param>
    /// <param name="ReportCat">Report Category</param>
    /// <param name="ErrorId">Reference Error Id</param>
    /// <param name="ErrorDesc">Error Description</param>
    /// <param name="ErrorAt">Error Occured At</param>
    public void PopulateErrorLog(int OUId, string sBatchId, int ReportId, string ReportCat, int ErrorId, string ErrorDesc, string ErrorAt)
    {
        // Four strings and the OU and report ids are normalized, but ErrorId is passed through. So
        // when a GeneralFun caller passes zeros and nulls, @error_id stays 0, the OU and report
        // ids become -915, and the null batch id and category become "~#~".
        if (sBatchId == "" || sBatchId == null)
        {
            sBatchId = "~#~";
        }
        if (ReportCat == "" || ReportCat == null)
        {
            ReportCat = "~#~";
        }
        if (ErrorDesc == "" || ErrorDesc == null)
        {
            ErrorDesc = "~#~";
        }
        if (ErrorAt == "" || ErrorAt == null)
        {
            ErrorAt = "~#~";
        }
        if (OUId == 0)
        {
            OUId = -915;
        }
        if (ReportId == 0)
        {
            ReportId = -915;
        }

        SqlConnection objCon = new SqlConnection(_Constr);
        try
        {
            objCon.Open();
            SqlCommand objCom = new SqlCommand("Cmn_Dw_Report_Error_Log_Sp", objCon);
            objCom.CommandType = CommandType.StoredProcedure;
            objCom.Parameters.Add("@ctxt_language", SqlDbType.Int).Value = _language;
            objCom.Parameters.Add("@ctxt_service", SqlDbType.VarChar).Value = _Service;
            objCom.Parameters.Add("@ctxt_user", SqlDbType.VarChar).Value = _User;
            objCom.Parameters.Add("@ou_id", SqlDbType.Int).Value = OUId;
            objCom.Parameters.Add("@batch_id", SqlDbType.VarChar).Value = sBatchId;
            objCom.Parameters.Add("@report_id", SqlDbType.VarChar).Value = ReportId;
            objCom.Parameters.Add("@rep_category", SqlDbType.VarChar).Value = ReportCat;
            objCom.Parameters.Add("@error_id", SqlDbType.Int).Value = ErrorId;
            objCom.Parameters.Add("@error_desc", SqlDbType.VarChar).Value = ErrorDesc;
            objCom.Parameters.Add("@error_occured_at", SqlDbType.VarChar).Value = ErrorAt;
            // A failure here propagates to the caller. When the caller is GeneralFun.ErrorLog, the
            // text log entry has already been written by that point.
            objCom.ExecuteNonQuery();
        }
        finally
        {
            objCon.Close();
        }
    }

    /// <summary>
    /// Fetch FTP Information
    /// </summary>
    /// <param name="OUId">OU Id</param>
    /// <param name="sComponent">Component Name</param>
    /// <returns></returns>
    public DataTable GetFTPInformation(int OUId, string sComponent)
    {
        // The OU id is formatted as text and spliced into the WHERE clause, while the component
        // name goes in as the @comp_name parameter. Because OUId is an int, the spliced text holds
        // only digits and an optional minus sign.
        string sOUId = OUId.ToString();

        string strCommand = @"select 'ftp://'+ dfset_ftp_servername [FTPPATH],  " +
                            "dfset_dest_path [DEFDESTPATH] " +
                            ",dfset_uploadusr_name [USERNAME] ,dfset_uploadusr_pwd [PWD], " +
                            "dffld_dest_path [DESTPATH] " +
                            "from da_dfset_def_setting a WITH (NOLOCK) " +
                            "left join da_dffld_def_folder b WITH (NOLOCK) on (a.dfset_ouinstance = b.dffld_ouinstance " +
                            "AND b.dffld_comp_name in (@comp_name)) " +
                            "WHERE dfset_ouinstance = " + sOUId +
                            " AND ISNULL(dffld_comp_name,@comp_name) = @comp_name";

        SqlConnection objCon = new SqlConnection(_Constr);
        try
        {
            objCon.Open();

            SqlCommand objCom = new SqlCommand(strCommand, objCon);
            objCom.CommandType = CommandType.Text;
            // A null component is sent as an empty string. The join and the filter then compare
            // against "", so they match only folder rows whose component name is empty, or
            // settings rows that have no matching folder row at all.
            objCom.Parameters.Add("@comp_name", SqlDbType.VarChar).Value = sComponent ?? "";

            SqlDataAdapter dap = new SqlDataAdapter(objCom);
            DataTable dt = new DataTable();
            dap.Fill(dt);
            return dt;
        }
        finally
        {
            objCon.Close();
            objCon = null;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using System.Xml;


//This Structure Stores Path and Other File information
public struct GeneralInformation
{
    public string sINIPath;
    public string ErrorFile;
    public string AppPath;
    public string LogFilePath;
    public string DwWebSerUrl;
    public string ReportPath;
    public string DAWebSerUrl;
    public int TimerInterval;
}
//This Stores the server Information
public struct ServerInformation
{
    public string ServerName;
    public string DBname;
    public string UserName;
    public string Password;
    public string Connstr;
}
namespace DWRepGen
{
    public class DWRepGen
    {
        public ServerInformation si;
        public GeneralInformation gi;
        public IniFile INI;
        public DBAction DB;
        public GeneralFun Gen;
        public DWRepService DWRepSer;
        public FileDownloadUpload FDU;

        // This Method is to generate Report when it Called from TimerSchedular

        public void dwreport()
        {
            try
            {
                Initialize();
            }
            catch (System.Exception ex)
            {
                Gen.ErrorLog(ex);
            }
        }
        //To Initialize 
        public bool Initialize()
        {
            string sStartLogFilePath,sConnstatus;
            bool bReturn;

            try {
                gi.AppPath= System.Windows.Forms.Application.StartupPath;
                sStartLogFilePath = gi.AppPath + "\\AVNOfflineReportLog.log";
                sConnstatus = "";
                gi.sINIPath = gi.AppPath + "\\AVNOfflineRepSettings.ini";

                Gen = new GeneralFun(gi.LogFilePath,ref DB);
                
                if (System.IO.File.Exists(gi.sINIPath))
                {
                    INI=new IniFile(gi.sINIPath);
                    si.ServerName = INI.INIRead("ServerInformation", "<Server Name>");
                    si.DBname = INI.INIRead("ServerInformation", "<Database Name>");
                    si.UserName = INI.INIRead("ServerInformation", "<User Name>");
                    si.Password = INI.INIRead("ServerInformation", "<Password>");

                    gi.TimerInterval = Convert.ToInt32(INI.INIRead("GeneralInformation", "<Intervel>"));
                    gi.LogFilePath = INI.INIRead("GeneralInformation", "<Log File Path>");
                    gi.DwWebSerUrl = INI.INIRead("GeneralInformation", "<DW WebService URL>");
                    gi.DAWebSerUrl = INI.INIRead("GeneralInformation", "<DocAttch WebService URL>");
                    gi.ReportPath= INI.INIRead("GeneralInformation", "<Report Path>");

                    if (si.UserName != "" && si.UserName != null)
                    {
                        si.Connstr = "server=" + si.ServerName + ";database=" + si.DBname + ";uid=" + si.UserName + ";pwd=" + si.Password;
                    }
                    else
                    {
                        si.Connstr = "server=" + si.ServerName + ";database=" + si.DBname + ";Integrated Security=True";
                    }

                    if (gi.LogFilePath[gi.LogFilePath.Length-1] != '\\')
                        gi.LogFilePath = gi.LogFilePath + "/";

                    if (gi.ReportPath[gi.ReportPath.Length - 1] != '\\')
                        gi.ReportPath = gi.ReportPath + "/";

                    gi.LogFilePath = gi.LogFilePath.Replace("...", gi.AppPath);
                    gi.ReportPath = gi.ReportPath.Replace("...", gi.AppPath);

                    if (!System.IO.Directory.Exists(gi.LogFilePath))
                    {
                        Gen.ErrorLog("Log File folder '" + gi.LogFilePath + "' is not exists. Create folder and re-start service", "INI File Read", sStartLogFilePath);
                        bReturn = false;
                    }
                    else if (!System.IO.Directory.Exists(gi.ReportPath))
                    {
                        Gen.ErrorLog("Report File folder '" + gi.ReportPath + "' is not exists. Create folder and re-start service", "INI File Read", sStartLogFilePath);
                        bReturn = false;
                    }
                    else
                    {
                        DB = new DBAction(si.Connstr, 1, "DWRepGenService", "SYSTEM");
                        if (!DB.ValidateSQLConnection(ref sConnstatus))
                        {
                            DB = null;
                            Gen.ErrorLog("SQL Login Credential is incorrect. Verify and re-start service" + System.Environment.NewLine + sConnstatus, "SQL Connection", sStartLogFilePath);
                            bReturn = false;
                        }
                        else
                        {
                            Gen = null;
                            Gen = new GeneralFun(gi.LogFilePath, ref DB);
                            DWRepSer = new DWRepService(gi.DwWebSerUrl);
                            FDU = new FileDownloadUpload(gi.ReportPath, gi.DAWebSerUrl);

                            bReturn = true;
                        }
                    }

                }
                else
                {
                    Gen.ErrorLog("INI File '" + gi.sINIPath + "' is not exists", "INI File Read", sStartLogFilePath);
                    bReturn = false;
                }
            }
            catch (System.Exception ex)
            {
                Gen.ErrorLog(ex);
                bReturn = false;
            }

            return bReturn;
        }

        //To invoke  Generating and Fetch report with the help of Timer

        public void DWRepGenerate(Object sender, EventArgs e)
        {
            DWRepGenerate();
        }

        //To Generate Report

        public void DWRepGenerate()
        {


            try
            {
                int iReportId=0;

                DataTable dtRep;

                dtRep = DB.GetReportRequest("P");
                if (dtRep.Rows.Count > 0)
                {
                    for (int i = 0; i < dtRep.Rows.Count; i++)
                    {
                        int iOuId = Convert.ToInt32(dtRep.Rows[i]["OU_ID"].ToString());
                        string sBatchId = dtRep.Rows[i]["Batch_Id"].ToString();
                        string sXMLInput = dtRep.Rows[i]["XML_INPUT_STRING"].ToString();
                        string sRep_Category = dtRep.Rows[i]["REP_CATEGORY"].ToString();
                        string sReport_Flag = dtRep.Rows[i]["REPORT_FLAG"].ToString();

                        if (dtRep.Rows[i]["REPORT_ID"].ToString() != "")
                        {
                            iReportId = Convert.ToInt32(dtRep.Rows[i]["REPORT_ID"].ToString());
                        }

                        string sBatch_Status = dtRep.Rows[i]["BATCH_STATUS"].ToString();
                        string sSRCComponent = dtRep.Rows[i]["SRC_COMPONENT"].ToString();
                        string sUserName = dtRep.Rows[i]["REQUESTED_BY"].ToString();

                        DWRepGenerate(iOuId, sBatchId, sXMLInput, sRep_Category, sReport_Flag, iReportId, sBatch_Status, sSRCComponent, sUserName);
                    }


                }


            }
            catch (System.Exception ex)
            {
                Gen.ErrorLog(ex);
            }

        }

        //To Generate Report

        public void DWRepGenerate(int OuId, string sBatchId, string sXMLInput, string sRep_Category, string sReport_Flag, int iReportId, string sBatch_Status, string sSRCComponent, string sUserName)
        {

            string result = "";
            string status = "";
            string desc = "";
            string txtOutFile = "";
            int iResult = -915;
            int iStatus = -915;
            string sStatusDesc = "INP";
            int iRpStatus = -915;

            try {

                result=DWRepSer.GenerateReport(sXMLInput,ref result,ref status,ref desc,ref txtOutFile);
                if (result == "")
                {
                    result = "-915";
                }

                if (status == "")
                {
                    status = "-915";
                }

                if (desc == "")
                {
                    desc = "-915";
                }

                iResult=Convert.ToInt32(result);
                iStatus=Convert.ToInt32(status);
                iRpStatus=Convert.ToInt32(desc);

                if (desc == "1")
                {
                    Gen.ErrorLog(OuId, sBatchId, iResult, sRep_Category, iStatus, txtOutFile, "Web Service");
                    DB.RequestStatusUpdate(OuId, sBatchId, iResult, "E",iRpStatus , iStatus, txtOutFile);
                }
                else
                {
                    if (sReport_Flag == "C" && sBatch_Status=="P")
                    {
                        sStatusDesc = "IPIR";
                    }

                    DB.RequestStatusUpdate(OuId, sBatchId, iResult, sStatusDesc, iRpStatus, iStatus, txtOutFile);
                }


            }
            catch (System.Exception ex)
            {
                Gen.ErrorLog(ex);
            }
            

        }

        //To invoke Fetch Status with the help of Timer

        public void DWRepFetchStatus(Object sender, EventArgs e)
        {
            DWRepFetchStatus();
        }

        //To Fetch  Final Report status

        public void DWRepFetchStatus()
        {

            try
            {
                DataTable dtRepInp;
                dtRepInp = DB.GetReportRequest("INP");
                if (dtRepInp.Rows.Count > 0)
                {
                    for (int i = 0; i < dtRepInp.Rows.Count; i++)
                    {
                        int iOuId = Convert.ToInt32(dtRepInp.Rows[i]["OU_ID"].ToString());
                        string sBatchId = dtRepInp.Rows[i]["Batch_Id"].ToString();
                        string sXMLInput = dtRepInp.Rows[i]["XML_INPUT_STRING"].ToString();
                        string sRep_Category = dtRepInp.Rows[i]["REP_CATEGORY"].ToString();
                        string sReport_Flag = dtRepInp.Rows[i]["REPORT_FLAG"].ToString();
                        int iReportId = Convert.ToInt32(dtRepInp.Rows[i]["REPORT_ID"].ToString());
                        string sBatch_Status = dtRepInp.Rows[i]["BATCH_STATUS"].ToString();
                        string sSRCComponent = dtRepInp.Rows[i]["SRC_COMPONENT"].ToString();
                        string sUserName = dtRepInp.Rows[i]["REQUESTED_BY"].ToString();

                        DWRepFetchStatus(iOuId, sBatchId, sXMLInput, sRep_Category, sReport_Flag, iReportId, sBatch_Status, sSRCComponent, sUserName);
                    }
                }


            }
            catch (System.Exception ex)
            {
                Gen.ErrorLog(ex);
            }

        }

        //To Fetch  Final Report

        public void DWRepFetchStatus(int iOuId, string sBatchId, string sXMLInput, string sRep_Category, string sReport_Flag, int iReportId, string sBatch_Status, string sSRCComponent, string sUserName)
        {
            string result = "";
            string status = "";
            string desc = "";
            string txtOutFile = "";
            string sTemp="R";
            string sReturnCode="";

            string sFTPFilePath = "", sFileName = "";
            string sLocalPath = "";

            int iResult = -915;
            int iStatus = -915;
            int iRpStatus = -915;

            XmlDocument xmlS=new XmlDocument();
            xmlS.LoadXml("<files>  <filename>NoFile</filename></files>");
            XmlElement root = xmlS.DocumentElement;
            XmlNodeList xmlFiles = root.GetElementsByTagName("filename");

            if (sReport_Flag=="C" && sBatch_Status=="INP")
            {
                 sTemp="C";   
            }

            try
            {
                sReturnCode = DWRepSer.FetchReportSatus(sXMLInput, sTemp, ref result, ref status, ref desc, ref txtOutFile, ref sFTPFilePath, ref sFileName, ref xmlFiles);

                if (result == "")
                {
                    result = "-915";
                }

                if (status == "")
                {
                    status = "-915";
                }

                if (desc == "")
                {
                    desc = "-915";
                }

                iResult = Convert.ToInt32(result);
                iStatus = Convert.ToInt32(status);
                iRpStatus = Convert.ToInt32(desc);

                string sColStatus="STATUS";
                string sTempStatus="";

                if (sReport_Flag == "C")
                {
                    sColStatus = "SCHEDULE_STATUS";
                }

                if (sReturnCode == "S" && sReport_Flag == "C" && sBatch_Status == "IPIR")
                {
                    DataTable dtConsRep = DB.GetReportRequest(iOuId, sBatchId, iReportId, "IPIR");

                    if (dtConsRep.Rows.Count > 0)
                    {
                        for (int i = 0; i < dtConsRep.Rows.Count; i++)
                        {
                            sXMLInput = dtConsRep.Rows[i]["XML_INPUT_STRING"].ToString();
                            sRep_Category = dtConsRep.Rows[i]["REP_CATEGORY"].ToString();
                            sReport_Flag = dtConsRep.Rows[i]["REPORT_FLAG"].ToString();
                            sBatch_Status = dtConsRep.Rows[i]["BATCH_STATUS"].ToString();
                            sSRCComponent = dtConsRep.Rows[i]["SRC_COMPONENT"].ToString();

                            DWRepGenerate(iOuId, sBatchId, sXMLInput, sRep_Category, sReport_Flag, iReportId, sBatch_Status, sSRCComponent, sUserName);

                        }

                    }

                }

                else if ((sReturnCode == "S" && sBatch_Status == "INP") || (sReturnCode == "F" && sBatch_Status == "INP" && sReport_Flag=="R"))
                {
                    string sRole="";
                    foreach (XmlNode node in xmlFiles)
                    {
                        sTempStatus = node[sColStatus].InnerText.Trim();
                        if (sTempStatus == "Success")
                        {
                            sFTPFilePath = node["FILE_PATH"].InnerText.Trim();
                            sFileName = node["FILE_NAME"].InnerText.Trim();

                            sLocalPath = "";

                            sLocalPath = DWRepDownLoadFile(sFTPFilePath, sFileName);
                            if (File.Exists(sLocalPath))
                            {
                                if (UploadFileDocAttach(iOuId, sSRCComponent, sUserName, sRole, sLocalPath, "file"))
                                {
                                    File.Delete(sLocalPath);
                                }
                            }
                        }
                    }

                    if (sReturnCode == "F")
                    {
                        Gen.ErrorLog(iOuId, sBatchId, iResult, sRep_Category, iStatus, txtOutFile, "Web Service");
                        DB.RequestStatusUpdate(iOuId, sBatchId, iResult, "E", iRpStatus, iStatus, txtOutFile);
                    }
                    else if (sReturnCode == "S")
                    {
                        DB.RequestStatusUpdate(iOuId, sBatchId, iResult, "C", iRpStatus, iStatus, txtOutFile);
                    }

                    if (sReturnCode=="F" || sReturnCode=="S")
                    {
                        string sXMLDelete = "<INPUTXML>";
                        sXMLDelete = sXMLDelete + " <LANG_ID>1</LANG_ID>";
                        sXMLDelete = sXMLDelete + " <BULK_REPORT_ID>" + iReportId.ToString() + "</BULK_REPORT_ID>";
                        sXMLDelete = sXMLDelete + " <CUSTOMER_NAME />";
                        sXMLDelete = sXMLDelete + " </INPUTXML>";

                        string sResult = "", sStatus = "", sDesc = "";
                        DWRepSer.DeleteReport(sXMLDelete, ref sResult, ref sStatus, ref sDesc);
                    }

                }

                // An F reply on an INP report request was logged and marked E above.
                if ((desc == "1" ||sReturnCode=="F") && !(sReturnCode == "F" && sBatch_Status == "INP" && sReport_Flag=="R"))
                {
                    Gen.ErrorLog(iOuId, sBatchId, iResult, sRep_Category, iStatus, txtOutFile, "Web Service");
                    DB.RequestStatusUpdate(iOuId, sBatchId, iResult, "E", iRpStatus, iStatus, txtOutFile);
                }
            }
            catch (System.Exception ex)
            {
                Gen.ErrorLog(ex);
            }
        }

        //To invoke FetchRequestedReport with the help of Timer

        public void DWRepFetchConsRep(Object sender, EventArgs e)
        {
            DWRepFetchConsRep();

        }

        //To Fetch  Requested Report

        public void DWRepFetchConsRep()
        {



            try
            {
                DataTable dtRepInp;
                dtRepInp = DB.GetReportRequest("IPIR");
                if (dtRepInp.Rows.Count > 0)
                {
                    for (int i = 0; i < dtRepInp.Rows.Count; i++)
                    {
                        int iOuId = Convert.ToInt32(dtRepInp.Rows[i]["OU_ID"].ToString());
                        string sBatchId = dtRepInp.Rows[i]["Batch_Id"].ToString();
                        string sXMLInput = dtRepInp.Rows[i]["XML_INPUT_STRING"].ToString();
                        string sRep_Category = dtRepInp.Rows[i]["REP_CATEGORY"].ToString();
                        string sReport_Flag = dtRepInp.Rows[i]["REPORT_FLAG"].ToString();
                        int iReportId = Convert.ToInt32(dtRepInp.Rows[i]["REPORT_ID"].ToString());
                        string sBatch_Status = dtRepInp.Rows[i]["BATCH_STATUS"].ToString();
                        string sSRCComponent = dtRepInp.Rows[i]["SRC_COMPONENT"].ToString();
                        string sUserName = dtRepInp.Rows[i]["REQUESTED_BY"].ToString();

                        DWRepFetchStatus(iOuId, sBatchId, sXMLInput, sRep_Category, sReport_Flag, iReportId, sBatch_Status, sSRCComponent, sUserName);
                    }
                }


            }
            catch (System.Exception ex)
            {
                Gen.ErrorLog(ex);
            }


        }

        public void DWRepDelete()
        {
            string sXML;

            try
            {

                sXML = "<INPUTXML><LANG_ID>1</LANG_ID> <BULK_REPORT_ID>1317</BULK_REPORT_ID><CUSTOMER_NAME></CUSTOMER_NAME> </INPUTXML>";
                DWRepDelete(0, null, sXML, null, null, 0, null);

            }
            catch (System.Exception ex)
            {
                Gen.ErrorLog(ex);
            }

        }
        public void DWRepDelete(int iOuId, string sBatchId, string sXMLInput, string sRep_Category, string sReport_Flag, int iReportId, string sBatch_Status)
        {
            string result = "";
            string status = "";
            string desc = "";
            int iResult = -915;
            int iStatus = -915;
            int iRpStatus = -915;


            try
            {

                DWRepSer.DeleteReport(sXMLInput,ref result,ref status,ref desc);

                if (result == "")
                {
                    result = "-915";
                }

                if (status == "")
                {
                    status = "-915";
                }

                iStatus = Convert.ToInt32(result);
                iRpStatus = Convert.ToInt32(status);

                if (status == "1")
                {
                    Gen.ErrorLog(iOuId, sBatchId, iResult, sRep_Category, iStatus, desc, "Web Service");
                    DB.RequestStatusUpdate(iOuId, sBatchId, iResult, "E", iRpStatus, iStatus, desc);
                }

            }
            catch (System.Exception ex)
            {
                Gen.ErrorLog(ex);
            }

        }

        //To Download File

        public string DWRepDownLoadFile(string sFilePath, string sFileName)
        {
            string sLocalPath = "";

            try
            {
                sLocalPath=FDU.DownLoadFile(sFilePath, sFileName);
                return sLocalPath;

            }
            catch (System.Exception ex)
            {
                Gen.ErrorLog(ex);
            }

            return sLocalPath;

        }

        public bool UploadFileDocAttach(int iOuid,string sComponentId,string sUserName,string sRole,string sFileName,string sProtocol)
        {
            bool bResult=false;

            try
            {
                bResult=FDU.UploadFileDocAttach(iOuid, sComponentId, sUserName,sRole, sFileName, sProtocol);
                return bResult;

            }
            catch (System.Exception ex)
            {
                Gen.ErrorLog(ex);
            }

            return bResult;
        }

        public bool FTPUploadFile(string sFileName,string sFTP_Path,string sUserName,string sPassword)
        {
            bool bResult=false;

            try
            {
                bResult = FDU.UpLoadFileToFTP(sFileName, sFTP_Path, sUserName, sPassword);
                return bResult;

            }
            catch (System.Exception ex)
            {
                Gen.ErrorLog(ex);
            }

            return bResult;
        }

        public bool FetchFTPInformation(int Ouid,string sComponent,ref string sFTPPath,ref string sUserName,ref string sPwd)
        {
            bool bResult=false;

            try
            {

                string sDefDestPath, sDestPath;

                DataTable dtFTPInformation = DB.GetFTPInformation(Ouid, sComponent);
                if (dtFTPInformation.Rows.Count > 0)
                {
                    for (int i = 0; i < dtFTPInformation.Rows.Count; i++)
                    {
                        sFTPPath = dtFTPInformation.Rows[i]["FTPPATH"].ToString();
                        sDefDestPath = dtFTPInformation.Rows[i]["DEFDESTPATH"].ToString();
                        sDestPath = dtFTPInformation.Rows[i]["DESTPATH"].ToString();
                        sUserName = dtFTPInformation.Rows[i]["USERNAME"].ToString();
                        sPwd = dtFTPInformation.Rows[i]["PWD"].ToString();

                        if (sDefDestPath != "")
                        {
                            int len = sDefDestPath.Length;
                            if (sDefDestPath[len - 1] == '/')
                            {
                                if (len > 1 && sDefDestPath[len - 1] == sDefDestPath[len - 2])
                                {
                                    sDefDestPath = sDefDestPath.Remove(sDefDestPath.Length - 1);
                                }
                            }
                            else
                            {
                                sDefDestPath = sDefDestPath + "/";
                            }

                            if (sDefDestPath[0] == '/')
                            {
                                if (sDefDestPath.Length > 1 && sDefDestPath[0] == sDefDestPath[1])
                                {
                                    sDefDestPath = sDefDestPath.Substring(1);
                                }
                            }
                            else
                            {
                                sDefDestPath = "/" + sDefDestPath;
                            }
                            sFTPPath = sFTPPath + sDefDestPath;
                        }

                        if (sDestPath != "")
                        {
                            sFTPPath = sFTPPath + sDestPath + "/";
                        }
                    }
                    bResult = true;
                }

            }
            catch (System.Exception ex)
            {
                Gen.ErrorLog(ex);
                bResult = false;
            }

            return bResult;
        }
    }

}

namespace AVNOfflineRepSer.DwOfflineRepService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void deleteAsyncBulkReportCompletedEventHandler(object sender, deleteAsyncBulkReportCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void encryptPasswordCompletedEventHandler(object sender, encryptPasswordCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void fetchAsyncBulkReportCompletedEventHandler(object sender, fetchAsyncBulkReportCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void saveAsyncBulkReportCompletedEventHandler(object sender, saveAsyncBulkReportCompletedEventArgs e);

    /// <summary>
    /// SOAP client of the DW report web service: queues, fetches and deletes bulk reports. Each
    /// web method takes the input XML and returns one XML string.
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Name = "DwOfflineRepServiceSoap", Namespace = "http://tempuri.org/")]
    public partial class DwOfflineRepClient : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        public DwOfflineRepClient(string url)
        {
            this.Url = url;
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/saveAsyncBulkReport", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string saveAsyncBulkReport(string inputXml)
        {
            object[] results = this.Invoke("saveAsyncBulkReport", new object[] { inputXml });
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/fetchAsyncBulkReport", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string fetchAsyncBulkReport(string inputXml, string flag)
        {
            object[] results = this.Invoke("fetchAsyncBulkReport", new object[] { inputXml, flag });
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/deleteAsyncBulkReport", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string deleteAsyncBulkReport(string inputXml)
        {
            object[] results = this.Invoke("deleteAsyncBulkReport", new object[] { inputXml });
            return ((string)(results[0]));
        }
    }

    public partial class deleteAsyncBulkReportCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal deleteAsyncBulkReportCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public string Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }

    public partial class encryptPasswordCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal encryptPasswordCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public string Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }

    public partial class fetchAsyncBulkReportCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal fetchAsyncBulkReportCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public string Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }

    public partial class saveAsyncBulkReportCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal saveAsyncBulkReportCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public string Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
}

/*
 * Drives DWRepGen's report jobs one request row at a time. AddRequest puts a row into the
 * SqlServerStub's request table, a job method runs, and the asserts read that same DataRow, whose
 * BATCH_STATUS and REPORT_ID the job rewrites. Fetching needs a report the DW service has queued,
 * so each fetch test calls DWRepGenerate first.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using Xunit;

/// <summary>
/// The report jobs through DWRepGen, DBAction and DWRepService against the stand-ins.
/// </summary>
[Collection("stand-ins")]
public class ReportJobTests
{
    private StandIns _StandIns;

    public ReportJobTests(StandIns objStandIns)
    {
        _StandIns = objStandIns;
    }

    [Fact]
    public void GenerateQueuesRequestsAndRefusesInputThatIsNotXml()
    {
        DataRow drReport = _StandIns.AddRequest("GEN-R", "R", "P");
        DataRow drConsolidated = _StandIns.AddRequest("GEN-C", "C", "P");
        // This request's input is plain text, and it must fail only its own row while the other
        // two are still queued.
        DataRow drRefused = _StandIns.AddRequest("GEN-E", "R", "P", "not xml");

        _StandIns.NewService().DWRepGenerate();

        Assert.Equal("INP", drReport["BATCH_STATUS"]);
        Assert.True(Convert.ToInt32(drReport["REPORT_ID"]) > 0);
        Assert.Equal("IPIR", drConsolidated["BATCH_STATUS"]);
        Assert.Equal("E", drRefused["BATCH_STATUS"]);
        Assert.Single(_StandIns.ErrorLogRows("batch_id = 'GEN-E' AND error_occured_at = 'Web Service'"));
        Assert.Contains("(Batch id : GEN-E)", StandIns.MonthlyLog());
    }

    [Fact]
    public void FetchFilesTheReadyReportAndDeletesItFromTheDWService()
    {
        DataRow drReport = _StandIns.AddRequest("FETCH", "R", "P");
        DWRepGen.DWRepGen objRep = _StandIns.NewService();
        objRep.DWRepGenerate();
        // The name is built from the REPORT_ID that DWRepGenerate stored; for example, id 5 gives
        // BulkReport_5.pdf.
        string sFileName = "BulkReport_" + drReport["REPORT_ID"] + ".pdf";

        objRep.DWRepFetchStatus();

        Assert.Equal("C", drReport["BATCH_STATUS"]);
        Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(StandIns.AttachmentStore, "1", "SALES", sFileName)));
        Assert.False(File.Exists(Path.Combine("Reports", sFileName)));
        string sResult = "", sStatus = "", sDesc = "";
        // A second delete must return status 1, unlike the 0 a live report gets in the last test,
        // which shows the fetch already removed the report from the DW service.
        objRep.DWRepSer.DeleteReport("<INPUTXML><BULK_REPORT_ID>" + drReport["REPORT_ID"] + "</BULK_REPORT_ID></INPUTXML>", ref sResult, ref sStatus, ref sDesc);
        Assert.Equal("1", sStatus);
    }

    [Fact]
    public void ConsolidatedReportIsGeneratedAgainThenFiled()
    {
        DataRow drReport = _StandIns.AddRequest("CONS", "C", "P");
        DWRepGen.DWRepGen objRep = _StandIns.NewService();
        objRep.DWRepGenerate();
        string sFirstPass = drReport["REPORT_ID"].ToString();

        // The consolidated request is sent to be generated again, so the row goes back to INP
        // under a new REPORT_ID, and only the following DWRepFetchStatus files it.
        objRep.DWRepFetchConsRep();

        Assert.Equal("INP", drReport["BATCH_STATUS"]);
        Assert.NotEqual(sFirstPass, drReport["REPORT_ID"].ToString());
        objRep.DWRepFetchStatus();
        Assert.Equal("C", drReport["BATCH_STATUS"]);
        Assert.True(File.Exists(Path.Combine(StandIns.AttachmentStore, "1", "SALES", "BulkReport_" + drReport["REPORT_ID"] + ".pdf")));
    }

    [Fact]
    public void DeleteOfAReportTheDWServiceLacksIsLoggedWithPlaceholders()
    {
        DataRow drDone = _StandIns.AddRequest("DEL", "R", "C");

        _StandIns.NewService().DWRepDelete();

        // The refused delete must reach both the monthly log and the error log table with the
        // fixed ou_id, batch_id and report_id shown, while the row keeps C.
        Assert.Contains("No bulk report 1317 to delete", StandIns.MonthlyLog());
        Assert.NotEmpty(_StandIns.ErrorLogRows("error_desc LIKE '%1317%' AND ou_id = '-915' AND batch_id = '~#~' AND report_id = '-915'"));
        Assert.Equal("C", drDone["BATCH_STATUS"]);
    }

    [Fact]
    public void FailedStatusUpdateAndErrorLogGiveTheirConnectionBack()
    {
        // A pool of one connection: a call that kept its connection would leave the next one waiting.
        DBAction objDB = new DBAction(StandIns.ConnectionString + ";Max Pool Size=1;Connect Timeout=2", 1, "DWRepGenService", "SYSTEM");
        // Putting a directory in place of TestData.xml, the file the SqlServerStub was given,
        // makes the writes fail, so both calls throw SqlException.
        File.Move("TestData.xml", "TestData.xml.saved");
        Directory.CreateDirectory("TestData.xml");
        try
        {
            // A pool with no free connection would time out with InvalidOperationException, not
            // SqlException, so the second round passes only if the first gave its connections
            // back.
            for (int i = 0; i < 2; i++)
            {
                Assert.Throws<SqlException>(() => objDB.RequestStatusUpdate(1, "POOL", 0, "E", 0, 0, ""));
                Assert.Throws<SqlException>(() => objDB.PopulateErrorLog(1, "POOL", 0, "SALES", 0, "Data file not writable", "Test"));
            }
        }
        finally
        {
            // Restores the data file even when an assert fails, because the other classes in the
            // collection share it.
            Directory.Delete("TestData.xml");
            File.Move("TestData.xml.saved", "TestData.xml");
        }
    }

    [Fact]
    public void DWRepServiceHandsBackQueueFetchAndDeleteReplies()
    {
        DWRepService objService = _StandIns.NewService().DWRepSer;
        string sInput = "<INPUTXML><BATCH>SERVICE</BATCH></INPUTXML>";
        string sResult = "", sStatus = "", sDesc = "", sMessage = "", sPath = "", sName = "";
        XmlNodeList xmlFiles = null;

        string sId = objService.GenerateReport(sInput, ref sResult, ref sStatus, ref sDesc, ref sMessage);
        Assert.Equal(new[] { sId, "0", "0" }, new[] { sResult, sStatus, sDesc });
        // FetchReportSatus returns S on success, and the file list it fills depends on the flag:
        // STATUS entries for R, SCHEDULE_STATUS for C.
        Assert.Equal("S", objService.FetchReportSatus(sInput, "R", ref sResult, ref sStatus, ref sDesc, ref sMessage, ref sPath, ref sName, ref xmlFiles));
        Assert.Contains(".pdf", xmlFiles[0]["FILE_PATH"].InnerText);
        Assert.Equal("Success", xmlFiles[0]["STATUS"].InnerText);
        objService.FetchReportSatus(sInput, "C", ref sResult, ref sStatus, ref sDesc, ref sMessage, ref sPath, ref sName, ref xmlFiles);
        Assert.Equal("Success", xmlFiles[0]["SCHEDULE_STATUS"].InnerText);
        objService.DeleteReport("<INPUTXML><BULK_REPORT_ID>" + sId + "</BULK_REPORT_ID></INPUTXML>", ref sResult, ref sStatus, ref sDesc);
        Assert.Equal("0", sStatus);
        // An input with no batch must make the fetch return F with description 1.
        Assert.Equal("F", objService.FetchReportSatus("<INPUTXML/>", "R", ref sResult, ref sStatus, ref sDesc, ref sMessage, ref sPath, ref sName, ref xmlFiles));
        Assert.Equal("1", sDesc);
    }
}

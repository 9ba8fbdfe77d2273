using System.Xml;
using AVNOfflineRepSer.DwOfflineRepService;

/// <summary>
/// Calls the DW report web service and hands each field of its XML reply back to DWRepGen.
/// </summary>
public class DWRepService
{
    private DwOfflineRepClient _Client;

    public DWRepService(string WebServiceURL)
    {
        _Client = new DwOfflineRepClient(WebServiceURL);
    }

    /// <summary>
    /// Queue a bulk report
    /// </summary>
    /// <param name="sXMLInput">Report input XML</param>
    /// <param name="sResult">New bulk report id</param>
    /// <param name="sStatus">Error id</param>
    /// <param name="sDesc">Error flag; "1" when the service refused the report</param>
    /// <param name="sTxtOutFile">Message</param>
    /// <returns>The new bulk report id</returns>
    public string GenerateReport(string sXMLInput, ref string sResult, ref string sStatus, ref string sDesc, ref string sTxtOutFile)
    {
        XmlElement xmlReply = ReadReply(_Client.saveAsyncBulkReport(sXMLInput));
        sResult = ReadValue(xmlReply, "BULK_REPORT_ID");
        sStatus = ReadValue(xmlReply, "ERROR_ID");
        sDesc = ReadValue(xmlReply, "ERROR_FLAG");
        sTxtOutFile = ReadValue(xmlReply, "MESSAGE");
        return sResult;
    }

    /// <summary>
    /// Fetch the status and the file nodes of a bulk report
    /// </summary>
    /// <param name="sXMLInput">Report input XML</param>
    /// <param name="sFlag">R, or C for the second pass of a consolidated report</param>
    /// <param name="xmlFiles">File nodes: STATUS (SCHEDULE_STATUS for C), FILE_PATH, FILE_NAME</param>
    /// <returns>"S" when the report is ready, "F" when it failed</returns>
    public string FetchReportSatus(string sXMLInput, string sFlag, ref string sResult, ref string sStatus, ref string sDesc, ref string sTxtOutFile, ref string sFilePath, ref string sFileName, ref XmlNodeList xmlFiles)
    {
        XmlElement xmlReply = ReadReply(_Client.fetchAsyncBulkReport(sXMLInput, sFlag));
        sResult = ReadValue(xmlReply, "BULK_REPORT_ID");
        sStatus = ReadValue(xmlReply, "ERROR_ID");
        sDesc = ReadValue(xmlReply, "ERROR_FLAG");
        sTxtOutFile = ReadValue(xmlReply, "MESSAGE");
        xmlFiles = xmlReply.GetElementsByTagName("FILE");
        return ReadValue(xmlReply, "REPORT_STATUS");
    }

    /// <summary>
    /// Delete the bulk report named by BULK_REPORT_ID in the XML
    /// </summary>
    /// <param name="sResult">Error id</param>
    /// <param name="sStatus">Error flag; "1" when the service refused</param>
    /// <param name="sDesc">Message</param>
    public void DeleteReport(string sXMLInput, ref string sResult, ref string sStatus, ref string sDesc)
    {
        XmlElement xmlReply = ReadReply(_Client.deleteAsyncBulkReport(sXMLInput));
        sResult = ReadValue(xmlReply, "ERROR_ID");
        sStatus = ReadValue(xmlReply, "ERROR_FLAG");
        sDesc = ReadValue(xmlReply, "MESSAGE");
    }

    private XmlElement ReadReply(string sReply)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(sReply);
        return xmlDoc.DocumentElement;
    }

    private string ReadValue(XmlElement xmlReply, string sName)
    {
        XmlElement xmlValue = xmlReply[sName];
        return xmlValue == null ? "" : xmlValue.InnerText;
    }
}

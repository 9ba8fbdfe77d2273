// Stand-in for the DW report web service (SOAP 1.1 over HTTP, namespace http://tempuri.org/).
// It answers saveAsyncBulkReport, fetchAsyncBulkReport and deleteAsyncBulkReport with an XML
// reply, renders each queued report at once as a one-page PDF and serves it over HTTP at
// /reports/ID/FILE_NAME. Start: mono DwRepServiceStub.exe PORT (listens on 127.0.0.1).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

public class DwRepServiceStub
{
    private class Report
    {
        public string InputXml;
        public string FileName;
        public byte[] Pdf;
    }

    private HttpListener _Listener = new HttpListener();
    private string _BaseUrl;
    private int _LastId = 1000;
    private Dictionary<int, Report> _Reports = new Dictionary<int, Report>();

    public static void Main(string[] args)
    {
        DwRepServiceStub objStub = new DwRepServiceStub(Convert.ToInt32(args[0]));
        objStub.Start();
        Console.WriteLine("DW report service stand-in on " + objStub._BaseUrl);
        Thread.Sleep(Timeout.Infinite);
    }

    public DwRepServiceStub(int iPort)
    {
        _BaseUrl = "http://127.0.0.1:" + iPort + "/";
        _Listener.Prefixes.Add(_BaseUrl);
    }

    public void Start()
    {
        _Listener.Start();
        Thread thServe = new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext ctx = _Listener.GetContext();
                ThreadPool.QueueUserWorkItem(o => Serve(ctx));
            }
        });
        thServe.IsBackground = true;
        thServe.Start();
    }

    private void Serve(HttpListenerContext ctx)
    {
        byte[] bBody;
        try
        {
            if (ctx.Request.HttpMethod == "GET")
            {
                bBody = ReadPdf(ctx.Request.Url.AbsolutePath);
                ctx.Response.ContentType = "application/pdf";
                if (bBody == null)
                {
                    ctx.Response.StatusCode = 404;
                    bBody = new byte[0];
                }
            }
            else
            {
                XmlDocument xmlRequest = new XmlDocument();
                xmlRequest.Load(ctx.Request.InputStream);
                XmlElement xmlCall = (XmlElement)xmlRequest.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0].FirstChild;
                string sReply = Call(xmlCall.LocalName, Param(xmlCall, "inputXml"), Param(xmlCall, "flag"));
                XNamespace ns = "http://tempuri.org/", soap = "http://schemas.xmlsoap.org/soap/envelope/";
                XElement xEnvelope = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap),
                    new XElement(soap + "Body", new XElement(ns + (xmlCall.LocalName + "Response"), new XElement(ns + (xmlCall.LocalName + "Result"), sReply))));
                ctx.Response.ContentType = "text/xml; charset=utf-8";
                bBody = Encoding.UTF8.GetBytes(xEnvelope.ToString(SaveOptions.DisableFormatting));
            }
        }
        catch (Exception ex)
        {
            ctx.Response.StatusCode = 500;
            bBody = Encoding.UTF8.GetBytes(ex.Message);
        }
        ctx.Response.OutputStream.Write(bBody, 0, bBody.Length);
        ctx.Response.Close();
    }

    private static string Param(XmlElement xmlCall, string sName)
    {
        XmlNode xmlParam = xmlCall.ChildNodes.Cast<XmlNode>().FirstOrDefault(n => n.LocalName == sName);
        return xmlParam == null ? null : xmlParam.InnerText;
    }

    private string Call(string sMethod, string sInputXml, string sFlag)
    {
        lock (_Reports)
        {
            if (sMethod == "saveAsyncBulkReport")
            {
                return Queue(sInputXml);
            }
            if (sMethod == "fetchAsyncBulkReport")
            {
                return Fetch(sInputXml, sFlag);
            }
            if (sMethod == "deleteAsyncBulkReport")
            {
                return Delete(sInputXml);
            }
            throw new InvalidOperationException("Unknown web method " + sMethod);
        }
    }

    /// <summary>
    /// Queues and renders a report; input that is not XML is refused.
    /// </summary>
    private string Queue(string sInputXml)
    {
        XDocument xInput;
        try
        {
            xInput = XDocument.Parse(sInputXml);
        }
        catch (XmlException ex)
        {
            return Reply("", "", "1", "1", "The report input is not XML: " + ex.Message, null);
        }
        int iId = ++_LastId;
        Report objReport = new Report { InputXml = sInputXml, FileName = "BulkReport_" + iId + ".pdf" };
        objReport.Pdf = RenderPdf("Bulk report " + iId, xInput.Root.Value);
        _Reports[iId] = objReport;
        return Reply("", iId.ToString(), "0", "0", "Bulk report " + iId + " queued", null);
    }

    /// <summary>
    /// The latest report queued from the same input: S with its file nodes, or F.
    /// </summary>
    private string Fetch(string sInputXml, string sFlag)
    {
        int iId = _Reports.Where(r => r.Value.InputXml == sInputXml).Select(r => r.Key).DefaultIfEmpty(0).Max();
        if (iId == 0)
        {
            return Reply("F", "", "2", "1", "No bulk report was queued for this input", null);
        }
        Report objReport = _Reports[iId];
        XElement xFile = new XElement("FILE",
            new XElement(sFlag == "C" ? "SCHEDULE_STATUS" : "STATUS", "Success"),
            new XElement("FILE_PATH", _BaseUrl + "reports/" + iId + "/" + objReport.FileName),
            new XElement("FILE_NAME", objReport.FileName));
        return Reply("S", iId.ToString(), "0", "0", "Bulk report " + iId + " is ready", new XElement("FILES", xFile));
    }

    private string Delete(string sInputXml)
    {
        int iId;
        try
        {
            iId = Convert.ToInt32(XDocument.Parse(sInputXml).Root.Element("BULK_REPORT_ID").Value.Trim());
        }
        catch (Exception)
        {
            iId = 0;
        }
        if (!_Reports.Remove(iId))
        {
            return Reply("", "", "2", "1", "No bulk report " + iId + " to delete", null);
        }
        return Reply("", iId.ToString(), "0", "0", "Bulk report " + iId + " deleted", null);
    }

    private static string Reply(string sReportStatus, string sReportId, string sErrorId, string sErrorFlag, string sMessage, XElement xFiles)
    {
        return new XElement("RESULT",
            new XElement("REPORT_STATUS", sReportStatus),
            new XElement("BULK_REPORT_ID", sReportId),
            new XElement("ERROR_ID", sErrorId),
            new XElement("ERROR_FLAG", sErrorFlag),
            new XElement("MESSAGE", sMessage),
            xFiles).ToString(SaveOptions.DisableFormatting);
    }

    private byte[] ReadPdf(string sUrlPath)
    {
        string[] sParts = sUrlPath.Trim('/').Split('/');
        int iId;
        lock (_Reports)
        {
            if (sParts.Length == 3 && sParts[0] == "reports" && int.TryParse(sParts[1], out iId) && _Reports.ContainsKey(iId) && _Reports[iId].FileName == sParts[2])
            {
                return _Reports[iId].Pdf;
            }
        }
        return null;
    }

    /// <summary>
    /// A one-page PDF with the title and the input's text, in Helvetica.
    /// </summary>
    private static byte[] RenderPdf(string sTitle, string sText)
    {
        string sContent = "BT /F1 14 Tf 50 750 Td (" + PdfText(sTitle) + ") Tj /F1 10 Tf 0 -24 Td (" + PdfText(sText) + ") Tj ET";
        string[] sObjects =
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
            "<< /Length " + sContent.Length + " >>\nstream\n" + sContent + "\nendstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
        };
        StringBuilder sbPdf = new StringBuilder("%PDF-1.4\n");
        List<int> iOffsets = new List<int>();
        for (int i = 0; i < sObjects.Length; i++)
        {
            iOffsets.Add(sbPdf.Length);
            sbPdf.Append((i + 1) + " 0 obj\n" + sObjects[i] + "\nendobj\n");
        }
        int iXref = sbPdf.Length;
        sbPdf.Append("xref\n0 " + (sObjects.Length + 1) + "\n0000000000 65535 f \n");
        foreach (int iOffset in iOffsets)
        {
            sbPdf.Append(iOffset.ToString("D10") + " 00000 n \n");
        }
        sbPdf.Append("trailer\n<< /Size " + (sObjects.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + iXref + "\n%%EOF\n");
        return Encoding.ASCII.GetBytes(sbPdf.ToString());
    }

    private static string PdfText(string sText)
    {
        StringBuilder sbText = new StringBuilder();
        foreach (char c in sText)
        {
            char cOut = c < 32 || c > 126 ? ' ' : c;
            if (cOut == '(' || cOut == ')' || cOut == '\\')
            {
                sbText.Append('\\');
            }
            sbText.Append(cOut);
        }
        return sbText.ToString();
    }
}

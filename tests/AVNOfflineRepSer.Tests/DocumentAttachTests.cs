/*
 * Checks that FileDownloadUpload.UploadFileDocAttach files a document under the attachment store
 * in folders named by its number and component arguments, and that a second upload of the same
 * name overwrites the first copy.
 */
using System.IO;
using Xunit;

public class DocumentAttachTests
{
    [Fact]
    public void UploadFileDocAttachFilesTheDocumentAndReplacesAnEarlierOne()
    {
        string sFile = Path.Combine(Directory.CreateDirectory("Attach").FullName, "attach.pdf");
        FileDownloadUpload objFDU = new FileDownloadUpload(Path.GetDirectoryName(sFile), "");
        string sFiled = Path.Combine(StandIns.AttachmentStore, "7", "DOCS", "attach.pdf");

        File.WriteAllText(sFile, "first");
        Assert.True(objFDU.UploadFileDocAttach(7, "DOCS", "tester", "", sFile));
        File.WriteAllText(sFile, "second");
        Assert.True(objFDU.UploadFileDocAttach(7, "DOCS", "tester", "", sFile));

        Assert.Equal("second", File.ReadAllText(sFiled));
    }
}

/*
 * Moves report files: it downloads PDFs from a URL into a local report folder, pushes a local file
 * to an FTP server, or passes it to the document attachment helper. The constructor normalises the
 * report folder path and stores the service URL, which the later calls read. DownLoadFile builds
 * targets by appending names to that path and checks that they stay inside it. The FTP upload
 * streams the file in chunks, while the attachment upload turns any exception into false.
 */
using System;
using System.IO;
using System.Net;
using AVN.DocAth.Helper;

 /// <summary>
    /// Class for downloading report files to the local report path and uploading files to FTP or the document attachment service
    /// </summary>
    public class FileDownloadUpload
    {
        string _ReportFilePath;
        string _DocAttachWebServiceURL;
        string _Protocol = "file";

        public FileDownloadUpload(string ReportFilePath, string DocAttachWebServiceURL)
        {
            // An empty path fails here on the index at len - 1.
            int len = ReportFilePath.Length;

            // get rid of double backslashes
            if (ReportFilePath[len - 1] == '\\')
            {
                // Trailing "\\\\" loses one backslash, so "C:\\Reports\\\\" becomes
                // "C:\\Reports\\". A single trailing backslash is kept, and any other ending gets
                // "/" appended, so "C:\\Reports" becomes "C:\\Reports/".
                if (ReportFilePath[len - 1] == ReportFilePath[len - 2])
                {
                    ReportFilePath = ReportFilePath.Remove(len - 1);
                }
            }
            else
            {
                ReportFilePath = ReportFilePath + "/";
            }

            _ReportFilePath = ReportFilePath;
            _DocAttachWebServiceURL = DocAttachWebServiceURL;
        }

        #region public string DownLoadFile(string sFilePath, string sFileName)
        /// <summary>
        /// Downloads a PDF file to the local report path.
        /// </summary>
        /// <param name="sFilePath"></param>
        /// <param name="sFileName"></param>
        /// <returns></returns>
        public string DownLoadFile(string sFilePath, string sFileName)
        {
            string sFullReportPath;

            // The match is case-sensitive and can occur anywhere in the source path. Any other
            // source writes nothing and returns an empty string.
            if (sFilePath.IndexOf(".pdf") != -1)
            {
                sFullReportPath = _ReportFilePath + sFileName;
                // This rejects names such as "..\\x.pdf" whose resolved path leaves the report
                // folder.
                if (!IsInsideReportFolder(sFullReportPath))
                {
                    throw new ArgumentException("The file name must refer to a file inside the report folder.", "sFileName");
                }
                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadFile(sFilePath.Replace("\\", "//"), sFullReportPath);
                    return sFullReportPath;
                }
            }

            return "";
        }

        private bool IsInsideReportFolder(string sPath)
        {
            string sBase = Path.GetFullPath(_ReportFilePath);
            if (!sBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                // The added separator stops "C:\\Reports2\\a.pdf" from matching a base of
                // "C:\\Reports".
                sBase += Path.DirectorySeparatorChar;
            }
            string sFull = Path.GetFullPath(sPath);
            // The length test rejects the folder itself, and the prefix test ignores case.
            return sFull.Length > sBase.Length && sFull.StartsWith(sBase, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        public bool UpLoadFileToFTP(string sFileName, string sFTP_Path, string sUserName, string sPassword)
        {
            bool ifUploaded = true;

            FileInfo fileInfo = new FileInfo(sFileName);
            // Only the local file's name is appended, so sFTP_Path must already end with "/".
            FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(sFTP_Path + fileInfo.Name);
            ftpRequest.Method = WebRequestMethods.Ftp.UploadFile;
            ftpRequest.Credentials = new NetworkCredential(sUserName, sPassword);
            ftpRequest.ContentLength = fileInfo.Length;
            // A null proxy makes the request connect directly.
            ftpRequest.Proxy = null;

            FileStream fs = fileInfo.OpenRead();
            int buffLength = 2048;
            byte[] buff = new byte[buffLength];
            int contentLen;
            Stream strm;
            try
            {
                strm = ftpRequest.GetRequestStream();
                // Copies 2048 bytes at a time until Read returns 0 at end of file.
                contentLen = fs.Read(buff, 0, buffLength);

                while (contentLen != 0)
                {
                    strm.Write(buff, 0, contentLen);
                    contentLen = fs.Read(buff, 0, buffLength);
                }
                strm.Close();
            }
            catch (Exception)
            {
                ifUploaded = false;
                // The exception reaches the caller after the finally block closes the local
                // stream.
                throw;
            }
            finally
            {
                fs.Close();
            }

            // The response is read only after the request stream is closed.
            FtpWebResponse uploadResponse = (FtpWebResponse)ftpRequest.GetResponse();
            if (uploadResponse.StatusCode == FtpStatusCode.ClosingData)
            {
                ifUploaded = true;

                // The local file is deleted only when the server replies 226, transfer complete.
                if (File.Exists(sFileName))
                {
                    File.Delete(sFileName);
                }
            }
            // The response is closed whatever status the server returned.
            uploadResponse.Close();

            return ifUploaded;
        }
        public bool UploadFileDocAttach(int iOuid, string sComponentId, string sUser, string sRole, string sFileName, string sProtocol = "file")
        {
            bool ifUploaded = false;


            try
            {
                AvnDocAthHelper docathHelper = new AvnDocAthHelper();
                System.IO.FileInfo FileInfo = new System.IO.FileInfo(sFileName);
                docathHelper.Ouid = iOuid.ToString();
                docathHelper.ComponentId = sComponentId;
                docathHelper.FileName = FileInfo.Name;
                // The helper receives the folder and the bare name separately.
                docathHelper.SourcePath = FileInfo.Directory.FullName;
                docathHelper.Protocol = sProtocol;
                docathHelper.Role = sRole;
                docathHelper.User = sUser;
                docathHelper.RequestId = "";
                docathHelper.SubFolder = "";
                docathHelper.ActionIfFileExists = "ov";
                docathHelper.Actual_Dest_path = "";

                // The service URL is only assigned when it is non-empty. Otherwise the helper
                // keeps its own value.
                if (_DocAttachWebServiceURL != "" && _DocAttachWebServiceURL != null)
                {
                    docathHelper.DocAttachWebServiceURL = _DocAttachWebServiceURL;
                }

                ifUploaded = docathHelper.UploadDocument();

                return ifUploaded;
            }
            catch
            {
                // When UploadDocument or any setup step throws, ifUploaded is still false, so
                // failures are returned as false.
                return ifUploaded;
            }
        }
        
       

    }

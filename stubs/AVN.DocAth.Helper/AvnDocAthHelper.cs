// Stand-in for the document attachment helper library AVN.DocAth.Helper. Instead of calling the
// document attachment web service, it files the document in a folder on this machine: the
// attachment store named by DocAttachWebServiceURL (relative to this assembly's folder unless
// rooted), under Ouid/ComponentId.
using System.IO;

namespace AVN.DocAth.Helper
{
    public class AvnDocAthHelper
    {
        public string Ouid { get; set; }
        public string ComponentId { get; set; }
        public string FileName { get; set; }
        public string SourcePath { get; set; }
        public string Protocol { get; set; }
        public string Role { get; set; }
        public string User { get; set; }
        public string RequestId { get; set; }
        public string SubFolder { get; set; }
        public string ActionIfFileExists { get; set; }
        public string Actual_Dest_path { get; set; }
        public string DocAttachWebServiceURL { get; set; } = "DocAttachStore";

        /// <summary>
        /// Copies SourcePath/FileName into the store; an existing file is replaced only when
        /// ActionIfFileExists is "ov". True when the file was filed.
        /// </summary>
        public bool UploadDocument()
        {
            string sStore = Path.Combine(Path.GetDirectoryName(typeof(AvnDocAthHelper).Assembly.Location), DocAttachWebServiceURL);
            string sFolder = Path.Combine(sStore, Ouid, ComponentId);
            string sTarget = Path.Combine(sFolder, FileName);
            if (File.Exists(sTarget) && ActionIfFileExists != "ov")
            {
                return false;
            }
            Directory.CreateDirectory(sFolder);
            File.Copy(Path.Combine(SourcePath, FileName), sTarget, true);
            return true;
        }
    }
}

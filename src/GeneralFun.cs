/*
 * Writes error text to a monthly log file and, when a DBAction was supplied, also records the
 * error through DBAction.PopulateErrorLog. The ErrorLog overloads build a timestamped message,
 * walking an exception's InnerException chain where one is given, and hand it to a Write overload
 * before making the database call. Because the file write comes first, a database failure still
 * leaves the text entry. The Write overloads resolve the file path, replacing an empty log folder
 * with the application's startup folder and keeping that in _LogFilePath for later calls.
 */
using System;
using System.IO;
using System.Windows.Forms;

public class GeneralFun
{
    private string _LogFilePath;
    /// <summary>
    /// May be null, in which case the ErrorLog overloads write only to the file.
    /// </summary>
    private DBAction DB;

    /// <summary>
    /// DBa is taken by ref, but only its reference is stored. Assigning a different object to the
    /// caller's variable later does not change DB.
    /// </summary>
    public GeneralFun(string LogFilePath, ref DBAction DBa)
    {
        _LogFilePath = LogFilePath;
        DB = DBa;
    }


    /// <summary>
    /// Write Exception
    /// </summary>
    /// <param name="ex"></param>
    public void ErrorLog(Exception ex)
    {
        // Passes a null location. String concatenation renders it as empty text in the file, and
        // PopulateErrorLog sends it as "~#~".
        ErrorLog(ex, null);
    }

    /// <summary>
    /// Write Exception
    /// </summary>
    /// <param name="ex"></param>
    /// <param name="ErrorAt"></param>
    public void ErrorLog(Exception ex, string ErrorAt)
    {
        // The outermost message is saved before the loop replaces ex with its inner exceptions.
        // Only this message goes to the database, while the file gets the whole chain. ex must not
        // be null.
        string errmsg = ex.Message;
        string ErrorStr = DateTime.Now.ToString() + " Error encountered! " + ErrorAt;

        // A do-while loop ensures the outer exception is always written. For example, an exception
        // with one inner exception adds two separator-and-message blocks.
        do
        {
            ErrorStr = ErrorStr + Environment.NewLine + Environment.NewLine + "*****************************************************" + Environment.NewLine + ex.Message;
            ex = ex.InnerException;
        } while (ex != null);

        ErrorLog(ErrorStr);
        if (DB != null)
        {
            // Zero ids and a null batch id and category are sent here; PopulateErrorLog turns them
            // into -915 and "~#~".
            DB.PopulateErrorLog(0, null, 0, null, 0, errmsg, ErrorAt);
        }
    }


    /// <summary>
    /// Write Exception
    /// </summary>
    /// <param name="errmsg"></param>
    /// <param name="ErrorAt"></param>
    /// <param name="FileName"></param> 
    public void ErrorLog(string errmsg, string ErrorAt, string FileName)
    {
        string strMessage = DateTime.Now.ToString() +
                        " Error encountered! " +
                        ErrorAt + "" + Environment.NewLine + errmsg;
        // Goes to the two-argument Write. Only an empty FileName selects the monthly default log;
        // any other value is used as the path as given.
        ErrorLog(strMessage, FileName);
        if (DB != null)
        {
            DB.PopulateErrorLog(0, null, 0, null, 0, errmsg, ErrorAt);
        }
    }

    /// <summary>
    /// Write Exception
    /// </summary>
    /// <param name="ex"></param>
    /// <param name="Ouid"></param>
    /// <param name="sBatchId"></param>
    /// <param name="ReportId"></param>
    /// <param name="ReportCat"></param>
    /// <param name="ErrorAt"></param>
    public void ErrorLog(Exception ex, int Ouid, string sBatchId, int ReportId, string ReportCat, string ErrorAt)
    {
        string errmsg = ex.Message;

        // This header starts with two blank lines and shows the batch id, whereas the two-argument
        // exception overload shows ErrorAt in its header. Here ErrorAt goes only to the database.
        string ErrorStr = Environment.NewLine + Environment.NewLine +
                      DateTime.Now.ToString() +
                      " Error encountered! " +
                      "(Batch id : " + sBatchId + ")";
        do
        {

            ErrorStr = ErrorStr + Environment.NewLine + "*****************************************************" + Environment.NewLine + ex.Message;
            ex = ex.InnerException;
        } while (ex != null);

        ErrorLog(ErrorStr);

        if (DB != null)
        {
            DB.PopulateErrorLog(Ouid, sBatchId, ReportId, ReportCat, 0, errmsg, ErrorAt);
        }
    }


    /// <summary>
    /// Write Exception
    /// </summary>
    /// <param name="Ouid"></param>
    /// <param name="sBatchId"></param>
    /// <param name="ReportId"></param>
    /// <param name="ReportCat"></param>
    /// <param name="ErrorId"></param>
    /// <param name="ErrorDesc"></param>
    /// <param name="ErrorAt"></param>
    public void ErrorLog(int Ouid, string sBatchId, int ReportId, string ReportCat, int ErrorId, string ErrorDesc, string ErrorAt)
    {
        string errmsg = ErrorDesc;

        string ErrorStr = Environment.NewLine + Environment.NewLine +
                       DateTime.Now.ToString() +
                       " Error encountered! " +
                       "(Batch id : " + sBatchId + ")";

        // There is no exception chain here, so exactly one separator block followed by ErrorDesc
        // is written.
        ErrorStr = ErrorStr + Environment.NewLine + "*****************************************************" + Environment.NewLine + ErrorDesc;
        ErrorLog(ErrorStr);

        if (DB != null)
        {
            // Unlike the exception overloads, this one passes the caller's ErrorId through rather
            // than 0.
            DB.PopulateErrorLog(Ouid, sBatchId, ReportId, ReportCat, ErrorId, errmsg, ErrorAt);
        }
    }

    /// <summary>
    /// Write Exception
    /// </summary>
    /// <param name="ErrMsg"></param>
    public void ErrorLog(string ErrMsg)
    {
        Write(ErrMsg);
    }

    /// <summary>
    /// Write exception with Filename
    /// </summary>
    /// <param name="ErrMsg"></param>
    /// <param name="FileName"></param>
    public void ErrorLog(string ErrMsg, string FileName)
    {
        Write(ErrMsg, FileName);
    }

    /// <summary>
    /// Write exception to the Log
    /// </summary>
    /// <param name="strMessage"></param>
    public void Write(string strMessage)
    {
        if (_LogFilePath == "" || _LogFilePath == null)
        {
            // The fallback folder is stored back into _LogFilePath, so later calls reuse it. A
            // configured folder must end with a separator because the file name is appended
            // directly; "D:\Logs" would put the file in D:\ with a name starting "Logs".
            _LogFilePath = Application.StartupPath + "\\";
        }
        // The year_month suffix gives one file per calendar month, and each entry is appended to
        // the current month's file.
        string sPath = _LogFilePath + "AVNOfflineReportingLog_" + DateTime.Now.ToString("yyyy_MM") + ".log";
        Write(sPath, strMessage, true);
    }

    /// <summary>
    /// Write Exception to the Log
    /// </summary>
    /// <param name="strMessage"></param>
    /// <param name="FileName"></param>
    public void Write(string strMessage, string FileName)
    {
        if (FileName == "")
        {
            if (_LogFilePath == "" || _LogFilePath == null)
            {
                _LogFilePath = Application.StartupPath + "\\";
            }
            FileName = _LogFilePath +
                        "AVNOfflineReportingLog_" +
                        DateTime.Now.ToString("yyyy_MM") +
                        ".log";
        }
        // The three-argument overload takes the path first and the text second, the reverse of
        // this method's parameters.
        Write(FileName, strMessage, true);
    }


    /// <summary>
    /// Write Exception
    /// </summary>
    /// <param name="FileName"></param>
    /// <param name="Contents"></param>
    /// <param name="isAppended"></param>
    public void Write(string FileName, string Contents, bool isAppended)
    {
        // The added newline plus WriteLine's own line ending leave a blank line after every entry.
        // Opening in append mode creates the file if it is missing, but the folder must already
        // exist.
        Contents = Contents + Environment.NewLine;
        using (TextWriter twWriter = new StreamWriter(FileName, isAppended))
        {
            twWriter.WriteLine(Contents);
            twWriter.Close();
        }
    }

}

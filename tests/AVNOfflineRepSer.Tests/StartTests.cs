/*
 * Runs the built program as its own mono process from a temp folder. CopyProgram copies the exe,
 * the DocAth helper dll and the settings file with one text replacement, and Start launches the
 * copy with /console and reads its standard output. The running test waits for a queued request in
 * the shared StandIns data to reach C. The failure theory breaks one prerequisite and reads the
 * log file written beside the exe.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

/// <summary>
/// The start as a user runs it: "mono AVNOfflineRepSer.exe /console" in a copy of the build output,
/// so that Initialize finds the settings file beside the exe.
/// </summary>
[Collection("stand-ins")]
public class StartTests
{
    private StandIns _StandIns;

    public StartTests(StandIns objStandIns)
    {
        _StandIns = objStandIns;
    }

    private static string CopyProgram(string sSettingsFrom, string sSettingsTo)
    {
        // A new GUID-named folder for each call keeps one run's files and log apart from
        // another's.
        string sFolder = Path.Combine(Path.GetTempPath(), "AVNOfflineRepSer-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(sFolder, "Logs"));
        Directory.CreateDirectory(Path.Combine(sFolder, "Reports"));
        File.Copy("AVNOfflineRepSer.exe", Path.Combine(sFolder, "AVNOfflineRepSer.exe"));
        File.Copy("AVN.DocAth.Helper.dll", Path.Combine(sFolder, "AVN.DocAth.Helper.dll"));
        File.WriteAllText(Path.Combine(sFolder, "AVNOfflineRepSettings.ini"), File.ReadAllText("AVNOfflineRepSettings.ini").Replace(sSettingsFrom, sSettingsTo));
        return sFolder;
    }

    private static Process Start(string sFolder)
    {
        ProcessStartInfo psiStart = new ProcessStartInfo("mono", "AVNOfflineRepSer.exe /console");
        psiStart.WorkingDirectory = sFolder;
        psiStart.UseShellExecute = false;
        psiStart.RedirectStandardOutput = true;
        // MONO_IOMAP=all makes Mono ignore case and separator differences in file paths.
        psiStart.EnvironmentVariables["MONO_IOMAP"] = "all";
        return Process.Start(psiStart);
    }

    [Fact]
    public void StartedServiceRunsTheReportJobsOnItsTimer()
    {
        // Cutting the interval from 10000 to 2000 lets the jobs finish within the loop's wait of
        // about 20 s (100 × 200 ms).
        string sFolder = CopyProgram("<Intervel>=10000", "<Intervel>=2000");
        DataRow drReport = _StandIns.AddRequest("START", "R", "P");
        using (Process prService = Start(sFolder))
        {
            Assert.Equal("The service is running; end it with Ctrl+C.", prService.StandardOutput.ReadLine());
            for (int i = 0; i < 100 && drReport["BATCH_STATUS"].ToString() != "C"; i++)
            {
                Thread.Sleep(200);
            }
            prService.Kill();
        }
        Assert.Equal("C", drReport["BATCH_STATUS"]);
        // The attachment store resolves beside the helper dll, so for the copied program it lies
        // inside sFolder.
        Assert.True(File.Exists(Path.Combine(sFolder, "DocAttachStore", "1", "SALES", "BulkReport_" + drReport["REPORT_ID"] + ".pdf")));
    }

    [Theory]
    [InlineData("AVNOfflineRepSettings.ini", "INI File '")]
    [InlineData("Reports", "Report File folder '")]
    [InlineData("<Password>=avnrep123", "SQL Login Credential is incorrect")]
    public void StartFailsAndLogsWhy(string sBroken, string sLogged)
    {
        // Only the password case changes the settings. For the other two cases the replacement
        // changes nothing, and the named file or folder is deleted below; nothing in the folder is
        // named <Password>=avnrep123, so the password case deletes nothing.
        string sFolder = CopyProgram("<Password>=avnrep123", sBroken.StartsWith("<") ? "<Password>=wrong" : "<Password>=avnrep123");
        if (File.Exists(Path.Combine(sFolder, sBroken)))
        {
            File.Delete(Path.Combine(sFolder, sBroken));
        }
        else if (Directory.Exists(Path.Combine(sFolder, sBroken)))
        {
            Directory.Delete(Path.Combine(sFolder, sBroken));
        }
        using (Process prService = Start(sFolder))
        {
            Assert.Equal("The service could not start; the log file beside the exe says why.", prService.StandardOutput.ReadLine());
            prService.WaitForExit();
        }
        // This is AVNOfflineReportLog.log beside the exe, not the monthly log under Logs.
        Assert.Contains(sLogged, File.ReadAllText(Path.Combine(sFolder, "AVNOfflineReportLog.log")));
    }
}

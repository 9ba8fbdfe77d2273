using System;
using System.ServiceProcess;
using System.Threading;

/// <summary>
/// The Windows service: on start it initializes DWRepGen and runs its report jobs on a timer.
/// </summary>
public class AVNOfflineRepService : ServiceBase
{
    private DWRepGen.DWRepGen DWRep;
    private System.Timers.Timer tmrReport;

    public AVNOfflineRepService()
    {
        ServiceName = "AVNOfflineRepSer";
    }

    /// <summary>
    /// Service entry; "/console" runs the same start outside a service manager until the process is ended.
    /// </summary>
    /// <param name="args"></param>
    public static void Main(string[] args)
    {
        AVNOfflineRepService objService = new AVNOfflineRepService();
        if (args.Length > 0 && args[0] == "/console")
        {
            if (!objService.StartJobs())
            {
                Console.WriteLine("The service could not start; the log file beside the exe says why.");
                return;
            }
            Console.WriteLine("The service is running; end it with Ctrl+C.");
            Thread.Sleep(Timeout.Infinite);
        }
        else
        {
            ServiceBase.Run(objService);
        }
    }

    protected override void OnStart(string[] args)
    {
        if (!StartJobs())
        {
            Stop();
        }
    }

    protected override void OnStop()
    {
        if (tmrReport != null)
        {
            tmrReport.Stop();
        }
    }

    /// <summary>
    /// Initialize DWRepGen and, when it succeeds, start the timer of the three report jobs
    /// </summary>
    /// <returns>false when Initialize fails; the log says why</returns>
    private bool StartJobs()
    {
        DWRep = new DWRepGen.DWRepGen();
        if (!DWRep.Initialize())
        {
            return false;
        }
        tmrReport = new System.Timers.Timer(DWRep.gi.TimerInterval);
        tmrReport.Elapsed += DWRep.DWRepGenerate;
        tmrReport.Elapsed += DWRep.DWRepFetchStatus;
        tmrReport.Elapsed += DWRep.DWRepFetchConsRep;
        tmrReport.Start();
        return true;
    }
}

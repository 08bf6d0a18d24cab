/*
 * Keeps a named process running: every three seconds it looks for processes with that name, and
 * when none exist it runs a stop batch file, pauses one second, then runs a start batch file.
 */
using System.Diagnostics;
using System.Threading;

namespace BridgeWatchDog
{
    class Program
    {
        static void Main(string[] args)
        {
            string WatchProcess;
            string StartBatFile;
            string StopBatFile;

            // Any argument count other than exactly three falls back to all three defaults.
            if (args.Length != 3)
            {
                WatchProcess = "php";
                StartBatFile = "StartAll.bat";
                StopBatFile = "StopAll.bat";
            }
            else
            {
                WatchProcess = args[0];
                StartBatFile= args[1];
                StopBatFile = args[2];
            }


            while (true)
            {
                Process[] processes = Process.GetProcessesByName(WatchProcess);

                if (processes.Length == 0)
                {
                    RunBatFile(StopBatFile);
                    Thread.Sleep(1000);
                    RunBatFile(StartBatFile);
                }
                Thread.Sleep(3000);
            }
        }

        private static void RunBatFile(string filename)
        {
            // Process.Start may return null, which the null-conditional guards; disposing releases
            // only the handle and does not wait for the batch file to finish.
            Process.Start(new ProcessStartInfo(filename) { UseShellExecute = false, RedirectStandardOutput = false })?.Dispose();
        }
    }
}

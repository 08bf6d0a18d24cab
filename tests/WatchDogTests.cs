/*
 * Tests launch the built watchdog with a process name and script names, then check the order in
 * which the scripts append their names to a log file.
 */
using System.Diagnostics;
using Xunit;

// Each test runs the built watchdog in a new folder whose scripts log their names.
public class WatchDogTests : IDisposable
{
    static readonly string Self = Process.GetCurrentProcess().ProcessName;
    readonly List<Process> started = new();

    /// <summary>
    /// Kill(true) ends each started process tree so no watchdog outlives the test class.
    /// </summary>
    public void Dispose() => started.ForEach(p => p.Kill(true));

    string Start(params string[] args)
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        foreach (var s in new[] { "start", "stop", "StartAll.bat", "StopAll.bat" })
        {
            var file = Path.Combine(dir, s);
            // Each script appends its own name, so line order in the log records call order.
            File.WriteAllText(file, $"#!/bin/sh\necho {s} >> log\n");
            File.SetUnixFileMode(file, UnixFileMode.UserRead | UnixFileMode.UserExecute);
        }
        var dll = AppContext.BaseDirectory + "BridgeWatchDog.dll";
        // The temp folder is the watchdog's working directory and holds both the scripts and the
        // log.
        started.Add(Process.Start(new ProcessStartInfo("dotnet", [dll, .. args]) { WorkingDirectory = dir })!);
        return dir;
    }

    // The log's first n lines, waited for up to a minute.
    static string[] Log(string dir, int n)
    {
        var log = Path.Combine(dir, "log");
        // Polls every 100 ms; on timeout the loop just ends, and the read below throws if the file
        // or enough lines are missing.
        for (var end = DateTime.Now.AddMinutes(1); DateTime.Now < end; Thread.Sleep(100))
            if (File.Exists(log) && File.ReadAllLines(log).Length >= n) break;
        return File.ReadAllLines(log)[..n];
    }

    [Fact]
    public void RestartsStopThenStartOnEachCheck() =>
        Assert.Equal(new[] { "stop", "start", "stop", "start" }, Log(Start("none-such", "start", "stop"), 4));

    [Fact]
    public void LeavesARunningProcessAlone()
    {
        var running = Start(Self, "start", "stop");
        Log(Start("none-such", "start", "stop"), 4); // one beside it has checked twice
        // No log file means neither script ran.
        Assert.False(File.Exists(Path.Combine(running, "log")));
    }

    [Fact]
    public void OneOrTwoArgumentsTakeTheDefaults()
    {
        foreach (var args in new[] { new[] { Self }, new[] { Self, "start" } })
            Assert.Equal(new[] { "StopAll.bat", "StartAll.bat" }, Log(Start(args), 2));
    }
}

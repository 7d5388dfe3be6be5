/*
 * Wraps one run of the game for a test. The constructor resets the engine and the process-wide
 * StandIn settings, picks the data folder, sends engine log lines into Log and starts the host.
 * After that, Run feeds semicolon-separated host commands and returns their output. OpenStage
 * jumps straight into a stage, StartServer launches the built GameServer on a free loopback port,
 * and AssertNoException scans the log. Parallel test runs are turned off, because Engine, StandIn
 * and Resources.Root are shared by the whole process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh run of the game on the stand-in, driven by host commands.</summary>
public class Session
{
    /// <summary>
    /// Collects every engine log line of this run; tests and AssertNoException search it as text.
    /// </summary>
    public readonly StringWriter Log = new StringWriter();

    public Session(string argDataFolder = null)
    {
        Engine.Reset();
        // Without a folder, each Session gets a new one named from a GUID, so saves never carry
        // over between tests.
        StandIn.DataFolder = argDataFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        // Both are cleared so a value from an earlier test does not leak into this one; callers
        // set them again after construction.
        StandIn.ServerUrl = null;
        StandIn.LocalPlayer = null;
        Engine.Reset();
        Engine.Log = Log.WriteLine;
        Host.Start();
    }

    /// <summary>Runs host commands, one a line, and returns what they printed.</summary>
    public string Run(string argScript)
    {
        StringWriter output = new StringWriter();
        // Every ';' becomes a line break, so a single command can never contain a semicolon.
        Host.Run(new StringReader(argScript.Replace(';', '\n')), output);
        return output.ToString();
    }

    /// <summary>Opens a stage of a mode in GamePlay, as the menu's stage list does.</summary>
    public void OpenStage(Modes argMode, int argStage)
    {
        // The first wait lets startup finish before the stage data is changed.
        Run("wait 2");
        // The mode is set before ParseStageData is called with the stage number, as the menu's
        // stage list does.
        DataManager.Instance.StageData.StageMode = argMode;
        DataManager.Instance.ParseStageData(argStage);
        SceneManager.LoadScene("GamePlay");
        Run("wait 2");
    }

    // The built server stand-in on a free loopback port; stopped by the caller.
    public static Process StartServer(string argFile, out int argPort, string argVersion = "1.0.0")
    {
        // Port 0 lets the OS choose a free port. The listener is stopped at once, so the port is
        // only likely, not certain, to be free when the server binds it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        argPort = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
        // Walks up from the test binaries until a folder holds stubs/GameServer; with none, dir
        // becomes null and the loop throws.
        while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "GameServer"))) {
            dir = dir.Parent;
        }
        // When several builds exist, the most recently written GameServer.dll is used.
        string dll = Directory.GetFiles(Path.Combine(dir.FullName, "stubs", "GameServer", "bin"), "GameServer.dll", SearchOption.AllDirectories)
            .OrderByDescending(File.GetLastWriteTimeUtc).First();

        ProcessStartInfo info = new ProcessStartInfo("dotnet", $"\"{dll}\" {argPort} \"{argFile}\" {argVersion}") { RedirectStandardOutput = true, UseShellExecute = false };
        Process server = Process.Start(info);
        ManualResetEventSlim listening = new ManualResetEventSlim();
        // Any first line of server output is taken as the sign that it is listening.
        server.OutputDataReceived += (argSender, argEvent) => listening.Set();
        server.BeginOutputReadLine();
        // The test fails if no output line arrives within 15 seconds.
        Assert.True(listening.Wait(15000), "server did not start");
        return server;
    }

    public void AssertNoException()
    {
        // Any "Exception:" in the log fails the test, even one the game caught and logged.
        Assert.DoesNotContain("Exception:", Log.ToString());
    }
}

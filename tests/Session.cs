using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh run of the game on the stand-in, driven by host commands.</summary>
public class Session
{
    public readonly StringWriter Log = new StringWriter();

    public Session(string argDataFolder = null)
    {
        Engine.Reset();
        StandIn.DataFolder = argDataFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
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
        Host.Run(new StringReader(argScript.Replace(';', '\n')), output);
        return output.ToString();
    }

    public void AssertNoException()
    {
        Assert.DoesNotContain("Exception:", Log.ToString());
    }
}

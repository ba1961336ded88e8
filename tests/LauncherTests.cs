using System.Diagnostics;
using Xunit;

namespace Launcher.Tests;

public class LauncherTests : IDisposable
{
    private static readonly string StandInSetup = Path.Combine(AppContext.BaseDirectory, "DokanSetup.exe");
    private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    public LauncherTests()
    {
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Launcher.exe"), Path.Combine(dir, "Launcher.exe"));
        // Clears a dll left by an earlier run before the test starts.
        Dispose();
    }

    public void Dispose() => Sh("rm -f /usr/lib/dokan2.dll");

    private static string Sh(string command)
    {
        using Process process = Process.Start(new ProcessStartInfo("sh", $"-c \"{command}\"") { UseShellExecute = false, RedirectStandardOutput = true });
        // Reads all output before waiting, so a full pipe cannot keep the child from exiting.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    // Starts Launcher.exe under Mono, answers each box, found by its title, with the key after it, and returns the exit code.
    private int Run(params string[] titlesAndKeys)
    {
        using Process launcher = Process.Start("mono", Path.Combine(dir, "Launcher.exe"));
        for (int i = 0; i < titlesAndKeys.Length; i += 2)
        {
            string window = "";
            // Polls up to 100 times at 200 ms, about 20 seconds per box.
            for (int tries = 0; window == "" && tries < 100; tries++)
            {
                Thread.Sleep(200);
                // Titles are anchored patterns: "DocLock" matches only that exact title, while
                // "DocLock .+" needs a suffix.
                window = Sh($"xdotool search --name '^{titlesAndKeys[i]}$' | head -1").Trim();
            }
            Sh($"xdotool windowfocus --sync {window} key {titlesAndKeys[i + 1]}");
        }

        bool exited = launcher.WaitForExit(30000);
        if (!exited)
        {
            // Kills a hung launcher before the assert fails, so it does not outlive the test.
            launcher.Kill();
        }

        Assert.True(exited);
        return launcher.ExitCode;
    }

    private void CopyStandInSetup() => Sh($"cp {StandInSetup} {dir}");

    [Fact]
    public void WithoutDokanOrSetupShowsNotDetectedAndExits1() => Assert.Equal(1, Run("DocLock", "Return"));

    [Fact]
    public void LoadableDokanExits0WithoutBox()
    {
        Sh(StandInSetup);
        Assert.Equal(0, Run());
    }

    [Fact]
    public void YesRunsSetupAndThenDokanLoads()
    {
        CopyStandInSetup();
        Assert.Equal(0, Run("DocLock .+", "Return"));
    }

    [Fact]
    public void NoLeavesSetupUnrun()
    {
        CopyStandInSetup();
        // Tab moves focus to the second button before Return presses it.
        Assert.Equal(1, Run("DocLock .+", "Tab Return"));
        Assert.False(File.Exists("/usr/lib/dokan2.dll"));
    }

    // With its run bit the setup runs but installs nothing (restart message); without it, it cannot start (failure message).
    [Theory]
    [InlineData("+x", true)]
    [InlineData("-x", false)]
    public void SetupThatLeavesDokanUnloadableExits1(string mode, bool runs)
    {
        // The script only touches a marker file, so dokan2.dll stays absent either way.
        File.WriteAllText(Path.Combine(dir, "DokanSetup.exe"), $"#!/bin/sh\ntouch {dir}/ran\n");
        Sh($"chmod {mode} {dir}/DokanSetup.exe");
        Assert.Equal(1, Run("DocLock .+", "Return", "DocLock", "Return"));
        Assert.Equal(runs, File.Exists(Path.Combine(dir, "ran")));
    }
}

using System.Diagnostics;
using Xunit;

namespace Launcher.Tests;

public class LauncherTests
{
    private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    public LauncherTests()
    {
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Launcher.exe"), Path.Combine(dir, "Launcher.exe"));
        Sh("rm -f /usr/lib/dokan2.dll");
    }

    private static string Sh(string command)
    {
        using Process process = Process.Start(new ProcessStartInfo("sh", $"-c \"{command}\"") { UseShellExecute = false, RedirectStandardOutput = true });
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
            for (int tries = 0; window == "" && tries < 100; tries++)
            {
                Thread.Sleep(200);
                window = Sh($"xdotool search --name '^{titlesAndKeys[i]}$' | head -1").Trim();
            }
            Sh($"xdotool windowfocus --sync {window} key {titlesAndKeys[i + 1]}");
        }
        Assert.True(launcher.WaitForExit(30000));
        return launcher.ExitCode;
    }

    [Fact]
    public void WithoutDokanOrSetupShowsNotDetectedAndExits1() => Assert.Equal(1, Run("DocLock", "Return"));
}

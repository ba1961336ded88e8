/*
 * Checks whether the Dokany 2.x native library can be loaded. If it can't, offers to run a bundled
 * setup program from the application folder with elevation. The result is a bool that is true only
 * when the library loads, either at the first check or after setup. Each false result, except a
 * refused prompt or a setup process that did not start, comes with an explanatory message box.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Launcher;

internal static class DokanInstaller
{
    private const string DokanLibraryName = "dokan2.dll";

    public static bool EnsureDokanInstalled()
    {
        if (IsDokanAvailable())
        {
            return true;
        }

        string setupPath = Path.Combine(AppContext.BaseDirectory, "DokanSetup.exe");
        if (!File.Exists(setupPath))
        {
            MessageBox.Show(
                "没有检测到 Dokany 2.x 运行库。请先安装 Dokany，然后重新启动 DocLock。",
                "DocLock",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error,
                MessageBoxDefaultButton.Button1,
                MessageBoxOptions.DefaultDesktopOnly);
            return false;
        }

        DialogResult result = MessageBox.Show(
            "此电脑尚未安装 Dokany 文件系统运行库。DocLock 需要先安装该组件，是否现在安装？",
            "DocLock 首次运行",
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Information,
            MessageBoxDefaultButton.Button1,
            MessageBoxOptions.DefaultDesktopOnly);

        if (result != DialogResult.Yes)
        {
            return false;
        }

        try
        {
            // The runas verb needs UseShellExecute and asks Windows for elevation; if the user
            // declines the elevation prompt, Process.Start throws, and the catch below handles it.
            ProcessStartInfo startInfo = new()
            {
                FileName = setupPath,
                UseShellExecute = true,
                Verb = "runas",
                WorkingDirectory = AppContext.BaseDirectory
            };

            using Process? process = Process.Start(startInfo);

            if (process == null)
            {
                return false;
            }

            // Blocks until the installer exits, so the re-check below sees what it installed.
            process.WaitForExit();
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "Dokany 安装程序启动失败：" + ex.Message,
                "DocLock",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error,
                MessageBoxDefaultButton.Button1,
                MessageBoxOptions.DefaultDesktopOnly);
            return false;
        }

        if (IsDokanAvailable())
        {
            return true;
        }

        // Setup finished but the DLL still won't load; the message tells the user to restart the
        // computer as the installer asks, then relaunch.
        MessageBox.Show(
            "Dokany 安装尚未生效。请按安装程序要求重启电脑，然后重新启动 DocLock。",
            "DocLock",
            MessageBoxButtons.OK,
            MessageBoxIcon.Information,
            MessageBoxDefaultButton.Button1,
            MessageBoxOptions.DefaultDesktopOnly);
        return false;
    }

    private static bool IsDokanAvailable()
    {
        // Probes by loading the DLL through the normal search path and freeing it right away; a
        // failed load is treated as not installed.
        if (!NativeLibrary.TryLoad(DokanLibraryName, out nint handle))
        {
            return false;
        }

        NativeLibrary.Free(handle);
        return true;
    }
}

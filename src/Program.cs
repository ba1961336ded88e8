/*
 * Applies WinForms defaults, then runs the Dokany check and returns exit code 0 if the library is
 * available and 1 otherwise.
 */
using System.Windows.Forms;

namespace Launcher;

internal static class Startup
{
    public static void ConfigureApplication()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.SetHighDpiMode(HighDpiMode.SystemAware);
    }
}

internal static class Program
{
    [STAThread]
    private static int Main()
    {
        Startup.ConfigureApplication();
        return DokanInstaller.EnsureDokanInstalled() ? 0 : 1;
    }
}

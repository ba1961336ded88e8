// Stand-in for .NET 5+'s HighDpiMode and Application.SetHighDpiMode, which Mono lacks; Mono has no DPI mode to set.
namespace System.Windows.Forms;

internal enum HighDpiMode
{
    SystemAware
}

internal static class ApplicationExtensions
{
    extension(Application)
    {
        public static bool SetHighDpiMode(HighDpiMode highDpiMode) => false;
    }
}

// Stand-in for .NET 5+'s NativeLibrary, which Mono lacks: loads and frees through dlopen and dlclose.
namespace System.Runtime.InteropServices;

internal static class NativeLibrary
{
    private const int RTLD_NOW = 2;

    [DllImport("libdl.so.2")]
    private static extern nint dlopen(string fileName, int flags);

    [DllImport("libdl.so.2")]
    private static extern int dlclose(nint handle);

    public static bool TryLoad(string libraryPath, out nint handle)
    {
        handle = dlopen(libraryPath, RTLD_NOW);
        return handle != 0;
    }

    public static void Free(nint handle) => dlclose(handle);
}

// Stand-in for the maker's runtime: the version of the running program.
using System.Reflection;

namespace Lordetro.Em2s.Application;

public static class ApplicationVersionInfo
{
    public static string ProductVersion =>
        Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "1.0.0";
}

// Stand-in for the maker's view library (Awesome.Iiko.ViewSession), which no registry serves: it
// only logs that the session starts and shuts down.
using Serilog;

namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize() => Log.Information("View session started.");

        public static void Shutdown() => Log.Information("View session shut down.");
    }
}

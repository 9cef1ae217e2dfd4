using Serilog;

namespace Plugin.SailPlayPlugin
{
    public static class PluginContext
    {
        /// <summary>
        /// The global logger, carrying the plugin's name; set once EntryPoint has built it.
        /// </summary>
        public static ILogger Log { get; private set; }

        public static void Initialize()
        {
            Log = Serilog.Log.ForContext("PluginName", Consts.PluginName);
        }
    }
}

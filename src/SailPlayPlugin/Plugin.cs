/*
 * Writes the plugin's start and stop messages through the shared Serilog logger, so
 * PluginContext.Initialize must have set that logger before either method runs.
 */
using System;
using System.Collections.Generic;

namespace Plugin.SailPlayPlugin
{
    public static class Plugin
    {
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            // The :l format writes the strings without quotes, so the test sees "Plugin started:
            // iiko-sailplay official 2.5.19.".
            PluginContext.Log.Information("Plugin started: {ProjectName:l} {ReleaseType:l} {ReleaseVersion:l}.", projectName, releaseType, releaseVersion);
        }

        public static void Stop()
        {
            PluginContext.Log.Information("Plugin stopping.");
        }
    }
}

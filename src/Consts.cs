/*
 * Compile-time constants used at startup: the license module id for the plugin attribute, the
 * logging endpoints, and the project, source and release values attached to every log event.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;

        public const string SentryDsn = "https://SENTRY_PUBLIC_KEY@sentry.example/56";

        public const string ElkUrl = "https://crm4rest.elk.example";

        public const string ReleaseVersion = "2.5.19";
        public const string ReleaseType = "official";

        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";
        public const string PluginName = "SailPlayPlugin";
    }
}

// Stand-in for the host's plugin API (Resto.Front.Api), which no registry serves: just what the
// plugin calls, and the host's side that the start needs. The host's licence check is not rebuilt.
using System;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    /// <summary>
    /// The host's log: one line a call on standard output, its level first.
    /// </summary>
    public class ConsoleLog : ILog
    {
        public void Info(string message) => Console.WriteLine("INFO " + message);
        public void Warn(string message) => Console.WriteLine("WARN " + message);
        public void Error(string message) => Console.WriteLine("ERROR " + message);
        public void Error(string message, Exception exception) => Console.WriteLine("ERROR " + message + " " + exception);
    }

    public class Terminal
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class Restaurant
    {
        public string Name { get; set; }
        public string DepartmentCode { get; set; }
    }

    /// <summary>
    /// Answers with the terminal and restaurant that the host was given.
    /// </summary>
    public class Operations
    {
        public Terminal Terminal { get; set; }
        public Restaurant Restaurant { get; set; }
        public Terminal GetHostTerminal() => Terminal;
        public Restaurant GetHostRestaurant() => Restaurant;
    }

    /// <summary>
    /// Set by the host before it creates the plugin.
    /// </summary>
    public static class PluginContext
    {
        public static ILog Log { get; set; }
        public static Operations Operations { get; set; }
    }
}

namespace Resto.Front.Api.Attributes
{
    public class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
            ModuleId = moduleId;
        }

        public int ModuleId { get; }
    }
}

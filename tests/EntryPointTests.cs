/*
 * Checks loading and unloading the plugin against a host log that records each call. The
 * constructor sets the global host context for each test, and each test then creates an
 * EntryPoint. Tests assert on the recorded lines, on Sentry events caught by a scope processor, or
 * on the first request sent through a local proxy. Tests run one at a time because all of this
 * state is global.
 */
using Plugin;
using Plugin.Extensions;
using Resto.Front.Api;
using Sentry;
using Serilog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Xunit;

// Serilog's Log, the Sentry SDK and PluginContext are global.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EntryPointTests
{
    /// <summary>
    /// Stores each call as its level name and message. For an exception it adds only the type name,
    /// so assertions never depend on stack traces.
    /// </summary>
    private sealed class RecordingLog : ILog
    {
        public readonly List<string> Lines = new List<string>();
        public void Info(string message) => Lines.Add("Info " + message);
        public void Warn(string message) => Lines.Add("Warn " + message);
        public void Error(string message) => Lines.Add("Error " + message);
        public void Error(string message, Exception exception) => Lines.Add("Error " + message + " " + exception.GetType().Name);
    }

    private readonly RecordingLog log = new RecordingLog();

    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts with an empty log and the
    /// same host context. Guid.Empty fixes the terminal id that the tag check expects.
    /// </summary>
    public EntryPointTests()
    {
        PluginContext.Log = log;
        PluginContext.Operations = new Operations
        {
            Terminal = new Terminal { Id = Guid.Empty, Name = "Front 1" },
            Restaurant = new Restaurant { Name = "Cafe Central", DepartmentCode = "D-001" },
        };
    }

    [Fact]
    public void LoadStartsTheViewSessionAndThePlugin()
    {
        using (new EntryPoint())
        {
            // Loading logs the view session start before the plugin start.
            Assert.Equal(new[] { "Info View session started.", "Info Plugin started: iiko-sailplay official 2.5.19." }, log.Lines);
        }
    }

    [Fact]
    public void SinkMapsEachLevelAndUsesItsFormatProvider()
    {
        using (var logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.IikoSink(new CultureInfo("de-DE")).CreateLogger())
        {
            logger.Verbose("v");
            logger.Debug("d");
            logger.Information("{Value}", 1.5);
            logger.Warning("w");
            logger.Error("e");
            logger.Error(new Exception("x"), "e");
            logger.Fatal(new Exception("x"), "f");
        }
        // Verbose and Debug both arrive as Warn, Information as Info, and Error and Fatal as
        // Error. The de-DE culture renders 1.5 as "1,5".
        Assert.Equal(new[] { "Warn v", "Warn d", "Info 1,5", "Warn w", "Error e", "Error e Exception", "Error f Exception" }, log.Lines);
    }

    [Fact]
    public void WarningsBecomeSentryEventsWithTheHostsTags()
    {
        var events = new List<SentryEvent>();
        using (new EntryPoint())
        {
            // Returning null drops each event after it is recorded, so nothing leaves the process.
            SentrySdk.ConfigureScope(s => s.AddEventProcessor(e => { events.Add(e); return null; }));
            // Information ends up only as a breadcrumb on the later event, while Warning becomes
            // the one event.
            Log.Information("crumb");
            Log.Warning("boom");
        }
        var sent = Assert.Single(events);
        Assert.Equal(("boom", SentryLevel.Warning, "official", "2.5.19"), (sent.Message.Message, sent.Level, sent.Environment, sent.Release));
        Assert.Equal("crumb", sent.Breadcrumbs.Last().Message);
        var tags = new[] { "ProjectName", "SourceName", "ReleaseVersion", "ReleaseType", "TerminalId", "TerminalName", "RestaurantName", "DepartmentCode" };
        Assert.Equal("iiko-sailplay plugin 2.5.19 official " + Guid.Empty + " Front 1 Cafe Central D-001", string.Join(" ", tags.Select(t => sent.Tags[t])));
    }

    [Fact]
    public void EventsArePostedToTheCentralLogServer()
    {
        var proxy = new TcpListener(IPAddress.Loopback, 0);
        proxy.Start();
        var direct = HttpClient.DefaultProxy;
        // HTTPS through a proxy opens with a CONNECT line, so the first line read names the target
        // host without any TLS.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
        var plugin = new EntryPoint();
        var accept = proxy.AcceptTcpClientAsync();
        Assert.True(accept.Wait(10000));
        var request = new StreamReader(accept.Result.GetStream()).ReadLine();
        // Closed before the unload, so neither the request nor the flush on close waits for an answer.
        accept.Result.Dispose();
        proxy.Stop();
        HttpClient.DefaultProxy = direct;
        plugin.Dispose();
        Assert.StartsWith("CONNECT crm4rest.elk.example:443", request);
    }

    [Fact]
    public void AFailedStartIsLoggedAndThePluginStillLoads()
    {
        // Without operations the start throws. The only recorded line is that error, which ends
        // with the exception's type name.
        PluginContext.Operations = null;
        using (new EntryPoint())
        {
            Assert.EndsWith(" NullReferenceException", Assert.Single(log.Lines));
        }
    }

    [Fact]
    public void UnloadStopsThePluginThenTheViewSession()
    {
        new EntryPoint().Dispose();
        // Skip(2) leaves out the two load lines, leaving only the unload order.
        Assert.Equal(new[] { "Info Plugin stopping.", "Info View session shut down.", "Info Plugin stopped." }, log.Lines.Skip(2));
    }
}

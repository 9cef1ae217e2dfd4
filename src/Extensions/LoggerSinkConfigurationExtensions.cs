/*
 * Adds a WriteTo.IikoSink() option to Serilog configuration, which registers an IikoSink that
 * forwards rendered events to the host's log.
 */
using Plugin.LogEventSinks;
using Serilog;
using Serilog.Configuration;
using System;

namespace Plugin.Extensions
{
    public static class LoggerSinkConfigurationExtensions
    {
        public static LoggerConfiguration IikoSink(this LoggerSinkConfiguration loggerConfiguration, IFormatProvider formatProvider = null) =>
            loggerConfiguration.Sink(new IikoSink(formatProvider));
    }
}

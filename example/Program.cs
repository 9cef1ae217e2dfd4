// Does the host's part: gives the plugin its context, loads it, and unloads it on Enter.
using Plugin;
using Resto.Front.Api;
using System;

PluginContext.Log = new ConsoleLog();
PluginContext.Operations = new Operations
{
    Terminal = new Terminal { Id = Guid.NewGuid(), Name = args[0] },
    Restaurant = new Restaurant { Name = args[1], DepartmentCode = args[2] },
};
var plugin = new EntryPoint();
Console.ReadLine();
plugin.Dispose();

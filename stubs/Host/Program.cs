// Stands for the Android head's start (the launcher activity): starts the app on the host
// platform and reads the user's commands from stdin, printing the screen after each.
// Usage: dotnet run --project stubs/Host -- [--server URL] [--data DIR]
using System;
using System.IO;
using SalesAcademy.Host;

string server = null;
string data = Path.Combine(Path.GetTempPath(), "salesacademy-host");
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--server")
        server = args[i + 1];
    else if (args[i] == "--data")
        data = args[i + 1];
}

var host = HostPlatform.Start(Path.GetFullPath(data), server);
Console.Write(host.Run("show"));
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    if (line.Trim().Length > 0)
        Console.Write(host.Run(line));
}

// Stand-in for the phone (not part of the app): starts the app and reads the user's commands, one a line.
using System;
using AndroidHost;

string sharedText = null;
for (int i = 0; i < args.Length - 1; i++)
{
    if (args[i] == "--send")
        sharedText = args[i + 1];
}

var host = HostEngine.Start(sharedText);
Console.Write(host.Run("screen"));
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    try
    {
        Console.Write(host.Run(line));
    }
    catch (Exception e)
    {
        Console.WriteLine($"error: {e.GetBaseException().Message}");
    }
}

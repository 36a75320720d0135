using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One folder root and one pair of free ports for the whole run, and the example host started
/// once as its own process when a test needs it.
/// </summary>
static class TestEnvironment
{
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "ixledor-tests-" + Process.GetCurrentProcess().Id);
    static Process host;
    public static string HostOutput = "";

    static TestEnvironment()
    {
        Environment.SetEnvironmentVariable("IXLEDOR_ROOT", Root);
        Environment.SetEnvironmentVariable("IXLEDOR_COMMS_PORT", FreePort().ToString());
        Environment.SetEnvironmentVariable("IXLEDOR_HTTP_PORT", FreePort().ToString());
    }

    public static void Init()
    {
    }

    static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Starts IxledorHost.exe under mono and waits for its web line.</summary>
    public static void StartHost()
    {
        lock (typeof(TestEnvironment))
        {
            if (host != null)
                return;
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IxledorHost.exe"));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            host = Process.Start(start);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { host.Kill(); } catch (Exception) { } };
            string line;
            while ((line = host.StandardOutput.ReadLine()) != null)
            {
                HostOutput += line + "\n";
                if (line.StartsWith("web: "))
                    break;
            }
            Thread drain = new Thread(() => host.StandardOutput.ReadToEnd());
            drain.IsBackground = true;
            drain.Start();
        }
    }

    public static string SettingsFile
    {
        get { return Path.Combine(Root, "Ixledor", "settings", "settings.txt"); }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Stops the example host once the test class that started it is done.</summary>
public sealed class HostFixture : IDisposable
{
    public void Dispose()
    {
        TestEnvironment.StopHost();
    }
}

/// <summary>
/// One folder root and one pair of free ports for the whole run, and the example host started
/// once as its own process when a test needs it.
/// </summary>
static class TestEnvironment
{
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "ixledor-tests-" + Process.GetCurrentProcess().Id);
    static Process host;
    public static string HostOutput = "";
    static readonly string hostPort = FreePort().ToString();
    static string localPort;

    static TestEnvironment()
    {
        Environment.SetEnvironmentVariable("IXLEDOR_ROOT", Root);
        Environment.SetEnvironmentVariable("IXLEDOR_HTTP_PORT", FreePort().ToString());
    }

    public static void Init()
    {
    }

    /// <summary>
    /// Publishes DispatchCalls in this process, as the host does, so that a test's own calls on
    /// the driver stand-in are what the tray program sees; the comms port then points here.
    /// </summary>
    public static void PublishInProcess()
    {
        lock (typeof(TestEnvironment))
        {
            if (localPort == null)
            {
                localPort = FreePort().ToString();
                System.Collections.Hashtable props = new System.Collections.Hashtable();
                props["port"] = int.Parse(localPort);
                props["bindTo"] = "127.0.0.1";
                props["name"] = "tcp-server";
                System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(new System.Runtime.Remoting.Channels.Tcp.TcpServerChannel(props, null), false);
                System.Runtime.Remoting.RemotingServices.Marshal(new Ixledor.Dispatch.DispatchCalls(), Ixledor.Dispatch.DispatchConstants.NamedPipe);
            }
            Environment.SetEnvironmentVariable("IXLEDOR_COMMS_PORT", localPort);
        }
    }

    public static int FreePort()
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
            Environment.SetEnvironmentVariable("IXLEDOR_COMMS_PORT", hostPort);
            if (host != null)
                return;
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IxledorHost.exe"));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            host = Process.Start(start);
            string line;
            while ((line = host.StandardOutput.ReadLine()) != null)
            {
                HostOutput += line + "\n";
                if (line.StartsWith("web: "))
                    break;
            }
            StreamReader output = host.StandardOutput;
            Thread drain = new Thread(() => output.ReadToEnd());
            drain.IsBackground = true;
            drain.Start();
        }
    }

    /// <summary>Stops the example host, if it runs, and waits for it to end.</summary>
    public static void StopHost()
    {
        lock (typeof(TestEnvironment))
        {
            if (host == null)
                return;
            host.Kill();
            host.WaitForExit();
            host = null;
        }
    }

    /// <summary>Waits up to the given seconds for the condition.</summary>
    public static bool WaitFor(Func<bool> condition, int seconds = 12)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.Now > end)
                return false;
            System.Windows.Forms.Application.DoEvents();
            Thread.Sleep(100);
        }
        return true;
    }

    public static T Field<T>(object owner, string name)
    {
        Type type = owner as Type ?? owner.GetType();
        return (T)type.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static).GetValue(owner is Type ? null : owner);
    }

    public static string SettingsFile
    {
        get { return Path.Combine(Root, "Ixledor", "settings", "settings.txt"); }
    }
}

// A short host program: it does the Ixledor client service's part for the Dispatch plug-in and
// nothing more. It starts the plug-in, lists its licence and icon, publishes DispatchCalls on the
// comms transport and serves DispatchWebServer's folder over HTTP on 127.0.0.1.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Ixledor.Dispatch;
using Ixledor.Plugin;
using Ixledor.Plugin.Comms;

sealed class Host : IClientPluginHost
{
    /// <summary>
    /// Runs the whole host on this thread: plug-in start-up and listings first, then the remoting
    /// channel, then the HTTP loop, which never returns.
    /// </summary>
    static void Main()
    {
        log4net.Config.BasicConfigurator.Configure();

        MainPlugin plugin = new MainPlugin();
        plugin.Host = new Host();
        plugin.Initialize();
        Console.WriteLine("plug-in: " + plugin.Name + " " + plugin.Version + " by " + plugin.Author);

        foreach (Ixledor.Plugin.License.LicenseInformation licence in new LicenseInfo().GetLicenses())
            Console.WriteLine("licence: " + licence.product + " by " + licence.author + ", " + licence.licenseName);

        foreach (Tuple<string, System.Drawing.Image> icon in plugin.DeviceIcons())
            Console.WriteLine("icon: " + icon.Item1 + " " + icon.Item2.Width + "x" + icon.Item2.Height);

        // bindTo limits the remoting listener to the loopback address, so only processes on this
        // machine reach it, on the port that Proxy.Port names.
        Hashtable channel = new Hashtable();
        channel["port"] = Proxy.Port;
        channel["bindTo"] = "127.0.0.1";
        ChannelServices.RegisterChannel(new TcpChannel(channel, null, null), false);
        // Marshal publishes this one instance, so every client's call goes to the same object and
        // shares its state.
        RemotingServices.Marshal(new DispatchCalls(), DispatchConstants.NamedPipe);
        Console.WriteLine("comms: tcp://127.0.0.1:" + Proxy.Port + "/" + DispatchConstants.NamedPipe);

        DispatchWebServer web = new DispatchWebServer();
        // The root is made absolute so that the prefix check in the loop compares two full paths.
        string root = Path.GetFullPath(web.Root);
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + FileHandler.Port + "/");
        listener.Start();
        Console.WriteLine("web: http://127.0.0.1:" + FileHandler.Port + "/ serves " + root);

        while (true)
        {
            // GetContext blocks until a request arrives, and requests are answered one at a time.
            HttpListenerContext context = listener.GetContext();
            // The URL path loses its leading slash so that Combine appends it under root; for
            // example, with root /srv/web, /css/a.css becomes /srv/web/css/a.css.
            string file = Path.GetFullPath(Path.Combine(root, context.Request.Url.AbsolutePath.TrimStart('/')));
            if (file.StartsWith(root) && File.Exists(file))
            {
                byte[] body = File.ReadAllBytes(file);
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
            // Close sends the response in both branches, the file body or the bare 404.
            context.Response.Close();
        }
    }
}

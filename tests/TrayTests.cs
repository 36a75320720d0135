/*
 * Exercises the tray client: its icon, its menu, its balloons and the monitor that follows
 * dispatch state, with comms published in this process and log4net captured in memory. Start
 * creates a ClientObject, keeps it for disposal, and hooks BalloonTipShown to copy the texts of
 * the balloon windows owned by the icon's hidden window at that moment. The constructor deletes
 * the per-user UI settings XML and its backup and installs a fresh settings object, so options
 * start from defaults. Dispose disposes every client, then resets local dispatching, network
 * usage, the usage limit and interface states on the test adapter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Ixledor.Library;
using Ixledor.NAT.Dispatch;
using Ixledor.NAT.Interfaces;
using log4net.Appender;
using Microsoft.Win32;
using Xunit;

public class TrayTests : IDisposable
{
    readonly MemoryAppender log = new MemoryAppender();
    readonly List<ClientObject> clients = new List<ClientObject>();
    /// <summary>
    /// Balloon texts per client, filled by the handler that Start attaches.
    /// </summary>
    readonly Dictionary<ClientObject, List<string>> balloons = new Dictionary<ClientObject, List<string>>();
    readonly InterfaceData adapter;
    readonly byte[] mac;

    public TrayTests()
    {
        TestEnvironment.PublishInProcess();
        log4net.Config.BasicConfigurator.Configure(log);
        adapter = Ixledor.NAT.NatControl.GetInterfaces().adapters.First(a => a.hasInternet);
        // The gateway MAC as six bytes, parsed from colon-separated hex, in the form the
        // DispatchControl calls take.
        mac = adapter.GwMac.Split(':').Select(o => Convert.ToByte(o, 16)).ToArray();
        File.Delete(SettingsXml);
        File.Delete(SettingsXml.Replace(".xml", ".backup.xml"));
        UiSettingsStore.SaveFile = new Ixledor.Dispatch.UI.UISaveFile.DispatchUISaveFileXml();
    }

    public void Dispose()
    {
        foreach (ClientObject client in clients)
            client.Dispose();
        DispatchControl.DisableLocalAggregation();
        DispatchControl.DispatchResetNetworkUsage(adapter.Guid, mac);
        DispatchControl.SetUserDefinedUsageLimit(adapter.Guid, mac, 0, 0);
        DispatchControl.ClearDispatchInterfaceStates();
    }

    static string SettingsXml
    {
        get { return Path.Combine(Directories.Settings(Ixledor.BuildVersion.ProductTag), "ui_settings_" + Environment.UserName + ".xml"); }
    }

    ClientObject Start()
    {
        ClientObject client = new ClientObject();
        clients.Add(client);
        // Mono shows one balloon at a time, so each is read as it is shown.
        List<string> shown = balloons[client] = new List<string>();
        // The handle of the icon's private window tells which balloon windows belong to this
        // client.
        IntPtr owner = TestEnvironment.Field<Control>(Tray(client), "window").Handle;
        Tray(client).BalloonTipShown += (s, e) => shown.AddRange(OpenBalloons(owner));
        return client;
    }

    /// <summary>The texts of the open balloon windows of a tray icon's window.</summary>
    static string[] OpenBalloons(IntPtr owner)
    {
        while (true)
        {
            try
            {
                // Repeats the query until it completes, since it throws InvalidOperationException
                // when the open-forms collection changes while it is read.
                return Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "BalloonWindow" && TestEnvironment.Field<IntPtr>(f, "owner") == owner).Select(f => f.Text).ToArray();
            }
            catch (InvalidOperationException)
            {
            }
        }
    }

    /// <summary>The texts of the balloons this tray icon has shown.</summary>
    string[] Balloons(ClientObject client)
    {
        // A copy of the texts collected so far.
        return balloons[client].ToArray();
    }

    static NotifyIcon Tray(ClientObject client)
    {
        return TestEnvironment.Field<NotifyIcon>(client, "trayIcon");
    }

    /// <summary>A click on the icon as the notification area reports it: a mouse-up.</summary>
    static void Click(NotifyIcon tray, MouseButtons button)
    {
        // Calls the protected OnMouseUp with one click at 0,0; a right click opens the menu and a
        // left click opens the dashboard, as the first test checks.
        typeof(NotifyIcon).GetMethod("OnMouseUp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(tray, new object[] { new MouseEventArgs(button, 1, 0, 0, 0) });
    }

    static ToolStripMenuItem Item(ClientObject client, string field)
    {
        return TestEnvironment.Field<ToolStripMenuItem>(client, field);
    }

    bool Logged(string message)
    {
        return log.GetEvents().Any(e => e.RenderedMessage.StartsWith(message));
    }

    [Fact]
    public void StartShowsTrayIconAndWholeMenuAndExitRemovesIt()
    {
        ClientObject client = Start();
        NotifyIcon tray = Tray(client);
        Assert.Equal("Ixledor Dispatch", tray.Text);
        Assert.True(tray.Visible);
        ToolStripItemCollection items = tray.ContextMenuStrip.Items;
        // Twelve items, with separators showing as empty text; later tests reach items by these
        // indexes: 2 options, 5 updates, 6 login, 7 activate, 8 help, 9 about, 11 exit.
        Assert.Equal(new[] { "Show Ixledor Dispatch Dashboard", "", "Dispatch Options", "Start Local Dispatching", "", "Check for Updates", "Login", "Activate Software", "Get Help", "&About", "", "E&xit" }, items.Cast<ToolStripItem>().Select(i => i.Text));
        Assert.Equal(new[] { "Show notifications", "Send Dashboard to Browser", "Start with Windows" }, ((ToolStripMenuItem)items[2]).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
        Assert.Equal(new[] { "Version", "Troubleshooting", "Contact Support", "Code Components" }, ((ToolStripMenuItem)items[8]).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
        Assert.True(Logged("licence check: no licence"));
        Assert.True(Logged("Proxy disable: True"));

        Click(tray, MouseButtons.Right);
        Assert.True(tray.ContextMenuStrip.Visible);
        // A right click must not start loading the dashboard.
        Assert.False(TestEnvironment.Field<bool>(typeof(WebCacheBrowserWindow), "_loading"));
        Assert.Null(DashboardTests.Window());
        tray.ContextMenuStrip.Close();
        Click(tray, MouseButtons.Left);
        Assert.True(TestEnvironment.WaitFor(() => DashboardTests.Window() != null));
        WebCacheBrowserWindow.CloseWindowAsync();
        Assert.True(TestEnvironment.WaitFor(() => DashboardTests.Window() == null));
        // OpenDefaultPage opens the dashboard from code, just as the left click did.
        client.OpenDefaultPage();
        Assert.True(TestEnvironment.WaitFor(() => DashboardTests.Window() != null && DashboardTests.Window().IsHandleCreated));
        WebCacheBrowserWindow.CloseWindowAsync();
        Assert.True(TestEnvironment.WaitFor(() => DashboardTests.Window() == null));

        // Exit clears the client's trayIcon field.
        items[11].PerformClick();
        Assert.Null(Tray(client));
    }

    [Fact]
    public void BetaBuildAddsClassicDashboardItem()
    {
        Ixledor.BuildProps.Props.beta = true;
        try
        {
            // With beta on, the options submenu gains the classic-dashboard item at index 1.
            ToolStripMenuItem options = (ToolStripMenuItem)Tray(Start()).ContextMenuStrip.Items[2];
            Assert.Equal("Use Classic Dashboard", options.DropDownItems[1].Text);
        }
        finally
        {
            Ixledor.BuildProps.Props.beta = false;
        }
    }

    [Fact]
    public void MonitorFollowsLocalDispatching()
    {
        // Before the client starts, the adapter gets a bandwidth metric, a usage limit and usage
        // equal to that limit, and local dispatching is already on.
        DispatchControl.SetBandwidthMetric(adapter.Guid, mac, 2621440);
        DispatchControl.SetUserDefinedUsageLimit(adapter.Guid, mac, 104857600, 0);
        DispatchControl.DispatchSetNetworkUsage(adapter.Guid, mac, 104857600, 0);
        DispatchControl.EnableLocalAggregation();
        ClientObject client = Start();
        List<int> textThreads = new List<int>();
        // Records the thread of each menu-text change; the end of the test requires every change
        // to happen on this test thread, where WaitFor pumps messages.
        Item(client, "localDispatchItem").TextChanged += (s, e) => textThreads.Add(Thread.CurrentThread.ManagedThreadId);
        // Waits until a collected balloon starts with the given text.
        Func<string, bool> shows = text => TestEnvironment.WaitFor(() => Balloons(client).Any(b => b.StartsWith(text)));
        Assert.True(shows("Dispatch will shut down all Internet connections"));
        Assert.True(shows("Dispatch has normal LAN or Internet performance"));
        Assert.Equal("Ixledor Dispatch Active", Tray(client).Text);
        Assert.Equal("Stop Local Dispatching", Item(client, "localDispatchItem").Text);

        // Resetting usage puts the adapter back into the plan.
        DispatchControl.DispatchResetNetworkUsage(adapter.Guid, mac);
        Assert.True(shows("Dispatch added '" + adapter.Name + "' to plan."));
        DispatchControl.SetDispatchInterfaceState(adapter.Guid, mac, DispatchControl.DispatchConfigState.USER_SELECTED);
        Assert.True(shows("Dispatch has low LAN or Internet performance"));
        // A lower usage value gives the limit-reached balloon; setting usage back to the limit
        // then removes the adapter from the plan.
        DispatchControl.DispatchSetNetworkUsage(adapter.Guid, mac, 103809024, 0);
        Assert.True(shows("100 MB limit on the '" + adapter.Name + "' device is REACHED."));
        DispatchControl.DispatchSetNetworkUsage(adapter.Guid, mac, 104857600, 0);
        Assert.True(shows("Dispatch removed '" + adapter.Name + "' from plan."));

        DispatchControl.DisableLocalAggregation();
        Assert.True(shows("Dispatch will open new Internet connections"));
        Assert.Equal("Ixledor Dispatch", Tray(client).Text);
        Assert.Equal(new[] { Thread.CurrentThread.ManagedThreadId }, textThreads.Distinct());
        // Each analytics page is reported only once, however many polls run.
        Assert.Single(log.GetEvents(), e => e.RenderedMessage == "page stats%2F1");
        Assert.Single(log.GetEvents(), e => e.RenderedMessage == "page cap%2F20");
    }

    [Fact]
    public void MonitorWaitsBetweenPollsWhileTheServiceIsDown()
    {
        // Points comms at a free port where nothing listens, so the monitor's polls fail.
        Environment.SetEnvironmentVariable("IXLEDOR_COMMS_PORT", TestEnvironment.FreePort().ToString());
        Start();
        Func<int> failures = () => log.GetEvents().Count(e => e.RenderedMessage.StartsWith("exception in MonitorDispatch"));
        Assert.True(TestEnvironment.WaitFor(() => failures() > 0));
        // Comms come back here, and over two seconds no second failure is logged, so the monitor
        // waits after the first failure.
        TestEnvironment.PublishInProcess();
        Thread.Sleep(2000);
        Assert.Equal(1, failures());
    }

    [Fact]
    public void NoBalloonsWhenNotificationsAreOffOrAfterPowerChange()
    {
        ClientObject afterPower = Start();
        // Calls the private power handler with a resume; after that the dispatch change still
        // updates the tray text but shows no balloon.
        typeof(ClientObject).GetMethod("OnPowerModeChanged", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(afterPower, new object[] { null, new PowerModeChangedEventArgs(PowerModes.Resume) });
        DispatchControl.EnableLocalAggregation();
        Assert.True(TestEnvironment.WaitFor(() => Tray(afterPower).Text == "Ixledor Dispatch Active"));
        Assert.Empty(Balloons(afterPower));

        // With showPopups off, a client started afterwards shows no balloons.
        UiSettingsStore.SaveFile.showPopups = false;
        ClientObject silenced = Start();
        Assert.True(TestEnvironment.WaitFor(() => Tray(silenced).Text == "Ixledor Dispatch Active"));
        Assert.Empty(Balloons(silenced));
    }

    [Fact]
    public void StartLocalDispatchingIsRefusedWithoutLicenceAndStopWorks()
    {
        ClientObject client = Start();
        // Without a licence the start is refused; once local dispatching is on, the same item
        // stops it.
        Item(client, "localDispatchItem").PerformClick();
        Assert.False(DispatchControl.IsDispatchingLocal());
        DispatchControl.EnableLocalAggregation();
        Item(client, "localDispatchItem").PerformClick();
        Assert.False(DispatchControl.IsDispatchingLocal());
    }

    [Fact]
    public void OptionsAreSavedWithBackupAndLoadedAgain()
    {
        ClientObject client = Start();
        // Each option click saves at once, and the backup file is written too.
        Item(client, "showNotificationsItem").PerformClick();
        Item(client, "dashboardViaFileItem").PerformClick();
        Assert.False(Item(client, "showNotificationsItem").Checked);
        Assert.True(Item(client, "dashboardViaFileItem").Checked);
        Assert.True(File.Exists(SettingsXml.Replace(".xml", ".backup.xml")));

        // With the main file gone, loading restores both options from the backup and writes the
        // main file again.
        File.Delete(SettingsXml);
        UiSettingsStore.SaveFile = new Ixledor.Dispatch.UI.UISaveFile.DispatchUISaveFileXml();
        UiSettingsStore.Load();
        Assert.False(UiSettingsStore.SaveFile.showPopups);
        Assert.True(UiSettingsStore.SaveFile.useDashboardViaFile);
        Assert.True(File.Exists(SettingsXml));

        // A main file that is not XML also falls back to the backup and is rewritten as valid XML.
        File.WriteAllText(SettingsXml, "not xml");
        UiSettingsStore.SaveFile = new Ixledor.Dispatch.UI.UISaveFile.DispatchUISaveFileXml();
        UiSettingsStore.Load();
        Assert.False(UiSettingsStore.SaveFile.showPopups);
        Assert.Contains("<showPopups>false</showPopups>", File.ReadAllText(SettingsXml));
    }

    [Fact]
    public void StartWithWindowsWritesTheDisabledDword()
    {
        ToolStripMenuItem item = Item(Start(), "startWithWindowsItem");
        string key = "SOFTWARE\\Wow6432Node\\Ixledor\\Dispatch";
        // Starting from 0, the first click checks the item; unchecking writes 1 and checking again
        // writes 0.
        Ixledor.Library.Registry.WriteDword(RegistryHive.LocalMachine, key, "DispatchDisabled", 0);
        item.PerformClick();
        Assert.True(item.Checked);
        item.PerformClick();
        Assert.False(item.Checked);
        Assert.Equal(1u, Ixledor.Library.Registry.ReadDword(RegistryHive.LocalMachine, key, "DispatchDisabled"));
        item.PerformClick();
        Assert.Equal(0u, Ixledor.Library.Registry.ReadDword(RegistryHive.LocalMachine, key, "DispatchDisabled"));
    }

    [Fact]
    public void ServiceItemsRunThroughTheirStandIns()
    {
        ClientObject client = Start();
        ToolStripItemCollection items = Tray(client).ContextMenuStrip.Items;
        // Login, Activate and Contact Support each leave their log line.
        items[6].PerformClick();
        items[7].PerformClick();
        ((ToolStripMenuItem)items[8]).DropDownItems[2].PerformClick();
        Assert.True(Logged("sign-in refused"));
        Assert.True(Logged("activation refused"));
        Assert.True(Logged("launch https://www.dispatch-vendor.example/help/contact?v=.dispatch-vendor.example&platform=win&url-variables=" + Uri.EscapeDataString(Ixledor.Library.UrlServices.UrlDecoration.GetUrlVariables()) + "&session-id="));

        // Check for Updates shows a modal box, so it is clicked on another thread, and the box is
        // closed through Invoke before the join.
        Thread clicker = new Thread(() => items[5].PerformClick());
        clicker.Start();
        Assert.True(TestEnvironment.WaitFor(() => Application.OpenForms.Cast<Form>().Any(f => f.Text == "Ixledor Dispatch")));
        Form box = Application.OpenForms.Cast<Form>().First(f => f.Text == "Ixledor Dispatch");
        box.Invoke((MethodInvoker)box.Close);
        clicker.Join();
        Assert.True(Logged("Updates could not be downloaded (error 0xCF10B001)"));
    }

    [Fact]
    public void AboutShowsProductVersionCopyrightAndCachedCredits()
    {
        // A cached credits file provides the credits text the About dialog shows.
        File.WriteAllText(Path.Combine(Directories.Cache(Ixledor.BuildVersion.ProductTag), "credits.html"), "cached credits");
        ClientObject client = Start();
        Tray(client).ContextMenuStrip.Items[9].PerformClick();
        Form about = Application.OpenForms.Cast<Form>().Last(f => f is AboutDialog);
        // Controls are looked up by their names.
        string info = about.Controls["info"].Text;
        Assert.Contains("Ixledor Dispatch", info);
        Assert.Contains("Version: 1.0.0.0-debug", info);
        Assert.Contains("Copyright © 2026 Example Labs Ltd.", info);
        Assert.Equal("https://www.dispatch-vendor.example/about", about.Controls["link"].Text);
        Assert.Equal("cached credits", about.Controls["credits"].Text);
        about.Close();
    }
}

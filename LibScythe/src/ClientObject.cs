/*
 * Runs the tray front end for the dispatch service: the constructor hooks power, identity and
 * license events, loads the identity, builds the tray icon and menu, and starts a background
 * thread that polls the service over a named-pipe proxy every five seconds. Each poll updates the
 * icon, tooltip and menu text on the UI thread through uiControl, and raises balloons for adapter
 * changes, performance changes, usage limits and local-mode switches. ShowBalloon is the one gate
 * for every balloon. Menu handlers flip settings kept by UiSettingsStore or a registry value, or
 * call into Lib and the proxy. Exit or Dispose removes the icon, which also ends the polling loop.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Ixledor;
using Ixledor.UiElements;
using Ixledor.Plugin.Comms;
using Ixledor.Branding;
using Microsoft.Win32;
using Ixledor.BuildProps;
using Ixledor.Library;
using Ixledor.Dispatch;
using Ixledor.Library.UrlServices;
using static Ixledor.NAT.Dispatch.DispatchControl;
using Ixledor.NAT.Interfaces;
using System.Collections.Generic;

sealed class ClientObject : IDisposable
{
    private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(ClientObject));

    /// <summary>
    /// Set by the constructor, so GetInstance returns the most recently constructed object, or null
    /// before any is made.
    /// </summary>
    private static ClientObject instance = null;

    private ToolStripMenuItem startWithWindowsItem;

    /// <summary>
    /// Menu items kept as fields so that the poll thread, the Options drop-down and the toggle
    /// handlers can change their text or check state after the menu is built.
    /// </summary>
    private ToolStripMenuItem showNotificationsItem;
    /// <summary>
    /// Only created when Props.beta is set; it stays null otherwise, so code touching it must sit
    /// behind the same flag.
    /// </summary>
    private ToolStripMenuItem classicDashboardItem;
    private ToolStripMenuItem dashboardViaFileItem;
    private ToolStripMenuItem localDispatchItem;

    NotifyIcon trayIcon;

    /// <summary>
    /// Made on the UI thread: the monitor thread changes the icon, its menu and its balloons
    /// through it, since those are not safe to change from another thread.
    /// </summary>
    Control uiControl = new Control();

    Microsoft.Win32.PowerModeChangedEventHandler powerModeChangedHandler;

    /// <summary>
    /// Quiet window in seconds after a power-mode change during which ShowBalloon drops every
    /// balloon.
    /// </summary>
    private static int PopupQuietSeconds = 30;

    /// <summary>
    /// Starts at DateTime.MinValue, so the quiet window never applies until a power-mode event has
    /// arrived.
    /// </summary>
    DateTime lastPowerModeChange = DateTime.MinValue;

    /// <summary>
    /// Parameterless delegate wrapping the anonymous blocks passed to uiControl.Invoke.
    /// </summary>
    private delegate void WorkerCallback();
    public ClientObject()
    {
        // Published before anything else so event handlers and other code can reach this object
        // through GetInstance.
        instance = this;

        // The field is always null in a new object, so this always subscribes; Dispose clears it
        // so a second Dispose does not unsubscribe twice.
        if (this.powerModeChangedHandler == null)
        {
            this.powerModeChangedHandler = new
                Microsoft.Win32.PowerModeChangedEventHandler(OnPowerModeChanged);

            Microsoft.Win32.SystemEvents.PowerModeChanged +=
                powerModeChangedHandler;
        }

        SharePayloadBuilder.AddValuesChangedHandler(OnIdentityValuesChanged);
        LicenseGateway.AddChangedHandler(OnLicenseChanged);

        // Identity is loaded before the license check and menu build; the handlers above reload it
        // whenever identity values or the license change.
        LoadIdentity();
        Lib.DoLicenseCheck();

        // Builds the menu and also starts the poll thread, so the thread begins as soon as the
        // object is constructed.
        BuildTrayMenu();

        // The result is only logged; construction goes on whether or not the proxy was disabled.
        bool proxyDisabled = Ixledor.Library.Network.Proxy.DisableProxy();
        Log.Debug("Proxy disable: " + proxyDisabled);

    }
    public static ClientObject GetInstance()
    {
        return instance;
    }
    /// <summary>
    /// Reads the stored identity name and id and pushes both into the AppInfo singleton, then
    /// returns the id.
    /// </summary>
    static string LoadIdentity()
    {
        string identityId, identityName;
        SharePayloadBuilder.TryLoadIdentity(out identityName, out identityId);
        AppInfo appInfo = AppInfo.GetInstance();
        appInfo.SetIdentity(identityId, identityName);
        return identityId;
    }
    void OnLicenseChanged()
    {
        LoadIdentity();
        RefreshState();
    }
    void OnIdentityValuesChanged(string a, string b)
    {
        LoadIdentity();
        RefreshState();
    }
    void RefreshState()
    {
    }
    ~ClientObject()
    {
        Dispose(false);
    }
    public void Dispose()
    {
        Dispose(true);
    }

    /// <summary>
    /// Both the finalizer and Dispose() run the same steps; the null checks in each step make
    /// repeat calls do nothing.
    /// </summary>
    void Dispose(bool disposing)
    {

        RemoveTrayIcon();

        if (this.powerModeChangedHandler != null)
        {
            Microsoft.Win32.SystemEvents.PowerModeChanged -=
                powerModeChangedHandler;

            this.powerModeChangedHandler = null;
        }
    }
    /// <summary>
    /// Hiding before disposing takes the icon out of the notification area; setting the field to
    /// null is also the signal that stops the MonitorDispatch loop.
    /// </summary>
    void RemoveTrayIcon()
    {
        if (trayIcon != null)
        {
            trayIcon.Visible = false;
            trayIcon.Dispose();
            trayIcon = null;
        }
    }
    /// <summary>
    /// Only records when the event happened; ShowBalloon compares against this time to suppress
    /// balloons.
    /// </summary>
    void OnPowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
    {
        lastPowerModeChange = DateTime.Now;
    }
    public void BuildTrayMenu()
    {

        // The icon is made visible before its menu is attached, so a right click in that short
        // window shows no menu.
        trayIcon = new NotifyIcon();

        trayIcon.Icon = ResourceImages.GetIcon();

        trayIcon.Text = "Ixledor Dispatch";

        trayIcon.Visible = true;

        trayIcon.MouseClick += new MouseEventHandler(OnTrayIconMouseClick);

        ContextMenuStrip menu = new ContextMenuStrip();

        ToolStripMenuItem showDashboardItem = new ToolStripMenuItem("Show Ixledor Dispatch Dashboard", null, new EventHandler(OnShowDashboardClicked));

        menu.Items.Add(showDashboardItem);

        menu.Items.Add(new ToolStripSeparator());

        ToolStripMenuItem optionsItem = new ToolStripMenuItem("Dispatch Options");
        // The Options sub-items are re-read from the registry and settings each time the drop-down
        // opens, rather than once at build time.
        optionsItem.DropDownOpening += new EventHandler(OnOptionsDropDownOpening);
        
        menu.Items.Add(optionsItem);
        
        localDispatchItem = new ToolStripMenuItem("Start Local Dispatching", null, new EventHandler(OnToggleLocalDispatchClicked));

        menu.Items.Add(localDispatchItem);

        menu.Items.Add(new ToolStripSeparator());

        if (ThemeFactory.GetDefaultTheme().ShowUpdateCheck)
        {
            ToolStripMenuItem updateItem = new ToolStripMenuItem("Check for Updates", null, new EventHandler(OnCheckForUpdatesClicked));

            menu.Items.Add(updateItem);
        }

        // These casts require the default theme to be a IxledorTheme.Theme; any other theme throws
        // InvalidCastException here.
        if (((IxledorTheme.Theme)ThemeFactory.GetDefaultTheme()).UseLoginScreen)
        {
            menu.Items.Add("Login", null, new EventHandler(OnLoginClicked));

        }

        menu.Items.Add("Activate Software", null, new EventHandler(OnActivateClicked));

        ToolStripMenuItem helpItem = new ToolStripMenuItem("Get Help");

        menu.Items.Add(helpItem);

        helpItem.DropDownItems.Add("Version", null, new EventHandler(OnOpenVersionClicked));

        if (((IxledorTheme.Theme)ThemeFactory.GetDefaultTheme()).ShowHelp)
        {
            helpItem.DropDownItems.Add("Troubleshooting", null, new EventHandler(OnOpenHelpClicked));
        }
        if (((IxledorTheme.Theme)ThemeFactory.GetDefaultTheme()).UseLoginScreen)
        {
            helpItem.DropDownItems.Add("Contact Support", null, new EventHandler(OnOpenWebsiteClicked));
        }

        helpItem.DropDownItems.Add("Code Components", null, new EventHandler(OnOpenCodeComponentsClicked));

        ToolStripMenuItem aboutItem = new ToolStripMenuItem("&About", null, new EventHandler(OnAboutClicked));

        menu.Items.Add(aboutItem);

        menu.Items.Add(new ToolStripSeparator());

        ToolStripMenuItem exitItem = new ToolStripMenuItem("E&xit", null, new EventHandler(OnExitClicked));

        menu.Items.Add(exitItem);

        showNotificationsItem = new ToolStripMenuItem("Show notifications", null, new EventHandler(OnTogglePopupsClicked));

        optionsItem.DropDownItems.Add(showNotificationsItem);

        // The classic-dashboard option appears only in beta builds.
        if (Props.beta)
        {
            classicDashboardItem = new ToolStripMenuItem("Use Classic Dashboard", null, new EventHandler(OnToggleInternalDashboardClicked));

            optionsItem.DropDownItems.Add(classicDashboardItem);
        }

        dashboardViaFileItem = new ToolStripMenuItem("Send Dashboard to Browser", null, new EventHandler(OnToggleDashboardViaFileClicked));

        optionsItem.DropDownItems.Add(dashboardViaFileItem);

        startWithWindowsItem = new ToolStripMenuItem("Start with Windows", null, new EventHandler(OnStartWithWindowsClicked));

        optionsItem.DropDownItems.Add(startWithWindowsItem);

        // Settings must be loaded here before SaveFile is read for the initial check states below.
        UiSettingsStore.Load();

        showNotificationsItem.Checked = UiSettingsStore.SaveFile.showPopups;

        if (Props.beta)
        {
            classicDashboardItem.Checked = UiSettingsStore.SaveFile.useInternalDashboard;
        }

        trayIcon.ContextMenuStrip = menu;

        // Forces the hidden control's window handle to exist on this UI thread before the poll
        // thread starts, since Control.Invoke needs a created handle.
        uiControl.CreateControl();

        Thread monitorThread = new Thread(MonitorDispatch);

        // Background, so the thread does not keep the process alive after Application.Exit.
        monitorThread.IsBackground = true;

        monitorThread.Start();

    }
    void OnOptionsDropDownOpening(object sender, EventArgs e)
    {
        UpdateStartWithWindowsItem();
        UpdateDashboardViaFileItem();
    }
    /// <summary>
    /// Reads a DWORD named after the theme's short name plus "Disabled" under the product's
    /// Dispatch key in HKLM; 1 means start-with-Windows is off and any other value shows it as on.
    /// A failing read is logged and leaves the check mark as it was.
    /// </summary>
    void UpdateStartWithWindowsItem()
    {
        try
        {
            RegistryHive hive = RegistryHive.LocalMachine;
            string keyPath = "SOFTWARE\\Wow6432Node\\" + BuildVersion.ProductTag + "\\Dispatch";
            string valueName = ThemeFactory.GetDefaultTheme().NameShort + "Disabled";
            int value = (int)Ixledor.Library.Registry.ReadDword(hive, keyPath, valueName);

            if (value == 1)
            {
                //disabled
                startWithWindowsItem.Checked = false;
            }
            else
            {
                startWithWindowsItem.Checked = true;
            }

        }
        catch (Exception ex)
        {
            Log.Error("exception in UpdateStartWithWindowsItem ", ex);
        }

    }
    /// <summary>
    /// Checked is not toggled on click here, so it still shows the old state: a checked item writes
    /// 1 to turn start-with-Windows off, an unchecked one writes 0.
    /// </summary>
    private void OnStartWithWindowsClicked(object sender, EventArgs e)
    {
        try
        {
            RegistryHive hive = RegistryHive.LocalMachine;
            string keyPath = "SOFTWARE\\Wow6432Node\\" + BuildVersion.ProductTag + "\\Dispatch";
            string valueName = ThemeFactory.GetDefaultTheme().NameShort + "Disabled";

            if (startWithWindowsItem.Checked)
            {
                Ixledor.Library.Registry.WriteDword(hive, keyPath, valueName, 1);
            }
            else
            {
                Ixledor.Library.Registry.WriteDword(hive, keyPath, valueName, 0);
            }

        }
        catch (Exception ex)
        {
            Log.Error("exception in OnStartWithWindowsClicked ", ex);
        }

        // Re-reads the registry so the check mark shows what was actually stored, even if the
        // write threw.
        UpdateStartWithWindowsItem();
    }
    /// <summary>
    /// Poll loop on the background thread. The sets, flags and high-water marks declared before the
    /// loop carry over between polls so each balloon fires only on a change.
    /// </summary>
    private void MonitorDispatch()
    {

        try
        {

            HashSet<string> knownAdapters = new HashSet<string>();

            // Starting as true makes the first clean poll with popups on show the "Dispatch
            // Restarted" balloon.
            bool possiblyStopped = true; //assume dispatch may have stopped

            DispatchState localState = DispatchState.Unknown;
            DispatchState clientState = DispatchState.Unknown;

            uint maxAdapters = 0;
            ulong maxBandwidth = 0;

            HashSet<string> reachedLimits = new HashSet<string>();

            // One proxy is reused for every poll; if getting it throws, the outer catch logs and
            // the thread ends with no polling.
            IDispatchCallsProxy dispatch = Proxy.GetProxyFor<IDispatchCallsProxy>(DispatchConstants.NamedPipe);
            // 5000 ms, so the tray reacts to service changes within about five seconds.
            int pollInterval = 500 * 10;

            // The loop ends once the tray icon is removed, at Exit or Dispose.
            while (trayIcon != null)
            {

                try
                {

                    bool isLocal = dispatch.IsDispatchingLocal();
                    bool isClient = dispatch.IsDispatchingClient();

                    // Invoke blocks this thread until the UI thread has run the block, so the menu
                    // text is current before the poll continues.
                    uiControl.Invoke(new WorkerCallback(delegate
                    {
                        if (isLocal)
                        {
                            localDispatchItem.Text = "Stop Local Dispatching";
                        }
                        else
                        {
                            localDispatchItem.Text = "Start Local Dispatching";
                        }
                    }));

                    if (isLocal || isClient)
                    {

                        uiControl.Invoke(new WorkerCallback(delegate
                        {
                            trayIcon.Icon = ResourceImages.GetIconAlt();

                            trayIcon.Text = "Ixledor Dispatch Active";
                        }));

                        // maxAdapters is a high-water mark: polls seeing 2, 3, then 2 adapters
                        // report "stats%2F2" and then "stats%2F3" only; %2F is an escaped slash.
                        uint numAdapters = dispatch.GetMaxNumAdapters();

                        if (numAdapters > 0 && numAdapters > maxAdapters)
                        {
                            maxAdapters = numAdapters;

                            dispatch.reportDispatchPagePath("stats%2F" + maxAdapters.ToString());

                            Log.Debug("NumAdapters: " + maxAdapters.ToString());

                        }
                        ulong bandwidth = dispatch.GetMaxCombinedBandwidth();

                        if (bandwidth > 0 && bandwidth > maxBandwidth)
                        {

                            maxBandwidth = bandwidth;

                            // Divides by 1048576 and multiplies by 8, e.g. 13107200 gives 12.5 × 8
                            // = 100, reported as "cap%2F100"; it is reported only when it beats
                            // the previous maximum.
                            double mbps = (maxBandwidth / 1048576.0) * 8.0;

                            string mbpsText = (Math.Round(mbps)).ToString();

                            dispatch.reportDispatchPagePath("cap%2F" + mbpsText);

                            Log.Debug("Bandwidth: " + mbpsText);

                        }

                        TimestampedInterfaceData interfaceData = dispatch.GetAdapters(0);

                        HashSet<string> currentAdapters = new HashSet<string>();

                        bool configIssue = false;

                        // Only adapters with DispatchActive count; any active adapter whose config
                        // state is not DETECTED marks this poll as having a config issue.
                        foreach (DispatchInterfaceData adapter in interfaceData.adapters)
                        {
                            if (adapter.DispatchActive)
                            {

                                if (adapter.DispatchConfigState != DispatchConfigState.DETECTED)
                                {

                                    configIssue = true;

                                }

                                currentAdapters.Add(adapter.Name);

                                // A name stays in knownAdapters until a poll no longer lists it,
                                // so the "added" balloon shows once per appearance.
                                if (!knownAdapters.Contains(adapter.Name))
                                {

                                    knownAdapters.Add(adapter.Name);

                                    ShowBalloon(5, "Dispatching Active", "Dispatch added '" + adapter.Name + "' to plan. Click the tray icon to open the Dispatch Dashboard", ToolTipIcon.Info);
                                }

                            }

                        }

                        if (UiSettingsStore.SaveFile.showPopups)
                        {

                            // For local-only mode this builds " INTERNET AGGREGATION SERVER mode",
                            // appended to the balloon text after "in".
                            string mode = string.Empty;

                            if (isLocal)
                            {
                                mode += " INTERNET AGGREGATION SERVER";
                            }
                            if (isClient)
                            {
                                if (isLocal)
                                {
                                    mode += " & ";
                                }
                                mode += " INTERNET AGGREGATION CLIENT";
                            }

                            mode += " mode";

                            // Balloons fire only on a change: clean to issue warns, issue to clean
                            // reports a restart, and an unchanged state shows nothing.
                            // possiblyStopped is updated only while popups are on.
                            if ((!possiblyStopped) && configIssue)
                            {
                                ShowBalloon(5, "Dispatch May Have Stopped", "Dispatch has low LAN or Internet performance in" + mode, ToolTipIcon.Warning);
                            }
                            else if (possiblyStopped && (!configIssue))
                            {
                                ShowBalloon(5, "Dispatch Restarted", "Dispatch has normal LAN or Internet performance in" + mode, ToolTipIcon.Info);
                            }

                            possiblyStopped = configIssue;

                        }

                        // Names are gathered first and removed after the loop, because removing
                        // from a HashSet while enumerating it throws InvalidOperationException.
                        List<string> removed = new List<string>();

                        foreach (string name in knownAdapters)
                        {

                            if (!currentAdapters.Contains(name))
                            {
                                removed.Add(name);

                                ShowBalloon(5, "Dispatch Adapter Removed", "Dispatch removed '" + name + "' from plan. Click the tray icon to open the Dispatch Dashboard", ToolTipIcon.Info);
                            }
                        }

                        foreach (string name in removed)
                        {
                            knownAdapters.Remove(name);
                        }

                        UsageLimitStruct[] limits = dispatch.GetUserDefinedUsageLimits();

                        foreach (UsageLimitStruct limit in limits)
                        {

                            // A limit of 0 means no limit. Otherwise the limit counts as reached
                            // at 99% of it: a 104857600-byte limit triggers once UsageUp plus
                            // UsageDown is at least 103809024.
                            ulong usageLimit = (ulong)limit.UsageLimit;

                            if ((usageLimit != 0) && (limit.UsageUp + limit.UsageDown >= 0.99d * usageLimit))
                            {

                                // Guid plus GwMac is the key, so each device and gateway pair
                                // warns once; the key is added even with popups off, so turning
                                // popups on later does not warn about a limit already reached.
                                if (!reachedLimits.Contains(limit.Guid + limit.GwMac))
                                {

                                    reachedLimits.Add(limit.Guid + limit.GwMac);

                                    if (UiSettingsStore.SaveFile.showPopups)
                                    {

                                        string deviceName = limit.AdapterName;

                                        if (limit.NetworkName != string.Empty)
                                        {
                                            deviceName = limit.NetworkName + "(" + deviceName + ")";
                                        }

                                        string limitText = "0";

                                        // Integer division truncates: 5000000 shows "4 MB", while
                                        // exactly 1048576 takes the else branch and shows "1024
                                        // kB".
                                        if (usageLimit > 1048576)
                                        {
                                            limitText = (usageLimit / 1048576) + " MB";
                                        }
                                        else
                                        {
                                            limitText = (usageLimit / 1024) + " kB";
                                        }

                                        ShowBalloon(200, "Limit Reached", "" + limitText + " limit on the '" + deviceName + "' device is REACHED. Traffic will STOP until you reconnect or change the limit.", ToolTipIcon.Warning);

                                    }

                                }

                            }
                            else
                            {

                                // Dropping the key once usage falls below the threshold or the
                                // limit is cleared lets the same limit warn again later.
                                reachedLimits.Remove(limit.Guid + limit.GwMac);

                            }

                        }

                    }
                    else
                    {
                        // When neither mode is on, the default icon and tooltip are restored;
                        // knownAdapters is left as is, so adapters still listed when dispatching
                        // resumes raise no new balloon.
                        uiControl.Invoke(new WorkerCallback(delegate
                        {
                            trayIcon.Icon = ResourceImages.GetIcon();
                            trayIcon.Text = "Ixledor Dispatch";
                        }));
                    }

                    // Runs only after a poll that did not throw, so a failed service call does not
                    // count as a state change.
                    UpdateDispatchState(ref localState, ref clientState, isLocal, isClient);
                }
                catch (Exception ex)
                {
                    Log.Error("exception in MonitorDispatch ", ex);
                }

                // A failed poll waits as long as a good one.
                Thread.Sleep(pollInterval);
            }
        }
        catch (Exception ex)
        {
            Log.Error("exception in MonitorDispatch ", ex);
        }
    }
    /// <summary>
    /// Every balloon goes through here: it is dropped within PopupQuietSeconds of a power-mode
    /// change, e.g. a change at t and a call at t+20 is dropped while one at t+31 is shown, and
    /// dropped whenever notifications are off.
    /// </summary>
    void ShowBalloon(int timeout, string title, string text, ToolTipIcon icon)
    {

        DateTime now = DateTime.Now;
        double secondsSincePowerChange = now.Subtract(lastPowerModeChange).TotalSeconds;

        if (secondsSincePowerChange < PopupQuietSeconds)
        {
            return;
        }

        if (UiSettingsStore.SaveFile.showPopups)
        {
            // Called from the poll thread, so the NotifyIcon is touched only on the UI thread
            // through Invoke.
            uiControl.Invoke(new WorkerCallback(delegate
            {
                trayIcon.ShowBalloonTip(timeout, title, text, icon);
            }));
        }
    }
    /// <summary>
    /// Unknown is only the starting value; after the first UpdateDispatchState both states are
    /// always Active or Inactive.
    /// </summary>
    private enum DispatchState
    {

        Unknown,
        Inactive,
        Active,

    }
    /// <summary>
    /// Stores the new states; only changes in the local state raise balloons. Going from Unknown to
    /// Active on the first poll counts as a switch on, while Unknown to Inactive shows nothing.
    /// </summary>
    void UpdateDispatchState(ref DispatchState localState, ref DispatchState clientState, bool isLocal, bool isClient)
    {
        DispatchState previous = localState;

        localState = isLocal ? DispatchState.Active : DispatchState.Inactive;

        clientState = isClient ? DispatchState.Active : DispatchState.Inactive;

        if ((previous != DispatchState.Active) && (localState == DispatchState.Active))
        {
            ShowBalloon(10, "Closing Internet Connections", "Dispatch will shut down all Internet connections in 10 seconds", ToolTipIcon.Info);
            return;
        }

        if ((previous == DispatchState.Active) && (localState != DispatchState.Active))
        {
            ShowBalloon(10, "Resuming Internet", "Dispatch will open new Internet connections in 10 seconds", ToolTipIcon.Info);
        }

    }

    void OnToggleLocalDispatchClicked(object sender, EventArgs e)
    {

        // A fresh proxy is taken per click and the current service state decides which way to
        // flip; the menu text follows on the next poll, up to five seconds later.
        IDispatchCallsProxy dispatch = Proxy.GetProxyFor<IDispatchCallsProxy>(DispatchConstants.NamedPipe);

        if (dispatch.IsDispatchingLocal())
        {
            dispatch.DisableLocalAggregation();
        }
        else
        {
            dispatch.EnableLocalAggregation();
        }

    }
    void OnShowDashboardClicked(object sender, EventArgs e)
    {
        // An empty path opens the dashboard's default page, the same as OpenDefaultPage.
        this.OpenPage(String.Empty);
    }
    void OnAboutClicked(object sender, EventArgs e)
    {

        // A new modeless dialog is made on every click, so several About windows can be open at
        // once.
        AboutDialog dialog = new AboutDialog();

        dialog.Show();

    }
    void OnExitClicked(object sender, EventArgs e)
    {

        Exit();

    }
    public void Exit()
    {

        // Removing the icon first also makes the poll loop exit after its current sleep.
        RemoveTrayIcon();

        Application.Exit();

    }
    public void OpenDefaultPage()
    {
        WebCacheBrowserWindow.OpenOnUiThread(String.Empty);
    }
    public void OpenPage(string url)
    {
        WebCacheBrowserWindow.OpenOnUiThread(url);
    }
    public void OnTrayIconMouseClick(object sender, EventArgs e)
    {

        // NotifyIcon raises MouseClick with MouseEventArgs. Only a left click opens the dashboard,
        // since the right button shows the context menu.
        MouseEventArgs mouseArgs = (MouseEventArgs)e;

        if (mouseArgs.Button == MouseButtons.Left)
        {
            OnShowDashboardClicked(sender, e);
        }

    }
    public void OnTogglePopupsClicked(object sender, EventArgs e)
    {

        // Flips the setting, saves it, then mirrors it in the check mark; ShowBalloon reads the
        // same flag, so the change takes effect on the next balloon.
        UiSettingsStore.SaveFile.showPopups = !UiSettingsStore.SaveFile.showPopups;

        UiSettingsStore.Save();

        showNotificationsItem.Checked = UiSettingsStore.SaveFile.showPopups;

    }
    public void OnToggleInternalDashboardClicked(object sender, EventArgs e)
    {

        // Reachable only in beta builds, where classicDashboardItem exists.
        UiSettingsStore.SaveFile.useInternalDashboard = !UiSettingsStore.SaveFile.useInternalDashboard;

        UiSettingsStore.Save();

        classicDashboardItem.Checked = UiSettingsStore.SaveFile.useInternalDashboard;

    }
    void UpdateDashboardViaFileItem()
    {
        try
        {
            dashboardViaFileItem.Checked = UiSettingsStore.SaveFile.useDashboardViaFile;
        }
        catch (Exception ex)
        {
            Log.Error("exception in UpdateDashboardViaFileItem ", ex);
        }

    }
    public void OnToggleDashboardViaFileClicked(object sender, EventArgs e)
    {

        // Saved before the item is refreshed, so the check mark shows the value now held in
        // SaveFile.
        UiSettingsStore.SaveFile.useDashboardViaFile = !UiSettingsStore.SaveFile.useDashboardViaFile;

        UiSettingsStore.Save();

        UpdateDashboardViaFileItem();

    }
    public void OnCheckForUpdatesClicked(object sender, EventArgs e)
    {

        try
        {
            // Any exception from the update is turned into an Errors object carrying a fixed
            // message and error code and passed to ShowErrorForException for display and logging.
            Lib.DoUpdate(true, null);

        }
        catch (Exception ex)
        {
            Errors error = new Errors();
            error.errorText = "Updates could not be downloaded";
            error.errorCode = 0xCF10B001;

            Exceptions.ShowErrorForException(error, "Ixledor Dispatch", Log, ex);

        }

    }
    public void OnLoginClicked(object sender, EventArgs e)
    {

        Lib.DoLogin(null);

    }
    public void OnActivateClicked(object sender, EventArgs e)
    {

        Lib.DoActivate(null);

    }
    public void OnOpenWebsiteClicked(object sender, EventArgs e)
    {

        // The host prefix and query values come from Props; only the URL variables are escaped,
        // and the client report is appended straight after the support value in session-id.
        Commands.LaunchUrl("https://" + Props.webSub + ".dispatch-vendor.example/help/contact?v=" + Props.baseUrl + "&platform=win&url-variables=" + Uri.EscapeDataString(UrlDecoration.GetUrlVariables()) + "&session-id=" + Props.supportSub + ClientInfo.BuildReport());

    }
    public void OnOpenVersionClicked(object sender, EventArgs e)
    {

        WebCacheBrowserWindow.OpenOnUiThread("help/about");

    }
    public void OnOpenHelpClicked(object sender, EventArgs e)
    {

        OpenManual();

    }
    public void OpenManual()
    {

        // OpenManual and the code-components handler both hand a fixed help-page address to
        // Commands.LaunchUrl.
        Commands.LaunchUrl("http://www.dispatch-vendor.example/help/troubleshooting-guide/");

    }
    public void OnOpenCodeComponentsClicked(object sender, EventArgs e)
    {

        Commands.LaunchUrl("http://www.dispatch-vendor.example/help/code-components/");

    }
}

/*
 * Drives the dashboard browser window and its pop-up, Twitter and Facebook share dialogs, checking
 * URLs, window reuse, remembered bounds, outbox files and log lines. The constructor gives each
 * test the same start: comms published in this process, log4net writing into an in-memory
 * appender, a fresh XML UI settings object, and the cached avatar, Facebook cache and outbox files
 * deleted. Dispose disposes any leftover Facebook dialog, then closes the dashboard and its
 * children and waits until the singleton field is cleared. Helpers reach private fields and
 * protected methods by reflection and run every UI action through Control.Invoke, while WaitFor
 * pumps messages on the test thread.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Ixledor.Library;
using log4net.Appender;
using Xunit;

public class DashboardTests : IDisposable
{
    /// <summary>
    /// Base address for pop-up URLs whose path picks the dialog kind: the tests expect /donut to
    /// open the Twitter ToolForm and /lanaccess the Facebook dialog.
    /// </summary>
    const string Site = "https://www.dispatch-vendor.example";
    /// <summary>
    /// Collects every rendered log event for Logged; the constructor attaches it to log4net through
    /// BasicConfigurator.
    /// </summary>
    readonly MemoryAppender log = new MemoryAppender();

    public DashboardTests()
    {
        // Sets IXLEDOR_COMMS_PORT to the DispatchCalls object published in this process, so the
        // window's comms calls are answered here.
        TestEnvironment.PublishInProcess();
        log4net.Config.BasicConfigurator.Configure(log);
        // A new settings object per test, so flags such as useDashboardViaFile or
        // useInternalDashboard set by an earlier test do not carry over.
        UiSettingsStore.SaveFile = new Ixledor.Dispatch.UI.UISaveFile.DispatchUISaveFileXml();
        // Deleting the outboxes up front makes Post's File.Exists wait meaningful and lets the
        // single-line checks count only this test's posts.
        File.Delete(Path.Combine(Directories.Cache(Ixledor.BuildVersion.ProductTag), "twitter_account.png"));
        foreach (string file in new[] { "facebook.cache", "twitter_outbox.txt", "facebook_outbox.txt" })
            File.Delete(Path.Combine(Directories.Cache(Ixledor.BuildVersion.ProductTag), file));
    }

    public void Dispose()
    {
        // ToArray takes a snapshot before anything is disposed, so disposing a form cannot change
        // Application.OpenForms while it is being enumerated.
        foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "FacebookShareForm" && !f.IsDisposed).ToArray())
            OnUi(dialog, () => dialog.Dispose());
        // CloseAllWindows shuts the pop-ups first; the async close follows, and the wait lasts
        // until the static field is null, so the next test gets a new instance.
        WebCacheBrowserWindow window = Window();
        if (window != null)
        {
            OnUi(window, () => window.CloseAllWindows());
            WebCacheBrowserWindow.CloseWindowAsync();
            Assert.True(TestEnvironment.WaitFor(() => Window() == null));
        }
    }

    /// <summary>
    /// Reads the private static _instance field, which Field looks up statically because the owner
    /// is a Type; null when no dashboard is open.
    /// </summary>
    internal static WebCacheBrowserWindow Window()
    {
        return TestEnvironment.Field<WebCacheBrowserWindow>(typeof(WebCacheBrowserWindow), "_instance");
    }

    /// <summary>
    /// Runs the action synchronously on the thread that owns the control's handle, so the test
    /// thread blocks until it ends and any exception is rethrown here.
    /// </summary>
    static void OnUi(Control control, Action action)
    {
        control.Invoke((MethodInvoker)(() => action()));
    }

    /// <summary>A click on a control that has no PerformClick, such as a picture box.</summary>
    static void Click(Control control)
    {
        // Invokes the protected Control.OnClick by reflection, which raises Click on the UI thread
        // just as a real click would.
        OnUi(control, () => typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty }));
    }

    static WebCacheBrowserWindow Open(string page)
    {
        // Opening is asynchronous, and a reused window has the same instance throughout, so the
        // wait also requires the handle and the requested page at the end of the URL.
        WebCacheBrowserWindow.OpenOnUiThread(page);
        Assert.True(TestEnvironment.WaitFor(() => Window() != null && Window().IsHandleCreated && Window().Url.EndsWith(page)));
        return Window();
    }

    /// <summary>
    /// Waits for the post in the outbox and for the dialog to close by itself, which it does once
    /// the worker's completion has closed the progress box.
    /// </summary>
    static void Post(Form dialog, string outbox)
    {
        string file = Path.Combine(Directories.Cache(Ixledor.BuildVersion.ProductTag), outbox);
        // The outbox file only appears once the post has been written, so this wait shows the send
        // finished.
        Assert.True(TestEnvironment.WaitFor(() => File.Exists(file)));
        Assert.True(TestEnvironment.WaitFor(() => dialog.IsDisposed || !dialog.Visible));
        // No visible progress box may remain after the dialog has gone.
        Assert.DoesNotContain(Application.OpenForms.OfType<Ixledor.UiElements.ProgressBox>(), f => f.Visible);
    }

    bool Logged(string message)
    {
        // Prefix match, so callers give the fixed start of a message and any trailing detail is
        // ignored.
        return log.GetEvents().Any(e => e.RenderedMessage.StartsWith(message));
    }

    [Fact]
    public void DashboardOpensOnceShowsPagesAndClosesAsync()
    {
        string cache = Path.Combine(Directories.Cache(Ixledor.BuildVersion.ProductTag), "webcache");
        Directory.CreateDirectory(cache);
        // A stale cache entry, named by the escaped URL, must be gone once the dashboard opens.
        File.WriteAllText(Path.Combine(cache, Uri.EscapeDataString("http://dashboard.example/dashboard/app.js")), "old");
        WebCacheBrowserWindow first = Open("page=one");
        // The page argument is appended after the fixed product, uid and dispatch query; uid is
        // empty here.
        Assert.Equal("http://dashboard.example/dashboard?product=Ixledor&uid=&dispatch=1&page=one", first.Url);
        Assert.Empty(Directory.GetFiles(cache));

        // With the via-file option on, a second open reuses the same instance and switches it to
        // the local index.htm under the plugins folder.
        UiSettingsStore.SaveFile.useDashboardViaFile = true;
        Assert.Same(first, Open("page=two"));
        Assert.StartsWith("file://" + Directories.Plugins(Ixledor.BuildVersion.ProductTag) + "/heftyAssets/dashboard/index.htm?", first.Url);

        // After an async close the singleton is cleared, so the next open builds a new window.
        WebCacheBrowserWindow.CloseWindowAsync();
        Assert.True(TestEnvironment.WaitFor(() => Window() == null));
        WebCacheBrowserWindow third = Open("page=three");
        Assert.NotSame(first, third);

        // Opened again while the user closes the window.
        third.BeginInvoke((MethodInvoker)(() => { Thread.Sleep(500); third.Close(); }));
        // OpenOnUiThread is called from its own thread while the queued close runs; it must return
        // within five seconds, and afterwards no window may be left open.
        Thread opener = new Thread(() => WebCacheBrowserWindow.OpenOnUiThread("page=four"));
        opener.Start();
        Assert.True(opener.Join(5000));
        Assert.True(TestEnvironment.WaitFor(() => Window() == null));
    }

    [Fact]
    public void BetaBuildUsesBetaDashboardUnlessClassicIsOn()
    {
        // The beta flag is static and shared between tests, so finally resets it even when an
        // assertion fails.
        Ixledor.BuildProps.Props.beta = true;
        try
        {
            Assert.StartsWith("http://beta.dashboard.example/dashboard?", Open("page=beta").Url);
            // useInternalDashboard wins over beta and sends the reused window back to the classic
            // host.
            UiSettingsStore.SaveFile.useInternalDashboard = true;
            Assert.StartsWith("http://dashboard.example/dashboard?", Open("page=classic").Url);
        }
        finally
        {
            Ixledor.BuildProps.Props.beta = false;
        }
    }

    [Fact]
    public void NavigationErrorInStartFramesShowsStartPage()
    {
        WebCacheBrowserWindow window = Open("page=home");
        // A failure in the stats frame keeps the current page, while a failure in the setup frame
        // sends the window to startPage=start.
        OnUi(window, () => window.FailNavigation("http://dashboard.example/x", "stats"));
        Assert.EndsWith("&page=home", window.Url);
        OnUi(window, () => window.FailNavigation("http://dashboard.example/x", "setup"));
        Assert.EndsWith("&startPage=start", window.Url);
    }

    [Fact]
    public void PopupsOpenOneWindowOfEachKind()
    {
        WebCacheBrowserWindow window = Open("page=popups");
        // Each pair of share and lanaccess pop-ups yields only one dialog of its kind, and of the
        // two dgrain URLs only the second remains among the child windows.
        OnUi(window, () => window.OpenNewWindow(Site + "/donut?share=1"));
        OnUi(window, () => window.OpenNewWindow(Site + "/donut?share=2"));
        OnUi(window, () => window.OpenNewWindow(Site + "/lanaccess"));
        OnUi(window, () => window.OpenNewWindow(Site + "/lanaccess"));
        OnUi(window, () => window.OpenNewWindow("http://dashboard.example/dgrain?a=1"));
        OnUi(window, () => window.OpenNewWindow("http://dashboard.example/dgrain?a=2"));
        OnUi(window, () => window.OpenNewWindow("http://dashboard.example/msphere/share"));
        Form[] open = Application.OpenForms.Cast<Form>().ToArray();
        Assert.Single(open, f => f is ToolForm);
        Assert.Single(open, f => f.GetType().Name == "FacebookShareForm");
        // The dashboard is itself a ChildWindowBrowser, so it is left out of the children.
        ChildWindowBrowser[] children = open.OfType<ChildWindowBrowser>().Where(c => !(c is WebCacheBrowserWindow)).ToArray();
        Assert.Equal(new[] { "http://dashboard.example/dgrain?a=2", "http://dashboard.example/msphere/share" }, children.Select(c => c.Url).OrderBy(u => u));

        // Closed from another thread while the window thread handles a pop-up.
        window.BeginInvoke((MethodInvoker)(() => { Thread.Sleep(500); window.OpenNewWindow("http://dashboard.example/iptv"); }));
        // CloseAllWindows runs on another thread while the UI thread is busy with the queued
        // pop-up; the join bounds the wait at five seconds, after which neither the tool dialog
        // nor the recorded children may remain open.
        Thread closer = new Thread(window.CloseAllWindows);
        closer.Start();
        Assert.True(closer.Join(5000));
        Assert.True(TestEnvironment.WaitFor(() => !Application.OpenForms.Cast<Form>().Any(f => f is ToolForm || children.Contains(f))));
    }

    [Fact]
    public void PopupPlaceIsRememberedForTheNextWindow()
    {
        WebCacheBrowserWindow window = Open("page=places");
        // Picks the newest open share window, since both /share URLs match.
        Func<Form> share = () => Application.OpenForms.OfType<ChildWindowBrowser>().LastOrDefault(c => c.Url.Contains("/share"));
        OnUi(window, () => window.OpenNewWindow("http://dashboard.example/share/1"));
        Form first = share();
        // Setting the bounds updates the saved state at once, stored under the key /share, which
        // both /share/1 and /share/2 use.
        OnUi(first, () => first.Bounds = new Rectangle(40, 30, 500, 400));
        Assert.Equal(500, UiSettingsStore.SaveFile.windowStates["/share"].size_x);
        OnUi(first, () => first.Close());
        // Closing writes the per-user ui_settings XML, so the saved x position of 40 is on disk.
        Assert.Contains("<pos_x>40</pos_x>", File.ReadAllText(Path.Combine(Directories.Settings(Ixledor.BuildVersion.ProductTag), "ui_settings_" + Environment.UserName + ".xml")));

        OnUi(window, () => window.OpenNewWindow("http://dashboard.example/share/2"));
        Form second = share();
        Assert.NotSame(first, second);
        // The next share window opens with the rectangle the first one left behind.
        Assert.Equal(new Rectangle(40, 30, 500, 400), second.Bounds);
    }

    [Fact]
    public void TwitterDialogSignsInTakesScreenshotPostsAndSignsOut()
    {
        WebCacheBrowserWindow window = Open("page=twitter");
        OnUi(window, () => window.OpenNewWindow(Site + "/donut"));
        ToolForm dialog = Application.OpenForms.OfType<ToolForm>().Single();
        TextBox message = TestEnvironment.Field<TextBox>(dialog, "_textBox");
        Func<string, Button> button = name => TestEnvironment.Field<Button>(dialog, name);
        // The default text is one of the sample messages followed by a space and the default post
        // suffix; the box stays disabled until sign-in.
        Assert.Contains(TestEnvironment.Field<string[]>(dialog, "_sample_messages"), m => message.Text == m + " " + strings.s_twitter_post_default);
        Assert.False(message.Enabled);

        OnUi(dialog, () => button("_button_LogInOut").PerformClick());
        Assert.True(TestEnvironment.WaitFor(() => message.Enabled));
        Assert.Equal(strings.s_twitter_logged_in + " " + Environment.UserName, TestEnvironment.Field<Label>(dialog, "_label_isLogged").Text);

        // Clicking the picture box takes a screenshot and ticks the send box.
        Click(TestEnvironment.Field<PictureBox>(dialog, "_pictureBox"));
        Assert.NotNull(TestEnvironment.Field<PictureBox>(dialog, "_pictureBox").Image);
        Assert.True(TestEnvironment.Field<CheckBox>(dialog, "_cb_send").Checked);

        // Queued with BeginInvoke so the test thread stays free to wait in Post while the send
        // runs.
        dialog.BeginInvoke((MethodInvoker)(() => button("_button_send_message").PerformClick()));
        Post(dialog, "twitter_outbox.txt");
        Assert.True(Logged("launch https://twitter.com/" + Environment.UserName));
        string outbox = File.ReadAllText(Path.Combine(Directories.Cache(Ixledor.BuildVersion.ProductTag), "twitter_outbox.txt"));
        // An outbox line holds the message text and the link, separated by tabs, followed by the
        // image note.
        Assert.Contains(message.Text + "\thttps://www.dispatch-vendor.example/\t", outbox);
        Assert.Contains("byte image", outbox);

        // A second dialog cancelled without sending is disposed at once and leaves the outbox at
        // one line.
        OnUi(window, () => window.OpenNewWindow(Site + "/donut"));
        ToolForm cancelled = Application.OpenForms.OfType<ToolForm>().Single(f => !f.IsDisposed);
        OnUi(cancelled, () => TestEnvironment.Field<Button>(cancelled, "_button_cancel").PerformClick());
        Assert.True(cancelled.IsDisposed);
        Assert.Single(File.ReadAllLines(Path.Combine(Directories.Cache(Ixledor.BuildVersion.ProductTag), "twitter_outbox.txt")));
    }

    [Fact]
    public void TwitterDialogRefusesEmptyMessageAndSignsOut()
    {
        WebCacheBrowserWindow window = Open("page=refuse");
        // Authenticating first opens the dialog signed in, so the empty message reaches validation
        // instead of sign-in.
        Ixledor.TwitterUpdate.Authenticate();
        OnUi(window, () => window.OpenNewWindow(Site + "/donut"));
        ToolForm dialog = Application.OpenForms.OfType<ToolForm>().Single();
        OnUi(dialog, () => TestEnvironment.Field<TextBox>(dialog, "_textBox").Text = "");
        // BeginInvoke, because the modal validation box would block an Invoke from the test
        // thread.
        dialog.BeginInvoke((MethodInvoker)(() => TestEnvironment.Field<Button>(dialog, "_button_send_message").PerformClick()));
        Assert.True(TestEnvironment.WaitFor(() => Application.OpenForms.Cast<Form>().Any(f => f.Text == "Validation failed - no message!")));
        Form box = Application.OpenForms.Cast<Form>().First(f => f.Text == "Validation failed - no message!");
        OnUi(box, () => box.Close());

        // On a signed-in dialog the log-in/out button signs out, disables the text box and
        // launches the logout address.
        OnUi(dialog, () => TestEnvironment.Field<Button>(dialog, "_button_LogInOut").PerformClick());
        Assert.False(Ixledor.TwitterUpdate.HaveAuthentication());
        Assert.False(TestEnvironment.Field<TextBox>(dialog, "_textBox").Enabled);
        Assert.True(Logged("launch https://twitter.com/logout"));
    }

    [Fact]
    public void FacebookDialogSignsInPostsAndSignsOut()
    {
        WebCacheBrowserWindow window = Open("page=facebook");
        OnUi(window, () => window.OpenNewWindow(Site + "/lanaccess"));
        Form dialog = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "FacebookShareForm");
        TextBox message = TestEnvironment.Field<TextBox>(dialog, "txt_message");
        Func<string, Button> button = name => TestEnvironment.Field<Button>(dialog, name);
        Assert.EndsWith(" Get Ixledor and share your wifi connection!", message.Text);

        OnUi(dialog, () => button("btn_login").PerformClick());
        Assert.True(TestEnvironment.WaitFor(() => message.Enabled));
        Assert.Equal("Logged in as " + Environment.UserName, TestEnvironment.Field<Label>(dialog, "lbl_username").Text);

        // Queued with BeginInvoke so Post can wait on the test thread.
        dialog.BeginInvoke((MethodInvoker)(() => button("btn_post").PerformClick()));
        Post(dialog, "facebook_outbox.txt");
        Assert.True(Logged("launch https://www.facebook.com/" + Environment.UserName));
        string outbox = Path.Combine(Directories.Cache(Ixledor.BuildVersion.ProductTag), "facebook_outbox.txt");
        // No picture was taken, so the line ends with the no-image note after the link.
        Assert.Contains(message.Text + "\thttps://www.dispatch-vendor.example/android\tno image", File.ReadAllText(outbox));

        // Each call opens another Facebook dialog through the dashboard and returns the newest
        // one.
        Func<Form> open = () =>
        {
            OnUi(window, () => window.OpenNewWindow(Site + "/lanaccess"));
            return Application.OpenForms.Cast<Form>().Last(f => f.GetType().Name == "FacebookShareForm");
        };
        // Closed after a screenshot was taken and ticked, this dialog is disposed without posting,
        // so the outbox still holds a single line.
        Form closed = open();
        Click(TestEnvironment.Field<PictureBox>(closed, "picBox"));
        Assert.NotNull(TestEnvironment.Field<PictureBox>(closed, "picBox").Image);
        Assert.True(TestEnvironment.Field<CheckBox>(closed, "chk_image").Checked);
        OnUi(closed, () => TestEnvironment.Field<Button>(closed, "btn_close").PerformClick());
        Assert.True(closed.IsDisposed);
        Assert.Single(File.ReadAllLines(outbox));

        // Sign-in is still in effect from earlier in the test, so the login button on a new dialog
        // signs out.
        Form current = open();
        OnUi(current, () => TestEnvironment.Field<Button>(current, "btn_login").PerformClick());
        Assert.False(Ixledor.FacebookUpdate.HaveAuthentication());
    }
}

/*
 * Keeps one dashboard browser window. OpenOnUiThread either starts a background STA thread to
 * create it or posts the requested page to the existing window. CloseWindowAsync posts a close,
 * and OnClosed clears the shared instance. Each address joins the local-file or remote dashboard
 * base, the URL and dispatch variables, and the page query with fake-props and offline flags.
 * Creating the window first removes both dashboard locations from the web cache.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using Ixledor;
using Ixledor.Library;
using Ixledor.Library.UrlServices;
using Ixledor.Plugin;
using Ixledor.Plugin.Comms;
using Ixledor.Branding;
using Ixledor.UiElements;
using Ixledor.UiElements.web;

using Ixledor.BuildProps;
using log4net;

sealed partial class WebCacheBrowserWindow : ChildWindowBrowser {
	protected static readonly ILog Log = LogManager.GetLogger(typeof (WebCacheBrowserWindow));

	/// <summary>
	/// The one shared dashboard window. It and _loading are read and written only while _lock
	/// is held.
	/// </summary>
	private static WebCacheBrowserWindow _instance = null;
	private static Object _lock = new Object();
	private static Boolean _loading = false;

	public static void OpenOnUiThread(string page) {
		ThreadContext context = new ThreadContext();
		context.Page = page;
		lock (_lock) {
			// While the window is still being created and _instance is unset, a further request
			// falls to the else branch and is dropped.
			if (((! _loading) && (_instance == null))) {
				_loading = true;
				Thread work = new Thread(new ThreadStart(context.RunWindow));
				// WinForms windows need a single-threaded apartment, and a background thread does
				// not keep the process alive.
				work.SetApartmentState(ApartmentState.STA);
				work.IsBackground = true;
				work.Name = "Bringing up Ixledor dashboard...";
				work.Start();
			} else {
				if (((_instance != null) && _instance.IsHandleCreated)) {
					BrowserWindow.dummyDelegate del = new BrowserWindow.dummyDelegate(context.DisplayPage);
					// BeginInvoke does not wait with _lock held: the window thread takes _lock in
					// OnClosed when the user closes the window.
					_instance.BeginInvoke(del);
				}
			}
		}
	}

	private static String GetDashboardPath(bool useFile) {
		string path;
		if (useFile) {
			path = string.Concat("file://", Directories.Plugins(BuildVersion.ProductTag),
								 @"/heftyAssets/dashboard/index.htm");
		} else {
			path = "http://dashboard.example/dashboard";
		}
		// In beta builds the beta address replaces either choice unless the internal dashboard
		// setting is on.
		if (Ixledor.BuildProps.Props.beta && (! UiSettingsStore.SaveFile.useInternalDashboard)) {
			path = "http://beta.dashboard.example/dashboard";
		}
		return path;
	}

	private static String getTemplatePage(Boolean useFile, String page) {
		string fakeProps = Environment.GetEnvironmentVariable("IXLEDOR_FAKE_PROPS");
		if (fakeProps == "1") {
			page += "&ixledor_fake_props=1";
		}
		// Online means some interface has a route to that address; a null or empty interface id
		// adds the offline flag.
		bool online = !string.IsNullOrEmpty(Ixledor.Library.Network.Adapter.Information.GetBestIntefaceGuidForRoute("203.0.113.1"));
		if (!online) {
			page += "&offline=1";
		}
		// For page "startPage=start" while offline, the result is base?<url vars><dispatch
		// vars>&startPage=start&offline=1.
		return string.Concat(new string[] {
			GetDashboardPath(useFile),
			"?",
			UrlDecoration.GetUrlVariables(),
			ClientInfo.GetDispatchVariables(),
			"&",
			page
		});
	}

	public static void CloseWindowAsync() {
		lock (_lock) {
			if ((_instance != null) && _instance.IsHandleCreated) {
				BrowserWindow.dummyDelegate closeWindow = delegate () {
					try {
						// Checked again on the window thread, since OnClosed may have cleared
						// _instance after the close was posted.
						if (_instance != null) {
							_instance.Close();
						}
					} catch (Exception) {}
				};
				_instance.BeginInvoke(closeWindow);
			}
		}
	}

	private WebCacheBrowserWindow() {
		int bytesDeleted = 0;

		this.Size = new Size(840, 640);
		this.FormClosed += this.OnClosed;
		this.NavigationError += this.OnNavigationError;

		Log.Debug("Clearing dashboard cache  " + DateTime.Now.ToLongTimeString());
		try {
			// Both the local and the remote entries are removed, so neither stale copy is shown
			// whichever setting is active. A failure is logged and the window still opens.
			// bytesDeleted then keeps only what was counted before the failure.
			bytesDeleted = WebCache.RemoveEntriesUnder(GetDashboardPath(true));
			bytesDeleted += WebCache.RemoveEntriesUnder(GetDashboardPath(false));
		} catch (Exception e) {
			Log.Error("Dashboard cache clean failed", e);
		}

		Log.Debug("Clearing dashboard cache complete  " + DateTime.Now.ToLongTimeString());
		Log.Debug("Bytes deleted  " + bytesDeleted);
	}

	private void OnNavigationError(object sender, ref object url, ref object frame, ref object stop, ref bool cancel) {
		String frameS = frame.ToString();
		// Only a failure in these three frames falls back to the start page; other frames are
		// ignored.
		if (((frameS == "start") || (frameS == "setup") || (frameS == "connect"))) {
			ShowPage("startPage=start");
		}
	}

	private void OnClosed(object sender, System.Windows.Forms.FormClosedEventArgs e) {
		lock (_lock) {
			_instance = null;
		}
	}

	internal void ShowPage(String page) {
		// The file or remote base is chosen from the saved setting on every call.
		this.goTo(getTemplatePage(UiSettingsStore.SaveFile.useDashboardViaFile, page));
		this.Show();
	}

	private sealed partial class ThreadContext {
		public string Page;
	}
}

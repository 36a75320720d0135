using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Ixledor.UiElements.web;
using Ixledor.BuildProps;
using Ixledor.Dispatch.UI;

/// <summary>
/// Summary description for Browser.
/// </summary>
internal partial class ChildWindowBrowser : BrowserWindow
{
	/// <summary>
	/// Keyed by the marker substring (the *_WIN_CONTAINS constant) that matched the URL, so each
	/// kind of page has at most one tracked child window.
	/// </summary>
	Dictionary<String, BrowserWindow> SubWindows;
	ToolForm twitterWindow;
	FacebookShareForm facebookWindow;
	
	public ChildWindowBrowser() : base()
	{
		SubWindows = new Dictionary<String, BrowserWindow>();
		this.Name = normalizeURL(this.GetType().Name) + "_browser";
		this.OpeningNewWindow += OpeningNewWindowHandler;
		this.ShowingNewPage += ShowNewWindowHandler;
		this.EnableBackButton = false;
		this.EnableProgressBar = false;
	}

	private void ShowNewWindowHandler(BrowserWindow sender, string url)
	{
		log.Debug("got ShowingNewPage request for [" + url + "]");
		HandleWindowPopup(sender, url);
	}

	/// <summary>
	/// This event is raised and contains the URL that the user tied to open up in a new window.
	/// </summary>
	private void OpeningNewWindowHandler(BrowserWindow sender, string url)
	{
		log.Debug("got OpeningNewWindow request for: [" + url + "]");
		HandleWindowPopup(sender, url);
	}

	/// <summary>
	/// Logic for whether and how to launch a new window window
	/// </summary>
	/// <param name="newWindow"></param>
	/// <param name="url"></param>
	private void HandleWindowPopup(BrowserWindow newWindow, string url)
	{
		// Both new-window events can arrive for the same popup, so lookups and inserts into
		// SubWindows are serialized on the dictionary itself.
		lock (SubWindows)
		{
			// Substring match, not equality: any URL containing this prefix, including query
			// strings and deeper paths, is routed to the single tool form.
			if (url.Contains( "https://"+Props.webSub + Props.baseUrl + "/donut"))
			{
				if(twitterWindow != null && !twitterWindow.IsDisposed)
				{
					twitterWindow.WindowState = FormWindowState.Normal;
					twitterWindow.BringToFront();
				}else
				{
					twitterWindow = new ToolForm(this);

					SetWindowDims(twitterWindow, "https://" + Props.webSub + Props.baseUrl + "/donut");
					twitterWindow.Show();
				}
				
				// The browser window created for the popup is never shown on this path; the
				// dedicated form replaces it, so it is disposed here.
				newWindow.Dispose();
				newWindow = null;
			}else if (url.Contains("https://" + Props.webSub + Props.baseUrl + "/lanaccess"))
			{
				if (facebookWindow != null && !facebookWindow.IsDisposed)
				{
					facebookWindow.WindowState = FormWindowState.Normal;
					facebookWindow.BringToFront();
				}
				else
				{
					facebookWindow = new FacebookShareForm(this);

					SetWindowDims(facebookWindow, "https://" + Props.webSub + Props.baseUrl + "/lanaccess");
					facebookWindow.Show();
				}

				newWindow.Dispose();
				newWindow = null;
			}else if (url.Contains(MSPHERE_WIN_CONTAINS))
			{
				// The branch order matters: a URL matching several markers is handled only by the
				// first branch that matches.
				if (!SubWindows.ContainsKey(MSPHERE_WIN_CONTAINS))
				{
					SubWindows[MSPHERE_WIN_CONTAINS] = newWindow;

					SetWindowDims(newWindow, MSPHERE_WIN_CONTAINS, new Size(830, 680));
				}
				else if (SubWindows[MSPHERE_WIN_CONTAINS] != newWindow)
				{
					// A disposed entry means the user closed the earlier window, so the new window
					// takes over the slot instead of being thrown away.
					if (SubWindows.ContainsKey(MSPHERE_WIN_CONTAINS) && !SubWindows[MSPHERE_WIN_CONTAINS].IsDisposed)
					{
						SubWindows[MSPHERE_WIN_CONTAINS].WindowState = FormWindowState.Normal;
						SubWindows[MSPHERE_WIN_CONTAINS].BringToFront();
						newWindow.Dispose();
						newWindow = null;
					}
					else
					{
						SubWindows[MSPHERE_WIN_CONTAINS] = newWindow;

						SetWindowDims(newWindow, MSPHERE_WIN_CONTAINS, new Size(830, 680));
					}

				}
			}else if (url.Contains(SHARE_WIN_CONTAINS))
			{
				if (!SubWindows.ContainsKey(SHARE_WIN_CONTAINS) || SubWindows[SHARE_WIN_CONTAINS] != newWindow)
				{
					if (SubWindows.ContainsKey(SHARE_WIN_CONTAINS) && !SubWindows[SHARE_WIN_CONTAINS].IsDisposed)
					{
						SubWindows[SHARE_WIN_CONTAINS].WindowState = FormWindowState.Normal;
						SubWindows[SHARE_WIN_CONTAINS].BringToFront();
						newWindow.Dispose();
						newWindow = null;
					}
					else
					{
						SubWindows[SHARE_WIN_CONTAINS] = newWindow;

						SetWindowDims(newWindow, SHARE_WIN_CONTAINS, new Size(800, 640));
					}
				}
			}else if (url.Contains(DGRAIN_WIN_CONTAINS))
			{
				if (!SubWindows.ContainsKey(DGRAIN_WIN_CONTAINS) || SubWindows[DGRAIN_WIN_CONTAINS] != newWindow)
				{
					if (SubWindows.ContainsKey(DGRAIN_WIN_CONTAINS) && !SubWindows[DGRAIN_WIN_CONTAINS].IsDisposed)
					{
						SubWindows[DGRAIN_WIN_CONTAINS].WindowState = FormWindowState.Normal;
						SubWindows[DGRAIN_WIN_CONTAINS].BringToFront();
						// Unlike the other kinds, the existing window is also navigated to the
						// requested URL, so a repeat request still shows the new page.
						SubWindows[DGRAIN_WIN_CONTAINS].goTo(url);
						newWindow.Dispose();
						newWindow = null;
					}
					else
					{
						SubWindows[DGRAIN_WIN_CONTAINS] = newWindow;

						SetWindowDims(newWindow, DGRAIN_WIN_CONTAINS , new Size(800, 710));
					}
				}
			}else if (url.Contains(IPTV_WIN_CONTAINS))
			{
				if (!SubWindows.ContainsKey(IPTV_WIN_CONTAINS) || SubWindows[IPTV_WIN_CONTAINS] != newWindow)
				{
					if (SubWindows.ContainsKey(IPTV_WIN_CONTAINS) && !SubWindows[IPTV_WIN_CONTAINS].IsDisposed)
					{
						SubWindows[IPTV_WIN_CONTAINS].WindowState = FormWindowState.Normal;
						SubWindows[IPTV_WIN_CONTAINS].BringToFront();
						newWindow.Dispose();
						newWindow = null;
					}
					else
					{
						SubWindows[IPTV_WIN_CONTAINS] = newWindow;

						SetWindowDims(newWindow, IPTV_WIN_CONTAINS, new Size(800, 640));
					}
				}
			}else if (url.Contains(DIALER_WIN_CONTAINS))
			{
				if (!SubWindows.ContainsKey(DIALER_WIN_CONTAINS) || SubWindows[DIALER_WIN_CONTAINS] != newWindow)
				{
					if (SubWindows.ContainsKey(DIALER_WIN_CONTAINS) && !SubWindows[DIALER_WIN_CONTAINS].IsDisposed)
					{
						SubWindows[DIALER_WIN_CONTAINS].WindowState = FormWindowState.Normal;
						SubWindows[DIALER_WIN_CONTAINS].BringToFront();
						newWindow.Dispose();
						newWindow = null;
					}
					else
					{
						SubWindows[DIALER_WIN_CONTAINS] = newWindow;

						SetWindowDims(newWindow, DIALER_WIN_CONTAINS, new Size(800, 640));
					}
				}
			}
		}
	}

	/// <summary>
	/// sizes window based on cached data if exists or set to default values.
	/// </summary>
	void SetWindowDims(Form newWindow, String WINDOW_NAME, Size? defaultSize = null)
	{
		// With no saved state, the window takes defaultSize where one is given, else keeps its own
		// bounds.
		if (UiSettingsStore.SaveFile.windowStates.ContainsKey(WINDOW_NAME))
		{
			var state = UiSettingsStore.SaveFile.windowStates[WINDOW_NAME];
			if (state.maximized)
			{
				newWindow.WindowState = FormWindowState.Maximized;
			}
			else
			{
				var bounds = newWindow.Bounds;

				//ignore negatives
				if (state.pos_x != -1 && state.pos_y != -1)
				{
					//checked to see if valid window pos
					var location = bounds.Location;
					location.Y = state.pos_y;
					location.X = state.pos_x;

					//see if the point sits in currently connected monitor bounds
					var inBounds = false;
					// A saved position on a monitor that is no longer attached would open the
					// window off screen, so it is applied only if some current screen contains the
					// top-left corner.
					foreach (var m in Screen.AllScreens)
					{
						if (m.Bounds.Contains(location))
						{
							inBounds = true;
							break;
						}
					}

					//only save the point if its visable in connected monitors otherwise its a potential bug
					if (inBounds)
					{
						bounds.Location = location;
						// Without Manual start position, Windows Forms ignores the assigned
						// location when the form is first shown.
						newWindow.StartPosition = FormStartPosition.Manual;
					}
				}

				if (state.size_x != -1 && state.size_y != -1)
				{
					//checked to see if valid window size
					var size = bounds.Size;
					size.Height = state.size_y;
					size.Width = state.size_x;
					bounds.Size = size;
				}
				else if (defaultSize.HasValue)
				{
					//no data, use default
					bounds.Size = defaultSize.Value;
				}

				// Location and size are applied in one Bounds assignment so the window is moved
				// and sized together.
				newWindow.Bounds = bounds;
			}
		}
		else if (defaultSize.HasValue)
		{
			newWindow.Size = defaultSize.Value;
		}

		// Every move and resize updates the in-memory state, but the settings file is written only
		// once the window closes.
		newWindow.FormClosing += (sen, args) => UiSettingsStore.Save();
		newWindow.LocationChanged += (sen, args) => RememberWindowState(newWindow, WINDOW_NAME);
		newWindow.SizeChanged += (sen, args) => RememberWindowState(newWindow, WINDOW_NAME);
	}


	public void CloseAllWindows()
	{
		lock (SubWindows)
		{
			// Each form is disposed on its own UI thread via BeginInvoke, since this may be called
			// from another thread. It does not wait with the lock held: that UI thread may be
			// waiting for the same lock in HandleWindowPopup.
			foreach(var form in SubWindows.Values)
			{
				if (!form.IsDisposed)
				{
					form.BeginInvoke((BrowserWindow.dummyDelegate)(() => 
					{
						form.Dispose();
					}));
					
				}
			}
			
			// Cleared after the loop, because changing a Dictionary while enumerating its Values
			// throws.
			SubWindows.Clear();

			// The lan access form is not closed here; only the tool form and the tracked
			// sub-windows are.
			if(twitterWindow != null && !twitterWindow.IsDisposed)
			{
				ToolForm tool = twitterWindow;
				tool.BeginInvoke((BrowserWindow.dummyDelegate)(() =>
				{
					tool.Close();
					tool.Dispose();
				}));
			}
		}
	}


	/// <summary>
	/// Popups get the same window-routing behaviour as this window, since each new window is again
	/// a ChildWindowBrowser.
	/// </summary>
	override protected BrowserWindow GetNewWindow()
	{
		return new ChildWindowBrowser ();
	}
}

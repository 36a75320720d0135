using System;
using System.Windows.Forms;
using Ixledor.Dispatch.UI.UISaveFile;

internal partial class ChildWindowBrowser
{
	/// <summary>
	/// Parts of a pop-up's address that mark the kinds of child window kept one each.
	/// </summary>
	const String MSPHERE_WIN_CONTAINS = "/msphere";
	const String SHARE_WIN_CONTAINS = "/share";
	const String DGRAIN_WIN_CONTAINS = "/dgrain";
	const String IPTV_WIN_CONTAINS = "/iptv";
	const String DIALER_WIN_CONTAINS = "/dialer";

	/// <summary>
	/// Records where a window of this kind is, for the next one; a minimized window keeps the
	/// place it had.
	/// </summary>
	void RememberWindowState(Form window, String WINDOW_NAME)
	{
		if (window.WindowState == FormWindowState.Minimized)
			return;
		WindowStates states = UiSettingsStore.SaveFile.windowStates;
		if (!states.ContainsKey(WINDOW_NAME))
			states.Add(new WindowState { name = WINDOW_NAME });
		WindowState state = states[WINDOW_NAME];
		state.maximized = window.WindowState == FormWindowState.Maximized;
		if (!state.maximized)
		{
			state.pos_x = window.Location.X;
			state.pos_y = window.Location.Y;
			state.size_x = window.Size.Width;
			state.size_y = window.Size.Height;
		}
	}
}

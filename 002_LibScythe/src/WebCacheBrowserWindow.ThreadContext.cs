using System;
using System.Windows.Forms;

sealed partial class WebCacheBrowserWindow
{
	private sealed partial class ThreadContext
	{
		/// <summary>
		/// The window thread: builds the one dashboard window, shows the page and runs the
		/// window's message loop until it closes.
		/// </summary>
		public void RunWindow()
		{
			WebCacheBrowserWindow window = new WebCacheBrowserWindow();
			lock (_lock)
			{
				_instance = window;
				_loading_lock = false;
			}
			window.ShowPage(Page);
			Application.Run(window);
		}

		/// <summary>
		/// Runs on the window thread: shows the page in the live window.
		/// </summary>
		public void DisplayPage()
		{
			_instance.ShowPage(Page);
			_instance.Activate();
		}
	}
}

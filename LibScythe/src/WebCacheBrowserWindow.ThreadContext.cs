using System;
using System.Threading;
using System.Windows.Forms;

sealed partial class WebCacheBrowserWindow
{
	private sealed partial class ThreadContext
	{
		/// <summary>
		/// The window thread: builds the one dashboard window, shows the page and runs the
		/// window's message loop until it closes. Work posted on this thread, such as a share
		/// dialog's upload completion, comes back to it through the window.
		/// </summary>
		public void RunWindow()
		{
			WindowsFormsSynchronizationContext.AutoInstall = false;
			WebCacheBrowserWindow window = new WebCacheBrowserWindow();
			SynchronizationContext.SetSynchronizationContext(new WindowSynchronizationContext(window));
			lock (_lock)
			{
				_instance = window;
				_loading = false;
			}
			window.ShowPage(Page);
			Application.Run(window);
		}

		/// <summary>
		/// Runs on the window thread: shows the page in the live window, if it was not closed
		/// since the call was posted.
		/// </summary>
		public void DisplayPage()
		{
			if (_instance == null)
				return;
			_instance.ShowPage(Page);
			_instance.Activate();
		}
	}

	/// <summary>
	/// Posts to the thread of the window it was made for, as .NET's context does for each UI thread.
	/// </summary>
	private sealed class WindowSynchronizationContext : SynchronizationContext
	{
		private readonly Control _window;

		public WindowSynchronizationContext(Control window) { _window = window; }

		public override void Post(SendOrPostCallback d, object state) { _window.BeginInvoke(d, new object[] { state }); }

		public override void Send(SendOrPostCallback d, object state) { _window.Invoke(d, new object[] { state }); }

		public override SynchronizationContext CreateCopy() { return new WindowSynchronizationContext(_window); }
	}
}

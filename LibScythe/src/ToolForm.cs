/*
 * Lets the user post a Twitter status update, optionally with a screenshot of the Dispatch window.
 * The constructor fills the text box with a random sample message plus the bandwidth and adapter
 * counts read over the Dispatch proxy, then wires up a BackgroundWorker and a modal ProgressBox. A
 * post runs as a chain: the send click shows the box, the box's Shown event starts the worker, and
 * the worker sets _wasSuccessful. The worker's completion then closes the box, so ShowDialog
 * returns and the click handler reads the flag. A watcher on the cache folder re-reads the login
 * state whenever a matching PNG file changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Diagnostics;

using Ixledor.Library;
using Ixledor.UiElements;
using Ixledor.Plugin.Comms;
using Ixledor;
using Ixledor.Dispatch;

sealed partial class ToolForm : Form
{
	protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ToolForm));
	
	/// <summary>
	/// 2^20, used to turn the bandwidth figure into megabits.
	/// </summary>
	const double PowTo20 = 1048576d;
	
	BackgroundWorker _worker = new BackgroundWorker();
	
	/// <summary>
	/// Holds the result of TwitterUpdate.HaveAuthentication as of the last refresh; _LogInOut_Click
	/// uses it to choose between logging in and logging out.
	/// </summary>
	bool _authenticated;
	ChildWindowBrowser _dispatchUI;
	/// <summary>
	/// Written on the worker thread and read by _sendMessageClicked after ShowDialog returns.
	/// </summary>
	bool _wasSuccessful;
	 
	ProgressBox _pb = new ProgressBox(strings.s_twitter_progress_message);
	
	System.IO.FileSystemWatcher _cache_watcher = new System.IO.FileSystemWatcher();

	IDispatchCallsProxy _dispatch_call = Proxy.GetProxyFor<IDispatchCallsProxy>(Ixledor.Dispatch.DispatchConstants.NamedPipe);
	
	/// <summary>
	/// The first entry is the post button's label string, so it can also be picked as the opening
	/// text.
	/// </summary>
	string[] _sample_messages = { strings.s_post_control_button, 		
								strings.s_twitter_post_sample_message_0,
								strings.s_twitter_post_sample_message_1,
								strings.s_twitter_post_sample_message_2,
								strings.s_twitter_post_sample_message_3,
								strings.s_twitter_post_sample_message_4,
								strings.s_twitter_post_sample_message_5
							};
	
	Random _random = new System.Random();

	public ToolForm(ChildWindowBrowser dui) {
		InitializeComponent();		
		_dispatchUI = dui;

		ulong max_bandwidth = _dispatch_call.GetMaxCombinedBandwidth();
		uint max_adapters = _dispatch_call.GetMaxNumAdapters();

		// Divides by 2^20 and multiplies by 8: 262144 gives 0.25 × 8 = 2, which the "0" format
		// shows as "2".
		double max_upload_speed_Mbits = (max_bandwidth/PowTo20)*8;

		string random_msg = _sample_messages[_random.Next(_sample_messages.Length)];

		// Below 1 megabit, or with fewer than two adapters, only the default text follows the
		// sample message.
		if(max_upload_speed_Mbits < 1 || max_adapters < 2)
			_textBox.Text = random_msg + " " + strings.s_twitter_post_default;
		else
		{
			string speed_string = max_upload_speed_Mbits.ToString("0");
			_textBox.Text = random_msg + " " + strings.s_twitter_post_pretext + max_adapters + " " + strings.s_twitter_post_default + " TOP SPEED: " + speed_string + " " + strings.s_twitter_megabits + " " + strings.s_twitter_up + "/" + strings.s_twitter_second;
		}
		
		_authenticationControl();
		_worker.WorkerReportsProgress = false;
		_worker.WorkerSupportsCancellation = true;
		_worker.DoWork += _postUpdate;
		_worker.RunWorkerCompleted += _postUpdateCompleted;
		// The post starts once the box is up, so that the completion finds a window to close. It gets
		// the message and a copy of the snapshot here, on the thread that owns the controls.
		_pb.Shown += delegate { _worker.RunWorkerAsync(Tuple.Create(_textBox.Text, _cb_send.Checked ? (Image)_pictureBox.Image.Clone() : null)); };
		
		_pb.SetMessage(strings.s_twitter_progress_posting_message);
		_pb.SetProgress(-1);
		
		_cache_watcher.Path = Directories.Cache( BuildVersion.ProductTag );
		_cache_watcher.Filter = "*t*.png";
		_cache_watcher.Created += _cacheCreated;
		_cache_watcher.Changed += _cacheChanged;
		_cache_watcher.Deleted += _cacheDeleted;
		_cache_watcher.EnableRaisingEvents = true;
	}
	
	/// <summary>
	/// Reads the login state from TwitterUpdate and sets the button label, status text and enabled
	/// controls to match.
	/// </summary>
	private void _authenticationControl()
	{
		_authenticated = TwitterUpdate.HaveAuthentication();
		if(_authenticated)
		{
			string screen_name = TwitterUpdate.GetScreenName();
			_button_LogInOut.Text = strings.s_twitter_log_out;
			_label_isLogged.Text = strings.s_twitter_logged_in + " " + screen_name;
			_authenticationControl(true);
		}
		else
		{
			_button_LogInOut.Text = strings.s_twitter_log_in;
			_label_isLogged.Text = strings.s_twitter_not_logged_in;
			_authenticationControl(false);
		}
		
	}
	
	
	private void _authenticationControl(bool b)
	{
		_button_send_message.Enabled = b;
		_textBox.Enabled = b;
		
		// The checkbox stays disabled when there is no screenshot, even when the user is logged
		// in.
		if(				_pictureBox.Image != null)
			_cb_send.Enabled = b;
		else
			_cb_send.Enabled = false;
		
		_button_cancel.Enabled = b;
		// A disabled picture box raises no Click, so snapshots can't be taken while logged out.
		_pictureBox.Enabled = b;
		
	}
	
	private void _takeSnapshotClicked(object sender, EventArgs e)
	{
		if(_dispatchUI == null || _dispatchUI.IsDisposed) return;
		
		try {
			// A minimized window is restored and the user is asked to click again, instead of
			// capturing it in that state.
			if(_dispatchUI.WindowState == FormWindowState.Minimized) 
			{
				_dispatchUI.WindowState = FormWindowState.Normal;
				_dispatchUI.BringToFront();
				System.Windows.Forms.MessageBox.Show("Dispatch has been minimized for privacy reasons, since we are using this as a capture window. We've restored it for you, and you can take a snapshot of it once it is on the screen.");
			}
			else
			{
				// The snapshot shown before is freed once the box lets go of it.
				using (Image previous = _pictureBox.Image)
				{
					_pictureBox.Image = null;
				}
				_pictureBox.Image = _dispatchUI.GetScreenshot();
				_cb_send.Enabled = true;
				// A new capture also ticks the checkbox, so the screenshot is posted by default.
				_cb_send.Checked = true;
			}
		} catch(Exception) {
			// generally speaking, DispatchUI is not in a valid state at this time
			return;
		}
	}
	
	
	private void _sendMessageClicked(object sender, EventArgs e)
	{
		// Rejects an empty message, or a checked screenshot option with no image, before any
		// progress box appears.
		if(String.IsNullOrEmpty(_textBox.Text)) {
			MessageBox.Show("You must enter a message to post to twitter with the twitter update box!", "Validation failed - no message!", MessageBoxButtons.OK);
			return;
		} else if(_cb_send.Checked && _pictureBox.Image == null)
		{
			
			MessageBox.Show( strings.s_twitter_post_twitter_no_screenshot );
			return;
		}
		// Reset before each attempt, because an exception in the worker leaves the flag unchanged.
		_wasSuccessful = false;
		// Blocks until _postUpdateCompleted closes the box.
		_pb.ShowDialog();
		
		// On success, opens the account page built from the screen name and closes this form.
		if(_wasSuccessful) {
			string url = strings.s_twitter_base_account_url + TwitterUpdate.GetScreenName();
			Commands.LaunchUrl(url);
			Close();
		} else {
			MessageBox.Show( strings.s_twitter_post_failure_from_tailquote );
		}
	}
	
	private void _postUpdateCompleted(object sender, RunWorkerCompletedEventArgs e)
	{
		_pb.Close();
	}
		
	private void _postUpdate(object sender, DoWorkEventArgs e)
	{
		// Runs on the worker thread and touches no controls; the image is the clone made in the
		// Shown handler, so this method disposes it after encoding.
		Tuple<string, Image> post = (Tuple<string, Image>)e.Argument;
		try
		{
			if(post.Item2 != null)
			{
				byte[] screenshot;
				using (MemoryStream memoryStream = new MemoryStream()){
					// Encodes the image as PNG in memory so that its bytes can be passed to
					// PostUpdateWithMedia.
					post.Item2.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
					post.Item2.Dispose();
					screenshot = memoryStream.ToArray();
				}
				string url, short_url;					

				SharePayloadBuilder.GetProductUrlAndShortUrl(out url, out short_url);
				
				_wasSuccessful = TwitterUpdate.PostUpdateWithMedia(post.Item1, screenshot, url);
				log.Debug("Results: " + _wasSuccessful);
				
			}
			else
			{
				string url, short_url;					

				SharePayloadBuilder.GetProductUrlAndShortUrl(out url, out short_url);
				
				_wasSuccessful = TwitterUpdate.PostUpdate(post.Item1, url);
				log.Debug("Results: " + _wasSuccessful);
			}
		}
		
		catch(Exception ex)
		{
			// Exceptions are only logged; _wasSuccessful stays false, so the user sees the failure
			// message.
			log.Error("Twitter error.", ex);
		}
	}
	
	private void _LogInOut_Click(object sender, EventArgs e)
	{
		// Logging in does not refresh the controls here; logging out clears the stored credentials
		// and re-reads the state at once.
		if(!_authenticated) 
		{
			// If authentication fails, the form state is left as it was.
			bool isAuthenticated = TwitterUpdate.Authenticate();
			
			if(!isAuthenticated) 
			{
				MessageBox.Show(strings.s_twitter_auth_failed);
				return;
			}
		}
		else
		{
			string url = strings.s_twitter_signout;
			Commands.LaunchUrl(url);
			
			TwitterUpdate.InvalidateTwitterAuthFile();
			_authenticationControl();
		}
	}
	
	private void _cacheChanged(object sender, System.IO.FileSystemEventArgs e)
	{
		// FileSystemWatcher raises its events on a pool thread, so the refresh is marshalled onto
		// the form's thread with Invoke.
		if (this.InvokeRequired)
		{
			this.Invoke(new RefreshCallback(_authenticationControl));
		}
		else
		{
			_authenticationControl();
		}
	}
	
	private void _cacheCreated(object sender, System.IO.FileSystemEventArgs e)
	{
		if (this.InvokeRequired)
		{
			this.Invoke(new RefreshCallback(_authenticationControl));
		}
		else
		{
			_authenticationControl();
		}
	} 
	
	private void _cacheDeleted(object sender, System.IO.FileSystemEventArgs e)
	{
		if (this.InvokeRequired)
		{
			this.Invoke(new RefreshCallback(_authenticationControl));
		}
		else
		{
			_authenticationControl();
		}
	}
	
	/// <summary>
	/// Matches the parameterless _authenticationControl overload so it can be passed to Invoke.
	/// </summary>
	private delegate void RefreshCallback();
}

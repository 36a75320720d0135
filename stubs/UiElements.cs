// Stand-in for the maker's UI library and its web renderer (Ixledor.UiElements): plain forms.
// BrowserWindow renders no page: it shows the address it is sent to, raises its events, takes a
// screenshot of itself, and offers the pop-up path and a failed frame load as public calls that
// stand for a page's script and the renderer.
using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Ixledor.Library;
using log4net;

namespace Ixledor.UiElements
{
    public abstract class AboutBox : Form
    {
        protected abstract string AppNameTitle { get; }
        protected abstract string AppUrlDisplay { get; }
        protected abstract string AppUrlDestination { get; }
        protected abstract string AppVersion { get; }
        protected abstract string AppCopyright { get; }
        protected abstract string AppDescription { get; }
        protected abstract string AppCreditsLocation { get; }
        protected abstract Image AppAboutImage { get; }

        protected override void OnLoad(EventArgs e)
        {
            Text = "About " + AppNameTitle;
            Size = new Size(420, 480);
            TextBox credits = new TextBox { Name = "credits", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            credits.Text = File.Exists(AppCreditsLocation) ? File.ReadAllText(AppCreditsLocation) : AppCreditsLocation;
            Controls.Add(credits);
            Label info = new Label { Name = "info", Dock = DockStyle.Top, Height = 140 };
            info.Text = string.Join(Environment.NewLine, AppNameTitle, AppVersion, AppCopyright, AppDescription);
            Controls.Add(info);
            LinkLabel link = new LinkLabel { Name = "link", Dock = DockStyle.Top, Text = AppUrlDisplay };
            link.LinkClicked += (s, a) => Commands.LaunchUrl(AppUrlDestination);
            Controls.Add(link);
            Controls.Add(new PictureBox { Name = "header", Dock = DockStyle.Top, Height = 60, Image = AppAboutImage });
            base.OnLoad(e);
        }
    }

    public class ProgressBox : Form
    {
        private readonly Label message = new Label { Dock = DockStyle.Top, Height = 40 };
        private readonly ProgressBar bar = new ProgressBar { Dock = DockStyle.Top };

        public ProgressBox(string title)
        {
            Text = title;
            Size = new Size(320, 120);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(bar);
            Controls.Add(message);
        }

        public void SetMessage(string text) { message.Text = text; }

        /// <summary>-1 shows that the work goes on without a known end.</summary>
        public void SetProgress(int percent)
        {
            bar.Style = percent < 0 ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks;
            if (percent >= 0)
                bar.Value = Math.Min(percent, 100);
        }
    }
}

namespace Ixledor.UiElements.web
{
    public class BrowserWindow : Form
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(BrowserWindow));

        public delegate void dummyDelegate();
        public delegate void NavigationErrorHandler(object sender, ref object url, ref object frame, ref object stop, ref bool cancel);
        public delegate void NewWindowHandler(BrowserWindow sender, string url);

        public event NavigationErrorHandler NavigationError;
        public event NewWindowHandler OpeningNewWindow;
        public event NewWindowHandler ShowingNewPage;

        private readonly TextBox address = new TextBox { ReadOnly = true, Dock = DockStyle.Top };
        private readonly ToolStrip toolbar = new ToolStrip();
        private readonly ToolStripButton back = new ToolStripButton("Back");
        private readonly ToolStripProgressBar progress = new ToolStripProgressBar();

        public BrowserWindow()
        {
            toolbar.Items.Add(back);
            toolbar.Items.Add(progress);
            Controls.Add(address);
            Controls.Add(toolbar);
        }

        public bool EnableBackButton { get { return back.Visible; } set { back.Visible = value; } }
        public bool EnableProgressBar { get { return progress.Visible; } set { progress.Visible = value; } }

        /// <summary>The address last sent to the window.</summary>
        public string Url { get { return address.Text; } }

        protected static string normalizeURL(string url)
        {
            return Regex.Replace(url.ToLowerInvariant(), "[^a-z0-9]+", "_");
        }

        public void goTo(string url)
        {
            log.Debug("navigating to " + url);
            address.Text = url;
        }

        public Image GetScreenshot()
        {
            Bitmap shot = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
            DrawToBitmap(shot, new Rectangle(Point.Empty, shot.Size));
            return shot;
        }

        protected virtual BrowserWindow GetNewWindow()
        {
            return new BrowserWindow();
        }

        /// <summary>
        /// Stands for a page's script opening a new window: the new window is offered to the
        /// handlers and, unless they dispose of it, shown with the address.
        /// </summary>
        public void OpenNewWindow(string url)
        {
            BrowserWindow window = GetNewWindow();
            if (OpeningNewWindow != null)
                OpeningNewWindow(window, url);
            if (window.IsDisposed)
                return;
            window.goTo(url);
            window.Show();
            if (ShowingNewPage != null)
                ShowingNewPage(window, url);
        }

        /// <summary>Stands for the renderer failing to load an address in a frame.</summary>
        public bool FailNavigation(string url, string frame)
        {
            object u = url, f = frame, stop = false;
            bool cancel = false;
            if (NavigationError != null)
                NavigationError(this, ref u, ref f, ref stop, ref cancel);
            return cancel;
        }
    }
}

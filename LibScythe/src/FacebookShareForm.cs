/*
 * A dialog that posts a message to Facebook, optionally with a screenshot of the dashboard window.
 * The constructor fills in the message from a random stock line plus the bandwidth and adapter
 * count read over the dispatch pipe. It also starts a file watcher whose handlers re-run
 * UpdateDialogElements on the UI thread whenever the cached auth file changes. Posting shows a
 * modal progress box, and its Shown event starts a background worker that uploads and sets
 * postSucceeded. When the worker completes it closes the box, so btn_post_Click can read the
 * result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ixledor;
using Ixledor.Dispatch;
using Ixledor.BuildProps;
using Ixledor.Library;
using Ixledor.UiElements;
using Ixledor.Plugin;
using Ixledor.Plugin.Comms;

using log4net;

sealed class FacebookShareForm : Form {
    /// <summary>
    /// Written by the worker thread and read on the UI thread once ShowDialog returns.
    /// btn_post_Click resets it to false before each post, so an upload that throws leaves it
    /// false.
    /// </summary>
    private Boolean postSucceeded;
    private ChildWindowBrowser dash;
    /// <summary>
    /// Cached result of FacebookUpdate.HaveAuthentication from the last UpdateDialogElements call;
    /// btn_login_Click uses it to choose between logging in and logging out.
    /// </summary>
    private Boolean loginSuccess;
    private BackgroundWorker worker = new BackgroundWorker();
    private ProgressBox progressBox = new ProgressBox("Updating Facebook...");
    private FileSystemWatcher watcher = new FileSystemWatcher();
    protected static readonly ILog Log = LogManager.GetLogger (typeof (FacebookShareForm));

    /// <summary>
    /// Proxy over the dispatch named pipe, used only in the constructor to read the bandwidth and
    /// the adapter count.
    /// </summary>
    private IDispatchCallsProxy dispatchCalls = Proxy.GetProxyFor<IDispatchCallsProxy>(DispatchConstants.NamedPipe);

    // some stock lines for the "Share this on Facebook" text box.
    private String[] stockLines = new String[] {
        "I'm getting a three-times bigger Internet connection by sharing my wifi!"
        ,"I'm one of Ixledor's lucky testers - I'm testing a new version right now!"
        ,"Your Mom said it was OK! I'm breaking the 2 Gb download limit!"
        ,"I'm sharing my wifi connection with iPhone/iPad/Android and getting 50 Mb/s out of it!"
        ,"I can't believe how fast this is but I'm sharing my wifi connection!"
        ," - how fast do you think we're going here!?"
        ,"Getting a 10 Mb/s download speed. At Starbucks!"
    };

    private Random rand = new Random();

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Label lbl_header;
    private System.Windows.Forms.Button btn_post;
    private System.Windows.Forms.TableLayoutPanel tlp_inner;
    private System.Windows.Forms.Label lbl_username;
    private System.Windows.Forms.Button btn_login;
    private System.Windows.Forms.TextBox txt_message;
    private System.Windows.Forms.Button btn_close;
    private System.Windows.Forms.CheckBox chk_image;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.PictureBox picBox;

    public FacebookShareForm(ChildWindowBrowser dash) {
        this.dash = dash;
        this.InitializeComponent();

        // report the ability of this Hotspot, fill in the message box.
        ulong bw = dispatchCalls.GetMaxCombinedBandwidth();
        uint adapters = dispatchCalls.GetMaxNumAdapters();
        // The combined bandwidth is divided by 1048576 and multiplied by 8; for example 3145728
        // gives 3 × 8 = 24, shown below as "24.0".
        double megabits = ((bw / 1048576d) * 8d);

        string theLine = stockLines[rand.Next(stockLines.Length)];

        // Below 1, or with fewer than two adapters, the numbers are left out: 0.5 with three
        // adapters, or 24 with one adapter, both get the generic line.
        if ((megabits < 1d) || (adapters < 2u)) {
            txt_message.Text = theLine + " Get Ixledor and share your wifi connection!";
        } else {
            String megastr = megabits.ToString("F1");

            txt_message.Text = theLine + " I'm sharing " + adapters + " connections through Ixledor " +
                                           "for a total of " + megastr + " Mb/s. Get Ixledor and share your wifi connection!";
        }

        UpdateDialogElements();

        // async worker to upload the file to facebook
        worker.WorkerReportsProgress = false;
        worker.WorkerSupportsCancellation = true;
        // DoWork runs on a pool thread and must not touch controls. RunWorkerCompleted is raised
        // back on the UI thread, which called RunWorkerAsync from the Shown handler.
        worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.UploadWorker_DoWork);
        worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(UploadWorker_RunWorkerCompleted);
        // The upload starts once the box is up, so that the completion finds a window to close. It
        // gets the message and a copy of the screenshot here, on the thread that owns the controls.
        progressBox.Shown += delegate { worker.RunWorkerAsync(Tuple.Create(txt_message.Text, chk_image.Checked ? (Image)picBox.Image.Clone() : null)); };
        progressBox.SetMessage("Please wait while we update Facebook...");
        progressBox.SetProgress(-1);

        // set up watcher for changes in the facebook auth file.
        watcher.Path = Directories.Cache(BuildVersion.ProductTag);
        watcher.Filter = "facebook.cache";
        watcher.Created += new FileSystemEventHandler(OnFileCreated);
        watcher.Changed += new FileSystemEventHandler(OnFileChanged);
        watcher.Deleted += new FileSystemEventHandler(OnFileDeleted);
        // Events start only once raising is enabled. They arrive on a pool thread, which is why
        // each handler below marshals onto the UI thread.
        watcher.EnableRaisingEvents = true;
    }

    /// <summary>
    /// Reads the auth state afresh and sets the login caption, the status label and the enabled
    /// state to match. It is called from the constructor, after logout and from every watcher
    /// event.
    /// </summary>
    private void UpdateDialogElements() {
        loginSuccess = FacebookUpdate.HaveAuthentication();
        if (loginSuccess) {
            String name = FacebookUpdate.GetUserName();
            btn_login.Text = "Logout";
            lbl_username.Text = "Logged in as " + name;
            UpdateDialogControls(true);
        } else {
            btn_login.Text = "Log in";
            lbl_username.Text = "Click Log In to allow Ixledor to share on Facebook for you.";
            UpdateDialogControls(false);
        }
    }

    private void UpdateDialogControls(Boolean enabled) {
        btn_close.Enabled = enabled;
        txt_message.Enabled = enabled;

        // The screenshot checkbox can be enabled only when a picture exists, so right after login
        // with no screenshot taken it stays disabled.
        if (picBox.Image != null) {
            chk_image.Enabled = enabled;
        } else {
          chk_image.Enabled = false;
        }
        btn_post.Enabled = enabled;
        picBox.Enabled = enabled;
    }


    /// <summary>
    /// Captures the dashboard into the picture box. A minimized dashboard is restored and brought
    /// forward instead, and the user is asked to click again. Any exception is swallowed; if the
    /// capture itself throws, the box is left empty.
    /// </summary>
    private void OnPictureBoxClick(object sender, EventArgs e) {
        // grab the window screenshot and display it as the dialog pic.
        if ((dash != null) && (! this.dash.IsDisposed)) {
            try {
                if (this.dash.WindowState == FormWindowState.Minimized) {
                    this.dash.WindowState = FormWindowState.Normal;
                    this.dash.BringToFront();
                    MessageBox.Show("Your Ixledor window was minimized.  Please click the Share button again");
                } else {
                    // The screenshot shown before is freed once the box lets go of it.
                    using (Image previous = picBox.Image) {
                        picBox.Image = null;
                    }
                    picBox.Image = dash.GetScreenshot();
                    chk_image.Enabled = true;
                    chk_image.Checked = true;
                }
            } catch (Exception) {}
        }
    }

    private void btn_post_Click(object sender, EventArgs e) {
        // Two checks run before posting: an empty message is refused, and so is a checked
        // screenshot box with no picture behind it.
        if (String.IsNullOrEmpty(txt_message.Text)) {
            MessageBox.Show("Please type a message to share.", "Message missing", MessageBoxButtons.OK);
            return;
        }
        if ((chk_image.Checked) && (null == picBox.Image)) {
            MessageBox.Show("We couldn't take a picture of your Ixledor! Please uncheck the box.");
            return;
        }
        postSucceeded = false;
        // ShowDialog blocks until RunWorkerCompleted closes the box, so postSucceeded is settled when
        // this returns.
        progressBox.ShowDialog();
        if (postSucceeded) {
            // On success the user's Facebook link is opened and this form closes; on failure the
            // form stays open so the user can try again.
            Commands.LaunchUrl(FacebookUpdate.GetUserLink());
            this.Close();
        } else {
            MessageBox.Show("Something went wrong trying to update Facebook.  Please try again.");
        }
    }

    private void UploadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
        // Closing the box ends ShowDialog in btn_post_Click, which then reads postSucceeded.
        this.progressBox.Close();
    }

    /// <summary>
    /// Item1 is the message and Item2 is the cloned screenshot or null. An image is encoded as PNG
    /// into memory and posted as bytes with the Android app link; otherwise only the text and the
    /// link are posted. Any exception is logged, and postSucceeded keeps the false set before the
    /// dialog opened.
    /// </summary>
    private void UploadWorker_DoWork(object sender, DoWorkEventArgs e) {
        // streams that screenshot up into the facebook.
        Tuple<string, Image> post = (Tuple<string, Image>)e.Argument;
        try {
            if (post.Item2 != null) {
                using (var ms = new MemoryStream()) {
                    post.Item2.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    // The clone belongs to this worker, so it is freed as soon as its PNG bytes
                    // are in the stream.
                    post.Item2.Dispose();
                    byte[] data = ms.ToArray();

                    string android;
                    string iphone;
                    SharePayloadBuilder.GetAppLinks(out android, out iphone);
                    postSucceeded = FacebookUpdate.PostToFacebookWithImage(post.Item1, data, android);
                    Log.Debug("Uploading data to ixledor.  Success=" + postSucceeded);
                }
            } else {
                string android;
                string iphone;
                SharePayloadBuilder.GetAppLinks(out android, out iphone);
                postSucceeded = FacebookUpdate.PostToFacebook(post.Item1, android);
                Log.Debug("Uploading data to ixledor.  Success=" + postSucceeded);
            }
        } catch (Exception ex) {
            Log.Error("failed to share on facebook", ex);
        }
    }

    /// <summary>
    /// When logged out, it asks FacebookUpdate to authenticate and reports only a failure. When
    /// logged in, it opens the Facebook logout page, invalidates the cached auth and refreshes the
    /// dialog at once.
    /// </summary>
    private void btn_login_Click(object sender, EventArgs e) {
        if (!loginSuccess) {
            Boolean success = FacebookUpdate.Authenticate();
            if (!success) {
                MessageBox.Show("Sorry, there was a problem connecting to Facebook.");
            }
        } else {
            // get them out of facebook.
            Commands.LaunchUrl("https://www.facebook.com/?logout=1");
            FacebookUpdate.InvalidateFacebookAuthFile();
            UpdateDialogElements();
            return;
        }
    }

    //
    // FileSystemWatcher Support - these control the FB UI after auth happens.
    //
    private delegate void UiRefreshAction();

    /// <summary>
    /// Invoke waits, so the watcher thread blocks until the dialog has re-read the auth state.
    /// </summary>
    private void OnFileChanged(object src, FileSystemEventArgs e) {
        if (this.InvokeRequired) {
            UiRefreshAction refresh = delegate() {
                UpdateDialogElements();
            };
            this.Invoke(refresh);
            return;
        } else {
            UpdateDialogElements();
            return;
        }
    }

    /// <summary>
    /// Same marshalling as OnFileChanged, for a newly created auth file.
    /// </summary>
    private void OnFileCreated(object src, FileSystemEventArgs e) {
        if (this.InvokeRequired) {
            UiRefreshAction refresh = delegate() {
                UpdateDialogElements();
            };
            this.Invoke(refresh);
            return;
        } else {
            UpdateDialogElements();
            return;
        }
    }

    /// <summary>
    /// Same marshalling for a deleted auth file; UpdateDialogElements then shows whatever
    /// HaveAuthentication reports.
    /// </summary>
    private void OnFileDeleted(object src, FileSystemEventArgs e) {
        if (this.InvokeRequired) {
            UiRefreshAction refresh = delegate() {
                UpdateDialogElements();
            };
            this.Invoke(refresh);
        } else {
            UpdateDialogElements();
        }
    }

    protected override void Dispose(bool d) {
        // Only when disposing managed state are the watcher, the worker and the progress box
        // freed, since this form owns them along with the designer components.
        if (d && components != null) {
            components.Dispose();
        } 
        if (d) {
            watcher.Dispose();
            worker.Dispose();
            progressBox.Dispose();
        }
        base.Dispose(d);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Fills eight of the nine table rows, top to bottom: header, hint, login row, screenshot, post
    /// button, message (at most 420 characters), checkbox and close button. Close simply closes the
    /// form.
    /// </summary>
    private void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FacebookShareForm));
        tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
        lbl_header = new System.Windows.Forms.Label();
        btn_post = new System.Windows.Forms.Button();
        tlp_inner = new System.Windows.Forms.TableLayoutPanel();
        lbl_username = new System.Windows.Forms.Label();
        btn_login = new System.Windows.Forms.Button();
        txt_message = new System.Windows.Forms.TextBox();
        btn_close = new System.Windows.Forms.Button();
        chk_image = new System.Windows.Forms.CheckBox();
        label1 = new System.Windows.Forms.Label();
        picBox = new System.Windows.Forms.PictureBox();
        tableLayoutPanel1.SuspendLayout();
        tlp_inner.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(picBox)).BeginInit();
        SuspendLayout();
        // 
        // tableLayoutPanel1
        // 
        tableLayoutPanel1.ColumnCount = 1;
        tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        tableLayoutPanel1.Controls.Add(lbl_header, 0, 0);
        tableLayoutPanel1.Controls.Add(btn_post, 0, 4);
        tableLayoutPanel1.Controls.Add(tlp_inner, 0, 2);
        tableLayoutPanel1.Controls.Add(txt_message, 0, 5);
        tableLayoutPanel1.Controls.Add(btn_close, 0, 7);
        tableLayoutPanel1.Controls.Add(chk_image, 0, 6);
        tableLayoutPanel1.Controls.Add(label1, 0, 1);
        tableLayoutPanel1.Controls.Add(picBox, 0, 3);
        tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
        tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
        tableLayoutPanel1.Name = "tableLayoutPanel1";
        tableLayoutPanel1.RowCount = 9;
        tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
        tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
        tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
        tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 200F));
        tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
        tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 90F));
        tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
        tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
        tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanel1.Size = new System.Drawing.Size(376, 572);
        tableLayoutPanel1.TabIndex = 0;
        // 
        // lbl_header
        // 
        lbl_header.AutoSize = true;
        lbl_header.Dock = System.Windows.Forms.DockStyle.Fill;
        lbl_header.Font = new System.Drawing.Font("Arial Unicode MS", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        lbl_header.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(91)))), ((int)(((byte)(153)))));
        lbl_header.Image = (System.Drawing.Image)resources.GetObject("lbl_header.Image");
        lbl_header.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
        lbl_header.Location = new System.Drawing.Point(3, 0);
        lbl_header.Name = "lbl_header";
        lbl_header.Padding = new System.Windows.Forms.Padding(20, 0, 0, 0);
        lbl_header.Size = new System.Drawing.Size(370, 50);
        lbl_header.TabIndex = 0;
        lbl_header.Text = "     Facebook";
        lbl_header.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // btn_post
        // 
        btn_post.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(91)))), ((int)(((byte)(153)))));
        btn_post.Dock = System.Windows.Forms.DockStyle.Fill;
        btn_post.FlatAppearance.BorderColor = System.Drawing.Color.Black;
        btn_post.FlatAppearance.BorderSize = 0;
        btn_post.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
        btn_post.Font = new System.Drawing.Font("Arial Unicode MS", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        btn_post.ForeColor = System.Drawing.Color.White;
        btn_post.Location = new System.Drawing.Point(100, 355);
        btn_post.Margin = new System.Windows.Forms.Padding(100, 5, 100, 5);
        btn_post.Name = "btn_post";
        btn_post.Size = new System.Drawing.Size(176, 40);
        btn_post.TabIndex = 2;
        btn_post.Text = "Share on Facebook";
        btn_post.UseVisualStyleBackColor = false;
        btn_post.Click += new System.EventHandler(this.btn_post_Click);
        // 
        // tlp_inner
        // 
        tlp_inner.ColumnCount = 2;
        tlp_inner.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 60F));
        tlp_inner.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40F));
        tlp_inner.Controls.Add(lbl_username, 0, 0);
        tlp_inner.Controls.Add(btn_login, 1, 0);
        tlp_inner.Dock = System.Windows.Forms.DockStyle.Fill;
        tlp_inner.Location = new System.Drawing.Point(3, 103);
        tlp_inner.Name = "tlp_inner";
        tlp_inner.RowCount = 1;
        tlp_inner.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        tlp_inner.Size = new System.Drawing.Size(370, 44);
        tlp_inner.TabIndex = 3;
        // 
        // lbl_username
        // 
        lbl_username.AutoSize = true;
        lbl_username.Dock = System.Windows.Forms.DockStyle.Fill;
        lbl_username.Font = new System.Drawing.Font("Arial Unicode MS", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        lbl_username.Location = new System.Drawing.Point(3, 0);
        lbl_username.Name = "lbl_username";
        lbl_username.Size = new System.Drawing.Size(216, 44);
        lbl_username.TabIndex = 0;
        lbl_username.Text = "Logged in as";
        lbl_username.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // btn_login
        // 
        btn_login.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(91)))), ((int)(((byte)(153)))));
        btn_login.Dock = System.Windows.Forms.DockStyle.Fill;
        btn_login.FlatAppearance.BorderColor = System.Drawing.Color.Black;
        btn_login.FlatAppearance.BorderSize = 0;
        btn_login.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
        btn_login.Font = new System.Drawing.Font("Arial Unicode MS", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        btn_login.ForeColor = System.Drawing.Color.White;
        btn_login.Location = new System.Drawing.Point(232, 6);
        btn_login.Margin = new System.Windows.Forms.Padding(10, 6, 10, 6);
        btn_login.Name = "btn_login";
        btn_login.Size = new System.Drawing.Size(128, 32);
        btn_login.TabIndex = 1;
        btn_login.Text = "Log in";
        btn_login.UseVisualStyleBackColor = false;
        btn_login.Click += new System.EventHandler(this.btn_login_Click);
        // 
        // txt_message
        // 
        txt_message.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        txt_message.Dock = System.Windows.Forms.DockStyle.Fill;
        txt_message.Font = new System.Drawing.Font("Arial Unicode MS", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        txt_message.Location = new System.Drawing.Point(10, 410);
        txt_message.Margin = new System.Windows.Forms.Padding(10);
        txt_message.MaxLength = 420;
        txt_message.Multiline = true;
        txt_message.Name = "txt_message";
        txt_message.Size = new System.Drawing.Size(356, 70);
        txt_message.TabIndex = 4;
        // 
        // btn_close
        // 
        btn_close.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(91)))), ((int)(((byte)(153)))));
        btn_close.Dock = System.Windows.Forms.DockStyle.Fill;
        btn_close.FlatAppearance.BorderColor = System.Drawing.Color.Black;
        btn_close.FlatAppearance.BorderSize = 0;
        btn_close.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
        btn_close.Font = new System.Drawing.Font("Arial Unicode MS", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        btn_close.ForeColor = System.Drawing.Color.White;
        btn_close.Location = new System.Drawing.Point(100, 526);
        btn_close.Margin = new System.Windows.Forms.Padding(100, 6, 100, 6);
        btn_close.Name = "btn_close";
        btn_close.Size = new System.Drawing.Size(176, 38);
        btn_close.TabIndex = 5;
        btn_close.Text = "Close";
        btn_close.UseVisualStyleBackColor = false;
        btn_close.Click += delegate { Close(); };
        // 
        // chk_image
        // 
        chk_image.AutoSize = true;
        chk_image.Dock = System.Windows.Forms.DockStyle.Fill;
        chk_image.Font = new System.Drawing.Font("Arial Unicode MS", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        chk_image.Location = new System.Drawing.Point(110, 493);
        chk_image.Margin = new System.Windows.Forms.Padding(110, 3, 100, 3);
        chk_image.Name = "chk_image";
        chk_image.Size = new System.Drawing.Size(166, 24);
        chk_image.TabIndex = 6;
        chk_image.Text = "Include screenshot";
        chk_image.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        chk_image.UseVisualStyleBackColor = true;
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Dock = System.Windows.Forms.DockStyle.Fill;
        label1.Font = new System.Drawing.Font("Arial Unicode MS", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        label1.Location = new System.Drawing.Point(5, 50);
        label1.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
        label1.Name = "label1";
        label1.Size = new System.Drawing.Size(366, 50);
        label1.TabIndex = 7;
        label1.Text = "Click on the Control panel after selecting \"Upload photo\" if you want this option checked.";
        // 
        // picBox
        // 
        picBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
        picBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        picBox.Dock = System.Windows.Forms.DockStyle.Fill;
        picBox.Location = new System.Drawing.Point(14, 164);
        picBox.Margin = new System.Windows.Forms.Padding(14);
        picBox.Name = "picBox";
        picBox.Size = new System.Drawing.Size(348, 172);
        picBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
        picBox.TabIndex = 8;
        picBox.TabStop = false;
        picBox.Click += new System.EventHandler(this.OnPictureBoxClick);
        // 
        // FacebookShareForm
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        BackColor = System.Drawing.Color.White;
        ClientSize = new System.Drawing.Size(376, 572);
        Controls.Add(tableLayoutPanel1);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
        Name = "FacebookShareDialog";
        SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
        Text = "Share on Facebook";
        tableLayoutPanel1.ResumeLayout(false);
        tableLayoutPanel1.PerformLayout();
        tlp_inner.ResumeLayout(false);
        tlp_inner.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(picBox)).EndInit();
        ResumeLayout(false);
    }
    #endregion
}

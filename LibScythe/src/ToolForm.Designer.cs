// Note: Changes to this file may cause incorrect behavior and will be lost if
// the code is regenerated.
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

sealed partial class ToolForm : System.Windows.Forms.Form {
    
    private IContainer components;
    
    private TableLayoutPanel table_form;
    
    private Label _label_header;
    
    private Button _button_cancel;
    
    private TableLayoutPanel _loginPanel;
    
    private Label _label_isLogged;
    
    private Button _button_LogInOut;
    
    private TextBox _textBox;
    
    private Button _button_send_message;
    
    private CheckBox _cb_send;
    
    private Label _label_screenshot;
    
    private PictureBox _pictureBox;
    
	protected override void Dispose(bool disposing) {
        if ((disposing && (components != null))) {
            components.Dispose();
        }
        if (disposing) {
            _cache_watcher.Dispose();
            _worker.Dispose();
            _pb.Dispose();
        }
        base.Dispose(disposing);
    }
    
    /// <summary>
    /// Row indices in the Controls.Add calls must match the RowStyles order. Row 3, 200 pixels
    /// high, holds the picture box, and the text box is capped at 140 characters.
    /// </summary>
    private void InitializeComponent() {
		
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolForm));
        this.table_form = new System.Windows.Forms.TableLayoutPanel();
        this._label_header = new System.Windows.Forms.Label();
        this._button_cancel = new System.Windows.Forms.Button();
        this._loginPanel = new System.Windows.Forms.TableLayoutPanel();
        this._label_isLogged = new System.Windows.Forms.Label();
        this._button_LogInOut = new System.Windows.Forms.Button();
        this._textBox = new System.Windows.Forms.TextBox();
        this._button_send_message = new System.Windows.Forms.Button();
        this._cb_send = new System.Windows.Forms.CheckBox();
        this._label_screenshot = new System.Windows.Forms.Label();
        this._pictureBox = new System.Windows.Forms.PictureBox();
        this.table_form.SuspendLayout();
        this._loginPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this._pictureBox)).BeginInit();
        this.SuspendLayout();
        this.table_form.ColumnCount = 1;
        this.table_form.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.table_form.Controls.Add(this._label_header, 0, 0);
        this.table_form.Controls.Add(this._button_cancel, 0, 4);
        this.table_form.Controls.Add(this._loginPanel, 0, 2);
        this.table_form.Controls.Add(this._textBox, 0, 5);
        this.table_form.Controls.Add(this._button_send_message, 0, 7);
        this.table_form.Controls.Add(this._cb_send, 0, 6);
        this.table_form.Controls.Add(this._label_screenshot, 0, 1);
        this.table_form.Controls.Add(this._pictureBox, 0, 3);
        this.table_form.Dock = System.Windows.Forms.DockStyle.Fill;
        this.table_form.Location = new System.Drawing.Point(0, 0);
        this.table_form.Name = "table_form";
        this.table_form.RowCount = 9;
        this.table_form.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
        this.table_form.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
        this.table_form.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
        this.table_form.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 200F));
        this.table_form.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
        this.table_form.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 90F));
        this.table_form.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
        this.table_form.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
        this.table_form.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.table_form.Size = new System.Drawing.Size(376, 572);
        this.table_form.TabIndex = 0;
        this._label_header.AutoSize = true;
        this._label_header.Dock = System.Windows.Forms.DockStyle.Fill;
        this._label_header.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this._label_header.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(238)))));
        this._label_header.Image = ((System.Drawing.Image)(resources.GetObject("_label_header.Image")));
        this._label_header.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this._label_header.Location = new System.Drawing.Point(3, 0);
        this._label_header.Name = "_label_header";
        this._label_header.Padding = new System.Windows.Forms.Padding(20, 0, 0, 0);
        this._label_header.Size = new System.Drawing.Size(370, 50);
        this._label_header.TabIndex = 0;
        this._label_header.Text = "Post a New Twitter Update";
        this._label_header.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this._button_cancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(238)))));
        this._button_cancel.Dock = System.Windows.Forms.DockStyle.Fill;
        this._button_cancel.FlatAppearance.BorderColor = System.Drawing.Color.Black;
        this._button_cancel.FlatAppearance.BorderSize = 0;
        this._button_cancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
        this._button_cancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this._button_cancel.ForeColor = System.Drawing.Color.White;
        this._button_cancel.Location = new System.Drawing.Point(100, 355);
        this._button_cancel.Margin = new System.Windows.Forms.Padding(100, 5, 100, 5);
        this._button_cancel.Name = "_button_cancel";
        this._button_cancel.Size = new System.Drawing.Size(176, 40);
        this._button_cancel.TabIndex = 2;
        this._button_cancel.Text = "Cancel";
        this._button_cancel.UseVisualStyleBackColor = false;
		this._button_cancel.Click += delegate { Close(); };
       	this._loginPanel.ColumnCount = 2;
        this._loginPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 60F));
        this._loginPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40F));
        this._loginPanel.Controls.Add(this._label_isLogged, 0, 0);
        this._loginPanel.Controls.Add(this._button_LogInOut, 1, 0);
        this._loginPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this._loginPanel.Location = new System.Drawing.Point(3, 103);
        this._loginPanel.Name = "_loginPanel";
        this._loginPanel.RowCount = 1;
        this._loginPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this._loginPanel.Size = new System.Drawing.Size(370, 44);
        this._loginPanel.TabIndex = 3;
        this._label_isLogged.AutoSize = true;
        this._label_isLogged.Dock = System.Windows.Forms.DockStyle.Fill;
        this._label_isLogged.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this._label_isLogged.Location = new System.Drawing.Point(3, 0);
        this._label_isLogged.Name = "_label_isLogged";
        this._label_isLogged.Size = new System.Drawing.Size(216, 44);
        this._label_isLogged.TabIndex = 0;
        this._label_isLogged.Text = "Logged in as  ixledor_de";
        this._label_isLogged.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this._button_LogInOut.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(238)))));
        this._button_LogInOut.Dock = System.Windows.Forms.DockStyle.Fill;
        this._button_LogInOut.FlatAppearance.BorderColor = System.Drawing.Color.Black;
        this._button_LogInOut.FlatAppearance.BorderSize = 0;
        this._button_LogInOut.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
        this._button_LogInOut.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this._button_LogInOut.ForeColor = System.Drawing.Color.White;
        this._button_LogInOut.Location = new System.Drawing.Point(232, 6);
        this._button_LogInOut.Margin = new System.Windows.Forms.Padding(10, 6, 10, 6);
        this._button_LogInOut.Name = "_button_LogInOut";
        this._button_LogInOut.Size = new System.Drawing.Size(128, 32);
        this._button_LogInOut.TabIndex = 1;
        this._button_LogInOut.Text = "Log in";
        this._button_LogInOut.UseVisualStyleBackColor = false;
        this._button_LogInOut.Click += new System.EventHandler(this._LogInOut_Click);
        this._textBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this._textBox.Dock = System.Windows.Forms.DockStyle.Fill;
        this._textBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this._textBox.Location = new System.Drawing.Point(10, 410);
        this._textBox.Margin = new System.Windows.Forms.Padding(10);
        this._textBox.MaxLength = 140;
        this._textBox.Multiline = true;
        this._textBox.Name = "_textBox";
        this._textBox.Size = new System.Drawing.Size(356, 70);
        this._textBox.TabIndex = 4;
        this._button_send_message.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(238)))));
        this._button_send_message.Dock = System.Windows.Forms.DockStyle.Fill;
        this._button_send_message.FlatAppearance.BorderColor = System.Drawing.Color.Black;
        this._button_send_message.FlatAppearance.BorderSize = 0;
        this._button_send_message.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
        this._button_send_message.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this._button_send_message.ForeColor = System.Drawing.Color.White;
        this._button_send_message.Location = new System.Drawing.Point(100, 526);
        this._button_send_message.Margin = new System.Windows.Forms.Padding(100, 6, 100, 6);
        this._button_send_message.Name = "_button_send_message";
        this._button_send_message.Size = new System.Drawing.Size(176, 38);
        this._button_send_message.TabIndex = 5;
        this._button_send_message.Text = "Post Update";
        this._button_send_message.UseVisualStyleBackColor = false;
        this._button_send_message.Click += new System.EventHandler(this._sendMessageClicked);
        this._cb_send.AutoSize = true;
        this._cb_send.Dock = System.Windows.Forms.DockStyle.Fill;
        this._cb_send.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this._cb_send.Location = new System.Drawing.Point(110, 493);
        this._cb_send.Margin = new System.Windows.Forms.Padding(110, 3, 100, 3);
        this._cb_send.Name = "_cb_send";
        this._cb_send.Size = new System.Drawing.Size(166, 24);
        this._cb_send.TabIndex = 6;
        this._cb_send.Text = "Post my Dispatch Screenshot";
        this._cb_send.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this._cb_send.UseVisualStyleBackColor = true;
        this._label_screenshot.AutoSize = true;
        this._label_screenshot.Dock = System.Windows.Forms.DockStyle.Fill;
        this._label_screenshot.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this._label_screenshot.Location = new System.Drawing.Point(5, 50);
        this._label_screenshot.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
        this._label_screenshot.Name = "_label_screenshot";
        this._label_screenshot.Size = new System.Drawing.Size(366, 50);
        this._label_screenshot.TabIndex = 7;
        this._label_screenshot.Text = "Share Ixledor with your friends online! Add a screenshot of Dispatch Windows." +
            "";
        this._pictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
        this._pictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this._pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
        this._pictureBox.Location = new System.Drawing.Point(14, 164);
        this._pictureBox.Margin = new System.Windows.Forms.Padding(14);
        this._pictureBox.Name = "_pictureBox";
        this._pictureBox.Size = new System.Drawing.Size(348, 172);
        this._pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
        this._pictureBox.TabIndex = 8;
        this._pictureBox.TabStop = false;
        this._pictureBox.Click += new System.EventHandler(this._takeSnapshotClicked);
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.White;
        this.ClientSize = new System.Drawing.Size(376, 572);
        this.Controls.Add(this.table_form);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.Name = "ToolForm";
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
        this.Text = "Post a New Twitter Update";
        this.table_form.ResumeLayout(false);
        this.table_form.PerformLayout();
        this._loginPanel.ResumeLayout(false);
        this._loginPanel.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this._pictureBox)).EndInit();
        this.ResumeLayout(false);

    }
}

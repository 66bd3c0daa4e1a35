using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace CyvaNo
{
	/// <summary>
	/// Summary description for FormAlarm.
	/// </summary>
	public partial class FormAlarm : System.Windows.Forms.Form
	{
		public bool canSnooze
		{
			get {return buttonSnooze.Enabled;}
			set {buttonSnooze.Enabled = value;}
		}
		public string Title
		{
			get {return labelAlarm.Text;}
			set {labelAlarm.Text = value;}
		}
		public string Body
		{
			get {return labelText.Text;}
			set {labelText.Text = value;}
		}
		public System.Windows.Forms.Timer Timer
		{
			get {return timer;}
		}
		private EventHandler snoozeHandler;
		public event EventHandler OnSnooze
		{
			add
			{
				snoozeHandler += value;
			}
			remove
			{
				snoozeHandler -= value;
			}
		}
		private EventHandler dismissHandler;
		public event EventHandler OnDismiss
		{
			add
			{
				dismissHandler += value;
			}
			remove
			{
				dismissHandler -= value;
			}
		}
		private EventHandler replayHandler;
		public event EventHandler OnReplay
		{
			add
			{
				replayHandler += value;
			}
			remove
			{
				replayHandler -= value;
			}
		}
		public int length;

		private System.Windows.Forms.Label labelAlarm;
		private System.Windows.Forms.Label labelText;
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.Button buttonDismiss;
		private System.Windows.Forms.Button buttonSnooze;
		private System.Windows.Forms.Timer timer;
		// required design variable
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MainMenu mainMenu;

		public FormAlarm()
		{
			InitializeComponent();
		}

		private void FormAlarm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;
			this.Hide();
		}

		private void buttonSnooze_Click(object sender, System.EventArgs e)
		{
			if (snoozeHandler!=null ) snoozeHandler(this, new EventArgs());
			Close();
		}

		private void buttonDismiss_Click(object sender, System.EventArgs e)
		{
			if (dismissHandler!=null ) dismissHandler(this, new EventArgs());
			Close();
		}

		private void timer_Tick(object sender, System.EventArgs e)
		{
			if (replayHandler!=null ) replayHandler(this, new EventArgs());
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.labelAlarm = new System.Windows.Forms.Label();
			this.labelText = new System.Windows.Forms.Label();
			this.panelBottom = new System.Windows.Forms.Panel();
			this.buttonDismiss = new System.Windows.Forms.Button();
			this.buttonSnooze = new System.Windows.Forms.Button();
			this.timer = new System.Windows.Forms.Timer();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.panelBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelAlarm
			// 
			this.labelAlarm.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelAlarm.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.labelAlarm.Location = new System.Drawing.Point(0, 0);
			this.labelAlarm.Name = "labelAlarm";
			this.labelAlarm.Size = new System.Drawing.Size(240, 69);
			this.labelAlarm.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// labelText
			// 
			this.labelText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelText.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.labelText.Location = new System.Drawing.Point(0, 69);
			this.labelText.Name = "labelText";
			this.labelText.Size = new System.Drawing.Size(240, 149);
			this.labelText.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// panelBottom
			// 
			this.panelBottom.BackColor = System.Drawing.Color.LightSteelBlue;
			this.panelBottom.Controls.Add(this.buttonDismiss);
			this.panelBottom.Controls.Add(this.buttonSnooze);
			this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelBottom.Location = new System.Drawing.Point(0, 218);
			this.panelBottom.Name = "panelBottom";
			this.panelBottom.Size = new System.Drawing.Size(240, 50);
			// 
			// buttonDismiss
			// 
			this.buttonDismiss.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonDismiss.BackColor = System.Drawing.Color.LightSteelBlue;
			this.buttonDismiss.Location = new System.Drawing.Point(156, 15);
			this.buttonDismiss.Name = "buttonDismiss";
			this.buttonDismiss.Size = new System.Drawing.Size(72, 24);
			this.buttonDismiss.TabIndex = 1;
			this.buttonDismiss.Text = "Dismiss";
			this.buttonDismiss.Click += new System.EventHandler(this.buttonDismiss_Click);
			// 
			// buttonSnooze
			// 
			this.buttonSnooze.BackColor = System.Drawing.Color.LightSteelBlue;
			this.buttonSnooze.Location = new System.Drawing.Point(12, 15);
			this.buttonSnooze.Name = "buttonSnooze";
			this.buttonSnooze.Size = new System.Drawing.Size(72, 24);
			this.buttonSnooze.TabIndex = 0;
			this.buttonSnooze.Text = "Snooze";
			this.buttonSnooze.Click += new System.EventHandler(this.buttonSnooze_Click);
			// 
			// timer
			// 
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// FormAlarm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.Red;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.labelText);
			this.Controls.Add(this.panelBottom);
			this.Controls.Add(this.labelAlarm);
			this.Menu = this.mainMenu;
			this.Name = "FormAlarm";
			this.Text = "CyvaNo";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormAlarm_Closing);
			this.panelBottom.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}

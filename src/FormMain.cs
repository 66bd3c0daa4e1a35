/*
 * Runs the alarm clock: on load it initializes the native sound library and reads alarms.xml from
 * the program's directory into the alarms list, showing each alarm as a summary line. A one-minute
 * timer checks every alarm against the current time, snooze state and weekday. A match stops any
 * alarm already sounding, opens the matching alarm's sound stream on first use, shows the shared
 * FormAlarm window and plays the stream. The alarm window's own timer replays the stream after
 * each pass, and its Snooze and Dismiss events stop the sound and set or clear the alarm's snoozed
 * flag. currentalarm ties these handlers to the alarm that is sounding.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Globalization;
using System.Xml;
using System.IO;
using System.Text;
using System.Reflection;
using System.Data;
using Microsoft.WindowsCE.Forms;

namespace CyvaNo
{
	/// <summary>
	/// Summary description for Form.
	/// </summary>
	public class FormMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Every import below binds to an FSOUND_ entry point in this DLL; a stream is the IntPtr
		/// that fmod_Open returns, and that handle is passed back to the play, stop, position and
		/// length calls.
		/// </summary>
		public const string FMODDLL = "fmodce.dll";
		/// <summary>
		/// Mode flags passed unchanged to each fmod_Open call in this class.
		/// </summary>
		private const int FMODSTREAMMODE = 18874672;
		[DllImport(FMODDLL, EntryPoint = "FSOUND_Init", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern bool fmod_Init(int mixrate, int maxsoftwarechannels, int flags);
		[DllImport(FMODDLL, EntryPoint = "FSOUND_Stream_GetLength", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern int fmod_GetLength(IntPtr fstream);
		[DllImport(FMODDLL, EntryPoint = "FSOUND_Stream_GetLengthMs", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern int fmod_GetLengthMs(IntPtr fstream);
		[DllImport(FMODDLL, EntryPoint = "FSOUND_Stream_GetPosition", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern UInt32 fmod_GetPosition(IntPtr fstream);
		/// <summary>
		/// Called here with a pinned, null-terminated byte string holding the file path as data,
		/// and 0 for offset and length; a result of IntPtr.Zero is treated as a failed open.
		/// </summary>
		[DllImport(FMODDLL, EntryPoint = "FSOUND_Stream_Open", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern IntPtr fmod_Open(IntPtr data, int mode, int offset, int length);
		[DllImport(FMODDLL, EntryPoint = "FSOUND_Stream_Play", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern int fmod_Play(int channel, IntPtr fstream);
		[DllImport(FMODDLL, EntryPoint = "FSOUND_Stream_SetPosition", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern bool fmod_SetPosition(IntPtr fstream, UInt32 position);
		[DllImport(FMODDLL, EntryPoint = "FSOUND_Stream_Stop", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern bool fmod_Stop(IntPtr fstream);
		[DllImport(FMODDLL, EntryPoint = "FSOUND_Close", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void fmod_Close();

		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItemQuit;
		private System.Windows.Forms.Label labelAbout;
		private System.Windows.Forms.Label labelAbout2;
		private System.Windows.Forms.CheckBox checkBoxEnabled;
		private Microsoft.WindowsCE.Forms.Notification notification;
		/// <summary>
		/// Polls the alarms once a minute (Interval 60000 below), which is why timer_Tick compares
		/// only hour and minute.
		/// </summary>
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.MenuItem menuItemMenu;
		private System.Windows.Forms.ListBox listBoxAlarms;
		private System.Windows.Forms.MenuItem menuItemTestSound;
		private System.Windows.Forms.MenuItem menuItemReloadConfig;

		private System.ComponentModel.IContainer components = null;

		public string workingPath = "";
		public string defaultmp3 = "";
		/// <summary>
		/// Holds Alarm objects only, and is rebuilt from scratch on each config reload.
		/// </summary>
		public ArrayList alarms = new ArrayList();
		public bool fmodOK = false;
		/// <summary>
		/// The alarm whose window is showing and whose stream may be sounding, or null when there
		/// is none; the snooze, dismiss and replay handlers act on it, and a new firing replaces
		/// it.
		/// </summary>
		public Alarm currentalarm = null;
		/// <summary>
		/// One alarm window serves the program's whole lifetime: FormAlarm cancels its own Closing
		/// and hides instead, so the same window is shown again for each firing.
		/// </summary>
		public FormAlarm wndalarm = new FormAlarm();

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
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItemQuit = new System.Windows.Forms.MenuItem();
			this.menuItemMenu = new System.Windows.Forms.MenuItem();
			this.menuItemTestSound = new System.Windows.Forms.MenuItem();
			this.menuItemReloadConfig = new System.Windows.Forms.MenuItem();
			this.labelAbout = new System.Windows.Forms.Label();
			this.labelAbout2 = new System.Windows.Forms.Label();
			this.checkBoxEnabled = new System.Windows.Forms.CheckBox();
			this.notification = new Microsoft.WindowsCE.Forms.Notification();
			this.timer = new System.Windows.Forms.Timer();
			this.listBoxAlarms = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.Add(this.menuItemQuit);
			this.mainMenu.MenuItems.Add(this.menuItemMenu);
			// 
			// menuItemQuit
			// 
			this.menuItemQuit.Text = "Quit";
			this.menuItemQuit.Click += new System.EventHandler(this.menuItemQuit_Click);
			// 
			// menuItemMenu
			// 
			this.menuItemMenu.MenuItems.Add(this.menuItemTestSound);
			this.menuItemMenu.MenuItems.Add(this.menuItemReloadConfig);
			this.menuItemMenu.Text = "Menu";
			// 
			// menuItemTestSound
			// 
			this.menuItemTestSound.Text = "Test sound";
			this.menuItemTestSound.Click += new System.EventHandler(this.menuItemTestSound_Click);
			// 
			// menuItemReloadConfig
			// 
			this.menuItemReloadConfig.Text = "Reload config";
			this.menuItemReloadConfig.Click += new System.EventHandler(this.menuItemReloadConfig_Click);
			// 
			// labelAbout
			// 
			this.labelAbout.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelAbout.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
			this.labelAbout.Location = new System.Drawing.Point(0, 0);
			this.labelAbout.Name = "labelAbout";
			this.labelAbout.Size = new System.Drawing.Size(240, 29);
			this.labelAbout.Text = "Alex Sample`s";
			this.labelAbout.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// labelAbout2
			// 
			this.labelAbout2.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelAbout2.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Bold);
			this.labelAbout2.Location = new System.Drawing.Point(0, 29);
			this.labelAbout2.Name = "labelAbout2";
			this.labelAbout2.Size = new System.Drawing.Size(240, 35);
			this.labelAbout2.Text = "Alarm";
			this.labelAbout2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// checkBoxEnabled
			// 
			this.checkBoxEnabled.Dock = System.Windows.Forms.DockStyle.Top;
			this.checkBoxEnabled.Location = new System.Drawing.Point(0, 64);
			this.checkBoxEnabled.Name = "checkBoxEnabled";
			this.checkBoxEnabled.Size = new System.Drawing.Size(240, 40);
			this.checkBoxEnabled.TabIndex = 3;
			this.checkBoxEnabled.Text = "alarms enabled";
			// 
			// notification
			// 
			this.notification.Text = "";
			// 
			// timer
			// 
			this.timer.Enabled = true;
			this.timer.Interval = 60000;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// listBoxAlarms
			// 
			this.listBoxAlarms.BackColor = System.Drawing.Color.SteelBlue;
			this.listBoxAlarms.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBoxAlarms.ForeColor = System.Drawing.Color.White;
			this.listBoxAlarms.Location = new System.Drawing.Point(0, 104);
			this.listBoxAlarms.Name = "listBoxAlarms";
			this.listBoxAlarms.Size = new System.Drawing.Size(240, 156);
			this.listBoxAlarms.TabIndex = 7;
			// 
			// FormMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.LightSteelBlue;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.listBoxAlarms);
			this.Controls.Add(this.checkBoxEnabled);
			this.Controls.Add(this.labelAbout2);
			this.Controls.Add(this.labelAbout);
			this.Menu = this.mainMenu;
			this.Name = "FormMain";
			this.Text = "CyvaNo";
			this.Load += new System.EventHandler(this.FormMain_Load);
			this.ResumeLayout(false);
		}

		public FormMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Builds the program directory with a trailing separator, so that \Program Files\Alarm
			// becomes \Program Files\Alarm\ and file names such as default.mp3 and alarms.xml can
			// be appended directly.
			workingPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			if (workingPath != ""
				&& workingPath.LastIndexOf(Path.DirectorySeparatorChar)!=workingPath.Length-1)
				workingPath += Path.DirectorySeparatorChar;
			defaultmp3 = workingPath + "default.mp3";
			// The alarm window raises these events from its buttons and its replay timer, and all
			// three handlers work through currentalarm.
			wndalarm.OnSnooze += new EventHandler(wndalarm_OnSnooze);
			wndalarm.OnDismiss += new EventHandler(wndalarm_OnDismiss);
			wndalarm.OnReplay += new EventHandler(wndalarm_OnReplay);
		}

		/// <summary>
		/// Replay timer tick: restarts the current alarm's stream on channel 0, or switches the
		/// timer off when there is no alarm or no opened stream, so the ticks stop once the alarm
		/// has ended.
		/// </summary>
		private void wndalarm_OnReplay(object sender, EventArgs e)
		{
			if (currentalarm != null
				&& currentalarm.playdata != IntPtr.Zero
				&& currentalarm.playdata != new IntPtr(Int32.MaxValue))
				fmod_Play(0, currentalarm.playdata);
			else
				wndalarm.Timer.Enabled = false;
		}
		/// <summary>
		/// Dismiss ends the alarm: it silences the sound, clears the snoozed flag so snooze repeats
		/// stop, forgets the alarm as current and stops the replay timer.
		/// </summary>
		private void wndalarm_OnDismiss(object sender, EventArgs e)
		{
			// stop sound
			if (currentalarm != null)
			{
				// Only a real stream is stopped; IntPtr.Zero means the open failed, and
				// Int32.MaxValue means the stream was never opened.
				if (currentalarm.playdata!=IntPtr.Zero
					&& currentalarm.playdata != new IntPtr(Int32.MaxValue))
					fmod_Stop(currentalarm.playdata);
				// uncheck snoozed		
				currentalarm.snoozed = false;
				// The list entry is the alarm itself, as failed opens share one stream handle.
				foreach (Alarm loopa in alarms)
					if (loopa == currentalarm)
					{
						loopa.snoozed = false;
						break;
					}
				currentalarm = null;
			}
			// turn off timer
			wndalarm.Timer.Enabled = false;
		}
		/// <summary>
		/// Snooze silences the alarm but keeps it as currentalarm and sets snoozed, which lets
		/// timer_Tick fire it again on the replaymins steps; the replay timer is stopped so the
		/// sound does not restart in the meantime.
		/// </summary>
		private void wndalarm_OnSnooze(object sender, EventArgs e)
		{
			// stop sound
			if (currentalarm != null)
			{
				if (currentalarm.playdata!=IntPtr.Zero
					&& currentalarm.playdata != new IntPtr(Int32.MaxValue))
					fmod_Stop(currentalarm.playdata);
				// mark as snoozed
				currentalarm.snoozed = true;
				foreach (Alarm loopa in alarms)
					if (loopa == currentalarm)
					{
						loopa.snoozed = true;
						break;
					}
			}
			// turn off timer
			wndalarm.Timer.Enabled = false;
		}

		private void menuItemQuit_Click(object sender, System.EventArgs e)
		{
			// On confirmation, this stops each alarm's stream whose open was attempted, shuts down
			// the sound system and exits; answering No leaves everything running.
			if (MessageBox.Show("Shutdown " + Text + "?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
			{
				foreach (Alarm loop in alarms)
					if (loop.playdata != new IntPtr(Int32.MaxValue))
						fmod_Stop(loop.playdata);
				fmod_Close();
				Application.Exit();
			}
		}

		/// <summary>
		/// Initializes the sound system at 22050 Hz with 16 software channels and no flags. On
		/// failure, alarms are disabled by clearing and locking the checkbox, which makes
		/// timer_Tick return at once. The config is loaded either way, so the list is still filled.
		/// </summary>
		private void FormMain_Load(object sender, System.EventArgs e)
		{
			// first initialize the sound subsystem (we need it)
			fmodOK = fmod_Init(22050,16,0);
			if (!fmodOK)
			{
				MessageBox.Show("Error initializing sound, make sure \"fmodce.dll\" exists.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				checkBoxEnabled.Enabled = false;
				checkBoxEnabled.Checked = false;
			}
			else
			{
				checkBoxEnabled.Checked = true;
			}
			// reload config
			menuItemReloadConfig_Click(menuItemReloadConfig, new EventArgs());
		}

		/// <summary>
		/// Runs once a minute, and an unchecked box skips all checks. Matching alarms are handled
		/// in list order, so when two match in the same tick the later one stops the earlier and
		/// ends up as currentalarm.
		/// </summary>
		private void timer_Tick(object sender, System.EventArgs e)
		{
			if (!checkBoxEnabled.Checked)
				return;
			foreach (Alarm currentloop in alarms)
			{
				// Snooze repeats use the Minutes part (0–59) of the time since datetime. An alarm
				// at 07:00 with replay 10 fires again at 07:10, 07:20 and so on while snoozed.
				// An alarm fires only when it is enabled, has something to play, its time or snooze
				// step matches, and today's week flag is '1' (index 0 is Sunday, 6 Saturday).
				if (currentloop.enabled
					&& (File.Exists(currentloop.playfile) || File.Exists(defaultmp3)
					|| currentloop.playdata != IntPtr.Zero && currentloop.playdata != new IntPtr(Int32.MaxValue))
					&& ((currentloop.datetime.Hour == DateTime.Now.Hour && currentloop.datetime.Minute == DateTime.Now.Minute)
					||(currentloop.replaymins!=0
					&& currentloop.snoozed
					&& ((DateTime.Now.Subtract(currentloop.datetime).Minutes) % currentloop.replaymins)==0))
					&& ((DateTime.Now.DayOfWeek == DayOfWeek.Sunday && currentloop.week[0] == '1')
					||(DateTime.Now.DayOfWeek == DayOfWeek.Monday && currentloop.week[1] == '1')
					||(DateTime.Now.DayOfWeek == DayOfWeek.Tuesday && currentloop.week[2] == '1')
					||(DateTime.Now.DayOfWeek == DayOfWeek.Wednesday && currentloop.week[3] == '1')
					||(DateTime.Now.DayOfWeek == DayOfWeek.Thursday && currentloop.week[4] == '1')
					||(DateTime.Now.DayOfWeek == DayOfWeek.Friday && currentloop.week[5] == '1')
					||(DateTime.Now.DayOfWeek == DayOfWeek.Saturday && currentloop.week[6] == '1')))
				{
					// A new firing takes over: whatever alarm was sounding is stopped and
					// replaced, and its snoozed flag is left unchanged.
					if (currentalarm != null)
					{
						if (currentalarm.playdata!=IntPtr.Zero
							&& currentalarm.playdata != new IntPtr(Int32.MaxValue))
							fmod_Stop(currentalarm.playdata);
						currentalarm = null;
					}
					// The stream is opened lazily on the first firing, and its handle is kept in
					// playdata for later firings; a failed open stores IntPtr.Zero, so the open is
					// not retried until the config is reloaded and fresh Alarm objects are built.
					if (currentloop.playdata == new IntPtr(Int32.MaxValue))
					{
						// set parameters
						string filename = (File.Exists(currentloop.playfile) ? currentloop.playfile : defaultmp3);
						// The alarm's playfile is used if it exists, otherwise default.mp3. The
						// path is encoded in the default code page with a terminating zero and
						// pinned so the native open gets a fixed address; the pin is released
						// right after the call.
						byte[] filebytes = Encoding.Default.GetBytes(filename + '\0');
						GCHandle fileptr = GCHandle.Alloc(filebytes, GCHandleType.Pinned);
						IntPtr fileref = fileptr.AddrOfPinnedObject();
						// open sound
						currentloop.playdata = fmod_Open(fileref, FMODSTREAMMODE, 0, 0);
						if (fileptr.IsAllocated)
							fileptr.Free();
					}
					if (wndalarm.Visible)
						wndalarm.Visible = false;
					currentalarm = currentloop;
					wndalarm.Title = currentalarm.title;
					// Turns backslash-r, backslash-n and backslash-t sequences typed in the XML
					// text into real control characters, so Wake followed by backslash-n and up
					// shows on two lines; an empty text shows ALARM! instead.
					string formatedstring = currentloop.text.Replace("\\r", "\r");
					formatedstring = formatedstring.Replace("\\n", "\n");
					formatedstring = formatedstring.Replace("\\t", "\t");
					wndalarm.Body = currentalarm.text != "" ? formatedstring : "ALARM!";
					// Snooze is offered only when replaymins is non-zero, since with 0 the alarm
					// has no repeat steps.
					wndalarm.canSnooze = !(currentalarm.replaymins == 0);
					wndalarm.Show();
					// Only an opened stream is timed and played; after a failed open the window
					// still appears, but silently.
					if (currentloop.playdata != IntPtr.Zero && currentloop.playdata != new IntPtr(Int32.MaxValue))
					{
						// stop (rewind) ticker!
						if (fmod_GetPosition(currentloop.playdata)>1)
							fmod_Stop(currentloop.playdata);
						wndalarm.length = fmod_GetLengthMs(currentloop.playdata);
						// The replay timer fires 200 ms after the sound should end: a 3000 ms file
						// gives an Interval of 3200 and replays every 3.2 s, while a length of 0
						// gives 200 and leaves the timer off.
						wndalarm.Timer.Interval = wndalarm.length + 200;
						wndalarm.Timer.Enabled = (wndalarm.Timer.Interval > 200);
						// play sound
						fmod_Play(0, currentloop.playdata); // use channel 0
					}
				}
			}
		}

		/// <summary>
		/// Plays default.mp3 through a stream opened just for this test, separate from any alarm,
		/// and reports whether the open succeeded.
		/// </summary>
		private void menuItemTestSound_Click(object sender, System.EventArgs e)
		{
			if (File.Exists(defaultmp3))
			{
				byte[] filebytes = Encoding.Default.GetBytes(defaultmp3 + '\0');
				GCHandle fileptr = GCHandle.Alloc(filebytes, GCHandleType.Pinned);
				IntPtr fileref = fileptr.AddrOfPinnedObject();
				IntPtr playdata = fmod_Open(fileref, FMODSTREAMMODE, 0, 0);
				if (fileptr.IsAllocated)
					fileptr.Free();
				if (playdata!=IntPtr.Zero)
				{
					fmod_Play(0, playdata);
					MessageBox.Show("File \"" + defaultmp3 + "\" played, hope you heard it.", Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
				}
				else
				{
					MessageBox.Show("Error playing file \"" + defaultmp3 + "\".", Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				}
			}
			else
			{
				MessageBox.Show("File \"" + defaultmp3 + "\" could not be found.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			}
		}

		/// <summary>
		/// Rebuilds alarms and the list box from alarms.xml in the program directory. A missing
		/// file leaves both empty, and a file that fails to load also disables alarms.
		/// </summary>
		private void menuItemReloadConfig_Click(object sender, System.EventArgs e)
		{
			// first clean list box
			listBoxAlarms.Items.Clear();
			// then clean list
			alarms.Clear();
			if (!File.Exists(workingPath + "alarms.xml"))
			{
				MessageBox.Show("File \"" + workingPath + "alarms.xml\" does not exist, no alarms running!", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			}
			else
			{
				XmlDocument alarmsdoc = new XmlDocument();
				// With no resolver set, the loader fetches no external DTDs or entities.
				alarmsdoc.XmlResolver = null;
				try
				{
					alarmsdoc.Load(workingPath + "alarms.xml");
				}
				catch (System.Exception)
				{
					MessageBox.Show("Error opening \"" + workingPath + "alarms.xml\" for parsing, no alarms running!", Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
					checkBoxEnabled.Enabled = false;
					checkBoxEnabled.Checked = false;
				}
				if (alarmsdoc.DocumentElement != null && alarmsdoc.DocumentElement.HasChildNodes)
				{
					// Each child of the root element is read as one alarm; nodes without
					// attributes, such as text or comments, and elements lacking an enabled
					// attribute are skipped.
					for (XmlNode alarmnode = alarmsdoc.DocumentElement.FirstChild; alarmnode!=null; alarmnode = alarmnode.NextSibling)
					{
						Alarm loadedalarm = null;
						if (alarmnode.Attributes != null && alarmnode.Attributes.Count!=0)
						{
							XmlAttribute xmlattr = alarmnode.Attributes["enabled"];
							if (xmlattr!=null)
							{
								loadedalarm = new Alarm();
								// Only the exact text True enables the alarm; any other value,
								// including true, loads it disabled.
								loadedalarm.enabled = (xmlattr.Value==Boolean.TrueString);
								// Untitled alarms are numbered by how many alarms have been kept
								// so far, so with two already added the next one becomes alarm3.
								xmlattr = alarmnode.Attributes["title"];
								if (xmlattr!=null && xmlattr.Value!="")
									loadedalarm.title = xmlattr.Value;
								else
									loadedalarm.title = "alarm" + (alarms.Count + 1);
								xmlattr = alarmnode.Attributes["text"];
								if (xmlattr!=null && xmlattr.Value!="")
									loadedalarm.text = xmlattr.Value;
								xmlattr = alarmnode.Attributes["datetime"];
								// datetime is a 24-hour "HH:mm" time such as "07:30", and
								// any other form leaves the alarm without a time.
								if (xmlattr!=null && xmlattr.Value!="")
									DateTime.TryParseExact(xmlattr.Value, "HH:mm", CultureInfo.CurrentCulture.DateTimeFormat, DateTimeStyles.None, out loadedalarm.datetime);
								xmlattr = alarmnode.Attributes["playfile"];
								if (xmlattr!=null && xmlattr.Value != "")
									loadedalarm.playfile = xmlattr.Value;
								xmlattr = alarmnode.Attributes["replay"];
								// A missing or empty replay keeps the default of 10 minutes, and one
								// that is not a number leaves the alarm without a time.
								if (xmlattr!=null && xmlattr.Value != "" && !Int32.TryParse(xmlattr.Value, out loadedalarm.replaymins))
									loadedalarm.datetime = DateTime.MinValue;
								// A week value of any length other than 7 keeps the default
								// all-'0' flags, and such an alarm never fires.
								xmlattr = alarmnode.Attributes["week"];
								if (xmlattr!=null && xmlattr.Value != "")
								{
									char[] chararr = xmlattr.Value.ToCharArray();
									if (chararr.Length == 7)
										loadedalarm.week = chararr;
								}
								// Alarms without a usable time are dropped here, so every alarm
								// that is kept has a parsed datetime.
								if (loadedalarm.datetime == DateTime.MinValue)
									loadedalarm = null;
							}
						}
						if (loadedalarm != null)
							// add to collection
							alarms.Add(loadedalarm);
					}
				}
			}
			// Each kept alarm is listed as its enabled flag, its time and its week flags, for
			// example True 07:30 0111110.
			string alarmstring = "";
			foreach (Alarm loop in alarms)
			{
				alarmstring = loop.enabled.ToString() + " " + loop.datetime.ToString("HH:mm") + " ";
				foreach (char loopchar in loop.week)
					alarmstring += loopchar;
				listBoxAlarms.Items.Add(alarmstring);
			}
		}
	}
}

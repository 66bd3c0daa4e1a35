/*
 * Drives FormMain through its load, timer, sound and menu handlers on a real shown form, each test
 * first writing alarms.xml beside the assembly. OnThread gives each test a thread of its own and
 * disposes whatever forms it leaves open. Answer closes the modal message box that a handler
 * raises and hands back its text. AlarmNow builds an alarm due in the current minute, so a direct
 * call to timer_Tick fires it. Sound state is read back through FormMain's static fmod calls on
 * the alarm's playdata, and the tests treat a position of zero as stopped.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace CyvaNo.Tests
{
	/// <summary>
	/// The program's jobs through FormMain as Program starts it: the form is shown so that Load
	/// runs, handlers are called by reflection, and message boxes are answered by a timer.
	/// </summary>
	public class FormMainTests
	{
		/// <summary>
		/// Every test rewrites this one file, so its content is whatever the last Config call or
		/// deletion left there.
		/// </summary>
		static readonly string config = Path.Combine(Path.GetDirectoryName(typeof(FormMain).Assembly.Location), "alarms.xml");

		// Each test runs on a thread of its own, so that it has a message queue of its own.
		static void OnThread(Action test)
		{
			// Set inside the thread and rethrown on the calling thread after Join;
			// ExceptionDispatchInfo keeps the original stack trace.
			Exception failure = null;
			Thread thread = new Thread(() =>
			{
				try
				{
					test();
				}
				catch (Exception e)
				{
					failure = e;
				}
				// Runs whether the test passed or failed, so no form shown by this test stays
				// open. ToArray copies the list first because Dispose removes entries from
				// OpenForms.
				foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
					form.Dispose();
			});
			thread.Start();
			thread.Join();
			if (failure != null)
				ExceptionDispatchInfo.Capture(failure).Throw();
		}

		static void Config(params string[] alarms)
		{
			// Calling Config with no arguments writes an empty <alarms></alarms> root.
			File.WriteAllText(config, "<alarms>" + string.Join("", alarms) + "</alarms>");
		}

		// An alarm at the current minute with today's week flag alone set.
		static string AlarmNow(string attributes)
		{
			// Waits out the last seconds of a minute so that the HH:mm written here still matches
			// the clock when timer_Tick runs.
			while (DateTime.Now.Second > 55)
				Thread.Sleep(500);
			char[] week = "0000000".ToCharArray();
			// DayOfWeek counts from Sunday as 0, so on a Wednesday (3) the flag string becomes
			// 0001000.
			week[(int)DateTime.Now.DayOfWeek] = '1';
			return "<alarm " + attributes + " datetime=\"" + DateTime.Now.ToString("HH:mm") + "\" week=\"" + new string(week) + "\"/>";
		}

		static void Call(object form, string handler)
		{
			// The form itself is passed as sender, as a wired-up handler would receive it. The
			// handlers are private, hence NonPublic.
			form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
		}

		// Runs the action and answers the message box that it shows; returns the box's text.
		static string Answer(DialogResult answer, Action action)
		{
			string text = null;
			// A WinForms timer keeps ticking inside the message box's modal loop, which is why it
			// can answer the box while action is still blocked on it.
			using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
			{
				timer.Interval = 50;
				timer.Tick += delegate
				{
					Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().Name == "MessageBoxForm");
					// Ticks before the box appears do nothing and leave the timer running.
					if (box == null)
						return;
					timer.Stop();
					text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
					// Setting DialogResult on a modal form closes it, which lets action return.
					box.DialogResult = answer;
				};
				timer.Start();
				action();
			}
			// This stays null if the action raised no box.
			return text;
		}

		static FormMain Start()
		{
			FormMain main = new FormMain();
			main.Show();
			return main;
		}

		static uint Position(Alarm alarm)
		{
			// Gives playback a moment to advance, so that a started sound reports a position above
			// zero.
			Thread.Sleep(20);
			return FormMain.fmod_GetPosition(alarm.playdata);
		}

		// An alarm that fires at once, shown and playing.
		static Alarm Fire(FormMain main)
		{
			// The config alarm is due this minute, so one tick is expected to show the window and
			// set currentalarm.
			Call(main, "timer_Tick");
			Assert.True(main.wndalarm.Visible);
			return main.currentalarm;
		}

		[Fact]
		public void Start_EnablesAlarmsAndLoadsConfig()
		{
			OnThread(() =>
			{
				Config("<alarm enabled=\"True\" datetime=\"07:30\"/>");
				FormMain main = Start();
				CheckBox enabled = (CheckBox)main.Controls["checkBoxEnabled"];
				Assert.True(enabled.Checked);
				Assert.True(enabled.Enabled);
				Assert.Single(main.alarms);
			});
		}

		[Fact]
		public void ReloadConfig_ListsAlarmsWithTimes()
		{
			OnThread(() =>
			{
				Config();
				FormMain main = Start();
				// Only the first two entries are expected to load. The rest lack a time, are an
				// XML comment, or carry an unparsable time or replay.
				Config("<alarm enabled=\"True\" title=\"Work\" datetime=\"07:30\" week=\"0111110\"/>",
					"<alarm enabled=\"no\" datetime=\"18:05\" replay=\"0\" week=\"1000001\"/>",
					"<alarm enabled=\"True\" title=\"No time\" week=\"1111111\"/>",
					"<!-- malformed -->", "<alarm enabled=\"True\" datetime=\"7.30 am\"/>",
					"<alarm enabled=\"True\" datetime=\"08:00\" replay=\"ten\"/>");
				Call(main, "menuItemReloadConfig_Click");
				Assert.Equal(2, main.alarms.Count);
				Assert.Equal(new object[] { "True 07:30 0111110", "False 18:05 1000001" }, ((ListBox)main.Controls["listBoxAlarms"]).Items.Cast<object>());
				// The untitled second alarm is expected to get a title from its position, and
				// enabled="no" is expected to list as False.
				Assert.Equal("alarm2", ((Alarm)main.alarms[1]).title);
				Assert.Equal(0, ((Alarm)main.alarms[1]).replaymins);
			});
		}

		[Fact]
		public void ReloadConfig_MissingOrBrokenFile_LeavesNoAlarms()
		{
			OnThread(() =>
			{
				File.Delete(config);
				FormMain main = null;
				// Start raises the box from Load, so the answer has to be armed before the form is
				// created.
				Assert.Contains("does not exist", Answer(DialogResult.OK, () => main = Start()));
				Assert.Empty(main.alarms);
				File.WriteAllText(config, "<alarms><alarm");
				Assert.Contains("Error opening", Answer(DialogResult.OK, () => Call(main, "menuItemReloadConfig_Click")));
				Assert.Empty(main.alarms);
				Assert.False(((CheckBox)main.Controls["checkBoxEnabled"]).Enabled);
			});
		}

		[Fact]
		public void Tick_ShowsAlarmWindowAndPlays()
		{
			OnThread(() =>
			{
				Config(AlarmNow("enabled=\"True\" title=\"Wake up\" text=\"Get up!\\nNow.\""));
				FormMain main = Start();
				Alarm alarm = Fire(main);
				Assert.Equal("Wake up", main.wndalarm.Title);
				Assert.Equal("Get up!\nNow.", main.wndalarm.Body);
				Assert.True(main.wndalarm.canSnooze);
				Assert.True(Position(alarm) > 0);
				// The window's timer is expected to wait for the sound's length plus 200 ms before
				// replaying it.
				Assert.Equal(FormMain.fmod_GetLengthMs(alarm.playdata) + 200, main.wndalarm.Timer.Interval);
				Assert.True(main.wndalarm.Timer.Enabled);
				// without text and with no replay
				alarm.text = "";
				alarm.replaymins = 0;
				Fire(main);
				Assert.Equal("ALARM!", main.wndalarm.Body);
				Assert.False(main.wndalarm.canSnooze);
			});
		}

		[Fact]
		public void Tick_DisabledAlarmOrClearedCheckbox_ShowsNothing()
		{
			OnThread(() =>
			{
				Config(AlarmNow("enabled=\"False\""));
				FormMain main = Start();
				Call(main, "timer_Tick");
				Assert.False(main.wndalarm.Visible);
				((Alarm)main.alarms[0]).enabled = true;
				((CheckBox)main.Controls["checkBoxEnabled"]).Checked = false;
				// Even an enabled, due alarm must not fire while the main checkbox is cleared.
				Call(main, "timer_Tick");
				Assert.False(main.wndalarm.Visible);
				Assert.Null(main.currentalarm);
			});
		}

		[Fact]
		public void AlarmWindowTimer_ReplaysSound()
		{
			OnThread(() =>
			{
				Config(AlarmNow("enabled=\"True\""));
				FormMain main = Start();
				Alarm alarm = Fire(main);
				// The sound is stopped here so that only the window's own tick can restart it.
				FormMain.fmod_Stop(alarm.playdata);
				Call(main.wndalarm, "timer_Tick");
				Assert.True(Position(alarm) > 0);
			});
		}

		[Fact]
		public void Snooze_StopsSoundAndFiresAgainAfterReplayStep()
		{
			OnThread(() =>
			{
				Config(AlarmNow("enabled=\"True\" replay=\"5\""));
				FormMain main = Start();
				Alarm alarm = Fire(main);
				Call(main.wndalarm, "buttonSnooze_Click");
				Assert.False(main.wndalarm.Visible);
				Assert.False(main.wndalarm.Timer.Enabled);
				Assert.Equal(0u, Position(alarm));
				Assert.True(alarm.snoozed);
				// Moving the alarm back by its 5-minute replay step makes the snoozed alarm due
				// again now.
				alarm.datetime = DateTime.Now.AddMinutes(-5);
				Assert.Same(alarm, Fire(main));
				Assert.True(Position(alarm) > 0);
			});
		}

		[Fact]
		public void Dismiss_StopsSoundAndClearsSnooze()
		{
			OnThread(() =>
			{
				Config(AlarmNow("enabled=\"True\""));
				FormMain main = Start();
				Alarm alarm = Fire(main);
				alarm.snoozed = true;
				Call(main.wndalarm, "buttonDismiss_Click");
				Assert.False(main.wndalarm.Visible);
				Assert.False(main.wndalarm.Timer.Enabled);
				Assert.Equal(0u, Position(alarm));
				Assert.False(alarm.snoozed);
				Assert.Null(main.currentalarm);
			});
		}

		[Fact]
		public void TestSound_PlaysDefaultOrSaysItIsMissing()
		{
			OnThread(() =>
			{
				Config();
				FormMain main = Start();
				Assert.Contains("played", Answer(DialogResult.OK, () => Call(main, "menuItemTestSound_Click")));
				// A path that cannot exist makes the same menu item report the file as missing.
				main.defaultmp3 += ".missing";
				Assert.Contains("could not be found", Answer(DialogResult.OK, () => Call(main, "menuItemTestSound_Click")));
			});
		}

		[Fact]
		public void Quit_AsksThenStopsSoundAndCloses()
		{
			OnThread(() =>
			{
				Config(AlarmNow("enabled=\"True\""));
				FormMain main = Start();
				Alarm alarm = Fire(main);
				// Answering No must leave the form open and the sound playing. Yes must then stop
				// the sound and remove the form from OpenForms.
				Assert.Contains("Shutdown", Answer(DialogResult.No, () => Call(main, "menuItemQuit_Click")));
				Assert.True(main.Visible);
				Assert.True(Position(alarm) > 0);
				Answer(DialogResult.Yes, () => Call(main, "menuItemQuit_Click"));
				Assert.Equal(0u, Position(alarm));
				Assert.DoesNotContain(main, Application.OpenForms.Cast<Form>());
				Assert.False(main.wndalarm.Visible);
			});
		}
	}
}

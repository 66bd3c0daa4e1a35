/*
 * Record for one alarm; playdata's Int32.MaxValue default marks an unopened stream, and week holds
 * Sunday-first '1' day flags.
 */
using System;

namespace CyvaNo
{
	public class Alarm
	{
		public string title = "";
		public string text = "";
		public bool enabled = false;
		public DateTime datetime = DateTime.MinValue;
		public string playfile = "";
		public bool snoozed = false;
		public Int32 replaymins = 10;
		public IntPtr playdata = new IntPtr(Int32.MaxValue);
		public char[] week = new char[]{'0', '0', '0', '0', '0', '0', '0'};
	}
}

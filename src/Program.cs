using System;
using System.Windows.Forms;

namespace CyvaNo
{
	/// <summary>
	/// Summary description for Program.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[MTAThread]
		static void Main() 
		{
			// Runs the message loop until the Quit menu calls Application.Exit.
			Application.Run(new FormMain());
		}
	}
}

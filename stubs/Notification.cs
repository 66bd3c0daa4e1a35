// Stand-in for Microsoft.WindowsCE.Forms.Notification of the .NET Compact Framework, which
// can't be had outside Windows CE. It holds only the member that the program uses.
namespace Microsoft.WindowsCE.Forms
{
	public class Notification
	{
		public string Text = "";
	}
}

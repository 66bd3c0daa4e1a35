using System.Windows.Forms;

namespace CyvaNo
{
	/// <summary>
	/// Summary description for FormAlarm.
	/// </summary>
	public partial class FormAlarm : System.Windows.Forms.Form
	{
		
	}
}

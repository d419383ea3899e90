/*
 * Windows Forms form with no members of its own that also implements IPrmForm.
 */
using System.Windows.Forms;
using cyviRix.Prm.Client.Interfaces;

namespace cyviRix.Prm.Client.UI.BaseControls
{
	public class PrmForm : Form, IPrmForm
	{
	}
}

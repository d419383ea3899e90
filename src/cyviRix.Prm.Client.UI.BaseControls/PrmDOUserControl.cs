/*
 * UserControl whose ParentForm gives a PrmForm that was set, else the containing form if it is a
 * PrmForm, else null.
 */
using System.Windows.Forms;

namespace cyviRix.Prm.Client.UI.BaseControls
{
	public class PrmDOUserControl : UserControl
	{
		private PrmForm _parentForm;

		public virtual void LoadData()
		{
		}

		public new PrmForm ParentForm
		{
			get { return _parentForm ?? base.ParentForm as PrmForm; }
			set { _parentForm = value; }
		}
	}
}

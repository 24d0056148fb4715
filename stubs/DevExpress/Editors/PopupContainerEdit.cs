// Stand-in for the DevExpress WinForms controls, which no registry serves: an edit that drops down a container of controls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
	/// <summary>The panel an edit drops down; OwnerEdit is the edit that has it open.</summary>
	public class PopupContainerControl : Panel
	{
		public PopupContainerEdit OwnerEdit { get; internal set; }
	}

	/// <summary>
	/// Shows the item's PopupControl below the edit. Opening sets OwnerEdit and raises QueryPopUp,
	/// which may cancel. ClosePopup closes with CloseMode Normal: CloseUp, then, when the value is
	/// accepted, QueryResultValue gives the new EditValue. A click outside or Escape closes with
	/// CloseMode Cancel. The text shows the item's display text of EditValue.
	/// </summary>
	public class PopupContainerEdit : ButtonEdit
	{
		private ToolStripDropDown _DropDown;
		private PopupContainerControl _HostedControl;
		private bool _ClosingNormally;

		public PopupContainerEdit() : base(new RepositoryItemPopupContainerEdit())
		{
			TextBox.ReadOnly = true;
			TextBox.BackColor = SystemColors.Window;
		}

		private RepositoryItemPopupContainerEdit PopupItem
		{
			get { return (RepositoryItemPopupContainerEdit)Item; }
		}

		internal override ButtonPredefines DefaultButtonKind { get { return ButtonPredefines.Combo; } }

		internal override void OnButtonClick(EditorButton button)
		{
			ShowPopup();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (!e.Handled && IsPopupKey(e.KeyData))
			{
				ShowPopup();
				e.Handled = true;
			}
		}

		private static bool IsPopupKey(Keys keyData)
		{
			return keyData == Keys.F4 || keyData == (Keys.Alt | Keys.Down);
		}

		internal override bool WantsInputKey(Keys keyData)
		{
			return IsPopupKey(keyData) || base.WantsInputKey(keyData);
		}

		internal void ShowPopup()
		{
			PopupContainerControl popup = PopupItem.PopupControl;
			if (popup == null || (_DropDown != null && _DropDown.Visible))
				return;
			if (_HostedControl != popup)
			{
				// A host keeps its control for life (disposing the host would dispose the control),
				// so a drop-down is made once per popup control.
				ToolStripControlHost host = new ToolStripControlHost(popup);
				host.AutoSize = false;
				host.Margin = Padding.Empty;
				host.Padding = Padding.Empty;
				host.Size = popup.Size;
				_DropDown = new ToolStripDropDown();
				_DropDown.Padding = Padding.Empty;
				_DropDown.Items.Add(host);
				_DropDown.Closed += new ToolStripDropDownClosedEventHandler(DropDown_Closed);
				_HostedControl = popup;
			}
			popup.OwnerEdit = this;
			CancelEventArgs e = new CancelEventArgs();
			PopupItem.RaiseQueryPopUp(this, e);
			if (e.Cancel)
			{
				popup.OwnerEdit = null;
				return;
			}
			_DropDown.Show(this, new Point(0, Height));
			popup.SelectNextControl(null, true, true, true, false);
		}

		public void ClosePopup()
		{
			if (_DropDown == null || !_DropDown.Visible)
				return;
			_ClosingNormally = true;
			try
			{
				_DropDown.Close(ToolStripDropDownCloseReason.CloseCalled);
			}
			finally
			{
				_ClosingNormally = false;
			}
		}

		private void DropDown_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			PopupCloseMode mode = _ClosingNormally ? PopupCloseMode.Normal : PopupCloseMode.Cancel;
			CloseUpEventArgs closeUp = new CloseUpEventArgs(EditValue, mode == PopupCloseMode.Normal, mode);
			PopupItem.RaiseCloseUp(this, closeUp);
			if (closeUp.AcceptValue)
			{
				QueryResultValueEventArgs result = new QueryResultValueEventArgs();
				result.Value = EditValue;
				PopupItem.RaiseQueryResultValue(this, result);
				EditValue = result.Value;
			}
			_HostedControl.OwnerEdit = null;
			// The display text depends on the pick as well as on the value, so it is shown again
			// even when the value stayed the same.
			ShowValue();
			TextBox.Focus();
		}
	}
}

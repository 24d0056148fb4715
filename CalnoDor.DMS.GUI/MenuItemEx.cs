using System.Windows.Forms;
using System.Drawing;
using System;

namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// Summary description for MenuItemEx.
	/// </summary>
	public class MenuItemEx : MenuItem
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public MenuItemEx (AbstractCommand command)
		{
			_command = command;
			this.Text = command.Caption;
			_icon = command.Icon;
			// Owner drawing makes WinForms raise OnMeasureItem and OnDrawItem, which is where the
			// command icon gets painted.
			this.OwnerDraw = true;
			// Mono measures an owner-drawn item only when a MeasureItem handler is attached.
			this.MeasureItem += delegate { };
			// State is copied from the command once here; after that, only Changed events keep it
			// in sync.
			Update();
			command.Changed += new EventHandler(command_Changed);
		}

		private AbstractCommand _command;
		private Image _icon;
	
		/// <summary>
		/// Update.
		/// </summary>
		private void Update()
		{
			this.Enabled = _command.Enabled;
			this.Visible = _command.Visible;
			if (_command is AbstractWinFormsCommand)
			{
				// Only WinForms commands carry a shortcut; other commands leave the item's
				// shortcut unchanged.
				this.Shortcut = (_command as AbstractWinFormsCommand).Shortcut;
			}
		}

		/// <summary>
		/// Dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
			// Detaching stops the command from holding this item or updating it after disposal.
			_command.Changed -= new EventHandler(command_Changed);
		}

		/// <summary>
		/// OnMeasureItem.
		/// </summary>
		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			base.OnMeasureItem (e);

			MenuDrawHelper dh = new MenuDrawHelper(this, e.Graphics, _icon);
			e.ItemHeight = dh.CalcHeight();
			e.ItemWidth = dh.CalcWidth();
		}

		/// <summary>
		/// OnDrawItem.
		/// </summary>
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			base.OnDrawItem (e);

			MenuDrawHelper dh = new MenuDrawHelper(this, e.Graphics, _icon);
			bool selected = (e.State & DrawItemState.Selected) > 0;
			dh.DrawBackground(e.Bounds, selected);
			if (dh.IsSeperator())
			{
				dh.DrawSeperator(e.Bounds);
			}
			else
			{
				dh.DrawMenu(e.Bounds, selected);
			}
		}

		/// <summary>
		/// OnClick.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			base.OnClick (e);
			// A Null-type command is never executed, but the base Click event still fires.
			if (_command != null && _command.CommandType != CommandType.Null)
			{
				_command.Execute ();
			}
		}
		
		/// <summary>
		/// CloneMenu. The copy is a MenuItemEx of the same command, so it is measured, drawn and
		/// executed as this item is; Mono shows such copies while an MDI child is maximised.
		/// </summary>
		public override MenuItem CloneMenu()
		{
			MenuItemEx item = new MenuItemEx(_command);
			item.CloneMenu(this);
			return item;
		}

		private void command_Changed(object sender, EventArgs e)
		{
			Update();
		}

		/// <summary>
		/// gets the command.
		/// </summary>
		public AbstractCommand Command
		{
			get
			{
				return _command;
			}
		}
	}
}

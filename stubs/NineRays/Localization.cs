// Stand-in for the NineRays localization classes: only the default (English) strings ship, so every lookup gives its default.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace NineRays.Basics.Localization
{
	public static class LocalizationManager
	{
		public static string GetString(string section, string key, string defaultValue)
		{
			return defaultValue;
		}
	}

	/// <summary>
	/// Raises Localize once the handle of its control is created, so the control sets its texts.
	/// </summary>
	public class ControlLocalizer : Component
	{
		private Control _Control;
		private string _Section;

		public event EventHandler Localize;

		public ControlLocalizer(IContainer container)
		{
			container.Add(this);
		}

		public Control Control
		{
			get { return _Control; }
			set
			{
				_Control = value;
				_Control.HandleCreated += new EventHandler(Control_HandleCreated);
			}
		}

		public string Section
		{
			get { return _Section; }
			set { _Section = value; }
		}

		public string GetString(string key, string defaultValue)
		{
			return LocalizationManager.GetString(_Section, key, defaultValue);
		}

		private void Control_HandleCreated(object sender, EventArgs e)
		{
			if (Localize != null)
				Localize(this, EventArgs.Empty);
		}
	}
}

// Stand-in for the NineRays preview window: shows the pages of a prepared report one below the other and exports them through the export filters on the generator's container.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using NineRays.Reporting.Components;
using NineRays.Reporting.DOM;
using NineRays.Reporting.Export;

namespace NineRays.Reporting.View
{
	public class PreviewForm : Form
	{
		private const int Gap = 20;
		private readonly Document _Document;
		private readonly List<ExportFilter> _Filters = new List<ExportFilter>();

		public PreviewForm(ReportGenerator generator)
		{
			_Document = generator.Document;
			if (generator.Container != null)
				foreach (object component in generator.Container.Components)
					if (component is ExportFilter)
						_Filters.Add((ExportFilter)component);
			Text = "Preview - " + _Document.Name;
			ClientSize = new Size(860, 640);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;

			PagesPanel pages = new PagesPanel(_Document);
			pages.Dock = DockStyle.Fill;
			ToolStrip toolStrip = new ToolStrip();
			ToolStripButton export = new ToolStripButton("Export...");
			export.Enabled = _Filters.Count > 0;
			export.Click += delegate { Export(); };
			toolStrip.Items.Add(export);
			toolStrip.Items.Add(new ToolStripButton("Close", null, delegate { Close(); }));
			Controls.Add(pages);
			Controls.Add(toolStrip);
		}

		/// <summary>
		/// The file type chosen in the save dialog picks the filter.
		/// </summary>
		private void Export()
		{
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				string[] types = new string[_Filters.Count];
				for (int i = 0; i < types.Length; i++)
					types[i] = _Filters[i].FileFilter;
				dialog.Filter = string.Join("|", types);
				dialog.FileName = _Document.Name;
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				using (FileStream stream = File.Create(dialog.FileName))
					_Filters[dialog.FilterIndex - 1].Export(_Document, stream);
			}
		}

		private class PagesPanel : Panel
		{
			private readonly Document _Document;

			public PagesPanel(Document document)
			{
				_Document = document;
				int width = 0;
				int height = Gap;
				foreach (Page page in document.Pages)
				{
					width = Math.Max(width, page.Width);
					height += page.Height + Gap;
				}
				BackColor = SystemColors.AppWorkspace;
				AutoScroll = true;
				AutoScrollMinSize = new Size(width + 2 * Gap, height);
				DoubleBuffered = true;
				ResizeRedraw = true;
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);
				int top = Gap;
				foreach (Page page in _Document.Pages)
				{
					GraphicsState state = e.Graphics.Save();
					e.Graphics.TranslateTransform(AutoScrollPosition.X + Gap, AutoScrollPosition.Y + top);
					page.Draw(e.Graphics, false);
					e.Graphics.Restore(state);
					top += page.Height + Gap;
				}
			}
		}
	}
}

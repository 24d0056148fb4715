// Stand-in for the NineRays preview window: shows the pages of a prepared report one below the other.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using NineRays.Reporting.Components;
using NineRays.Reporting.DOM;

namespace NineRays.Reporting.View
{
	public class PreviewForm : Form
	{
		private const int Gap = 20;
		private readonly Document _Document;

		public PreviewForm(ReportGenerator generator)
		{
			_Document = generator.Document;
			int width = 0;
			int height = Gap;
			foreach (Page page in _Document.Pages)
			{
				width = Math.Max(width, page.Width);
				height += page.Height + Gap;
			}
			Text = "Preview - " + _Document.Name;
			BackColor = SystemColors.AppWorkspace;
			ClientSize = new Size(860, 640);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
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

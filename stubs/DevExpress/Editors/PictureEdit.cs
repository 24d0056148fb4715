// Stand-in for the DevExpress WinForms controls, which no registry serves: a picture showing edit.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
	/// <summary>
	/// Paints its picture clipped, stretched or zoomed as the item's SizeMode says. EditValue holds
	/// an Image, or the image bytes when the edit serves a grid column. The context menu is the
	/// item's ContextMenu, else, with ShowMenu, a menu to copy, paste, delete, load and save.
	/// </summary>
	public class PictureEdit : BaseEdit
	{
		private Image _Image;
		private ContextMenuStrip _Menu;

		public PictureEdit() : base(new RepositoryItemPictureEdit())
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
		}

		public RepositoryItemPictureEdit Properties
		{
			get { return (RepositoryItemPictureEdit)Item; }
		}

		public Image Image
		{
			get { return _Image; }
			set { SetImage(value); }
		}

		internal override void ShowValue()
		{
			if (EditValue is byte[])
			{
				try
				{
					_Image = new Bitmap(new MemoryStream((byte[])EditValue));
				}
				catch (ArgumentException)
				{
					_Image = null;
				}
			}
			else
				_Image = EditValue as Image;
			Invalidate();
		}

		private void SetImage(Image image)
		{
			if (image != null && (EditValue is byte[] || InGrid))
			{
				MemoryStream stream = new MemoryStream();
				image.Save(stream, ImageFormat.Png);
				EditValue = stream.ToArray();
			}
			else
				EditValue = image;
		}

		internal override void ApplyProperties()
		{
			RepositoryItemPictureEdit item = (RepositoryItemPictureEdit)Item;
			ContextMenu = item.ContextMenu;
			if (item.ContextMenu == null && item.ShowMenu)
				ContextMenuStrip = _Menu != null ? _Menu : (_Menu = CreateMenu());
			else
				ContextMenuStrip = null;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle bounds = ClientRectangle;
			if (Item.BorderStyle != BorderStyles.NoBorder && !InGrid)
			{
				ControlPaint.DrawBorder3D(e.Graphics, bounds, Border3DStyle.Sunken);
				bounds.Inflate(-2, -2);
			}
			if (_Image == null || bounds.Width <= 0 || bounds.Height <= 0)
				return;
			Size size = _Image.Size;
			switch (Properties.SizeMode)
			{
				case PictureSizeMode.Stretch:
					size = bounds.Size;
					break;
				case PictureSizeMode.Zoom:
					float scale = Math.Min((float)bounds.Width / size.Width, (float)bounds.Height / size.Height);
					size = new Size((int)(size.Width * scale), (int)(size.Height * scale));
					break;
			}
			// The picture is centred; in Clip mode a larger picture shows its middle part.
			Rectangle target = new Rectangle(bounds.X + (bounds.Width - size.Width) / 2, bounds.Y + (bounds.Height - size.Height) / 2, size.Width, size.Height);
			e.Graphics.SetClip(bounds);
			e.Graphics.DrawImage(_Image, target);
		}

		/// <summary>
		/// This menu has no Cut entry, which the DevExpress picture menu offers.
		/// </summary>
		private ContextMenuStrip CreateMenu()
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			ToolStripItem copy = menu.Items.Add("Copy", null, delegate { Clipboard.SetImage(_Image); });
			ToolStripItem paste = menu.Items.Add("Paste", null, delegate { SetImage(Clipboard.GetImage()); });
			ToolStripItem delete = menu.Items.Add("Delete", null, delegate { SetImage(null); });
			menu.Items.Add(new ToolStripSeparator());
			menu.Items.Add("Load...", null, delegate { LoadImage(); });
			ToolStripItem save = menu.Items.Add("Save...", null, delegate { SaveImage(); });
			menu.Opening += delegate
			{
				copy.Enabled = delete.Enabled = save.Enabled = _Image != null;
				paste.Enabled = Clipboard.ContainsImage();
			};
			return menu;
		}

		private void LoadImage()
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Images|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.ico|All files|*.*";
				if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
					SetImage(Image.FromStream(new MemoryStream(File.ReadAllBytes(dialog.FileName))));
			}
		}

		private void SaveImage()
		{
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Filter = "PNG|*.png|Bitmap|*.bmp|JPEG|*.jpg";
				if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
				{
					ImageFormat[] formats = { ImageFormat.Png, ImageFormat.Bmp, ImageFormat.Jpeg };
					_Image.Save(dialog.FileName, formats[dialog.FilterIndex - 1]);
				}
			}
		}
	}
}

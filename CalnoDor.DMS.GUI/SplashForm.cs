using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// Borderless picture in the middle of the screen, shown while a data source loads. Without an
	/// image file it shows the product name.
	/// </summary>
	internal class SplashForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label titleLabel;

		public SplashForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The form takes the size of the image.
		/// </summary>
		public SplashForm(string imageFile) : this()
		{
			pictureBox1.Image = Image.FromFile(imageFile);
			titleLabel.Visible = false;
			ClientSize = pictureBox1.Image.Size;
		}

		private void InitializeComponent()
		{
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.titleLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabStop = false;
			// 
			// titleLabel
			// 
			this.titleLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Text = "Business Applications Architect\n\nLoading...";
			this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// SplashForm
			// 
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(400, 200);
			this.Controls.Add(this.titleLabel);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SplashForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Business Applications Architect";
			this.ResumeLayout(false);
		}
	}
}

// Stand-in for the MSDASC (OLE DB Data Links) COM interop (no COM on Linux): a small dialog that edits an ADODB connection string.
using System.Drawing;
using System.Windows.Forms;

namespace MSDASC
{
	public interface DataLinks
	{
		bool PromptEdit(ref object connection);
	}

	public class DataLinksClass : DataLinks
	{
		/// <summary>
		/// Shows the connection string of the given ADODB connection for editing. OK writes the
		/// edited text back and returns true; Cancel leaves the connection as it was.
		/// </summary>
		public bool PromptEdit(ref object connection)
		{
			ADODB.Connection adoConnection = (ADODB.Connection)connection;
			using (Form form = new Form())
			{
				TextBox connectionTextBox = new TextBox();
				connectionTextBox.Multiline = true;
				connectionTextBox.Dock = DockStyle.Fill;
				connectionTextBox.Text = adoConnection.ConnectionString;
				Button okButton = new Button();
				okButton.Text = "OK";
				okButton.DialogResult = DialogResult.OK;
				okButton.Location = new Point(232, 8);
				Button cancelButton = new Button();
				cancelButton.Text = "Cancel";
				cancelButton.DialogResult = DialogResult.Cancel;
				cancelButton.Location = new Point(312, 8);
				Panel buttonPanel = new Panel();
				buttonPanel.Dock = DockStyle.Bottom;
				buttonPanel.Height = 40;
				buttonPanel.Controls.Add(okButton);
				buttonPanel.Controls.Add(cancelButton);
				form.Text = "Data Link Properties";
				form.ClientSize = new Size(400, 160);
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterParent;
				form.MinimizeBox = false;
				form.MaximizeBox = false;
				form.ShowInTaskbar = false;
				form.AcceptButton = okButton;
				form.CancelButton = cancelButton;
				form.Controls.Add(connectionTextBox);
				form.Controls.Add(buttonPanel);
				if (form.ShowDialog() != DialogResult.OK)
					return false;
				adoConnection.ConnectionString = connectionTextBox.Text;
				return true;
			}
		}
	}
}

// Stand-in for the NineRays designer tool windows: plain WinForms controls that follow a ReportDesigner.
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using NineRays.Reporting.DOM;

namespace NineRays.Reporting.Designer
{
	public class DesignerStatusBar : StatusBar
	{
	}

	/// <summary>
	/// Buttons for the main file and report actions.
	/// </summary>
	public class DesignerToolBar : ToolBar
	{
		private ReportDesigner _Designer;

		public DesignerToolBar()
		{
			Appearance = ToolBarAppearance.Flat;
			TextAlign = ToolBarTextAlign.Right;
			string[] buttons = new string[] { "NewDocument", "New", "Open", "Open", "Save", "Save", "Preview", "Preview" };
			for (int i = 0; i < buttons.Length; i += 2)
			{
				ToolBarButton button = new ToolBarButton(buttons[i + 1]);
				button.Tag = buttons[i];
				Buttons.Add(button);
			}
		}

		public ReportDesigner Designer
		{
			get { return _Designer; }
			set { _Designer = value; }
		}

		protected override void OnButtonClick(ToolBarButtonClickEventArgs e)
		{
			base.OnButtonClick(e);
			_Designer.Actions[(string)e.Button.Tag].PerformExecute();
		}
	}

	/// <summary>
	/// One button per insertable control type.
	/// </summary>
	public class DesignerToolBox : Panel
	{
		private ReportDesigner _Designer;
		private readonly ToolTip _ToolTip = new ToolTip();

		public DesignerToolBox()
		{
			foreach (Type type in ReportControl.ControlTypes)
			{
				Button button = new Button();
				button.Text = type.Name.Substring(0, 1);
				button.Dock = DockStyle.Top;
				button.Height = 24;
				_ToolTip.SetToolTip(button, type.Name);
				button.Click += delegate { _Designer.InsertControl(type); };
				Controls.Add(button);
			}
		}

		public ReportDesigner Designer
		{
			get { return _Designer; }
			set { _Designer = value; }
		}
	}

	/// <summary>
	/// This designer checks no scripts, so the list stays empty.
	/// </summary>
	public class DesignerErrorList : ListView
	{
		private ReportDesigner _Designer;

		public ReportDesigner Designer
		{
			get { return _Designer; }
			set { _Designer = value; }
		}
	}

	/// <summary>
	/// Shows and edits the properties of the designer's selection.
	/// </summary>
	public class DesignerPropertyGrid : UserControl, IDesignerTool
	{
		private ReportDesigner _Designer;
		private readonly PropertyGrid _Grid = new PropertyGrid();

		public DesignerPropertyGrid()
		{
			_Grid.Dock = DockStyle.Fill;
			_Grid.ToolbarVisible = false;
			_Grid.PropertyValueChanged += delegate { _Designer.UpdateCanvas(); };
			Controls.Add(_Grid);
		}

		public ReportDesigner Designer
		{
			get { return _Designer; }
			set
			{
				_Designer = value;
				_Designer.Tools.Add(this);
			}
		}

		public void UpdateTool(DesignerToolArgs args)
		{
			_Grid.SelectedObject = _Designer.Selection;
		}

		void IDesignerTool.SetStatusText(string text)
		{
		}
	}

	/// <summary>
	/// The data sets of the designer with their tables and columns.
	/// </summary>
	public class DesignerDataSourcesTree : TreeView, IDesignerTool
	{
		private ReportDesigner _Designer;

		public ReportDesigner Designer
		{
			get { return _Designer; }
			set
			{
				_Designer = value;
				_Designer.Tools.Add(this);
			}
		}

		public void UpdateTool(DesignerToolArgs args)
		{
			if (!args.Init)
				return;
			BeginUpdate();
			Nodes.Clear();
			if (_Designer.DataSourceManager != null)
				foreach (KeyValuePair<string, DataSet> source in _Designer.DataSourceManager)
				{
					TreeNode sourceNode = Nodes.Add(source.Key);
					foreach (DataTable table in source.Value.Tables)
					{
						TreeNode tableNode = sourceNode.Nodes.Add(table.TableName);
						foreach (DataColumn column in table.Columns)
							tableNode.Nodes.Add(column.ColumnName);
					}
				}
			EndUpdate();
		}

		void IDesignerTool.SetStatusText(string text)
		{
		}
	}

	/// <summary>
	/// The document, its pages and their controls; choosing a node selects it in the designer.
	/// </summary>
	public class DesignerDocumentTree : TreeView, IDesignerTool
	{
		private ReportDesigner _Designer;
		private bool _Updating;

		public DesignerDocumentTree()
		{
			HideSelection = false;
		}

		public ReportDesigner Designer
		{
			get { return _Designer; }
			set
			{
				_Designer = value;
				_Designer.Tools.Add(this);
			}
		}

		public void UpdateTool(DesignerToolArgs args)
		{
			if (_Updating)
				return;
			_Updating = true;
			BeginUpdate();
			Nodes.Clear();
			Document document = _Designer.Document;
			if (document != null)
			{
				TreeNode documentNode = AddNode(Nodes, document.Name, document);
				for (int i = 0; i < document.Pages.Count; i++)
				{
					TreeNode pageNode = AddNode(documentNode.Nodes, "Page " + (i + 1), document.Pages[i]);
					foreach (ReportControl control in document.Pages[i].Controls)
						AddNode(pageNode.Nodes, control.Name, control);
				}
				ExpandAll();
			}
			EndUpdate();
			_Updating = false;
		}

		private TreeNode AddNode(TreeNodeCollection nodes, string text, object item)
		{
			TreeNode node = nodes.Add(text);
			node.Tag = item;
			if (item == _Designer.Selection)
				SelectedNode = node;
			return node;
		}

		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect(e);
			if (_Updating)
				return;
			_Updating = true;
			_Designer.Select(e.Node.Tag);
			_Updating = false;
		}

		void IDesignerTool.SetStatusText(string text)
		{
		}
	}
}

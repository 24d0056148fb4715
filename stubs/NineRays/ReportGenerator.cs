// Stand-in for the NineRays report generator: keeps a template and its data sources and prepares a plain listing of the data.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using NineRays.Reporting.DOM;
using NineRays.Reporting.Parsers;

namespace NineRays.Reporting.Components
{
	/// <summary>
	/// The data sets a report reads, by name.
	/// </summary>
	public class DataSourceManager : Dictionary<string, DataSet>
	{
	}

	public class ReportGenerator : Component
	{
		private const int Margin = 40;
		private const int RowHeight = 18;
		private const int ColumnWidth = 120;

		private readonly DataSourceManager _DataSources = new DataSourceManager();
		private Document _Template;
		private Document _Document;

		public ReportGenerator()
		{
		}

		public ReportGenerator(IContainer container)
		{
			container.Add(this);
		}

		public DataSourceManager DataSources
		{
			get { return _DataSources; }
		}

		public Document Template
		{
			get { return _Template; }
			set { _Template = value; }
		}

		/// <summary>
		/// The report that Prepare built.
		/// </summary>
		public Document Document
		{
			get { return _Document; }
			set { _Document = value; }
		}

		public void LoadTemplate(Stream stream)
		{
			_Template = TemplateSerializer.Load(stream);
		}

		/// <summary>
		/// Writes nothing when there is no template.
		/// </summary>
		public void SaveTemplate(Stream stream)
		{
			if (_Template != null)
				TemplateSerializer.Save(_Template, stream);
		}

		/// <summary>
		/// The template's pages that hold controls come first, then each table of the data sources
		/// that has rows is listed on pages of its own.
		/// </summary>
		public void Prepare()
		{
			Document document = new Document();
			document.Name = _Template.Name;
			foreach (Page page in _Template.Pages)
				if (page.Controls.Count > 0)
					document.Pages.Add(page.Clone());
			foreach (KeyValuePair<string, DataSet> source in _DataSources)
				foreach (DataTable table in source.Value.Tables)
					AddTablePages(document, source.Key + "." + table.TableName, table);
			_Document = document;
		}

		/// <summary>
		/// One line per row, one column of fixed width per data column; the page is widened to
		/// fit the columns, and the title and column names repeat on every page.
		/// </summary>
		private static void AddTablePages(Document document, string title, DataTable table)
		{
			Page page = null;
			int top = 0;
			foreach (DataRow row in table.Rows)
			{
				if (page == null || top + RowHeight > page.Height - Margin)
				{
					page = new Page();
					page.Width = Math.Max(page.Width, 2 * Margin + table.Columns.Count * ColumnWidth);
					document.Pages.Add(page);
					AddText(page, title, Margin, Margin, page.Width - 2 * Margin);
					top = Margin + 2 * RowHeight;
					for (int i = 0; i < table.Columns.Count; i++)
						AddText(page, table.Columns[i].ColumnName, Margin + i * ColumnWidth, top, ColumnWidth);
					top += RowHeight;
				}
				for (int i = 0; i < table.Columns.Count; i++)
					AddText(page, Convert.ToString(row[i]), Margin + i * ColumnWidth, top, ColumnWidth);
				top += RowHeight;
			}
		}

		private static void AddText(Page page, string text, int left, int top, int width)
		{
			TextField field = new TextField();
			field.Text = text;
			field.Left = left;
			field.Top = top;
			field.Width = width;
			field.Height = RowHeight;
			page.Controls.Add(field);
		}
	}
}

// Stand-in for the NineRays export filters: components that register on a container; the preview writes a prepared report through them, its text fields line by line.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using NineRays.Reporting.DOM;

namespace NineRays.Reporting.Export
{
	public abstract class ExportFilter : Component
	{
		protected static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");

		protected ExportFilter(IContainer container)
		{
			container.Add(this);
		}

		/// <summary>
		/// The entry of a file dialog's filter, such as "CSV files (*.csv)|*.csv".
		/// </summary>
		internal abstract string FileFilter { get; }

		internal abstract void Export(Document document, Stream stream);

		/// <summary>
		/// The page's text fields as lines: fields with the same top form a line, ordered by their left.
		/// </summary>
		protected static List<List<TextField>> Lines(Page page)
		{
			SortedDictionary<int, List<TextField>> lines = new SortedDictionary<int, List<TextField>>();
			foreach (ReportControl control in page.Controls)
			{
				TextField field = control as TextField;
				if (field == null)
					continue;
				if (!lines.ContainsKey(field.Top))
					lines[field.Top] = new List<TextField>();
				lines[field.Top].Add(field);
			}
			List<List<TextField>> result = new List<List<TextField>>(lines.Values);
			foreach (List<TextField> line in result)
				line.Sort(delegate (TextField a, TextField b) { return a.Left.CompareTo(b.Left); });
			return result;
		}
	}
}

namespace NineRays.Reporting.Export.RTF
{
	public class RTFExportFilter : ExportFilter
	{
		public RTFExportFilter(IContainer container) : base(container) { }

		internal override string FileFilter
		{
			get { return "Rich text files (*.rtf)|*.rtf"; }
		}

		/// <summary>
		/// A paragraph per line, the fields separated by tabs, a page break between pages.
		/// </summary>
		internal override void Export(Document document, Stream stream)
		{
			StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\fs18 ");
			for (int i = 0; i < document.Pages.Count; i++)
			{
				if (i > 0)
					rtf.Append(@"\page ");
				foreach (List<TextField> line in Lines(document.Pages[i]))
				{
					for (int j = 0; j < line.Count; j++)
					{
						if (j > 0)
							rtf.Append(@"\tab ");
						foreach (char c in line[j].Text)
						{
							if (c == '\\' || c == '{' || c == '}')
								rtf.Append('\\').Append(c);
							else if (c > 127)
								rtf.Append(@"\u").Append((short)c).Append('?');
							else
								rtf.Append(c);
						}
					}
					rtf.Append(@"\par ");
				}
			}
			rtf.Append('}');
			byte[] bytes = Encoding.ASCII.GetBytes(rtf.ToString());
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}

namespace NineRays.Reporting.Export.PDF
{
	public class PDFExportFilter : ExportFilter
	{
		public PDFExportFilter(IContainer container) : base(container) { }

		internal override string FileFilter
		{
			get { return "PDF files (*.pdf)|*.pdf"; }
		}

		/// <summary>
		/// A PDF page per page, each text field in Helvetica at its place (pixels at 96 dpi).
		/// </summary>
		internal override void Export(Document document, Stream stream)
		{
			List<string> objects = new List<string>();
			StringBuilder kids = new StringBuilder();
			objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
			objects.Add(null);
			objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
			foreach (Page page in document.Pages)
			{
				StringBuilder content = new StringBuilder("BT /F1 8 Tf\n");
				foreach (List<TextField> line in Lines(page))
					foreach (TextField field in line)
					{
						string text = field.Text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
						content.AppendFormat("1 0 0 1 {0} {1} Tm ({2}) Tj\n", field.Left * 3 / 4, (page.Height - field.Top - 12) * 3 / 4, text);
					}
				content.Append("ET");
				kids.Append(objects.Count + 1).Append(" 0 R ");
				objects.Add(string.Format("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0} {1}] /Resources << /Font << /F1 3 0 R >> >> /Contents {2} 0 R >>",
					page.Width * 3 / 4, page.Height * 3 / 4, objects.Count + 2));
				objects.Add("<< /Length " + Latin1.GetByteCount(content.ToString()) + " >>\nstream\n" + content + "\nendstream");
			}
			objects[1] = "<< /Type /Pages /Kids [" + kids + "] /Count " + document.Pages.Count + " >>";

			MemoryStream pdf = new MemoryStream();
			List<long> offsets = new List<long>();
			Write(pdf, "%PDF-1.4\n");
			for (int i = 0; i < objects.Count; i++)
			{
				offsets.Add(pdf.Position);
				Write(pdf, (i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
			}
			long xref = pdf.Position;
			Write(pdf, "xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
			foreach (long offset in offsets)
				Write(pdf, offset.ToString("0000000000") + " 00000 n \n");
			Write(pdf, "trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
			pdf.WriteTo(stream);
		}

		private static void Write(Stream stream, string text)
		{
			byte[] bytes = Latin1.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}

namespace NineRays.Reporting.Export.Excel
{
	public class ExcelExportFilter : ExportFilter
	{
		public ExcelExportFilter(IContainer container) : base(container) { }

		internal override string FileFilter
		{
			get { return "Excel files (*.xls)|*.xls"; }
		}

		/// <summary>
		/// One worksheet in the Excel 2.1 (BIFF2) format: a row per line of every page, a cell per field.
		/// </summary>
		internal override void Export(Document document, Stream stream)
		{
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(new byte[] { 0x09, 0x00, 0x04, 0x00, 0x02, 0x00, 0x10, 0x00 });
			int row = 0;
			foreach (Page page in document.Pages)
				foreach (List<TextField> line in Lines(page))
				{
					for (int column = 0; column < line.Count; column++)
					{
						byte[] text = Latin1.GetBytes(line[column].Text);
						int length = Math.Min(text.Length, 255);
						writer.Write((ushort)0x0004);
						writer.Write((ushort)(8 + length));
						writer.Write((ushort)row);
						writer.Write((ushort)column);
						writer.Write(new byte[] { 0, 0, 0, (byte)length });
						writer.Write(text, 0, length);
					}
					row++;
				}
			writer.Write(new byte[] { 0x0A, 0x00, 0x00, 0x00 });
			writer.Flush();
		}
	}
}

namespace NineRays.Reporting.Export.ExcelXML
{
	public class ExcelXMLExportFilter : ExportFilter
	{
		public ExcelXMLExportFilter(IContainer container) : base(container) { }

		internal override string FileFilter
		{
			get { return "Excel XML files (*.xml)|*.xml"; }
		}

		/// <summary>
		/// An XML spreadsheet with a worksheet per page: a row per line, a text cell per field.
		/// </summary>
		internal override void Export(Document document, Stream stream)
		{
			const string ss = "urn:schemas-microsoft-com:office:spreadsheet";
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				writer.WriteStartDocument();
				writer.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
				writer.WriteStartElement("Workbook", ss);
				writer.WriteAttributeString("xmlns", "ss", null, ss);
				for (int i = 0; i < document.Pages.Count; i++)
				{
					writer.WriteStartElement("Worksheet", ss);
					writer.WriteAttributeString("Name", ss, "Page " + (i + 1));
					writer.WriteStartElement("Table", ss);
					foreach (List<TextField> line in Lines(document.Pages[i]))
					{
						writer.WriteStartElement("Row", ss);
						foreach (TextField field in line)
						{
							writer.WriteStartElement("Cell", ss);
							writer.WriteStartElement("Data", ss);
							writer.WriteAttributeString("Type", ss, "String");
							writer.WriteString(field.Text);
							writer.WriteEndElement();
							writer.WriteEndElement();
						}
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}
	}
}

namespace NineRays.Reporting.Export.Html
{
	public class HtmlExportFilter : ExportFilter
	{
		public HtmlExportFilter(IContainer container) : base(container) { }

		internal override string FileFilter
		{
			get { return "HTML files (*.html)|*.html"; }
		}

		/// <summary>
		/// A table per page: a row per line, a cell per field.
		/// </summary>
		internal override void Export(Document document, Stream stream)
		{
			StringBuilder html = new StringBuilder("<html>\n<head>\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">\n<title>");
			html.Append(WebUtility.HtmlEncode(document.Name)).Append("</title>\n</head>\n<body>\n");
			foreach (Page page in document.Pages)
			{
				html.Append("<table>\n");
				foreach (List<TextField> line in Lines(page))
				{
					html.Append("<tr>");
					foreach (TextField field in line)
						html.Append("<td>").Append(WebUtility.HtmlEncode(field.Text)).Append("</td>");
					html.Append("</tr>\n");
				}
				html.Append("</table>\n");
			}
			html.Append("</body>\n</html>\n");
			byte[] bytes = Encoding.UTF8.GetBytes(html.ToString());
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}

namespace NineRays.Reporting.Export.CSV
{
	public class CSVExportFilter : ExportFilter
	{
		public CSVExportFilter(IContainer container) : base(container) { }

		internal override string FileFilter
		{
			get { return "CSV files (*.csv)|*.csv"; }
		}

		/// <summary>
		/// A record per line of every page, the fields separated by commas and quoted where they
		/// hold a comma, a quote or a line break.
		/// </summary>
		internal override void Export(Document document, Stream stream)
		{
			StringBuilder csv = new StringBuilder();
			foreach (Page page in document.Pages)
				foreach (List<TextField> line in Lines(page))
				{
					for (int i = 0; i < line.Count; i++)
					{
						string text = line[i].Text;
						if (text.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0)
							text = "\"" + text.Replace("\"", "\"\"") + "\"";
						csv.Append(i > 0 ? "," : "").Append(text);
					}
					csv.Append("\r\n");
				}
			byte[] bytes = Encoding.UTF8.GetBytes(csv.ToString());
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}

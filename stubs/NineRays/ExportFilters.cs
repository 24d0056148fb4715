// Stand-in for the NineRays export filters: components that register on a container; this engine's preview offers no export.
using System.ComponentModel;

namespace NineRays.Reporting.Export
{
	public abstract class ExportFilter : Component
	{
		protected ExportFilter(IContainer container)
		{
			container.Add(this);
		}
	}
}

namespace NineRays.Reporting.Export.RTF
{
	public class RTFExportFilter : ExportFilter
	{
		public RTFExportFilter(IContainer container) : base(container) { }
	}
}

namespace NineRays.Reporting.Export.PDF
{
	public class PDFExportFilter : ExportFilter
	{
		public PDFExportFilter(IContainer container) : base(container) { }
	}
}

namespace NineRays.Reporting.Export.Excel
{
	public class ExcelExportFilter : ExportFilter
	{
		public ExcelExportFilter(IContainer container) : base(container) { }
	}
}

namespace NineRays.Reporting.Export.ExcelXML
{
	public class ExcelXMLExportFilter : ExportFilter
	{
		public ExcelXMLExportFilter(IContainer container) : base(container) { }
	}
}

namespace NineRays.Reporting.Export.Html
{
	public class HtmlExportFilter : ExportFilter
	{
		public HtmlExportFilter(IContainer container) : base(container) { }
	}
}

namespace NineRays.Reporting.Export.CSV
{
	public class CSVExportFilter : ExportFilter
	{
		public CSVExportFilter(IContainer container) : base(container) { }
	}
}

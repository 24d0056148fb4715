// Stand-in for the NineRays template persistence: templates are kept as plain XML of the stand-in's own document model.
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using NineRays.Reporting.DOM;

namespace NineRays.Reporting.Parsers
{
	public static class TemplateSerializer
	{
		private static readonly XmlSerializer _Serializer = new XmlSerializer(typeof(Document));

		/// <summary>
		/// Anything but this engine's XML (such as a template saved by another report engine) throws
		/// NotSupportedException.
		/// </summary>
		public static Document Load(Stream stream)
		{
			try
			{
				return (Document)_Serializer.Deserialize(stream);
			}
			catch (Exception ex) when (ex is InvalidOperationException || ex is XmlException)
			{
				throw new NotSupportedException("The report template is not in the XML format of this report engine and cannot be read.", ex);
			}
		}

		public static void Save(Document document, Stream stream)
		{
			_Serializer.Serialize(stream, document);
		}
	}
}

// Writes blank placeholders for the resources the forms and plug-ins load by name, as listed in
// Placeholders.txt: one <Namespace>.<Class>.resources per class (icons, images and image list streams
// in the binary format Mono's ResourceManager reads back) and the blank .gif files.
// Usage: mono PlaceholderWriter.exe <list file> <assembly name> <output folder>
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Resources;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

class PlaceholderWriter
{
	const int Size = 16;

	static int Main(string[] args)
	{
		string assembly = null;
		Hashtable writers = new Hashtable();
		if (Directory.Exists(args[2])) Directory.Delete(args[2], true);
		Directory.CreateDirectory(args[2]);
		foreach (string line in File.ReadAllLines(args[0]))
		{
			string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || parts[0].StartsWith("#")) continue;
			if (parts[0].StartsWith("["))
			{
				assembly = parts[0].Trim('[', ']');
				continue;
			}
			if (assembly != args[1]) continue;
			string path = Path.Combine(args[2], parts[0]);
			if (parts[0].EndsWith(".gif"))
			{
				using (Bitmap gif = new Bitmap(Size, Size)) gif.Save(path, ImageFormat.Gif);
				continue;
			}
			ResourceWriter writer = (ResourceWriter)writers[parts[0]];
			if (writer == null) writers[parts[0]] = writer = new ResourceWriter(path + ".resources");
			string key = parts[1];
			if (key.EndsWith(".Icon"))
				writer.AddResource(key, new Icon(new MemoryStream(BlankIcon())));
			else if (key.EndsWith(".Image"))
				writer.AddResource(key, new Bitmap(Size, Size));
			else if (key.EndsWith(".ImageStream"))
				writer.AddResourceData(key, typeof(ImageListStreamer).AssemblyQualifiedName, Serialize(new ImageStream(int.Parse(parts[2]))));
			else
				throw new ArgumentException("Unknown kind of resource: " + key);
		}
		foreach (ResourceWriter writer in writers.Values) writer.Close();
		return 0;
	}

	static byte[] Serialize(object graph)
	{
		MemoryStream stream = new MemoryStream();
		new BinaryFormatter().Serialize(stream, graph);
		return stream.ToArray();
	}

	// A 16x16 icon, 32 bits a pixel, all transparent: directory, one entry, bitmap header, colours, mask.
	static byte[] BlankIcon()
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter w = new BinaryWriter(stream);
		w.Write((short)0); w.Write((short)1); w.Write((short)1);
		w.Write((byte)Size); w.Write((byte)Size); w.Write((short)0); w.Write((short)1); w.Write((short)32);
		w.Write(40 + Size * Size * 4 + Size * 4); w.Write(22);
		w.Write(40); w.Write(Size); w.Write(Size * 2); w.Write((short)1); w.Write((short)32);
		w.Write(new byte[24 + Size * Size * 4 + Size * 4]);
		return stream.ToArray();
	}

	// Serializes as an ImageListStreamer: "MSFt" and the run-length coded image list of blank images,
	// four a row, in the layout ImageListStreamer reads (header, then one 24-bit bitmap, no mask).
	[Serializable]
	class ImageStream : ISerializable
	{
		int _Count;

		public ImageStream(int count)
		{
			_Count = count;
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			int rows = (_Count + 3) / 4, bits = 4 * Size * 3 * rows * Size;
			MemoryStream stream = new MemoryStream();
			BinaryWriter w = new BinaryWriter(stream);
			w.Write((short)0x4C49); w.Write((short)0x101); w.Write((short)_Count); w.Write((short)_Count);
			w.Write((short)4); w.Write((short)Size); w.Write((short)Size); w.Write(-1); w.Write((short)0x18);
			for (int i = 0; i < 4; i++) w.Write((short)-1);
			w.Write((short)0x4D42); w.Write(54); w.Write(0); w.Write(54);
			w.Write(40); w.Write(4 * Size); w.Write(rows * Size); w.Write((short)1); w.Write((short)24);
			w.Write(0); w.Write(bits); w.Write(new byte[16]);
			for (int i = 0; i < bits; i++) w.Write((byte)0xFF);
			MemoryStream coded = new MemoryStream();
			coded.Write(new byte[] { (byte)'M', (byte)'S', (byte)'F', (byte)'t' }, 0, 4);
			byte[] plain = stream.ToArray();
			for (int i = 0; i < plain.Length; )
			{
				int run = 1;
				while (run < 255 && i + run < plain.Length && plain[i + run] == plain[i]) run++;
				coded.WriteByte((byte)run);
				coded.WriteByte(plain[i]);
				i += run;
			}
			info.SetType(typeof(ImageListStreamer));
			info.AddValue("Data", coded.ToArray());
		}
	}
}

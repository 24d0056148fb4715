using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace CalnoDor.BOF
{
	/// <summary>
	/// Reads a DSA public key and verifies DSA (SHA-1) signatures with it.
	/// </summary>
	public class DSASignatureHelper
	{
		/// <summary>
		/// Reads a key written as XML-serialized DSAParameters.
		/// </summary>
		public static DSAParameters DeserializeKey(Stream keyStream)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(DSAParameters));
			return (DSAParameters)serializer.Deserialize(keyStream);
		}

		/// <summary>
		/// True when base64Signature is the signature of the UTF-8 bytes of data under key.
		/// </summary>
		public static bool VerifyData(string data, string base64Signature, DSAParameters key)
		{
			using (DSACryptoServiceProvider dsa = new DSACryptoServiceProvider())
			{
				dsa.ImportParameters(key);
				return dsa.VerifyData(Encoding.UTF8.GetBytes(data), Convert.FromBase64String(base64Signature));
			}
		}
	}
}

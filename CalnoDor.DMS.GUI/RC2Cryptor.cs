using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// RC2 encryption of the strings the data-source file stores. The 128-bit key is the MD5 hash
	/// of the key string the caller passes; each encrypted string starts with its own random IV
	/// and the whole is written as Base64.
	/// </summary>
	public class RC2Cryptor
	{
		public static string EncryptString(string text, string key)
		{
			using(RC2 rc2 = CreateRC2(key))
			{
				rc2.GenerateIV();
				MemoryStream ms = new MemoryStream();
				ms.Write(rc2.IV, 0, rc2.IV.Length);
				using(CryptoStream cs = new CryptoStream(ms, rc2.CreateEncryptor(), CryptoStreamMode.Write))
				{
					byte[] data = Encoding.UTF8.GetBytes(text);
					cs.Write(data, 0, data.Length);
				}
				return Convert.ToBase64String(ms.ToArray());
			}
		}

		/// <summary>
		/// A string encrypted with another key, or no encrypted string at all, throws a
		/// CryptographicException or FormatException.
		/// </summary>
		public static string DecryptString(string encryptedText, string key)
		{
			byte[] data = Convert.FromBase64String(encryptedText);
			using(RC2 rc2 = CreateRC2(key))
			{
				byte[] iv = new byte[rc2.BlockSize / 8];
				Array.Copy(data, iv, iv.Length);
				rc2.IV = iv;
				using(ICryptoTransform decryptor = rc2.CreateDecryptor())
				{
					return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
				}
			}
		}

		private static RC2 CreateRC2(string key)
		{
			RC2 rc2 = RC2.Create();
			using(MD5 md5 = MD5.Create())
			{
				rc2.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
			}
			return rc2;
		}
	}
}

// Stand-in for the outside XCrypt library (XCrypt.XCryptEngine), which can't be had here.
// Only the members VMEncryptKey calls, doing real DES with System.Security.Cryptography.DES.
using System;
using System.Security.Cryptography;
using System.Text;

namespace XCrypt
{
	public class XCryptEngine
	{
		public enum AlgorithmType
		{
			atDES
		}

		private SymmetricAlgorithm algorithm;
		private string key = "";

		public bool InitializeEngine(AlgorithmType type)
		{
			algorithm = DES.Create();
			algorithm.Mode = CipherMode.CBC;
			algorithm.Padding = PaddingMode.Zeros;
			return true;
		}

		/// <summary>
		/// The DES key and IV are the two halves of the MD5 of this text.
		/// </summary>
		public string Key
		{
			set { key = value == null ? "" : value; }
		}

		private byte[] Transform(byte[] data, bool encrypt)
		{
			byte[] hash;
			using (MD5 md5 = MD5.Create())
				hash = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
			byte[] k = new byte[8], iv = new byte[8];
			Array.Copy(hash, 0, k, 0, 8);
			Array.Copy(hash, 8, iv, 0, 8);
			ICryptoTransform t = encrypt ? algorithm.CreateEncryptor(k, iv) : algorithm.CreateDecryptor(k, iv);
			return t.TransformFinalBlock(data, 0, data.Length);
		}

		/// <summary>
		/// Encrypts the text and returns it as Base64.
		/// </summary>
		public string Encrypt(string text)
		{
			return Convert.ToBase64String(Transform(Encoding.UTF8.GetBytes(text), true));
		}

		/// <summary>
		/// Decrypts Base64 text made by Encrypt.
		/// </summary>
		public string Decrypt(string text)
		{
			return Encoding.UTF8.GetString(Decrypt(text, false)).TrimEnd('\0');
		}

		/// <summary>
		/// Decrypts Base64 text made by Encrypt and returns the bytes with their zero padding.
		/// </summary>
		public byte[] Decrypt(string text, bool unused)
		{
			return Transform(Convert.FromBase64String(text), false);
		}
	}
}

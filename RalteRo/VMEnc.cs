/*
 * Encrypts and decrypts strings with TripleDES and carries the ciphertext as text by
 * SOAP-serializing the MemoryStream that holds it. Encrypt_String runs the plaintext through a
 * CryptoStream into a 1024-byte buffer, then serializes that stream. Decrypt_String reverses this,
 * but first CheckStreamContent walks the SOAP XML and throws unless the Body holds only a
 * MemoryStream or base64 element with leaf fields of schema or SOAP-encoding types. Both methods
 * build key and IV from the same local strings, so text from one decrypts only with the other.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml;

namespace RalteRo
{
	/// <summary>
	/// key Value를 이용하여 raw String을 TripleDES로 암호화/복호화
	/// </summary>
	public class VMEnc
	{
		protected string Key = "KEY_PLACEHOLDER_";
		protected string IV = "IV_PLACEHOLDER__";

		public VMEnc()
		{
		}

		public string Encrypt_String(string str)
		{
			string keyString = "KEY_PLACEHOLDER_24_CHARS";
			string ivString = "IV_PLACEHOLDER_23_CHARS";
			byte[] Key = GetKeyByteArray(keyString);
			byte[] IV = GetKeyByteArray(ivString);
			// Both ends use the default encoding, so encryption and decryption must run under the
			// same system code page.
			byte[] buf = System.Text.Encoding.Default.GetBytes(str);
			MemoryStream strm = new MemoryStream(buf);

			byte[] bBlock = new byte[1024];
			long total = 0;
			long strmLen = strm.Length;
			int count;

			//provider 생성
			TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider();
			CryptoStream cstream = null;

			// The output stream wraps bBlock at a fixed 1024-byte capacity and cannot grow;
			// SetLength(0) makes it start empty.
			MemoryStream memstrm = new MemoryStream(bBlock, 0, 1024, true, true);
			memstrm.SetLength(0);
			cstream = new CryptoStream(memstrm, provider.CreateEncryptor(Key, IV), CryptoStreamMode.Write);
			// Copies until the byte total reaches the input length; empty input still makes one
			// zero-length write.
			do {
				count = strm.Read(bBlock, 0, 1024);
				cstream.Write(bBlock, 0, count);
				total = total + long.Parse(count.ToString());
			} while (!(total >= strmLen));
			// Closing the CryptoStream flushes the final padded block into memstrm.
			cstream.Close();
			strm.Close();
			memstrm.Close();

			IFormatter formatter = new SoapFormatter();
			MemoryStream memstrm2 = new MemoryStream();
			// The MemoryStream object itself is serialized, which is why Decrypt_String casts the
			// deserialized root back to MemoryStream.
			formatter.Serialize(memstrm2, memstrm);
			memstrm2.Close();
			return System.Text.Encoding.Default.GetString(memstrm2.ToArray());
		}

		public string Decrypt_String(string str)
		{
			string keyString = "KEY_PLACEHOLDER_24_CHARS";
			string ivString = "IV_PLACEHOLDER_23_CHARS";

			byte[] Key = GetKeyByteArray(keyString);
			byte[] IV = GetKeyByteArray(ivString);

			// The text is checked before SoapFormatter sees it, so other types are rejected before
			// any object is created.
			CheckStreamContent(str);
			byte[] buf = System.Text.Encoding.Default.GetBytes(str);
			MemoryStream strm = new MemoryStream(buf);
			IFormatter formatter = new SoapFormatter();
			// The cast throws InvalidCastException if the root is not a MemoryStream.
			MemoryStream strm2 = (MemoryStream)formatter.Deserialize(strm);
			strm.Close();

			MemoryStream OutStrm = new MemoryStream(strm2.ToArray());
			strm2.Close();

			byte[] bBlock = new byte[1024];
			long total = 0;
			long strmLen = OutStrm.Length;
			int count;

			TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider();
			CryptoStream cstream = null;

			MemoryStream memstrm = new MemoryStream(bBlock, 0, 1024, true, true);
			memstrm.SetLength(0);
			cstream = new CryptoStream(memstrm, provider.CreateDecryptor(Key, IV), CryptoStreamMode.Write);
			do {
				count = OutStrm.Read(bBlock, 0, 1024);
				cstream.Write(bBlock, 0, count);
				total = total + long.Parse(count.ToString());
			} while (!(total >= strmLen));
			cstream.Close();
			OutStrm.Close();
			memstrm.Close();
			// MemoryStream.ToArray still works after Close and returns the decrypted bytes
			// written.
			return System.Text.Encoding.Default.GetString(memstrm.ToArray());
		}

		/// <summary>
		/// SOAP 문서가 MemoryStream과 byte 배열만 담고 있는지 확인
		/// </summary>
		private static void CheckStreamContent(string str)
		{
			const string soapEnvNs = "http://schemas.xmlsoap.org/soap/envelope/";
			const string soapEncNs = "http://schemas.xmlsoap.org/soap/encoding/";
			const string clrIoNs = "http://schemas.microsoft.com/clr/ns/System.IO";

			XmlReaderSettings settings = new XmlReaderSettings();
			// DTDs are prohibited and the resolvers are null, so parsing fetches no external
			// entities.
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			using (XmlReader reader = XmlReader.Create(new StringReader(str), settings)) {
				doc.Load(reader);
			}
			// Elements under any envelope child other than Body are rejected; inside Body, each
			// element must be a System.IO MemoryStream or a SOAP-encoded base64.
			foreach (XmlNode part in doc.DocumentElement.ChildNodes) {
				if (!(part is XmlElement)) continue;
				bool isBody = part.NamespaceURI == soapEnvNs && part.LocalName == "Body";
				foreach (XmlNode obj in part.ChildNodes) {
					XmlElement el = obj as XmlElement;
					if (el == null) continue;
					if (!isBody || !((el.NamespaceURI == clrIoNs && el.LocalName == "MemoryStream") || (el.NamespaceURI == soapEncNs && el.LocalName == "base64"))) {
						throw new SerializationException("Unexpected type in license data.");
					}
					CheckSoapType(el, soapEncNs);
					foreach (XmlNode member in el.ChildNodes) {
						XmlElement field = member as XmlElement;
						if (field == null) continue;
						// A field with child elements would describe a nested object, so only leaf
						// fields are accepted.
						if (field.SelectSingleNode("*") != null) {
							throw new SerializationException("Unexpected type in license data.");
						}
						CheckSoapType(field, soapEncNs);
					}
				}
			}
		}

		private static void CheckSoapType(XmlElement el, string soapEncNs)
		{
			// A missing xsi:type yields an empty string and passes; an unprefixed type resolves
			// against the default namespace, and xsd:int passes when xsd is bound to XMLSchema.
			string type = el.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance");
			if (type.Length == 0) return;
			int idx = type.IndexOf(':');
			string ns = el.GetNamespaceOfPrefix(idx < 0 ? "" : type.Substring(0, idx));
			if (ns != "http://www.w3.org/2001/XMLSchema" && ns != soapEncNs) {
				throw new SerializationException("Unexpected type in license data.");
			}
		}

		/// <summary>
		/// string 타입을 Byte[]타입으로 변환
		/// </summary>
		private byte[] GetKeyByteArray(string str)
		{
			// Pads with spaces to at least 16 characters before encoding; the first array is
			// replaced, and longer strings keep their full length.
			byte[] ret = new byte[16];
			str = str.PadRight(16);
			ret = System.Text.Encoding.Default.GetBytes(str);
			return ret;
		}
		
	}
}

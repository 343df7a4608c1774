/*
 * Holds a host key's fingerprint and key text, prebuilding an OpenSSH one-line form and an SSH2
 * armored form; handlers may set Accept, which the caller copies back.
 */
using System;
    
namespace Garmeto.Protocols
{
	public class FingerPrintArgs : System.EventArgs
	{
		public byte[] FingerPrint;
		public bool Accept;
		public string PublicKeyOpenSSH;
		public string PublicKeySSH;
		internal string m_Key;
		internal bool m_IsRsa;

		internal FingerPrintArgs (ref byte[] rFingerPrint, string Key, bool IsRsa)
		{
			FingerPrint = rFingerPrint;
			Accept = true;

			m_Key = Key;
			m_IsRsa = IsRsa;

			if (IsRsa)
			{
				PublicKeyOpenSSH = "ssh-rsa " + Key;
			}
			else
			{
				PublicKeyOpenSSH = "ssh-dss " + Key;
			}

			PublicKeySSH = "---- BEGIN SSH2 PUBLIC KEY ----\r\n";
			String restKey = Key;
			// Wraps Key into lines of at most 70 characters, each ended by CRLF; a 150-character
			// key gives lines of 70, 70 and 10, and an empty key leaves only the header and
			// footer.
			while (restKey.Length > 0)
			{
				string lineKey = restKey;
				if (lineKey.Length > 70)
				{
					lineKey = restKey.Substring(0, 70);
					restKey = restKey.Substring(70);
				}
				else
				{
					restKey = "";
				}
				PublicKeySSH += lineKey;
				PublicKeySSH += "\r\n";
			}
			PublicKeySSH += "---- END SSH2 PUBLIC KEY ----";
		}
	}
}

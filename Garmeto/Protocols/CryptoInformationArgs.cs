/*
 * Carries the negotiated protocol, remote name, SCcipher and CScipher names and key text to
 * handlers; after handlers run, the caller reads Accept back.
 */
using System;
    
namespace Garmeto.Protocols
{
	public class CryptoInformationArgs : System.EventArgs
	{
		internal string m_Protocol;
		internal string m_RemoteName;
		internal string m_SCcipher;
		internal string m_CScipher;
		internal string m_Keys;
		internal bool Accept;

		internal CryptoInformationArgs(string Protocol, string RemoteName, string SCcipher, string CScipher, string Keys)
		{
			m_Protocol = Protocol;
			m_RemoteName = RemoteName;
			m_SCcipher = SCcipher;
			m_CScipher = CScipher;
			m_Keys = Keys;
			// Accept starts true, so it stays true when no handler changes it.
			Accept = true;
		}

		internal string Protocol
		{
			get
			{
				return m_Protocol;
			}
		}

		internal string RemoteName
		{
			get
			{
				return m_RemoteName;
			}
		}

		internal string SCcipher
		{
			get
			{
				return m_SCcipher;
			}
		}

		internal string CScipher
		{
			get
			{
				return m_CScipher;
			}
		}

		internal string Keys
		{
			get
			{
				return m_Keys;
			}
		}
	}
}

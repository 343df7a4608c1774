using System.Security.Cryptography;

namespace Garmeto.Security.Cryptography
{
	/// <summary>
	/// Summary description for HMAC.
	/// </summary>
	class MacSHA1 : SSH2Mac
	{
		public MacSHA1()
		{
			// 20 bytes equals the SHA-1 digest length.
			base.KeyLen = 20;
			base.Hash = new SHA1CryptoServiceProvider();
		}
	}
}

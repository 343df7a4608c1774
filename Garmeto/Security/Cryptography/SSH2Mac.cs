using System.Security.Cryptography;

namespace Garmeto.Security.Cryptography
{
	/// <summary>
	/// Base of the SSH2 message authentication codes: the key length and the hash a MAC uses.
	/// </summary>
	abstract class SSH2Mac
	{
		internal int KeyLen;
		internal HashAlgorithm Hash;
	}
}

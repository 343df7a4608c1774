/*
 * Lists proxy kinds with explicit numbers; Socks4a takes 5, after Relay.
 */
#pragma warning disable 1591

namespace Garmeto.Net.Sockets
{
	internal enum ProxyTypes
	{
		ProxyNone = 0,
		ProxySocks4 = 1,
		ProxySocks5 = 2,
		ProxyWEBStandard = 3,
		ProxyRelay = 4,
		ProxySocks4a = 5
	}

}

#pragma warning disable 1591

namespace Garmeto.Net.Sockets
{
	/// <summary>
	/// Tunnel States
    /// <para>
	/// Possible states of a tunnel.
    /// </para>
	/// </summary>
	internal enum States
	{
		/// <summary>
		/// Listed in the order a tunnel moves through while connecting; Connected is last.
		/// </summary>
		NotConnected = 0,
		Connecting = 1,
		SendingAuth = 2,
		SendingRequest = 3,
        Connected = 4
	}

}

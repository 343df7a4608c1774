using System;

namespace Garmeto.Console
{
	/// <summary>
	/// The session protocol of a console.
	/// </summary>
	public enum EProtocol
	{
		Telnet,
		Ssh2,
		Raw
	}

} //namespace

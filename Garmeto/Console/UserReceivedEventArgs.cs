using System;

namespace Garmeto.Console
{
	/// <summary>
	/// Carries the data a console received from its session.
	/// </summary>
	internal class UserReceivedEventArgs : EventArgs
	{
		public byte[] Data;
	}

} //namespace

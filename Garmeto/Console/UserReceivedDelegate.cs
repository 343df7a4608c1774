using System;


namespace Garmeto.Console
{
	/// <summary> 
	/// Defines a delegate for the event called when users received data.
	/// </summary>
	internal delegate void UserReceivedDelegate(object sender, UserReceivedEventArgs e);

} //namespace

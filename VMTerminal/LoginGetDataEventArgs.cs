/*
 * Event data holding a received byte array by reference, not copied.
 */
using System;

namespace VMTerminal
{
	internal class LoginGetDataEventArgs:EventArgs
	{
		private byte[] _data;
		internal byte[] ReceiveData{ 
			get{return _data;}
			set{ _data=value;}
		}
	}
}

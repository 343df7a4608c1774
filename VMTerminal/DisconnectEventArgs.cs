/*
 * Event data carrying one integer console index, zero until set.
 */
using System;

namespace VMTerminal
{	
	public class DisconnectEventArgs : EventArgs
	{
		private int _index;
		public int ConsoleIndex{
			get{return _index;}
			set{_index=value;}
		}
	}
}

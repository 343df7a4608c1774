/*
 * Event data carrying a login ID and a password, both null until set.
 */
using System;

namespace VMTerminal
{
	internal class ConnectLoginEventArgs:EventArgs
	{
		private string login_id;
		private string password;
		internal string LoginID{
			get{return login_id;}
			set{login_id=value;}
		}
		internal string Password{
			get{return password;}
			set{password=value;}
		}
	}
}

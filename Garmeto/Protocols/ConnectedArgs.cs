/*
 * Carries the exception, if any, from a connection attempt to connected-event handlers.
 */
using System;
    
namespace Garmeto.Protocols
{
	public class ConnectedArgs : System.EventArgs
	{
		private Exception m_Error;
		internal ConnectedArgs (Exception e)
		{
			m_Error = e; 
		}
		internal Exception Error
		{ 
			get  
			{ 
				return m_Error; 
			} 
		}
	}
}

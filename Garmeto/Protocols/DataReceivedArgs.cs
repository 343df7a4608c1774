/*
 * Carries the number of bytes reported by a data-received notification to event handlers.
 */
using System;
    
namespace Garmeto.Protocols
{
	public class DataReceivedArgs : System.EventArgs
	{
		private int m_BytesCount;
		internal DataReceivedArgs (int BytesCount)
		{
			m_BytesCount = BytesCount;
		}
		internal int BytesCount
		{ 
			get  
			{ 
				return m_BytesCount; 
			} 
		}
	}
}

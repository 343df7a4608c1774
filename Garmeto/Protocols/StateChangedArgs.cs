/*
 * Carries the new and previous connection states to state-change handlers; the fields are internal
 * so a derived class can recast them directly.
 */
using System;
    
namespace Garmeto.Protocols
{
	public class StateChangedArgs : System.EventArgs
	{
		internal SSH.States m_State;
		internal SSH.States m_OldState;
		internal StateChangedArgs (SSH.States NewState,SSH.States OldState)
		{
			m_State = NewState;
			m_OldState = OldState;
		}
		internal SSH.States NewState
		{ 
			get  
			{ 
				return m_State; 
			} 
		}
		internal SSH.States OldState
		{ 
			get  
			{ 
				return m_OldState; 
			} 
		}
	}
}

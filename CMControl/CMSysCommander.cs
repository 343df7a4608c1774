using System;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;

namespace CMControl
{
	/// <summary>
	/// 외부 Command 를 숨겨진 창으로 실행한다.
	/// </summary>
	internal class CMSysCommander
	{
		Thread CommandThread ; // Command 를 실행하는 Thread
		
		string cmd   ;
		internal string Command    
		{
			get { return cmd; }
			set { this.cmd = value;  }
		}

		string param ;
		internal string Parameter    
		{
			get { return param; }
			set { this.param = value;  }
		}
		
		public CMSysCommander()
		{
		}

		/// <summary>
		/// Thread 를 Start 하여 Command를 실행한다.
		/// </summary>
		internal void SetCommander()
		{
			// Fire-and-forget: the thread only starts the process and never waits, so no result or
			// error reaches the caller.
			CommandThread = new Thread(new ThreadStart(ExecuteCommander));
			CommandThread.Start();
			// Set after Start, so the thread is briefly a foreground thread.
			CommandThread.IsBackground = true;
		}

		/// <summary>
		/// Command를 실행한다.
		/// </summary>
		private void ExecuteCommander()
		{
			try
			{
				ProcessStartInfo pi = new ProcessStartInfo();
				
				pi.FileName = Command;
				pi.Arguments = Parameter;
				
                pi.CreateNoWindow = true;
                pi.WindowStyle = ProcessWindowStyle.Hidden;

				// With the default shell execute, a document or URL as Command also opens; any
				// failure is swallowed.
				Process.Start(pi);								
			}
			catch (Exception)
			{
			}
		}	
		
		/// <summary>
		/// Command를 실행한다.
		/// </summary>
		public string ExecuteCommanderEx()
		{
            Process proc;
			try
			{
                proc = new Process();
                ProcessStartInfo pi = new ProcessStartInfo(Command, Parameter);
								
                pi.UseShellExecute = false;
				pi.CreateNoWindow = true;
                pi.WindowStyle   = ProcessWindowStyle.Hidden;
                pi.RedirectStandardOutput = true;
			
                proc.StartInfo = pi;
                
                // The output is read and dropped as it comes, so a command that writes more than the
                // pipe buffer does not block on it.
                proc.Start();
                proc.BeginOutputReadLine();
				
				// Waits at most 10000 ms (10 seconds), then kills the process and returns "error".
				if( proc.WaitForExit(10000) == false ){ proc.Kill(); proc.Close(); return "error";}
				
                proc.Close();

                return "OK";
            }
			catch (Exception)
			{
			}

            // Reached when starting, waiting or killing throws.
            return "error";            
		}	
	}
}

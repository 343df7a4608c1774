using System;

namespace VMTerminal
{
	/// <summary>
	/// Switches a clustered device over to its other side: logs into the cluster switch by Telnet
	/// and changes which of the two switch ports is on, with the device's /bin/portset commands.
	/// </summary>
	internal class VMClusterControl
	{
		// a shell prompt, or a login prompt shown again after a refused password
		private const string PROMPT = "regex:[#$>:] ?$";

		private bool m_bBlocking;
		private string m_OnPort = "";

		/// <param name="bBlocking">Blocking mode of the session component</param>
		internal VMClusterControl(bool bBlocking)
		{
			m_bBlocking = bBlocking;
		}

		/// <summary>
		/// The switch port that is on after the last successful Switch; "" before and after a failure.
		/// </summary>
		internal string OnPort
		{
			get { return m_OnPort; }
		}

		/// <param name="offPort">the switch port that is off now: the side to bring up</param>
		/// <param name="onPort">the switch port that is on now: the side that stopped answering</param>
		/// <param name="isupOffLineStart">true: the off-line side's port is left as it is (not switched off)</param>
		internal bool Switch(string id, string pwd, string ip, int port, string offPort, string onPort, bool isupOffLineStart)
		{
			m_OnPort = "";
			Garmeto.Client.SSH ssh = new Garmeto.Client.SSH();
			ssh.Protocol = Garmeto.Client.SSH.SupportedProtocols.Telnet;
			ssh.Hostname = ip;
			ssh.Port = port;
			ssh.Blocking = m_bBlocking;
			ssh.Timeout = 10;
			try
			{
				ssh.Connect();
				if (ssh.State != Garmeto.Client.SSH.States.Connected || ssh.WaitFor("ogin:") == "")
					return false;
				ssh.Send(id + "\r");
				if (ssh.WaitFor("assword:") == "")
					return false;
				ssh.Send(pwd + "\r");
				if (!IsShellPrompt(ssh.WaitFor(PROMPT)))
					return false;
				// switches the port of the side that stopped answering off
				if (!isupOffLineStart && !IsShellPrompt(ssh.Execute("/bin/portset off " + onPort, PROMPT)))
					return false;
				// switches the port of the other side on
				if (!IsShellPrompt(ssh.Execute("/bin/portset on " + offPort, PROMPT)))
					return false;
				m_OnPort = offPort;
				return true;
			}
			finally
			{
				ssh.Disconnect();
			}
		}

		private static bool IsShellPrompt(string s)
		{
			s = s.TrimEnd();
			return s != "" && !s.EndsWith(":");
		}
	}
}

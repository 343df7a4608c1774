using System;
using System.Net.NetworkInformation;

namespace CMControl.Library
{
	/// <summary>
	/// ICMP echo to check whether a device answers.
	/// </summary>
	public class CMPing
	{
		private Ping mPing;

		public void Open()
		{
			mPing = new Ping();
		}

		/// <summary>
		/// Sends one echo request; true when the reply comes within the timeout. A name that does
		/// not resolve or a network error counts as no reply.
		/// </summary>
		public bool Send(string host, TimeSpan timeout)
		{
			try
			{
				PingReply reply = mPing.Send(host, (int) timeout.TotalMilliseconds);
				return reply.Status == IPStatus.Success;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void Close()
		{
			mPing.Dispose();
			mPing = null;
		}
	}
}

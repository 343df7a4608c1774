using System;
using System.Drawing;

namespace Garmeto.Console
{
	/// <summary>
	/// Settings of one console, read when it starts.
	/// </summary>
	public class Config
	{
		/// <summary>
		/// true: resizing the window changes the rows and columns and tells the server;
		/// false: the screen stays at its size.
		/// </summary>
		public bool SendResize = true;
		public string FontName = "Courier New";
		public int FontSize = 9;
		public Color FontForeColor = Color.White;
		public Color FontBackColor = Color.Black;
		/// <summary>
		/// Milliseconds to wait for the connection (rounded up to whole seconds).
		/// </summary>
		public int TimeOut = 30000;
	}

} //namespace

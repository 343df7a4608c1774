using System;
using System.Runtime.InteropServices;

namespace CMControl.Library
{
	/// <summary>
	/// The comctl32 image list drag calls that draw a tree node's image while it is dragged.
	/// </summary>
	public class CMDragHelper
	{
		[DllImport("comctl32.dll")]
		public static extern bool ImageList_BeginDrag(IntPtr himlTrack, int iTrack, int dxHotspot, int dyHotspot);

		[DllImport("comctl32.dll")]
		public static extern void ImageList_EndDrag();

		[DllImport("comctl32.dll")]
		public static extern bool ImageList_DragMove(int x, int y);

		[DllImport("comctl32.dll")]
		public static extern bool ImageList_DragShowNolock(bool fShow);

		[DllImport("comctl32.dll")]
		public static extern bool ImageList_DragEnter(IntPtr hwndLock, int x, int y);

		[DllImport("comctl32.dll")]
		public static extern bool ImageList_DragLeave(IntPtr hwndLock);
	}
}

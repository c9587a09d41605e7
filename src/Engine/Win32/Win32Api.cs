using System;
using System.Runtime.InteropServices;

namespace ZaltaRio.IRCil.Engine.Win32
{
	public enum SoundType
	{
		MB_OK = 0,
		Asterisk = 0x40
	}

	public enum ScrollBarType
	{
		Vertical = 1
	}

	[StructLayout(LayoutKind.Sequential)]
	public class POINT
	{
		public int x;
		public int y;

		public POINT(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct FLASHWINFO
	{
		public uint cbSize;
		public IntPtr hwnd;
		public uint dwFlags;
		public uint uCount;
		public uint dwTimeout;
	}

	/// <summary>
	/// The Windows calls the chat windows make (off Windows, stubs/user32 stands in for user32.dll).
	/// </summary>
	public class Win32Api
	{
		[DllImport("user32.dll")]
		public static extern bool MessageBeep(SoundType type);

		[DllImport("user32.dll")]
		public static extern bool GetScrollRange(IntPtr hWnd, int nBar, out int lpMinPos, out int lpMaxPos);

		/// <summary>
		/// With 0x04DE (EM_SETSCROLLPOS) lParam is a pointer to a POINT.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, POINT lParam);

		[DllImport("user32.dll")]
		public static extern bool FlashWindowEx(ref FLASHWINFO pwfi);
	}
}

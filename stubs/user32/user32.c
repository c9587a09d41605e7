/*
 * Plain stand-in for Windows' user32.dll, which doesn't exist off Windows.
 * Only the four functions IRCil .Net calls (ZaltaRio.IRCil.Engine.Win32.Win32Api).
 * They do nothing and report success; there is no window manager to beep, flash or scroll.
 * Built by src/IRCil.csproj as libuser32.so, which Mono finds for DllImport("user32.dll").
 */
int MessageBeep(unsigned int type)
{
	return 1;
}

int GetScrollRange(void *hWnd, int nBar, int *lpMinPos, int *lpMaxPos)
{
	*lpMinPos = 0;
	*lpMaxPos = 0;
	return 1;
}

int SendMessage(void *hWnd, int msg, int wParam, void *lParam)
{
	return 0;
}

int FlashWindowEx(void *pfwi)
{
	return 1;
}

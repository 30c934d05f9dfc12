/* A plain stand-in for Windows' user32 on this machine: a desktop without that window. No window is found, nothing is set. */
#include <stdint.h>

intptr_t FindWindow(const void *className, const void *windowName)
{
	return 0;
}

int SetWindowText(intptr_t hwnd, const void *text)
{
	return 0;
}

int SetWindowPos(intptr_t hwnd, int insertAfter, int x, int y, int cx, int cy, int flags)
{
	return 0;
}

intptr_t GetActiveWindow(void)
{
	return 0;
}

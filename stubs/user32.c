/*
 * Stand-in for the two calls of the Windows window system (user32.dll) that DoTaskMain makes when its
 * header is pressed to drag the window: ReleaseCapture and SendMessage. Built as libuser32.so, which
 * Mono loads for [DllImport("user32.dll")]. Both calls return and do nothing: the window is not moved.
 */
#include <stdint.h>

int ReleaseCapture(void)
{
    return 1;
}

int SendMessage(intptr_t hWnd, int msg, int wParam, int lParam)
{
    return 0;
}

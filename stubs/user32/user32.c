/* Plain stand-in for the Windows user32.dll under Mono. QPlayer declares these functions with
   DllImport("user32.dll"); its build compiles this file into libuser32.so beside QPlayer.exe, where Mono
   finds it. Each function gives the "nothing there" answer: no window found, key up, call accepted. */
#include <stdint.h>

int SystemParametersInfo(unsigned action, unsigned uiParam, void *pvParam, unsigned winIni) { return 1; }
short GetAsyncKeyState(int key) { return 0; }
int BringWindowToTop(void *window) { return 1; }
int SetForegroundWindow(void *window) { return 1; }
int ShowWindow(void *window, int command) { return 0; }
int PostMessage(void *window, unsigned message, intptr_t wParam, intptr_t lParam) { return 1; }
intptr_t SendMessage(void *window, unsigned message, intptr_t wParam, void *lParam) { return 0; }
void *FindWindowEx(void *parent, void *childAfter, const void *className, const void *windowName) { return 0; }
unsigned RegisterWindowMessage(const void *name) { return 0; }
int DestroyIcon(void *icon) { return 1; }

/*
 * Stands in for the Windows user32.dll functions the program imports, over X11.
 * Built by ConsoleManager.csproj into libuser32.so beside the exe (Mono's DllImport finds it there).
 *
 * ShowCaret/HideCaret: Windows keeps a hide count per caret; HideCaret raises it, ShowCaret lowers
 * it and the caret shows again at 0. Mono's text boxes draw their own caret, so the count is kept
 * here per window; both fail (return 0) for a handle that is not a window on the display.
 */
#include <X11/Xlib.h>

#define MAX_CARETS 64

static Display *display;
static unsigned long caret_window[MAX_CARETS];
static int caret_hidden[MAX_CARETS];
static int window_error;

static int on_error(Display *d, XErrorEvent *e)
{
	window_error = 1;
	return 0;
}

/* 1 when hwnd is a window on the display */
static int is_window(void *hwnd)
{
	XWindowAttributes attr;
	int (*old)(Display *, XErrorEvent *);
	if (display == NULL)
		display = XOpenDisplay(NULL);
	if (display == NULL || hwnd == NULL)
		return 0;
	window_error = 0;
	old = XSetErrorHandler(on_error);
	XGetWindowAttributes(display, (Window)hwnd, &attr);
	XSync(display, False);
	XSetErrorHandler(old);
	return !window_error;
}

/* the hide count slot of hwnd, made on first use; NULL when the table is full */
static int *hide_count(void *hwnd)
{
	int i, free_slot = -1;
	for (i = 0; i < MAX_CARETS; i++) {
		if (caret_window[i] == (unsigned long)hwnd)
			return &caret_hidden[i];
		if (caret_window[i] == 0 && free_slot < 0)
			free_slot = i;
	}
	if (free_slot < 0)
		return NULL;
	caret_window[free_slot] = (unsigned long)hwnd;
	caret_hidden[free_slot] = 0;
	return &caret_hidden[free_slot];
}

int HideCaret(void *hwnd)
{
	int *count;
	if (!is_window(hwnd) || (count = hide_count(hwnd)) == NULL)
		return 0;
	(*count)++;
	return 1;
}

int ShowCaret(void *hwnd)
{
	int *count;
	if (!is_window(hwnd) || (count = hide_count(hwnd)) == NULL || *count == 0)
		return 0;
	(*count)--;
	return 1;
}

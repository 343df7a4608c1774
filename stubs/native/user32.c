/*
 * Stands in for the Windows user32.dll functions the program imports, over X11.
 * Built by ConsoleManager.csproj into libuser32.so beside the exe (Mono's DllImport finds it there).
 *
 * ShowCaret/HideCaret: Windows keeps a hide count per caret; HideCaret raises it, ShowCaret lowers
 * it and the caret shows again at 0. Mono's text boxes draw their own caret, so the count is kept
 * here per window; both fail (return 0) for a handle that is not a window on the display.
 *
 * FindWindow/SetForegroundWindow: the single-instance check of Program.Main. FindWindow finds a
 * viewable window by its title (lpClassName is not matched) and gives 0 when there is none;
 * SetForegroundWindow raises a window, asks a window manager to activate it and focuses it.
 */
#include <string.h>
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

/* 1 when the title of w (_NET_WM_NAME in UTF-8, else WM_NAME) is name */
static int has_name(Window w, const char *name)
{
	Atom type;
	int format, found = 0;
	unsigned long n, after;
	unsigned char *data = NULL;
	char *wmname = NULL;
	if (XGetWindowProperty(display, w, XInternAtom(display, "_NET_WM_NAME", False), 0, 1024, False,
		XInternAtom(display, "UTF8_STRING", False), &type, &format, &n, &after, &data) == Success && data != NULL) {
		found = strcmp((char *)data, name) == 0;
		XFree(data);
		if (found)
			return 1;
	}
	if (XFetchName(display, w, &wmname) && wmname != NULL) {
		found = strcmp(wmname, name) == 0;
		XFree(wmname);
	}
	return found;
}

/* depth-first search of the viewable windows below parent for the title */
static Window find(Window parent, const char *name)
{
	Window root, up, *kids = NULL, hit = 0;
	unsigned int i, n = 0;
	XWindowAttributes attr;
	if (!XQueryTree(display, parent, &root, &up, &kids, &n))
		return 0;
	for (i = 0; i < n && hit == 0; i++) {
		if (!XGetWindowAttributes(display, kids[i], &attr) || attr.map_state != IsViewable)
			continue;
		hit = has_name(kids[i], name) ? kids[i] : find(kids[i], name);
	}
	if (kids != NULL)
		XFree(kids);
	return hit;
}

int FindWindow(const char *lpClassName, const char *lpWindowName)
{
	Window hit;
	int (*old)(Display *, XErrorEvent *);
	if (display == NULL)
		display = XOpenDisplay(NULL);
	if (display == NULL || lpWindowName == NULL)
		return 0;
	old = XSetErrorHandler(on_error);
	hit = find(DefaultRootWindow(display), lpWindowName);
	XSync(display, False);
	XSetErrorHandler(old);
	return (int)hit;
}

int SetForegroundWindow(int hWnd)
{
	XEvent ev;
	int (*old)(Display *, XErrorEvent *);
	if (!is_window((void *)(unsigned long)hWnd))
		return 0;
	old = XSetErrorHandler(on_error);
	XMapRaised(display, (Window)hWnd);
	memset(&ev, 0, sizeof(ev));
	ev.xclient.type = ClientMessage;
	ev.xclient.window = (Window)hWnd;
	ev.xclient.message_type = XInternAtom(display, "_NET_ACTIVE_WINDOW", False);
	ev.xclient.format = 32;
	ev.xclient.data.l[0] = 1;
	ev.xclient.data.l[1] = CurrentTime;
	XSendEvent(display, DefaultRootWindow(display), False, SubstructureRedirectMask | SubstructureNotifyMask, &ev);
	XSetInputFocus(display, (Window)hWnd, RevertToParent, CurrentTime);
	XSync(display, False);
	XSetErrorHandler(old);
	return 1;
}

/*
 * Stand-in for user32.dll (Windows): FindWindow and SetForegroundWindow over X11, for the
 * single-instance check of Program.Main (a second start finds the first window by its title and
 * brings it to the front). Mono loads it as libuser32.so beside the exe.
 */
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>

static int IgnoreError(Display *dpy, XErrorEvent *e)
{
	return 0;
}

/* Title of a window: _NET_WM_NAME (UTF-8) first, else WM_NAME. */
static int HasName(Display *dpy, Window w, const char *name)
{
	Atom type;
	int format, found = 0;
	unsigned long n, after;
	unsigned char *data = NULL;
	char *wmname = NULL;

	if (XGetWindowProperty(dpy, w, XInternAtom(dpy, "_NET_WM_NAME", False), 0, 1024, False,
		XInternAtom(dpy, "UTF8_STRING", False), &type, &format, &n, &after, &data) == Success && data != NULL)
	{
		found = strcmp((char *)data, name) == 0;
		XFree(data);
		if (found)
			return 1;
	}
	if (XFetchName(dpy, w, &wmname) && wmname != NULL)
	{
		found = strcmp(wmname, name) == 0;
		XFree(wmname);
	}
	return found;
}

/* Depth-first search of the viewable windows below parent for the given title. */
static Window Find(Display *dpy, Window parent, const char *name)
{
	Window root, up, *kids = NULL, hit = 0;
	unsigned int i, n = 0;
	XWindowAttributes attr;

	if (!XQueryTree(dpy, parent, &root, &up, &kids, &n))
		return 0;
	for (i = 0; i < n && hit == 0; i++)
	{
		if (!XGetWindowAttributes(dpy, kids[i], &attr) || attr.map_state != IsViewable)
			continue;
		if (HasName(dpy, kids[i], name))
			hit = kids[i];
		else
			hit = Find(dpy, kids[i], name);
	}
	if (kids != NULL)
		XFree(kids);
	return hit;
}

/* lpClassName is not matched (X11 has no window classes of that kind); 0 when not found. */
int FindWindow(const char *lpClassName, const char *lpWindowName)
{
	Display *dpy;
	Window hit = 0;
	int (*old)(Display *, XErrorEvent *);

	if (lpWindowName == NULL || (dpy = XOpenDisplay(NULL)) == NULL)
		return 0;
	old = XSetErrorHandler(IgnoreError);
	hit = Find(dpy, DefaultRootWindow(dpy), lpWindowName);
	XSync(dpy, False);
	XSetErrorHandler(old);
	XCloseDisplay(dpy);
	return (int)hit;
}

/* Raises the window, asks a window manager to activate it, and gives it the input focus. */
int SetForegroundWindow(int hWnd)
{
	Display *dpy;
	XEvent ev;
	int (*old)(Display *, XErrorEvent *);

	if (hWnd == 0 || (dpy = XOpenDisplay(NULL)) == NULL)
		return 0;
	old = XSetErrorHandler(IgnoreError);
	XMapRaised(dpy, (Window)hWnd);
	memset(&ev, 0, sizeof(ev));
	ev.xclient.type = ClientMessage;
	ev.xclient.window = (Window)hWnd;
	ev.xclient.message_type = XInternAtom(dpy, "_NET_ACTIVE_WINDOW", False);
	ev.xclient.format = 32;
	ev.xclient.data.l[0] = 1;
	ev.xclient.data.l[1] = CurrentTime;
	XSendEvent(dpy, DefaultRootWindow(dpy), False, SubstructureRedirectMask | SubstructureNotifyMask, &ev);
	XSetInputFocus(dpy, (Window)hWnd, RevertToParent, CurrentTime);
	XSync(dpy, False);
	XSetErrorHandler(old);
	XCloseDisplay(dpy);
	return 1;
}

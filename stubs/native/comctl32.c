/*
 * Stand-in for comctl32.dll's image list drag calls (ImageList_BeginDrag, ImageList_EndDrag,
 * ImageList_DragMove, ImageList_DragShowNolock, ImageList_DragEnter, ImageList_DragLeave),
 * which on Windows draw the dragged image. Here nothing is drawn: the calls keep the drag
 * state and answer as comctl32 does, so a drag can begin and the drop itself works.
 */

static int dragging;      /* a drag began and has not ended */
static int hotspot_x, hotspot_y;
static int pos_x, pos_y;  /* last position given, relative to the lock window */
static int shown;         /* the drag image would be visible */
static void *lock_wnd;    /* window the image is locked to (DragEnter) */

int ImageList_BeginDrag(void *himl, int index, int dx, int dy)
{
	if (himl == 0 || index < 0)
		return 0;
	dragging = 1;
	hotspot_x = dx;
	hotspot_y = dy;
	shown = 0;
	lock_wnd = 0;
	return 1;
}

void ImageList_EndDrag(void)
{
	dragging = 0;
	shown = 0;
	lock_wnd = 0;
}

int ImageList_DragMove(int x, int y)
{
	if (!dragging)
		return 0;
	pos_x = x;
	pos_y = y;
	return 1;
}

int ImageList_DragShowNolock(int show)
{
	if (!dragging)
		return 0;
	shown = show != 0;
	return 1;
}

int ImageList_DragEnter(void *hwnd, int x, int y)
{
	if (!dragging)
		return 0;
	lock_wnd = hwnd;
	pos_x = x;
	pos_y = y;
	shown = 1;
	return 1;
}

int ImageList_DragLeave(void *hwnd)
{
	if (!dragging)
		return 0;
	lock_wnd = 0;
	shown = 0;
	return 1;
}

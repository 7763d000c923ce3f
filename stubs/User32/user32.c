/* Stand-in for the two user32 functions that the logon dialog calls to centre itself over its owner,
 * GetWindow (GW_OWNER only) and GetWindowRect. Mono's Windows Forms draws on X, where a window handle is
 * an X window id, so both answer from the X server. The owner of a top-level window is its
 * WM_TRANSIENT_FOR window, else the top-level window holding the input focus (a modal dialog's owner is
 * the window that was active when it opened), else the root window, the desktop, when X records neither
 * (Mono marks only tool windows as transient, and without a window manager nothing takes the focus).
 * The rectangle is the window's place on the screen.
 * Built as libuser32.so, the name Mono tries for "user32.dll". */
#include <X11/Xlib.h>
#include <X11/Xutil.h>

#define GW_OWNER 4

typedef struct { int left, top, right, bottom; } RECT;

static Display *display;
static int failed;

static int note_error(Display *d, XErrorEvent *e)
{
	failed = 1;
	return 0;
}

/* Runs query on the X server with errors (a bad window id) noted instead of ending the program. */
static int checked(int (*query)(Window, void *), Window window, void *result)
{
	int ok;
	XErrorHandler previous;
	if (display == NULL && (display = XOpenDisplay(NULL)) == NULL)
		return 0;
	previous = XSetErrorHandler(note_error);
	failed = 0;
	ok = query(window, result);
	XSync(display, False);
	XSetErrorHandler(previous);
	return ok && !failed;
}

/* The top-level window (a child of the root) that holds window. */
static Window top_of(Window window)
{
	Window root, parent, *children;
	unsigned int count;
	while (XQueryTree(display, window, &root, &parent, &children, &count))
	{
		if (children != NULL)
			XFree(children);
		if (parent == root || parent == None)
			return window;
		window = parent;
	}
	return None;
}

static int owner_of(Window window, void *result)
{
	Window top = top_of(window), focus;
	int revert;
	if (top == None)
		return 0;
	if (XGetTransientForHint(display, top, (Window *)result) && *(Window *)result != None)
		return 1;
	XGetInputFocus(display, &focus, &revert);
	if (focus != None && focus != PointerRoot && (focus = top_of(focus)) != top && focus != None)
		*(Window *)result = focus;
	else
		*(Window *)result = DefaultRootWindow(display);
	return 1;
}

static int rect_of(Window window, void *result)
{
	RECT *rc = result;
	Window root, child;
	int x, y;
	unsigned int width, height, border, depth;
	if (!XGetGeometry(display, window, &root, &x, &y, &width, &height, &border, &depth)
		|| !XTranslateCoordinates(display, window, root, 0, 0, &x, &y, &child))
		return 0;
	rc->left = x;
	rc->top = y;
	rc->right = x + (int)width;
	rc->bottom = y + (int)height;
	return 1;
}

void *GetWindow(void *handle, unsigned int cmd)
{
	Window owner = None;
	if (cmd != GW_OWNER || handle == NULL || !checked(owner_of, (Window)handle, &owner))
		return NULL;
	return (void *)owner;
}

int GetWindowRect(void *handle, RECT *rc)
{
	RECT found;
	if (handle == NULL || !checked(rect_of, (Window)handle, &found))
		return 0;
	*rc = found;
	return 1;
}

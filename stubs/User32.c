/* Stand-in for the User32.dll functions that PrintControl calls, over Xlib: top-level
   windows are the children of the root window, a window's text is its WM_NAME.
   Mono loads it as libUser32.so for DllImport("User32.dll"). X errors are ignored. */
#include <string.h>
#include <X11/Xlib.h>

typedef int (*CallBackPtr)(int hwnd, int lParam);

static Display *display;

static int IgnoreError(Display *d, XErrorEvent *e)
{
    return 0;
}

static Display *Open(void)
{
    if (display == NULL) display = XOpenDisplay(NULL);
    return display;
}

int EnumWindows(CallBackPtr callPtr, int lParam)
{
    Window root, parent, *children = NULL;
    unsigned int count, i;

    if (Open() == NULL || !XQueryTree(display, DefaultRootWindow(display), &root, &parent, &children, &count))
        return 0;
    for (i = 0; i < count && callPtr((int)children[i], lParam); i++)
        ;
    if (children) XFree(children);
    return 1;
}

int GetWindowText(int hwnd, char *text, int count)
{
    XErrorHandler old;
    char *name = NULL;
    int length = 0;

    if (Open() == NULL || count <= 0) return 0;
    old = XSetErrorHandler(IgnoreError);
    if (XFetchName(display, (Window)hwnd, &name) && name != NULL)
    {
        length = (int)strlen(name);
        if (length >= count) length = count - 1;
        memcpy(text, name, length);
        XFree(name);
    }
    text[length] = '\0';
    XSync(display, False);
    XSetErrorHandler(old);
    return length;
}

int SetForegroundWindow(int hwnd)
{
    XErrorHandler old;

    if (Open() == NULL) return 0;
    old = XSetErrorHandler(IgnoreError);
    XRaiseWindow(display, (Window)hwnd);
    XSync(display, False);
    XSetErrorHandler(old);
    return 1;
}

int SetActiveWindow(int hwnd)
{
    XErrorHandler old;
    Window previous;
    int revert;

    if (Open() == NULL) return 0;
    old = XSetErrorHandler(IgnoreError);
    XGetInputFocus(display, &previous, &revert);
    XSetInputFocus(display, (Window)hwnd, RevertToParent, CurrentTime);
    XSync(display, False);
    XSetErrorHandler(old);
    return (int)previous;
}

/* Stand-in for Windows' user32.dll (no such library off Windows), with the entry points that
 * Win32API (Reader3) declares. The desktop and the work area are the X display's real size
 * (the work area is the window manager's _NET_WORKAREA where one sets it, else the whole
 * screen). The drag and border settings are kept here. Window styles are kept per window and
 * change nothing on screen, and there is no taskbar or other window to find, move or show:
 * the window manager is not rebuilt. Mapped by dllmap in jallelix.BookReader3J.exe.config. */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <stddef.h>

#define SM_CXSCREEN 0
#define SM_CYSCREEN 1
#define SM_CXFULLSCREEN 16
#define SM_CYFULLSCREEN 17
#define SPI_SETBORDER 6
#define SPI_SETDRAGFULLWINDOWS 37
#define SPI_GETDRAGFULLWINDOWS 38
#define SPI_GETWORKAREA 48
#define MAX_LONGS 256

typedef struct { int left, top, right, bottom; } RECT;

static Display *display;
static int drag_full_windows = 1;
static struct { void *hwnd; int index; unsigned int value; } longs[MAX_LONGS];
static int long_count;

/* The root window's size now, and with workarea the part the window manager leaves free. */
static int desktop_rect(RECT *r, int workarea)
{
    Window root, child;
    int x, y;
    unsigned int w, h, bw, depth;
    Atom type, net_workarea;
    int format;
    unsigned long n, after;
    unsigned char *data = NULL;

    if (display == NULL && (display = XOpenDisplay(NULL)) == NULL)
        return 0;
    root = DefaultRootWindow(display);
    XGetGeometry(display, root, &child, &x, &y, &w, &h, &bw, &depth);
    r->left = 0; r->top = 0; r->right = (int)w; r->bottom = (int)h;
    net_workarea = XInternAtom(display, "_NET_WORKAREA", True);
    if (workarea && net_workarea != None
        && XGetWindowProperty(display, root, net_workarea, 0, 4, False, XA_CARDINAL, &type,
                              &format, &n, &after, &data) == Success
        && data != NULL && n >= 4) {
        long *v = (long *)data;
        r->left = (int)v[0]; r->top = (int)v[1];
        r->right = (int)(v[0] + v[2]); r->bottom = (int)(v[1] + v[3]);
    }
    if (data != NULL)
        XFree(data);
    return 1;
}

int GetSystemMetrics(int index)
{
    RECT r;
    if (!desktop_rect(&r, index == SM_CXFULLSCREEN || index == SM_CYFULLSCREEN))
        return 0;
    switch (index) {
    case SM_CXSCREEN: case SM_CXFULLSCREEN: return r.right - r.left;
    case SM_CYSCREEN: case SM_CYFULLSCREEN: return r.bottom - r.top;
    }
    return 0;
}

int SystemParametersInfo(unsigned int action, unsigned int param, void *pv, unsigned int winini)
{
    switch (action) {
    case SPI_GETWORKAREA: return desktop_rect((RECT *)pv, 1);
    case SPI_GETDRAGFULLWINDOWS: *(int *)pv = drag_full_windows; return 1;
    case SPI_SETDRAGFULLWINDOWS: drag_full_windows = param != 0; return 1;
    case SPI_SETBORDER: return 1;
    }
    return 0;
}

unsigned int GetWindowLong(void *hwnd, int index)
{
    int i;
    for (i = 0; i < long_count; i++)
        if (longs[i].hwnd == hwnd && longs[i].index == index)
            return longs[i].value;
    return 0;
}

/* Returns the value before, as Windows does. */
unsigned int SetWindowLong(void *hwnd, int index, unsigned int value)
{
    int i;
    unsigned int old;
    for (i = 0; i < long_count; i++)
        if (longs[i].hwnd == hwnd && longs[i].index == index)
            break;
    if (i == long_count) {
        if (long_count == MAX_LONGS)
            return 0;
        long_count++;
        longs[i].hwnd = hwnd; longs[i].index = index; longs[i].value = 0;
    }
    old = longs[i].value;
    longs[i].value = value;
    return old;
}

int SetWindowPos(void *hwnd, void *after, int x, int y, int width, int height, unsigned int flags)
{
    return 1;
}

int ShowWindow(void *hwnd, int cmd)
{
    return 0;
}

void *FindWindow(const char *class_name, const char *window_name)
{
    return NULL;
}

int GetWindowRect(void *hwnd, RECT *rect)
{
    return 0;
}

int MoveWindow(void *hwnd, int x, int y, int width, int height, int repaint)
{
    return 0;
}

short GetKeyState(int virtual_key)
{
    return 0;
}

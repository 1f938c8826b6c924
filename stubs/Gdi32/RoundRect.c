/*
 * Stand-in for Windows' Gdi32.dll under Mono: the one call the project makes, RoundRect (058's
 * Marquee draws its border with it). Under Mono a Graphics' HDC is the libgdiplus graphics itself,
 * so the rounded rectangle is drawn there as GDI does on a fresh DC: filled with the white brush,
 * outlined with the black pen, the right and bottom edges left out. ElreRia.dll.config maps
 * Gdi32.dll here.
 */
#include <dlfcn.h>

static void *gdip(const char *name)
{
    static void *lib;
    if (!lib)
        lib = dlopen("libgdiplus.so.0", RTLD_LAZY);
    return lib ? dlsym(lib, name) : 0;
}

int RoundRect(void *hdc, int left, int top, int right, int bottom, int width, int height)
{
    int (*releaseDC)(void *, void *) = gdip("GdipReleaseDC");
    int (*getDC)(void *, void **) = gdip("GdipGetDC");
    int (*createPath)(int, void **) = gdip("GdipCreatePath");
    int (*addArc)(void *, float, float, float, float, float, float) = gdip("GdipAddPathArc");
    int (*closeFigure)(void *) = gdip("GdipClosePathFigure");
    int (*createFill)(unsigned, void **) = gdip("GdipCreateSolidFill");
    int (*createPen)(unsigned, float, int, void **) = gdip("GdipCreatePen1");
    int (*fillPath)(void *, void *, void *) = gdip("GdipFillPath");
    int (*drawPath)(void *, void *, void *) = gdip("GdipDrawPath");
    int (*deleteObject)(void *);
    void *path = 0, *brush = 0, *pen = 0, *dc = hdc;
    float x = left, y = top, w = right - left - 1, h = bottom - top - 1, cw = width, ch = height;
    int ok;

    if (!releaseDC || w <= 0 || h <= 0)
        return 0;
    if (cw > w) cw = w;
    if (ch > h) ch = h;
    /* the graphics takes no drawing while its DC is out: hand it back, draw, take it out again */
    releaseDC(hdc, hdc);
    createPath(0, &path);
    addArc(path, x, y, cw, ch, 180, 90);
    addArc(path, x + w - cw, y, cw, ch, 270, 90);
    addArc(path, x + w - cw, y + h - ch, cw, ch, 0, 90);
    addArc(path, x, y + h - ch, cw, ch, 90, 90);
    closeFigure(path);
    createFill(0xFFFFFFFFu, &brush);
    createPen(0xFF000000u, 1, 0, &pen);
    ok = fillPath(hdc, brush, path) == 0 && drawPath(hdc, pen, path) == 0;
    deleteObject = gdip("GdipDeletePen");
    deleteObject(pen);
    deleteObject = gdip("GdipDeleteBrush");
    deleteObject(brush);
    deleteObject = gdip("GdipDeletePath");
    deleteObject(path);
    getDC(hdc, &dc);
    return ok;
}

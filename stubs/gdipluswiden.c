/*
 * Stand-in for GDI+'s GdipWidenPath, which Mono's libgdiplus leaves unimplemented (it logs
 * "NOT IMPLEMENTED" and leaves the path a bare line, so a widened spline encloses nothing).
 * GraphicsPath.Widen reaches this through the MONO_CONFIG that stubs/with-stand-ins writes; every
 * other gdiplus call still goes to libgdiplus. It flattens the path with libgdiplus, then replaces
 * each figure by the outline of a stroke of the pen's width: an open figure by one polygon
 * (flat ends, mitred joins), a closed figure by its outer and inner offset polygons.
 */
#include <dlfcn.h>
#include <math.h>
#include <stdlib.h>

typedef struct { float X, Y; } PointF;

#define PATH_CLOSE_SUBPATH 0x80
#define MITER_LIMIT 10.0f
#define STATUS_OK 0
#define STATUS_GENERIC_ERROR 1
#define STATUS_OUT_OF_MEMORY 3

static int (*flatten_path)(void *, void *, float);
static int (*get_pen_width)(void *, float *);
static int (*get_point_count)(void *, int *);
static int (*get_path_points)(void *, PointF *, int);
static int (*get_path_types)(void *, unsigned char *, int);
static int (*reset_path)(void *);
static int (*add_path_polygon)(void *, const PointF *, int);

static int bind_gdiplus(void)
{
	void *gdiplus;

	if (add_path_polygon)
		return 1;
	gdiplus = dlopen("libgdiplus.so.0", RTLD_LAZY);
	if (!gdiplus)
		return 0;
	flatten_path = (int (*)(void *, void *, float))dlsym(gdiplus, "GdipFlattenPath");
	get_pen_width = (int (*)(void *, float *))dlsym(gdiplus, "GdipGetPenWidth");
	get_point_count = (int (*)(void *, int *))dlsym(gdiplus, "GdipGetPointCount");
	get_path_points = (int (*)(void *, PointF *, int))dlsym(gdiplus, "GdipGetPathPoints");
	get_path_types = (int (*)(void *, unsigned char *, int))dlsym(gdiplus, "GdipGetPathTypes");
	reset_path = (int (*)(void *))dlsym(gdiplus, "GdipResetPath");
	add_path_polygon = (int (*)(void *, const PointF *, int))dlsym(gdiplus, "GdipAddPathPolygon");
	return flatten_path && get_pen_width && get_point_count && get_path_points && get_path_types
	       && reset_path && add_path_polygon;
}

/* Unit normal (to the left) of segment a->b; 0 for a zero-length segment. */
static int normal_of(PointF a, PointF b, PointF *n)
{
	float dx = b.X - a.X, dy = b.Y - a.Y, len = sqrtf(dx * dx + dy * dy);

	if (len == 0)
		return 0;
	n->X = -dy / len;
	n->Y = dx / len;
	return 1;
}

/* The point at vertex i offset by side * half along the mitre of its neighbouring segments. */
static PointF offset_vertex(const PointF *p, int count, int i, int closed, float half)
{
	PointF before, after, m, out = p[i];
	int has_before = 0, has_after = 0;
	float len, cos_half;

	if (i > 0 || closed)
		has_before = normal_of(p[(i + count - 1) % count], p[i], &before);
	if (i < count - 1 || closed)
		has_after = normal_of(p[i], p[(i + 1) % count], &after);
	if (!has_before)
		before = after;
	if (!has_after)
		after = before;
	if (!has_before && !has_after)
		return out;
	m.X = before.X + after.X;
	m.Y = before.Y + after.Y;
	len = sqrtf(m.X * m.X + m.Y * m.Y);
	if (len < 1e-6f) {
		m = before;
		len = 1;
	}
	m.X /= len;
	m.Y /= len;
	cos_half = m.X * before.X + m.Y * before.Y;
	if (cos_half < 1 / MITER_LIMIT)
		cos_half = 1 / MITER_LIMIT;
	out.X += m.X * half / cos_half;
	out.Y += m.Y * half / cos_half;
	return out;
}

/* Drops consecutive repeats; returns the new count. */
static int unique_points(PointF *p, int count)
{
	int i, n = 0;

	for (i = 0; i < count; i++)
		if (n == 0 || p[i].X != p[n - 1].X || p[i].Y != p[n - 1].Y)
			p[n++] = p[i];
	return n;
}

static int add_outline(void *path, PointF *figure, int count, int closed, float half, PointF *outline)
{
	int i, status;

	count = unique_points(figure, count);
	if (closed && count > 1 && figure[0].X == figure[count - 1].X && figure[0].Y == figure[count - 1].Y)
		count--;
	if (count < 2)
		return STATUS_OK;
	if (!closed) {
		for (i = 0; i < count; i++)
			outline[i] = offset_vertex(figure, count, i, 0, half);
		for (i = 0; i < count; i++)
			outline[count + i] = offset_vertex(figure, count, count - 1 - i, 0, -half);
		return add_path_polygon(path, outline, 2 * count);
	}
	for (i = 0; i < count; i++)
		outline[i] = offset_vertex(figure, count, i, 1, half);
	status = add_path_polygon(path, outline, count);
	if (status != STATUS_OK)
		return status;
	for (i = 0; i < count; i++)
		outline[i] = offset_vertex(figure, count, i, 1, -half);
	return add_path_polygon(path, outline, count);
}

int GdipWidenPath(void *path, void *pen, void *matrix, float flatness)
{
	PointF *points = NULL, *outline = NULL;
	unsigned char *types = NULL;
	float width, half;
	int count, start, end, status;

	if (!path || !pen)
		return 2; /* InvalidParameter */
	if (!bind_gdiplus())
		return STATUS_GENERIC_ERROR;
	if ((status = flatten_path(path, matrix, flatness)) != STATUS_OK
	    || (status = get_pen_width(pen, &width)) != STATUS_OK
	    || (status = get_point_count(path, &count)) != STATUS_OK)
		return status;
	if (count == 0)
		return STATUS_OK;
	points = malloc(sizeof(PointF) * count);
	outline = malloc(sizeof(PointF) * count * 2);
	types = malloc(count);
	if (!points || !outline || !types) {
		status = STATUS_OUT_OF_MEMORY;
		goto done;
	}
	if ((status = get_path_points(path, points, count)) != STATUS_OK
	    || (status = get_path_types(path, types, count)) != STATUS_OK
	    || (status = reset_path(path)) != STATUS_OK)
		goto done;
	half = width / 2;
	for (start = 0; start < count && status == STATUS_OK; start = end) {
		for (end = start + 1; end < count && (types[end] & 7) != 0; end++)
			;
		status = add_outline(path, points + start, end - start,
				     (types[end - 1] & PATH_CLOSE_SUBPATH) != 0, half, outline);
	}
done:
	free(points);
	free(outline);
	free(types);
	return status;
}

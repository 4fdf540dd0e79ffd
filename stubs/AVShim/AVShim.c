/*
 * Stand-in for the maker's native scaler AVShim.dll, which Melledor.VideoServer.Utility.ScalarShim imports:
 * ScalarCreate, Scale, ClearImage, ClearImage2 and ScalarClose. Built into libAVShim.so, which Mono loads
 * for DllImport("AVShim.dll") from the program's folder.
 *
 * Images are Melledor.VideoServer.Filters.AvImage, passed by reference:
 *   struct { int32 width, height, format; void *planes[3]; int32 strides[3]; }
 * format is a SharedMemoryFourCC value. RGB24 (B,G,R) and RGB32 (B,G,R,X) use plane 0; I420 has planes
 * Y, U, V and YV12 planes Y, V, U, the chroma planes (width+1)/2 x (height+1)/2. A stride is the byte step from
 * one row to the next and may be negative (a bottom-up image whose plane points at its last row in memory).
 *
 * Scale: bilinear, pixel centres aligned (an exact 2:1 reduction averages each 2x2 block; a bigger reduction
 * still samples only the 2x2 neighbours of each point, it does not average the whole area).
 * RGB24 and RGB32 scale into either of them (RGB32 gets X = 255 from RGB24); I420 and YV12 scale into either
 * of them. RGB to YUV or back is not done (returns -2).
 *
 * ClearImage2(y, u, v): I420/YV12 planes are filled with y, u, v. RGB images get the colour converted with the
 * BT.601 studio-range integer formula (C = y-16, D = u-128, E = v-128;
 * R = (298C + 409E + 128) >> 8, G = (298C - 100D - 208E + 128) >> 8, B = (298C + 516D + 128) >> 8, clamped),
 * X = 255. y, u, v = 0, 0, 0 (what ScalarShim.ClearImage(image) passes) means black in every format:
 * RGB 0,0,0 and YUV 16,128,128. ClearImage(image) clears to black too.
 *
 * Results: 0 for success, negative for an error (-1 bad handle or image, -2 formats not handled).
 */
#include <stddef.h>
#include <stdint.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

#define FOURCC_I420 0x30323449
#define FOURCC_YV12 0x32315659
#define FOURCC_RGB24 24
#define FOURCC_RGB32 32

typedef struct AvImage {
    int32_t width;
    int32_t height;
    int32_t format;
    uint8_t *planes[3];
    int32_t strides[3];
} AvImage;

static int g_next_handle;

static int is_rgb(int format) { return format == FOURCC_RGB24 || format == FOURCC_RGB32; }
static int is_yuv(int format) { return format == FOURCC_I420 || format == FOURCC_YV12; }

static int valid(const AvImage *img)
{
    if (!img || img->width <= 0 || img->height <= 0 || !img->planes[0]) return 0;
    if (is_rgb(img->format)) return 1;
    if (is_yuv(img->format)) return img->planes[1] && img->planes[2];
    return 0;
}

static uint8_t *row(uint8_t *plane, int32_t stride, int y)
{
    return plane + (ptrdiff_t)stride * y;
}

/*
 * Bilinear scale of one plane of channels-byte pixels into one of dst_channels-byte pixels; the first
 * min(channels, dst_channels) bytes come from the source, any further destination byte is set to fill.
 */
static void scale_plane(const uint8_t *src, int32_t src_stride, int sw, int sh, int channels,
                        uint8_t *dst, int32_t dst_stride, int dw, int dh, int dst_channels, uint8_t fill)
{
    int copy = channels < dst_channels ? channels : dst_channels;
    for (int dy = 0; dy < dh; dy++) {
        /* source position of the destination pixel centre, in 1/256 pixel */
        long long fy256 = ((2LL * dy + 1) * sh * 256) / (2LL * dh) - 128;
        if (fy256 < 0) fy256 = 0;
        int y0 = (int)(fy256 >> 8);
        int wy = (int)(fy256 & 255);
        if (y0 >= sh - 1) { y0 = sh - 1; wy = 0; }
        int y1 = y0 + (wy ? 1 : 0);
        const uint8_t *r0 = row((uint8_t *)src, src_stride, y0);
        const uint8_t *r1 = row((uint8_t *)src, src_stride, y1);
        uint8_t *out = row(dst, dst_stride, dy);

        for (int dx = 0; dx < dw; dx++) {
            long long fx256 = ((2LL * dx + 1) * sw * 256) / (2LL * dw) - 128;
            if (fx256 < 0) fx256 = 0;
            int x0 = (int)(fx256 >> 8);
            int wx = (int)(fx256 & 255);
            if (x0 >= sw - 1) { x0 = sw - 1; wx = 0; }
            int x1 = x0 + (wx ? 1 : 0);

            const uint8_t *p00 = r0 + x0 * channels, *p01 = r0 + x1 * channels;
            const uint8_t *p10 = r1 + x0 * channels, *p11 = r1 + x1 * channels;
            int w00 = (256 - wx) * (256 - wy), w01 = wx * (256 - wy);
            int w10 = (256 - wx) * wy, w11 = wx * wy;
            uint8_t *o = out + dx * dst_channels;
            for (int c = 0; c < copy; c++)
                o[c] = (uint8_t)((p00[c] * w00 + p01[c] * w01 + p10[c] * w10 + p11[c] * w11 + 32768) >> 16);
            for (int c = copy; c < dst_channels; c++) o[c] = fill;
        }
    }
}

static void fill_plane(uint8_t *plane, int32_t stride, int w, int h, const uint8_t *pixel, int channels)
{
    for (int y = 0; y < h; y++) {
        uint8_t *r = row(plane, stride, y);
        if (channels == 1) {
            memset(r, pixel[0], (size_t)w);
        } else {
            for (int x = 0; x < w; x++) memcpy(r + x * channels, pixel, (size_t)channels);
        }
    }
}

static uint8_t clamp255(int v)
{
    return (uint8_t)(v < 0 ? 0 : v > 255 ? 255 : v);
}

/* int ScalarCreate(void): a positive handle */
EXPORT int ScalarCreate(void)
{
    int h = __sync_add_and_fetch(&g_next_handle, 1);
    if (h <= 0) h = __sync_add_and_fetch(&g_next_handle, 1) & 0x7fffffff;
    return h > 0 ? h : 1;
}

/* int Scale(int handle, AvImage *source, AvImage *dest) */
EXPORT int Scale(int handle, const AvImage *source, AvImage *dest)
{
    if (handle <= 0 || !valid(source) || !valid(dest)) return -1;

    if (is_rgb(source->format) && is_rgb(dest->format)) {
        int sc = source->format == FOURCC_RGB32 ? 4 : 3;
        int dc = dest->format == FOURCC_RGB32 ? 4 : 3;
        scale_plane(source->planes[0], source->strides[0], source->width, source->height, sc,
                    dest->planes[0], dest->strides[0], dest->width, dest->height, dc, 255);
        return 0;
    }

    if (is_yuv(source->format) && is_yuv(dest->format)) {
        int swap = source->format != dest->format; /* I420 <-> YV12: U and V change places */
        int scw = (source->width + 1) / 2, sch = (source->height + 1) / 2;
        int dcw = (dest->width + 1) / 2, dch = (dest->height + 1) / 2;
        scale_plane(source->planes[0], source->strides[0], source->width, source->height, 1,
                    dest->planes[0], dest->strides[0], dest->width, dest->height, 1, 0);
        for (int p = 1; p <= 2; p++) {
            int q = swap ? 3 - p : p;
            scale_plane(source->planes[p], source->strides[p], scw, sch, 1,
                        dest->planes[q], dest->strides[q], dcw, dch, 1, 0);
        }
        return 0;
    }

    return -2;
}

/* int ClearImage2(int handle, AvImage *source, uint8 y, uint8 u, uint8 v) */
EXPORT int ClearImage2(int handle, AvImage *source, uint8_t y, uint8_t u, uint8_t v)
{
    if (handle <= 0 || !valid(source)) return -1;
    int black = (y == 0 && u == 0 && v == 0);

    if (is_rgb(source->format)) {
        uint8_t pixel[4] = { 0, 0, 0, 255 }; /* B, G, R, X */
        if (!black) {
            int c = y - 16, d = u - 128, e = v - 128;
            pixel[2] = clamp255((298 * c + 409 * e + 128) >> 8);
            pixel[1] = clamp255((298 * c - 100 * d - 208 * e + 128) >> 8);
            pixel[0] = clamp255((298 * c + 516 * d + 128) >> 8);
        }
        fill_plane(source->planes[0], source->strides[0], source->width, source->height, pixel,
                   source->format == FOURCC_RGB32 ? 4 : 3);
        return 0;
    }

    if (black) { y = 16; u = 128; v = 128; }
    int cw = (source->width + 1) / 2, ch = (source->height + 1) / 2;
    uint8_t first = source->format == FOURCC_I420 ? u : v;
    uint8_t second = source->format == FOURCC_I420 ? v : u;
    fill_plane(source->planes[0], source->strides[0], source->width, source->height, &y, 1);
    fill_plane(source->planes[1], source->strides[1], cw, ch, &first, 1);
    fill_plane(source->planes[2], source->strides[2], cw, ch, &second, 1);
    return 0;
}

/* int ClearImage(int handle, AvImage *source): black */
EXPORT int ClearImage(int handle, AvImage *source)
{
    return ClearImage2(handle, source, 0, 0, 0);
}

/* int ScalarClose(int handle) */
EXPORT int ScalarClose(int handle)
{
    return handle > 0 ? 0 : -1;
}

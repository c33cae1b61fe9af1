/* Stand-in for the maker's native image SDK, GarvetiaImagrSDK_MFC.dll (not to be had).
 * Only the two functions GaldeTia calls: each turns an image file 90 degrees and writes it back
 * to the same path in its own format (.jpg .jpeg .png .bmp), with stb from Debian's libstb-dev.
 * Returns nonzero on success; any other format, or a file that can't be read, returns 0 and is
 * left as it was. The path is UTF-16 on Windows (CharSet.Auto), UTF-8 elsewhere.
 *   x86_64-w64-mingw32-gcc -shared -O2 -static-libgcc -I/usr/include/stb -o GarvetiaImagrSDK_MFC.dll GarvetiaImagrSDK_MFC.c
 */
#include <stdlib.h>
#include <string.h>
#include <ctype.h>

#ifdef _WIN32
#define STBI_WINDOWS_UTF8
#define STBIW_WINDOWS_UTF8
#define EXPORT __declspec(dllexport)
typedef const wchar_t *path_t;
#else
#define EXPORT __attribute__((visibility("default")))
typedef const char *path_t;
#endif

#define STB_IMAGE_STATIC
#define STB_IMAGE_WRITE_STATIC
#define STB_IMAGE_IMPLEMENTATION
#define STB_IMAGE_WRITE_IMPLEMENTATION
#include <stb_image.h>
#include <stb_image_write.h>

static int Rotate(path_t pszBuf, int bClockwise)
{
    char path[4096];
    const char *dot;
    char ext[8] = "";
    int w, h, n, x, y, ok = 0;
    unsigned char *src, *dst;

#ifdef _WIN32
    if (0 == stbi_convert_wchar_to_utf8(path, sizeof(path), pszBuf))
        return 0;
#else
    if (strlen(pszBuf) >= sizeof(path))
        return 0;
    strcpy(path, pszBuf);
#endif
    dot = strrchr(path, '.');
    if (dot == NULL || strlen(dot) >= sizeof(ext))
        return 0;
    for (x = 0; dot[x]; x++)
        ext[x] = (char)tolower((unsigned char)dot[x]);
    if (strcmp(ext, ".jpg") && strcmp(ext, ".jpeg") && strcmp(ext, ".png") && strcmp(ext, ".bmp"))
        return 0;

    src = stbi_load(path, &w, &h, &n, 0);
    if (src == NULL)
        return 0;
    dst = (unsigned char *)malloc((size_t)w * h * n);
    if (dst != NULL)
    {
        /* the turned image is h wide and w high */
        for (y = 0; y < h; y++)
            for (x = 0; x < w; x++)
            {
                int nx = bClockwise ? h - 1 - y : y;
                int ny = bClockwise ? x : w - 1 - x;
                memcpy(dst + ((size_t)ny * h + nx) * n, src + ((size_t)y * w + x) * n, n);
            }
        if (ext[1] == 'p')
            ok = stbi_write_png(path, h, w, n, dst, h * n);
        else if (ext[1] == 'b')
            ok = stbi_write_bmp(path, h, w, n, dst);
        else
            ok = stbi_write_jpg(path, h, w, n, dst, 90);
        free(dst);
    }
    stbi_image_free(src);
    return ok;
}

EXPORT int RotateLeft_CGarvetiaImagrSDK_MFC(path_t pszBuf)
{
    return Rotate(pszBuf, 0);
}

EXPORT int RotateRight_CGarvetiaImagrSDK_MFC(path_t pszBuf)
{
    return Rotate(pszBuf, 1);
}

/*
 * Stand-in for uxtheme.dll, which Linux lacks. This host has no visual styles: nothing is themed,
 * no window has a theme, and the theme name is a failure with empty buffers.
 */
#include <stdint.h>

#define E_PROP_ID_UNSUPPORTED ((int32_t)0x80070490)

int32_t IsAppThemed(void)
{
    return 0;
}

int32_t IsThemeActive(void)
{
    return 0;
}

void *GetWindowTheme(void *hWnd)
{
    return 0;
}

int32_t GetCurrentThemeName(char *sThemeName, int32_t nNameSize, char *sColorName, int32_t nColorSize,
                            char *sSizeName, int32_t nSizeSize)
{
    if (sThemeName && nNameSize > 0)
        sThemeName[0] = 0;
    if (sColorName && nColorSize > 0)
        sColorName[0] = 0;
    if (sSizeName && nSizeSize > 0)
        sSizeName[0] = 0;
    return E_PROP_ID_UNSUPPORTED;
}

/*
 * Declares P/Invoke entry points into uxtheme.dll for reading the current visual style and theme
 * state. The class holds no state, and callers use the static methods directly.
 */
using System;
using System.Runtime.InteropServices;

namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Uxtheme.dll APIs
    /// </summary>
    public class Uxtheme
    {

        #region "UXTHEME.DLL"

        /// <summary>
        /// The caller supplies the three buffers; each size argument is that buffer's length in
        /// characters. The result is an HRESULT: zero means success.
        /// </summary>
        [DllImport("uxtheme.dll" ,EntryPoint = "GetCurrentThemeName", CharSet = CharSet.Auto)]
        public static extern int GetCurrentThemeName(
            char[] themeName, 
            int nameSize, 
            char[] colorName, 
            int colorSize, 
            char[] sizeName, 
            int sizeSize);

        /// <summary>
        /// Returns the theme handle attached to the window, or IntPtr.Zero when the window has
        /// none.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("uxtheme.dll", EntryPoint = "GetWindowTheme", SetLastError = false,
            PreserveSig = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr GetWindowTheme(IntPtr hWnd);

        /// <summary>
        /// Reports whether the current application is drawn with visual styles; the native BOOL is
        /// marshaled to bool.
        /// </summary>
        [DllImport("uxtheme.dll", EntryPoint = "IsAppThemed", CharSet = CharSet.Auto)]
        public static extern bool IsAppThemed();

        /// <summary>
        /// Reports whether a visual style is active. With PreserveSig the native BOOL comes back as
        /// the return value without being turned into an exception.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("uxtheme.dll", EntryPoint = "IsThemeActive", SetLastError = false,
            PreserveSig = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern Boolean IsThemeActive();

        #endregion    //UXTHEME.DLL
    }
}

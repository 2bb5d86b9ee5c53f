/*
 * Opens the Windows properties sheet for a folder on its Security page by calling the shell's
 * SHObjectProperties with the path, and returns whether that call succeeded.
 */
using System;
using System.Runtime.InteropServices;

namespace FenvaRen
{
    /// <summary>
    /// Opens the Windows security (permissions) page of a folder.
    /// </summary>
    public static class PermissionDialog
    {
        const uint SHOP_FILEPATH = 2;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern bool SHObjectProperties(IntPtr hwnd, uint shopObjectType, string pszObjectName, string pszPropertyPage);

        public static bool Show(IntPtr hwndParent, string path, string title)
        {
            return SHObjectProperties(hwndParent, SHOP_FILEPATH, path, "Security");
        }
    }
}

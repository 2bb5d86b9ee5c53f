/*
 * Declares the flag enums that callers combine to choose directory providers, locations and object
 * types, and the COM interop shapes for the Windows object picker dialog. The picker is set up by
 * passing a sequentially laid out DSOP_INIT_INFO, which points to an array of DSOP_SCOPE_INIT_INFO
 * entries, to IDsObjectPicker.Initialize. InvokeDialog then hands back an OLE IDataObject. GetData
 * on that object, called with a FORMATETC, fills an STGMEDIUM whose global memory handle holds the
 * DS_SELECTION_LIST of chosen entries.
 */
using System;
using System.Runtime.InteropServices;

namespace FenvaRen.DirectoryObjectPicker
{
    /// <summary>
    /// Single-bit values can be ORed together; there is no zero member, so
    /// default(ADsPathsProviders) has no name.
    /// </summary>
    [Flags]
    public enum ADsPathsProviders
    {
        WinNT = 0x2,
        LDAP = 0x4,
        GC = 0x8,
        SIDPath = 0x10,
        DownlevelBuildinPath = 0x20
    }

    [Flags]
    public enum Locations
    {
        None = 0x0,
        LocalComputer = 0x1,
        JoinedDomain = 0x2,
        EnterpriseDomain = 0x4,
        GlobalCatalog = 0x8,
        ExternalDomain = 0x10,
        Workgroup = 0x20,
        UserEntered = 0x40,
        /// <summary>
        /// 0x7F is the OR of all seven single-bit members 0x1 through 0x40: 0x0F plus 0x10, 0x20
        /// and 0x40.
        /// </summary>
        All = 0x7F
    }

    [Flags]
    public enum ObjectTypes
    {
        None = 0x0,
        Users = 0x1,
        Groups = 0x2,
        Computers = 0x4,
        Contacts = 0x8,
        BuiltInGroups = 0x10,
        WellKnownPrincipals = 0x20,
        /// <summary>
        /// 0x3F is the OR of the six single-bit members 0x1 through 0x20.
        /// </summary>
        All = 0x3F
    }

    #region Interop Definitions
    /// <summary>
    /// Each value names the storage medium kind that a STGMEDIUM carries; TYMED_NULL (0) means no
    /// medium.
    /// </summary>
    internal enum TYMED
    {
        TYMED_HGLOBAL=1,
        TYMED_FILE=2,
        TYMED_ISTREAM=4,
        TYMED_ISTORAGE=8,
        TYMED_GDI=16,
        TYMED_MFPICT=32,
        TYMED_ENHMF=64,
        TYMED_NULL=0,
    };
    

    /// <summary>
    /// hGlobal fills the native union slot, so whatever pointer-sized member the producer sets ends
    /// up here, and tymed tells which kind it is. A medium filled by GetData is released with
    /// ReleaseStgMedium.
    /// </summary>
    internal struct STGMEDIUM
    {
        public uint tymed;
        public IntPtr hGlobal;
        public System.Object pUnkForRelease;
    };

    internal enum DVASPECT
    {
        DVASPECT_CONTENT=1,
        DVASPECT_THUMBNAIL=2,
        DVASPECT_ICON=4,
        DVASPECT_DOCPRINT=8
    }

    /// <summary>
    /// dwAspect takes a DVASPECT value and tymed a TYMED bit. By COM convention ptd is null for no
    /// target device and lindex is -1 for all of the data.
    /// </summary>
    internal struct FORMATETC
    {
        public int cfFormat;
        public IntPtr ptd;
        public uint dwAspect;
        public int lindex;
        public uint tymed;
    }

    // traditional COM interface that contains methods
    // that the CLR does not allow us to invoke
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("0000010e-0000-0000-C000-000000000046")]
    internal interface IDataObject
    {
        /// <summary>
        /// PreserveSig returns the HRESULT as an int instead of throwing, so callers must check it
        /// before reading the STGMEDIUM.
        /// </summary>
        [PreserveSig]
        int GetData(ref FORMATETC pFormatEtc, ref STGMEDIUM b);
        /// <summary>
        /// Without PreserveSig, a failing HRESULT from this call surfaces as a COMException.
        /// </summary>
        void GetDataHere(ref FORMATETC pFormatEtc, ref STGMEDIUM b);
        /// <summary>
        /// These members exist to keep the vtable slot order of IDataObject. Reordering or removing
        /// any of them would shift the slots, so GetData calls would reach the wrong native method.
        /// </summary>
        [PreserveSig]
        int QueryGetData(IntPtr a);
        [PreserveSig]
        int GetCanonicalFormatEtc(IntPtr a, IntPtr b);
        [PreserveSig]
        int SetData(IntPtr a, IntPtr b, int c);
        [PreserveSig]
        int EnumFormatEtc(uint a, IntPtr b);
        [PreserveSig]
        int DAdvise(IntPtr a, uint b, IntPtr c, ref uint d);
        [PreserveSig]
        int DUnadvise(uint a);
        [PreserveSig]
        int EnumDAdvise(IntPtr a);
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DSOP_FILTER_FLAGS
    {
        public DSOP_UPLEVEL_FILTER_FLAGS Uplevel;
        public uint flDownlevel;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DSOP_UPLEVEL_FILTER_FLAGS
    {
        public uint flBothModes;
        public uint flMixedModeOnly;
        public uint flNativeModeOnly;
    }

    /// <summary>
    /// cbSize must be the marshalled size of this struct. aDsScopeInfos points to unmanaged memory
    /// holding cDsScopeInfos scope entries, and apwzAttributeNames points to cAttributesToFetch
    /// string pointers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DSOP_INIT_INFO
    {
        public uint cbSize;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzTargetComputer;
        public uint cDsScopeInfos;
        public IntPtr aDsScopeInfos;//DSOP_SCOPE_INIT_INFO[]
        public uint flOptions;
        public uint cAttributesToFetch;
        public IntPtr apwzAttributeNames;//LPWSTR*
    }

    /// <summary>
    /// Each scope entry needs its own cbSize. The picker writes a per-scope result into hr.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto), Serializable]
    internal struct DSOP_SCOPE_INIT_INFO
    {
        public uint cbSize;
        public uint flType;
        public uint flScope;
        [MarshalAs(UnmanagedType.Struct)]
        public DSOP_FILTER_FLAGS FilterFlags;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzDcName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzADsPath;
        public uint hr;
    }

    /// <summary>
    /// cItems gives the number of DS_SELECTION entries that follow the two counts.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DS_SELECTION_LIST
    {
        public uint cItems;
        public uint cFetchedAttributes;
        public DS_SELECTION[] aDsSelection;
    }

    /// <summary>
    /// pvarFetchedAttributes points to cFetchedAttributes VARIANTs for this item.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DS_SELECTION
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzADsPath;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzClass;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzUPN;
        public IntPtr pvarFetchedAttributes;
        public uint flScopeType;
    }

    /// <summary>
    /// Initialize must succeed before InvokeDialog is called.
    /// </summary>
    [ComImport]
    [Guid("0C87E64C-3B7A-11D2-B9E0-00C04FD8DBF7")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDsObjectPicker
    {
        [PreserveSig]
        int Initialize(ref DSOP_INIT_INFO pInitInfo);
        /// <summary>
        /// A cancelled dialog returns S_FALSE with no data object, so an int of 0 is the only case
        /// where a selection is present.
        /// </summary>
        [PreserveSig]
        int InvokeDialog(IntPtr HWND, out IDataObject lpDataObject);
    }
        #endregion
}

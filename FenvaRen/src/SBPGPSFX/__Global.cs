/*
 * Holds the error codes, message texts and header constants for a maker that checks a PE stub
 * image and builds a self-extracting PGP executable from it. The codes pair with the SErr strings,
 * and the IMAGE_ constants are the values the checks compare header fields against. The byte
 * arrays name and mark the section that carries the added data. Everything is static and constant,
 * so there is no state and no call order.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace SBPGPSFX
{
    [ComVisible(true)]
    public static class __Global
    {
            public const int SB_PGPSFX_ERROR_BASE = 13312;
            /// <summary>
            /// The maker codes sit 240 above the general base (13312 + 240 = 13552), and each code
            /// from 13553 to 13562 is that base plus 1 to 10.
            /// </summary>
            public const int SB_PGPSFX_MAKER_ERROR_BASE = 13552;
            /// <summary>
            /// No stub stream specified
            /// </summary>
            public const int SB_PGPSFX_NO_STUB = 13553;
            public const int SB_PGPSFX_INVALID_DOS_SIGNATURE = 13554;
            public const int SB_PGPSFX_INVALID_PE_SIGNATURE = 13555;
            public const int SB_PGPSFX_INVALID_MACHINE_SPECIFIER = 13556;
            public const int SB_PGPSFX_INVALID_CHARACTERISTICS = 13557;
            public const int SB_PGPSFX_INVALID_OPTIONAL_SIGNATURE = 13558;
            public const int SB_PGPSFX_INVALID_SUBSYSTEM = 13559;
            public const int SB_PGPSFX_NO_SECTIONS = 13560;
            public const int SB_PGPSFX_TITLE_TOO_LONG = 13561;
            public const int SB_PGPSFX_COPYRIGHT_TOO_LONG = 13562;
            /// <summary>
            /// The DOS, PE, machine, characteristics, optional and subsystem messages hold a
            /// composite format placeholder with a hex width of X4 or X8, so they are meant for
            /// string.Format with the value that was actually read.
            /// </summary>
            public const string SErrNoStubStreamSpecified = @"No stub stream specified";
            public const string SErrInvalidDOSSignature = @"Invalid DOS signature value: 0x{0:X4} (expected 'MZ' - $5A4D)";
            public const string SErrInvalidPESignature = @"Invalid PE signature value: 0x{0:X8} (expected 'PE\0\0' - $00004550)";
            public const string SErrInvalidMachineSpecifier = @"Invalid machine specifier: 0x{0:X4} (expected x86 - $014C)";
            public const string SErrInvalidCharacteristics = @"Invalid characteristics: 0x{0:X4} (either EXE bit is not set or DLL or driver bits are set)";
            public const string SErrInvalidOptionalSignature = @"Invalid optional signature value: 0x{0:X4} (expected PE32 - $010B)";
            public const string SErrInvalidSubsystem = @"Invalid subsystem specifier: 0x{0:X4} (expected Win32 GUI = 2 or Win32 Console = 3)";
            public const string SErrNoSections = @"There must be at least one section defined";
            public const string SErrTitleTooLong = @"Title could not be more than 255 characters length";
            public const string SErrCopyrightTooLong = @"Copyright could not be more than 255 characters length";
            /// <summary>
            /// Both arrays are eight bytes long and public static readonly, so the reference cannot
            /// be replaced, but any caller can still overwrite their elements.
            /// </summary>
            public static readonly byte[] SectionName = new byte[]{46, 112, 103, 112, 100, 97, 116, 97};
            public static readonly byte[] SectionMagic = new byte[]{83, 66, 80, 71, 80, 83, 70, 88};
            internal const int IMAGE_DOS_SIGNATURE = 23117;
            internal const int IMAGE_NT_SIGNATURE = 17744;
            internal const int IMAGE_FILE_MACHINE_I386 = 332;
            /// <summary>
            /// These are bit flags in the PE file header characteristics field; per the
            /// characteristics message, the executable bit must be set and the DLL and system bits
            /// must be clear.
            /// </summary>
            internal const int IMAGE_FILE_EXECUTABLE_IMAGE = 2;
            internal const int IMAGE_FILE_SYSTEM = 4096;
            internal const int IMAGE_FILE_DLL = 8192;
            internal const int IMAGE_NT_OPTIONAL_HDR32_MAGIC = 267;
            internal const int IMAGE_SUBSYSTEM_WINDOWS_GUI = 2;
            internal const int IMAGE_SUBSYSTEM_WINDOWS_CUI = 3;
            internal const int IMAGE_SCN_MEM_NOT_CACHED = 67108864;
            internal const int IMAGE_SCN_MEM_NOT_PAGED = 134217728;
            internal const int IMAGE_SCN_MEM_READ = 1073741824;
    }
}

using System.Runtime.InteropServices;

namespace SBZipEntities 
{
// *************** Pure structures and enums ***************

/// <summary>
/// Event handler type.
/// </summary>
[ComVisible(true)]
public delegate void TSBZipArchiveErrorEvent (object Sender, int ErrorCode, string ErrorMessage, ref bool TryContinue);

/// <summary>
/// Event handler type.
/// </summary>
[ComVisible(true)]
public delegate void TSBZipCentralDirectoryProcessEvent (
            object Sender, 
            byte[] Buffer, 
            int Index, 
            int Size,  
            ref byte[] ProcessedData, 
            int ProcessedIndex, 
            ref int ProcessedSize);

/// <summary>
/// Event handler type.
/// </summary>
[ComVisible(true)]
public delegate void TSBZipCentralFileHeaderLoadedEvent (
            object Sender, 
            TElZipCentralFileHeader Header);
            
/// <summary>
/// Event handler type.
/// </summary>
[ComVisible(true)]
public delegate void TSBZipDataDescriptorLoadedEvent (
            object Sender, 
            TElZipLocalFileHeader Header);

/// <summary>
/// Event handler type.
/// </summary>
[ComVisible(true)]
public delegate void TSBZipFileDataEvent (object Sender, TElZipLocalFileHeader Header);

/// <summary>
/// Event handler type.
/// </summary>
[ComVisible(true)]
public delegate void TSBZipLocalFileHeaderLoadedEvent (
            object Sender, 
            TElZipLocalFileHeader Header);

/// <summary>
/// Event handler type.
/// </summary>
[ComVisible(true)]
public delegate void TSBZipReadEvent (
            object Sender, 
            object UserData, 
            ref byte[] Buffer, 
            int Index, 
            int NeededSize, 
            ref int Written, 
            ref bool Last);

/// <summary>
/// Event handler type.
/// </summary>
[ComVisible(true)]
public delegate void TSBZipWriteEvent (
            object Sender, 
            object UserData, 
            byte[] Buffer, 
            int Index, 
            int Size);
} // namespace SBZipEntities

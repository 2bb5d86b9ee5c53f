/*
 * Declares the load states of a PGP packet reader and the COM-visible callbacks it raises for
 * packets, reads, writes and temporary streams. The ref parameters let a handler hand values back
 * to the caller, such as a replacement entity, a stop flag, a filled buffer or a supplied stream.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SBPGPEntities
{
	[ComVisible(true)]
	public enum TSBPGPLoadState : int
	{
		lsHeader = 0,
		lsOldPacketLen = 1,
		lsNewPacketLen = 2,
		lsChunk = 3,
		lsUndefSizeChunk = 4,
		lsLastChunk = 5,
		lsFinished = 6
	}

	[ComVisible(true)]
	public delegate void TSBPGPPacketEvent(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop);
	[ComVisible(true)]
	public delegate void TSBPGPPacketProcessedEvent(object Sender, TElPGPEntity Packet, ref bool Continue);
	[ComVisible(true)]
	public delegate void TSBPGPReadEvent(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last);
	[ComVisible(true)]
	public delegate void TSBPGPTemporaryStreamEvent(object Sender, ref System.IO.Stream Stream, ref bool FreeOnFinish);
	[ComVisible(true)]
	public delegate void TSBPGPWriteEvent(object Sender, object UserData, byte[] Buffer, int Index, int Size);
}

/*
 * Models a DNS extension pseudo-record whose fixed header slots carry extension data. The class
 * slot holds the payload size. The 32-bit time-to-live slot is split into response code bits, a
 * version byte and 16 flag bits. Read unpacks FClass and FTimeToLive into these fields, zeroes
 * both and then hands over to the base reader. Write emits the whole record itself, repacking the
 * fields, and DNSSECOK is a view of the top flag bit.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using SBDNSSECUtils;

namespace SBDNSSECTypes {
	[System.Runtime.InteropServices.ComVisible(true)]
public class TElDNSExtensionsRecord : TElDNSResourceRecord {

	protected internal ushort FFlags;
	protected internal ushort FPayloadSize;
	protected internal ushort FResponseCode;
	protected internal byte FVersion;


	/// <summary>
	/// The DNSSEC OK bit is the highest bit of FFlags, so flags of 0x8000 and 0x8001 both read as
	/// true.
	/// </summary>
	protected internal bool GetDNSSECOK() {

	return (FFlags & 0x8000) != 0;

		
	}

	/// <summary>
	/// Only bit 0x8000 changes and the other 15 flag bits keep their values; clearing it in 0x8010
	/// gives 0x0010.
	/// </summary>
	protected internal void SetDNSSECOK(bool Value) {

	if (Value)
		FFlags |= 0x8000;
	else
		FFlags &= 0x7FFF;

		
	}

	public TElDNSExtensionsRecord() : base() {

	TElDNSExtensionsRecord _ = this;
	FFlags = 0;
	FPayloadSize = 0;
	FResponseCode = 0;
	FVersion = 0;
	_.ResourceType = TSBDNSResourceType.dnsExtensions;
		
	}

	public override void Assign(TElDNSResourceRecord Source)  {

	base.Assign(Source);
	if (Source is TElDNSExtensionsRecord) {
		FFlags = (Source as TElDNSExtensionsRecord).FFlags;
		FPayloadSize = (Source as TElDNSExtensionsRecord).FPayloadSize;
		FResponseCode = (Source as TElDNSExtensionsRecord).FResponseCode;
		FVersion = (Source as TElDNSExtensionsRecord).FVersion;
	}
		
	}

	/// <summary>
	/// FClass and FTimeToLive must already hold the raw header values when this runs, because they
	/// are unpacked and zeroed before base.Read is called; the name is forced empty.
	/// </summary>
	public override void Read(byte[] Buffer, ref ushort Offset) {

	FName = "";
	FPayloadSize = FClass;
	FClass = 0;
	// The top 8 bits of the time-to-live land in bits 4 to 11 of FResponseCode. A time-to-live of
	// 0x01008000 gives response code 0x010, version 0x00 and flags 0x8000.
	FResponseCode = (ushort)((FTimeToLive >> 20) & 0xFF0);
	FVersion = (byte)(FTimeToLive >> 16);
	FFlags = (ushort)FTimeToLive;
	FTimeToLive = 0;
	base.Read(Buffer, ref Offset);
		
	}

	public override void Write(Stream Stream)  {

	byte[] Data = null;
	SBUtils.__Global.SetLength(ref Data, 2);
	Data[0] = 0;
	// A single zero byte stands for the empty owner name, ahead of the type code.
	Stream.WriteByte(0);
	SBUtils.__Global.SwapUInt16(FTypeCode, ref Data);
	Stream.Write(Data, 0, 2);
	SBUtils.__Global.SwapUInt16(FPayloadSize, ref Data);
	Stream.Write(Data, 0, 2);
	// Undoes the placement done in Read, so a response code of 0x010 is written back as the byte
	// 0x01 next to the version byte.
	Data[0] = (byte)((uint)FResponseCode >> 4);
	Data[1] = FVersion;
	Stream.Write(Data, 0, 2);
	SBUtils.__Global.SwapUInt16(FFlags, ref Data);
	Stream.Write(Data, 0, 2);
	// A null FData is written as a data length of zero, and no data bytes follow in that case.
	SBUtils.__Global.SwapUInt16((ushort)(FData == null ? 0 : FData.Length), ref Data);
	Stream.Write(Data, 0, 2);
	if ((FData == null ? 0 : FData.Length) > 0) {
		Stream.Write(FData, 0, (FData == null ? 0 : FData.Length));
	}
	SBUtils.__Global.ReleaseArray(ref Data);
		
	}

	public bool DNSSECOK 
	{
		get { 
			TElDNSExtensionsRecord _ = this;
	return _.GetDNSSECOK();
		}
		set { 
			TElDNSExtensionsRecord _ = this;
	_.SetDNSSECOK(value);
		}
	}

	public ushort Flags 
	{
		get { return FFlags; }
		set { FFlags = value; }
	}

	public ushort PayloadSize 
	{
		get { return FPayloadSize; }
		set { FPayloadSize = value; }
	}

	public ushort ResponseCode 
	{
		get { return FResponseCode; }
		set { FResponseCode = value; }
	}

	public byte Version 
	{
		get { return FVersion; }
		set { FVersion = value; }
	}
	public override TElDNSResourceRecord.MetaClass GetMetaClass() {
		return MetaClass.fInstance;
	}



	/// <summary>
	/// Gives the record type one shared descriptor, created in the static constructor, that reports
	/// TElDNSExtensionsRecord as its type and builds new empty records.
	/// </summary>
	public new class MetaClass : TElDNSResourceRecord.MetaClass {

		internal static readonly MetaClass fInstance;
		static MetaClass() {
			fInstance = new TElDNSExtensionsRecord.MetaClass();
		}
		public static MetaClass Instance { get { return fInstance; }}
		public MetaClass() : base() {
		}

		public override Type ActualType {
			get { return typeof(TElDNSExtensionsRecord); }
		}

		public override object @new() {
			return new TElDNSExtensionsRecord();
		}
	}
}}

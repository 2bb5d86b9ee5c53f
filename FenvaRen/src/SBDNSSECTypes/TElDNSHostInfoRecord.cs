/*
 * Holds a host information record with two text fields, CPU and OS, each stored in the record data
 * as a length byte followed by that many characters. CalcRData sizes the two strings and SaveRData
 * writes them in that order. Read parses them back out of FData after the base reader has filled
 * it.
 */
using System;
using System.Security.Cryptography;
using SBDNSSECUtils;

namespace SBDNSSECTypes {
	[System.Runtime.InteropServices.ComVisible(true)]
public class TElDNSHostInfoRecord : TElDNSResourceRecord {

	protected internal string FCPU;
	protected internal string FOS;


	/// <summary>
	/// Each string costs one length byte plus its characters, so CPU "x86" and OS "Linux" give 1 +
	/// 3 + 1 + 5 = 10 bytes.
	/// </summary>
	protected internal override int CalcRData() {

	return 1 + ((FCPU) == null ? 0 : FCPU.Length)
		+ 1 + ((FOS) == null ? 0 : FOS.Length);

		
	}

	protected internal override void SaveRData(ref byte[] Buffer, ref int Index) {

	SBDNSSECUtils.__Global.WriteString(FCPU, ref Buffer, ref Index);
	SBDNSSECUtils.__Global.WriteString(FOS, ref Buffer, ref Index);

		
	}

	public TElDNSHostInfoRecord() : base()  {

	TElDNSHostInfoRecord _ = this;
	FCPU = SBStrUtils.__Global.EmptyString;
	FOS = SBStrUtils.__Global.EmptyString;
	_.ResourceType = TSBDNSResourceType.dnsHostInfo;
		
	}

	public override void Destroy() {

	SBUtils.__Global.ReleaseString(ref FCPU);
	SBUtils.__Global.ReleaseString(ref FOS);
	base.Destroy();
		
	}

	public override void Assign(TElDNSResourceRecord Source)  {

	base.Assign(Source);
	if (Source is TElDNSHostInfoRecord) {
		// Copies the string references; strings are immutable, so later changes to one record do
		// not show in the other.
		FCPU = (Source as TElDNSHostInfoRecord).FCPU;
		FOS = (Source as TElDNSHostInfoRecord).FOS;
	}
		
	}

	public override void Read(byte[] Buffer, ref ushort Offset) {

	// Pos starts at zero, so parsing begins at the start of FData rather than at
	// Offset.
	ushort Pos = 0;

	// base.Read fills FData; an empty FData leaves both strings at their current values.
	base.Read(Buffer, ref Offset);
	if (FData.Length > 0) {

		SBDNSSECUtils.__Global.CheckBufferBounds(FData, Pos);
		// A zero length byte leaves FCPU unchanged and does not advance Pos.
		if ((FData[(int)(Pos)]) > (uint)(0)) {
			// The string occupies indexes Pos + 1 to Pos + length, so a last index at or past
			// FData.Length runs the bounds check on the index just past the end. For FData =
			// [3,'a','b','c'] the check is skipped, since 0 + 3 < 4.
			if (Pos + FData[(int)(Pos)] >= FData.Length)
				SBDNSSECUtils.__Global.CheckBufferBounds(FData, (ushort)(FData.Length));
			FCPU = SBUtils.__Global.StringOfBytes(FData, Pos + 1, (int)(FData[(int)(Pos)]));
			// Moves past the length byte and the string, so Pos now points at the OS length byte.
			Pos += (ushort)(FData[(int)(Pos)] + 1);
		}

		SBDNSSECUtils.__Global.CheckBufferBounds(FData, Pos);
		if ((FData[(int)(Pos)]) > (uint)(0)) {
			if (Pos + FData[(int)(Pos)] >= FData.Length)
				SBDNSSECUtils.__Global.CheckBufferBounds(FData, (ushort)(FData.Length));
			FOS = SBUtils.__Global.StringOfBytes(FData, Pos + 1, (int)(FData[(int)(Pos)]));
	}
		}
		
	}

	public string CPU 
	{
		get { return FCPU; }
		set { FCPU = value; }
	}

	public string OS 
	{
		get { return FOS; }
		set { FOS = value; }
	}
	public override TElDNSResourceRecord.MetaClass GetMetaClass() {
		return MetaClass.fInstance;
	}



	public new class MetaClass : TElDNSResourceRecord.MetaClass {

		internal static readonly MetaClass fInstance;
		static MetaClass() {
			fInstance = new TElDNSHostInfoRecord.MetaClass();
		}
		public static MetaClass Instance { get { return fInstance; }}
		public MetaClass() : base() {
		}

		public override Type ActualType {
			get { return typeof(TElDNSHostInfoRecord); }
		}

		public override object @new() {
			return new TElDNSHostInfoRecord();
		}
	}
}}

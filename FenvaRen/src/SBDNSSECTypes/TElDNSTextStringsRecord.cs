/*
 * Holds a text strings record as a list of lines, each encoded in the record data as a length byte
 * followed by its characters. CalcRData and SaveRData walk the lines in order to size and write
 * them. Read appends the strings found in FData to the list and then empties FData, while the
 * public members edit the list directly.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using SBDNSSECUtils;

namespace SBDNSSECTypes {
	[System.Runtime.InteropServices.ComVisible(true)]
public class TElDNSTextStringsRecord : TElDNSResourceRecord {

	protected internal SBStringList.TElStringList FLines;


	protected internal override int CalcRData() {

	int Result = 0;
	// Sums one length byte plus the characters for each line, so lines "ab" and "c" give 3 + 2 =
	// 5. With zero lines the loop body never runs and the result is 0.
	int _ = FLines.Count - 1;
	var stmp = 0;
	if (stmp <= _) {
		_++;

		do {
			Result += 1
			+ (FLines[stmp] == null ? 0 : FLines[stmp].Length);
		} while (++stmp != _);

	}	
	return Result;

		
	}

	protected internal override void SaveRData(ref byte[] Buffer, ref int Index) {

	// Same loop shape as CalcRData, so lines are written in list order and nothing is written for
	// an empty list.
	int _ = FLines.Count - 1;
	var stmp = 0;
	if (stmp <= _) {
		_++;

		do {
			SBDNSSECUtils.__Global.WriteString(FLines[stmp], ref Buffer, ref Index);
		} while (++stmp != _);

	}	

		
	}

	protected internal int GetCount() {

	return FLines.Count;

		
	}

	protected internal string GetLine(int Index) {

	return FLines[Index];

		
	}

	protected internal void SetLine(int Index, string Value) {

	FLines[Index] = Value;

		
	}
	public TElDNSTextStringsRecord() : base()  {

	TElDNSTextStringsRecord _ = this;
	FLines = new SBStringList.TElStringList();
	_.ResourceType = TSBDNSResourceType.dnsTextStrings;
		
	}

	public override void Destroy() {

	object _ = FLines;
	SBUtils.__Global.FreeAndNil(ref _);
	FLines = (SBStringList.TElStringList)_;
	base.Destroy();
		
	}

	public override void Assign(TElDNSResourceRecord Source)  {

	base.Assign(Source);
	if (Source is TElDNSTextStringsRecord) {
		// Copies the lines into this record's own list rather than sharing the source list.
		FLines.Assign((Source as TElDNSTextStringsRecord).FLines);
	}
		
	}

	public override void Read(byte[] Buffer, ref ushort Offset) {

	string S;
	int i = 0;

	// Lines found in FData are appended, so anything already in the list stays in front of them.
	base.Read(Buffer, ref Offset);
	while (true) {

		if (!(i < (FData == null ? 0 : FData.Length))) break;
		// A zero length byte adds no line and is stepped over by the i++ below.
		if ((FData[i]) > (uint)(0)) {

		// The string ends at index i + length, which must be below FData.Length; otherwise the
		// bounds check is run on the index just past the end.
		if (i + FData[i] >= FData.Length)
			SBDNSSECUtils.__Global.CheckBufferBounds(FData, (ushort)(FData.Length));
		S = SBUtils.__Global.StringOfBytes(FData, i + 1, (int)(FData[i]));
		FLines.Add(S);
		SBUtils.__Global.ReleaseString(ref S);
		// Together with the i++ below, this skips the length byte and the string, so from i = 0
		// with length 2 the next length byte is at 3.
		i += FData[i];
	}
		i++;

	}
	// FData is emptied after parsing, leaving the list as the only holder of the text.
	SBUtils.__Global.SetLength(ref FData, 0);
		
	}

	public int Add(string S) {

	return FLines.Add(S);

		
	}

	public void Clear() {

	FLines.Clear();

		
	}

	public void Delete(int Index) {

	// An index outside 0 to Count - 1 is ignored without error.
	if (Index >= 0 && Index < FLines.Count)
		((System.Collections.ArrayList)FLines).RemoveAt(Index);

		
	}

	public int Count 
	{
		get { 
			TElDNSTextStringsRecord _ = this;
	return _.GetCount();
		}
	}

	[IndexerName("Lines")]
	public string this[int Index] 
	{
		get { 
			TElDNSTextStringsRecord _ = this;
	return _.GetLine(Index);
		}
		set { 
			TElDNSTextStringsRecord _ = this;
	_.SetLine(Index, value);
		}
	}
	public override TElDNSResourceRecord.MetaClass GetMetaClass() {
		return MetaClass.fInstance;
	}



	public new class MetaClass : TElDNSResourceRecord.MetaClass {

		internal static readonly MetaClass fInstance;
		static MetaClass() {
			fInstance = new TElDNSTextStringsRecord.MetaClass();
		}
		public static MetaClass Instance { get { return fInstance; }}
		public MetaClass() : base() {
		}

		public override Type ActualType {
			get { return typeof(TElDNSTextStringsRecord); }
		}

		public override object @new() {
			return new TElDNSTextStringsRecord();
		}
	}
}}

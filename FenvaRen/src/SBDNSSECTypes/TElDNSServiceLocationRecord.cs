/*
 * Holds a service location record: priority, weight and port as 16-bit values, then the target
 * host name. The owner name is split into service, protocol and domain parts. SaveRData writes
 * only the three numbers and the target, so Service, Protocol and Domain never reach the record
 * data. Read first validates and splits the owner name filled in by base.Read, then parses the
 * numbers and target from FData starting at index zero. If the service or protocol label has no
 * following dot, splitting stops there and the record data is not parsed at all.
 */
using System;
using System.Security.Cryptography;
using SBDNSSECUtils;

namespace SBDNSSECTypes {
	[System.Runtime.InteropServices.ComVisible(true)]
public class TElDNSServiceLocationRecord : TElDNSResourceRecord {

	protected internal string FDomain;
	protected internal ushort FPort;
	protected internal ushort FPriority;
	protected internal string FProtocol;
	protected internal string FService;
	protected internal string FTarget;
	protected internal ushort FWeight;


	protected internal override int CalcRData() {

	// Six bytes cover priority, weight and port, and the target counts its characters plus two; a
	// 10-character target gives 6 + 10 + 2 = 18.
	return 6
		+ (FTarget == null ? 0 : FTarget.Length)
		+ 2;

		
	}

	protected internal override void SaveRData(ref byte[] Buffer, ref int Index) {

	// Writes priority, weight, port and target in the same order that Read takes them from FData.
	SBUtils.__Global.SwapUInt16(FPriority, ref Buffer, ref Index);
	SBUtils.__Global.SwapUInt16(FWeight, ref Buffer, ref Index);
	SBUtils.__Global.SwapUInt16(FPort, ref Buffer, ref Index);
	SBDNSSECUtils.__Global.WriteDomainName(FTarget, ref Buffer, ref Index);

		
	}

	public TElDNSServiceLocationRecord() : base() {

	TElDNSServiceLocationRecord _ = this;
	FDomain = "";
	FPort = 0;
	FPriority = 0;
	FProtocol = "";
	FService = "";
	FTarget = "";
	FWeight = 0;
	_.ResourceType = TSBDNSResourceType.dnsServiceLocation;
		
	}

	public override void Destroy() {

	SBUtils.__Global.ReleaseString(ref FDomain);
	SBUtils.__Global.ReleaseString(ref FProtocol);
	SBUtils.__Global.ReleaseString(ref FService);
	SBUtils.__Global.ReleaseString(ref FTarget);
		
	}

	public override void Assign(TElDNSResourceRecord Source)  {

	base.Assign(Source);
	if (Source is TElDNSServiceLocationRecord) {
		FDomain = (Source as TElDNSServiceLocationRecord).FDomain;
		FPort = (Source as TElDNSServiceLocationRecord).FPort;
		FPriority = (Source as TElDNSServiceLocationRecord).FPriority;
		FProtocol = (Source as TElDNSServiceLocationRecord).FProtocol;
		FService = (Source as TElDNSServiceLocationRecord).FService;
		FTarget = (Source as TElDNSServiceLocationRecord).FTarget;
		FWeight = (Source as TElDNSServiceLocationRecord).FWeight;
	}
		
	}

	public override void Read(byte[] Buffer, ref ushort Offset) {

	string S;
	int Size;
	ushort TmpOffset;

	base.Read(Buffer, ref Offset);
	// The three name parts are cleared first, so an early return leaves no values from an earlier
	// read in them.
	FDomain = "";
	FProtocol = "";
	FService = "";
	// The owner name must have at least two characters and begin with an underscore, otherwise
	// error 42813 is raised with the full name.
	if (((FName == null ? 0 : FName.Length) < 2) || (FName[0] != '_')) {
		throw new SBDNSSECUtils.EElDNSSECError(42813, "Invalid Service Location name format: {0} (expected _SERVICE._PROTOCOL.DOMAIN.NAME)", FName);
	}
	S = FName;
	Size = SBStrUtils.__Global.StringIndexOf(S, '.');
	// With no dot, the whole remaining name, underscore included, becomes the service and the
	// method returns. Protocol, domain, priority, weight, port and target are left untouched.
	if (Size < 0) {

	FService = S;
	return;

	}
	FService = SBStrUtils.__Global.StringSubstring(S, 1, Size - 0);
	// Size is the index of the first dot, and S is cut past it before the protocol label is
	// checked.
	S = SBStrUtils.__Global.StringRemove(S, 0, Size + 1);

	// The protocol label gets the same length and underscore check, again reporting the full
	// original name.
	if (((S == null ? 0 : S.Length) < 2) || (S[0] != '_')) {
		throw new SBDNSSECUtils.EElDNSSECError(42813, "Invalid Service Location name format: {0} (expected _SERVICE._PROTOCOL.DOMAIN.NAME)", FName);
	}
	Size = SBStrUtils.__Global.StringIndexOf(S, '.');
	if (Size < 0) {

	FProtocol = S;
	return;

	}
	FProtocol = SBStrUtils.__Global.StringSubstring(S, 1, Size - 0);
	S = SBStrUtils.__Global.StringRemove(S, 0, Size + 1);
	// Everything left after the protocol label's dot is kept as the domain.
	FDomain = S;
	SBUtils.__Global.ReleaseString(ref S);
	TmpOffset = 0;
	// Each check names the second byte of a two-byte field, so a field that would run past the end
	// of FData is caught before it is read. The fields sit at indexes 0, 2 and 4, and the target
	// starts at 6.
	SBDNSSECUtils.__Global.CheckBufferBounds(FData, (ushort)(TmpOffset + 1));
	FPriority = SBUtils.__Global.SwapUInt16(FData, (uint)(TmpOffset));
	TmpOffset += 2;
	SBDNSSECUtils.__Global.CheckBufferBounds(FData, (ushort)(TmpOffset + 1));
	FWeight = SBUtils.__Global.SwapUInt16(FData, (uint)(TmpOffset));
	TmpOffset += 2;
	SBDNSSECUtils.__Global.CheckBufferBounds(FData, (ushort)(TmpOffset + 1));
	FPort = SBUtils.__Global.SwapUInt16(FData, (uint)(TmpOffset));
	TmpOffset += 2;
	SBDNSSECUtils.__Global.CheckBufferBounds(FData, TmpOffset);
	FTarget = SBDNSSECUtils.__Global.ReadDomainName(FData, ref TmpOffset);
		
	}

	public string Domain 
	{
		get { return FDomain; }
		set { FDomain = value; }
	}

	public ushort Port 
	{
		get { return FPort; }
		set { FPort = value; }
	}

	public ushort Priority 
	{
		get { return FPriority; }
		set { FPriority = value; }
	}

	public string Protocol 
	{
		get { return FProtocol; }
		set { FProtocol = value; }
	}

	public string Service 
	{
		get { return FService; }
		set { FService = value; }
	}

	public string Target 
	{
		get { return FTarget; }
		set { FTarget = value; }
	}

	public ushort Weight 
	{
		get { return FWeight; }
		set { FWeight = value; }
	}
	public override TElDNSResourceRecord.MetaClass GetMetaClass() {
		return MetaClass.fInstance;
	}



	public new class MetaClass : TElDNSResourceRecord.MetaClass {

		internal static readonly MetaClass fInstance;
		static MetaClass() {
			fInstance = new TElDNSServiceLocationRecord.MetaClass();
		}
		public static MetaClass Instance { get { return fInstance; }}
		public MetaClass() : base() {
		}

		public override Type ActualType {
			get { return typeof(TElDNSServiceLocationRecord); }
		}

		public override object @new() {
			return new TElDNSServiceLocationRecord();
		}
	}
}}

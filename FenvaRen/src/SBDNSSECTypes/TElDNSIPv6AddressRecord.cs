/*
 * Holds an IPv6 address record, keeping the address as text and converting it to and from exactly
 * 16 bytes of record data. SaveRData writes the text through WriteIPv6Address, and Read turns
 * FData back into text through IPv6ToString.
 */
using System;
using System.Security.Cryptography;
using SBDNSSECUtils;

namespace SBDNSSECTypes {
	[System.Runtime.InteropServices.ComVisible(true)]
public class TElDNSIPv6AddressRecord : TElDNSResourceRecord {

	protected internal string FAddress;


	protected internal override int CalcRData() {

	// The record data size is fixed at 16 bytes, whatever the address text is.
	return 16;

		
	}

	protected internal override void SaveRData(ref byte[] Buffer, ref int Index) {

	SBDNSSECUtils.__Global.WriteIPv6Address(FAddress, ref Buffer, ref Index);

		
	}

	public TElDNSIPv6AddressRecord() : base()  {

	TElDNSIPv6AddressRecord _ = this;
	FAddress = SBStrUtils.__Global.EmptyString;
	_.ResourceType = TSBDNSResourceType.dnsIPv6Address;
		
	}

	public override void Destroy() {

	SBUtils.__Global.ReleaseString(ref FAddress);
	base.Destroy();
		
	}

	public override void Assign(TElDNSResourceRecord Source)  {

	base.Assign(Source);
	if (Source is TElDNSIPv6AddressRecord) {
		FAddress = (Source as TElDNSIPv6AddressRecord).FAddress;
	}
		
	}

	public override void Read(byte[] Buffer, ref ushort Offset) {

	base.Read(Buffer, ref Offset);
	// Any size other than 16 raises error 42807 before conversion, and a null FData counts as size
	// 0. FAddress is therefore only replaced from a full 16-byte value.
	if ((FData == null ? 0 : FData.Length) != 16) {
		throw new SBDNSSECUtils.EElDNSSECError(42807, "Invalid IPv6 (AAAA) record data size: {0} (expected 16 bytes)", (FData == null ? 0 : FData.Length)
		);
	}
	FAddress = SBDNSSECUtils.__Global.IPv6ToString(FData);
		
	}

	public string Address 
	{
		get { return FAddress; }
		set { FAddress = value; }
	}
	public override TElDNSResourceRecord.MetaClass GetMetaClass() {
		return MetaClass.fInstance;
	}



	public new class MetaClass : TElDNSResourceRecord.MetaClass {

		internal static readonly MetaClass fInstance;
		static MetaClass() {
			fInstance = new TElDNSIPv6AddressRecord.MetaClass();
		}
		public static MetaClass Instance { get { return fInstance; }}
		public MetaClass() : base() {
		}

		public override Type ActualType {
			get { return typeof(TElDNSIPv6AddressRecord); }
		}

		public override object @new() {
			return new TElDNSIPv6AddressRecord();
		}
	}
}}

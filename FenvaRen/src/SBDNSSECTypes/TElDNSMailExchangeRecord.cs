/*
 * Holds a mail exchange record made of a 16-bit preference followed by the exchange host as a
 * domain name. SaveRData writes the two in that order. Read picks them out of the whole message
 * buffer, at a position fixed from the Offset passed in rather than from FData.
 */
using System;
using System.Security.Cryptography;
using SBDNSSECUtils;

namespace SBDNSSECTypes {
	[System.Runtime.InteropServices.ComVisible(true)]
public class TElDNSMailExchangeRecord : TElDNSResourceRecord {

	protected internal string FExchange;
	protected internal ushort FPreference;


	protected internal override int CalcRData() {

	// Two bytes go to the preference, plus the name's characters and two more bytes for the
	// encoded name; an exchange of 12 characters gives 2 + 12 + 2 = 16.
	return 2
		+ (FExchange == null ? 0 : FExchange.Length)
		+ 2;

		
	}

	protected internal override void SaveRData(ref byte[] Buffer, ref int Index) {

	SBUtils.__Global.SwapUInt16(FPreference, ref Buffer, ref Index);
	SBDNSSECUtils.__Global.WriteDomainName(FExchange, ref Buffer, ref Index);

		
	}

	public TElDNSMailExchangeRecord() : base()  {

	TElDNSMailExchangeRecord _ = this;
	FExchange = SBStrUtils.__Global.EmptyString;
	FPreference = 0;
	_.ResourceType = TSBDNSResourceType.dnsMailExchange;
		
	}

	public override void Destroy() {

	SBUtils.__Global.ReleaseString(ref FExchange);
	base.Destroy();
		
	}

	public override void Assign(TElDNSResourceRecord Source)  {

	base.Assign(Source);
	if (Source is TElDNSMailExchangeRecord) {
		FExchange = (Source as TElDNSMailExchangeRecord).FExchange;
		FPreference = (Source as TElDNSMailExchangeRecord).FPreference;
	}
		
	}

	public override void Read(byte[] Buffer, ref ushort Offset) {

	// Pos is captured before base.Read advances Offset, so it stays relative to where the record
	// started on entry.
	ushort Pos = Offset;

	base.Read(Buffer, ref Offset);
	Pos += 2;

	// Fields are read only when the record carries data; otherwise Preference and Exchange keep
	// their current values.
	if ((FData == null ? 0 : FData.Length) > 0) {
		SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Pos);
		FPreference = SBUtils.__Global.SwapUInt16(Buffer, (uint)(Pos));
		Pos += 2;

		SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Pos);
		// ReadDomainName reads from the full Buffer rather than FData and advances Pos past the
		// name.
		FExchange = SBDNSSECUtils.__Global.ReadDomainName(Buffer, ref Pos);
	}
		
	}

	public string Exchange 
	{
		get { return FExchange; }
		set { FExchange = value; }
	}

	public ushort Preference 
	{
		get { return FPreference; }
		set { FPreference = value; }
	}
	public override TElDNSResourceRecord.MetaClass GetMetaClass() {
		return MetaClass.fInstance;
	}



	public new class MetaClass : TElDNSResourceRecord.MetaClass {

		internal static readonly MetaClass fInstance;
		static MetaClass() {
			fInstance = new TElDNSMailExchangeRecord.MetaClass();
		}
		public static MetaClass Instance { get { return fInstance; }}
		public MetaClass() : base() {
		}

		public override Type ActualType {
			get { return typeof(TElDNSMailExchangeRecord); }
		}

		public override object @new() {
			return new TElDNSMailExchangeRecord();
		}
	}
}}

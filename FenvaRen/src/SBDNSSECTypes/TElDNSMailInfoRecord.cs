/*
 * Holds a mail information record made of two domain names, in order the mailbox for errors and
 * then the responsible mailbox. CalcRData and SaveRData size and write the two names. Read takes
 * them one after the other from the whole message buffer, starting two bytes past the Offset given
 * on entry.
 */
using System;
using System.Security.Cryptography;
using SBDNSSECUtils;

namespace SBDNSSECTypes {
	[System.Runtime.InteropServices.ComVisible(true)]
public class TElDNSMailInfoRecord : TElDNSResourceRecord {

	protected internal string FMailboxForErrors;
	protected internal string FResponsibleMailbox;


	protected internal override int CalcRData() {

	// Each name counts its characters plus two bytes, so names of 3 and 5 characters give 3 + 2 +
	// 5 + 2 = 12.
	return (FMailboxForErrors == null ? 0 : FMailboxForErrors.Length)
		+ 2
		+ (FResponsibleMailbox == null ? 0 : FResponsibleMailbox.Length)
		+ 2;

		
	}

	protected internal override void SaveRData(ref byte[] Buffer, ref int Index) {

	SBDNSSECUtils.__Global.WriteDomainName(FMailboxForErrors, ref Buffer, ref Index);
	SBDNSSECUtils.__Global.WriteDomainName(FResponsibleMailbox, ref Buffer, ref Index);

		
	}

	public TElDNSMailInfoRecord() : base()  {

	TElDNSMailInfoRecord _ = this;
	FMailboxForErrors = SBStrUtils.__Global.EmptyString;
	FResponsibleMailbox = SBStrUtils.__Global.EmptyString;
	_.ResourceType = TSBDNSResourceType.dnsMailInfo;
		
	}

	public override void Destroy() {

	SBUtils.__Global.ReleaseString(ref FMailboxForErrors);
	SBUtils.__Global.ReleaseString(ref FResponsibleMailbox);
	base.Destroy();
		
	}

	public override void Assign(TElDNSResourceRecord Source)  {

	base.Assign(Source);
	if (Source is TElDNSMailInfoRecord) {
		FMailboxForErrors = (Source as TElDNSMailInfoRecord).FMailboxForErrors;
		FResponsibleMailbox = (Source as TElDNSMailInfoRecord).FResponsibleMailbox;
	}
		
	}

	public override void Read(byte[] Buffer, ref ushort Offset) {

	// Pos is taken before base.Read moves Offset on, so name parsing starts from the caller's
	// position plus two.
	ushort Pos = Offset;

	base.Read(Buffer, ref Offset);
	Pos += 2;

	// With empty record data both names keep their current values.
	if ((FData == null ? 0 : FData.Length) > 0) {
		// Pos is passed by reference, so the second name is read from where the first one ended.
		FMailboxForErrors = SBDNSSECUtils.__Global.ReadDomainName(Buffer, ref Pos);
		FResponsibleMailbox = SBDNSSECUtils.__Global.ReadDomainName(Buffer, ref Pos);
	}
		
	}

	public string MailboxForErrors 
	{
		get { return FMailboxForErrors; }
		set { FMailboxForErrors = value; }
	}

	public string ResponsibleMailbox 
	{
		get { return FResponsibleMailbox; }
		set { FResponsibleMailbox = value; }
	}
	public override TElDNSResourceRecord.MetaClass GetMetaClass() {
		return MetaClass.fInstance;
	}



	public new class MetaClass : TElDNSResourceRecord.MetaClass {

		internal static readonly MetaClass fInstance;
		static MetaClass() {
			fInstance = new TElDNSMailInfoRecord.MetaClass();
		}
		public static MetaClass Instance { get { return fInstance; }}
		public MetaClass() : base() {
		}

		public override Type ActualType {
			get { return typeof(TElDNSMailInfoRecord); }
		}

		public override object @new() {
			return new TElDNSMailInfoRecord();
		}
	}
}}

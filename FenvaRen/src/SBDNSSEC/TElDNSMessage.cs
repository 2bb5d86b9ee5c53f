/*
 * Holds one DNS message (header fields, the four record sections and EDNS extension settings) and
 * converts it to and from wire format. Read clears the message, checks for the 12-byte header and
 * unpacks the ID, flags and section counts. It then walks Questions, Answers, Authorities and
 * Additionals in that order, passing one offset by reference through every item, and finally moves
 * the first extensions record out of Additionals into Extensions. Write does the reverse into a
 * temporary stream, appending an extensions record when Extensions is enabled. Numeric codes and
 * their enum forms are kept as pairs that setters update together.
 */
using System;
using SBUtils;
using SBDNSSECTypes;
using SBSocket;
using SBConstants;
using SBDNSSECUtils;
using SBStreams;

namespace SBDNSSEC
{
	/// <summary>
	/// Encapsulates properties and methods for working with DNS Messages.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElDNSMessage :  SBUtils.TSBDisposableBase 
	{
		protected internal bool FAuthenticated;
		
		protected internal bool FAuthoritative;
		
		protected internal bool FCheckingDisabled;
		
		protected internal TElDNSMessageExtensions FExtensions;
		
		protected internal ushort FID;
		
		/// <summary>
		/// Raw response code; paired with FResponseCode. Read may widen it with bits taken from the
		/// extensions record.
		/// </summary>
		protected internal ushort FRCode;
		
		/// <summary>
		/// Raw 4-bit opcode; kept paired with FOperation by SetOpCode, SetOperation and
		/// UnpackFlags.
		/// </summary>
		protected internal byte FOpCode;
		
		protected internal TSBDNSOperationCode FOperation;
		
		protected internal bool FRecursionAvailable;
		
		protected internal bool FRecursionDesired;
		
		protected internal TSBDNSResponseCode FResponseCode;
		
		protected internal bool FTruncated;
		
		protected internal TSBDNSMessageType FType;
		
		protected internal TElDNSQuestionList FQuestions;
		
		protected internal TElDNSResourceRecordSet FAnswers;
		
		protected internal TElDNSResourceRecordSet FAuthorities;
		
		protected internal TElDNSResourceRecordSet FAdditionals;
		
		protected internal bool FZ;
		
		/// <summary>
		/// Splits the 16-bit header flags word into fields by masks. Example: 0x8180 gives a
		/// response (bit 0x8000) with opcode 0, RecursionDesired (0x100) and RecursionAvailable
		/// (0x80) set, and response code 0.
		/// </summary>
		protected internal virtual void UnpackFlags(ushort Value)
		{
			if ((Value & 0x8000) == 0)
			{
				FType = SBDNSSECTypes.TSBDNSMessageType.dnsQuery;
			}
			else
			{
				FType = SBDNSSECTypes.TSBDNSMessageType.dnsResponse;
			}
			// Bits 11 to 14 hold the opcode, so masking with 0x7800 and shifting right by 11
			// yields 0 to 15.
			FOpCode = (byte)((uint)(Value & 0x7800) >> 11);
			FOperation = SBDNSSECUtils.__Global.OpCodeToOperationCode(FOpCode);
			FAuthoritative = !(((Value & 0x400) == 0));
			FTruncated = !(((Value & 0x200) == 0));
			FRecursionDesired = !(((Value & 0x100) == 0));
			FRecursionAvailable = !(((Value & 0x80) == 0));
			FZ = !(((Value & 0x40) == 0));
			FAuthenticated = !(((Value & 0x20) == 0));
			FCheckingDisabled = !(((Value & 0x10) == 0));
			FRCode = (ushort)(Value & 0xF);
			FResponseCode = SBDNSSECUtils.__Global.RCodeToResponseCode(FRCode, true);
		}
		
		/// <summary>
		/// The question reads its own fields and moves Offset past them, so the next section starts
		/// where it stops.
		/// </summary>
		protected internal virtual void ReadQuestion(byte[] Buffer, ref ushort Offset)
		{
			TElDNSQuestion vQuestion = FQuestions.Add();
			vQuestion.Read(Buffer, ref Offset);
		}
		
		/// <summary>
		/// Reads a record's owner name, type, class and TTL here. A bounds check of the current
		/// offset precedes each field, and a failing check ends the whole Read.
		/// </summary>
		protected internal virtual void ReadResourceRecord(byte[] Buffer, ref ushort Offset, TElDNSResourceRecordSet Records)
		{
			SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Offset);
			string vName = SBDNSSECUtils.__Global.ReadDomainName(Buffer, ref Offset);
			SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Offset);
			ushort vCode = (ushort)(SBUtils.__Global.SwapUInt16(Buffer, Offset));
			Offset += 2;
			SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Offset);
			ushort vClass = (ushort)(SBUtils.__Global.SwapUInt16(Buffer, Offset));
			Offset += 2;
			SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Offset);
			uint vTimeToLive = SBUtils.__Global.SwapUInt32(Buffer, Offset);
			Offset += 4;

			const ushort OPTRESOURCECODE = 0x0029;
			const ushort DSQCLASS = 0x0001;

			// Records whose type is not 0x29 and whose class is not 1 are skipped: the next 16
			// bits are the data length, and Offset moves past them. Example: a length of 4 moves
			// Offset 2 + 4 = 6 bytes beyond the TTL.
			if (((vCode != OPTRESOURCECODE) && (vClass != DSQCLASS)))
			{
				SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Offset);
				vCode = (ushort)(SBUtils.__Global.SwapUInt16(Buffer, Offset));
				Offset += 2;
				Offset += vCode;
			}
			else
			{
				// The record object is chosen from the type code, given the header values already
				// parsed, and then reads the remaining data itself starting at the current Offset.
				TElDNSResourceRecord vRecord = Records.Add(SBDNSSECUtils.__Global.ResourceCodeToType(vCode));
				vRecord.Name = vName;
				vRecord.ResourceClass = vClass;
				vRecord.ResourceCode = vCode;
				vRecord.TimeToLive = vTimeToLive;
				vRecord.Read(Buffer, ref Offset);
				vRecord = null;
			}
			SBUtils.__Global.ReleaseString(ref vName);
		}
		
		/// <summary>
		/// These setters pass the value to Assign on the existing object rather than replacing the
		/// field, so the message keeps its own instance and Destroy frees only what it created.
		/// </summary>
		protected internal void SetAdditionals(TElDNSResourceRecordSet Value)
		{
			FAdditionals.Assign(Value);
		}
		
		protected internal void SetAnswers(TElDNSResourceRecordSet Value)
		{
			FAnswers.Assign(Value);
		}
		
		protected internal void SetAuthorities(TElDNSResourceRecordSet Value)
		{
			FAuthorities.Assign(Value);
		}
		
		protected internal void SetExtensions(TElDNSMessageExtensions Value)
		{
			FExtensions.Assign(Value);
		}
		
		protected internal void SetQuestions(TElDNSQuestionList Value)
		{
			FQuestions.Assign(Value);
		}
		
		/// <summary>
		/// The conversion runs only when the value changes. Setting the value the field already
		/// holds leaves the paired enum as it is, e.g. OpCode = 0 right after Clear keeps Operation
		/// unknown.
		/// </summary>
		protected internal void SetOpCode(byte Value)
		{
			if (FOpCode != Value)
			{
				FOperation = SBDNSSECUtils.__Global.OpCodeToOperationCode(Value);
				FOpCode = Value;
			}
		}
		
		protected internal void SetOperation(TSBDNSOperationCode Value)
		{
			if (FOperation != Value)
			{
				FOpCode = SBDNSSECUtils.__Global.OperationCodeToOpCode(Value);
				FOperation = Value;
			}
		}
		
		/// <summary>
		/// Same pairing rule as SetOpCode, for the numeric code and the response-code enum.
		/// </summary>
		protected internal void SetRCode(ushort Value)
		{
			if (FRCode != Value)
			{
				FResponseCode = SBDNSSECUtils.__Global.RCodeToResponseCode(Value, true);
				FRCode = Value;
			}
		}
		
		protected internal void SetResponseCode(TSBDNSResponseCode Value)
		{
			if (FResponseCode != Value)
			{
				FRCode = SBDNSSECUtils.__Global.ResponseCodeToRCode(Value);
				FResponseCode = Value;
			}
		}
		
		/// <summary>
		/// The defaults differ from Clear: a new message is a standard query with no error, while
		/// Clear resets both to their unknown values.
		/// </summary>
		public TElDNSMessage()
			: base()
		{
			FID = 0;
			FAuthoritative = false;
			FOperation = SBDNSSECTypes.TSBDNSOperationCode.dnsStandardQuery;
			FRecursionAvailable = false;
			FRecursionDesired = false;
			FResponseCode = SBDNSSECTypes.TSBDNSResponseCode.dnsNoError;
			FTruncated = false;
			FType = SBDNSSECTypes.TSBDNSMessageType.dnsQuery;
			FExtensions = new TElDNSMessageExtensions();
			FQuestions = new TElDNSQuestionList();
			FAnswers = new TElDNSResourceRecordSet();
			FAuthorities = new TElDNSResourceRecordSet();
			FAdditionals = new TElDNSResourceRecordSet();
			FZ = false;
		}
		
		/// <summary>
		/// Clear runs first so the collections are emptied before each owned object is freed and
		/// the field set to null.
		/// </summary>
		public override void Destroy()
		{
			Clear();
			object vObject = FExtensions;
			SBUtils.__Global.FreeAndNil(ref vObject);
			FExtensions = (TElDNSMessageExtensions)vObject;
			vObject = FAdditionals;
			SBUtils.__Global.FreeAndNil(ref vObject);
			FAdditionals = (TElDNSResourceRecordSet)vObject;
			vObject = FAuthorities;
			SBUtils.__Global.FreeAndNil(ref vObject);
			FAuthorities = (TElDNSResourceRecordSet)vObject;
			vObject = FAnswers;
			SBUtils.__Global.FreeAndNil(ref vObject);
			FAnswers = (TElDNSResourceRecordSet)vObject;
			vObject = FQuestions;
			SBUtils.__Global.FreeAndNil(ref vObject);
			FQuestions = (TElDNSQuestionList)vObject;
			base.Destroy();
		}
		
		/// <summary>
		/// Scalar fields are copied directly, bypassing the setters, so each code/enum pair arrives
		/// as-is. Sub-objects are handed to their own Assign. A null Source raises
		/// NullReferenceException.
		/// </summary>
		public virtual void Assign(TElDNSMessage Source)
		{
			FAuthenticated = Source.FAuthenticated;
			FAuthoritative = Source.FAuthoritative;
			FCheckingDisabled = Source.FCheckingDisabled;
			FExtensions.Assign(Source.FExtensions);
			FID = Source.FID;
			FOpCode = Source.FOpCode;
			FOperation = Source.FOperation;
			FRCode = Source.FRCode;
			FRecursionAvailable = Source.FRecursionAvailable;
			FRecursionDesired = Source.FRecursionDesired;
			FResponseCode = Source.FResponseCode;
			FTruncated = Source.FTruncated;
			FType = Source.FType;
			FQuestions.Assign(Source.FQuestions);
			FAnswers.Assign(Source.FAnswers);
			FAuthorities.Assign(Source.FAuthorities);
			FAdditionals.Assign(Source.FAdditionals);
		}
		
		public virtual void Clear()
		{
			FAuthenticated = false;
			FAuthoritative = false;
			FCheckingDisabled = false;
			FExtensions.Clear();
			FID = 0;
			FOpCode = 0;
			FOperation = SBDNSSECTypes.TSBDNSOperationCode.dnsUnknownOperation;
			FRCode = 0;
			FRecursionAvailable = false;
			FRecursionDesired = false;
			FResponseCode = SBDNSSECTypes.TSBDNSResponseCode.dnsUnknownResponse;
			FTruncated = false;
			FType = SBDNSSECTypes.TSBDNSMessageType.dnsQuery;
			FQuestions.Clear();
			FAnswers.Clear();
			FAuthorities.Clear();
			FAdditionals.Clear();
		}
		
		/// <summary>
		/// Any earlier content is discarded first, so a failed Read leaves a partly filled message
		/// rather than the old one.
		/// </summary>
		public virtual void Read(byte[] Buffer)
		{
			Clear();
			
			// 12 bytes is the fixed header: ID, flags, then four 16-bit section counts.
			if ((Buffer == null ? 0 : Buffer.Length) < 12)
				throw new SBDNSSECUtils.EElDNSSECError(42801, "Invalid DNS message size: {0} (expected at least 12 bytes)", Buffer == null ? 0 : Buffer.Length);
			FID = (ushort)(SBUtils.__Global.SwapUInt16(Buffer, 0));
			UnpackFlags((ushort)(SBUtils.__Global.SwapUInt16(Buffer, 2)));
			// Each count is read from a 16-bit field, so it is 0 to 65535. A zero count skips that
			// section's loop.
			int vQDCount = SBUtils.__Global.SwapUInt16(Buffer, 4);
			int vANCount = SBUtils.__Global.SwapUInt16(Buffer, 6);
			int vNSCount = SBUtils.__Global.SwapUInt16(Buffer, 8);
			int vARCount = SBUtils.__Global.SwapUInt16(Buffer, 10);
			ushort vOffset = 12;
			int i;
			
			if (vQDCount > 0)
			{
				
				for (i = 0; i <= vQDCount - 1; i++)
				{
					// The offset is checked before each item, so a count larger than the buffer
					// holds stops with an error at the first item past the end.
					SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, vOffset);
					ReadQuestion(Buffer, ref vOffset);
				}
			}
			
			if (vANCount > 0)
			{
				
				for (i = 0; i <= vANCount - 1; i++)
				{
					SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, vOffset);
					ReadResourceRecord(Buffer, ref vOffset, FAnswers);
				}
			}
			
			if (vNSCount > 0)
			{
				
				for (i = 0; i <= vNSCount - 1; i++)
				{
					SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, vOffset);
					ReadResourceRecord(Buffer, ref vOffset, FAuthorities);
				}
			}
			
			if (vARCount > 0)
			{

				for (i = 0; i < vARCount; i++)
				{
					SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, vOffset);
					ReadResourceRecord(Buffer, ref vOffset, FAdditionals);
				}
				

				// Only the first extensions record is moved. Breaking right after Delete also
				// avoids walking a list whose indexes just shifted, and any further extensions
				// records stay in Additionals.
				for (i = 0; i < FAdditionals.Count; i++)
				{
					if (FAdditionals[i].ResourceType == TSBDNSResourceType.dnsExtensions)
					{
						FExtensions.Assign(FAdditionals[i] as TElDNSExtensionsRecord);
						// The extensions record's response code is merged by bitwise OR and
						// written back, e.g. header code 3 and extension value 16 give 19.
						// ResponseCode is not recomputed here.
						FRCode = (ushort)(FRCode | FExtensions.ResponseCode);
						FExtensions.ResponseCode = FRCode;
						FAdditionals.Delete(i);
						break;
					}
				}

			}
		}
		
		/// <summary>
		/// Mirrors Read: header, then the sections in the same order. It is built in a private
		/// memory stream, so the caller's stream is written only once every part has succeeded.
		/// </summary>
		public virtual void Write(System.IO.Stream Stream)
		{
			// One scratch array is reused for each 16-bit header field, written in the byte order
			// Read expects.
			byte[] vTemp = SBUtils.__Global.EmptyArray();
			System.IO.Stream vMessage = new System.IO.MemoryStream();
			try
			{
				SBUtils.__Global.SwapUInt16(FID, ref vTemp);
				vMessage.Write(vTemp, 0, 2);
				SBUtils.__Global.SwapUInt16(PackFlags(), ref vTemp);
				vMessage.Write(vTemp, 0, 2);
				SBUtils.__Global.SwapUInt16((ushort)(FQuestions.Count), ref vTemp);
				vMessage.Write(vTemp, 0, 2);
				SBUtils.__Global.SwapUInt16((ushort)(FAnswers.Count), ref vTemp);
				vMessage.Write(vTemp, 0, 2);
				SBUtils.__Global.SwapUInt16((ushort)(FAuthorities.Count), ref vTemp);
				vMessage.Write(vTemp, 0, 2);
				// The extensions record is not kept in Additionals but generated at the end, so
				// the additional count includes one extra entry for it. Example: 2 additionals
				// with Extensions enabled writes 3.
				if (FExtensions.Enabled)
					SBUtils.__Global.SwapUInt16((ushort)(FAdditionals.Count + 1), ref vTemp);
				else
					SBUtils.__Global.SwapUInt16((ushort)(FAdditionals.Count), ref vTemp);
				vMessage.Write(vTemp, 0, 2);
				SBUtils.__Global.ReleaseArray(ref vTemp);
				int i;
				int vLast;
				vLast = FQuestions.Count - 1;
				
				for (i = 0; i <= vLast; i++)
				{
					FQuestions[i].Write(vMessage);
				}
				vLast = FAnswers.Count - 1;
				
				for (i = 0; i <= vLast; i++)
				{
					FAnswers[i].Write(vMessage);
				}
				vLast = FAuthorities.Count - 1;
				
				for (i = 0; i <= vLast; i++)
				{
					FAuthorities[i].Write(vMessage);
				}
				vLast = FAdditionals.Count - 1;
				
				for (i = 0; i <= vLast; i++)
				{
					FAdditionals[i].Write(vMessage);
				}
				if (FExtensions.Enabled)
				{
					// Built fresh from the Extensions settings, matching Read, which moves such a
					// record out of Additionals into Extensions.
					TElDNSExtensionsRecord vOpt = new TElDNSExtensionsRecord();
					vOpt.Flags = FExtensions.Flags;
					vOpt.PayloadSize = FExtensions.PayloadSize;
					vOpt.ResponseCode = FExtensions.ResponseCode;
					vOpt.Version = FExtensions.Version;
					vOpt.Write(vMessage);
				}
				// The complete buffered message is copied in one step. Any exception before this
				// point leaves Stream untouched.
				SBStreams.__Global.CopyStream(vMessage, Stream, 0, vMessage.Length, false);
			}
			finally
			{
				object vObject = vMessage;
				SBUtils.__Global.FreeAndNil(ref vObject);
			}
		}
		
		public bool Authenticated
		{
			get
			{
				return FAuthenticated;
			}
			set
			{
				FAuthenticated = value;
			}
		}
		
		public bool Authoritative
		{
			get
			{
				return FAuthoritative;
			}
			set
			{
				FAuthoritative = value;
			}
		}
		
		public bool CheckingDisabled
		{
			get
			{
				return FCheckingDisabled;
			}
			set
			{
				FCheckingDisabled = value;
			}
		}
		
		/// <summary>
		/// Assigning this property copies into the existing extensions object via SetExtensions; it
		/// does not replace it.
		/// </summary>
		public TElDNSMessageExtensions Extensions
		{
			get
			{
				return FExtensions;
			}
			set
			{
				SetExtensions(value);
			}
		}
		
		public ushort ID
		{
			get
			{
				return FID;
			}
			set
			{
				FID = value;
			}
		}
		
		public TSBDNSMessageType MessageType
		{
			get
			{
				return FType;
			}
			set
			{
				FType = value;
			}
		}
		
		public byte OpCode
		{
			get
			{
				return FOpCode;
			}
			set
			{
				SetOpCode(value);
			}
		}
		
		public TSBDNSOperationCode Operation
		{
			get
			{
				return FOperation;
			}
			set
			{
				SetOperation(value);
			}
		}
		
		/// <summary>
		/// Setting RCode also updates ResponseCode through SetRCode, and setting ResponseCode
		/// updates RCode.
		/// </summary>
		public ushort RCode
		{
			get
			{
				return FRCode;
			}
			set
			{
				SetRCode(value);
			}
		}
		
		public bool RecursionAvailable
		{
			get
			{
				return FRecursionAvailable;
			}
			set
			{
				FRecursionAvailable = value;
			}
		}
		
		public bool RecursionDesired
		{
			get
			{
				return FRecursionDesired;
			}
			set
			{
				FRecursionDesired = value;
			}
		}
		
		public TSBDNSResponseCode ResponseCode
		{
			get
			{
				return FResponseCode;
			}
			set
			{
				SetResponseCode(value);
			}
		}
		
		public bool Truncated
		{
			get
			{
				return FTruncated;
			}
			set
			{
				FTruncated = value;
			}
		}
		
		public bool Z
		{
			get
			{
				return FZ;
			}
			set
			{
				FZ = value;
			}
		}
		
		public TElDNSQuestionList Questions
		{
			get
			{
				return FQuestions;
			}
			set
			{
				SetQuestions(value);
			}
		}
		
		public TElDNSResourceRecordSet Answers
		{
			get
			{
				return FAnswers;
			}
			set
			{
				SetAnswers(value);
			}
		}
		
		public TElDNSResourceRecordSet Authorities
		{
			get
			{
				return FAuthorities;
			}
			set
			{
				SetAuthorities(value);
			}
		}
		
		public TElDNSResourceRecordSet Additionals
		{
			get
			{
				return FAdditionals;
			}
			set
			{
				SetAdditionals(value);
			}
		}

		/// <summary>
		/// Returns the shared descriptor for this type, letting callers reach the type and a
		/// factory without a concrete reference.
		/// </summary>
		public virtual TElDNSMessage.MetaClass GetMetaClass()
		{
			return TElDNSMessage.MetaClass.fInstance;
		}
		
		public class MetaClass 
		{
			internal static readonly TElDNSMessage.MetaClass fInstance;
			
			public MetaClass()
				: base()
			{
			}
			
			public static TElDNSMessage.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public virtual System.Type ActualType
			{
				get
				{
					return typeof(TElDNSMessage);
				}
			}
			
			static MetaClass()
			{
				fInstance = new TElDNSMessage.MetaClass();
			}
			
			public virtual object @new()
			{
				return new TElDNSMessage();
			}
		}
	}
}

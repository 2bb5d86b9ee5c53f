/*
 * Defines CRL error codes, extension flag bits and format codes, a lazily created shared CRL
 * object factory, and CRL extension classes that turn their typed fields into the DER bytes of an
 * extension value and back. Every extension class overrides the same TElCustomExtension members.
 * GetOID returns a fixed identifier, so SetOID does nothing. SetValue first hands the raw bytes to
 * the base class and then parses them into fields, GetValue rebuilds bytes from the fields, and
 * Clear resets them. All SetValue overrides except the authority key identifier one handle bad
 * framing without raising an error, either keeping the fields or setting a default. Classes owning
 * a TElGeneralNames create it in the constructor and free it in Destroy before the base teardown.
 */
using System;
using System.Runtime.InteropServices;

namespace SBCRL
{
	[ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// Error codes are consecutive integers from 8705 to 8720, one per failure kind.
		/// </summary>
		public const int SB_CRL_ERROR_INVALID_FORMAT  =  8705;
		public const int SB_CRL_ERROR_BAD_SIGNATURE_ALGORITHM  =  8706;
		public const int SB_CRL_ERROR_INVALID_ISSUER  =  8707;
		public const int SB_CRL_ERROR_INVALID_SIGNATURE  =  8708;
		public const int SB_CRL_ERROR_UNSUPPORTED_VERSION  =  8709;
		public const int SB_CRL_ERROR_UNSUPPORTED_ALGORITHM  =  8710;
		public const int SB_CRL_ERROR_INVALID_CERTIFICATE  =  8711;
		public const int SB_CRL_ERROR_ALREADY_EXISTS  =  8712;
		public const int SB_CRL_ERROR_NOT_FOUND  =  8713;
		public const int SB_CRL_ERROR_PRIVATE_KEY_NOT_FOUND  =  8714;
		public const int SB_CRL_ERROR_UNSUPPORTED_CERTIFICATE  =  8715;
		public const int SB_CRL_ERROR_INTERNAL_ERROR  =  8716;
		public const int SB_CRL_ERROR_BUFFER_TOO_SMALL  =  8717;
		public const int SB_CRL_ERROR_NOTHING_TO_VERIFY  =  8718;
		public const int SB_CRL_ERROR_NO_SIGNED_CRL_FOUND  =  8719;
		public const int SB_CRL_ERROR_ABSTRACT_ERROR  =  8720;

		/// <summary>
		/// These five flags are distinct powers of two, so they can be ORed into one mask.
		/// </summary>
		public const short crlAuthorityKeyIdentifier  =  1;
		public const short crlIssuerAlternativeName  =  2;
		public const short crlCRLNumber  =  4;
		public const short crlDeltaCRLIndicator  =  8;
		public const short crlIssuingDistributionPoint  =  16;
		/// <summary>
		/// These four reuse the values 1, 2, 4 and 8 of the group above, so a mask is only
		/// meaningful when read against one group.
		/// </summary>
		public const short crlReasonCode  =  1;
		public const short crlHoldInstructionCode  =  2;
		public const short crlInvalidityDate  =  4;
		public const short crlCertificateIssuer  =  8;

		/// <summary>
		/// Encoding format codes; 0 means the format is not known.
		/// </summary>
		public const int crlfUnknown  =  0;
		public const int crlfDER  =  1;
		public const int crlfPEM  =  2;

		internal const double YEAR2050 = 54789;
		internal const string SInvalidCRL = "Invalid CRL";
		internal const string SNumberTooLong = "Number is too long to fit into 32 bit integer";
		internal const string SInvalidCRLEntry = "Invalid CRL entry";
		internal const string SCannotCloneAbstractObject = "Cannot clone abstract CRL object";
		internal const string SInconsistentCRLFactoryMode = "Inconsistent CRL factory mode";

		internal static SBConstants.TByteArrayConst SB_OID_EXT_AUTHORITYKEYIDENTIFIER = (SBConstants.TByteArrayConst)   "U\x1D\x23";

		internal static SBConstants.TByteArrayConst SB_OID_EXT_ISSUERALTERNATIVENAME = (SBConstants.TByteArrayConst)   "U\x1D\x12";

		internal static SBConstants.TByteArrayConst SB_OID_EXT_CRLNUMBER = (SBConstants.TByteArrayConst)   "U\x1D\x14";

		internal static SBConstants.TByteArrayConst SB_OID_EXT_DELTACRLINDICATOR = (SBConstants.TByteArrayConst)   "U\x1D\x1B";

		internal static SBConstants.TByteArrayConst SB_OID_EXT_ISSUINGDISTRIBUTIONPOINT = (SBConstants.TByteArrayConst)   "U\x1D\x1C";

		internal static SBConstants.TByteArrayConst SB_OID_EXT_REASONCODE = (SBConstants.TByteArrayConst)   "U\x1D\x15";

		internal static SBConstants.TByteArrayConst SB_OID_EXT_HOLDINSTRUCTIONCODE = (SBConstants.TByteArrayConst)   "U\x1D\x17";

		internal static SBConstants.TByteArrayConst SB_OID_EXT_INVALIDITYDATE = (SBConstants.TByteArrayConst)   "U\x1D\x18";

		internal static SBConstants.TByteArrayConst SB_OID_EXT_CERTIFICATEISSUER = (SBConstants.TByteArrayConst)   "U\x1D\x1D";

		/// <summary>
		/// Holds the shared factory once created; it is read through CRLObjectFactory.
		/// </summary>
		internal static TElCRLObjectFactory G_CRLObjectFactory = null;

		internal static SBConstants.TByteArrayConst SB_OID_EXT_HIC_NONE = (SBConstants.TByteArrayConst)   "";

		internal static SBConstants.TByteArrayConst SB_OID_EXT_HIC_CALLISSUER = (SBConstants.TByteArrayConst)   "";

		internal static SBConstants.TByteArrayConst SB_OID_EXT_HIC_REJECT = (SBConstants.TByteArrayConst)   "";

		/// <summary>
		/// Returns the process-wide factory, creating it on first use with double-checked locking.
		/// The unlocked null test skips the lock once the factory exists, and the second test under
		/// the lock stops two threads that both saw null from creating and registering two
		/// factories.
		/// </summary>
		public static TElCRLObjectFactory CRLObjectFactory()
		{
			
			if (G_CRLObjectFactory == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_CRLObjectFactory == null)
					{
						G_CRLObjectFactory = new TElCRLObjectFactory();
						SBUtils.__Global.RegisterGlobalObject(G_CRLObjectFactory);
					}
				}
				finally
				{
					// Runs in finally so the lock is released even if construction throws, in
					// which case the field stays null and a later call tries again.
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			return G_CRLObjectFactory;
		}
		
		public __Global()
		{
		}
	}

	/// <summary>
	/// Empty subclass exposing the same constants and factory accessor under another name.
	/// </summary>
	[ComVisible(true)]
	public class Unit : __Global
	{
	}

	/// <summary>
	/// Authority key identifier extension holding an optional key identifier, an optional issuer
	/// name list and an optional serial number.
	/// </summary>
	[ComVisible(true)]
	public class TElAuthorityKeyIdentifierCRLExtension : SBX509Ext.TElCustomExtension
	{
		private byte[] FKeyIdentifier;
		private SBX509Ext.TElGeneralNames FAuthorityCertIssuer;
		private byte[] FAuthorityCertSerial;
		/// <summary>
		/// Backs IssuerSet; GetValue writes the issuer element only when this is true, whether or
		/// not the list holds any names.
		/// </summary>
		private bool FSaveIssuer;
		
		/// <summary>
		/// Resets to an empty extension: both byte arrays get length zero, the issuer list is
		/// emptied and IssuerSet is cleared, so GetValue then yields an empty SEQUENCE.
		/// </summary>
		protected internal override void Clear()
		{
			
			SBUtils.__Global.SetLength(ref FKeyIdentifier, 0);
			SBUtils.__Global.SetLength(ref FAuthorityCertSerial, 0);
			FAuthorityCertIssuer.Clear();
			IssuerSet = false;
		}

		protected internal override byte[] GetOID()
		{
			return (byte[]) __Global.SB_OID_EXT_AUTHORITYKEYIDENTIFIER;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}
		
		/// <summary>
		/// Parses exactly one SEQUENCE whose optional elements are checked in the order [0]
		/// primitive key identifier, [1] constructed issuer, [2] primitive serial. Each check looks
		/// at position I, which advances only after a match. A SEQUENCE holding only [2] is still
		/// read, but one holding [2] before [0] yields only the serial. Fields whose element is
		/// absent keep their previous values, and later extra elements are ignored. A buffer that
		/// fails to load, or is not one SEQUENCE, raises the invalid extension error.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			
			base.SetValue(Value);
			var Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Tag.LoadFromBuffer(Value))
				{
					if ((Tag.Count == 1) && (Tag.GetField(0).CheckType(48 /* 0x30 */, true)))
					{
						var SeqTag = Tag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
						var I = 0;
						if ((I < SeqTag.Count) && (SeqTag.GetField(I).CheckType(128 /* 0x80 */, false)))
						{
							FKeyIdentifier = (SeqTag.GetField(I) as SBASN1Tree.TElASN1SimpleTag).Content;
							I++;
						}
						if ((I < SeqTag.Count) && (SeqTag.GetField(I).CheckType(161 /* 0xA1 */, true)))
						{
							FAuthorityCertIssuer.LoadFromTag(SeqTag.GetField(I) as SBASN1Tree.TElASN1ConstrainedTag, true);
							// Loading an issuer marks IssuerSet so a later GetValue writes it
							// back.
							IssuerSet = true;
							I++;
						}
						if ((I < SeqTag.Count) && (SeqTag.GetField(I).CheckType(130 /* 0x82 */, false)))
							FAuthorityCertSerial = (SeqTag.GetField(I) as SBASN1Tree.TElASN1SimpleTag).Content;
					}
					else
						RaiseInvalidExtensionError();
				}
				else
					RaiseInvalidExtensionError();
			}
			finally
			{
				// The tree is freed in finally, also on the error path.
				object __temp_object1 = Tag;
				SBUtils.__Global.FreeAndNil(ref __temp_object1);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag) (__temp_object1);
			}
		}
		
		/// <summary>
		/// Builds the SEQUENCE in the fixed order key identifier, issuer, serial. Null or empty
		/// byte arrays are left out.
		/// </summary>
		protected internal override byte[] GetValue()
		{
			var Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			Tag.TagId = 48 /* 0x30 */;
			if (((FKeyIdentifier != null) ? FKeyIdentifier.Length : 0) > 0)
			{
				var Tag1 = Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				Tag1.TagId = 128 /* 0x80 */;
				Tag1.Content = SBUtils.__Global.CloneArray((byte[])FKeyIdentifier);
			}
			if (FSaveIssuer)
			{
				var Tag1 = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
				FAuthorityCertIssuer.SaveToTag(Tag1);
				// The tag id is set after SaveToTag so the issuer element carries the context tag
				// 0xA1 whatever id SaveToTag assigned.
				Tag1.TagId = 161 /* 0xA1 */;
			}
			if (((FAuthorityCertSerial != null) ? FAuthorityCertSerial.Length : 0) > 0)
			{
				var Tag1 = Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				Tag1.TagId = 130 /* 0x82 */;
				Tag1.Content = SBUtils.__Global.CloneArray((byte[])FAuthorityCertSerial);
			}
			var I = 0;
			byte[] Result = null;
			SBUtils.__Global.SetLength(ref Result, 0);
			Tag.SaveToBuffer(ref Result, ref I);
			SBUtils.__Global.SetLength(ref Result, I);
			Tag.SaveToBuffer(ref Result, ref I);
			SBUtils.__Global.SetLength(ref Result, I);
			object __temp_object1 = Tag;
			SBUtils.__Global.FreeAndNil(ref __temp_object1);
			Tag = (SBASN1Tree.TElASN1ConstrainedTag) (__temp_object1);
			return Result;
		}

		protected internal void SetKeyIdentifier(byte[] V)
		{
			FKeyIdentifier = SBUtils.__Global.CloneArray(V);
		}

		protected internal void SetAuthorityCertSerial(byte[] V)
		{
			FAuthorityCertSerial = SBUtils.__Global.CloneArray(V);
		}

		public TElAuthorityKeyIdentifierCRLExtension() : base()
		{
			
			FAuthorityCertIssuer = new SBX509Ext.TElGeneralNames();
			IssuerSet = false;
		}

		/// <summary>
		/// Frees the owned issuer list before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			
			object __temp_object1 = FAuthorityCertIssuer;
			SBUtils.__Global.FreeAndNil(ref __temp_object1);
			FAuthorityCertIssuer = (SBX509Ext.TElGeneralNames) (__temp_object1);
			base.Destroy();
		}

		public byte[] KeyIdentifier
		{
			get { return FKeyIdentifier; }
			set { SetKeyIdentifier((byte[])(value)); }
		}

		public SBX509Ext.TElGeneralNames AuthorityCertIssuer
		{
			get { return FAuthorityCertIssuer; }
		}

		public byte[] AuthorityCertSerial
		{
			get { return FAuthorityCertSerial; }
			set { SetAuthorityCertSerial((byte[])(value)); }
		}

		public bool IssuerSet
		{
			get { return FSaveIssuer; }
			set { FSaveIssuer = value; }
		}
	}

	/// <summary>
	/// CRL number extension keeping the content octets of a DER INTEGER and converting them to and
	/// from int for Number.
	/// </summary>
	[ComVisible(true)]
	public class TElCRLNumberCRLExtension : SBX509Ext.TElCustomExtension
	{
		private byte[] FBinaryNumber;
		
		/// <summary>
		/// An empty array is encoded by GetValue as the integer 0 and read by GetNumber as 0.
		/// </summary>
		protected internal override void Clear()
		{
			FBinaryNumber = SBUtils.__Global.EmptyArray();
		}

		protected internal override byte[] GetOID()
		{
			return (byte[]) __Global.SB_OID_EXT_CRLNUMBER;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		/// <summary>
		/// Accepts only tag 2 with a one-byte length that fits in the remaining bytes; anything
		/// else returns early and leaves FBinaryNumber unchanged. Example: 02 02 01 00 gives Size 2
		/// and FBinaryNumber = 01 00, and bytes after Size are ignored.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			byte[] Decoded = null;
			base.SetValue(Value);
			if ((((Value != null) ? Value.Length : 0) < 2) || (Value[0] != 2))
			{
				return;
			}
			var Size = Value[1];
			if (Size > Value.Length - 2)
			{
				return;
			}
			SBUtils.__Global.SetLength(ref Decoded, Size);
			SBUtils.__Global.SBMove(Value, 2, Decoded, 0, Size);
			FBinaryNumber = Decoded;
		}

		/// <summary>
		/// Writes tag 2, a one-byte length and the stored bytes; an empty number becomes 02 01 00.
		/// </summary>
		protected internal override byte[] GetValue()
		{
			byte[] Result = null;
			if (((FBinaryNumber != null) ? FBinaryNumber.Length : 0) == 0)
			{
				SBUtils.__Global.SetLength(ref Result, 3);
				Result[0] = 2;
				Result[1] = 1;
				Result[2] = 0;
			}
			else
			{
				SBUtils.__Global.SetLength(ref Result, 2 + ((FBinaryNumber != null) ? FBinaryNumber.Length : 0));
				Result[0] = 2;
				Result[1] = (byte) ((FBinaryNumber != null) ? FBinaryNumber.Length : 0);
				SBUtils.__Global.SBMove(FBinaryNumber, 0, Result, 2, (FBinaryNumber != null) ? FBinaryNumber.Length : 0);
			}
			return Result;
		}

		/// <summary>
		/// Combines the stored bytes big-endian by walking from the last byte with a shift growing
		/// by 8. Example: 01 02 gives 0x02 &lt;&lt; 0 | 0x01 &lt;&lt; 8 = 258. Empty gives 0, and
		/// five or more bytes throw EElCRLError.
		/// </summary>
		protected internal int GetNumber()
		{
			int Result;
			if (((FBinaryNumber != null) ? FBinaryNumber.Length : 0) == 0)
			{
				Result = 0;
			}
			else
			{
				if (((FBinaryNumber != null) ? FBinaryNumber.Length : 0) < 5)
				{
					Result = 0;
					var Shift = 0;
					var J = 1;
					var I = (FBinaryNumber != null) ? FBinaryNumber.Length : 0;
					if (I >= J)
					{
						var step = -1;
						do
						{
							Result |= this.FBinaryNumber[I - 1 + 0] << Shift;
							Shift += 8;
							I += step;
						} while (I != (J - 1));
					}
				}
				else
				{
					throw new EElCRLError("Number is too long to fit into 32 bit integer");
				}
			}
			return Result;
		}

		protected internal void SetNumber(int Value)
		{
			if (Value == 0)
			{
				SBUtils.__Global.SetLength(ref FBinaryNumber, 0);
			}
			else
			{
				var B = SBUtils.__Global.GetBytes32((uint) Value);
				var I = 0;
				while ((B[I] == 0) && (I < 4))
					I++;
				SBUtils.__Global.SetLength(ref FBinaryNumber, 4 - I);
				SBUtils.__Global.SBMove(B, I, FBinaryNumber, 0, (FBinaryNumber != null) ? FBinaryNumber.Length : 0);
				SBUtils.__Global.ReleaseArray(ref B);
			}
		}

		protected internal void SetBinaryNumber(byte[] V)
		{
			FBinaryNumber = SBUtils.__Global.CloneArray(V);
		}

		public int Number
		{
			get { return GetNumber(); }
			set { SetNumber(value); }
		}

		public byte[] BinaryNumber
		{
			get { return FBinaryNumber; }
			set { SetBinaryNumber((byte[])(value)); }
		}

		public TElCRLNumberCRLExtension() : base()
		{
		}
	}

	/// <summary>
	/// Delta CRL indicator extension using the same INTEGER encoding and int conversions as the CRL
	/// number class, under its own identifier.
	/// </summary>
	[ComVisible(true)]
	public class TElDeltaCRLIndicatorCRLExtension : SBX509Ext.TElCustomExtension
	{
		private byte[] FBinaryNumber;
		
		protected internal override void Clear()
		{
			FBinaryNumber = SBUtils.__Global.EmptyArray();
		}

		protected internal override byte[] GetOID()
		{
			return (byte[]) __Global.SB_OID_EXT_DELTACRLINDICATOR;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		/// <summary>
		/// Same rules as the CRL number parser: tag 2 and a one-byte length within bounds,
		/// otherwise the stored number is kept.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			byte[] Decoded = null;
			base.SetValue(Value);
			if ((((Value != null) ? Value.Length : 0) < 2) || (Value[0] != 2))
			{
				return;
			}
			var Size = Value[1];
			if (Size > Value.Length - 2)
			{
				return;
			}
			SBUtils.__Global.SetLength(ref Decoded, Size);
			SBUtils.__Global.SBMove(Value, 2, Decoded, 0, Size);
			FBinaryNumber = Decoded;
		}

		protected internal override byte[] GetValue()
		{
			byte[] Result = null;
			if (((FBinaryNumber != null) ? FBinaryNumber.Length : 0) == 0)
			{
				SBUtils.__Global.SetLength(ref Result, 3);
				Result[0] = 2;
				Result[1] = 1;
				Result[2] = 0;
			}
			else
			{
				SBUtils.__Global.SetLength(ref Result, 2 + ((FBinaryNumber != null) ? FBinaryNumber.Length : 0));
				Result[0] = 2;
				Result[1] = (byte) ((FBinaryNumber != null) ? FBinaryNumber.Length : 0);
				SBUtils.__Global.SBMove(FBinaryNumber, 0, Result, 2, (FBinaryNumber != null) ? FBinaryNumber.Length : 0);
			}
			return Result;
		}

		/// <summary>
		/// Bytes are combined big-endian from the last one, as in the CRL number class; more than
		/// four throw.
		/// </summary>
		protected internal int GetNumber()
		{
			int Result;
			if (((FBinaryNumber != null) ? FBinaryNumber.Length : 0) == 0)
			{
				Result = 0;
			}
			else
			{
				if (((FBinaryNumber != null) ? FBinaryNumber.Length : 0) < 5)
				{
					Result = 0;
					var Shift = 0;
					var J = 1;
					var I = (FBinaryNumber != null) ? FBinaryNumber.Length : 0;
					if (I >= J)
					{
						var step = -1;
						do
						{
							Result |= this.FBinaryNumber[I - 1 + 0] << Shift;
							Shift += 8;
							I += step;
						} while (I != (J - 1));
					}
				}
				else
				{
					throw new EElCRLError("Number is too long to fit into 32 bit integer");
				}
			}
			return Result;
		}

		/// <summary>
		/// Zero empties the array; any other value is stored without leading zero bytes.
		/// </summary>
		protected internal void SetNumber(int Value)
		{
			if (Value == 0)
			{
				SBUtils.__Global.SetLength(ref FBinaryNumber, 0);
			}
			else
			{
				var B = SBUtils.__Global.GetBytes32((uint) Value);
				var I = 0;
				while ((B[I] == 0) && (I < 4))
					I++;
				SBUtils.__Global.SetLength(ref FBinaryNumber, 4 - I);
				SBUtils.__Global.SBMove(B, I, FBinaryNumber, 0, (FBinaryNumber != null) ? FBinaryNumber.Length : 0);
				SBUtils.__Global.ReleaseArray(ref B);
			}
		}

		protected internal void SetBinaryNumber(byte[] Value)
		{
			FBinaryNumber = SBUtils.__Global.CloneArray(Value);
		}

		public int Number
		{
			get { return GetNumber(); }
			set { SetNumber(value); }
		}

		public byte[] BinaryNumber
		{
			get { return FBinaryNumber; }
			set { SetBinaryNumber((byte[])(value)); }
		}

		public TElDeltaCRLIndicatorCRLExtension() : base()
		{
		}
	}

	/// <summary>
	/// Reason code extension: Reason holds a single bit, 1 &lt;&lt; code, and RemoveFromCRL stands
	/// for code 8.
	/// </summary>
	[ComVisible(true)]
	public class TElReasonCodeCRLExtension : SBX509Ext.TElCustomExtension
	{
		private int FReason;
		
		private bool FRemoveFromCRL;
		
		protected internal override void Clear()
		{
			
			// Reset to reason 1, which is code 0, with the remove flag off.
			FReason = 1;
			FRemoveFromCRL = false;
		}
		
		protected internal override byte[] GetOID()
		{
			return (byte[]) __Global.SB_OID_EXT_REASONCODE;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}
		
		/// <summary>
		/// Expects tag 10 and at least three bytes; B is the first content byte, or 0 if the length
		/// byte is 0. Codes 0 to 10 map through Alx to 1 &lt;&lt; code, so 3 gives 8, and code 8
		/// also sets RemoveFromCRL. A code above 10 leaves Reason at 1 and clears the flag. For
		/// codes 0 to 10 other than 8, the flag keeps its previous value. A short or wrongly tagged
		/// value only resets Reason to 1.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			
			base.SetValue(Value);
			FReason = 1;
			if ((((Value != null) ? Value.Length : 0) > 2) && (Value[0] == 10))
			{
				var B = (byte) (Value[1] >= 1 ? Value[2] : (byte) (0));
				if ((int)((long)(B)) <= 10)
				{
					FReason = Alx[(int)((long)B)];
					if (B == 8)
						FRemoveFromCRL = true;
				}
				else
				{
					FRemoveFromCRL = false;
				}
			}
		}
		
		/// <summary>
		/// Maps the state back to one code byte. RemoveFromCRL wins and gives 8, and each listed
		/// single bit gives its bit position, so 32 gives 5. Any other value, including 1, 128 and
		/// combined bits, gives 0. The result is always the three bytes 0A 01 code.
		/// </summary>
		protected internal override byte[] GetValue()
		{
			byte[] Result = null;
			byte B;
			if (FRemoveFromCRL)
			{
				B = 8;
			}
			else
			{
				if (FReason == 2)
				{
					B = 1;
				}
				else
				{
					if (FReason == 4)
					{
						B = 2;
					}
					else
					{
						if (FReason == 8)
						{
							B = 3;
						}
						else
						{
							if (FReason == 16)
							{
								B = 4;
							}
							else
							{
								if (FReason == 32)
								{
									B = 5;
								}
								else
								{
									if (FReason == 64)
									{
										B = 6;
									}
									else
									{
										if (FReason == 512)
										{
											B = 9;
										}
										else
										{
											if (FReason == 1024)
											{
												B = 10;
											}
											else
											{
												B = 0;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			SBUtils.__Global.SetLength(ref Result, 3);
			Result[0] = 10;
			Result[1] = 1;
			Result[2] = B;
			return Result;
		}

		public int Reason
		{
			get { return FReason; }
			set { FReason = value; }
		}

		public bool RemoveFromCRL
		{
			get { return FRemoveFromCRL; }
			set { FRemoveFromCRL = value; }
		}

		public TElReasonCodeCRLExtension() : base()
		{
		}
		/// <summary>
		/// Alx[i] equals 1 &lt;&lt; i for i from 0 to 10.
		/// </summary>
		private static readonly int[] Alx = new[] {1, 2, 4, 8, 16, 32, 64, 128, 256, 512, 1024};
	}

	/// <summary>
	/// Hold instruction code extension: Code selects one of three fixed identifiers written under
	/// tag 6.
	/// </summary>
	[ComVisible(true)]
	public class TElHoldInstructionCodeCRLExtension : SBX509Ext.TElCustomExtension
	{
		private TElInstructionCode FCode;

		protected internal override void Clear()
		{
			FCode = TElInstructionCode.icNone;
		}

		protected internal override byte[] GetOID()
		{
			return (byte[]) __Global.SB_OID_EXT_HOLDINSTRUCTIONCODE;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		/// <summary>
		/// Requires tag 6, more than three bytes and a one-byte length within bounds. The content
		/// is compared first with the call-issuer identifier, then with the reject identifier. No
		/// match, or any framing failure, gives icNone.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			byte[] Decoded = null;
			base.SetValue(Value);
			if ((((Value != null) ? Value.Length : 0) > 3) && (Value[0] == 6) && (Value[1] <= Value.Length - 2))
			{
				var Size = Value[1];
				SBUtils.__Global.SetLength(ref Decoded, Size);
				SBUtils.__Global.SBMove(Value, 2, Decoded, 0, Size);
				if (SBUtils.__Global.CompareContent(Decoded, __Global.SB_OID_EXT_HIC_CALLISSUER))
					FCode = TElInstructionCode.icCallIssuer;
				else
				{
					if (SBUtils.__Global.CompareContent(Decoded, __Global.SB_OID_EXT_HIC_REJECT))
						FCode = TElInstructionCode.icReject;
					else
					{
						FCode = TElInstructionCode.icNone;
					}
				}
			}
			else
			{
				FCode = TElInstructionCode.icNone;
			}
			SBUtils.__Global.ReleaseArray(ref Decoded);
		}
		
		/// <summary>
		/// Writes tag 6, the identifier length as one byte and the identifier bytes for the current
		/// code; any code other than icNone and icCallIssuer takes the reject branch.
		/// </summary>
		protected internal override byte[] GetValue()
		{
			
			byte[] Result;
			if (FCode == TElInstructionCode.icNone)
			{
				Result = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetByteArrayFromByte((byte) 6), 
					SBUtils.__Global.GetByteArrayFromByte((byte) __Global.SB_OID_EXT_HIC_NONE.Length()), 
					(byte[]) __Global.SB_OID_EXT_HIC_NONE);
			}
			else
			{
				if (FCode == TElInstructionCode.icCallIssuer)
				{
					Result = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetByteArrayFromByte((byte) 6), 
						SBUtils.__Global.GetByteArrayFromByte((byte) __Global.SB_OID_EXT_HIC_CALLISSUER.Length()), 
						(byte[]) __Global.SB_OID_EXT_HIC_CALLISSUER);
				}
				else
				{
					Result = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetByteArrayFromByte((byte) 6), 
						SBUtils.__Global.GetByteArrayFromByte((byte) __Global.SB_OID_EXT_HIC_REJECT.Length()), 
						(byte[]) __Global.SB_OID_EXT_HIC_REJECT);
				}
			}
			return Result;
		}

		public TElInstructionCode Code
		{
			get { return FCode; }
			set { FCode = value; }
		}

		public TElHoldInstructionCodeCRLExtension() : base()
		{
		}
	}

	/// <summary>
	/// Invalidity date extension storing one DateTime.
	/// </summary>
	[ComVisible(true)]
	public class TElInvalidityDateCRLExtension : SBX509Ext.TElCustomExtension
	{
		private DateTime FDate;

		protected internal override void Clear()
		{
			// The OLE Automation zero date used here differs from the DateTime.MinValue that
			// SetValue assigns on bad framing.
			FDate = DateTime.FromOADate(0);
		}

		protected internal override byte[] GetOID()
		{
			return (byte[]) __Global.SB_OID_EXT_INVALIDITYDATE;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		/// <summary>
		/// Requires tag 24, more than three bytes and a one-byte length within bounds, else the
		/// date becomes DateTime.MinValue. The content is parsed as GeneralizedTime. If that throws
		/// and DefaultExceptionHandler returns false, the same bytes are parsed again as UTCTime;
		/// otherwise the exception propagates.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			byte[] Decoded = null;
			string S = null;
			base.SetValue(Value);
			if ((((Value != null) ? Value.Length : 0) > 3) && (Value[0] == 24) && (Value[1] <= Value.Length - 2))
			{
				var Size = Value[1];
				SBUtils.__Global.SetLength(ref Decoded, Size);
				SBUtils.__Global.SBMove(Value, 2, Decoded, 0, Size);
				try
				{
					S = SBUtils.__Global.StringOfBytes(Decoded);
					FDate = SBUtils.__Global.GeneralizedTimeToDateTime(S);
				}
				catch (Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
						throw;
					else
						FDate = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(Decoded), false);
				}
				SBUtils.__Global.ReleaseArray(ref Decoded);
				SBUtils.__Global.ReleaseString(ref S);
			}
			else
			{
				FDate = DateTime.MinValue;
			}
		}
		
		/// <summary>
		/// Always encodes as GeneralizedTime under tag 24, even when the value was read as UTCTime.
		/// </summary>
		protected internal override byte[] GetValue()
		{
			
			var S = SBUtils.__Global.DateTimeToGeneralizedTime(FDate);
			return SBASN1.__Global.WriteStringPrimitive((byte) 24, S);
		}

		public DateTime InvalidityDate
		{
			get { return FDate; }
			set { FDate = value; }
		}

		public TElInvalidityDateCRLExtension() : base()
		{
		}
	}
	
	
	/// <summary>
	/// Certificate issuer extension wrapping one general names list that it owns.
	/// </summary>
	[ComVisible(true)]
	public class TElCertificateIssuerCRLExtension : SBX509Ext.TElCustomExtension
	{
		private SBX509Ext.TElGeneralNames FIssuer;
		
		protected internal override void Clear()
		{ 
			FIssuer.Clear();
		}

		protected internal override byte[] GetOID()
		{
			return (byte[]) __Global.SB_OID_EXT_CERTIFICATEISSUER;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}
		
		/// <summary>
		/// Loads the buffer and, if its first element is constructed, reads the names from it. A
		/// buffer that fails to load, or whose first element is primitive, leaves FIssuer as it was
		/// with no error. LoadFromTag gets false here, unlike the true used for the authority key
		/// identifier issuer.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{ 
			
			base.SetValue(Value);
			var Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{ 
				if ((Tag.LoadFromBuffer(Value)) && (Tag.Count >= 1) && (Tag.GetField(0).IsConstrained))
				{
					FIssuer.LoadFromTag(Tag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag, false);
				}
			}
			finally
			{
				object __temp_object1 = Tag;
				SBUtils.__Global.FreeAndNil(ref __temp_object1);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag) (__temp_object1);
			}
		}
		
		/// <summary>
		/// Saves the names into a fresh tree and encodes it with the same two-pass SaveToBuffer
		/// sizing as the authority key identifier class; the tree is freed in finally.
		/// </summary>
		protected internal override byte[] GetValue()
		{
			int I;

			var Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			byte[] Result = null;
			try
			{
				FIssuer.SaveToTag(Tag);
				I = 0;
				SBUtils.__Global.SetLength(ref Result, 0);
				Tag.SaveToBuffer(ref Result, ref I);
				SBUtils.__Global.SetLength(ref Result, I);
				Tag.SaveToBuffer(ref Result, ref I);
				SBUtils.__Global.SetLength(ref Result, I);
			}
			finally
			{
				object __temp_object1 = Tag;
				SBUtils.__Global.FreeAndNil(ref __temp_object1);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag) (__temp_object1);
			}
			return Result;
		}

		public TElCertificateIssuerCRLExtension() : base()
		{
			FIssuer = new SBX509Ext.TElGeneralNames();
		}

		/// <summary>
		/// Frees the owned list before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			object __temp_object1 = FIssuer;
			SBUtils.__Global.FreeAndNil(ref __temp_object1);
			FIssuer = (SBX509Ext.TElGeneralNames) (__temp_object1);
			base.Destroy();
		}

		public SBX509Ext.TElGeneralNames Issuer
		{
			get { return FIssuer; }
		}
	}
}

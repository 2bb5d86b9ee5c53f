/*
 * Parses a DER-encoded certificate revocation list kept as raw bytes, rather than as a stored
 * entry list. A lookup for a certificate parses the stored binary again and asks ParseCertList for
 * the matching entry. InternalLoadCRL checks an outer SEQUENCE of three fields and hands the first
 * field to ParseCertList. It then requires the second field's algorithm identifier to equal
 * FSignatureAlgorithm and takes the third field as the signature. A factory chooses between this
 * raw class and TElCertificateRevocationList by mode, and EElCRLError passes codes and message
 * formats to its base error type.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.ComponentModel;
#pragma warning disable 1057
#pragma warning disable 1591
#pragma warning disable 1573
namespace SBCRL
{
#region Public types
	[ToolboxItem(false)]
	[SBTypes.PopulateAsyncMethods(false)]
	[ComVisible(true)]
	public class TElRawCRL : TElAbstractCRL 
	{
	/// <summary>
	/// Rejects every item, so entries are never added to a list here; lookups go through
	/// InternalLoadCRL instead.
	/// </summary>
	internal protected override bool AddItemToList(TElRevocationItem Item)
	{
		return false;
	}
	
	/// <summary>
	/// Returns 0 on success or a nonzero code. Item is reset to null first, so a failure before
	/// ParseCertList leaves no stale item. The code is set before each group of checks, so an early
	/// return reports the stage that failed.
	/// </summary>
	internal protected int InternalLoadCRL(byte[] Source, bool LoadAllCerts, SBX509.TElX509Certificate Cert, ref TElRevocationItem Item)
	{
		TElRawCRL z = this;
		Item = null;
		SBASN1Tree.TElASN1ConstrainedTag Tag = null;
		int result = 0;
		SBASN1Tree.TElASN1ConstrainedTag Certs = null;
		SBAlgorithmIdentifier.TElAlgorithmIdentifier SigAlgId = null;
		object tempObject2 = null;
		try
		{
			result = 8705;
			Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			int LoadRes = Tag.LoadFromBufferSingle(Source);
			if (LoadRes == -1)
				return result;
			// The buffer must decode to exactly one top-level element.
			if (Tag.Count != 1)
				return result;
			Certs = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0));
			// The element must be a SEQUENCE of exactly three fields: a constrained list, an
			// algorithm identifier and a signature BIT STRING.
			if (!Certs.IsConstrained || Certs.TagId != SBPKIConstants.__Global.SB_ASN1_SEQUENCE || Certs.Count != 3)
				return result;
			if (Certs.GetField(0).IsConstrained == false)
				return result;
			result = z.ParseCertList((SBASN1Tree.TElASN1ConstrainedTag)(Certs.GetField(0)), LoadAllCerts, Cert, ref Item);
			if (result != 0)
				return result;
			// These record where the first field lies within Source and are set only after
			// ParseCertList succeeds.
			FTBSOffset = (int)Certs.GetField(0).TagOffset;
			FTBSLen = (int)Certs.GetField(0).TagSize;
			result = 8708;
			if (!Certs.GetField(1).IsConstrained)
				return result;
			try
			{
				// A failure in CreateFromTag returns the 8708 code, unless DefaultExceptionHandler
				// asks for a rethrow.
				SigAlgId = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag((SBASN1Tree.TElASN1ConstrainedTag)(Certs.GetField(1)));
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
				return result;
			}
			// The outer algorithm must match FSignatureAlgorithm, and the temporary identifier is
			// freed on both paths.
			if (!SigAlgId.Equals(FSignatureAlgorithm))
			{
				tempObject2 = SigAlgId;
				SBUtils.__Global.FreeAndNil(ref tempObject2);
				SigAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)(tempObject2);
				return result;
			}
			tempObject2 = SigAlgId;
			SBUtils.__Global.FreeAndNil(ref tempObject2);
			SigAlgId = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)(tempObject2);
			// A constrained or non-BIT STRING third field resets the code to 8705 rather than
			// 8708.
			if (Certs.GetField(2).IsConstrained || Certs.GetField(2).TagId != SBPKIConstants.__Global.SB_ASN1_BIT_STRING)
			{
				result = 8705;
				return result;
			}
			FSignature = ((SBASN1Tree.TElASN1SimpleTag)Certs.GetField(2)).Content;
			// Drops the first content byte only when it is zero, since in a BIT STRING that byte
			// is the unused-bits count. For example, content 00 AB CD becomes AB CD, while 03 AB
			// CD is kept whole.
			if (((  FSignature != null) ? ((System.Array)( FSignature)).Length : 0) > 0 && (int)FSignature[0] == 0)
				FSignature = SBUtils.__Global.CloneArray(FSignature, 1, ((  FSignature != null) ? ((System.Array)( FSignature)).Length : 0) - 1);
			result = 0;
		}
		finally
		{
			tempObject2 = Tag;
			SBUtils.__Global.FreeAndNil(ref tempObject2);
			Tag = (SBASN1Tree.TElASN1ConstrainedTag)(tempObject2);
		}
		// Reached only when every check passed, because early returns leave after the finally
		// block. The copy is skipped when Source is FCRLBinary itself, as in GetCertItem, so the
		// buffer is never released before it is cloned.
		if (Source != FCRLBinary)
		{
			SBUtils.__Global.ReleaseArray(ref FCRLBinary);
			FCRLBinary = SBUtils.__Global.CloneArray(Source);
		}
		return result;
	}
	
	/// <summary>
	/// Owner is not used. Delayed loading is turned off and legacy load mode is turned on.
	/// </summary>
	public TElRawCRL(System.ComponentModel.Component Owner)
	{
		FUseDelayedLoad = false;
		FUseLegacyLoadMode = true;
	}
	
	public TElRawCRL() : this((System.ComponentModel.Component)(null))
	{
	}
	
	public override void Destroy()
	{
		base.Destroy();
	}
	
	public override void Assign(TElAbstractCRL Source)
	{
		base.Assign(Source);
	}
	
	/// <summary>
	/// If Assign throws, the new object is freed before the exception is rethrown, so a failed
	/// clone hands nothing to the caller.
	/// </summary>
	public override TElAbstractCRL Clone()
	{
		TElAbstractCRL Result = new TElRawCRL(null);
		object tempObject2 = null;
		try
		{
			Result.Assign(this);
		}
		catch (System.Exception)
		{
			tempObject2 = Result;
			SBUtils.__Global.FreeAndNil(ref tempObject2);
			Result = (TElAbstractCRL)(tempObject2);
			throw;
		}
		return Result;
	}
	
	/// <summary>
	/// Each call parses the whole CRL again through GetCertItem and frees the returned item at
	/// once; only its existence matters.
	/// </summary>
	public override bool IsPresent(SBX509.TElX509Certificate Certificate)
	{
		TElRevocationItem Item = GetCertItem(Certificate);
		bool Result = !(Item == null);
		object tempObject2 = Item;
		SBUtils.__Global.FreeAndNil(ref tempObject2);
		Item = (TElRevocationItem)(tempObject2);
		return Result;
	}
	
	/// <summary>
	/// Parses FCRLBinary again for the given certificate with LoadAllCerts false. Any nonzero code
	/// yields null, so a malformed CRL and an absent certificate look the same here. The caller
	/// owns the returned item, as IsPresent shows by freeing it.
	/// </summary>
	public override TElRevocationItem GetCertItem(SBX509.TElX509Certificate Certificate)
	{
		TElRawCRL z = this;
		TElRevocationItem Result = null;	
		int Err = z.InternalLoadCRL(FCRLBinary, false, Certificate, ref Result);
		if (Err != 0)
			Result = null;
		return Result;
	}
	}
	
	[ComVisible(true)]
	public class TElRevocationItemInfo : SBUtils.TSBDisposableBase 
	{
	internal protected byte[] FSerialNumber;
	
	internal protected System.DateTime FRevocationDate;
	
	internal protected long FOffset;
	
	internal protected long FLength;
	
	/// <summary>
	/// Starts with an empty serial number, an empty date, and offset and length of zero.
	/// </summary>
	public TElRevocationItemInfo()
	{
		FSerialNumber = SBUtils.__Global.EmptyArray();
		FRevocationDate = SBUtils.__Global.EmptyDateTime();
		FOffset = 0;
		FLength = 0;
	}
	
	public override void Destroy()
	{
		base.Destroy();
	}
	}
	
	[SBTypes.PopulateAsyncMethods(true)]
	[ToolboxItem(true)]
	[ComVisible(true)]
	public class TElCRLObjectFactory : SBUtils.TSBComponentBase 
	{
	internal protected TSBCRLObjectFactoryMode FMode;
	
	public TElCRLObjectFactory()
	{
		FMode = TSBCRLObjectFactoryMode.cofmDefault;
	}
	
	/// <summary>
	/// cofmDefault and cofmPreferStandard both give the standard list, and only cofmPreferRaw gives
	/// TElRawCRL. Any other value of FMode, such as one cast from an out-of-range integer, throws
	/// EElCRLError.
	/// </summary>
	public TElAbstractCRL CreateDefaultCRLObject()
	{
		switch (FMode)
		{
			case TSBCRLObjectFactoryMode.cofmDefault : 
			case TSBCRLObjectFactoryMode.cofmPreferStandard : 
			
				return new TElCertificateRevocationList(null);
			
			case TSBCRLObjectFactoryMode.cofmPreferRaw : 
			
				return new TElRawCRL(null);
			
			default : 
				throw new EElCRLError(8716, "Inconsistent CRL factory mode");					
			
		}
	}
	
	public TElRawCRL CreateRawCRLObject()
	{
		return new TElRawCRL(null);
	}
	
	public TElCertificateRevocationList CreateStandardCRLObject()
	{
		return new TElCertificateRevocationList(null);
	}
	
	/// <summary>
	/// Mode is read on each call to CreateDefaultCRLObject, so a change affects only objects
	/// created afterwards.
	/// </summary>
	public TSBCRLObjectFactoryMode Mode { get{ return FMode;} set{ FMode = value;} }	
	}
	
	/// <summary>
	/// Every constructor forwards its arguments unchanged to the matching ESecureBlackboxError
	/// overload. Each pairs an error code, an optional supplementary code and a message or format
	/// with up to four parameters.
	/// </summary>
	[ComVisible(true)]
	public class EElCRLError : SBUtils.ESecureBlackboxError
	{
		public EElCRLError(string AMessage) : 
				base(AMessage)
		{
		}
		
		public EElCRLError(int AErrorCode, string AMessage) : 
				base(AErrorCode, AMessage)
		{
		}
		
		public EElCRLError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
				base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElCRLError(int AErrorCode, string AMessage, Exception InnerException) : 
				base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElCRLError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
				base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElCRLError(int AErrorCode, string AMessageFormat, string Param1) : 
				base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCRLError(int AErrorCode, string AMessageFormat, int Param1) : 
				base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCRLError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCRLError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCRLError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCRLError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCRLError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElCRLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElCRLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElCRLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCRLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCRLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCRLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCRLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	
#endregion
}

/*
 * Encodes and decodes a CMC status-info-v2 control attribute as an ASN.1 tree, along with two body
 * part reference types it uses. TElCMCStatusInfoV2Attribute holds a status integer, a list of body
 * part references, an optional status string and three detail forms; its Has flags pick which one
 * detail form is written. SaveToBuffer builds a SEQUENCE tree and asks each TElBodyPartPath to
 * write itself through SaveToTag. LoadFromBuffer checks the parsed tree's shape, rebuilds
 * TElBodyPartID or TElBodyPartPath entries through LoadFromTag, and sends the trailing element to
 * ReadValue. The attribute owns its list entries and detail objects and frees them in Destroy.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBPKCS10;

namespace SBCMC
{
	/// <summary>
	/// A structure that stores body part path.
	/// </summary>
	[ComVisible(true)]
	public class TElBodyPartPath : TElBodyPartReference
	{
		/// <summary>
		/// Sequence of body part numbers. It is empty after the default constructor and must be
		/// non-empty before SaveToTag is called.
		/// </summary>
		int[] FBodyPartPath;

		int[] GetBodyPartPath()
		{
			return FBodyPartPath;
		}

		void SetBodyPartPath(int[] Value)
		{
			FBodyPartPath = SBUtils.__Global.CloneArray(Value);
		}

		protected internal override void SaveToTag(TElASN1CustomTag Tag)
		{
			// A path with no elements cannot be encoded, so null and zero-length arrays are both
			// rejected before any child is added.
			if ((int)((FBodyPartPath == null) ? 0 : FBodyPartPath.Length) == 0)
				throw new EElCertificateRequestError("BodyPartPath property should contain at least one value");

			// Only a constrained tag can hold the INTEGER children, so a simple tag passed in is
			// an error.
			if (Tag is TElASN1ConstrainedTag)
			{
				TElASN1ConstrainedTag tmp = (TElASN1ConstrainedTag)(Tag);

				// 48 is the universal SEQUENCE tag with the constructed bit. Each path element
				// becomes one INTEGER child in order, so {1, 3} is written as SEQUENCE { INTEGER
				// 1, INTEGER 3 }.
				tmp.TagId = (byte)(48);

				for (int i = 0, stop_ = (int)((FBodyPartPath == null) ? 0 : FBodyPartPath.Length) - 1; i <= stop_; i++)
				{
					// AddField(false) appends a simple child and returns its index, which GetField
					// turns into the tag to fill.
					TElASN1SimpleTag tmpChild = (TElASN1SimpleTag)(tmp.GetField(tmp.AddField(false)));
					SBASN1Tree.__Global.ASN1WriteInteger(tmpChild, FBodyPartPath[i]);
				}
			}
			else
				throw new EElCertificateRequestError("Wrong ASN.1 tag type");
		}

		protected internal override void LoadFromTag(TElASN1CustomTag Tag)
		{
			if (Tag is TElASN1ConstrainedTag)
			{
				TElASN1ConstrainedTag tmp = (TElASN1ConstrainedTag)(Tag);

				// The array is resized to the child count first, so a SEQUENCE with no children
				// loads as an empty path and earlier contents are replaced.
				SBUtils.__Global.SetLength(ref FBodyPartPath, tmp.Count);

				for (int i = 0, stop_ = (int)(tmp.Count) - 1; i <= stop_; i++)
				{
					// Each child is cast to a simple tag, so a constructed child makes this cast
					// throw InvalidCastException rather than EElCertificateRequestError.
					TElASN1SimpleTag tmpChild = (TElASN1SimpleTag)(tmp.GetField(i));
					FBodyPartPath[i] = SBASN1Tree.__Global.ASN1ReadInteger(tmpChild);
				}
			}
			else
				throw new EElCertificateRequestError("Wrong ASN.1 tag type");
		}

		public TElBodyPartPath() : base()
		{
			// Starts with an empty path, which SaveToTag refuses until BodyPartPath is assigned.
			SBUtils.__Global.SetLength(ref FBodyPartPath, 0);
		}

		public TElBodyPartPath(int[] Value) : base()
		{
			// Unlike the BodyPartPath setter, this constructor keeps the given array without
			// passing it through CloneArray.
			FBodyPartPath = Value;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FBodyPartPath);
			base.Destroy();
		}

		public int[] BodyPartPath
		{
			get
			{
				return GetBodyPartPath();
			}

			set
			{
				SetBodyPartPath(value);
			}
		}
	}
}

namespace SBCMC
{
	/// <summary>
	/// A structure that stores extended fail information.
	/// </summary>
	[ComVisible(true)]
	public class TElExtendedFailInfo : TElBodyPartReference
	{
		/// <summary>
		/// OID content bytes without tag and length, taken from the OID element's Content in
		/// ReadExtendedFailInfo and written back under tag 6 by SaveToBuffer.
		/// </summary>
		byte[] FFailInfoOID;
		/// <summary>
		/// Full encoding of the value element, header included, as captured by
		/// ReadExtendedFailInfo. SaveToBuffer emits it with WriteHeader turned off.
		/// </summary>
		byte[] FFailInfoValue;
		byte[] GetFailInfoOID()
		{
			return FFailInfoOID;
		}

		void SetFailInfoOID(byte[] Value)
		{
			FFailInfoOID = SBUtils.__Global.CloneArray(Value);
		}

		byte[] GetFailInfoValue()
		{
			return FFailInfoValue;
		}

		void SetFailInfoValue(byte[] Value)
		{
			FFailInfoValue = SBUtils.__Global.CloneArray(Value);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref FFailInfoOID, ref FFailInfoValue);
			base.Destroy();
		}

		public byte[] FailInfoOID
		{
			get
			{
				return GetFailInfoOID();
			}

			set
			{
				SetFailInfoOID(value);
			}
		}

		public byte[] FailInfoValue
		{
			get
			{
				return GetFailInfoValue();
			}

			set
			{
				SetFailInfoValue(value);
			}
		}

		public TElExtendedFailInfo() : base()
		{
		}

	}
}

namespace SBCMC
{
	/// <summary>
	/// The CMC status info v2 attribute.
	/// </summary>
	[ComVisible(true)]
	public class TElCMCStatusInfoV2Attribute : TElControlAttribute
	{
		/// <summary>
		/// Status integer, written as the first child of the SEQUENCE; it starts at 0.
		/// </summary>
		int FCMCStatus;

		/// <summary>
		/// Body part references owned by this attribute. Loaded entries are TElBodyPartID or
		/// TElBodyPartPath, and Destroy frees each one.
		/// </summary>
		ArrayList FBodyList;

		string FStatusString;

		/// <summary>
		/// The three Has flags select the optional detail element. Each Read method sets exactly
		/// one of them to true, and SaveToBuffer checks them in the order fail, pend, extended.
		/// </summary>
		bool FHasFailInfo;

		bool FHasPendInfo;

		bool FHasExtendedFailInfo;

		int FFailInfo;

		/// <summary>
		/// Read only when the pend branch is taken in SaveToBuffer, which then uses its PendToken
		/// and PendTime.
		/// </summary>
		TElPendInfo FPendInfo;

		TElExtendedFailInfo FExtendedFailInfo;

		/// <summary>
		/// Identifies the attribute by SB_CMC_OID_STATUS_INFO_V2, which is also exposed through the
		/// read-only OID property.
		/// </summary>
		protected override byte[] GetOID()
		{
			return (byte[])SBConstants.__Global.SB_CMC_OID_STATUS_INFO_V2;
		}

		int GetCMCStatus()
		{
			return FCMCStatus;
		}

		void SetCMSStatus(int Value)
		{
			FCMCStatus = Value;
		}

		/// <summary>
		/// Entries that are null or not body part references come back as null through the as cast.
		/// </summary>
		TElBodyPartReference GetBodyList(int Index)
		{
			if (Index < 0 || Index >= (int)(FBodyList.Count))
				throw new ArgumentOutOfRangeException("Index out of range");

			return FBodyList[Index] as TElBodyPartReference;
		}

		int GetBodyListCount()
		{
			return FBodyList.Count;
		}

		/// <summary>
		/// Growing pads the list with null entries, which SaveToBuffer skips. Shrinking removes
		/// from the end, so setting a count of 3 to 1 removes index 2 and then index 1.
		/// </summary>
		void SetBodyListCount(int Value)
		{
			if (Value > (int)(FBodyList.Count))
			{
				for (int i = 1, stop_ = Value - (int)(FBodyList.Count); i <= stop_; i++)
					FBodyList.Add(null);
			}
			else
			{
				for (int i = 1, stop_ = (int)(FBodyList.Count) - Value; i <= stop_; i++)
					FBodyList.RemoveAt(-1 + FBodyList.Count);
			}
		}

		string GetStatusString()
		{
			return FStatusString;
		}

		void SetStatusString(string Value)
		{
			FStatusString = Value;
		}

		bool GetHasPendInfo()
		{
			return FHasPendInfo;
		}

		void SetHasPendInfo(bool Value)
		{
			FHasPendInfo = Value;
		}

		bool GetHasFailInfo()
		{
			return FHasFailInfo;
		}

		void SetHasFailInfo(bool Value)
		{
			FHasFailInfo = Value;
		}

		bool GetHasExtendedFailInfo()
		{
			return FHasExtendedFailInfo;
		}

		void SetHasExtendedFailInfo(bool Value)
		{
			FHasExtendedFailInfo = Value;
		}

		int GetFailInfo()
		{
			return FFailInfo;
		}

		void SetFailInfo(int Value)
		{
			FFailInfo = Value;
		}

		TElPendInfo GetPendInfo()
		{
			return FPendInfo;
		}

		void SetPendInfo(TElPendInfo Value)
		{
			FPendInfo = Value;
		}

		TElExtendedFailInfo GetExtendedFailInfo()
		{
			return FExtendedFailInfo;
		}

		void SetExtendedFailInfo(TElExtendedFailInfo Value)
		{
			FExtendedFailInfo = Value;
		}

		/// <summary>
		/// The body list starts empty, so SaveToBuffer throws until at least one reference is
		/// added.
		/// </summary>
		public TElCMCStatusInfoV2Attribute() : base()
		{
			FCMCStatus = 0;
			FBodyList = new ArrayList();
			FStatusString = "";
			FHasFailInfo = false;
			FHasPendInfo = false;
			FHasExtendedFailInfo = false;
			FFailInfo = 0;
			FPendInfo = null;
			FExtendedFailInfo = null;
		}

		public override void Destroy()
		{
			object tmpObj;
			{
				// Each list entry is freed before the list itself, so references passed to
				// AddBodyPartReference must not be freed by the caller afterwards.
				for (int i = 0, stop_ = (int)(FBodyList.Count) - 1; i <= stop_; i++)
				{
					tmpObj = FBodyList[i] as TElBodyPartReference;
					SBUtils.__Global.FreeAndNil(ref tmpObj);
				}
			}

			tmpObj = FBodyList;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FBodyList = (ArrayList)tmpObj;
			// A detail object is null when no matching data was read or assigned, hence the
			// checks.
			if (FPendInfo != null)
			{
				tmpObj = FPendInfo;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				FPendInfo = (TElPendInfo)tmpObj;
			}
			if (FExtendedFailInfo != null)
			{
				tmpObj = FExtendedFailInfo;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				FExtendedFailInfo = (TElExtendedFailInfo)tmpObj;
			}

			base.Destroy();
		}

		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool result = false;
			// The temporary root tree is freed in finally, whether encoding succeeds or throws.
			TElASN1ConstrainedTag tmp = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				tmp.TagId = (byte)(48);

				TElASN1SimpleTag tmpChild = (TElASN1SimpleTag)(tmp.GetField(tmp.AddField(false)));
				SBASN1Tree.__Global.ASN1WriteInteger(tmpChild, FCMCStatus);

				// An empty body list throws here, after the status child has been added but before
				// anything is written to Buffer.
				if ((int)(FBodyList.Count) == 0)
					throw new EElCertificateRequestError("BodyList property should contain at least one value");

				TElASN1ConstrainedTag tmpChild2 = (TElASN1ConstrainedTag)(tmp.GetField(tmp.AddField(true)));
				tmpChild2.TagId = (byte)(48);

				// Each reference becomes one child of the inner SEQUENCE: a TElBodyPartID as a
				// simple tag, a TElBodyPartPath as a nested SEQUENCE of INTEGERs. Entries of any
				// other type, including null, are skipped.
				for (int i = 0, stop_ = (int)(FBodyList.Count) - 1; i <= stop_; i++)
				{
					object tmpRef = FBodyList[i];
					if (tmpRef is TElBodyPartID)
					{
						tmpChild = (TElASN1SimpleTag)(tmpChild2.GetField(tmpChild2.AddField(false)));
						((TElBodyPartID)(tmpRef)).SaveToTag(tmpChild);
					}
					else if (tmpRef is TElBodyPartPath)
					{
						TElASN1ConstrainedTag tmpChild3 = (TElASN1ConstrainedTag)(tmpChild2.GetField(tmpChild2.AddField(true)));
						((TElBodyPartPath)(tmpRef)).SaveToTag(tmpChild3);
					}
				}

				// The status string is optional and is left out when it is null or empty.
				if (((FStatusString == null) ? 0 : FStatusString.Length) > 0)
				{
					tmpChild = (TElASN1SimpleTag)(tmp.GetField(tmp.AddField(false)));
					tmpChild.WriteHeader = false;
					tmpChild.Content = SBASN1.__Global.WriteUTF8String(FStatusString);
				}

				// Only one detail element is written even if several flags are true. With
				// HasFailInfo and HasPendInfo both set, only the FailInfo INTEGER appears.
				if (FHasFailInfo)
				{
					tmpChild = (TElASN1SimpleTag)(tmp.GetField(tmp.AddField(false)));
					SBASN1Tree.__Global.ASN1WriteInteger(tmpChild, FFailInfo);
				}
				else if (FHasPendInfo)
				{
					// Pend info is a SEQUENCE holding the token as an OCTET STRING and the time as
					// GeneralizedTime. PendInfo must be non-null when this branch runs.
					tmpChild2 = (TElASN1ConstrainedTag)(tmp.GetField(tmp.AddField(true)));
					tmpChild2.TagId = (byte)(48);

					tmpChild = (TElASN1SimpleTag)(tmpChild2.GetField(tmpChild2.AddField(false)));
					tmpChild.WriteHeader = false;
					tmpChild.Content = SBASN1.__Global.WriteOctetString(FPendInfo.PendToken);

					tmpChild = (TElASN1SimpleTag)(tmpChild2.GetField(tmpChild2.AddField(false)));
					tmpChild.WriteHeader = false;
					tmpChild.Content = SBASN1.__Global.WriteGeneralizedTime(FPendInfo.PendTime);
				}
				else if (FHasExtendedFailInfo)
				{
					// Extended fail info is a SEQUENCE holding an OID tag (6) with FailInfoOID as
					// content, then the stored value bytes. ExtendedFailInfo must be non-null
					// here.
					tmpChild2 = (TElASN1ConstrainedTag)(tmp.GetField(tmp.AddField(true)));
					tmpChild2.TagId = (byte)(48);

					tmpChild = (TElASN1SimpleTag)(tmpChild2.GetField(tmpChild2.AddField(false)));
					tmpChild.TagId = (byte)(6);
					tmpChild.Content = FExtendedFailInfo.FailInfoOID;

					tmpChild = (TElASN1SimpleTag)(tmpChild2.GetField(tmpChild2.AddField(false)));
					tmpChild.WriteHeader = false;
					tmpChild.Content = FExtendedFailInfo.FailInfoValue;
				}

				result = tmp.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object tmpObj = tmp;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				tmp = (TElASN1ConstrainedTag)tmpObj;
			}
			return result;
		}

		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			TElASN1ConstrainedTag tmp = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// The buffer must parse into exactly one top-level element. Every shape check
				// below raises the same corrupted-value error.
				if (!tmp.LoadFromBuffer(Buffer, StartIndex, Size) || (int)(tmp.Count) != 1)
					throw new EElCertificateRequestError("Control attribute values is corrupted");

				if (!tmp.GetField(0).IsConstrained)
					throw new EElCertificateRequestError("Control attribute values is corrupted");

				TElASN1ConstrainedTag tmpChild = (TElASN1ConstrainedTag)(tmp.GetField(0));

				// The SEQUENCE holds 2 to 4 elements: the status INTEGER, the body list SEQUENCE,
				// then an optional UTF8String and an optional detail element.
				if (!tmpChild.CheckType(48, true) || tmpChild.Count < 2 || tmpChild.Count > 4)
					throw new EElCertificateRequestError("Control attribute values is corrupted");

				if (tmpChild.GetField(0).IsConstrained)
					throw new EElCertificateRequestError("Control attribute values is corrupted");

				TElASN1SimpleTag tmpChild2 = (TElASN1SimpleTag)(tmpChild.GetField(0));

				if (!tmpChild2.CheckType(2, false))
					throw new EElCertificateRequestError("Control attribute values is corrupted");

				FCMCStatus = SBASN1Tree.__Global.ASN1ReadInteger(tmpChild2);

				if (!(tmpChild.GetField(1).IsConstrained))
					throw new EElCertificateRequestError("Control attribute values is corrupted");

				TElASN1ConstrainedTag tmpChild3 = (TElASN1ConstrainedTag)(tmpChild.GetField(1));

				if (!tmpChild3.CheckType(48, true))
					throw new EElCertificateRequestError("Control attribute values is corrupted");

				// Earlier entries are dropped from the list before the decoded references are
				// added.
				FBodyList.Clear();

				for (int i = 0, stop_ = (int)(tmpChild3.Count) - 1; i <= stop_; i++)
				{
					TElBodyPartReference tmpRef;

					// An INTEGER (tag 2) becomes a TElBodyPartID and a SEQUENCE (48) becomes a
					// TElBodyPartPath. Any other element aborts the load.
					if (tmpChild3.GetField(i).CheckType(2, false))
					{
						TElASN1SimpleTag tmpTag = (TElASN1SimpleTag)(tmpChild3.GetField(i));
						tmpRef = new TElBodyPartID();
						((TElBodyPartID)(tmpRef)).LoadFromTag(tmpTag);
					}
					else if (tmpChild3.GetField(i).CheckType(48, true))
					{
						TElASN1ConstrainedTag tmpTag2 = (TElASN1ConstrainedTag)(tmpChild3.GetField(i));
						tmpRef = new TElBodyPartPath();
						((TElBodyPartPath)(tmpRef)).LoadFromTag(tmpTag2);
					}
					else
						throw new EElCertificateRequestError("Control attribute values is corrupted");

					FBodyList.Add(tmpRef);
				}

				// With 3 elements, the third is read as the status string if it is a UTF8String
				// (tag 12) and as the detail element otherwise. With 4 elements and a string
				// third, the fourth goes to ReadValue.
				if ((int)(tmpChild.Count) > 2)
				{
					TElASN1CustomTag tmpChild4 = tmpChild.GetField(2);
					if (tmpChild4.CheckType(12, false))
					{
						tmpChild2 = (TElASN1SimpleTag)(tmpChild4);
						FStatusString = SBStrUtils.__Global.UTF8ToStr(tmpChild2.Content);
						if ((int)(tmpChild.Count) == 4)
						{
							ReadValue(tmpChild.GetField(3));
						}
					}
					else
					{
						ReadValue(tmpChild4);
					}
				}
			}
			finally
			{
				object tmpObj = tmp;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				tmp = (TElASN1ConstrainedTag)tmpObj;
			}
		}

		/// <summary>
		/// Returns the new entry's index from ArrayList.Add. The attribute then frees the reference
		/// in Destroy.
		/// </summary>
		public int AddBodyPartReference(TElBodyPartReference Ref)
		{
			return FBodyList.Add(Ref);
		}

		public void RemoveBodyPartReferece(int Idx)
		{
			if (Idx < 0 || Idx >= (int)(FBodyList.Count))
				throw new ArgumentOutOfRangeException("Index out of range");
			FBodyList.RemoveAt(Idx);
		}

		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}

		public int CMCStatus
		{
			get
			{
				return GetCMCStatus();
			}

			set
			{
				SetCMSStatus(value);
			}
		}

		/// <summary>
		/// Read-only indexed access exposed under the name BodyList. Entries change only through
		/// AddBodyPartReference and RemoveBodyPartReferece.
		/// </summary>
		[IndexerName("BodyList")]
		public TElBodyPartReference this[int Index]
		{
			get
			{
				return GetBodyList(Index);
			}
		}

		public int BodyListCount
		{
			get
			{
				return GetBodyListCount();
			}
		}

		public string StatusString
		{
			get
			{
				return GetStatusString();
			}

			set
			{
				SetStatusString(value);
			}
		}

		public bool HasPendInfo
		{
			get
			{
				return GetHasPendInfo();
			}

			set
			{
				SetHasPendInfo(value);
			}
		}

		public bool HasFailInfo
		{
			get
			{
				return GetHasFailInfo();
			}

			set
			{
				SetHasFailInfo(value);
			}
		}

		public bool HasExtendedFailInfo
		{
			get
			{
				return GetHasExtendedFailInfo();
			}

			set
			{
				SetHasExtendedFailInfo(value);
			}
		}

		public int FailInfo
		{
			get
			{
				return GetFailInfo();
			}

			set
			{
				SetFailInfo(value);
			}
		}

		public TElPendInfo PendInfo
		{
			get
			{
				return GetPendInfo();
			}

			set
			{
				SetPendInfo(value);
			}
		}

		public TElExtendedFailInfo ExtendedFailInfo
		{
			get
			{
				return GetExtendedFailInfo();
			}

			set
			{
				SetExtendedFailInfo(value);
			}
		}

		public new class MetaClass : TElControlAttribute.MetaClass
		{
			internal static readonly TElCMCStatusInfoV2Attribute.MetaClass fInstance = new TElCMCStatusInfoV2Attribute.MetaClass();

			public MetaClass()
				: base()
			{
			}

			public static TElCMCStatusInfoV2Attribute.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TElCMCStatusInfoV2Attribute);
				}

			}

			public override object @new()
			{
				return new TElCMCStatusInfoV2Attribute();
			}

		}

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElCMCStatusInfoV2Attribute.MetaClass.fInstance;
		}

		/// <summary>
		/// Each Read method sets its own Has flag and clears the other two, so a loaded attribute
		/// reports exactly one detail form.
		/// </summary>
		void ReadFailInfo(TElASN1SimpleTag Tag)
		{
			FFailInfo = SBASN1Tree.__Global.ASN1ReadInteger(Tag);
			FHasPendInfo = false;
			FHasFailInfo = true;
			FHasExtendedFailInfo = false;
		}

		void ReadPendInfo(TElASN1ConstrainedTag Tag)
		{
			// A fresh object replaces FPendInfo. If either field check fails, the catch releases
			// it through FreeAndNil and rethrows the error.
			FPendInfo = new TElPendInfo();
			try
			{
				TElASN1SimpleTag tmpChild = (TElASN1SimpleTag)(Tag.GetField(0));

				// The token must be an OCTET STRING (tag 4) and the time a GeneralizedTime (tag
				// 24), in that order.
				if (!tmpChild.CheckType(4, false))
					throw new EElCertificateRequestError("Control attribute values is corrupted");

				FPendInfo.FPendToken = tmpChild.Content;

				tmpChild = (TElASN1SimpleTag)(Tag.GetField(1));

				if (!tmpChild.CheckType(24, false))
					throw new EElCertificateRequestError("Control attribute values is corrupted");

				// The time's content bytes are converted to a string and parsed as GeneralizedTime
				// text.
				FPendInfo.FPendTime = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(tmpChild.Content));
				FHasPendInfo = true;
				FHasFailInfo = false;
				FHasExtendedFailInfo = false;
			}
			catch (Exception )
			{
				object tmpObj = FPendInfo;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				FPendInfo = (TElPendInfo)tmpObj;
				throw;
			}
		}

		void ReadExtendedFailInfo(TElASN1ConstrainedTag Tag)
		{
			byte[] OID = null;

			FExtendedFailInfo = new TElExtendedFailInfo();
			try
			{
				// The first element must be an OID (tag 6); its content bytes become FailInfoOID.
				TElASN1SimpleTag tmpChild = (TElASN1SimpleTag)(Tag.GetField(0));

				if (!tmpChild.CheckType(6, false))
					throw new EElCertificateRequestError("Control attribute values is corrupted");

				FExtendedFailInfo.FailInfoOID = tmpChild.Content;

				TElASN1CustomTag tmpChild2 = Tag.GetField(1);

				// The first SaveToBuffer call, made with an empty buffer and sz of 0, is used to
				// get the encoded size. The buffer is then resized and filled by the second call,
				// and the last SetLength trims it to the size written.
				SBUtils.__Global.SetLength(ref OID, 0);
				int sz = 0;
				tmpChild2.SaveToBuffer(ref OID, 0, ref sz);
				SBUtils.__Global.SetLength(ref OID, sz);
				tmpChild2.SaveToBuffer(ref OID, 0, ref sz);
				SBUtils.__Global.SetLength(ref OID, sz);

				// The buffer goes through the FailInfoValue setter before ReleaseArray is called
				// on the local. This keeps the value's full encoding, whatever its ASN.1 type.
				FExtendedFailInfo.FailInfoValue = OID;
				SBUtils.__Global.ReleaseArray(ref OID);

				FHasPendInfo = false;
				FHasFailInfo = false;
				FHasExtendedFailInfo = true;
			}
			catch (Exception )
			{
				object tmpObj = FExtendedFailInfo;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				FExtendedFailInfo = (TElExtendedFailInfo)tmpObj;
				throw;
			}
		}

		void ReadValue(TElASN1CustomTag Tag)
		{
			// An INTEGER is plain fail info. A SEQUENCE of exactly two elements is pend info if it
			// starts with an OCTET STRING, and extended fail info if it starts with an OID. Any
			// other tag type falls through and leaves the current detail fields and flags
			// unchanged.
			if (Tag.CheckType(2, false))
			{
				ReadFailInfo((TElASN1SimpleTag)(Tag));
			}
			else if (Tag.CheckType(48, true))
			{
				TElASN1ConstrainedTag constrainedTag = (TElASN1ConstrainedTag)(Tag);
				if (constrainedTag.Count != 2)
					throw new EElCertificateRequestError("Control attribute values is corrupted");

				if (constrainedTag.GetField(0).CheckType(4, false))
				{
					ReadPendInfo((TElASN1ConstrainedTag)(Tag));
				}
				else if (constrainedTag.GetField(0).CheckType(6, false))
				{
					ReadExtendedFailInfo((TElASN1ConstrainedTag)(Tag));
				}
				else
					throw new EElCertificateRequestError("Control attribute values is corrupted");
			}
		}
	}
}

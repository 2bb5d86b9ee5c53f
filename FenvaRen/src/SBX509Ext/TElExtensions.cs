/*
 * Implements three certificate extension types and one helper item. The CRL distribution points
 * and authority information access extensions each own an ArrayList of items that can be resized
 * through Count, indexed, removed one by one, and freed on Clear or Destroy. All three extensions
 * report a fixed OID, and their SetOID ignores its input. The authority information access and
 * subject directory attributes extensions also parse a DER value in SetValue: a SEQUENCE of
 * SEQUENCEs, read into access descriptions or into PKCS#7 attributes. TElAccessDescription pairs
 * an access method OID with a general name that it owns.
 */
using System;
using System.Collections;
using SBUtils;
using SBASN1Tree;
using SBPKCS7Utils;

namespace SBX509Ext
{
	/// <summary>
	/// Implements the CRLDistributionPoints extension.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]public class TElCRLDistributionPointsExtension : TElCustomExtension
	{
		/// <summary>
		/// Owned TElDistributionPoint items; every removal path frees the item it takes out.
		/// </summary>
		protected internal System.Collections.ArrayList FPoints = null;
		/// <summary>
		/// Frees points from the last one back to the first. Clear uses it to empty the extension
		/// while keeping the list, and Destroy uses it before freeing the list itself.
		/// </summary>
		protected internal void  ClearList()
		{
			while (true)
			{
				if (!(FPoints.Count > 0))
					break;
				(FPoints[FPoints.Count - 1] as TElDistributionPoint).Free();
				FPoints.RemoveAt(FPoints.Count - 1);
			}
		}
		
		protected internal override void  Clear()
		{
			ClearList();
		}
		
		protected internal int GetCount()
		{
			return this.FPoints.Count;
		}
		
		/// <summary>
		/// Shrinks by freeing from the end, or grows by appending new empty distribution points.
		/// The else branch also covers an equal Value, where the loop test fails at once. Example:
		/// going from 1 point to Count 3 adds two new points, at indexes 1 and 2.
		/// </summary>
		protected internal void  SetCount(int Value)
		{
			if (Value < this.FPoints.Count)
			{
				while (true)
				{
					if (!(this.FPoints.Count > Value))
						break;
					var fPoints = FPoints[FPoints.Count - 1] as TElDistributionPoint;
					FPoints.RemoveAt(FPoints.Count - 1);
					object obj = fPoints;
					SBUtils.__Global.FreeAndNil(ref obj);
					fPoints = (TElDistributionPoint)obj;
				}
			}
			else
			{
				while (true)
				{
					if (!(this.FPoints.Count < Value))
						break;
					this.FPoints.Add(new TElDistributionPoint());
				}
			}
		}
		
		/// <summary>
		/// The OID is a constant and SetOID discards any value, so this extension always reports
		/// the CRL distribution points OID.
		/// </summary>
		protected internal override byte[] GetOID()
		{
			return (byte[])__Global.SB_CERT_OID_CRL_DISTRIBUTION_POINTS;
		}
		
		protected internal override void  SetOID(byte[] Value)
		{
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public TElDistributionPoint GetDistributionPoints(int Index)
		{
			return FPoints[Index] as TElDistributionPoint;
		}
		
		/// <summary>
		/// Creates an object implementing distribution points extension.
		/// </summary>
		public TElCRLDistributionPointsExtension() : base()
		{
			FPoints = new System.Collections.ArrayList();
		}
		
		/// <summary>
		/// Disposes the object.
		/// </summary>
		public override void  Destroy()
		{
			ClearList();
			object obj = FPoints;
			SBUtils.__Global.FreeAndNil(ref obj);
			FPoints = (System.Collections.ArrayList)obj;
			base.Destroy();
		}
		
		/// <summary>
		/// Removes the distribution point at the specified index.
		/// </summary>
		/// <param name="Index">Index of distribution point to remove.</param>
		public void  Remove(int Index)
		{
			(FPoints[Index] as TElDistributionPoint).Free();
			// Index is not range-checked: an index outside the list makes the ArrayList lookup
			// above throw before anything is freed. Later points shift down by one.
			FPoints.RemoveAt(Index);
		}
		
		/// <summary>
		/// Enumerates the distribution points.
		/// </summary>
		/// <param name="Index">Index of distribution point to retrieve.</param>
		/// <returns>Distribution point object.</returns>
		[System.Runtime.CompilerServices.IndexerName("DistributionPoints")]
		public TElDistributionPoint this[int Index]
		{
			get
			{
				return GetDistributionPoints(Index);
			}
			
		}
		
		/// <summary>
		/// Acccess to the distribution points count.
		/// </summary>
		public int Count
		{
			get
			{
				return GetCount();
			}
			
			set
			{
				SetCount(value);
			}
			
		}
	}
	
	/// <summary>
	/// Implements the access_description construct of the AuthorityInformationAccess
	/// extension. 
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]public class TElAccessDescription : TSBDisposableBase
	{
		/// <summary>
		/// Access method OID bytes. The setter stores a copy made by CloneArray, while SetValue of
		/// the information access extension writes this field directly.
		/// </summary>
		protected internal byte[] FAccessMethod = null;
		/// <summary>
		/// Created in the constructor and freed in Destroy. It is exposed read-only as
		/// AccessLocation, so callers fill it in place rather than replace it.
		/// </summary>
		protected internal TElGeneralName FGeneralName = null;
		protected internal void SetAccessMethod(byte[] V)
		{
			FAccessMethod = SBUtils.__Global.CloneArray(V);
		}
		
		public TElAccessDescription() : base()
		{
			FGeneralName = new TElGeneralName();
		}
		
		public override void  Destroy()
		{
			object obj = FGeneralName;
			SBUtils.__Global.FreeAndNil(ref obj);
			FGeneralName = (TElGeneralName)obj;
			base.Destroy();
		}
		
		/// <summary>
		/// OID of the access method.
		/// </summary>
		public byte[] AccessMethod
		{
			get
			{
				// Returns the stored array itself, so a caller who changes its bytes changes this
				// description.
				return FAccessMethod;
			}
			
			set
			{
				SetAccessMethod(value);
			}
			
		}
		
		/// <summary>
		/// Location of the access method.
		/// </summary>
		public TElGeneralName AccessLocation
		{
			get
			{
				return FGeneralName;
			}
			
		}
	}
	
	/// <summary>
	/// Implements the AuthorityInformationAccess extension.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]public class TElAuthorityInformationAccessExtension : TElCustomExtension
	{
		/// <summary>
		/// Owned TElAccessDescription items, kept in the order they were parsed or added.
		/// </summary>
		protected internal System.Collections.ArrayList FList = null;
		protected internal void  ClearList()
		{
			while (true)
			{
				if (!(FList.Count > 0))
					break;
				var T = FList[0] as TElAccessDescription;
				FList.RemoveAt(0);
				object obj = T;
				SBUtils.__Global.FreeAndNil(ref obj);
				T = (TElAccessDescription)obj;
			}
		}
		
		protected internal override void  Clear()
		{
			ClearList();
		}
		
		protected internal int GetCount()
		{
			return this.FList.Count;
		}
		
		/// <summary>
		/// Same resize rule as the distribution points list. From 4 entries, Count 2 frees index 3
		/// and then index 2; Count 6 appends two empty descriptions.
		/// </summary>
		protected internal void  SetCount(int Value)
		{
			if (Value < this.FList.Count)
			{
				while (true)
				{
					if (!(this.FList.Count > Value))
						break;
					var item = FList[FList.Count - 1] as TElAccessDescription;
					FList.RemoveAt(FList.Count - 1);
					object obj = item;
					SBUtils.__Global.FreeAndNil(ref obj);
					item = (TElAccessDescription)obj;
				}
			}
			else
			{
				while (true)
				{
					if (!(this.FList.Count < Value))
						break;
					this.FList.Add(new TElAccessDescription());
				}
			}
		}
		
		protected internal override byte[] GetOID()
		{
			return (byte[])__Global.SB_CERT_OID_AUTHORITY_INFORMATION_ACCESS;
		}
		
		protected internal override void  SetOID(byte[] Value)
		{
		}
		
		/// <summary>
		/// Parses Value as DER. It needs exactly one top-level SEQUENCE (tag 48) whose members are
		/// all SEQUENCEs. A member with two fields, the first an OID (tag 6), becomes a
		/// description: the OID is its access method and the second field is loaded as its general
		/// name. A SEQUENCE member of any other shape is skipped without error. A buffer that fails
		/// to load, a wrong top level or a non-SEQUENCE member calls RaiseInvalidExtensionError.
		/// New entries are appended to FList without clearing it first.
		/// </summary>
		protected internal override void  SetValue(byte[] Value)
		{
			TElASN1ConstrainedTag ACPtr = null;
			// The base class receives the raw value before parsing starts.
			base.SetValue(Value);
			ACPtr = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (ACPtr.LoadFromBuffer(Value))
				{
					if (ACPtr.Count == 1 && ACPtr.GetField(0).CheckType(48, true))
					{
						for (int i = 0; i < TElASN1CustomTag.AsConstrainedTag(ACPtr.GetField(0)).Count; i++)
						{
							
							if (TElASN1CustomTag.AsConstrainedTag(ACPtr.GetField(0)).GetField(i).CheckType(48, true))
							{
								
								if (TElASN1CustomTag.AsConstrainedTag(TElASN1CustomTag.AsConstrainedTag(ACPtr.GetField(0)).GetField(i)).Count == 2 && TElASN1CustomTag.AsConstrainedTag(TElASN1CustomTag.AsConstrainedTag(ACPtr.GetField(0)).GetField(i)).GetField(0).CheckType(6, false))
								{
									
									TElAccessDescription AD = new TElAccessDescription();
									AD.FAccessMethod = TElASN1CustomTag.AsSimpleTag(TElASN1CustomTag.AsConstrainedTag(TElASN1CustomTag.AsConstrainedTag(ACPtr.GetField(0)).GetField(i)).GetField(0)).Content;
									AD.FGeneralName.LoadFromTag(TElASN1CustomTag.AsConstrainedTag(TElASN1CustomTag.AsConstrainedTag(ACPtr.GetField(0)).GetField(i)).GetField(1));
									FList.Add(AD);
								}
							}
							else
							{
								RaiseInvalidExtensionError();
							}
						}
					}
					else
					{
						RaiseInvalidExtensionError();
					}
				}
				else
				{
					RaiseInvalidExtensionError();
				}
			}
			finally
			{
				// The parse tree is freed on every exit from the try block, including when an
				// error is raised partway through.
				object obj = ACPtr;
				SBUtils.__Global.FreeAndNil(ref obj);
				ACPtr = (TElASN1ConstrainedTag)obj;
			}
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public TElAccessDescription GetAccessDescriptions(int Index)
		{
			return FList[Index] as TElAccessDescription;
		}
		
		/// <summary>
		/// Creates a new instance of the
		/// AuthorityInformationAccess extension.
		/// </summary>
		public TElAuthorityInformationAccessExtension() : base()
		{
			FList = new System.Collections.ArrayList();
		}
		
		/// <summary>
		/// Destroys this object.
		/// </summary>
		public override void  Destroy()
		{
			ClearList();
			object obj = FList;
			SBUtils.__Global.FreeAndNil(ref obj);
			FList = (System.Collections.ArrayList)obj;
			base.Destroy();
		}
		
		/// <summary>
		/// Deletes a list entry at the specified position.
		/// </summary>
		/// <param name="Index">Index of list item to delete.</param>
		public void  Remove(int Index)
		{
			// The entry is detached first and then freed. There is no bounds check, so an invalid
			// Index makes the ArrayList throw before anything changes.
			var T = FList[Index] as TElAccessDescription;
			FList.RemoveAt(Index);
			object obj = T;
			SBUtils.__Global.FreeAndNil(ref obj);
			T = (TElAccessDescription)obj;
		}
		
		/// <summary>
		/// Enumerates the access description list.
		/// </summary>
		/// <param name="Index">Index of list item to enumerate.</param>
		/// <returns>Access description entry at the specified index.</returns>
		[System.Runtime.CompilerServices.IndexerName("AccessDescriptions")]
		public TElAccessDescription this[int Index]
		{
			get
			{
				return GetAccessDescriptions(Index);
			}
			
		}
		
		/// <summary>
		/// Access to the access description list count.
		/// </summary>
		public int Count
		{
			get
			{
				return GetCount();
			}
			
			set
			{
				SetCount(value);
			}
			
		}
	}
	
	
	/// <summary>
	/// Implements the X509v3 SubjectDirectoryAttributes extensions.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]public class TElSubjectDirectoryAttributesExtension : TElCustomExtension
	{
		/// <summary>
		/// Created in the constructor and freed in Destroy. Clear and SetValue empty it by setting
		/// Count to 0 rather than replacing the object.
		/// </summary>
		private TElPKCS7Attributes FAttributes = null;
		
		protected internal override void  Clear()
		{
			base.Clear();
			FAttributes.Count = 0;
		}
		
		protected internal override byte[] GetOID()
		{
			return (byte[])__Global.SB_CERT_OID_SUBJECT_DIRECTORY_ATTRIBUTES;
		}
		
		protected internal override void  SetOID(byte[] Value)
		{
		}
		
		/// <summary>
		/// Replaces the attributes with those decoded from Value. The outer element must be a
		/// single SEQUENCE. Each member that is a SEQUENCE of exactly an OID and a SET (tag 49)
		/// adds one attribute: its type is the OID content, and its values are the re-encoded SET
		/// members. Anything else is skipped silently, and a buffer that does not load leaves the
		/// attributes empty. No error is raised in this method.
		/// </summary>
		protected internal override void  SetValue(byte[] Value)
		{
			TElASN1ConstrainedTag Tag1 = null;
			TElASN1ConstrainedTag Tag2 = null;
			byte[] Bt = null;
			base.SetValue(Value);
			FAttributes.Count = 0;
			Tag1 = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Tag1.LoadFromBuffer(Value))
				{
					if (Tag1.Count == 1 && Tag1.GetField(0).CheckType(48, true))
					{
						
						Tag2 = TElASN1CustomTag.AsConstrainedTag(Tag1.GetField(0));
						for (int i = 0; i < Tag2.Count; i++)
						{
							
							if (Tag2.GetField(i).CheckType(48, true))
							{
								
								var tt = TElASN1CustomTag.AsConstrainedTag(Tag2.GetField(i));
								if (tt.Count == 2 && tt.GetField(0).CheckType(6, false) && tt.GetField(1).CheckType(49, true))
								{
									
									// Raising Count by one adds the slot that the next lines fill,
									// at index Count-1. For example, after two attributes the
									// third lands at index 2.
									FAttributes.Count = FAttributes.Count + 1;
									FAttributes[FAttributes.Count - 1] = TElASN1CustomTag.AsSimpleTag(tt.GetField(0)).Content;
									var tst = TElASN1CustomTag.AsConstrainedTag(tt.GetField(1));
									for (int j = 0; j < tst.Count; j++)
									{
										int st = 0;
										// The first SaveToBuffer call sets st, and Bt is sized to
										// st. The second call writes the element, and the final
										// SetLength trims Bt to the length st then holds.
										tst.GetField(j).SaveToBuffer(ref Bt, ref st);
										SBUtils.__Global.SetLength(ref Bt, st);
										tst.GetField(j).SaveToBuffer(ref Bt, ref st);
										SBUtils.__Global.SetLength(ref Bt, st);
										FAttributes.get_Values(FAttributes.Count - 1).Add(Bt);
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				// Only Tag1 is freed here. Tag2, tt and tst are reached through Tag1's fields
				// rather than created as separate instances.
				object obj = Tag1;
				SBUtils.__Global.FreeAndNil(ref obj);
				Tag1 = (TElASN1ConstrainedTag)obj;
			}
		}
		
		/// <summary>
		/// Creates a new instance of the X509v3 SubjectDirectoryAttributes extension.
		/// </summary>
		public TElSubjectDirectoryAttributesExtension() : base()
		{
			FAttributes = new TElPKCS7Attributes();
		}
		
		/// <summary>
		/// Destroys this object.
		/// </summary>
		public override void  Destroy()
		{
			object obj = FAttributes;
			SBUtils.__Global.FreeAndNil(ref obj);
			FAttributes = (TElPKCS7Attributes)obj;
			base.Destroy();
		}
		
		/// <summary>
		/// Reference to attributes object.
		/// </summary>
		public TElPKCS7Attributes Attributes
		{
			get
			{
				return FAttributes;
			}
			
		}
	}
}

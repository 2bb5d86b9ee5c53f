/*
 * Error and attribute types for the public key code. Unit is an empty subclass of __Global. The
 * exception type adds nothing to ESecureBlackboxError and forwards every constructor to it.
 * TElSSHPublicKeyAttributes keeps an ArrayList of TPubKeyAttr records, each holding a name, a
 * value and a mandatory flag. Every read and write addresses a record by its position, through the
 * Names indexer or the paired get and set methods. No index is checked here, so an index outside 0
 * to Count - 1 throws the ArrayList's ArgumentOutOfRangeException.
 */
using System;
using Microsoft.Win32;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;

using SBConstants;
using SBSSHPubKeyCommon;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBRSA;
using SBStringList;
using SBSSHKeyStorage;
using SBMessages;

namespace SBSSHPubKeyCommon
{
	/// <summary>
	/// Adds no members; it inherits the constants of __Global, so they are reachable through Unit
	/// as well.
	/// </summary>
	[ComVisible(true)]
	public class Unit : __Global
	{
	}

	[ComVisible(true)]
	public class EElSSHPublicKeyError : ESecureBlackboxError
	{
		public EElSSHPublicKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base( AErrorCode,  ASupplErrorCode,  AMessageFormat,  Param1,  Param2)
		{

		}

		public EElSSHPublicKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base( AErrorCode,  ASupplErrorCode,  AMessageFormat,  Param1,  Param2)
		{

		}

		public EElSSHPublicKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base( AErrorCode,  ASupplErrorCode,  AMessageFormat,  Param1,  Param2)
		{

		}

		public EElSSHPublicKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base( AErrorCode,  ASupplErrorCode,  AMessageFormat,  Param1)
		{

		}

		public EElSSHPublicKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base( AErrorCode,  ASupplErrorCode,  AMessageFormat,  Param1)
		{

		}

		public EElSSHPublicKeyError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base( AErrorCode,  AMessageFormat,  Param1,  Param2,  Param3,  Param4)
		{

		}

		public EElSSHPublicKeyError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base( AErrorCode,  AMessageFormat,  Param1,  Param2,  Param3)
		{

		}

		public EElSSHPublicKeyError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base( AErrorCode,  AMessageFormat,  Param1,  Param2,  Param3)
		{

		}

		public EElSSHPublicKeyError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base( AErrorCode,  AMessageFormat,  Param1,  Param2)
		{

		}

		public EElSSHPublicKeyError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base( AErrorCode,  AMessageFormat,  Param1,  Param2)
		{

		}

		public EElSSHPublicKeyError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base( AErrorCode,  AMessageFormat,  Param1,  Param2)
		{

		}

		public EElSSHPublicKeyError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base( AErrorCode,  AMessageFormat,  Param1,  Param2)
		{

		}

		public EElSSHPublicKeyError(int AErrorCode, string AMessageFormat, int Param1) : base( AErrorCode,  AMessageFormat,  Param1)
		{

		}

		public EElSSHPublicKeyError(int AErrorCode, string AMessageFormat, string Param1) : base( AErrorCode,  AMessageFormat,  Param1)
		{

		}

		public EElSSHPublicKeyError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base( AErrorCode,  AMessage,  AInsertErrorCodeToMessage)
		{

		}

		public EElSSHPublicKeyError(int AErrorCode, string AMessage, Exception InnerException) : base( AErrorCode,  AMessage,  InnerException)
		{

		}

		public EElSSHPublicKeyError(int AErrorCode, int ASupplErrorCode, string AMessage) : base( AErrorCode,  ASupplErrorCode,  AMessage)
		{

		}

		public EElSSHPublicKeyError(int AErrorCode, string AMessage) : base( AErrorCode,  AMessage)
		{

		}

		public EElSSHPublicKeyError(string AMessage) : base( AMessage)
		{

		}
	};

	//********************************************************
	//*
	//*  TElSSHPublicKeyAttributes implementation
	//*
	//********************************************************
	[ComVisible(true)]
	public class TElSSHPublicKeyAttributes : TSBDisposableBase
	{

		/// <summary>
		/// Holds only TPubKeyAttr records. Entries are read with "as", so any other object stored
		/// here becomes null and its field access throws NullReferenceException.
		/// </summary>
		protected ArrayList FAttrs;

		protected int GetCount()
		{
			return FAttrs.Count;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetAttrName(int i)
		{
			return (FAttrs[i] as TPubKeyAttr).FName;	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetAttrValue(int i)
		{
			return (FAttrs[i] as TPubKeyAttr).FValue;	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetAttrMandatory(int i)
		{
			return (FAttrs[i] as TPubKeyAttr).FMandatory;	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetAttrName(int i, string v)
		{
			(FAttrs[i] as TPubKeyAttr).FName = v;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetAttrValue(int i, string v)
		{
			(FAttrs[i] as TPubKeyAttr).FValue = v;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetAttrMandatory(int i, bool v)
		{
			(FAttrs[i] as TPubKeyAttr).FMandatory = v;
		}

		public TElSSHPublicKeyAttributes()
		{			
			FAttrs = new ArrayList();
		}

		/// <summary>
		/// Sets FAttrs to null, so any member that touches the list fails after this call.
		/// </summary>
		public override void Destroy()
		{
			object obj = FAttrs;
			SBUtils.__Global.FreeAndNil(ref obj);
			FAttrs = (ArrayList)obj;
			base.Destroy();
		}

		/// <summary>
		/// Appends a new record at index Count with no duplicate check, so the same name may appear
		/// more than once. The record is filled after it is added; since it is held by reference,
		/// the list sees the final values.
		/// </summary>
		public void Add(string AName, string AValue, bool AMandatory = false)
		{
			TPubKeyAttr attr = new TPubKeyAttr();
			FAttrs.Add(attr);
			attr.FName = AName;
			attr.FValue = AValue;
			attr.FMandatory = AMandatory;
		}

		/// <summary>
		/// Later entries shift down by one: removing index 1 of three moves the former index 2 to
		/// index 1.
		/// </summary>
		public void Remove(int Index)
		{
			FAttrs.RemoveAt(Index);
		}

		public void Clear()
		{
			FAttrs.Clear();
		}

		public int Count
		{
			get
			{
				return GetCount();
			}
		}

		/// <summary>
		/// The indexer reads and writes the record's name. Values and Mandatory are reached through
		/// the separate get_ and set_ method pairs, using the same index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Names")]
		public string this[int Index]
		{
			get
			{
				return GetAttrName(Index);
			}
			set
			{
				SetAttrName(Index, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string get_Values(int Index)
		{
			return GetAttrValue(Index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_Values(int Index, string value)
		{
			SetAttrValue(Index, value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool get_Mandatory(int Index)
		{
			return GetAttrMandatory(Index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_Mandatory(int Index, bool value)
		{
			SetAttrMandatory(Index, value);
		}

	}

	/// <summary>
	/// A plain record. A new instance has null name and value and a false mandatory flag until Add
	/// fills them in.
	/// </summary>
	internal class TPubKeyAttr
	{
		protected internal string FName;

		protected internal string FValue;

		protected internal bool FMandatory;
	}
}

/*
 * Defines a tree of nodes, each with a string name, a string value, a list of string parameters
 * and an ordered list of children, plus the exception raised when such a tree cannot be read or
 * written. Typed helpers store integers, booleans, string lists and relative distinguished names
 * either as string values or as groups of child nodes. The matching Read methods search the direct
 * children by name to recover them. Serialization is handed to a TElDCEncoding that is passed in
 * or, when none is given, to the default encoding. A node owns its children and frees them when
 * they are removed or cleared, or when the node is destroyed.
 */
using System;
using SBUtils;
using SBHashFunction;
using SBDC;
using SBRandom;
using SBASN1Tree;
using SBCustomCrypto;
using SBCryptoProv;
using System.Collections;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using SBConstants;
using SBStrUtils;
using SBStringList;
using SBSRP;
using SBDCEnc;
using SBX509;
using SBEncoding;

namespace SBDCEnc
{
	/// <summary>
    /// Describes a DC node.
    /// </summary>
    /// <remarks>
    /// This object describes a single node in a DC tree structure.
    /// </remarks>
	[ComVisible(true)]
	public class TElDCNode  : TSBDisposableBase
	{
		/// <summary>
		/// Children in insertion order. Each entry is a TElDCNode created by AddNode and owned by
		/// this node.
		/// </summary>
		protected ArrayList FNodes;
		protected string FName;
		protected string FValue;
		/// <summary>
		/// Free-form parameter strings; the RDN helpers store entries of the form name=value here.
		/// </summary>
		protected TElStringList FParams;
		protected int GetNodeCount()
		{
			return FNodes.Count;
		}
		
		protected TElDCEncoding GetDefaultEncoding()
		{
			return __Global.GetDefaultDCEncoding();
		}
		
		protected TElDCNode GetNode(int Index)
		{
			return FNodes[Index] as TElDCNode;
		}
		
		
		public TElDCNode()
		{
			FName = "";
			FNodes = new ArrayList();
			FParams = new TElStringList();
			FValue = "";
		}
		
		/// <summary>
		/// Releases the name and value strings, frees every child through Clear, then frees both
		/// owned lists before the base destroy runs.
		/// </summary>
		public override void  Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FValue);
			Clear();
			object tempObject_f = FNodes;
			SBUtils.__Global.FreeAndNil(ref tempObject_f);
			FNodes = (ArrayList) tempObject_f;
			object tempObject_fp = FParams;
			SBUtils.__Global.FreeAndNil(ref tempObject_fp);
			FParams = (TElStringList) tempObject_fp;
			base.Destroy();
		}
		
		
		/// <summary>
		/// Appends an empty child and returns its index, which the other overloads use to fill in
		/// the new child through the indexer.
		/// </summary>
		public int AddNode()
		{
			return FNodes.Add(new TElDCNode());
		}

		
		public int AddNode(string Name, string Value)
		{
			int tempInt_result = AddNode();
			this[tempInt_result].Name = Name;
			this[tempInt_result].Value = Value;
			return tempInt_result;
		}

		
		public int AddNode(string Name, int Value)
		{
			int tempInt_result = AddNode();
			this[tempInt_result].Name = Name;
			this[tempInt_result].Value = SBStrUtils.__Global.IntToStr(Value);
			return tempInt_result;
		}

		
		/// <summary>
		/// Stores the flag through BooleanToStr, the conversion that ReadBoolean reverses with
		/// StrToBoolean.
		/// </summary>
		public int AddNode(string Name, bool Value)
		{
			int tempInt_result = AddNode();
			this[tempInt_result].Name = Name;
			this[tempInt_result].Value = __Global.BooleanToStr(Value);
			return tempInt_result;
		}

		
		/// <summary>
		/// Creates one child named Name, and under it one grandchild named ElemName for each RDN
		/// entry. Each grandchild carries the OID and tag as oid= and tag= parameters and the entry
		/// value as its Value. An empty RDN still adds the child with no grandchildren, so ReadRDN
		/// will find it.
		/// </summary>
		public int AddNode(string Name, SBRDN.TElRelativeDistinguishedName Value, string ElemName)
		{
			int tempInt_result = AddNode();
			this[tempInt_result].Name = Name;
			int tempInt_i = 0;
			int tempForEndVar1 = (Value.Count - 1);
			if (tempInt_i <= tempForEndVar1)
			{
				tempForEndVar1++;
				do 
				{
					int tempInt_cindx = this[tempInt_result].AddNode();
					TElDCNode tempVar_localvar_cn = this[tempInt_result][tempInt_cindx];
					tempVar_localvar_cn.Name = ElemName;
					tempVar_localvar_cn.Params.Add("oid=" + SBUtils.__Global.BinaryToString(Value.get_OIDs(tempInt_i)));
					tempVar_localvar_cn.Params.Add("tag=" + SBStrUtils.__Global.IntToStr((int) Value.get_Tags(tempInt_i)));
					tempVar_localvar_cn.Value = SBUtils.__Global.BinaryToString(Value[tempInt_i]);
					tempInt_i++;
				}
				while(tempInt_i != tempForEndVar1);
			}
			return tempInt_result;
		}

		
		/// <summary>
		/// Creates a child named Name with one grandchild named ElemName per list item, holding the
		/// item as its Value. ReadStringList does not check ElemName; only the order of the
		/// grandchildren matters when reading back.
		/// </summary>
		public int AddNode(string Name, TElStringList Value, string ElemName)
		{
			int tempInt_result = AddNode();
			this[tempInt_result].Name = Name;
			int tempInt_i = 0;
			int tempForEndVar2 = (Value.Count - 1);
			if (tempInt_i <= tempForEndVar2)
			{
				tempForEndVar2++;
				do 
				{
					int tempInt_cindx = this[tempInt_result].AddNode();
					TElDCNode tempVar_localvar_cn = this[tempInt_result][tempInt_cindx];
					tempVar_localvar_cn.Name = ElemName;
					tempVar_localvar_cn.Value = Value[tempInt_i];
					tempInt_i++;
				}
				while(tempInt_i != tempForEndVar2);
			}
			return tempInt_result;
		}

		
		/// <summary>
		/// Frees the child before removing it, so any reference to it held elsewhere refers to a
		/// freed node.
		/// </summary>
		public void  RemoveNode(int Index)
		{
			(FNodes[Index] as TElDCNode).Free();
			FNodes.RemoveAt(Index);
		}
		
		/// <summary>
		/// Frees every child and then empties the list; the name, value and parameters of this node
		/// are left as they are.
		/// </summary>
		public void  Clear()
		{
			int tempInt_i = 0;
			int tempForEndVar3 = (FNodes.Count - 1);
			if (tempInt_i <= tempForEndVar3)
			{
				tempForEndVar3++;
				do 
				{
					(FNodes[tempInt_i] as TElDCNode).Free();
					tempInt_i++;
				}
				while(tempInt_i != tempForEndVar3);
			}
			FNodes.Clear();
		}
		
		
		/// <summary>
		/// Looks only at direct children and returns the Value of the first one whose Name is equal
		/// under ordinal, case-sensitive string comparison. When nothing matches, it either throws
		/// or returns Default.
		/// </summary>
		public string ReadString(string Name, string Default, bool RaiseExceptionIfNotFound)
		{
			bool found = false;
			string tempAssignRight_result = default(string);
			int tempInt_i = 0;
			int tempForEndVar4 = (NodeCount - 1);
			if (tempInt_i <= tempForEndVar4)
			{
				tempForEndVar4++;
				do 
				{
					if (this[tempInt_i].Name == Name)
					{
						tempAssignRight_result = this[tempInt_i].Value;
						found = true;
						break;
					}
					tempInt_i++;
				}
				while(tempInt_i != tempForEndVar4);
			}
			string result = default(string);
			if (!found)
			{
				if (RaiseExceptionIfNotFound)
					throw new EElDCEncodingError("Required node not found");
				result = Default;
			}
			else
				result = tempAssignRight_result;
			return result;
		}

		
		/// <summary>
		/// The default goes through IntToStr so that a missing node and a stored value are parsed
		/// the same way. Example: Default 5 with no match gives "5" and then 5.
		/// </summary>
		public int ReadInteger(string Name, int Default, bool RaiseExceptionIfNotFound)
		{
			string tempLocal_S = ReadString(Name, SBStrUtils.__Global.IntToStr(Default), RaiseExceptionIfNotFound);
			return SBStrUtils.__Global.StrToInt(tempLocal_S);
		}

		
		public bool ReadBoolean(string Name, bool Default, bool RaiseExceptionIfNotFound)
		{
			string tempLocal_S = ReadString(Name, __Global.BooleanToStr(Default), RaiseExceptionIfNotFound);
			return __Global.StrToBoolean(tempLocal_S);
		}

		
		/// <summary>
		/// Only the first child named Name is used, and each of its children becomes one Rdn entry.
		/// Parameters other than oid and tag are ignored, and the OID and value are decoded from
		/// base16. A missing or non-numeric tag becomes 0. Entries are appended to Rdn without
		/// clearing it.
		/// </summary>
		public void  ReadRDN(string Name, SBRDN.TElRelativeDistinguishedName Rdn, bool RaiseExceptionIfNotFound)
		{
			byte[] oid = SBUtils.__Global.EmptyArray();
			byte[] val_Renamed = SBUtils.__Global.EmptyArray();
			bool found = false;
			int tempInt_i = 0;
			int tempForEndVar5 = (NodeCount - 1);
			if (tempInt_i <= tempForEndVar5)
			{
				tempForEndVar5++;
				do 
				{
					if (this[tempInt_i].Name == Name)
					{
						int tempInt_j = 0;
						int tempForEndVar6 = (this[tempInt_i].NodeCount - 1);
						if (tempInt_j <= tempForEndVar6)
						{
							tempForEndVar6++;
							do 
							{
								// OID and tag are reset for each grandchild, so one without an oid
								// parameter does not inherit the previous grandchild's value.
								oid = SBUtils.__Global.EmptyArray();
								string tag_Renamed = "";
								TElDCNode tempVar_localvar_nd = this[tempInt_i][tempInt_j];
								int tempInt_k = 0;
								int tempForEndVar7 = (tempVar_localvar_nd.Params.Count - 1);
								if (tempInt_k <= tempForEndVar7)
								{
									tempForEndVar7++;
									do 
									{
										string tempVar_tname;
                                        string tempVar_tvalue;
                                        SBStrUtils.__Global.StringSplitPV(tempVar_localvar_nd.Params[tempInt_k], out tempVar_tname, out tempVar_tvalue);
                                        if (tempVar_tname == "oid")
											oid = SBEncoding.__Global.Base16DecodeString(tempVar_tvalue);
										else if (tempVar_tname == "tag")
											tag_Renamed = tempVar_tvalue;
										tempInt_k++;
									}
									while(tempInt_k != tempForEndVar7);
								}
								val_Renamed = SBEncoding.__Global.Base16DecodeString(tempVar_localvar_nd.Value);
								Rdn.Add(oid, val_Renamed, (byte) SBStrUtils.__Global.StrToIntDef(tag_Renamed, 0));
								tempInt_j++;
							}
							while(tempInt_j != tempForEndVar6);
						}
						found = true;
						break;
					}
					tempInt_i++;
				}
				while(tempInt_i != tempForEndVar5);
			}
			if (!found)
				if (RaiseExceptionIfNotFound)
					throw new EElDCEncodingError("Required node not found");
		}

		
		/// <summary>
		/// Appends the Value of every child of the first node named Name to Lst, in child order;
		/// Lst is not cleared first.
		/// </summary>
		public void  ReadStringList(string Name, TElStringList Lst, bool RaiseExceptionIfNotFound)
		{
			bool found = false;
			int tempInt_i = 0;
			int tempForEndVar8 = (NodeCount - 1);
			if (tempInt_i <= tempForEndVar8)
			{
				tempForEndVar8++;
				do 
				{
					if (this[tempInt_i].Name == Name)
					{
						int tempInt_j = 0;
						int tempForEndVar9 = (this[tempInt_i].NodeCount - 1);
						if (tempInt_j <= tempForEndVar9)
						{
							tempForEndVar9++;
							do 
							{
								Lst.Add(this[tempInt_i][tempInt_j].Value);
								tempInt_j++;
							}
							while(tempInt_j != tempForEndVar9);
						}
						found = true;
						break;
					}
					tempInt_i++;
				}
				while(tempInt_i != tempForEndVar8);
			}
			if (!found)
				if (RaiseExceptionIfNotFound)
					throw new EElDCEncodingError("Required node not found");
		}
		
		/// <summary>
		/// Decodes into this node with the given encoding, or with the default one when none is
		/// given, and throws if neither exists. Count is passed to the encoding unchanged.
		/// </summary>
		public void  LoadFromStream(System.IO.Stream Stream, int Count, TElDCEncoding Encoding)
		{
			if (Encoding == null)
				Encoding = GetDefaultEncoding();
			if (Encoding == null)
				throw new EElDCEncodingError("Encoding object not found");
			Encoding.Decode(this, Stream, Count);
		}
		
		public void  SaveToStream(System.IO.Stream Stream, TElDCEncoding Encoding)
		{
			if (Encoding == null)
				Encoding = GetDefaultEncoding();
			if (Encoding == null)
				throw new EElDCEncodingError("Encoding object not found");
			Encoding.Encode(this, Stream);
		}

		#region Properties Implementation

		/// <summary>
		/// Index must lie in 0..NodeCount-1; otherwise ArrayList throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		[IndexerName("Nodes")]
		public TElDCNode this[int Index]
		{
			get { return GetNode(Index); }
		}

		public int NodeCount
		{
			get { return GetNodeCount(); }
		}

		public string Name
		{
			get { return FName; }
			set { FName = value; }
		}

		public string Value
		{
			get { return FValue; }
			set { FValue = value; }
		}

		/// <summary>
		/// Returns the owned list itself, so callers add or remove parameters on it directly; the
		/// list is freed together with the node.
		/// </summary>
		public TElStringList Params
		{
			get { return FParams; }
		}

		#endregion
	}
	
	/// <summary>
	/// Raised for malformed encodings, missing required nodes and missing encoders. Each
	/// constructor passes its arguments unchanged to ESecureBlackboxError.
	/// </summary>
	[ComVisible(true)]
	public class EElDCEncodingError : ESecureBlackboxError
	{
		public EElDCEncodingError(string AMessage) : base (AMessage)
		{
		}

		public EElDCEncodingError(int AErrorCode, string AMessage) : base (AErrorCode, AMessage)
		{
		}

		public EElDCEncodingError(int AErrorCode, int ASupplErrorCode, string AMessage) : base (AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElDCEncodingError(int AErrorCode, string AMessage, Exception InnerException) : base (AErrorCode, AMessage, InnerException)
		{
		}

		public EElDCEncodingError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base (AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElDCEncodingError(int AErrorCode, string AMessageFormat, string Param1) : base (AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDCEncodingError(int AErrorCode, string AMessageFormat, int Param1) : base (AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDCEncodingError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDCEncodingError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDCEncodingError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDCEncodingError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDCEncodingError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElDCEncodingError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElDCEncodingError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElDCEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDCEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDCEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDCEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDCEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}

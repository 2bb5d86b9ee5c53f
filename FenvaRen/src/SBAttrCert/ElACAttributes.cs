/*
 * Models two attribute-certificate attributes, one for roles and one for clearances. Each keeps a
 * typed list beside the base class's list of encoded values. LoadFromTag lets the base class read
 * the raw values and then decodes each one into a typed object. The Add methods encode a new
 * object and append it to both lists, and the Remove methods delete the same index from both, so
 * the lists stay index-aligned.
 */
using System;
using System.Collections;

using SBASN1;
using SBASN1Tree;
using SBUtils;
using SBX509;
using static SBUtils.__Global;

namespace SBAttrCert
{
	//**************************************************************************
	//  TElACRoleAttribute
	//**************************************************************************
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElACRoleAttribute : TElACAttribute
	{
		/// <summary>
		/// Decoded role objects, kept in the same order as the encoded entries in FValues; this
		/// list owns them, and Destroy frees each one before the list.
		/// </summary>
		protected internal ArrayList FRoles;

		/// <summary>
		/// Returns null instead of throwing when Index is out of range, so with two roles both
		/// Index 2 and Index -1 give null.
		/// </summary>
		protected internal TElACRoleSyntax GetRole(int Index)
		{
			TElACRoleSyntax result;
			if ((Index >= 0) && (Index < FRoles.Count))
				result = FRoles[Index] as TElACRoleSyntax;
			else
				result = null;

			return result;
		}
		
		protected internal int GetRoleCount()
		{
			return FRoles.Count;
		}
		
		public TElACRoleAttribute() : base()
		{
			FRoles = new ArrayList();
			FType = __Global.SB_OID_AC_AT_ROLE;
		}
		
		public override void Destroy()
		{ 
			for (int i = 0; i <= FRoles.Count - 1; i++)
			{
				(FRoles[i] as TElACRoleSyntax).Free();
			}
			object obj = FRoles;
			FreeAndNil(ref obj);
			FRoles = null;
			base.Destroy();
		}
		
		public override void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			base.LoadFromTag(Tag);
			// Each encoded value must parse as ASN.1 with at least one field, and its first field
			// holds the role; an empty or unparsable value raises error 37377.
			for (int i = 0; i < FValues.Count; i++)
			{
				TElASN1ConstrainedTag tmpTag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					byte[] tmp = FValues[i];
					if (!tmpTag.LoadFromBuffer(tmp, 0, ((tmp != null) ? tmp.Length: 0)) || (tmpTag.Count == 0))
						throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");

					TElASN1ConstrainedTag roleTag = (TElASN1ConstrainedTag)tmpTag.GetField(0);
					TElACRoleSyntax role = new TElACRoleSyntax();
					try
					{
						role.LoadFromTag(roleTag);
						FRoles.Add(role);
					}
					catch(Exception)
					{
						// The role is freed here only when loading or adding fails, because FRoles
						// does not own it yet; the exception then passes on to the caller.
						object obj = role;
						FreeAndNil(ref obj);
						throw;
					}
				}
				finally
				{
					object obj = tmpTag;
					FreeAndNil(ref obj);
				}
			}
		}
		
		/// <summary>
		/// FRoles is not read when saving; the encoded copies that AddRole put into FValues are the
		/// role data this object holds for the base class.
		/// </summary>
		public override void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			base.SaveToTag(Tag);
		}
		
		public int AddRole(TElACRoleSyntax Value)
		{
			byte[] tmp = null;
			TElASN1ConstrainedTag tmpTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Value.SaveToTag(tmpTag);
				int i = 0;
				// The first SaveToBuffer call, made with no buffer, leaves the needed length in i;
				// the buffer is then sized to i, and the second call fills it.
				tmpTag.SaveToBuffer(ref tmp, 0, ref i);
				SetLength(ref tmp, i);
				tmpTag.SaveToBuffer(ref tmp, 0, ref i);
				SetLength(ref tmp, i);
				FValues.Add(tmp);
			}
			finally
			{
				object obj = tmpTag;
				FreeAndNil(ref obj);
			}

			// The role is encoded when it is added, so later changes to Value do not reach
			// FValues; the returned FRoles index matches its FValues position while the lists are
			// aligned.
			return FRoles.Add(Value);
		}

		public void RemoveRole(int Index)
		{
			// An out-of-range index is ignored; otherwise the same index is removed from both
			// lists so that they stay aligned.
			if ((Index >= 0) && (Index < FRoles.Count))
			{
				FRoles.RemoveAt(Index);
				FValues.Delete(Index);
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Roles")]
		public TElACRoleSyntax this[int Index]
		{
			get
			{
				return GetRole(Index);
			}
		}

		public int RoleCount
		{
			get
			{
				return GetRoleCount();
			}
		}
	}


	//**************************************************************************
	//  TElACClearanceAttribute
	//**************************************************************************
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElACClearanceAttribute : TElACAttribute
	{
		/// <summary>
		/// Clearance counterpart of FRoles: it holds decoded clearances index-aligned with FValues,
		/// and Destroy frees them.
		/// </summary>
		protected internal ArrayList FClearances;

		protected internal TElACClearance GetClearance(int Index)
		{
			TElACClearance result;
			if ((Index >= 0) && (Index < FClearances.Count))
				result = FClearances[Index] as TElACClearance;
			else
				result = null;

			return result;
		}
		
		protected internal int GetClearanceCount()
		{
			return FClearances.Count;
		}
		
		public TElACClearanceAttribute() : base()
		{
			FClearances = new ArrayList();
			FType = __Global.SB_OID_AC_AT_CLEARANCE;
		}
		
		public override void Destroy()
		{
			for (int i = 0; i <= FClearances.Count - 1; i++)
			{
				(FClearances[i] as TElACClearance).Free();
			} 
			object obj = FClearances;
			FreeAndNil(ref obj);
			FClearances = null;
			base.Destroy();
		}
		
		public override void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			base.LoadFromTag(Tag);
			for (int i = 0; i < FValues.Count; i++)
			{
				TElASN1ConstrainedTag tmpTag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					byte[] tmp = FValues[i];
					// The same rule as for roles applies: each value needs at least one parsed
					// field, and field 0 is decoded as a clearance.
					if (!tmpTag.LoadFromBuffer(tmp, 0, ((tmp != null) ? tmp.Length: 0)) || (tmpTag.Count == 0))
						throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");

					TElASN1ConstrainedTag clearanceTag = (TElASN1ConstrainedTag)tmpTag.GetField(0);
					TElACClearance clearance = new TElACClearance();
					try
					{
						clearance.LoadFromTag(clearanceTag);
						FClearances.Add(clearance);
					}
					catch(Exception)
					{
						object obj = clearance;
						FreeAndNil(ref obj);
						throw;
					}
				}
				finally
				{
					object obj = tmpTag;
					FreeAndNil(ref obj);
				}
			}
		}
		
		public override void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			base.SaveToTag(Tag);
		}
		
		public int AddClearance(TElACClearance Value)
		{
			byte[] tmp = null;
			TElASN1ConstrainedTag tmpTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Value.SaveToTag(tmpTag);
				int i = 0;
				// Uses the same two-pass sizing as AddRole: measure into i, resize the buffer,
				// then write.
				tmpTag.SaveToBuffer(ref tmp, 0, ref i);
				SetLength(ref tmp, i);
				tmpTag.SaveToBuffer(ref tmp, 0, ref i);
				SetLength(ref tmp, i);
				FValues.Add(tmp);
			}
			finally
			{
				object obj = tmpTag;
				FreeAndNil(ref obj);
			}

			return FClearances.Add(Value);
		}

		public void RemoveClearance(int Index)
		{
			// Ignores an out-of-range index, so removing index 0 from an empty list does nothing.
			if ((Index >= 0) && (Index < FClearances.Count))
			{
				FClearances.RemoveAt(Index);
				FValues.Delete(Index);
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Clearances")]
		public TElACClearance this[int Index]
		{
			get
			{
				return GetClearance(Index);
			}
		}

		public int ClearanceCount
		{
			get
			{
				return GetClearanceCount();
			}
		}
	}
}

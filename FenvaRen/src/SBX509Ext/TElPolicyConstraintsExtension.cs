/*
 * Represents the policy constraints extension as two integers. SetValue decodes a DER SEQUENCE
 * whose optional [0] and [1] context-tagged integers fill RequireExplicitPolicy and
 * InhibitPolicyMapping. Clear sets both to 0, and SetValue leaves a field unchanged when its tag
 * is absent.
 */
using System;
using SBUtils;

namespace SBX509Ext
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPolicyConstraintsExtension : TElCustomExtension
	{
		protected internal int FRequireExplicitPolicy;
		protected internal int FInhibitPolicyMapping;
		
		protected internal override void Clear()
		{
			FRequireExplicitPolicy = 0;
			FInhibitPolicyMapping = 0;
		}
		
		protected internal override byte[] GetOID()
		{
			return __Global.SB_CERT_OID_POLICY_CONSTRAINTS;
		}
		
		/// <summary>
		/// Empty: the OID comes from GetOID and cannot be changed.
		/// </summary>
		protected internal override void SetOID(byte[] Value)
		{
		}
		
		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			SBASN1Tree.TElASN1ConstrainedTag Asn1Dec;
			Asn1Dec = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Asn1Dec.LoadFromBuffer(Value))
				{
					if ((Asn1Dec.Count == 1) && Asn1Dec[0].CheckType(((byte)((byte)(32) | 0x10)), true))
					{
						SBASN1Tree.TElASN1ConstrainedTag S = Asn1Dec[0] as SBASN1Tree.TElASN1ConstrainedTag;
						int i = 0;
						// i moves past [0] only when it is present, so [1] is sought at position 0
						// or 1. A SEQUENCE holding only [1] with value 2 leaves
						// RequireExplicitPolicy untouched and sets InhibitPolicyMapping to 2.
						if ((i < S.Count) && S[i].CheckType(((byte)0x80), false))
						{
							FRequireExplicitPolicy = SBASN1Tree.__Global.ASN1ReadInteger(S[i] as SBASN1Tree.TElASN1SimpleTag);
							i++;
						}
						if ((i < S.Count) && S[i].CheckType(((byte)0x81), false))
						{
							FInhibitPolicyMapping = SBASN1Tree.__Global.ASN1ReadInteger(S[i] as SBASN1Tree.TElASN1SimpleTag);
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
                // The decoded tree is freed even when the invalid-extension error is raised.
                object _d = Asn1Dec;
                SBUtils.__Global.FreeAndNil(ref _d);
				Asn1Dec = null;
			}
		}
    

		public int RequireExplicitPolicy
		{
			get
			{
				return FRequireExplicitPolicy;
			}
			set
			{
				FRequireExplicitPolicy = value;
			}
		}
		
		public int InhibitPolicyMapping
		{
			get
			{
				return FInhibitPolicyMapping;
			}
			set
			{
				FInhibitPolicyMapping = value;
			}
		}
	}
}

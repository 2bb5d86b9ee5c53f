/*
 * Checks and unpacks a framed byte block popped from the shared ArrayList stack. It checks the
 * lengths, then recomputes an 8-byte checksum over everything except the trailing 8 bytes and
 * compares it with those bytes. It then pushes back the checksum, the 8-byte head and the payload.
 * Status 12 means success; 81 means any rejection or exception.
 */
using System;
using System.Diagnostics;
using System.Collections;
using SBCryptoProv;
namespace SBUtils
{
	internal  class  SB_SWS_C_02A7B8BC : TElSwSBaseProcessingUnit
	{
		public override int Process(System.Collections.ArrayList Stack)
		{
			int obj = 81;
			try 
			{
				byte[] R2 = __Global.SwSPopByteArray(Stack);
				if (( ((R2 != null)?R2.Length:(int)0) < 18) ) 
				{
					return obj;
				}
				byte[] C0 = R2;
				// Byte 9 from the end gives V1; e.g. length 30 with V1 = 3 passes 30 >= 20 and
				// yields a 10-byte payload at offsets 8..17.
				int V1 = C0[((R2 != null)?R2.Length:(int)0) - 9];
				if (( V1 < 1 ) || ( ((R2 != null)?R2.Length:(int)0) < 17 + V1 )) 
				{
					return obj;
				}
				byte[] R3 = __Global.CloneArray(R2, 0, 8);
				byte[] R4 = __Global.CloneArray(R2, 8, ((R2 != null)?R2.Length:(int)0) - 16 - 1 - V1);
				byte[] R5 = __Global.SwSCalculateOuterChecksum(__Global.CloneArray(R2, 0, ((R2 != null)?R2.Length:(int)0) - 8));
				if (!__Global.CompareContent(R2, ((R2 != null)?R2.Length:(int)0) - 8, 8, R5, 0, ((R5 != null)?R5.Length:(int)0))) 
				{
					return obj;
				}
				// The payload is pushed last, after the checksum and the header.
				__Global.SwSPushByteArray(Stack, R5);
				__Global.SwSPushByteArray(Stack, R3);
				__Global.SwSPushByteArray(Stack, R4);
				obj = 12;
			}
			catch (System.Exception)
			{
			}
			return obj;
		}
		
		public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
		{
			
			public MetaClass()
				: base()
			{
			}
			
			internal static readonly SB_SWS_C_02A7B8BC.MetaClass fInstance;
			
			static MetaClass()
			{
				fInstance = new SB_SWS_C_02A7B8BC.MetaClass();
			}
			
			public static SB_SWS_C_02A7B8BC.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public override System.Type ActualType
			{
				get
				{
					return typeof(SB_SWS_C_02A7B8BC);
				}
			}
			
			public override object @new()
			{
				return (object)(new SB_SWS_C_02A7B8BC());
			}
		}
		
		public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
		{
			return SB_SWS_C_02A7B8BC.MetaClass.fInstance;
		}
	}
}

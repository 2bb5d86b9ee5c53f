/*
 * Holds the server-side timestamp values: the generation time, accuracy and nonce, which the
 * caller or ProcessRequest fills in, plus the hash algorithm read from the request. CreateTSTInfo
 * and CreateReply read these values to build the reply. Unlike the base class, the values can be
 * written here. MetaClass provides its type and a factory.
 */
using System;
using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBRDN;
using SBTSPCommon;
using SBTSPServer;
using SBUtils;
using SBX509;
using SBX509Ext;

namespace SBTSPServer
{
	[System.ComponentModel.ToolboxItem(false), System.Runtime.InteropServices.ComVisible(true)]
	public class TElServerTSPInfo : SBTSPCommon.TElTSPInfo
	{
		/// <summary>
		/// Written directly by the TSP server during request parsing and read when signing; 32767
		/// marks an unrecognized algorithm.
		/// </summary>
		protected internal int FHashAlgorithm;
		
		/// <summary>
		/// Stores a copy of the nonce content bytes.
		/// </summary>
		protected internal void  SetNonce(byte[] N)
		{
			FNonce = SBUtils.__Global.CloneArray(N);
		}
		
		public override byte[] Nonce
		{
			get
			{
				return FNonce;
			}
			
			set
			{
				SetNonce(value);
			}
			
		}
		
		public DateTime Time
		{
			get
			{
				return FTime;
			}
			
			set
			{
				FTime = value;
			}
			
		}
		
		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			
		}
		
		public int AccuracySec
		{
			get
			{
				return FAccuracySec;
			}
			
			set
			{
				FAccuracySec = value;
			}
			
		}
		
		public int AccuracyMilli
		{
			get
			{
				return FAccuracyMilli;
			}
			
			set
			{
				FAccuracyMilli = value;
			}
			
		}
		
		public int AccuracyMicro
		{
			get
			{
				return FAccuracyMicro;
			}
			
			set
			{
				FAccuracyMicro = value;
			}
			
		}
		
		/// <summary>
		/// Read-only here; it is encoded into the reply only when TSANameSet is also true.
		/// </summary>
		public override SBX509Ext.TElGeneralName TSAName
		{
			get
			{
				return FTSAName;
			}
			
		}
		
		public override SBTSPCommon.TElTSPInfo.MetaClass GetMetaClass()
		{
			return TElServerTSPInfo.MetaClass.fInstance;
		}
		
		#region MetaClass
		
		/// <summary>
		/// Reports TElServerTSPInfo as the actual type and creates new instances of it.
		/// </summary>
		public new class MetaClass : SBTSPCommon.TElTSPInfo.MetaClass
		{
			public override System.Type ActualType
			{
				get
				{
					return typeof(TElServerTSPInfo);
				}
				
			}
			
			public override object @new()
			{
				return new TElServerTSPInfo();
			}
			
			internal static readonly MetaClass fInstance;
			
			public static new MetaClass Instance
			{
				get
				{
					return fInstance;
				}
				
			}
			
			/// <summary>
			/// The single shared instance is created once, when the class is first used.
			/// </summary>
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
		
		#endregion
	}
}

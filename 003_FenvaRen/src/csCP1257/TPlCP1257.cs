using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBAESFipsAdapt;
using SBBigNumConst;
using SBBlockCipher;
using SBHMAC;
using SBMD5;
using SBPKCS5Base;
using SBProvider;
using SBRandom;
using SBRijndael;
using SBSHA;
using SBSHA2;
using SBSHA3;
using SBTiger;
using SBOldCert;
using SBMemoryStream;
using SBDES;
using SBKeyGenerator;
using SBBlowfish;
using SBCAST128;
using SBHMACCommon;
using SBPIKE;
using SBMARCER;
using SBDSABase;
using SBRFC;
using SBStrUtils;
using SBDSA;
using SBBase64;
using SBMACGenerationAlgorithms;
using SBPEM;
using SBAES;
using SBRC2;
using SBConsts;
using SBMD2;
using SBIDEA;
using SBSEED;
using SBRC4;
using SBRC4Utils;
using SBRC5;
using SBRC5Utils;
using SBRC6;
using SBRC6DES;
using SBX509Ext;
using SBSkein;
using SBSkeinCSP;
using SBTiger2;
using SBCRC32;
using SBKMACGenerationAlgorithms;
using SBHash;
using SBBigNumbers;
using SBSHAKE;
using SBWhirlpool;
using SBStreebog;
using SBPBKDF;
using SBCryptoProv;
using SBCertValidator;
using SBJWK;
using SBBlum;


namespace csCP1257
{
	[ComVisible(true)]
	public class TPlCP1257 : SBChSConvBase.TPlASCII
	{
		[ComVisible(true)]
		public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			internal static readonly MetaClass fInstance;
			static MetaClass()
			{
				fInstance = new csCP1257.TPlCP1257.MetaClass();
			}

			public MetaClass()
			{
			}

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public virtual Type ActualType
			{
				get
				{
					return typeof(TPlCP1257);
				}
			}

			public override object @new()
			{
				return new TPlCP1257();
			}

			public override object @new(int Shift)
			{
				return new TPlCP1257(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlCP1257(NoInit);
			}
		}


		static TPlCP1257()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}
		protected internal override string GetAliases()
		{
			string result;
			result = "windows-1257,x-cp1257,cp1257,1257";
			return result;
		}

		public override string GetCategory()
		{
			string result;
			result = "Central European";
			return result;
		}

		public override string GetDescription()
		{
			string result;
			result = "Baltic (Windows-1257)";
			return result;
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TPlCP1257() : base()
		{
		}

		public TPlCP1257(int Shift) : base(Shift)
		{
		}

		public TPlCP1257(bool NoInit) : base(NoInit)
		{
		}
	}
}

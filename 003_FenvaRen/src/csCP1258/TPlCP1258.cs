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


namespace csCP1258
{
	[ComVisible(true)]
	public class TPlCP1258 : SBChSConvBase.TPlASCII
	{
		[ComVisible(true)]
		public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			internal static readonly MetaClass fInstance;
			static MetaClass()
			{
				fInstance = new csCP1258.TPlCP1258.MetaClass();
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
					return typeof(TPlCP1258);
				}
			}

			public override object @new()
			{
				return new TPlCP1258();
			}

			public override object @new(int Shift)
			{
				return new TPlCP1258(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlCP1258(NoInit);
			}
		}


		static TPlCP1258()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}
		protected internal override string GetAliases()
		{
			string result;
			result = "windows-1258,x-cp1258,cp1258,1258";
			return result;
		}

		public override string GetCategory()
		{
			string result;
			result = "South-West Asian";
			return result;
		}

		public override string GetDescription()
		{
			string result;
			result = "Vietnamese (Windows-1258)";
			return result;
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TPlCP1258() : base()
		{
		}

		public TPlCP1258(int Shift) : base(Shift)
		{
		}

		public TPlCP1258(bool NoInit) : base(NoInit)
		{
		}
	}
}

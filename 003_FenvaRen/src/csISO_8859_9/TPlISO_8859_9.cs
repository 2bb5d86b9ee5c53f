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


namespace csISO_8859_9
{
	[ComVisible(true)]
	public class TPlISO_8859_9 : SBChSConvBase.TPlASCII
	{
		[ComVisible(true)]
		public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			internal static readonly MetaClass fInstance;
			static MetaClass()
			{
				fInstance = new csISO_8859_9.TPlISO_8859_9.MetaClass();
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
					return typeof(TPlISO_8859_9);
				}
			}

			public override object @new()
			{
				return new TPlISO_8859_9();
			}

			public override object @new(int Shift)
			{
				return new TPlISO_8859_9(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlISO_8859_9(NoInit);
			}
		}


		static TPlISO_8859_9()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}
		protected internal override string GetAliases()
		{
			string result;
			result = "iso-8859-9,ISO_8859-9,ISO_8859-9:1989,iso-ir-148,28599";
			return result;
		}

		public override string GetCategory()
		{
			string result;
			result = "South European";
			return result;
		}

		public override string GetDescription()
		{
			string result;
			result = "Turkish (ISO-8859-9)";
			return result;
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TPlISO_8859_9() : base()
		{
		}

		public TPlISO_8859_9(int Shift) : base(Shift)
		{
		}

		public TPlISO_8859_9(bool NoInit) : base(NoInit)
		{
		}
	}
}

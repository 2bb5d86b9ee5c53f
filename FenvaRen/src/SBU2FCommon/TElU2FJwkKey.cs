/*
 * Holds four byte arrays named KTY, CRV, X and Y. Each starts as an empty array and is released in
 * Destroy before the base class is torn down.
 */
using System.Runtime.InteropServices;

using SBUtils;
using SBPEM;
using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBPublicKeyCrypto;
using SBCustomCertStorage;
using SBX509;
using SBSHA;

namespace SBU2FCommon
{
	[ComVisible(true)]

	public class TElU2FJwkKey : TSBDisposableBase
	{
		private byte[] FKTY;
		private byte[] FCRV;
		private byte[] FX;
		private byte[] FY;

		public TElU2FJwkKey() : base()
		{
			FKTY = SBUtils.__Global.EmptyArray();
			FCRV = SBUtils.__Global.EmptyArray();
			FX = SBUtils.__Global.EmptyArray();
			FY = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FKTY);
			SBUtils.__Global.ReleaseArray(ref FCRV);
			SBUtils.__Global.ReleaseArray(ref FX);
			SBUtils.__Global.ReleaseArray(ref FY);

			base.Destroy();
		}

		/// <summary>
		/// The setters store the caller's array reference directly without cloning it, so later
		/// changes to that array show through these properties.
		/// </summary>
		public byte[] KTY
		{
			get { return FKTY; }
			set { FKTY = value; }
		}

		public byte[] CRV
		{
			get { return FCRV; }
			set { FCRV = value; }
		}

		public byte[] X
		{
			get { return FX; }
			set { FX = value; }

		}

		public byte[] Y
		{
			get { return FY; }
			set { FY = value; }

		}
	};
};

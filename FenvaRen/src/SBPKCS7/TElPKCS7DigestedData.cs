using System;
using System.Runtime.InteropServices;

using SBUtils;

namespace SBPKCS7
{
	[ComVisible(true)]
	public class TElPKCS7DigestedData : TSBDisposableBase
	{
		internal int FVersion;
		internal byte[] FDigestAlgorithm;
		internal byte[] FDigestAlgorithmParams;
		internal byte[] FContent;
		internal byte[] FDigest;
		
		internal void SetDigestAlgorithm(byte[] V)
		{
			FDigestAlgorithm = SBUtils.__Global.CloneArray(V);
		}

		internal void SetDigestAlgorithmParams(byte[] V)
		{
			FDigestAlgorithmParams = SBUtils.__Global.CloneArray(V);
		}
		
		internal void SetContent(byte[] V)
		{
			FContent = SBUtils.__Global.CloneArray(V);
		}
		
		internal void SetDigest(byte[] V)
		{
			FDigest = SBUtils.__Global.CloneArray(V);
		}

		/// <summary>
		/// Destroys the class instance.
		/// </summary>
		public override void Destroy()
		{
			// Releases every cached array when the instance is destroyed.
			SBUtils.__Global.ReleaseArrays(ref FDigestAlgorithm, ref FDigestAlgorithmParams, ref FContent, ref FDigest);

			base.Destroy();
		}

		/// <summary>
		/// The digest algorithm of the message.
		/// </summary>
		public byte[] DigestAlgorithm
		{
			get { return this.FDigestAlgorithm; }
			set { SetDigestAlgorithm(value); }
		}

        /// <summary>
		/// The digest algorithm params of the message.
		/// </summary>
		public byte[] DigestAlgorithmParams
		{
			get { return this.FDigestAlgorithmParams; }
			set { SetDigestAlgorithmParams(value); }
		}

		/// <summary>
		/// The content of the message.
		/// </summary>
		public byte[] Content
		{
			get { return this.FContent; }
			set { SetContent(value); }
		}

		/// <summary>
		/// The digest data.
		/// </summary>
		public byte[] Digest
		{
			get { return this.FDigest; }
			set { SetDigest(value); }
		}

        /// <summary>
		/// The version of the digested data.
		/// </summary>
		public int Version
		{
			get { return this.FVersion; }
			set { this.FVersion = value; }
		}
	}
}

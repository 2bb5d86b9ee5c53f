/*
 * Abstract base for handlers that choose host key algorithms, compute and check signatures, and
 * convert keys to and from blobs; subclasses supply all of that logic. The handler registers
 * itself with a container through SSHClass. GetSSH2Params and DoKeyValidate forward to that
 * container's control, so SSHClass must be set first.
 */
using Microsoft.Win32;
using System.Runtime.InteropServices;



using SBUtils;
using SBConstants;
using SBSSHKeyStorage;

namespace SBSSHCommon
{
	[ComVisible(true)]
	public abstract class TElSSHAuthHandler : TSBComponentBase
	{
		protected internal IElSSHAuthHandlerContainer FSSHClass;

		public abstract int GetAlgorithmFromClientKexDHReply(byte[] HostAlg);

		public abstract bool ValidateServerSignature(int Algorithm, byte[] PubKeyStr, byte[] Signature, byte[] Hash, int HashAlg, ref int ErrCode, ref string ErrMessage);

		public abstract int FindKeyByAlgorithm(TElSSHCustomKeyStorage Storage, int Algorithm);

		public abstract byte[] GetKeyBlob(TElSSHKey Key);

		public abstract TElSSHKey KeyBlobToKey(string AlgName, byte[] Blob);

		public abstract int HashAlgFromKey(TElSSHKey Key);

		public abstract byte[] CalculateServerSignature(TElSSHKey Key, byte[] aHash);

		public abstract bool ServerValidateClientSignature(byte[] AlgName, byte[] KeyBlob, byte[] Signature, byte[] Hash, ref bool Valid);

		/// <summary>
		/// Assigning the current container does nothing. Otherwise the handler is removed from the
		/// old container before it is added to the new one, so it never stays registered with both.
		/// </summary>
		protected internal void SetSSHClass(IElSSHAuthHandlerContainer Value)
		{
			if (FSSHClass != Value)
			{
				if (FSSHClass != null)
				{
					FSSHClass.RemoveAuthHandler(this);
				}
				FSSHClass = Value;
				if (FSSHClass != null)
				{
					FSSHClass.AddAuthHandler(this);
				}
			}
		}

		protected internal TSSH2Params GetSSH2Params()
		{
			return FSSHClass.GetControl().FSSH2Params;
		}

		protected internal void DoKeyValidate(TElSSHKey Key, ref bool Validate)
		{
			FSSHClass.GetControl().DoKeyValidate(Key, ref Validate);
		}

		public IElSSHAuthHandlerContainer SSHClass
		{
			get
			{
				return FSSHClass;
			}
			set
			{
				SetSSHClass(value);
			}
		}
	}
}

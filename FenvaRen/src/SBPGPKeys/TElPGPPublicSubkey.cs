/*
 * Models a PGP public subkey that holds its own key entity and a list of signatures. It counts as
 * revoked when any signature is a subkey revocation. Assign copies another subkey's state and
 * signatures but clears the parent link, so a copy starts with no parent key.
 */
using System.Runtime.InteropServices;


using SBPGPUtils;
using SBPGPEntities;
using SBPGPExceptions;
using SBStrUtils;
using SBUtils;

namespace SBPGPKeys
{
	/// <summary>
	/// This class represents a PGP subkey.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPPublicSubkey : TElPGPCustomPublicKey
	{
        /// <summary>
        /// Parent primary key; it is null after construction and after Assign, and is exposed
        /// read-only through Supkey.
        /// </summary>
        internal TElPGPPublicKey FSupkey;

        internal TElPGPSecretSubkey GetSecretKey()
        {
            TElPGPSecretSubkey result;
            // The as cast gives null when no secret key is attached or it is not a subkey.
            result = FSecretKey as TElPGPSecretSubkey;
            return result;
        }

		protected internal override bool GetRevoked()
        {
            bool result;
            int I;
            result = false;
            // Stops at the first subkey revocation; with no signatures the result stays false.
            for (I = 0 ; I <= SignatureCount - 1; I++)
            {
                if (this[I].IsSubkeyRevocation())
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
		
		public TElPGPPublicSubkey()
            : base()
		{
			// Frees the entity made by the base constructor before replacing it with one built
			// with true.
			object key = FKey;
			SBUtils.__Global.FreeAndNil(ref key);
			FKey = (TElPGPPublicKeyEntity)key;
            FKey = new TElPGPPublicKeyEntity(true);
            FSupkey = null;
        }
		
		public override void Destroy()
		{
			FSupkey = null;
			base.Destroy();
		}
		
		public override void Assign(TElPGPCustomPublicKey Source)
		{
			int I;
			// Base state is copied before the type check, so a non-subkey source throws after that
			// copy.
			base.Assign(Source);
			if (!(Source is TElPGPPublicSubkey))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			FSupkey = null;
			// Clearing first leaves only the source's signatures, added one by one.
			ClearLists();
			for (I = 0 ; I <= ((TElPGPPublicSubkey)Source).SignatureCount - 1; I++)
			{
				AddSignature(((TElPGPPublicSubkey)Source)[I]);
			}
		}
		
		public override void AssignTo(TElPGPCustomPublicKey Dest)
		{
			if (!(Dest is TElPGPPublicSubkey))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			((TElPGPPublicSubkey)Dest).Assign(this);
		}
		
		public TElPGPSecretSubkey SecretKey
		{
			get
			{
                return GetSecretKey();
			}
		}
		
		public TElPGPPublicKey Supkey
		{
			get
			{
				return FSupkey;
			}
		}
		
		public TElPGPTrust Trust
		{
			get
			{
				return FTrust;
			}
		}
	}
}

/*
 * Models a PGP secret subkey that creates and owns a paired public subkey holding a back-reference
 * to it, plus a link to a parent secret key that copying resets to null.
 */
using System.Runtime.InteropServices;

namespace SBPGPKeys
{
    [SBTypes.PopulateAsyncMethods(true)]
    [ComVisible(true)]
    public class TElPGPSecretSubkey : TElPGPCustomSecretKey
    {
        internal TElPGPSecretKey FSupkey;

        internal TElPGPPublicSubkey GetPublicKey()
        {
            return FPublicKey as TElPGPPublicSubkey;
        }

        public TElPGPSecretSubkey()
        {
            // Frees the entity already in FKey, then replaces it with a new secret key entity
            // built with true.
            object key = FKey;
            SBUtils.__Global.FreeAndNil(ref key);
            FKey = key as SBPGPEntities.TElPGPSecretKeyEntity;
            FKey = new SBPGPEntities.TElPGPSecretKeyEntity(true);
            FSupkey = null;
            FPublicKey = new TElPGPPublicSubkey();
            // Back-reference lets the public subkey reach this secret subkey.
            FPublicKey.FSecretKey = this;
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public override void Assign(TElPGPCustomSecretKey Source)
        {
            // Base state is copied before the type check, so a Source of another type changes this
            // object before the exception.
            base.Assign(Source);
            if (!(Source is TElPGPSecretSubkey))
            {
                throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
            }
            // The parent link is not copied, so every copy starts unattached.
            FSupkey = null;
        }

        public override void AssignTo(TElPGPCustomSecretKey Dest)
        {
            TElPGPSecretSubkey subkey = Dest as TElPGPSecretSubkey;
            if (subkey == null)
            {
                throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
            }
            // Copying goes through Dest.Assign, so both directions share one path.
            subkey.Assign(this);
        }

        public TElPGPSecretKey Supkey
        {
            get
            {
                return FSupkey;
            }
        }

        public TElPGPPublicSubkey PublicKey
        {
            get
            {
                // Yields null if FPublicKey is not a TElPGPPublicSubkey.
                return GetPublicKey();
            }
        }
    }
}

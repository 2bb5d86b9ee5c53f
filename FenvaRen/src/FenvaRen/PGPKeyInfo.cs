/*
 * Wraps a PGP key with its fingerprint, key ID, display name and whether it carries a secret part.
 * Identity rests on the fingerprint alone, so a HashSet of these keeps one entry per key, and
 * comparing two entries merges the private key into whichever one was public-only.
 */
namespace FenvaRen
{
    using SBPGPKeys;

    public class PGPKeyInfo
    {
        public PGPKeyInfo.key_type pubprivtype;
        public string userID;
        public TElPGPPublicKey keydata;
        public string keyid;
        public string keyfp;

        /// <summary>
        /// A key with a secret key is classed private, otherwise public; when it has no user IDs,
        /// its converted key ID stands in as the display name.
        /// </summary>
        public PGPKeyInfo(TElPGPPublicKey key)
        {
            if (key.SecretKey != null)
            {
                this.pubprivtype = key_type.privatekey;
            }
            else
            {
                this.pubprivtype = key_type.publickey;
            }
            if (key.UserIDCount > 0)
            {
                this.userID = key.get_UserIDs(0).Name;
            }
            else
            {
                this.userID = PGPKeyManagement.ConvertKeyID(key.KeyID());
            }
            this.keyid = PGPKeyManagement.ConvertKeyID(key.KeyID());
            this.keyfp = PGPKeyManagement.ConvertKeyID(key.KeyFP());
            this.keydata = key;
        }

        /// <summary>
        /// Hashes only the fingerprint, matching Equals, so public and private copies of one key
        /// land in the same HashSet bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return this.keyfp.GetHashCode();
        }

        /// <summary>
        /// Equal means same fingerprint; comparing also mutates: if exactly one side is private,
        /// the public side becomes private and takes that side's key data, so a set keeps the
        /// private key whichever copy was added first.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(!(obj is PGPKeyInfo))
            {
                return false;
            }
            PGPKeyInfo right = (PGPKeyInfo) obj;
            if(this.keyfp != right.keyfp)
            {
                return false;
            }
            if((pubprivtype == key_type.publickey) && (right.pubprivtype == key_type.privatekey))
            {
                pubprivtype = key_type.privatekey;
                keydata = right.keydata;
            }
            else if((right.pubprivtype == key_type.publickey) && (pubprivtype == key_type.privatekey))
            {
                right.pubprivtype = key_type.privatekey;
                right.keydata = keydata;
            }
            return true;
        }

        public override string ToString()
        {
            return this.userID;
        }

        public enum key_type
        {
            privatekey,
            publickey
        }
    }
}

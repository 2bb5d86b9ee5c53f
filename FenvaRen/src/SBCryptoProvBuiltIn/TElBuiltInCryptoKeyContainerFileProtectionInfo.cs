/*
 * Protects one element of a key container file in one of three ways: no protection, the protection
 * of a parent (implicit), or a password. For the password type, a random 64-byte master key is
 * encrypted under keys derived from the password with the primary S2K parameters. GetKey then
 * derives per-element keys from the decrypted master key with the secondary parameters. Unlock
 * decrypts the master key into FDecryptedMasterKey, whose non-empty state is what IsUnlocked
 * tests, and Lock re-encrypts it under a password with a fresh salt. EncryptContent and
 * DecryptContent wrap data as a random prefix, a length-tagged payload and a random suffix, with a
 * keyed digest, all CBC-encrypted. LoadFromTag and SaveToTag map the settings to and from an ASN.1
 * structure, and password prompts go through the owning container file.
 */
using System;

using SBUtils;
using SBConstants;
using SBStrUtils;
using SBRandom;
using SBASN1Tree;
using SBPKCS7Utils;
using SBCryptoProv;
using SBCryptoProvBuiltInSym;
using SBCryptoProvBuiltInHash;

namespace SBCryptoProvBuiltIn
{
    /// <summary>
    /// Instances can be chained: an implicit protection holds a reference to its parent, and Lock,
    /// Unlock, Forget, GetKey, IsUnlocked and GetMasterKey forward to that parent instead of using
    /// their own key fields.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElBuiltInCryptoKeyContainerFileProtectionInfo : SBUtils.TSBDisposableBase
    {
        /// <summary>
        /// Protection kinds stored in FProtType and written as the leading INTEGER of the ASN.1
        /// form; any other value is rejected by LoadFromTag and makes GetKey, IsUnlocked, Lock and
        /// Unlock throw BUILTIN_CKCF_ERROR_PROTTYPE_UNSUPPORTED.
        /// </summary>
        private const int ProtTypeNull = 0;
        private const int ProtTypeImplicit = 1;
        private const int ProtTypePassword = 2;

        /// <summary>
        /// Codes carried by EElBuiltInCryptoKeyContainerFileError; DecryptContent reports
        /// BUILTIN_CKCF_ERROR_UNPROTECTION_FAILED, which UnlockPassword turns into
        /// BUILTIN_CKCF_INVALID_PASSWORD once the owner declines another attempt.
        /// </summary>
        private const int BUILTIN_CKCF_ERROR_UNSUPPORTED_ALG = 88081;
        private const int BUILTIN_CKCF_ERROR_WRONG_CONTAINER_ELEMENT = 88125;
        private const int BUILTIN_CKCF_ERROR_PROTTYPE_UNSUPPORTED = 88126;
        private const int BUILTIN_CKCF_ERROR_PROTECTION_UNAVAILABLE = 88128;
        private const int BUILTIN_CKCF_ERROR_LOCKED = 88129;
        private const int BUILTIN_CKCF_ERROR_UNPROTECTION_FAILED = 88130;
        private const int BUILTIN_CKCF_ERROR_NO_PASSWORD = 88131;
        private const int BUILTIN_CKCF_ERROR_NOT_LOCKED = 88135;
        private const int BUILTIN_CKCF_INVALID_PASSWORD = 88139;

        /// <summary>
        /// ASN.1 universal tag values used by LoadFromTag, SaveToTag and InitPassword; SEQUENCE
        /// includes the constructed bit, giving 48 rather than 16.
        /// </summary>
        private const int SB_ASN1_INTEGER = 2;
        private const int SB_ASN1_OCTETSTRING = 4;
        private const int SB_ASN1_NULL = 5;
        private const int SB_ASN1_UTF8STRING = 12;
        private const int SB_ASN1_SEQUENCE = 48;

        /// <summary>
        /// SB_CKCF_ELEMENT_MAXLEN (8 * 1024 * 1024 bytes) caps the payload length DecryptContent
        /// accepts; SB_CKCF_RAND_DATA_MAXSIZE bounds the random extra length of each filler block
        /// in EncryptContent.
        /// </summary>
        private const int SB_CKCF_ELEMENT_MAXLEN = 8388608;
        private const uint SB_CKCF_RAND_DATA_MAXSIZE = 32;
        /// <summary>
        /// The only S2K algorithm identifier InitPassword accepts.
        /// </summary>
        private const int ALGORITHM_ID_PBKDF2 = 29266;

        /// <summary>
        /// One of the ProtType constants; selects the branch taken by every public operation.
        /// </summary>
        protected internal int FProtType;
        /// <summary>
        /// Derives the keys that encrypt the master key from the password, under the labels
        /// "masterkey" and "mastermdc".
        /// </summary>
        protected internal TElBuiltInCryptoKeyContainerFileProtectionS2KParams FPrimaryS2KParams;
        /// <summary>
        /// Derives per-element keys from the decrypted master key in GetKey, under the labels
        /// "encryption" and "mdc".
        /// </summary>
        protected internal TElBuiltInCryptoKeyContainerFileProtectionS2KParams FSecondaryS2KParams;
        /// <summary>
        /// Encryption algorithm OID; its default key and block lengths size every derived key and
        /// IV, and it is run in CBC mode with PKCS#5 padding.
        /// </summary>
        protected internal byte[] FEncryptionAlgorithm;
        /// <summary>
        /// Encoded algorithm parameters, written back by SaveToTag; InitPassword fills them with an
        /// OCTET STRING of zero bytes.
        /// </summary>
        protected internal byte[] FEncryptionAlgorithmParams;
        /// <summary>
        /// Hash algorithm OID used with a MAC key for the integrity digest (MDC); its digest length
        /// also sets the MDC key length.
        /// </summary>
        protected internal byte[] FHashAlgorithm;
        /// <summary>
        /// Salt and ciphertext of the master key; empty ciphertext means the current master key has
        /// not been locked yet, which SaveToTag checks.
        /// </summary>
        protected internal TElBuiltInCryptoKeyContainerFileProtectedData FEncryptedMasterKey;
        protected internal string FPasswordHint;
        /// <summary>
        /// Plain master key; for the password type a non-empty value is what IsUnlocked reports as
        /// unlocked, and Forget empties it.
        /// </summary>
        protected internal byte[] FDecryptedMasterKey;
        /// <summary>
        /// Parent protection for the implicit type; shared by reference and not freed by Destroy.
        /// </summary>
        protected internal TElBuiltInCryptoKeyContainerFileProtectionInfo FInheritedProtection;

        /// <summary>
        /// Handed to every key object created in this class.
        /// </summary>
        protected internal SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;
        /// <summary>
        /// Supplies the password callbacks and the AutoLockProtections flag read by SaveToTag; when
        /// it is null every Request method returns false.
        /// </summary>
        protected internal TElBuiltInCryptoKeyContainerFile FOwner;
        /// <summary>
        /// Element passed to the owner's callbacks; both constructors leave it null.
        /// </summary>
        protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedElement FOwnerElement;

        // Returns the key material derived with KDF2 from the given secret
        protected internal byte[] DeriveKeyMaterial(TElBuiltInCryptoKeyContainerFileProtectionS2KParams S2KParams, byte[] MasterKey, int BytesNeeded, string Lbl, byte[] Salt)
        {
            // The size argument moves to the end for DeriveKeyKDF2; the result is exactly
            // BytesNeeded bytes.
            return DeriveKeyKDF2(S2KParams, MasterKey, Lbl, Salt, BytesNeeded);
        }

        /// <summary>
        /// Recovers FDecryptedMasterKey from FEncryptedMasterKey. With TryImplicit,
        /// ImplicitPassword is tried once first; every later password comes from the owner
        /// callback. The loop stops at the first password whose derived keys decrypt and verify the
        /// master key.
        /// </summary>
        protected internal void UnlockPassword(string ImplicitPassword, bool TryImplicit)
        {
            string Password = null;
            int EncKeySize = 0;
            int EncBlockSize = 0;
            object Obj;
            TElBuiltInSymmetricCryptoFactory EncFactory = new TElBuiltInSymmetricCryptoFactory();
            try
            {
                // An algorithm without default lengths fails here, before any password is tried.
                // As an example, a 32-byte key with a 16-byte block needs 48 derived bytes: bytes
                // 0-31 become the key and bytes 32-47 the IV.
                if (!EncFactory.GetDefaultKeyAndBlockLengths(SBConstants.__Global.GetAlgorithmByOID(FEncryptionAlgorithm, false), ref EncKeySize, ref EncBlockSize))
                    throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_UNSUPPORTED_ALG, String.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(FEncryptionAlgorithm)));
            }
            finally
            {
                Obj = EncFactory;
                SBUtils.__Global.FreeAndNil(ref Obj);
            }
            // The MDC key is as long as the digest in bytes; for example, a 256-bit hash gives 256
            // >> 3 = 32.
            int MDCKeySize = (int)(TElBuiltInHashFunction.GetDigestSizeBits(FHashAlgorithm) >> 3);
            byte[] UTF8Password = null;
            byte[] masterKey = null;
            bool PasswordsChecked = false;
            // Begin loop over trying passwords
            do
            {
                // TryImplicit is cleared so the implicit password is used on the first pass only;
                // if the owner then supplies no password, the loop ends and the method throws
                // below.
                if (TryImplicit)
                {
                    Password = ImplicitPassword;
                    TryImplicit = false;
                }
                else if (!RequestUnprotectionPassword(ref Password))
                    break;
                // Any exception during derivation or decryption counts as a failed attempt: the
                // owner is asked whether to retry, and if it declines
                // BUILTIN_CKCF_INVALID_PASSWORD is thrown.
                try
                {
                    try
                    {
                        UTF8Password = SBStrUtils.__Global.StrToUTF8(Password);
                        // Uses the same stored salt and labels as LockPassword, so the right
                        // password reproduces the same key, IV and MDC key.
                        masterKey = DeriveKeyMaterial(FPrimaryS2KParams, UTF8Password, EncKeySize + EncBlockSize, "masterkey", FEncryptedMasterKey.FSalt);
                        byte[] EncryptKey = SBUtils.__Global.CloneArray(masterKey, 0, EncKeySize);
                        byte[] EncryptIV = SBUtils.__Global.CloneArray(masterKey, EncKeySize, EncBlockSize);
                        byte[] MDCKey = DeriveKeyMaterial(FPrimaryS2KParams, UTF8Password, MDCKeySize, "mastermdc", FEncryptedMasterKey.FSalt);
                        // DecryptContent throws on a wrong key or a failed digest check, so
                        // FDecryptedMasterKey is assigned only on success.
                        FDecryptedMasterKey = DecryptMasterKey(EncryptKey, EncryptIV, MDCKey);
                        PasswordsChecked = true;
                    }
                    finally
                    {
                        // The password bytes and derived material are released after every
                        // attempt, successful or not.
                        SBUtils.__Global.ReleaseArray(ref UTF8Password, true);
                        SBUtils.__Global.ReleaseArray(ref masterKey, true);
                    }
                }
                catch (Exception)
                {
                    // Wrong password (corrupted content as well)
                    if (!RequestAnotherUnprotectionAttempt())
                        throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_INVALID_PASSWORD, "Invalid password");
                }
            }
            while (!PasswordsChecked);
            // End loop over trying passwords
            if (!PasswordsChecked)
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_INVALID_PASSWORD, "Invalid password");
        }

        /// <summary>
        /// Encrypts the current FDecryptedMasterKey under keys derived from Password and a new
        /// 16-byte random salt, then stores the ciphertext, salt and hint. Lock and Lock(string,
        /// string) check IsUnlocked before calling it. Because the salt changes on each call, the
        /// same password gives different ciphertext every time.
        /// </summary>
        protected internal void LockPassword(string Password, string PasswordHint)
        {
            int EncKeySize = 0;
            int EncBlockSize = 0;
            byte[] Salt = null;
            byte[] masterKey = null;
            byte[] UTF8Password = null;
            byte[] EncryptKey = null;
            byte[] EncryptIV = null;
            byte[] MDCKey = null;
            object Obj;
            try
            {
                UTF8Password = SBStrUtils.__Global.StrToUTF8(Password);
                TElBuiltInSymmetricCryptoFactory EncFactory = new TElBuiltInSymmetricCryptoFactory();
                try
                {
                    if (!EncFactory.GetDefaultKeyAndBlockLengths(SBConstants.__Global.GetAlgorithmByOID(FEncryptionAlgorithm, false), ref EncKeySize, ref EncBlockSize))
                        throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_UNSUPPORTED_ALG,
                            String.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(FEncryptionAlgorithm)));
                }
                finally
                {
                    Obj = EncFactory;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                }
                int MDCKeySize = (int)(TElBuiltInHashFunction.GetDigestSizeBits(FHashAlgorithm) >> 3);
                // UnlockPassword later reads this salt back from FEncryptedMasterKey.FSalt.
                SBUtils.__Global.SetLength(ref Salt, 16);
                SBRandom.__Global.SBRndGenerate(Salt, 0, Salt == null ? 0 : Salt.Length);
                masterKey = DeriveKeyMaterial(FPrimaryS2KParams, UTF8Password, EncKeySize + EncBlockSize, "masterkey", Salt);
                EncryptKey = SBUtils.__Global.CloneArray(masterKey, 0, EncKeySize);
                EncryptIV = SBUtils.__Global.CloneArray(masterKey, EncKeySize, EncBlockSize);
                MDCKey = DeriveKeyMaterial(FPrimaryS2KParams, UTF8Password, MDCKeySize, "mastermdc", Salt);
                // The ciphertext and salt are stored only after encryption succeeds, so an
                // exception leaves the previous pair in place.
                FEncryptedMasterKey.FEncryptedData = EncryptMasterKey(EncryptKey, EncryptIV, MDCKey);
                FEncryptedMasterKey.FSalt = Salt;
                FPasswordHint = PasswordHint;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref UTF8Password, true);
                SBUtils.__Global.ReleaseArray(ref masterKey, true);
            }
        }

        /// <summary>
        /// Returns false when there is no owner or the owner declines; Lock turns that into
        /// BUILTIN_CKCF_ERROR_NO_PASSWORD.
        /// </summary>
        protected internal bool RequestProtectionPassword(ref string Password, ref string PasswordHint)
        {
            return ((FOwner != null) && FOwner.RequestProtectionPassword(FOwnerElement, this, ref Password, ref PasswordHint));
        }

        /// <summary>
        /// A false result ends the retry loop in UnlockPassword.
        /// </summary>
        protected internal bool RequestUnprotectionPassword(ref string Password)
        {
            return ((FOwner != null) && FOwner.RequestUnprotectionPassword(FOwnerElement, this, ref Password));
        }

        protected internal bool RequestAnotherUnprotectionAttempt()
        {
            // Consulted after each failed unlock attempt; false makes UnlockPassword throw
            // BUILTIN_CKCF_INVALID_PASSWORD.
            return ((FOwner != null) && FOwner.RequestAnotherUnprotectionAttempt(FOwnerElement, this));
        }

        protected internal byte[] DecryptMasterKey(byte[] Key, byte[] IV, byte[] MDCKey)
        {
            // Binds content decryption to the stored master-key ciphertext.
            return DecryptContent(FEncryptedMasterKey.FEncryptedData, Key, IV, MDCKey);
        }

        protected internal byte[] EncryptMasterKey(byte[] Key, byte[] IV, byte[] MDCKey)
        {
            // Binds content encryption to the plain master key.
            return EncryptContent(FDecryptedMasterKey, Key, IV, MDCKey);
        }

        /// <summary>
        /// Reverses EncryptContent. It CBC-decrypts, checks the keyed digest at the tail, skips the
        /// random prefix and reads the length-tagged payload. An unsupported algorithm is thrown
        /// inside the outer try, so it is also rewrapped: every failure surfaces as
        /// BUILTIN_CKCF_ERROR_UNPROTECTION_FAILED.
        /// </summary>
        protected internal byte[] DecryptContent(byte[] Data, byte[] EncKey, byte[] EncIV, byte[] MDCKey)
        {
            // symmetric decryption
            byte[] Dec = null;
            object Obj;
            try
            {
                TElBuiltInSymmetricCryptoFactory EncFactory = new TElBuiltInSymmetricCryptoFactory();
                TElBuiltInSymmetricCrypto EncInst;
                try
                {
                    EncInst = EncFactory.CreateInstance(FEncryptionAlgorithm, TSBBuiltInSymmetricCryptoMode.cmCBC);
                    if (EncInst == null)
                        throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_UNSUPPORTED_ALG,
                            String.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(FEncryptionAlgorithm)));
                }
                finally
                {
                    Obj = EncFactory;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                }
                try {
                    TElBuiltInSymmetricCryptoKey EncKeyObj = new TElBuiltInSymmetricCryptoKey(FCryptoProvider);
                    try {
                        EncKeyObj.Value = EncKey;
                        EncKeyObj.IV = EncIV;
                        EncInst.KeyMaterial = EncKeyObj;
                        EncInst.Padding = TSBBuiltInSymmetricCipherPadding.cpPKCS5;

                        // The first call, with Dec still empty, reports the needed output length
                        // in OutLen. Dec is sized to that length, the call is repeated to fill it,
                        // and Dec is then trimmed to the length actually produced.
                        int OutLen = 0;
                        EncInst.Decrypt(Data, 0, (Data == null) ? 0 : Data.Length, ref Dec, 0, ref OutLen);
                        SBUtils.__Global.SetLength(ref Dec, OutLen);

                        EncInst.Decrypt(Data, 0, (Data == null) ? 0 : Data.Length, ref Dec, 0, ref OutLen);
                        SBUtils.__Global.SetLength(ref Dec, OutLen);
                    }
                    finally {
                        Obj = EncKeyObj;
                        SBUtils.__Global.FreeAndNil(ref Obj);
                    }
                }
                finally {
                    Obj = EncInst;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                }
            }
            catch (Exception) {
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_UNPROTECTION_FAILED, "Element unprotection failed");
            }

            // checking integrity
            int ChecksumSize = (int)(TElBuiltInHashFunction.GetDigestSizeBits(FHashAlgorithm) >> 3);
            // The plaintext must at least hold the digest that EncryptContent appended.
            if (ChecksumSize > (Dec == null ? 0 : Dec.Length))
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_UNPROTECTION_FAILED,
                    "Element unprotection failed");

            // Everything before the last ChecksumSize bytes is the message and the tail is its
            // stored digest; for example, 71 plaintext bytes with a 32-byte digest split into 39
            // and 32.
            byte[] Dec1 = SBUtils.__Global.CloneArray(Dec, 0, (Dec == null ? 0 : Dec.Length) - ChecksumSize);
            byte[] Dec1MDC = SBUtils.__Global.CloneArray(Dec, (Dec == null ? 0 : Dec.Length) - ChecksumSize, ChecksumSize);
            TElBuiltInMACKey MDCKeyObj = new TElBuiltInMACKey(FCryptoProvider);
            byte[] MDC;
            try {
                MDCKeyObj.Value = MDCKey;
                // The digest is recomputed with MDCKey as the MAC key over the message, exactly as
                // EncryptContent produced it.
                TElBuiltInHashFunction MDCFunc = new TElBuiltInHashFunction(FHashAlgorithm, (TElCPParameters)null, MDCKeyObj);
                try {
                    MDCFunc.Update(Dec1, 0, (Dec1 == null) ? 0 : Dec1.Length);
                    MDC = MDCFunc.Finish();
                }
                finally {
                    Obj = MDCFunc;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                }
            }
            finally {
                Obj = MDCKeyObj;
                SBUtils.__Global.FreeAndNil(ref Obj);
            }
            // A mismatch means a wrong key or altered data.
            if (!SBUtils.__Global.CompareContent(MDC, Dec1MDC))
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_UNPROTECTION_FAILED, "Element unprotection failed");

            // stripping padding, checking data length
            int I;
            // The random prefix has no zero bytes except its last one, so the first zero marks
            // where the length field starts; data with no zero at all is rejected.
            for (I = 0; I < (Dec1 == null ? 0 : Dec1.Length) && Dec1[I] != 0; I++)
                ;
            if (I >= (Dec1 == null ? 0 : Dec1.Length))
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_UNPROTECTION_FAILED, "Element unprotection failed");
        
            // Steps past the zero delimiter; more than eight bytes must follow it for the length
            // field to be read.
            I++;
            if (I >= (Dec1 == null ? 0 : Dec1.Length) - sizeof(Int64))
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_UNPROTECTION_FAILED, "Element unprotection failed");

            // The big-endian 64-bit length written by EncryptContent; any bytes after the payload
            // are the random suffix and are dropped.
            long Len = SBUtils.__Global.GetInt64BEFromByteArray(Dec1, I);
            // Len is rejected when it exceeds the message size minus the eight length bytes, or
            // exceeds SB_CKCF_ELEMENT_MAXLEN.
            if (Len > (Dec1 == null ? 0 : Dec1.Length) - sizeof(Int64))
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_UNPROTECTION_FAILED, "Element unprotection failed");

            if (Len > SB_CKCF_ELEMENT_MAXLEN)
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_UNPROTECTION_FAILED, "Element unprotection failed");

            byte[] Result = null;
            SBUtils.__Global.SetLength(ref Result, (int)Len);
            // The payload starts right after the eight length bytes.
            SBUtils.__Global.SBMove(Dec1, I + sizeof(Int64), Result, 0, (int)Len);

            return Result;
        }

        /// <summary>
        /// Builds Rand1 || length || Data || Rand2, appends a keyed digest of that buffer, and
        /// CBC-encrypts the result with PKCS#5 padding. For example, 10 data bytes with Rand1Len 12
        /// and Rand2Len 9 give 12 + 8 + 10 + 9 = 39 bytes; a 32-byte digest makes 71, which padding
        /// raises to 80 with a 16-byte block.
        /// </summary>
        protected internal byte[] EncryptContent(byte[] Data, byte[] EncKey, byte[] EncIV, byte[] MDCKey)
        {
            byte[] Rand1 = null;
            byte[] Rand2 = null;
            object Obj;
            // Each filler length is eight plus a random value bounded by
            // SB_CKCF_RAND_DATA_MAXSIZE, so Rand1 always has room for its zero terminator.
            int Rand1Len = (int)(sizeof(Int64) + SBRandom.__Global.SBRndGenerate(SB_CKCF_RAND_DATA_MAXSIZE));
            int Rand2Len = (int)(sizeof(Int64) + SBRandom.__Global.SBRndGenerate(SB_CKCF_RAND_DATA_MAXSIZE));

            SBUtils.__Global.SetLength(ref Rand1, Rand1Len);
            SBRandom.__Global.SBRndGenerate(Rand1, 0, Rand1 == null ? 0 : Rand1.Length);
            // Zero bytes in Rand1 become 1 and its last byte is then set to 0. That makes the last
            // byte the only zero, which DecryptContent relies on to find the length field.
            for (int I = 0, J = ((Rand1 == null) ? 0 : Rand1.Length) - 1; I <= J; I++)
                if (Rand1[I] == 0)
                    Rand1[I] = 1;

            Rand1[(Rand1 == null) ? 0 : (Rand1.Length - 1)] = 0;
            SBUtils.__Global.SetLength(ref Rand2, Rand2Len);
            // Rand2 may hold any byte values; DecryptContent skips it by using the stored length.
            SBRandom.__Global.SBRndGenerate(Rand2, 0, Rand2 == null ? 0 : Rand2.Length);
            // The data length as a big-endian 64-bit value; null Data encodes as 0 and decrypts to
            // an empty payload.
            byte[] Len = SBUtils.__Global.GetByteArrayFromInt64BE((long)((Data == null) ? 0 : Data.Length));
            byte[] Dec1 = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.SBConcatArrays(Rand1, Len, Data), Rand2);

            int ChecksumSize = (int)(TElBuiltInHashFunction.GetDigestSizeBits(FHashAlgorithm) >> 3);
            TElBuiltInMACKey MDCKeyObj = new TElBuiltInMACKey(FCryptoProvider);
            byte[] MDC;
            try {
                MDCKeyObj.Value = MDCKey;
                TElBuiltInHashFunction MDCFunc = new TElBuiltInHashFunction(FHashAlgorithm, (TElCPParameters)null, MDCKeyObj);
                try {
                    MDCFunc.Update(Dec1, 0, (Dec1 == null) ? 0 : Dec1.Length);
                    MDC = MDCFunc.Finish();
                }
                finally {
                    Obj = MDCFunc;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                }
            }
            finally {
                Obj = MDCKeyObj;
                SBUtils.__Global.FreeAndNil(ref Obj);
            }
            // The digest is placed last, after Rand2, inside the encrypted block.
            Dec1 = SBUtils.__Global.SBConcatArrays(Dec1, MDC);

            // An unsupported algorithm throws BUILTIN_CKCF_ERROR_UNSUPPORTED_ALG here and, unlike
            // in DecryptContent, is not rewrapped.
            TElBuiltInSymmetricCryptoFactory EncFactory = new TElBuiltInSymmetricCryptoFactory();
            TElBuiltInSymmetricCrypto EncInst;
            try {
                EncInst = EncFactory.CreateInstance(FEncryptionAlgorithm, TSBBuiltInSymmetricCryptoMode.cmCBC);
                if (EncInst == null)
                    throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_UNSUPPORTED_ALG,
                        String.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(FEncryptionAlgorithm)));
            }
            finally {
                Obj = EncFactory;
                SBUtils.__Global.FreeAndNil(ref Obj);
            }
            byte[] Res = null;
            try {
                TElBuiltInSymmetricCryptoKey EncKeyObj = new TElBuiltInSymmetricCryptoKey(FCryptoProvider);
                try {
                    EncKeyObj.Value = EncKey;
                    EncKeyObj.IV = EncIV;
                    EncInst.KeyMaterial = EncKeyObj;
                    EncInst.Padding = TSBBuiltInSymmetricCipherPadding.cpPKCS5;

                    int Len1 = 0;
                    EncInst.Encrypt(Dec1, 0, (Dec1 == null) ? 0 : Dec1.Length, ref Res, 0, ref Len1);
                    /// Fake pass to obtain real length
                    SBUtils.__Global.SetLength(ref Res, Len1);
                    EncInst.Encrypt(Dec1, 0, (Dec1 == null) ? 0 : Dec1.Length, ref Res, 0, ref Len1);
                    SBUtils.__Global.SetLength(ref Res, Len1);
                }
                finally {
                    Obj = EncKeyObj;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                }
            }
            finally {
                Obj = EncInst;
                SBUtils.__Global.FreeAndNil(ref Obj);
            }
            return Res;
        }

        protected internal byte[] DeriveKeyKDF2(TElBuiltInCryptoKeyContainerFileProtectionS2KParams Pars, byte[] EncPassword, string Lbl, byte[] Salt, int Size)
        {
            byte[] Result = null;
            byte[] TempRes = null;
            byte[] Prf = null;
            int PrfSize, RealIterationCount;
            byte[] Temp;
            try {
                PrfSize = (int)(TElBuiltInHashFunction.GetDigestSizeBits(Pars.FS2KPRF) >> 3);
                // The block count rounds up: Size 48 with a 32-byte PRF gives (48 - 1) / 32 + 1 =
                // 2 blocks, 64 bytes cut to 48 at the end, while Size 32 gives exactly 1 block.
                RealIterationCount = (Size - 1) / PrfSize + 1;

                // first, pack the data to the buffer
                Temp = SBUtils.__Global.SBConcatArrays(Pars.FS2KSalt, SBStrUtils.__Global.StrToUTF8(Lbl), Salt);

                // now generating the key material itself
                SBUtils.__Global.SetLength(ref Result, 0);
                for (int I = 1, J = RealIterationCount; I <= J; I++) {
                    // TempRes starts as zeros so the XOR accumulates exactly the chained PRF
                    // outputs.
                    SBUtils.__Global.SetLength(ref TempRes, PrfSize);
                    SBUtils.__Global.FillChar(TempRes, PrfSize, (byte)0, 0);
                    Prf = SBUtils.__Global.SBConcatArrays(Temp, SBUtils.__Global.GetBytes32((uint)I));

                    for (int K = 0, L = Pars.FS2KIterationCount - 1; K <= L; K++) {
                        Prf = KDF2PRF(Pars, EncPassword, Prf);

                        // The PRF output is PrfSize long because KDF2PRF uses the same FS2KPRF
                        // algorithm that sized PrfSize.
                        for (int M = 0, N = (Prf == null ? 0 : Prf.Length) - 1 + 0; M <= N; M++)
                            TempRes[M] ^= Prf[M];
                    }
                    Result = SBUtils.__Global.SBConcatArrays(Result, TempRes);
                }
                SBUtils.__Global.SetLength(ref Result, Size);
            }
            finally {
                // Intermediate buffers are released even when derivation throws.
                SBUtils.__Global.ReleaseArrays(ref Prf, ref TempRes);
            }

            return Result;
        }

        /// <summary>
        /// Performs one PRF step: the FS2KPRF algorithm keyed with EncPassword over the given
        /// bytes, with the key and function objects freed before returning.
        /// </summary>
        protected internal byte[] KDF2PRF(TElBuiltInCryptoKeyContainerFileProtectionS2KParams Pars, byte[] EncPassword, byte[] Salt)
        {
            TElBuiltInMACKey Key = new TElBuiltInMACKey(FCryptoProvider);
            byte[] result;
            object Obj;
            try {
                Key.Value = EncPassword;
                TElBuiltInHashFunction Func = new TElBuiltInHashFunction(Pars.FS2KPRF, (TElCPParameters)null, Key);
                try {
                    Func.Update(Salt, 0, (Salt == null) ? 0 : Salt.Length);
                    result = Func.Finish();
                }
                finally {
                    Obj = Func;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                }
            }
            finally {
                Obj = Key;
                SBUtils.__Global.FreeAndNil(ref Obj);
            }
            return result;
        }

        /// <summary>
        /// The owned sub-objects are created before Reset, because Reset calls Reset on them.
        /// </summary>
        public TElBuiltInCryptoKeyContainerFileProtectionInfo(SBCryptoProv.TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner) {
            FCryptoProvider = CryptoProv;
            FOwner = Owner;
            FOwnerElement = null;
            FEncryptedMasterKey = new TElBuiltInCryptoKeyContainerFileProtectedData();
            FPrimaryS2KParams = new TElBuiltInCryptoKeyContainerFileProtectionS2KParams();
            FSecondaryS2KParams = new TElBuiltInCryptoKeyContainerFileProtectionS2KParams();
            Reset();
        }

        /// <summary>
        /// FInheritedProtection is set after Reset because Reset clears it.
        /// </summary>
        public TElBuiltInCryptoKeyContainerFileProtectionInfo(SBCryptoProv.TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner, TElBuiltInCryptoKeyContainerFileProtectionInfo InheritedProtection) {
            FCryptoProvider = CryptoProv;
            FOwner = Owner;
            FOwnerElement = null;
            FEncryptedMasterKey = new TElBuiltInCryptoKeyContainerFileProtectedData();
            FPrimaryS2KParams = new TElBuiltInCryptoKeyContainerFileProtectionS2KParams();
            FSecondaryS2KParams = new TElBuiltInCryptoKeyContainerFileProtectionS2KParams();
            Reset();
            FInheritedProtection = InheritedProtection;
        }

        /// <summary>
        /// Frees the three owned sub-objects; FInheritedProtection is only dropped, since it is
        /// shared.
        /// </summary>
        public override void Destroy() {
            Reset();
            object Obj = FEncryptedMasterKey;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FEncryptedMasterKey = (TElBuiltInCryptoKeyContainerFileProtectedData)Obj;
            Obj = FPrimaryS2KParams;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FPrimaryS2KParams = (TElBuiltInCryptoKeyContainerFileProtectionS2KParams)Obj;
            Obj = FSecondaryS2KParams;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FSecondaryS2KParams = (TElBuiltInCryptoKeyContainerFileProtectionS2KParams)Obj;
            base.Destroy();
        }

        /// <summary>
        /// Copies the settings and both forms of the master key from Source. Arrays are cloned but
        /// the parent protection is shared by reference, so afterwards this object is unlocked
        /// exactly when Source is.
        /// </summary>
        public void Assign(TElBuiltInCryptoKeyContainerFileProtectionInfo Source)
        {
            Reset();
            FProtType = Source.FProtType;
            FPrimaryS2KParams.Assign(Source.FPrimaryS2KParams);
            FSecondaryS2KParams.Assign(Source.FSecondaryS2KParams);
            FEncryptionAlgorithm = SBUtils.__Global.CloneArray(Source.FEncryptionAlgorithm);
            FEncryptionAlgorithmParams = SBUtils.__Global.CloneArray(Source.FEncryptionAlgorithmParams);
            FHashAlgorithm = SBUtils.__Global.CloneArray(Source.FHashAlgorithm);
            FPasswordHint = Source.FPasswordHint;
            FEncryptedMasterKey.Assign(Source.FEncryptedMasterKey);
            FDecryptedMasterKey = SBUtils.__Global.CloneArray(Source.FDecryptedMasterKey);
            FInheritedProtection = Source.FInheritedProtection;
        }

        /// <summary>
        /// Returns to the null type with empty algorithms and no master key. The owned sub-objects
        /// are reset in place, and the owner and provider are kept.
        /// </summary>
        public void Reset()
        {
            FProtType = ProtTypeNull;
            FPrimaryS2KParams.Reset();
            FSecondaryS2KParams.Reset();
            FEncryptionAlgorithm = SBUtils.__Global.EmptyArray();
            FEncryptionAlgorithmParams = SBUtils.__Global.EmptyArray();
            FHashAlgorithm = SBUtils.__Global.EmptyArray();
            FEncryptedMasterKey.Reset();
            FPasswordHint = "";
            FDecryptedMasterKey = SBUtils.__Global.EmptyArray();
            FInheritedProtection = null;
        }

        /// <summary>
        /// Expects exactly two children: an INTEGER type and a type-specific value. For the
        /// password type the value is a SEQUENCE of at least five SEQUENCEs, in order: primary S2K,
        /// secondary S2K, encryption algorithm identifier, hash algorithm identifier and encrypted
        /// master key, then an optional UTF8String hint. A loaded password protection stays locked
        /// until Unlock.
        /// </summary>
        public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag, TElBuiltInCryptoKeyContainerFileProtectionInfo InheritedProtection) {
            byte[] Parameters = null;
            byte[] Body = null;
            Reset();
            if ((Tag.Count != 2) || !Tag.GetField(0).CheckType(SB_ASN1_INTEGER, false))
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_WRONG_CONTAINER_ELEMENT, "Unsupported container format");
            FProtType = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)Tag.GetField(0));
            if (FProtType == ProtTypePassword) {
                if (!Tag.GetField(1).CheckType(SB_ASN1_SEQUENCE, true))
                    throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_WRONG_CONTAINER_ELEMENT, "Unsupported container format");
                TElASN1ConstrainedTag PswP =  (TElASN1ConstrainedTag)Tag.GetField(1);
                if (PswP.Count < 5 || !PswP.GetField(0).CheckType(SB_ASN1_SEQUENCE, true)
                    || !PswP.GetField(1).CheckType(SB_ASN1_SEQUENCE, true) 
                    || !PswP.GetField(2).CheckType(SB_ASN1_SEQUENCE, true)
                    || !PswP.GetField(3).CheckType(SB_ASN1_SEQUENCE, true)
                    || !PswP.GetField(4).CheckType(SB_ASN1_SEQUENCE, true))
                    throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_WRONG_CONTAINER_ELEMENT, "Unsupported container format");
                FPrimaryS2KParams.LoadS2KParams((TElASN1ConstrainedTag)PswP.GetField(0));
                FSecondaryS2KParams.LoadS2KParams((TElASN1ConstrainedTag)PswP.GetField(1));
                // The first output is stored as the algorithm OID and the second as its encoded
                // parameters.
                if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(PswP.GetField(2), ref Parameters, ref Body, false) != 0)
                    throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_WRONG_CONTAINER_ELEMENT, "Unsupported container format");
                FEncryptionAlgorithm = Parameters;
                FEncryptionAlgorithmParams = Body;
                if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(PswP.GetField(3), ref Parameters, ref Body, false) != 0)
                    throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_WRONG_CONTAINER_ELEMENT, "Unsupported container format");                
                // Only the hash OID is kept; SaveToTag writes empty parameters for it.
                FHashAlgorithm = Parameters;
                FEncryptedMasterKey.LoadFromTag((TElASN1ConstrainedTag)PswP.GetField(4));
                // A sixth child is read as the hint only when it is a UTF8String; otherwise it is
                // ignored.
                if ((PswP.Count >= 6) && PswP.GetField(5).CheckType(SB_ASN1_UTF8STRING, false))
                    FPasswordHint = SBStrUtils.__Global.UTF8ToStr(((TElASN1SimpleTag)PswP.GetField(5)).Content);
            }
            else if (FProtType == ProtTypeNull) {
                // The null type requires an ASN.1 NULL value. The implicit type does not inspect
                // its second child and is accepted only when the caller supplies
                // InheritedProtection; without one it is rejected as unsupported.
                if (!Tag.GetField(1).CheckType(SB_ASN1_NULL, false))
                    throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_WRONG_CONTAINER_ELEMENT, "Unsupported container format");
            }
            else if (FProtType == ProtTypeImplicit && !(InheritedProtection == null))
                FInheritedProtection = InheritedProtection;
            else
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTTYPE_UNSUPPORTED, "Unsupported protection");
        }

        /// <summary>
        /// Writes the layout LoadFromTag reads. The implicit and null types are both written as
        /// INTEGER plus NULL, so reloading an implicit entry needs its parent passed to LoadFromTag
        /// again.
        /// </summary>
        public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag) {
            Tag.Clear();
            Tag.TagId = SB_ASN1_SEQUENCE;
            TElASN1SimpleTag Child = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
            SBASN1Tree.__Global.ASN1WriteInteger(Child, FProtType);
            if (FProtType == ProtTypePassword) {
                // A password protection with no ciphertext, as after InitPassword or Init, cannot
                // be saved as it is. If the owner's AutoLockProtections is set, it is locked now
                // and the owner is asked for a password; otherwise saving fails with
                // BUILTIN_CKCF_ERROR_NOT_LOCKED.
                if (FEncryptedMasterKey.FEncryptedData == null || (FEncryptedMasterKey.FEncryptedData == null ? 0 : FEncryptedMasterKey.FEncryptedData.Length) == 0) {
                    if (FOwner.AutoLockProtections)
                        Lock();
                    else
                        throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_NOT_LOCKED, "Protection not locked");
                }
                TElASN1ConstrainedTag Child3 = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
                Child3.TagId = SB_ASN1_SEQUENCE;
                TElASN1ConstrainedTag Child0 = (TElASN1ConstrainedTag)Child3.GetField(Child3.AddField(true));
                Child0.TagId = SB_ASN1_SEQUENCE;
                FPrimaryS2KParams.SaveS2KParams(Child0);
                Child0 = (TElASN1ConstrainedTag)Child3.GetField(Child3.AddField(true));
                Child0.TagId = SB_ASN1_SEQUENCE;
                FSecondaryS2KParams.SaveS2KParams(Child0);
                Child0 = (TElASN1ConstrainedTag)Child3.GetField(Child3.AddField(true));
                Child0.TagId = SB_ASN1_SEQUENCE;
                SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(Child0, FEncryptionAlgorithm, FEncryptionAlgorithmParams, 0, true);
                Child0 = (TElASN1ConstrainedTag)Child3.GetField(Child3.AddField(true));
                Child0.TagId = SB_ASN1_SEQUENCE;
                // The hash algorithm identifier is written with empty parameters.
                SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(Child0, FHashAlgorithm, SBUtils.__Global.EmptyArray(), 0, true);
                Child0 = (TElASN1ConstrainedTag)Child3.GetField(Child3.AddField(true));
                Child0.TagId = SB_ASN1_SEQUENCE;
                FEncryptedMasterKey.SaveToTag(Child0);
                // The hint is written only when non-empty, matching its optional read in
                // LoadFromTag.
                if ((FPasswordHint == null ? 0 : FPasswordHint.Length) > 0) {
                    Child = (TElASN1SimpleTag)Child3.GetField(Child3.AddField(false));
                    Child.TagId = SB_ASN1_UTF8STRING;
                    Child.Content = SBStrUtils.__Global.StrToUTF8(FPasswordHint);
                }
            }
            else if (FProtType == ProtTypeNull || FProtType == ProtTypeImplicit) {
                Child = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
                Child.TagId = SB_ASN1_NULL;
            }
        }

        /// <summary>
        /// Derives the encryption key, IV and MDC key for one element salt from the master key,
        /// using the secondary S2K parameters and the labels "encryption" and "mdc". The null type
        /// returns three empty arrays, the implicit type asks the parent, and the password type
        /// must be unlocked.
        /// </summary>
        public void GetKey(byte[] Salt, ref byte[] EncKey, ref byte[] EncIV, ref byte[] MDCKey) {
            int EncKeySize = 0;
            int EncBlockSize = 0;
            EncKey = SBUtils.__Global.EmptyArray();
            EncIV = SBUtils.__Global.EmptyArray();
            MDCKey = SBUtils.__Global.EmptyArray();
            if (FProtType == ProtTypeNull)
                return;
            else if (FProtType == ProtTypeImplicit) {
                if (FInheritedProtection != null)
                    FInheritedProtection.GetKey(Salt, ref EncKey, ref EncIV, ref MDCKey);
                else
                    throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTECTION_UNAVAILABLE, "Protection information is not available");
            }
            else if (FProtType == ProtTypePassword) {
                if (!IsUnlocked())
                    throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_LOCKED, "Protection locked");
                TElBuiltInSymmetricCryptoFactory EncFactory = new TElBuiltInSymmetricCryptoFactory();
                try {
                    if (!EncFactory.GetDefaultKeyAndBlockLengths(SBConstants.__Global.GetAlgorithmByOID(FEncryptionAlgorithm, false), ref EncKeySize, ref EncBlockSize))
                        throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_UNSUPPORTED_ALG,
                            String.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(FEncryptionAlgorithm)));
                }
                finally {
                    object Obj = EncFactory;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                }
                int MDCKeySize = (int)(TElBuiltInHashFunction.GetDigestSizeBits(FHashAlgorithm) >> 3);
                // Split as for the master key: the first EncKeySize bytes form the key and the
                // next EncBlockSize bytes the IV.
                byte[] keyMaterial = DeriveKeyMaterial(FSecondaryS2KParams,
                    FDecryptedMasterKey, EncKeySize + EncBlockSize,
                    "encryption", Salt);
                EncKey = SBUtils.__Global.CloneArray(keyMaterial, 0, EncKeySize);
                EncIV = SBUtils.__Global.CloneArray(keyMaterial, EncKeySize, EncBlockSize);
                MDCKey = DeriveKeyMaterial(FSecondaryS2KParams, FDecryptedMasterKey, MDCKeySize,
                    "mdc", Salt);
            }
            else
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTTYPE_UNSUPPORTED, "Unsupported protection");
        }

        /// <summary>
        /// The password type returns a copy, so callers cannot change the stored key; the implicit
        /// type asks the parent and the null type gives an empty array. The IsUnlocked check covers
        /// the parent as well.
        /// </summary>
        public byte[] GetMasterKey() {
            if (!IsUnlocked())
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_LOCKED, "Protection locked");
            return (FProtType == ProtTypeNull) ? SBUtils.__Global.EmptyArray()
                : ((FProtType == ProtTypeImplicit) ? FInheritedProtection.GetMasterKey() : SBUtils.__Global.CloneArray(FDecryptedMasterKey));
        }

        public void InitNull() {
            Reset();
            FProtType = ProtTypeNull;
        }

        /// <summary>
        /// Sets up a new password protection with a fresh random 64-byte master key, leaving it
        /// unlocked but without ciphertext, so Lock or an auto-lock in SaveToTag must run before
        /// saving. It rejects any S2K id other than ALGORITHM_ID_PBKDF2, as well as ids that are
        /// not symmetric or not hash algorithms.
        /// </summary>
        public void InitPassword(int S2KAlgorithm, int EncryptionAlgorithm, int HashAlgorithm) {
            int EncKeySize = 0;
            int EncBlockSize = 0;
            byte[] EncryptionZeroIV = null;
            Reset();
            if (S2KAlgorithm != ALGORITHM_ID_PBKDF2)
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTTYPE_UNSUPPORTED, "Unsupported protection");
            if (!SBConstants.__Global.IsSymmetricKeyAlgorithm(EncryptionAlgorithm))
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTTYPE_UNSUPPORTED, "Unsupported protection");
            if (!SBConstants.__Global.IsHashAlgorithm(HashAlgorithm))
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTTYPE_UNSUPPORTED, "Unsupported protection");
            FProtType = ProtTypePassword;
            FEncryptionAlgorithm = SBConstants.__Global.GetOIDByAlgorithm(EncryptionAlgorithm);
            FHashAlgorithm = SBConstants.__Global.GetOIDByAlgorithm(HashAlgorithm);
            // Both parameter sets use the algorithm GetHMACAlgorithmByHashAlgorithm returns for
            // HashAlgorithm as their PRF. The primary set, applied to the password, gets 8192 as
            // its third argument, while the secondary set, applied to the random master key, gets
            // 16.
            FPrimaryS2KParams.Init(S2KAlgorithm, 16, 8192, SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(HashAlgorithm));
            FSecondaryS2KParams.Init(S2KAlgorithm, 16, 16, SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(HashAlgorithm));
            TElBuiltInSymmetricCryptoFactory EncFactory = new TElBuiltInSymmetricCryptoFactory();
            try {
                if (!EncFactory.GetDefaultKeyAndBlockLengths(EncryptionAlgorithm, ref EncKeySize, ref EncBlockSize))
                    throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_UNSUPPORTED_ALG,
                        String.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.IntToStr(EncryptionAlgorithm)));
            }
            finally {
                object Obj = EncFactory;
                SBUtils.__Global.FreeAndNil(ref Obj);
            }
            SBUtils.__Global.SetLength(ref EncryptionZeroIV, EncBlockSize);
            SBUtils.__Global.FillChar(EncryptionZeroIV, EncryptionZeroIV == null ? 0 : EncryptionZeroIV.Length, (byte)0, 0);
            // The stored parameters are an OCTET STRING of EncBlockSize zero bytes, for example 16
            // zeros for a 16-byte block.
            FEncryptionAlgorithmParams = SBUtils.__Global.SBConcatArrays(SBASN1Tree.__Global.ASN1WriteTagAndLength(SB_ASN1_OCTETSTRING, EncBlockSize), EncryptionZeroIV);
            SBUtils.__Global.SetLength(ref FDecryptedMasterKey, 64);
            SBRandom.__Global.SBRndGenerate(FDecryptedMasterKey, 0, FDecryptedMasterKey == null ? 0 : FDecryptedMasterKey.Length);
        }

        /// <summary>
        /// Copies the algorithms and settings of Template, but gives this object new S2K salts and
        /// a new master key, so the keys derived here differ from the template's. The encrypted
        /// master key is cleared, leaving this object unlocked but not yet locked.
        /// </summary>
        public void InitPassword(TElBuiltInCryptoKeyContainerFileProtectionInfo Template) {
            if (Template.FProtType != ProtTypePassword)
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTTYPE_UNSUPPORTED, "Unsupported protection");
            if (Template != this)
                Assign(Template);
            FPrimaryS2KParams.RegenerateSalt();
            FSecondaryS2KParams.RegenerateSalt();
            SBUtils.__Global.SetLength(ref FDecryptedMasterKey, 64);
            SBRandom.__Global.SBRndGenerate(FDecryptedMasterKey, 0, FDecryptedMasterKey == null ? 0 : FDecryptedMasterKey.Length);
            FEncryptedMasterKey.Reset();
        }

        /// <summary>
        /// Reset runs before the null check, so when this throws the object is left in the null
        /// state.
        /// </summary>
        public void InitImplicit(TElBuiltInCryptoKeyContainerFileProtectionInfo InheritedProtection) {
            Reset();
            TElBuiltInCryptoKeyContainerFileProtectionInfo InheritedProtection1 = InheritedProtection;
            if (InheritedProtection1 == null)
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTECTION_UNAVAILABLE, "Protection information is not available");
            FInheritedProtection = InheritedProtection1;
            FProtType = ProtTypeImplicit;
        }

        /// <summary>
        /// With CopySecurityParameters, the template is copied including its decrypted master key,
        /// so per-element keys match the template's and only the ciphertext is cleared. Otherwise a
        /// fresh protection of the same type is built.
        /// </summary>
        public void Init(TElBuiltInCryptoKeyContainerFileProtectionInfo Template, bool CopySecurityParameters) {
            if (CopySecurityParameters) {
                if (Template != this)
                    Assign(Template);
                FEncryptedMasterKey.Reset();
                return;
            }
            if (Template.FProtType == ProtTypeNull)
                InitNull();
            else if (Template.FProtType == ProtTypeImplicit)
                InitImplicit(Template.FInheritedProtection);
            else if (Template.FProtType == ProtTypePassword)
                InitPassword(Template);
            else
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTTYPE_UNSUPPORTED, "Unsupported protection");
        }
        
        /// <summary>
        /// Requires the master key to be known. The null type does nothing, the implicit type locks
        /// the parent, and the password type asks the owner for a password and hint.
        /// </summary>
        public void Lock() {
            string Password = null;
            string PasswordHint = null;
            if (!IsUnlocked())
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_LOCKED, "Protection locked");
            if (FProtType == ProtTypeNull)
                return;
            else if (FProtType == ProtTypeImplicit) {
                if (FInheritedProtection != null)
                    FInheritedProtection.Lock();
                else
                    throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTECTION_UNAVAILABLE, "Protection information is not available");
            }
            else if (FProtType == ProtTypePassword) {
                if (RequestProtectionPassword(ref Password, ref PasswordHint))
                    LockPassword(Password, PasswordHint);
                else
                    throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_NO_PASSWORD, "No password");
            }
            else
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTTYPE_UNSUPPORTED, "Unsupported protection");
        }

        /// <summary>
        /// Unlike Lock(), this overload treats the null type as unsupported and throws.
        /// </summary>
        public void Lock(string Password, string PasswordHint) {
            if (!IsUnlocked())
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_LOCKED, "Protection locked");
            if (FProtType == ProtTypeImplicit) {
                if (FInheritedProtection != null)
                    FInheritedProtection.Lock(Password, PasswordHint);
                else
                    throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTECTION_UNAVAILABLE, "Protection information is not available");
            }
            else if (FProtType == ProtTypePassword)
                LockPassword(Password, PasswordHint);
            else
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTTYPE_UNSUPPORTED, "Unsupported protection");
        }

        /// <summary>
        /// Does nothing when already unlocked, which always holds for the null type; a password
        /// protection goes straight to the owner callback because TryImplicit is false.
        /// </summary>
        public void Unlock() {
            if (IsUnlocked())
                return;
            if (FProtType == ProtTypeImplicit) {
                if (FInheritedProtection != null)
                    FInheritedProtection.Unlock();
                else
                    throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTECTION_UNAVAILABLE, "Protection information is not available");
            }
            else if (FProtType == ProtTypePassword)
                UnlockPassword("", false);
            else 
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTTYPE_UNSUPPORTED, "Unsupported protection");
        }
 
        /// <summary>
        /// Tries Password first, then falls back to the owner callback for as long as the owner
        /// supplies passwords.
        /// </summary>
        public void Unlock(string Password) {
            if (IsUnlocked())
                return;
            if (FProtType == ProtTypeImplicit) {
                if (FInheritedProtection != null)
                    FInheritedProtection.Unlock(Password);
                else
                    throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTECTION_UNAVAILABLE, "Protection information is not available");
            }
            else if (FProtType == ProtTypePassword)
                UnlockPassword(Password, true);
            else
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTTYPE_UNSUPPORTED, "Unsupported protection");
        }
 
        /// <summary>
        /// Drops the decrypted master key of an unlocked protection so that Unlock is needed again;
        /// null and already locked protections are left alone. For the implicit type it clears the
        /// parent's key, which affects any other protection sharing that parent.
        /// </summary>
        public void Forget() {
            if (!IsLocked())
                return;
            if (!IsUnlocked())
                return;
            if (FProtType == ProtTypeImplicit) {
                if (FInheritedProtection != null)
                    FInheritedProtection.Forget();
                else
                    throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTECTION_UNAVAILABLE, "Protection information is not available");
            }
            else
                SBUtils.__Global.SetLength(ref FDecryptedMasterKey, 0);
        }

        /// <summary>
        /// True whenever a protection is in force, meaning neither the null type nor implicit over
        /// a null parent; whether the master key is currently known is reported by IsUnlocked
        /// instead.
        /// </summary>
        public bool IsLocked() {
            return !((FProtType == ProtTypeNull) || ((FProtType == ProtTypeImplicit) && (FInheritedProtection.ProtType == ProtTypeNull)));
        }

        /// <summary>
        /// The password type counts as unlocked while FDecryptedMasterKey is non-empty, which
        /// includes the state right after InitPassword.
        /// </summary>
        public bool IsUnlocked() {
            bool result;
            if (FProtType == ProtTypeNull)
                result = true;
            else if (FProtType == ProtTypeImplicit) {
                if (FInheritedProtection != null)
                    result = FInheritedProtection.IsUnlocked();
                else
                    throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTECTION_UNAVAILABLE, "Protection information is not available");
            }
            else if (FProtType == ProtTypePassword)
                result = (FDecryptedMasterKey == null ? 0 : FDecryptedMasterKey.Length) > 0;
            else
                throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_PROTTYPE_UNSUPPORTED, "Unsupported protection");
            return result;
        }

        public bool IsNull() {
            // The same condition as IsLocked, negated.
            return (FProtType == ProtTypeNull) || ((FProtType == ProtTypeImplicit) && (FInheritedProtection.FProtType == ProtTypeNull));
        }

        // --- Properties
        public int ProtType
        {
            get { return FProtType; }
        }
        public TElBuiltInCryptoKeyContainerFileProtectionS2KParams PrimaryS2KParams
        {
            get { return FPrimaryS2KParams; }
        }
        public TElBuiltInCryptoKeyContainerFileProtectionS2KParams SecondaryS2KParams
        {
            get { return FSecondaryS2KParams; }
        }
        public byte[] EncryptionAlgorithm
        {
            get { return FEncryptionAlgorithm; }
        }
        public byte[] HashAlgorithm
        {
            get { return FHashAlgorithm; }
        }
        public TElBuiltInCryptoKeyContainerFileProtectionInfo InheritedProtection
        {
            get { return FInheritedProtection; }
        }
    }
}

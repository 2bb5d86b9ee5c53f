/*
 * Collects small declarations for several namespaces, plus an extended certificate storage that
 * creates a key pair and a certificate together. Most of the small types are static classes
 * holding one public static Value field, which is process-wide shared state rather than a
 * per-instance value. TElUniversalCertStorageEx funnels every CreateCertificate overload into one
 * core method. That method creates a key in the storage, generates the certificate over it
 * (self-signed or under a parent), adds the encoded certificate to the container with descriptive
 * properties, and returns the index of the new certificate context.
 */
using System.Runtime.InteropServices;
using System;
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBPGPUtils;
using SBPGPEntities;
using SBPGPConstants;
using SBPGPExceptions;
using SBPGPStreams;

namespace SBPGPUtils
{
    /// <summary>
    /// Every holder class here has the same shape: a single static Value field with no initializer,
    /// so it starts as null or 0 and any code that writes it changes it for all readers.
    /// </summary>
    internal static class TSBKeyID
    {
        public static byte[] Value;
    }
}

namespace SBPGPUtils
{
    internal static class TSBKeyIDs
    {
        public static byte[][] Value;
    }
}

namespace SBPGPUtils
{
    internal static class TSBKeyFP
    {
        public static byte[] Value;
    }
}

namespace SBPGPStreams
{
    internal static class TElPGPStreamClass
    {
        public static TElPGPStream.MetaClass Value;
    }
}

namespace SBPGPEntities
{
    internal static class TSBPGPReasonForRevocation
    {
        public static int Value;
    }
}

namespace SBPGPConstants
{
    internal static class TSBPGPSymmetricKeyAlgorithm
    {
        public static int Value;
    }
}

namespace SBPGPConstants
{
    public enum TSBPGPPublicKeyAlgorithm
    {
        paDSA = 17,
        /// <summary>
        /// paDSA and paDSS share the value 17, so they are one value at run time; comparisons
        /// cannot tell them apart, and converting 17 back to a name gives only one of the two.
        /// </summary>
        paDSS = 17
    }
}

namespace SBPGPConstants
{
    public enum TSBPGPHashAlgorithm
    {
        /// <summary>
        /// haUnknown is 0, so a field or array of this enum that was never set reads as haUnknown.
        /// </summary>
        haUnknown = 0,
        haMD5 = 1,
        haSHA1 = 2
    }
}

namespace SBPGPConstants
{
    internal static class TSBPGPCompressionAlgorithm
    {
        public static int Value;
    }
}

namespace SBPGPExceptions
{
    internal static class EElPGPSignatureException
    {
        /// <summary>
        /// Despite its name, this holder keeps an EElPGPInvalidSignatureException instance, not a
        /// type.
        /// </summary>
        public static SBPGPExceptions.EElPGPInvalidSignatureException Value;
    }
}

namespace SBPGPKeys
{
    internal static class TSBPGPUserCertificationType
    {
        public static int Value;
    }
}

namespace SBPGPKeys
{
    internal static class TSBPGPKeyTrust
    {
        public static int Value;
    }
}

namespace SBUniversalCertStorageEx
{
    [ComVisible(true)]
    public class __Global
    {
        /// <summary>
        /// Used as the message of the exception thrown when public key and hash algorithms do not
        /// combine into a known certificate algorithm.
        /// </summary>
        public const string SUnsupportedCertAlgorithm = @"Unsupported certificate algorithm";
    }
}

namespace SBUniversalCertStorageEx
{
    [ComVisible(true)]
    public class Unit : __Global
    {
    }
}

namespace SBUniversalCertStorageEx
{
    [ComVisible(true)]
    public class TElUniversalCertStorageEx : SBUniversalCertStorage.TElUniversalCertStorage
    {
        /// <summary>
        /// The overloads that take no algorithm arguments use these two defaults.
        /// </summary>
        private const int DefaultPublicKeyAlgorithm = 29697;
        private const int DefaultHashAlgorithm = 28932;
        /// <summary>
        /// NoAlgorithm is the "no hash" sentinel on both input and output of the hash lookups, and
        /// UnknownCertAlgorithm is the result that marks a failed algorithm combination.
        /// </summary>
        private const int NoAlgorithm = 32767;
        private const int UnknownCertAlgorithm = 65535;
        /// <summary>
        /// These three consecutive codes go with the three EElUniversalCertStorageError throws in
        /// CreateCertificate.
        /// </summary>
        private const int ErrorFailedToAddKey = 152067;
        private const int ErrorFailedToAddCertificate = 152068;
        private const int ErrorUnsupportedCertAlgorithm = 152069;

        public TElUniversalCertStorageEx()
        {
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public int CreateCertificate(SBX509Ex.TElX509CertificateEx CertTpl, int PublicKeyAlgorithm, int HashAlgorithm, int Bits, byte[] KeyID)
        {
            return CreateCertificate(null, CertTpl, PublicKeyAlgorithm, HashAlgorithm, Bits, KeyID);
        }

        public int CreateCertificate(SBX509Ex.TElX509CertificateEx CertTpl, int CertAlgorithm, int Bits, byte[] KeyID)
        {
            return CreateCertificate(null, CertTpl, CertAlgorithm, Bits, KeyID);
        }

        public int CreateCertificate(SBX509Ex.TElX509CertificateEx CertTpl, int Bits, byte[] KeyID)
        {
            return CreateCertificate(null, CertTpl, DefaultPublicKeyAlgorithm, DefaultHashAlgorithm, Bits, KeyID);
        }

        /// <summary>
        /// Passing an empty array as KeyID means no key identifier is chosen up front; whatever ID
        /// the created key gets is read back later.
        /// </summary>
        public int CreateCertificate(SBX509Ex.TElX509CertificateEx CertTpl, int Bits)
        {
            return CreateCertificate(null, CertTpl, DefaultPublicKeyAlgorithm, DefaultHashAlgorithm, Bits, SBUtils.__Global.EmptyArray());
        }

        public int CreateCertificate(SBX509.TElX509Certificate Parent, SBX509Ex.TElX509CertificateEx CertTpl, int PublicKeyAlgorithm, int HashAlgorithm, int Bits, byte[] KeyID)
        {
            // A caller that passes NoAlgorithm for the hash gets the default hash instead of a
            // failed lookup.
            if (HashAlgorithm == NoAlgorithm)
            {
                HashAlgorithm = DefaultHashAlgorithm;
            }
            // The public key and hash algorithms are folded into one certificate algorithm, which
            // is what the core overload takes.
            int CertAlgorithm = SBConstants.__Global.GetCertAlgorithmFromNormalizedAlgorithms(PublicKeyAlgorithm, HashAlgorithm);
            if (CertAlgorithm == UnknownCertAlgorithm)
            {
                throw new SBUniversalCertStorage.EElUniversalCertStorageError(ErrorUnsupportedCertAlgorithm, __Global.SUnsupportedCertAlgorithm);
            }
            return CreateCertificate(Parent, CertTpl, CertAlgorithm, Bits, KeyID);
        }

        /// <summary>
        /// Core overload that every other CreateCertificate ends in. It returns the index from
        /// CreateAndAddCertificateContext and throws if the key or the certificate cannot be added;
        /// the parameter object is freed on every path.
        /// </summary>
        public int CreateCertificate(SBX509.TElX509Certificate Parent, SBX509Ex.TElX509CertificateEx CertTpl, int CertAlgorithm, int Bits, byte[] KeyID)
        {
            byte[] CertificateBlob = null;
            int NormalizedAlgorithm;
            int Index;
            byte[] KID;
            int Len;
            SBCryptoProv.TElCPParameters cpp;

            // The key is created from the normalized form, while the raw CertAlgorithm is still
            // used for generation and the hash lookup below.
            NormalizedAlgorithm = SBConstants.__Global.NormalizeAlgorithmConstant(CertAlgorithm);

            /* Step 1: Create a key pair */
            Index = CreateKey(NormalizedAlgorithm, Bits, KeyID);
            // CreateKey signals failure with a negative index, which is turned into an exception
            // with ErrorFailedToAddKey.
            if (Index < 0)
            {
                throw new SBUniversalCertStorage.EElUniversalCertStorageError(ErrorFailedToAddKey, "Failed to add key");
            }

            // The ID is read back from the stored key rather than taken from the KeyID argument,
            // so an empty argument still yields the real ID if the key has one.
            KID = ((SBUniversalKeyStorage.TElUniversalKeyStorage)this)[Index].KeyID;

            cpp = new SBCryptoProv.TElCPParameters();
            try
            {
                // The key ID property is added only when the ID is non-empty, so a key without an
                // ID gets no ID entry.
                if (KID != null && ((Array)KID).Length > 0)
                {
                    cpp.Add(SBCryptoProv.__Global.SB_KEYPROP_ID, KID, 0);
                }

                /* Step 2: Generate a certificate */
                CertTpl.SetKeyMaterial((SBPublicKeyCrypto.TElPublicKeyMaterial)(object)((SBUniversalKeyStorage.TElUniversalKeyStorage)this)[Index]);
                // The template is given the stored key as its key material before Generate, so the
                // certificate is built over that key rather than a newly created one.
                CertTpl.PreserveKeyMaterial = true;
                // If the signature algorithm implies a hash, it becomes the template's preferred
                // hash; otherwise the template keeps its own setting.
                int HashAlgorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(CertAlgorithm);
                if (HashAlgorithm != NoAlgorithm)
                {
                    CertTpl.PreferredHashAlgorithm = HashAlgorithm;
                }

                // With no parent the certificate is generated on its own; with a parent, Generate
                // receives the parent certificate as well.
                if (Parent == null)
                {
                    CertTpl.Generate(CertAlgorithm, 0);
                }
                else
                {
                    CertTpl.Generate(Parent, CertAlgorithm, 0);
                }

                // Len starts at 0 and the buffer is null, so the first SaveToBuffer only reports
                // the size needed in Len; the buffer is then sized, filled by the second call, and
                // trimmed to the length actually written.
                Len = 0;

                /* Step 3: Add certificate and corresponding key to the storage */

                CertTpl.SaveToBuffer(ref CertificateBlob, ref Len);
                SBUtils.__Global.SetLength(ref CertificateBlob, Len);
                CertTpl.SaveToBuffer(ref CertificateBlob, ref Len);
                SBUtils.__Global.SetLength(ref CertificateBlob, Len);

                // The label joins the two common names with " | ", for example issuer "Root" and
                // subject "Leaf" give "Root | Leaf", stored as UTF-8.
                cpp.Add(SBCryptoProv.__Global.SB_KEYPROP_LABEL, SBStrUtils.__Global.StrToUTF8(CertTpl.IssuerName.CommonName + @" | " +
                    CertTpl.SubjectName.CommonName), 0);
                cpp.Add(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT, CertTpl.WriteSubject(), 0);
                cpp.Add(SBCryptoProv.__Global.SB_KEYPROP_ISSUER, CertTpl.WriteIssuer(), 0);
                cpp.Add(SBCryptoProv.__Global.SB_KEYPROP_SERIAL_NUMBER, CertTpl.WriteSerialNumber(), 0);

                // AddObject returns a string handle for the stored certificate; a null or empty
                // handle means the add failed.
                string s = FContainer.AddObject(SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE, CertificateBlob, 0,
                    CertificateBlob == null ? 0 : ((Array)CertificateBlob).Length, cpp);
                if (!string.IsNullOrEmpty(s))
                {
                    return CreateAndAddCertificateContext(s);
                }
                else
                {
                    throw new SBUniversalCertStorage.EElUniversalCertStorageError(ErrorFailedToAddCertificate, "Failed to add certificate");
                }
            }
            finally
            {
                // The parameter object is released through FreeAndNil in finally, so it is freed
                // whether the certificate is returned or an exception is thrown.
                object __tmpvar = cpp;
                SBUtils.__Global.FreeAndNil(ref __tmpvar);
                cpp = (SBCryptoProv.TElCPParameters)__tmpvar;
            }
        }

        public int CreateCertificate(SBX509.TElX509Certificate Parent, SBX509Ex.TElX509CertificateEx CertTpl, int Bits, byte[] KeyID)
        {
            return CreateCertificate(Parent, CertTpl, DefaultPublicKeyAlgorithm, DefaultHashAlgorithm, Bits, KeyID);
        }

        /// <summary>
        /// Metaclass used for factory creation: ActualType and new() both refer to
        /// TElUniversalCertStorageEx, and Instance hides the base Instance to return this type.
        /// </summary>
        public class MetaClass : SBUniversalCertStorage.TElUniversalCertStorage.MetaClass
        {
            internal static readonly TElUniversalCertStorageEx.MetaClass fInstance;
            public static new TElUniversalCertStorageEx.MetaClass Instance
            {
                get
                {
                    return fInstance;
                }
            }

            public override System.Type ActualType
            {
                get
                {
                    return typeof(TElUniversalCertStorageEx);
                }
            }

            public override object @new()
            {
                return new TElUniversalCertStorageEx();
            }

            /// <summary>
            /// The single metaclass instance is created once, in the static constructor, before
            /// Instance or GetMetaClass can read it.
            /// </summary>
            static MetaClass()
            {
                fInstance = new TElUniversalCertStorageEx.MetaClass();
            }
        }
        /// <summary>
        /// Returning this metaclass lets code that works from the base key storage metaclass create
        /// the extended storage.
        /// </summary>
        public override SBUniversalKeyStorage.TElUniversalKeyStorage.MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }
    }
}

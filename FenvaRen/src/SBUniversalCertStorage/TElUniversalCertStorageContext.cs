using System;
using System.Collections;
using SBStrUtils;
using SBUtils;
#pragma warning disable 1587
// TElUniversalCertStorageContext, stranded in SBExprEval/SBExpressionParser.cs, where it tied the
// expression evaluator to the X.509 certificate storage.
namespace SBUniversalCertStorage
{
    /// <summary>
    /// <para>The class implements the context of the item in the certificate storage.</para>
    /// </summary>
    internal class TElUniversalCertStorageContext : TSBDisposableBase
    {
        /// <summary>
        /// <para>Refers to the store that the current <see cref="TElUniversalCertStorageContext"/> object belongs to.</para>
        /// </summary>
        protected internal TElUniversalCertStorage FOwner;

        /// <summary>
        /// <para>The container which the context was acquired from.</para>
        /// </summary>
        protected internal SBCryptoProv.TElCustomCryptoKeyContainer FContainer;

        /// <summary>
        /// <para>The object identifier of the corresponding certificate container object in the container.</para>
        /// </summary>
        protected internal string FObjectID;

        /// <summary>
        /// <para>The object of the currently loaded certificate.</para>
        /// </summary>
        protected internal SBX509.TElX509Certificate FCert;

        /// <summary>
        /// <para>Contains the identifier for the object's key pair.</para>
        /// </summary>
        protected internal byte[] FCertKeyID;

        /// <summary>
        /// <para>Indicates whether the <see cref="CertificateKeyID"/> property has been retrieved from the storage object.</para>
        /// </summary>
        protected internal bool FCertKeyIDRetrieved;

        /// <summary>
        /// <para>Retrieves the currently loaded certificate object.</para>
        /// </summary>
        /// <returns>The X.509 certificate object representing the certificate in the storage corresponding to the current context.</returns>
        protected internal SBX509.TElX509Certificate GetCertificate()
        {
            if (FCert == null)
            {
                SBCryptoProv.TElCustomCryptoObject obj;
                obj = FContainer.AcquireObject(FObjectID, null);
                if (obj == null)
                    throw new EElUniversalCertStorageError(0x25201, "Certificate with the provided ID not found in the storage");

                try
                {
                    if (SBUtils.__Global.CompareContent(obj.ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
                    {
                        byte[] data = obj.GetData();
                        SBX509.TElX509Certificate cert = new SBX509.TElX509Certificate(null);
                        try
                        {
                            cert.CryptoProvider = FContainer.CryptoProvider;
                            cert.LoadFromBuffer(data, 0, data == null ? 0 : data.Length);
                            SBStringList.TElStringList keyIDs = new SBStringList.TElStringList();
                            try
                            {
                                FContainer.ListKeys(keyIDs, obj.ObjectHandle, null);

                                int secidx = -1, pubpridx = -1, pubonlyidx = -1;
                                for (int i = keyIDs.Count - 1; i >= 0; i--)
                                {
                                    for (int j = FOwner.KeyCount - 1; j >= 0; j--)
                                    {
                                        if (SBStrUtils.__Global.StringEquals(FOwner.GetKeyID(j), keyIDs[i]))
                                        {
                                            SBCustomCrypto.TElKeyMaterial km = FOwner.GetKey(j);
                                            if (km is SBPublicKeyCrypto.TElPublicKeyMaterial)
                                            {
                                                if ((secidx < 0) && ((km as SBPublicKeyCrypto.TElPublicKeyMaterial).SecretKey))
                                                    secidx = j;
                                                if ((pubpridx < 0) && ((km as SBPublicKeyCrypto.TElPublicKeyMaterial).PublicKey)
                                                    && !((km as SBPublicKeyCrypto.TElPublicKeyMaterial).SecretKey))
                                                    pubpridx = j;
                                                if ((pubonlyidx < 0) && ((km as SBPublicKeyCrypto.TElPublicKeyMaterial).PublicKey))
                                                    pubonlyidx = j;

                                                if ((secidx >= 0) && (pubpridx >= 0) && (pubonlyidx >= 0))
                                                    break;
                                            }
                                        }
                                    }
                                }

                                if (secidx >= 0)
                                    cert.SetKeyMaterial(FOwner.GetKey(secidx) as SBPublicKeyCrypto.TElPublicKeyMaterial);
                                else
                                    if (pubpridx >= 0)
                                        cert.SetKeyMaterial(FOwner.GetKey(pubpridx) as SBPublicKeyCrypto.TElPublicKeyMaterial);
                                    else
                                        if (pubonlyidx >= 0)
                                            cert.SetKeyMaterial(FOwner.GetKey(pubonlyidx) as SBPublicKeyCrypto.TElPublicKeyMaterial);

                            }
                            finally
                            {
                                object __tmp0 = keyIDs;
                                SBUtils.__Global.FreeAndNil(ref __tmp0);
                                keyIDs = (SBStringList.TElStringList)__tmp0;
                            }
                        }
                        catch (Exception)
                        {
                            object __tmp2 = cert;
                            SBUtils.__Global.FreeAndNil(ref __tmp2);
                            cert = (SBX509.TElX509Certificate)__tmp2;
                            throw;
                        }

                        FCert = cert;
                    }
                }
                finally
                {
                    FContainer.ReleaseObject(ref obj);
                }
            }

            return FCert;
        }

        /// <summary>
        /// <para>Retrieves the key id from the object's properties.</para>
        /// </summary>
        /// <returns>A byte-array identifier of the object's key pair.</returns>
        protected internal byte[] GetCertificateKeyID()
        {
            if (!FCertKeyIDRetrieved)
            {
                SBCryptoProv.TElCustomCryptoObject obj;
                obj = FContainer.AcquireObject(FObjectID, null);
                if (obj == null)
                    throw new EElUniversalCertStorageError(0x25201, "Certificate with the provided ID not found in the storage");

                try
                {
                    try
                    {
                        FCertKeyID = obj.GetObjectProp(SBCryptoProv.__Global.SB_OBJPROP_ID, SBUtils.__Global.EmptyArray());
                    }
                    finally
                    {
                        FCertKeyIDRetrieved = true;
                    }
                }
                finally
                {
                    FContainer.ReleaseObject(ref obj);
                }
            }
            return FCertKeyID;
        }

        /// <summary>
        /// <para>Invalidates the cached certificate and possibly the associated key. The next time the Certificate property is accessed, the certificate will be re-loaded.</para>
        /// </summary>
        protected internal void Invalidate()
        {
            if (FCert != null)
            {
                FCert.Invalidate();
            }

            FCertKeyID = SBUtils.__Global.EmptyArray();
            FCertKeyIDRetrieved = false;
        }

        public TElUniversalCertStorageContext(TElUniversalCertStorage Owner, SBCryptoProv.TElCustomCryptoKeyContainer Container, string ObjectID)
        {
            FOwner = Owner;
            FContainer = Container;
            FObjectID = ObjectID;
            FCertKeyID = SBUtils.__Global.EmptyArray();
            FCertKeyIDRetrieved = false;
            FCert = null;
        }

        // The destructor for the class.
        public override void Destroy()
        {
            object __tmp0 = FCert;
            SBUtils.__Global.FreeAndNil(ref __tmp0);
            FCert = (SBX509.TElX509Certificate)__tmp0;
            base.Destroy();
        }

        /// <summary>
        /// <para>Retrieves the value of a specific attribute of the current context.</para>
        /// </summary>
        /// <param name="AttrID">The identifier of the attribute to retrieve.</param>
        /// <param name="Protected">Denotes whether or not the attribute is encrypted in the repository.</param>
        /// <param name="Default">The value to return if the requested attribute is not found.</param>
        /// <returns>
        /// <para>The value of the requested attribute.</para>
        /// </returns>
        public byte[] GetAttribute(byte[] AttrID, ref bool Protected, byte[] Default)
        {
            SBCryptoProv.TElCustomCryptoObject obj;
            obj = FContainer.AcquireObject(FObjectID, null);
            if (obj == null)
                throw new EElUniversalCertStorageError(0x25201, "Certificate with the provided ID not found in the storage");

            try
            {
                return obj.GetObjectAttribute(AttrID, ref Protected, Default);
            }
            finally
            {
                FContainer.ReleaseObject(ref obj);
            }
        }

        /// <summary>
        /// <para>Sets the value for a particular certificate's attribute stored in the storage.</para>
        /// </summary>
        /// <param name="AttrID">The identifier of the certificate's attribute whose value is to be retrieved.</param>
        /// <param name="AttrValue">The certificate's attribute value to set.</param>
        /// <param name="Protected">Indicates whether is protected by encryption.</param>
        public void SetAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
        {
            SBCryptoProv.TElCustomCryptoObject obj;
            obj = FContainer.AcquireObject(FObjectID, null);
            if (obj == null)
                throw new EElUniversalCertStorageError(0x25201, "Certificate with the provided ID not found in the storage");

            try
            {
                obj.SetObjectAttribute(AttrID, AttrValue, Protected);
            }
            finally
            {
                FContainer.ReleaseObject(ref obj);
            }
        }

        /// <summary>
        /// <para>Contains the identifier of the corresponding certificate container object in the cryptographic key container.</para>
        /// </summary>
        public string ObjectID
        {
            get
            {
                return FObjectID;
            }
        }

        /// <summary>
        /// <para>Contains the currently loaded certificate object.</para>
        /// </summary>
        public SBX509.TElX509Certificate Certificate
        {
            get
            {
                TElUniversalCertStorageContext _this = this;
                return _this.GetCertificate();
            }
        }

        /// <summary>
        /// <para>Contains the certificate's key id from the object's properties.</para>
        /// </summary>
        public byte[] CertificateKeyID
        {
            get
            {
                TElUniversalCertStorageContext _this = this;
                return _this.GetCertificateKeyID();
            }
        }
    }
}

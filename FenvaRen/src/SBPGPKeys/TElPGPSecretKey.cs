/*
 * Holds an OpenPGP secret key with its secret subkeys and a paired public key, and moves it
 * between packet streams, keyrings, files and X.509 certificates. Reading runs as a chain of
 * packet callbacks on FProcessor. Each On…Packet handler picks the entity the next packet is
 * parsed into and swaps in the next handler, while OnPacketFinish files each parsed entity and
 * updates the shared FLast… fields. Writing walks the key, trust, signatures, users and subkeys in
 * a fixed order through FOnWrite. Generation runs in one Generate call or is split across
 * BeginGenerate and EndGenerate, with FGeneratedSubkey carrying the pending subkey between them.
 */
namespace SBPGPKeys;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using global::System.Collections;
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::System.IO;
using global::System.Text;
using SBPGPEntities;
using SBPGPExceptions;
using SBPGPUtils;
using SBPublicKeyCrypto;
using SBStringList;
using SBTypes;
using SBUtils;
using SBX509;

[PopulateAsyncMethods(true)]
[ComVisible(true)]
public partial class TElPGPSecretKey : TElPGPCustomSecretKey
{
    /// <summary>
    /// Signature packet currently being parsed. It is created when a signature packet starts, and
    /// OnPacketFinish frees it after passing it to AddSignature on the user, subkey or primary
    /// public key.
    /// </summary>
    internal TElPGPSignature? FLastSignature;

    /// <summary>
    /// User ID or attribute that following signature packets attach to. Once its own packet
    /// finishes, it points at the entry held by PublicKey rather than at the parsed object.
    /// Finishing a subkey or the primary key sets it to null.
    /// </summary>
    internal TElPGPCustomUser? FLastUser;

    /// <summary>
    /// Subkey that following signature packets attach to when no user is current. It is repointed
    /// to the stored copy once its packet finishes, and is set to null when the primary key packet
    /// finishes.
    /// </summary>
    internal TElPGPSecretSubkey? FLastSubkey;

    /// <summary>
    /// Trust record the next trust packet is parsed into. The handlers throw on a trust packet
    /// while this is null. OnPacketFinish sets it after each key, user or signature and clears it
    /// after a trust packet, so two trust packets in a row fail.
    /// </summary>
    internal TElPGPTrust? FLastTrust;

    /// <summary>
    /// Owned stream parser, freed in Destroy. Its FOnPacket handler is replaced as parsing
    /// advances, so Load resets it to OnKeyPacket before every run.
    /// </summary>
    protected internal TElPGPStreamProcessor FProcessor;

    protected internal TSBPGPReadEvent? FOnRead;

    protected internal TSBPGPWriteEvent? FOnWrite;

    /// <summary>
    /// Handler that takes over parsing when a packet after the users or subkeys does not belong to
    /// this key. When it is null, such a packet stops the parser.
    /// </summary>
    protected internal TSBPGPPacketEvent? FOnLastPacket;

    /// <summary>
    /// Bit flags read by Save. Bit value 1 omits every signature and bit value 4 writes trust
    /// packets, so 5 writes trust but no signatures and 0 writes signatures without trust.
    /// </summary>
    protected internal byte FWriteFlags;

    /// <summary>
    /// Consulted only by SaveToStream, which then writes a plain-text listing line before armored
    /// output of keys older than version 4.
    /// </summary>
    protected internal bool FWriteOldPrefix;

    /// <summary>
    /// Copied, together with FArmorHeaders, into the temporary keyring that SaveToStream writes
    /// through.
    /// </summary>
    protected internal string FArmorBoundary;

    protected internal TElStringList FArmorHeaders;

    /// <summary>
    /// Subkey whose generation BeginGenerate started. The subkey Generate overload takes it and
    /// sets this field to null; Destroy frees it only if generation never finished.
    /// </summary>
    protected internal TElPGPSecretSubkey? FGeneratedSubkey;

    protected internal TSBPGPBeforeSignEvent? FOnBeforeSign;

    /// <summary>
    /// Starts the parser at OnKeyPacket and links the new public key back to this key through
    /// FSecretKey, so the two halves refer to each other from construction on.
    /// </summary>
    public TElPGPSecretKey()
    {
        this.FSubkeys = new TSBDisposableObjectList();
        this.FGeneratedSubkey = null;
        this.FProcessor = new TElPGPStreamProcessor();
        this.FProcessor.FOnPacket = OnKeyPacket;
        this.FPublicKey = new TElPGPPublicKey();
        this.FPublicKey.FSecretKey = this;
        this.FOnLastPacket = null;
        this.FWriteFlags = 0;
        this.FWriteOldPrefix = false;
        this.FArmorBoundary = string.Empty;
        this.FArmorHeaders = new TElStringList();
    }

    /// <summary>
    /// Subkeys are freed through ClearLists before their list is freed. Each owned object goes
    /// through a temporary object variable because FreeAndNil takes an object by reference; the
    /// typed field is then assigned back from that variable.
    /// </summary>
    public override void Destroy()
    {
        ClearLists();
        object obj = this.FProcessor;
        SBUtils.__Global.FreeAndNil(ref obj);
        this.FProcessor = (TElPGPStreamProcessor)obj;
        obj = this.FSubkeys;
        SBUtils.__Global.FreeAndNil(ref obj);
        this.FSubkeys = (TSBDisposableObjectList)obj;
        obj = this.FArmorHeaders;
        SBUtils.__Global.FreeAndNil(ref obj);
        this.FArmorHeaders = (TElStringList)obj;
        if (this.FGeneratedSubkey is not null)
        {
            obj = this.FGeneratedSubkey;
            SBUtils.__Global.FreeAndNil(ref obj);
            this.FGeneratedSubkey = (TElPGPSecretSubkey)obj;
        }

        base.Destroy();
    }

    /// <summary>
    /// Copies the inherited state first, then the processor, subkeys, write flags and armor
    /// settings, which only a TElPGPSecretKey source carries.
    /// </summary>
    public override void Assign(TElPGPCustomSecretKey Source)
    {
        base.Assign(Source);
        if (Source is not TElPGPSecretKey)
        {
            throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
        }

        this.FProcessor.Assign(((TElPGPSecretKey)Source).FProcessor);
        // Frees the current subkeys one at a time from the front until the list is empty.
        while (this.FSubkeys.Count > 0)
        {
            _ = this.RemoveSubkey(0);
        }

        // AddSubkey stores its own copy of each source subkey. Two source subkeys that Compare as
        // equal merge into one entry instead of appearing twice.
        int count = ((TElPGPSecretKey)Source).SubkeyCount;
        for (int i = 0; i < count; i++)
        {
            _ = this.AddSubkey(((TElPGPSecretKey)Source)[i]);
        }

        this.FWriteFlags = ((TElPGPSecretKey)Source).FWriteFlags;
        this.FArmorBoundary = ((TElPGPSecretKey)Source).FArmorBoundary;
        this.FArmorHeaders.Assign(((TElPGPSecretKey)Source).FArmorHeaders);
    }

    /// <summary>
    /// Routes through Dest.Assign, so copying in either direction follows the same path and the
    /// same type check.
    /// </summary>
    public override void AssignTo(TElPGPCustomSecretKey Dest)
    {
        if (Dest is not TElPGPSecretKey)
        {
            throw new EElPGPInvalidTypeCastException("Invalid type cast");
        }

        ((TElPGPSecretKey)Dest).Assign(this);
    }

    /// <summary>
    /// Builds this secret key from a certificate that holds a private key. The public half is
    /// derived first and copied into the secret packet. An extractable private key is then decoded
    /// from raw bytes and re-encoded as OpenPGP secret MPIs; a non-extractable one is imported
    /// through ImportKeyMaterial. The key is then marked read-only.
    /// </summary>
    public void AssignFromX509(TElX509Certificate Certificate)
    {
        byte[] keyBuffer = null;
        byte[] mpi = null;
        byte[] secretData = null;
        byte[] modulus = null;
        byte[] primeP = null;
        byte[] publicExponent = null;
        byte[] primeQ = null;
        byte[] coefficient = null;
        byte[] dsaG = null;
        byte[] dsaX = null;
        byte[] dsaY = null;
        byte[] privateExponent = null;
        byte[] exponent1 = null;
        byte[] exponent2 = null;
        // Both halves must still be writable; a key already loaded, converted or marked read-only
        // cannot be overwritten here.
        if (this.FReadOnly || this.PublicKey.FReadOnly)
        {
            throw new EElPGPKeyException("Cannot modify key");
        }

        if (!Certificate.PrivateKeyExists)
        {
            throw new EElPGPKeyException("Private key is not available");
        }

        // The lock is held across the whole conversion and is released in the outer finally block
        // even when decoding throws.
        this.AcquireLock();
        try
        {
            SBUtils.__Global.SetLength(ref mpi, 0);
            // The public half is filled first so that its version, timestamp, expiry, algorithm
            // and public values can be copied into the secret packet below.
            this.PublicKey.AssignFromX509(Certificate);
            this.FKey.Version = this.PublicKey.FKey.Version;
            this.FKey.Timestamp = this.PublicKey.FKey.Timestamp;
            this.FKey.Expires = this.PublicKey.FKey.Expires;
            this.FKey.PublicKeyAlgorithm = this.PublicKey.FKey.PublicKeyAlgorithm;
            // Zero S2K usage and symmetric algorithm, which in OpenPGP mark the secret material as
            // not encrypted under a passphrase.
            this.FKey.S2KUsage = 0;
            this.FKey.SymmetricAlgorithm = 0;
            // Takes public slots 0 through 5 inclusive, six in all, from the public packet, so the
            // secret packet carries the same public values.
            for (int index = 0; index <= 5; index++)
            {
                this.FKey[index] = SBStrUtils.__Global.Copy(this.PublicKey.FKey[index]);
            }

            // Only an extractable key can be read out as bytes here; otherwise the certificate's
            // key material object is imported with this key's timestamp, version and expiry.
            if (Certificate.PrivateKeyExtractable)
            {
                int keySize = 0;
                // Two-pass read: the first call, made with an empty buffer, yields the size in
                // keySize. The buffer is sized to that, the second call fills it, and the final
                // SetLength trims it to the length actually written.
                Certificate.SaveKeyToBuffer(ref keyBuffer, ref keySize);
                SBUtils.__Global.SetLength(ref keyBuffer, keySize);
                Certificate.SaveKeyToBuffer(ref keyBuffer, ref keySize);
                SBUtils.__Global.SetLength(ref keyBuffer, keySize);
                TElPublicKeyMaterial keyMaterial;
                object obj;
                // Algorithm codes 0 to 3 are decoded as RSA and 4 and 5 as DSA. Code 6 and any
                // other value throw before any secret data is set.
                switch (Certificate.PublicKeyAlgorithm)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                        keyMaterial = new TElRSAKeyMaterial();
                        try
                        {
                            // The first DecodePrivateKey call passes unsized arrays and is used
                            // only for the eight sizes it reports. Every size must come back
                            // positive, or the certificate is rejected.
                            int modulusSize = 0;
                            int publicExponentSize = 0;
                            int privateExponentSize = 0;
                            int primePSize = 0;
                            int primeQSize = 0;
                            int coefficientSize = 0;
                            int exponent1Size = 0;
                            int exponent2Size = 0;
                            ((TElRSAKeyMaterial)keyMaterial).DecodePrivateKey(keyBuffer, 0, keySize, ref modulus, 0, ref modulusSize, ref publicExponent, 0, ref publicExponentSize,
                                ref privateExponent, 0, ref privateExponentSize, ref primeP, 0, ref primePSize, ref primeQ, 0, ref primeQSize,
                                ref exponent1, 0, ref exponent1Size, ref exponent2, 0, ref exponent2Size, ref coefficient, 0, ref coefficientSize);
                            if (!((modulusSize > 0) && (publicExponentSize > 0) && (privateExponentSize > 0) && (primePSize > 0) && (primeQSize > 0) && (exponent1Size > 0) && (exponent2Size > 0) && (coefficientSize > 0)))
                            {
                                throw new EElCertificateError("Invalid X.509 certificate");
                            }

                            // Each output array is sized to its reported length before the second
                            // call writes the values; a false result from that call also rejects
                            // the certificate.
                            SBUtils.__Global.SetLength(ref modulus, modulusSize);
                            SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
                            SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
                            SBUtils.__Global.SetLength(ref primeP, primePSize);
                            SBUtils.__Global.SetLength(ref primeQ, primeQSize);
                            SBUtils.__Global.SetLength(ref exponent1, exponent1Size);
                            SBUtils.__Global.SetLength(ref exponent2, exponent2Size);
                            SBUtils.__Global.SetLength(ref coefficient, coefficientSize);
                            if (!((TElRSAKeyMaterial)keyMaterial).DecodePrivateKey(keyBuffer, 0, keySize, ref modulus, 0, ref modulusSize, ref publicExponent, 0, ref publicExponentSize,
                                ref privateExponent, 0, ref privateExponentSize, ref primeP, 0, ref primePSize, ref primeQ, 0, ref primeQSize,
                                ref exponent1, 0, ref exponent1Size, ref exponent2, 0, ref exponent2Size, ref coefficient, 0, ref coefficientSize))
                            {
                                throw new EElCertificateError("Invalid X.509 certificate");
                            }

                            // Trims the four parts written into the OpenPGP secret data to the
                            // lengths the second call reported.
                            SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
                            SBUtils.__Global.SetLength(ref primeP, primePSize);
                            SBUtils.__Global.SetLength(ref primeQ, primeQSize);
                            SBUtils.__Global.SetLength(ref coefficient, coefficientSize);
                        }
                        finally
                        {
                            // The RSA material object is freed whether decoding succeeded or
                            // threw.
                            obj = keyMaterial;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            keyMaterial = (TElPublicKeyMaterial)obj;
                        }

                        // secretData grows by one MPI at a time: each step extends it to offset
                        // plus length and copies the MPI in at offset. If d encodes to 258 bytes
                        // and q and p to 130 each, q lands at 258, p at 388 and the coefficient at
                        // 518.
                        int offset = 0;
                        mpi = SBPGPUtils.__Global.WriteMPInt(privateExponent);
                        int length = mpi is not null ? mpi.Length : 0;
                        SBUtils.__Global.SetLength(ref secretData, length);
                        SBUtils.__Global.SBMove(mpi, 0, secretData, offset, length);
                        offset = length;
                        // OpenPGP's u is p^-1 mod q and the certificate's coefficient is q^-1 mod
                        // p, so the primes are written as q, p and the coefficient serves as u.
                        mpi = SBPGPUtils.__Global.WriteMPInt(primeQ);
                        length = mpi is not null ? mpi.Length : 0;
                        SBUtils.__Global.SetLength(ref secretData, offset + length);
                        SBUtils.__Global.SBMove(mpi, 0, secretData, offset, length);
                        offset += length;
                        mpi = SBPGPUtils.__Global.WriteMPInt(primeP);
                        length = mpi is not null ? mpi.Length : 0;
                        SBUtils.__Global.SetLength(ref secretData, offset + length);
                        SBUtils.__Global.SBMove(mpi, 0, secretData, offset, length);
                        offset += length;
                        mpi = SBPGPUtils.__Global.WriteMPInt(coefficient);
                        length = mpi is not null ? mpi.Length : 0;
                        SBUtils.__Global.SetLength(ref secretData, offset + length);
                        SBUtils.__Global.SBMove(mpi, 0, secretData, offset, length);
                        // The concatenated d, q, p, u sequence becomes the secret part of the key.
                        this.SetSecretData(secretData);
                        break;
                    case 4:
                    case 5:
                        // Uses the same two-pass decode for DSA. Only x goes into the secret data,
                        // because p, q, g and y were already copied from the public packet above.
                        keyMaterial = new TElDSAKeyMaterial();
                        try
                        {
                            int dsaPSize = 0;
                            int dsaQSize = 0;
                            int dsaGSize = 0;
                            int dsaYSize = 0;
                            int dsaXSize = 0;
                            ((TElDSAKeyMaterial)keyMaterial).DecodePrivateKey(keyBuffer, 0, keySize, ref primeP, 0, ref dsaPSize, ref primeQ, 0, ref dsaQSize, ref dsaG, 0, ref dsaGSize,
                                ref dsaY, 0, ref dsaYSize, ref dsaX, 0, ref dsaXSize);
                            if (!(dsaPSize > 0) || !(dsaQSize > 0) || !(dsaGSize > 0) || !(dsaYSize > 0) || !(dsaXSize > 0))
                            {
                                throw new EElCertificateError("Invalid X.509 certificate");
                            }

                            SBUtils.__Global.SetLength(ref primeP, dsaPSize);
                            SBUtils.__Global.SetLength(ref primeQ, dsaQSize);
                            SBUtils.__Global.SetLength(ref dsaG, dsaGSize);
                            SBUtils.__Global.SetLength(ref dsaY, dsaYSize);
                            SBUtils.__Global.SetLength(ref dsaX, dsaXSize);
                            if (!((TElDSAKeyMaterial)keyMaterial).DecodePrivateKey(keyBuffer, 0, keySize, ref primeP, 0, ref dsaPSize, ref primeQ, 0, ref dsaQSize, ref dsaG, 0, ref dsaGSize,
                                ref dsaY, 0, ref dsaYSize, ref dsaX, 0, ref dsaXSize))
                            {
                                throw new EElCertificateError("Invalid X.509 certificate");
                            }

                            SBUtils.__Global.SetLength(ref dsaX, dsaXSize);
                            secretData = SBPGPUtils.__Global.WriteMPInt(dsaX);
                            this.SetSecretData(secretData);
                        }
                        finally
                        {
                            obj = keyMaterial;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            keyMaterial = (TElPublicKeyMaterial)obj;
                        }

                        break;
                    case 6:
                        throw new EElPGPNotImplementedException("Internal exception {0}");
                    default:
                        throw new EElPGPUnsupportedAlgorithmException("Unknown Public Key algorithm");
                }
            }
            else
            {
                // Without extractable bytes, the certificate's key material is imported directly,
                // reusing the timestamp, version and expiry just copied from the public half.
                this.ImportKeyMaterial(Certificate.KeyMaterial, this.FKey.Timestamp, this.FKey.Version, this.FKey.Expires);
            }

            // Read-only blocks later AssignFromX509 and Generate calls, and is the condition
            // SaveToFile and Save check before writing.
            this.FReadOnly = true;
        }
        finally
        {
            this.ReleaseLock();
            // Every buffer, including the decoded private values, is passed to ReleaseArrays
            // whether or not the conversion succeeded.
            SBUtils.__Global.ReleaseArrays(ref keyBuffer, ref mpi, ref secretData);
            SBUtils.__Global.ReleaseArrays(ref modulus, ref primeP, ref publicExponent, ref primeQ, ref coefficient, ref dsaG);
            SBUtils.__Global.ReleaseArrays(ref dsaX, ref dsaY, ref privateExponent, ref exponent1, ref exponent2);
        }
    }

    /// <summary>
    /// Parses the stream as a keyring and keeps only its first secret key. Further secret keys and
    /// any public keys are dropped, and a stream with no secret key throws.
    /// </summary>
    public virtual void LoadFromStream(Stream Stream)
    {
        TElPGPKeyring keyring = new TElPGPKeyring();
        try
        {
            keyring.Load(null, Stream, true);
            if (keyring.SecretCount > 0)
            {
                // Assign copies the key's state into this object before the keyring that owns the
                // parsed key is freed.
                this.Assign(keyring.get_SecretKeys(0));
            }
            else
            {
                throw new EElPGPInvalidKeyException("Invalid PGP key data");
            }
        }
        finally
        {
            object obj = keyring;
            SBUtils.__Global.FreeAndNil(ref obj);
            keyring = (TElPGPKeyring)obj;
        }
    }

    public void LoadFromFile(string Filename)
    {
        // Opens the file for reading only while still allowing other readers. The stream is freed
        // in the finally block even if parsing throws.
        FileStream stream = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
        try
        {
            this.LoadFromStream(stream);
        }
        finally
        {
            object obj = stream;
            SBUtils.__Global.FreeAndNil(ref obj);
            stream = (FileStream)obj;
        }
    }

    /// <summary>
    /// Writes this key through a temporary keyring, optionally armored. A key with no encrypted
    /// secret bytes throws before anything reaches the stream.
    /// </summary>
    public virtual void SaveToStream(Stream Stream, bool Armor = false)
    {
        byte[] encryptedKey = this.FKey.EncryptedKey;
        int encryptedKeyLength = encryptedKey is not null ? encryptedKey.Length : 0;
        if (encryptedKeyLength == 0)
        {
            throw new EElPGPKeyException("Private key material is not exportable");
        }

        // The legacy listing line is written only when all three hold: WriteOldPrefix is on, the
        // key is older than version 4, and the output is armored. It goes to the stream before the
        // keyring data.
        if (this.WriteOldPrefix && this.FKey.Version < 4 && Armor)
        {
            string header = "Type Bits/KeyID    Date       User ID\r\n";
            header += "sec  ";
            string userName;
            // The listing shows the first user ID's name, or "Unknown" when the key has none.
            if (this.PublicKey is not null && this.PublicKey.UserIDCount > 0)
            {
                userName = this.PublicKey.get_UserIDs(0).Name;
            }
            else
            {
                userName = "Unknown";
            }

            DateTime date = this.Timestamp.Date;
            // In a .NET custom format the '/' is replaced by the current culture's date separator,
            // so the written date can vary with the culture.
            string dateText = date.ToString("yyyy/MM/dd");
            int bits = this.BitsInKey;
            // For a 1024-bit key, the line reads "sec  1024/", then the key ID, the date and the
            // name, followed by an empty line.
            header = header + bits + "/" + SBPGPUtils.__Global.KeyID2Str(this.KeyID(), true) + " " + dateText + " " + userName + "\r\n\r\n";
            byte[] headerBytes = SBUtils.__Global.BytesOfString(header);
            Stream.Write(headerBytes, 0, headerBytes is not null ? headerBytes.Length : 0);
            SBUtils.__Global.ReleaseString(ref header);
            SBUtils.__Global.ReleaseString(ref userName);
            SBUtils.__Global.ReleaseString(ref dateText);
            SBUtils.__Global.ReleaseArray(ref headerBytes);
        }

        TElPGPKeyring keyring = new TElPGPKeyring();
        byte savedWriteFlags;
        try
        {
            // The key's WriteFlags is set to 1 while the keyring saves, and the previous value is
            // assigned back after the keyring is freed. Trust writing is switched off on the
            // keyring.
            savedWriteFlags = this.FWriteFlags;
            this.FWriteFlags = 1;
            keyring.WriteTrust = false;
            keyring.AddSecretKey(this);
            keyring.ArmorBoundary = this.FArmorBoundary;
            keyring.ArmorHeaders.Assign(this.FArmorHeaders);
            keyring.Save(null, Stream, Armor);
        }
        finally
        {
            object obj = keyring;
            SBUtils.__Global.FreeAndNil(ref obj);
            keyring = (TElPGPKeyring)obj;
        }

        this.FWriteFlags = savedWriteFlags;
    }

    /// <summary>
    /// Refuses to write a key that has not been loaded or set read-only. FileMode.Create replaces
    /// the contents of an existing file.
    /// </summary>
    public void SaveToFile(string Filename, bool Armor = false)
    {
        if (!this.FReadOnly)
        {
            throw new SBPGPExceptions.EElPGPKeyException("Key data not set");
        }

        FileStream stream = new FileStream(Filename, FileMode.Create);
        try
        {
            this.SaveToStream(stream, Armor);
        }
        finally
        {
            object obj = stream;
            SBUtils.__Global.FreeAndNil(ref obj);
            stream = (FileStream)obj;
        }
    }

    /// <summary>
    /// Adds a user ID or user attribute to the public key and self-signs it with this key. Any
    /// other user type leaves the key unchanged. The local signature object is freed in the finally
    /// block in every case.
    /// </summary>
    public void BindUser(TElPGPCustomUser User)
    {
        TElPGPSignature signature = new TElPGPSignature();
        try
        {
            int index;
            if (User is TElPGPUserID)
            {
                // The entry stored at the returned index is signed, made read-only and given the
                // signature, rather than the caller's User object.
                index = this.PublicKey.AddUserID(User as TElPGPUserID);
                // DoBeforeSign runs before Sign, so an OnBeforeSign handler can still change the
                // signature's fields that are then signed.
                this.DoBeforeSign(signature, User);
                this.Sign(this.PublicKey, this.PublicKey.get_UserIDs(index), signature, signature.CertificationType);
                this.PublicKey.get_UserIDs(index).FReadOnly = true;
                _ = this.PublicKey.get_UserIDs(index).AddSignature(signature);
            }
            else if (User is TElPGPUserAttr)
            {
                index = this.PublicKey.AddUserAttr(User as TElPGPUserAttr);
                this.DoBeforeSign(signature, User);
                this.Sign(this.PublicKey, this.PublicKey.get_UserAttrs(index), signature, signature.CertificationType);
                this.PublicKey.get_UserAttrs(index).FReadOnly = true;
                _ = this.PublicKey.get_UserAttrs(index).AddSignature(signature);
            }
        }
        finally
        {
            object obj = signature;
            SBUtils.__Global.FreeAndNil(ref obj);
            signature = (TElPGPSignature)obj;
        }
    }

    /// <summary>
    /// Generates a primary key, one subkey bound to it by a signature, and one self-signed primary
    /// user ID, all under the same password and expiry. A subkey prepared by BeginGenerate is
    /// reused instead of a new one.
    /// </summary>
    public void Generate(string Password, int KeyBits, int KeyAlgorithm, int SubkeyBits, int SubkeyAlgorithm, string UserName, int Expires = 0)
    {
        // The license checks run before any key state changes.
        SBUtils.__Global.CheckLicenseKey(11);
        if (!SBUtils.__Global.SwSPackageIncluded(2))
        {
            throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
        }

        if (this.FReadOnly || this.FPublicKey.FReadOnly)
        {
            throw new SBPGPExceptions.EElPGPKeyException("Cannot modify key");
        }

        this.AcquireLock();
        try
        {
            TElPGPSecretSubkey subkey;
            // Taking the pending subkey and setting the field to null transfers ownership here, so
            // the finally block below frees it once and Destroy does not free it again.
            if (this.FGeneratedSubkey is null)
            {
                subkey = new TElPGPSecretSubkey();
            }
            else
            {
                subkey = this.FGeneratedSubkey;
                this.FGeneratedSubkey = null;
            }

            // The primary key is generated first because it must exist to sign the subkey binding
            // below.
            this.Generate(Password, KeyBits, KeyAlgorithm, false, Expires);
            TElPGPSignature signature = new TElPGPSignature();
            object obj;
            try
            {
                subkey.Generate(Password, SubkeyBits, SubkeyAlgorithm, false, Expires);
                // An expiry is written into the binding signature only for version 4 subkeys with
                // a nonzero Expires; zero means no expiry at all.
                if (subkey.FKey.Version == 4 && !(Expires == 0))
                {
                    signature.KeyExpirationTime = SBPGPUtils.__Global.ConvertDaysToSeconds(Expires);
                }

                this.DoBeforeSign(signature, subkey.PublicKey);
                // The primary key signs the subkey's public half, and the resulting binding
                // signature is attached to that public half.
                this.Sign(subkey.PublicKey, signature, null);
                _ = subkey.PublicKey.AddSignature(signature);
                // AddSubkey stores a copy linked to this key, which lets the finally block free
                // the local subkey.
                _ = this.AddSubkey(subkey);
            }
            finally
            {
                obj = signature;
                SBUtils.__Global.FreeAndNil(ref obj);
                signature = (TElPGPSignature)obj;
                obj = subkey;
                SBUtils.__Global.FreeAndNil(ref obj);
                subkey = (TElPGPSecretSubkey)obj;
            }

            signature = new TElPGPSignature();
            TElPGPUserID userId = new TElPGPUserID();
            try
            {
                userId.Name = UserName;
                // Marks this user ID as primary with a hashed, critical subpacket.
                TElPGPPrimaryUserIDSignatureSubpacket primarySubpacket = new TElPGPPrimaryUserIDSignatureSubpacket();
                primarySubpacket.Hashed = true;
                primarySubpacket.Critical = true;
                primarySubpacket.Primary = true;
                signature.FSignature.Subpackets.Add(primarySubpacket);
                if (this.PublicKey.FKey.Version == 4 && !(Expires == 0))
                {
                    signature.KeyExpirationTime = SBPGPUtils.__Global.ConvertDaysToSeconds(Expires);
                }

                this.DoBeforeSign(signature, userId);
                this.Sign(this.PublicKey, userId, signature, signature.CertificationType);
                _ = userId.AddSignature(signature);
                // The user ID is added to the public key only after it carries its self-signature.
                _ = this.PublicKey.AddUserID(userId);
            }
            finally
            {
                obj = signature;
                SBUtils.__Global.FreeAndNil(ref obj);
                signature = (TElPGPSignature)obj;
                obj = userId;
                SBUtils.__Global.FreeAndNil(ref obj);
                userId = (TElPGPUserID)obj;
            }
        }
        finally
        {
            this.ReleaseLock();
        }
    }

    /// <summary>
    /// Generates a primary key without subkeys and adds one self-signed user ID.
    /// </summary>
    public void Generate(string Password, int KeyBits, int KeyAlgorithm, string UserName, bool UseOldStyle = true, int Expires = 0)
    {
        SBUtils.__Global.CheckLicenseKey(11);
        if (!SBUtils.__Global.SwSPackageIncluded(2))
        {
            throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
        }

        if (this.FReadOnly || this.FPublicKey.FReadOnly)
        {
            throw new SBPGPExceptions.EElPGPKeyException("Cannot modify key");
        }

        this.Generate(Password, KeyBits, KeyAlgorithm, UseOldStyle, Expires);
        TElPGPSignature signature = new TElPGPSignature();
        TElPGPUserID userId = new TElPGPUserID();
        try
        {
            userId.Name = UserName;
            // The new style adds a primary-user subpacket and, for version 4 keys with nonzero
            // Expires, an expiration time. The old style adds neither and writes both user ID and
            // signature in the old packet format.
            if (!UseOldStyle)
            {
                TElPGPPrimaryUserIDSignatureSubpacket primarySubpacket = new TElPGPPrimaryUserIDSignatureSubpacket();
                primarySubpacket.Hashed = true;
                primarySubpacket.Critical = true;
                primarySubpacket.Primary = true;
                signature.FSignature.Subpackets.Add(primarySubpacket);
                if (this.PublicKey.FKey.Version == 4 && !(Expires == 0))
                {
                    signature.KeyExpirationTime = SBPGPUtils.__Global.ConvertDaysToSeconds(Expires);
                }
            }
            else
            {
                userId.FPacket.OldPacket = true;
                signature.FSignature.OldPacket = true;
            }

            this.DoBeforeSign(signature, userId);
            this.Sign(this.PublicKey, userId, signature, signature.CertificationType);
            _ = userId.AddSignature(signature);
            _ = this.PublicKey.AddUserID(userId);
        }
        finally
        {
            object obj = signature;
            SBUtils.__Global.FreeAndNil(ref obj);
            signature = (TElPGPSignature)obj;
            obj = userId;
            SBUtils.__Global.FreeAndNil(ref obj);
            userId = (TElPGPUserID)obj;
        }
    }

    /// <summary>
    /// Starts generating the primary key and a subkey, leaving EndGenerate to finish them.
    /// </summary>
    public void BeginGenerate(int KeyBits, int KeyAlgorithm, int SubkeyBits, int SubkeyAlgorithm)
    {
        SBUtils.__Global.CheckLicenseKey(11);
        if (!SBUtils.__Global.SwSPackageIncluded(2))
        {
            throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
        }

        if (this.FReadOnly || this.FPublicKey.FReadOnly)
        {
            throw new SBPGPExceptions.EElPGPKeyException("Cannot modify key");
        }

        // A non-null FGenerationKM marks a generation already under way, so a second BeginGenerate
        // is refused.
        if (this.FGenerationKM is not null)
        {
            throw new SBPGPExceptions.EElPGPInvalidOperationException("Key is already being generated");
        }

        // If subkey setup fails, the inner handler frees the partly built subkey, and the outer
        // handler then cancels the primary key's generation before rethrowing, so neither stays
        // pending.
        this.BeginGenerate(KeyBits, KeyAlgorithm);
        try
        {
            try
            {
                this.FGeneratedSubkey = new TElPGPSecretSubkey();
                this.FGeneratedSubkey.BeginGenerate(SubkeyBits, SubkeyAlgorithm);
            }
            catch (Exception)
            {
                object obj = this.FGeneratedSubkey;
                SBUtils.__Global.FreeAndNil(ref obj);
                this.FGeneratedSubkey = (TElPGPSecretSubkey)obj;
                throw;
            }
        }
        catch (Exception)
        {
            this.CancelGeneration();
            throw;
        }
    }

    /// <summary>
    /// Finishes a BeginGenerate by calling the matching Generate overload with the stored bits and
    /// algorithm. Without a pending subkey the key-only overload runs and UseOldFormat applies;
    /// with one, UseOldFormat is not used. Calling without a prior BeginGenerate throws.
    /// </summary>
    public void EndGenerate(string Password, string UserName, int Expires = 0, bool UseOldFormat = false)
    {
        if (this.FGenerationKM is not null)
        {
            if (this.FGeneratedSubkey is null)
            {
                this.Generate(Password, this.FGenerationBits, this.FGenerationAlgorithm, UserName, UseOldFormat, Expires);
            }
            else
            {
                this.Generate(Password, this.FGenerationBits, this.FGenerationAlgorithm, this.FGeneratedSubkey.FGenerationBits, this.FGeneratedSubkey.FGenerationAlgorithm, UserName, Expires);
            }
        }
        else
        {
            throw new SBPGPExceptions.EElPGPKeyException("Key is not being generated, use BeginGenerate() method");
        }
    }

    /// <summary>
    /// Returns the index of the stored subkey, or -1 when IsValidSubkey rejects it. A version 2 or
    /// 3 primary key cannot hold subkeys and throws. The caller keeps ownership of the argument.
    /// </summary>
    public int AddSubkey(TElPGPSecretSubkey Subkey)
    {
        int result = -1;
        if (this.FKey.Version == 3 || this.FKey.Version == 2)
        {
            throw new SBPGPExceptions.EElPGPInvalidKeyException("Invalid key version");
        }

        if (this.IsValidSubkey(Subkey))
        {
            int count = this.SubkeyCount;
            // A linear search: the first existing subkey that Compares equal is updated in place
            // from the argument, and its index is returned without adding anything.
            for (int i = 0; i < count; i++)
            {
                if (Subkey.Compare(this[i]))
                {
                    this[i].Update(Subkey);
                    result = i;
                    return result;
                }
            }

            // Stores a fresh copy whose secret and public halves point back to this key and its
            // public key through FSupkey.
            TElPGPSecretSubkey copy = new TElPGPSecretSubkey();
            copy.Assign(Subkey);
            copy.FSupkey = this;
            copy.PublicKey.FSupkey = this.PublicKey;
            result = this.FSubkeys.Add(copy);
        }

        return result;
    }

    /// <summary>
    /// Prepares the primary key and then each subkey in turn with the same MultiUse setting.
    /// </summary>
    public override void PrepareForSigning(bool MultiUse = false)
    {
        base.PrepareForSigning(MultiUse);
        int count = this.SubkeyCount;
        for (int i = 0; i < count; i++)
        {
            this[i].PrepareForSigning(MultiUse);
        }
    }

    /// <summary>
    /// Cancels preparation on the primary key and then on each subkey.
    /// </summary>
    public override void CancelPreparation()
    {
        base.CancelPreparation();
        int count = this.SubkeyCount;
        for (int i = 0; i < count; i++)
        {
            this[i].CancelPreparation();
        }
    }

    /// <summary>
    /// Reports true only when the primary key and every subkey have finished.
    /// </summary>
    public override bool AsyncOperationFinished()
    {
        bool result = base.AsyncOperationFinished();
        int count = this.SubkeyCount;
        for (int i = 0; i < count; i++)
        {
            // && short-circuits: once a result is false, the later subkeys are not queried. For
            // example, if subkey 0 is still running, subkey 1 is never asked.
            result = result && this[i].AsyncOperationFinished();
        }

        return result;
    }

    /// <summary>
    /// Frees every non-null subkey and then empties the list, leaving the list object itself in
    /// place.
    /// </summary>
    protected internal virtual void ClearLists()
    {
        int count = this.FSubkeys.Count;
        for (int i = 0; i < count; i++)
        {
            if (this.FSubkeys[i] is not null)
            {
                (this.FSubkeys[i] as TElPGPSecretSubkey)!.Free();
            }
        }

        this.FSubkeys.Clear();
    }

    protected internal bool IsValidSubkey(TElPGPSecretSubkey Subkey)
    {
        return true;
    }

    /// <summary>
    /// Returns the Index-th subkey, counting from 0, whose fingerprint matches FP, or null. With
    /// Index 1 and matches at positions 0 and 3, the first match only lowers Index to 0, and
    /// position 3 is returned.
    /// </summary>
    protected internal TElPGPSecretSubkey? GetSubkeyByFP(byte[]? FP, int Index = 0)
    {
        TElPGPSecretSubkey? result = null;
        int count = this.FSubkeys.Count;
        for (int i = 0; i < count; i++)
        {
            if (SBPGPUtils.__Global.CompareKeyFP(this[i].KeyFP(), FP))
            {
                if (Index > 0)
                {
                    Index--;
                }
                else
                {
                    result = this[i];
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Removes the Index-th subkey matching FP, counting matches as GetSubkeyByFP does. It returns
    /// false when fewer than Index plus one subkeys match.
    /// </summary>
    protected internal bool RemoveSubkey(byte[]? FP, int Index = 0)
    {
        bool result = false;
        int count = this.FSubkeys.Count;
        for (int i = 0; i < count; i++)
        {
            if (SBPGPUtils.__Global.CompareKeyFP(this[i].KeyFP(), FP))
            {
                if (Index > 0)
                {
                    Index--;
                }
                else
                {
                    result = this.RemoveSubkey(i);
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// An index outside 0 to Count minus 1 returns false and changes nothing; otherwise the subkey
    /// is freed before its slot is removed.
    /// </summary>
    public bool RemoveSubkey(int Index)
    {
        bool result = (Index >= 0) && (Index < this.FSubkeys.Count);
        if (result)
        {
            this[Index].Free();
            this.FSubkeys.RemoveAt(Index);
        }

        return result;
    }

    public bool RemoveSubkey(TElPGPSecretSubkey Subkey)
    {
        // IndexOf gives -1 for an object not in the list, which RemoveSubkey(int) turns into
        // false.
        int index = this.FSubkeys.IndexOf(Subkey);
        return this.RemoveSubkey(index);
    }

    /// <summary>
    /// Runs after each packet is parsed and files the filled entity into the key structure. It then
    /// sets FLastTrust to the record a following trust packet should fill, and resets the FLast…
    /// fields that no longer apply.
    /// </summary>
    protected internal void OnPacketFinish(object Sender, TElPGPEntity? Packet, ref bool Continue)
    {
        if (Packet is null)
        {
            return;
        }

        Continue = true;
        int index;
        object obj;
        TElPublicKeyMaterial keyMaterial;
        switch (Packet.PacketType)
        {
            // After a trust packet, FLastTrust is cleared, so another trust packet must wait for a
            // new key, user or signature.
            case 12:
                this.FLastTrust = null;
                break;
            // A signature goes to the current user if there is one, else to the current subkey,
            // else to the primary public key. The parsed object is freed afterwards.
            case 2:
                this.FLastSignature!.FReadOnly = true;
                if (this.FLastUser is not null)
                {
                    index = this.FLastUser.AddSignature(this.FLastSignature);
                    this.FLastTrust = this.FLastUser[index].FTrust;
                    this.RefreshKeyExpirationTime(this.FLastSignature);
                }
                else if (this.FLastSubkey is not null)
                {
                    index = this.FLastSubkey.FPublicKey.AddSignature(this.FLastSignature);
                    this.FLastTrust = this.FLastSubkey.FPublicKey[index].FTrust;
                    this.FLastSubkey.RefreshKeyExpirationTime(this.FLastSignature);
                }
                else
                {
                    index = this.FPublicKey.AddSignature(this.FLastSignature);
                    this.FLastTrust = this.FPublicKey[index].FTrust;
                }

                obj = this.FLastSignature;
                SBUtils.__Global.FreeAndNil(ref obj);
                this.FLastSignature = (TElPGPSignature)obj;
                break;
            // The parsed user is added to the public key, freed, and replaced in FLastUser by the
            // stored entry, so later signatures attach to the entry the key holds.
            case 13:
            case 17:
                this.FLastUser!.FReadOnly = true;
                if (this.FLastUser is TElPGPUserID)
                {
                    index = this.PublicKey.AddUserID(this.FLastUser as TElPGPUserID);
                    obj = this.FLastUser;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    this.FLastUser = (TElPGPCustomUser)obj;
                    this.FLastUser = this.PublicKey.get_UserIDs(index);
                }
                else
                {
                    (this.FLastUser as TElPGPUserAttr)!.SynchronizeImages();
                    index = this.PublicKey.AddUserAttr(this.FLastUser as TElPGPUserAttr);
                    obj = this.FLastUser;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    this.FLastUser = (TElPGPCustomUser)obj;
                    this.FLastUser = this.PublicKey.get_UserAttrs(index);
                }

                this.FLastTrust = this.FLastUser.FTrust;
                this.FLastSignature = null;
                break;
            // Exporting and re-importing the parsed material rebuilds the subkey's key-material
            // state from the packet before AssignFromSecret derives its public half.
            case 7:
                keyMaterial = this.FLastSubkey!.ExportKeyMaterial(true);
                try
                {
                    this.FLastSubkey.ImportKeyMaterial(keyMaterial);
                }
                finally
                {
                    obj = keyMaterial;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    keyMaterial = (TElPublicKeyMaterial)obj;
                }

                this.FLastSubkey.FReadOnly = true;
                this.FLastSubkey.FPublicKey.FReadOnly = true;
                this.FLastSubkey.FPublicKey.FKey.AssignFromSecret(this.FLastSubkey.FKey);
                // After AddSubkey the parsed subkey is freed and FLastSubkey points at the stored
                // copy. Clearing FLastUser makes later signatures bind to this subkey.
                index = this.AddSubkey(this.FLastSubkey);
                obj = this.FLastSubkey;
                SBUtils.__Global.FreeAndNil(ref obj);
                this.FLastSubkey = (TElPGPSecretSubkey)obj;
                this.FLastSubkey = this[index];
                this.FLastTrust = this.FLastSubkey.FPublicKey.FTrust;
                this.FLastSignature = null;
                this.FLastUser = null;
                break;
            // The primary key packet gets the same export and import round trip, becomes
            // read-only, fills the public half, and clears all current user, subkey and signature
            // state.
            case 5:
                keyMaterial = this.ExportKeyMaterial(true);
                try
                {
                    this.ImportKeyMaterial(keyMaterial);
                }
                finally
                {
                    obj = keyMaterial;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    keyMaterial = (TElPublicKeyMaterial)obj;
                }

                this.FReadOnly = true;
                this.FPublicKey.FReadOnly = true;
                this.FPublicKey.FKey.AssignFromSecret(this.FKey);
                this.FLastTrust = this.FPublicKey.FTrust;
                this.FLastSignature = null;
                this.FLastSubkey = null;
                this.FLastUser = null;
                break;
        }
    }

    /// <summary>
    /// First handler of a parse: the first packet that is not skipped must be type 5, which is read
    /// into FKey. From then on OnKeySignaturePacket handles packets, and OnPacketFinish files each
    /// finished one. Any other first type throws.
    /// </summary>
    protected internal void OnKeyPacket(object Sender, byte PacketType, ref TElPGPEntity? Entity, ref bool Stop)
    {
        // Packet types 60 to 63 and 14 are skipped by returning no entity, in this handler and in
        // each one after it.
        if ((PacketType >= 60 && PacketType < 64) || (PacketType == 14))
        {
            Entity = null;
            return;
        }

        if (PacketType == 5)
        {
            Entity = this.FKey;
            ((TElPGPStreamProcessor)Sender).FOnPacket = OnKeySignaturePacket;
            ((TElPGPStreamProcessor)Sender).FOnPacketProcessed = OnPacketFinish;
        }
        else
        {
            throw new SBPGPExceptions.EElPGPInvalidPGPSecretKeyPacketSequence("Invalid secret key packet sequence");
        }
    }

    /// <summary>
    /// Handles packets right after the primary key: trust and signatures belong to the key itself.
    /// Any other type moves the parser into the user stage and is handled there at once.
    /// </summary>
    protected internal void OnKeySignaturePacket(object Sender, byte PacketType, ref TElPGPEntity? Entity, ref bool Stop)
    {
        if ((PacketType >= 60 && PacketType < 64) || (PacketType == 14))
        {
            Entity = null;
            return;
        }

        if (PacketType == 12)
        {
            // A trust packet is accepted only when a preceding key, user or signature left
            // FLastTrust set.
            if (this.FLastTrust is null)
            {
                throw new SBPGPExceptions.EElPGPInvalidPGPSecretKeyPacketSequence("Invalid secret key packet sequence");
            }

            Entity = this.FLastTrust.FTrust;
            Stop = false;
            return;
        }

        if (PacketType == 2)
        {
            this.FLastSignature = new TElPGPSignature();
            Entity = this.FLastSignature.FSignature;
        }
        else
        {
            ((TElPGPStreamProcessor)Sender).FOnPacket = OnUserPacket;
            this.OnUserPacket(Sender, PacketType, ref Entity, ref Stop);
        }
    }

    /// <summary>
    /// Type 13 starts a user ID. For version 4 keys, type 17 starts a user attribute and type 7
    /// moves into the subkey stage. Anything else goes to FOnLastPacket, or stops parsing with no
    /// entity when that handler is null.
    /// </summary>
    protected internal void OnUserPacket(object Sender, byte PacketType, ref TElPGPEntity? Entity, ref bool Stop)
    {
        if ((PacketType >= 60 && PacketType < 64) || (PacketType == 14))
        {
            Entity = null;
            return;
        }

        if (PacketType == 13)
        {
            this.FLastUser = new TElPGPUserID();
            Entity = ((TElPGPUserID)this.FLastUser).FPacket;
            ((TElPGPStreamProcessor)Sender).FOnPacket = OnUserSignaturePacket;
        }
        else if (this.FKey.Version == 4 && PacketType == 17)
        {
            this.FLastUser = new TElPGPUserAttr();
            Entity = ((TElPGPUserAttr)this.FLastUser).FPacket;
            ((TElPGPStreamProcessor)Sender).FOnPacket = OnUserSignaturePacket;
        }
        else if (this.FKey.Version == 4 && PacketType == 7)
        {
            ((TElPGPStreamProcessor)Sender).FOnPacket = OnSubkeyPacket;
            // The subkey packet is handed straight to the new handler so that it is not lost by
            // the handler switch.
            this.OnSubkeyPacket(Sender, PacketType, ref Entity, ref Stop);
        }
        else if (this.FOnLastPacket is not null)
        {
            ((TElPGPStreamProcessor)Sender).FOnPacket = this.FOnLastPacket;
            this.FOnLastPacket(Sender, PacketType, ref Entity, ref Stop);
        }
        else
        {
            Entity = null;
            Stop = true;
        }
    }

    /// <summary>
    /// Trust and signature packets after a user belong to that user. Any other type returns to
    /// OnUserPacket, which sees the same packet at once.
    /// </summary>
    protected internal void OnUserSignaturePacket(object Sender, byte PacketType, ref TElPGPEntity? Entity, ref bool Stop)
    {
        if ((PacketType >= 60 && PacketType < 64) || (PacketType == 14))
        {
            Entity = null;
            return;
        }

        if (PacketType == 12)
        {
            if (this.FLastTrust is null)
            {
                throw new SBPGPExceptions.EElPGPInvalidPGPSecretKeyPacketSequence("Invalid secret key packet sequence");
            }

            Entity = this.FLastTrust.FTrust;
            Stop = false;
            return;
        }

        if (PacketType == 2)
        {
            this.FLastSignature = new TElPGPSignature();
            Entity = this.FLastSignature.FSignature;
        }
        else
        {
            ((TElPGPStreamProcessor)Sender).FOnPacket = OnUserPacket;
            this.OnUserPacket(Sender, PacketType, ref Entity, ref Stop);
        }
    }

    /// <summary>
    /// Type 7 creates a new subkey and reads into its FKey. Anything else ends the subkey stage
    /// through FOnLastPacket, or stops parsing when that handler is null.
    /// </summary>
    protected internal void OnSubkeyPacket(object Sender, byte PacketType, ref TElPGPEntity? Entity, ref bool Stop)
    {
        if ((PacketType >= 60 && PacketType < 64) || (PacketType == 14))
        {
            Entity = null;
            return;
        }

        if (PacketType == 7)
        {
            this.FLastSubkey = new TElPGPSecretSubkey();
            Entity = this.FLastSubkey.FKey;
            ((TElPGPStreamProcessor)Sender).FOnPacket = OnSubkeySignaturePacket;
        }
        else if (this.FOnLastPacket is not null)
        {
            ((TElPGPStreamProcessor)Sender).FOnPacket = this.FOnLastPacket;
            this.FOnLastPacket(Sender, PacketType, ref Entity, ref Stop);
        }
        else
        {
            Entity = null;
            Stop = true;
        }
    }

    /// <summary>
    /// Trust and signature packets after a subkey belong to it. Any other packet returns to
    /// OnSubkeyPacket, so a second type 7 starts the next subkey.
    /// </summary>
    protected internal void OnSubkeySignaturePacket(object Sender, byte PacketType, ref TElPGPEntity? Entity, ref bool Stop)
    {
        if ((PacketType >= 60 && PacketType < 64) || (PacketType == 14))
        {
            Entity = null;
            return;
        }

        if (PacketType == 12)
        {
            if (this.FLastTrust is null)
            {
                throw new SBPGPExceptions.EElPGPInvalidPGPSecretKeyPacketSequence("Invalid secret key packet sequence");
            }

            Entity = this.FLastTrust.FTrust;
            Stop = false;
            return;
        }

        if (PacketType == 2)
        {
            this.FLastSignature = new TElPGPSignature();
            Entity = this.FLastSignature.FSignature;
        }
        else
        {
            ((TElPGPStreamProcessor)Sender).FOnPacket = OnSubkeyPacket;
            this.OnSubkeyPacket(Sender, PacketType, ref Entity, ref Stop);
        }
    }

    /// <summary>
    /// Raises OnBeforeSign with this key, the signature about to be signed and the object it will
    /// cover. Nothing is raised when no handler is attached.
    /// </summary>
    protected internal void DoBeforeSign(TElPGPSignature Signature, object Subject)
    {
        if (this.FOnBeforeSign is not null)
        {
            this.FOnBeforeSign(this, Signature, Subject);
        }
    }

    /// <summary>
    /// Merges another secret key into this one. Matching subkeys are updated and new ones copied in
    /// through AddSubkey, and then the public halves are merged.
    /// </summary>
    protected internal override void Update(TElPGPCustomSecretKey Source)
    {
        if (Source is not TElPGPSecretKey)
        {
            throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
        }

        base.Update(Source);
        int count = ((TElPGPSecretKey)Source).SubkeyCount;
        for (int i = 0; i < count; i++)
        {
            _ = this.AddSubkey(((TElPGPSecretKey)Source).FSubkeys[i] as TElPGPSecretSubkey);
        }

        this.PublicKey.Update(((TElPGPSecretKey)Source).PublicKey!);
    }

    /// <summary>
    /// Replaces all content by parsing packets pulled through FOnRead. Both halves are emptied and
    /// made writable first, and the parse runs only when FOnRead is set.
    /// </summary>
    protected internal virtual void Load()
    {
        this.AcquireLock();
        try
        {
            this.ClearLists();
            this.PublicKey.ClearLists();
            this.FReadOnly = false;
            this.PublicKey.FReadOnly = false;
            if (this.FOnRead is not null)
            {
                try
                {
                    this.FProcessor.FOnRead = this.FOnRead;
                    // Resets the first handler, because a previous parse leaves FOnPacket pointing
                    // at a later stage.
                    this.FProcessor.FOnPacket = OnKeyPacket;
                    this.FProcessor.Process(null, null);
                }
                finally
                {
                    // The current signature, user and subkey references are cleared even if
                    // parsing throws, so a later load does not continue from them.
                    this.FLastSignature = null;
                    this.FLastUser = null;
                    this.FLastSubkey = null;
                }
            }
        }
        finally
        {
            this.ReleaseLock();
        }
    }

    /// <summary>
    /// Writes the key as packets through FOnWrite in a fixed order: secret key, direct signatures,
    /// user IDs with their signatures, user attributes with theirs, and for version 4 the subkeys
    /// with theirs. Trust packets follow each item when WriteFlags bit 4 is set. Nothing is written
    /// when FOnWrite is null.
    /// </summary>
    protected internal virtual void Save()
    {
        if (!this.FReadOnly)
        {
            throw new SBPGPExceptions.EElPGPKeyException("Key data not set");
        }

        byte[] encryptedKey = this.FKey.EncryptedKey;
        int encryptedKeyLength = encryptedKey is not null ? encryptedKey.Length : 0;
        if (encryptedKeyLength == 0)
        {
            throw new SBPGPExceptions.EElPGPKeyException("Private key material is not exportable");
        }

        this.AcquireLock();
        try
        {
            // The secret key packet, and each subkey packet below, is written with OldPacket set.
            this.FKey.OldPacket = true;
            if (this.FOnWrite is not null)
            {
                this.FKey.FOnWrite = this.FOnWrite;
                this.FKey.Save(null, null);
                // With bit 4 set, a trust packet is written right after each key, user and
                // signature it belongs to.
                bool writeTrust = (this.FWriteFlags & 4) != 0;

                TElPGPTrust trust = this.FPublicKey.FTrust;
                if (writeTrust)
                {
                    trust.FTrust.FOnWrite = this.FOnWrite;
                    trust.FTrust.Save(null, null);
                }

                // Bit 1 suppresses the signature loops here and for each user, attribute and
                // subkey below.
                if ((this.FWriteFlags & 1) == 0)
                {
                    int signatureCount = this.PublicKey.SignatureCount;
                    for (int i = 0; i < signatureCount; i++)
                    {
                        if (((TElPGPCustomPublicKey)this.PublicKey)[i] is not null)
                        {
                            ((TElPGPCustomPublicKey)this.PublicKey)[i].FSignature.FOnWrite = this.FOnWrite;
                            ((TElPGPCustomPublicKey)this.PublicKey)[i].FSignature.Save(null, null);
                            trust = ((TElPGPCustomPublicKey)this.PublicKey)[i].FTrust;
                            if (writeTrust)
                            {
                                trust.FTrust.FOnWrite = this.FOnWrite;
                                trust.FTrust.Save(null, null);
                            }
                        }
                    }
                }

                // Null entries are skipped; each user ID's packet is followed by its trust and
                // then its signatures.
                int userIdCount = this.PublicKey.UserIDCount;
                for (int i = 0; i < userIdCount; i++)
                {
                    if (this.PublicKey.get_UserIDs(i) is not null)
                    {
                        TElPGPEntity packet = this.PublicKey.get_UserIDs(i).FPacket;
                        packet.FOnWrite = this.FOnWrite;
                        packet.Save(null, null);
                        trust = this.PublicKey.get_UserIDs(i).FTrust;
                        if (writeTrust)
                        {
                            trust.FTrust.FOnWrite = this.FOnWrite;
                            trust.FTrust.Save(null, null);
                        }

                        if ((this.FWriteFlags & 1) == 0)
                        {
                            int userSignatureCount = this.PublicKey.get_UserIDs(i).SignatureCount;
                            for (int j = 0; j < userSignatureCount; j++)
                            {
                                if (this.PublicKey.get_UserIDs(i)[j] is not null)
                                {
                                    this.PublicKey.get_UserIDs(i)[j].FSignature.FOnWrite = this.FOnWrite;
                                    this.PublicKey.get_UserIDs(i)[j].FSignature.Save(null, null);
                                    trust = this.PublicKey.get_UserIDs(i)[j].FTrust;
                                    if (writeTrust)
                                    {
                                        trust.FTrust.FOnWrite = this.FOnWrite;
                                        trust.FTrust.Save(null, null);
                                    }
                                }
                            }
                        }
                    }
                }

                // User attributes are written after all user IDs, in the same packet, trust and
                // signature pattern.
                int userAttrCount = this.PublicKey.UserAttrCount;
                for (int i = 0; i < userAttrCount; i++)
                {
                    if (this.PublicKey.get_UserAttrs(i) is not null)
                    {
                        TElPGPEntity packet = this.PublicKey.get_UserAttrs(i).FPacket;
                        packet.FOnWrite = this.FOnWrite;
                        packet.Save(null, null);
                        trust = this.PublicKey.get_UserAttrs(i).FTrust;
                        if (writeTrust)
                        {
                            trust.FTrust.FOnWrite = this.FOnWrite;
                            trust.FTrust.Save(null, null);
                        }

                        if ((this.FWriteFlags & 1) == 0)
                        {
                            int attrSignatureCount = this.PublicKey.get_UserAttrs(i).SignatureCount;
                            for (int j = 0; j < attrSignatureCount; j++)
                            {
                                if (((TElPGPCustomUser)this.PublicKey.get_UserAttrs(i))[j] is not null)
                                {
                                    ((TElPGPCustomUser)this.PublicKey.get_UserAttrs(i))[j].FSignature.FOnWrite = this.FOnWrite;
                                    ((TElPGPCustomUser)this.PublicKey.get_UserAttrs(i))[j].FSignature.Save(null, null);
                                    trust = ((TElPGPCustomUser)this.PublicKey.get_UserAttrs(i))[j].FTrust;
                                    if (writeTrust)
                                    {
                                        trust.FTrust.FOnWrite = this.FOnWrite;
                                        trust.FTrust.Save(null, null);
                                    }
                                }
                            }
                        }
                    }
                }

                // Only version 4 keys write subkeys, matching AddSubkey's refusal of subkeys on
                // version 2 and 3 keys.
                if (this.FKey.Version == 4)
                {
                    int subkeyCount = this.SubkeyCount;
                    for (int i = 0; i < subkeyCount; i++)
                    {
                        if (this[i] is not null)
                        {
                            this[i].FKey.FOnWrite = this.FOnWrite;
                            this[i].FKey.OldPacket = true;
                            this[i].FKey.Save(null, null);
                            trust = this[i].FPublicKey.FTrust;
                            if (writeTrust)
                            {
                                trust.FTrust.FOnWrite = this.FOnWrite;
                                trust.FTrust.Save(null, null);
                            }

                            if ((this.FWriteFlags & 1) == 0)
                            {
                                int subkeySignatureCount = this[i].PublicKey.SignatureCount;
                                for (int j = 0; j < subkeySignatureCount; j++)
                                {
                                    if (this[i].PublicKey[j] is not null)
                                    {
                                        this[i].PublicKey[j].FSignature.FOnWrite = this.FOnWrite;
                                        this[i].PublicKey[j].FSignature.Save(null, null);
                                        trust = this[i].PublicKey[j].FTrust;
                                        if (writeTrust)
                                        {
                                            trust.FTrust.FOnWrite = this.FOnWrite;
                                            trust.FTrust.Save(null, null);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        finally
        {
            this.ReleaseLock();
        }
    }

    protected internal int GetSubkeyCount()
    {
        return this.FSubkeys.Count;
    }

    protected internal TElPGPPublicKey? GetPublicKey()
    {
        return this.FPublicKey as TElPGPPublicKey;
    }

    /// <summary>
    /// Returns null instead of throwing for an index outside 0 to SubkeyCount minus 1.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public TElPGPSecretSubkey? GetSubkeys(int Index)
    {
        TElPGPSecretSubkey? result;
        if ((Index >= 0) && (Index < this.FSubkeys.Count))
        {
            result = this.FSubkeys[Index] as TElPGPSecretSubkey;
        }
        else
        {
            result = null;
        }

        return result;
    }

    /// <summary>
    /// Reader used by Load; leaving it null makes Load only clear the key.
    /// </summary>
    protected internal TSBPGPReadEvent? OnRead
    {
        get => this.FOnRead;
        set => this.FOnRead = value;
    }

    protected internal TSBPGPWriteEvent? OnWrite
    {
        get => this.FOnWrite;
        set => this.FOnWrite = value;
    }

    public string ArmorBoundary
    {
        get => this.FArmorBoundary;
        set => this.FArmorBoundary = value;
    }

    public TElStringList ArmorHeaders => this.FArmorHeaders;

    /// <summary>
    /// Exposed to other .NET languages under the name Subkeys; an index out of range yields null.
    /// </summary>
    [IndexerName("Subkeys")]
    public TElPGPSecretSubkey? this[int Index] => this.GetSubkeys(Index);

    public int SubkeyCount => this.GetSubkeyCount();

    public TElPGPPublicKey? PublicKey => this.GetPublicKey();

    public byte WriteFlags
    {
        get => this.FWriteFlags;
        set => this.FWriteFlags = value;
    }

    public bool WriteOldPrefix
    {
        get => this.FWriteOldPrefix;
        set => this.FWriteOldPrefix = value;
    }

    /// <summary>
    /// Handlers are combined as a multicast delegate, so each attached handler sees every signature
    /// before it is signed.
    /// </summary>
    public event TSBPGPBeforeSignEvent? OnBeforeSign
    {
        add => this.FOnBeforeSign = Delegate.Combine(this.FOnBeforeSign, value) as TSBPGPBeforeSignEvent;
        remove => this.FOnBeforeSign = Delegate.Remove(this.FOnBeforeSign, value) as TSBPGPBeforeSignEvent;
    }
}

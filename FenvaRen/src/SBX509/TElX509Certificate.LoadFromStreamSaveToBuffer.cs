using System;
using System.IO;
using SBUtils;
using SBPublicKeyCrypto;
using SBSymmetricCrypto;
using SBPKCS7;
using SBPKCS8;
using SBPKCS12;
using static SBUtils.__Global;

namespace SBX509
{
public partial class TElX509Certificate : TSBControlBase
{
    private const int AlgorithmRSA = 0;
    private const int AlgorithmDSA = 4;
    private const int AlgorithmDH = 6;
    private const int AlgorithmRSAPSS = 11;
    private const int AlgorithmRSAOAEP = 12;
    private const int AlgorithmEC = 21;
    private const int AlgorithmGOST94 = 23;
    private const int AlgorithmGOST2001 = 24;

    private const int EncryptionAlgorithm3DES = 28675;
    private const int EncryptionAlgorithmIdentity = 28682;
    private const int PFXKeyEncryptionAlgorithm = 29187;
    private const int PFXCertEncryptionAlgorithm = 29189;

    private const int ErrorPFXInsufficientBuffer = 7956;
    private const int ErrorMSInvalidKeyFormat = 8450;
    private const int ErrorMSInsufficientBuffer = 8452;
    private const int ErrorMSKeyNotLoaded = 8453;
    private const int ErrorMSUnsupportedAlgorithm = 8454;
    private const int ErrorKeyNotLoaded = 20483;
    private const int ErrorUnsupportedAlgorithm = 20484;
    private const int ErrorInvalidKeyFormat = 20485;
    private const int ErrorInsufficientBuffer = 20487;
    private const int ErrorInternal = 20492;
    private const int ErrorNotSupported = -1;

    private const byte KeyBlobTypeRSA = 1;
    private const byte KeyBlobTypeDSA = 2;
    private const uint PVKMagic = 0xB0B5F11E;
    private const uint PVKKeyTypeExchange = 1;
    private const uint PVKKeyTypeSignature = 2;

    /// <summary>
    /// The LoadFromStream method loads a certificate from the specified stream. If Count 
    /// parameter is equal to 0 (default) all data from the current position to the end of the
    /// stream is read.
    /// </summary>
    /// <param name="Stream">The stream from which to load the certificate.</param>
    /// <param name="Count">The number of bytes to read from stream.</param>
    public void LoadFromStream(Stream Stream, int Count = 0)
    {
        byte[] vBuffer = null;
        if (Count == 0)
        {
            Count = (int) (Stream.Length - Stream.Position);
        }
        else
        {
            Count = (int) Min((int) (Stream.Length - Stream.Position), Count);
        }
        SetLength(ref vBuffer, Count);
        try
        {
            Stream.Read(vBuffer, 0, vBuffer.Length);
            LoadFromBuffer(vBuffer);
        }
        finally
        {
            ReleaseArray(ref vBuffer);
        }
    }
    /// <summary>
    /// The LoadKeyFromStream method loads a private key from the specified stream. If Count 
    /// parameter is equal to 0 (default) all data from the current position to the end of the
    /// stream is read.
    /// </summary>
    /// <param name="Stream">The stream from which to load the key.</param>
    /// <param name="Count">The number of bytes to read from stream.</param>
    public void LoadKeyFromStream(Stream Stream, int Count = 0)
    {
        byte[] vBuffer = null;
        if (Count == 0)
        {
            Count = (int) (Stream.Length - Stream.Position);
        }
        else
        {
            Count = (int) Min(Count, Stream.Length - Stream.Position);
        }
        if (Count <= 0)
        {
            return;
        }
        SetLength(ref vBuffer, Count);
        try
        {
            Stream.Read(vBuffer, 0, Count);
            LoadKeyFromBuffer(vBuffer);
        }
        finally
        {
            ReleaseArray(ref vBuffer);
        }
    }

    /// <summary>
    /// The LoadKeyFromStreamPEM method loads a private key from the specified stream for
    /// the PEM-encoded certificates. If Count parameter is equal to 0 (default) all data from
    /// the current position to the end of the stream is read.
    /// <para>
    /// LoadKeyFromStreamPEM method can return values defined in the TSBPEMParsingResults enumerated
    /// type.
    /// </para>
    /// </summary>
    /// <param name="Stream">The stream from which to load the certificate.</param>
    /// <param name="PassPhrase">The pass phrase to use to read the encrypted private key.</param>
    /// <param name="Count">The number of bytes to read from stream.</param>
    public int LoadKeyFromStreamPEM(Stream Stream, string PassPhrase, int Count = 0)
    {
        byte[] vBuffer = null;
        if (Count == 0)
        {
            Count = (int) (Stream.Length - Stream.Position);
        }
        else
        {
            Count = (int) Min(Count, Stream.Length - Stream.Position);
        }
        SetLength(ref vBuffer, Count);
        Stream.Read(vBuffer, 0, Count);
        try
        {
            return LoadKeyFromBufferPEM(vBuffer, PassPhrase);
        }
        finally
        {
            ReleaseArray(ref vBuffer);
        }
    }

    /// <summary>
    /// The LoadFromStreamPEM method loads a certificate from the specified PEM-encoded stream. If 
    /// Count parameter is equal to 0 (default) all data from the current position to the end of the
    /// stream is read.
    /// <para>
    /// LoadFromStreamPEM method can return values defined in the TSBPEMParsingResults enumerated
    /// type.
    /// </para>
    /// </summary>
    /// <param name="Stream">The stream from which to load the certificate.</param>
    /// <param name="PassPhrase">The pass phrase to use to read the encrypted private key.</param>
    /// <param name="Count">The number of bytes to read from stream.</param>
    /// <returns>0 if no errors occures or appropriate value defined in the TSBPEMParsingResults enumerated type.</returns>
    public int LoadFromStreamPEM(Stream Stream, string PassPhrase, int Count = 0)
    {
        byte[] vBuffer = null;
        if (Count == 0)
        {
            Count = (int) (Stream.Length - Stream.Position);
        }
        else
        {
            Count = (int) Min(Count, Stream.Length - Stream.Position);
        }
        SetLength(ref vBuffer, Count);
        Stream.Read(vBuffer, 0, Count);
        try
        {
            return LoadFromBufferPEM(vBuffer, PassPhrase);
        }
        finally
        {
            ReleaseArray(ref vBuffer);
        }
    }

    /// <summary>
    /// The LoadFromStreamPFX method loads a certificate from the specified PFX stream. If Count 
    /// parameter is equal to 0 (default) all data from the current position to the end of the
    /// stream is read.
    /// <para>
    /// LoadFromStreamPFX method can return values defined in the TSBPrivateKeyResults or TSBException.PKCS12 
    /// enumerated types.
    /// </para>
    /// </summary>
    /// <param name="Stream">The stream from which to load the certificate.</param>
    /// <param name="Count">The number of bytes to read from stream.</param>
    /// <param name="Password">The password to decrypt with certificate private key with.</param>
    public int LoadFromStreamPFX(Stream Stream, string Password, int Count = 0)
    {
        int result = 0;
        byte[] vBuffer = null;
        if (Count == 0)
        {
            Count = (int) (Stream.Length - Stream.Position);
        }
        else
        {
            Count = (int)Min(Count, Stream.Length - Stream.Position);
        }
        SetLength(ref vBuffer, Count);
        Stream.Read(vBuffer, 0, Count);
        result = LoadFromBufferPFX(vBuffer, Password);
        ReleaseArray(ref vBuffer);
        return result;
    }
#if !SB_COMPACT_FRAMEWORK
    /// <summary>
    /// The <c>LoadFromStreamAuto</c> method loads a certificate from the specified stream.
    /// Format of the stream is detected automatically.
    /// </summary>
    /// <param name="Stream">The stream from which to load the certificate.</param>
    /// <param name="Count">The number of bytes to read from stream.</param>
    /// <param name="Password">The password to use to decrypt the private key protecting this certificate whose type is PFX or read the encrypted private key whose type is PEM.</param>
    /// <returns><c>0</c> If no errors occures or appropriate value defined in the 
    /// TSBPEMParsingResults or TSBException.PKCS12 enumerated types.</returns>
    public int LoadFromStreamAuto(Stream Stream, string Password, int Count)
    {
        byte[] vBuffer = null;
        if (Count == 0)
        {
            Count = (int) (Stream.Length - Stream.Position);
        }
        else
        {
            Count = (int) Min(Count, Stream.Length - Stream.Position);
        }
        SetLength(ref vBuffer, Count);
        Stream.Read(vBuffer, 0, vBuffer.Length);
        int result = LoadFromBufferAuto(vBuffer, 0, vBuffer.Length, Password);
        ReleaseArray(ref vBuffer);
        return result;
    }
#endif
#if !SB_COMPACT_FRAMEWORK
    /// <summary>
    /// The LoadKeyFromStreamAuto method loads a private key from the specified stream.
    /// Format of the stream is detected automatically.
    /// </summary>
    /// <param name="Stream">The stream from which to load the certificate.</param>
    /// <param name="Password">A reference to a string that contains the password to decrypt the encrypted key with.</param>
    /// <param name="Count">The number of bytes to read from the stream.</param>
    /// <returns><c>0</c> If no errors occurs or an appropriate result otherwise. For possible values, please refer
    /// to TSBPrivateKeyResults or TSBPEMParsingResults and TSBPKCS12MessageResults.</returns>
    public int LoadKeyFromStreamAuto(Stream Stream, string Password, int Count)
    {
        byte[] vBuffer = null;
        if (Count == 0)
        {
            Count = (int) (Stream.Length - Stream.Position);
        }
        else
        {
            Count = (int) Min(Count, Stream.Length - Stream.Position);
        }
        SetLength(ref vBuffer, Count);
        Stream.Read(vBuffer, 0, vBuffer.Length);
        int result = LoadKeyFromBufferAuto(vBuffer, 0, vBuffer.Length, Password);
        ReleaseArray(ref vBuffer);
        return result;
    }
#endif
    /// <summary>
    /// The LoadKeyFromStreamPVK method loads a PVK-encoded key from the specified stream. 
    /// If Count parameter is equal to 0 (default) all data from the current position to the end of the
    /// stream is read.
    /// </summary>
    /// <param name="Stream">The stream from which to load the certificate.</param>
    /// <param name="Password">The password to use to decrypt the encrypted key.</param>
    /// <param name="Count">The number of bytes to read from the stream.</param>
    /// <returns>0 if no errors occures or TSBPrivateKeyResults.klrEncryptedPrivateKeyInfo if the
    /// key is encrypted and no correct password is provided.</returns>
    public int LoadKeyFromStreamPVK(Stream Stream, string Password, int Count = 0)
    {
        byte[] vBuffer = null;
        if (Count == 0)
        {
            Count = (int) (Stream.Length - Stream.Position);
        }
        else
        {
            Count = (int) Min(Count, Stream.Length - Stream.Position);
        }
        SetLength(ref vBuffer, Count);
        Stream.Read(vBuffer, 0, Count);
        int result = LoadKeyFromBufferPVK(vBuffer, Password);
        ReleaseArray(ref vBuffer);
        return result;
    }

    /// <summary>
    /// The LoadFromStreamSPC method loads a single certificate from the specified SPC-formatted
    /// stream. If Count parameter is equal to 0 (default) all data from the current position to
    /// the end of the stream is read.
    /// </summary>
    /// <param name="Stream">The stream from which to load the certificate.</param>
    /// <param name="Count">The number of bytes to read from the stream.</param>
    /// <returns>0 if no errors occures or TSBPKCS7MessageResults.pmFormatError if the input stream is not in PKCS#7 format.</returns>
    public int LoadFromStreamSPC(Stream Stream, int Count = 0)
    {
        byte[] vBuffer = null;
        if (Count == 0)
        {
            Count = (int) (Stream.Length - Stream.Position);
        }
        else
        {
            Count = (int) Min((int) (Stream.Length - Stream.Position), Count);
        }
        SetLength(ref vBuffer, Count);
        try
        {
            Stream.Read(vBuffer, 0, vBuffer.Length);
            return LoadFromBufferSPC(vBuffer);
        }
        finally
        {
            ReleaseArray(ref vBuffer);
        }
    }
#if !SB_COMPACT_FRAMEWORK
    /// <summary>
    /// The LoadKeyFromStreamMS method loads a MSKeyBlob-encoded key from the specified stream. 
    /// If Count parameter is equal to 0 (default) all data from the current position to the end of the stream is read.
    /// </summary>
    /// <param name="Stream">The stream from which to load the key.</param>
    /// <param name="Count">The number of bytes to read from the stream.</param>
    /// <returns>0 if no errors occures or appropriate value defined in the TSBPrivateKeyResults</returns>
    public int LoadKeyFromStreamMS(Stream Stream, int Count = 0)
    {
        byte[] vBuffer = null;
        if (Count == 0)
        {
            Count = (int) (Stream.Length - Stream.Position);
        }
        SetLength(ref vBuffer, Count);
        Stream.Read(vBuffer, 0, Count);
        int result = LoadKeyFromBufferMS(vBuffer);
        ReleaseArray(ref vBuffer);
        return result;
    }
#endif
#if !SB_COMPACT_FRAMEWORK
    /// <summary>
    /// The LoadKeyFromStreamPKCS8 method loads a private key from the specified stream. 
    /// If Count parameter is equal to 0 (default) all data from the current position to the end of the 
    /// stream is read.
    /// </summary>
    /// <param name="Stream">The stream from which to read the key.</param>
    /// <param name="Password">A reference to a string that contains the password to decrypt the encrypted key with.</param>
    /// <param name="Count">The number of bytes to read from the stream.</param>
    /// <returns>0 if no errors occures or appropriate value defined in the TSBPEMParsingResults or TSBPrivateKeyResults enumerated types.</returns>
    public int LoadKeyFromStreamPKCS8(Stream Stream, string Password, int Count = 0)
    {
        TElPKCS8PrivateKey key = new TElPKCS8PrivateKey();
        int result;
        try
        {
            result = key.LoadFromStream(Stream, Password, Count);
            if (result != 0)
            {
                return result;
            }
            byte[] vKeyMaterial = key.KeyMaterial;
            LoadKeyFromBuffer(vKeyMaterial, 0, vKeyMaterial != null ? vKeyMaterial.Length : 0);
        }
        finally
        {
            object vKeyObject = key;
            FreeAndNil(ref vKeyObject);
        }
        return result;
    }
#endif

    public int LoadKeyFromStreamNET(Stream Stream, string Password, int Count = 0)
    {
        return ErrorNotSupported;
    }
    /// <summary>
    /// The <c>LoadFromFileAuto</c> method loads a certificate from the specified file.
    /// Format of the file is detected automatically.
    /// </summary>
    /// <param name="Filename">The name of the file to read certificate from.</param>
    /// <param name="Password">The password to use to decrypt the private key protecting this certificate whose type is PFX or read the encrypted private key whose type is PEM.</param>
    /// <returns><c>0</c> if no errors occures or appropriate value defined in the 
    /// TSBPEMParsingResults or TSBException.PKCS12 enumerated types.</returns>
    public int LoadFromFileAuto(String Filename, string Password)
    {
        FileStream FileStream = new FileStream(Filename, System.IO.FileMode.Open, System.IO.FileAccess.Read,
            System.IO.FileShare.Read);
        try
        {
            return LoadFromStreamAuto(FileStream, Password, 0);
        }
        finally
        {
            FileStream.Close();
            object vStreamObject = FileStream;
            FreeAndNil(ref vStreamObject);
        }
    }

    public int LoadKeyFromFileAuto(String Filename, string Password)
    {
        FileStream FileStream = new FileStream(Filename, System.IO.FileMode.Open, System.IO.FileAccess.Read,
            System.IO.FileShare.Read);
        try
        {
            return LoadKeyFromStreamAuto(FileStream, Password, 0);
        }
        finally
        {
            FileStream.Close();
            object vStreamObject = FileStream;
            FreeAndNil(ref vStreamObject);
        }
    }
    /// <summary>
    /// The SaveToBuffer method saves a certificate to the specified buffer.
    /// </summary>
    /// <param name="Buffer">Contains the reference to buffer in which to 
    /// save the certificate to.</param>
    /// <returns><c>true</c> if certificate has been saved successfully, 
    /// otherwise <c>false</c>.</returns>
    public bool SaveToBuffer(out byte[] Buffer)
    {
        Buffer = null;
        SetLength(ref Buffer, FAllSize);
        SBMove(FPData, 0, Buffer, 0, FAllSize);
        return true;
    }
    /// <summary>
    /// The SaveToBuffer method saves a certificate to the specified buffer.
    /// </summary>
    /// <param name="Buffer">Contains the reference to buffer in which to 
    /// save the certificate to.</param>
    /// <param name="Size">If the buffer supplied is not large enough, the method 
    /// returns <c>false</c> and <c>Size</c> gives the
    /// required minimum size.</param>
    /// <returns><c>true</c> if certificate has been saved successfully, 
    /// otherwise <c>false</c>.</returns>
    public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
    {
        bool result = true;
        if (Size < FAllSize)
        {
            Size = FAllSize;
            result = false;
        }
        else
        {
            Size = FAllSize;
            SBMove(FPData, 0, Buffer, 0, FAllSize);
        }
        return result;
    }
    /// <summary>
    /// The SaveKeyToBuffer method saves a certificate's private key to the specified buffer.
    /// </summary>
    /// <param name="Buffer">Receives the private key.</param>
    /// <returns>Returns <c>true</c> if key has been saved successfully, otherwise <c>false</c>.</returns>
    public bool SaveKeyToBuffer(out byte[] Buffer)
    {
        Buffer = null;
        int vSize = -1;
        return SaveKeyToBuffer(ref Buffer, ref vSize);
    }
    /// <summary>
    /// The SaveKeyToBuffer method saves a certificate's private key to the specified buffer.
    /// </summary>
    /// <param name="Buffer">The buffer to save the key to.</param>
    /// <param name="Size">If the buffer supplied is not large enough, the method 
    /// returns <c>false</c> and <c>Size</c> gives the required minimum
    /// size. Specify <i>-1</i> to save key to the buffer without checking its size.</param>
    /// <returns>Returns <c>true</c> if key has been saved successfully, otherwise <c>false</c>.</returns>
    public bool SaveKeyToBuffer(ref byte[] Buffer, ref int Size)
    {
        byte[] vBuffer = null;
        try
        {
            if (FKeyMaterial != null)
            {
                if (Size != -1)
                {
                    int vSize = 0;
                    bool result;
                    FKeyMaterial.StoreFormat = TSBKeyStoreFormat.ksfRaw;
                    FKeyMaterial.SaveSecret(ref vBuffer, 0, ref vSize);
                    if (vSize <= Size)
                    {
                        FKeyMaterial.SaveSecret(ref Buffer, 0, ref vSize);
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    Size = vSize;
                    return result;
                }
                else
                {
                    int vSize = 0;
                    FKeyMaterial.SaveSecret(ref Buffer, 0, ref vSize);
                    SetLength(ref Buffer, vSize);
                    FKeyMaterial.SaveSecret(ref Buffer, 0, ref vSize);
                    SetLength(ref Buffer, vSize);
                    Size = vSize;
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
        catch (Exception E)
        {
            if (DefaultExceptionHandler(E))
            {
                throw;
            }
            else
            {
                return false;
            }
        }
    }

    public bool SaveToBufferPEM(out byte[] Buffer, string PassPhrase)
    {
        Buffer = null;
        int vSize = -1;
        return SaveToBufferPEM(ref Buffer, ref vSize, PassPhrase);
    }

    public bool SaveToBufferPEM(ref byte[] Buffer, ref int Size, string PassPhrase)
    {
        byte[] vBuffer = null;
        int vBufferLength;
        bool encrypt;
        bool result;
        SetLength(ref vBuffer, FAllSize);
        vBufferLength = FAllSize;
        SaveToBuffer(ref vBuffer, ref vBufferLength);
        encrypt = !SBStrUtils.__Global.StringIsEmpty(PassPhrase);
        vBufferLength = Size;
        result = SBPEM.__Global.Encode(vBuffer, ref Buffer, ref vBufferLength, "CERTIFICATE", encrypt, PassPhrase);
        Size = vBufferLength;
        ReleaseArray(ref vBuffer);
        return result;
    }

    /// <summary>
    /// The SaveKeyToBufferPEM method saves a private key to the specified buffer in a
    /// PEM-encoded format. If no pass phrase is specified, unencrypted PEM structure
    /// is saved.
    /// </summary>
    /// <param name="Buffer">Contains the reference to buffer in which to 
    /// save the key to.</param>
    /// <param name="PassPhrase">The pass phrase to use to encrypt the private key. If no pass phrase is specified (or it is empty), unencrypted PEM structure is saved.</param>
    /// <returns><c>true</c> if private key has been saved successfully, 
    /// otherwise <c>false</c>.</returns>
    public bool SaveKeyToBufferPEM(out byte[] Buffer, string PassPhrase)
    {
        Buffer = null;
        byte[] vBuffer = null;
        int vBufferLength = 0;
        bool result = SaveKeyToBufferPEM(ref vBuffer, ref vBufferLength, PassPhrase);
        if (vBufferLength > 0)
        {
            SetLength(ref vBuffer, vBufferLength);
            result = SaveKeyToBufferPEM(ref vBuffer, ref vBufferLength, PassPhrase);
            if (result)
            {
                SetLength(ref vBuffer, vBufferLength);
                Buffer = vBuffer;
            }
        }
        return result;
    }
    /// <summary>
    /// The SaveKeyToBufferPEM method saves a private key to the specified buffer in a
    /// PEM-encoded format. If no pass phrase is specified, unencrypted PEM structure
    /// is saved.
    /// </summary>
    /// <param name="Buffer">Contains the reference to buffer in which to 
    /// save the key to.</param>
    /// <param name="Size">If the buffer supplied is not large enough, the method 
    /// returns <c>false</c> and <c>Size</c> gives the required minimum
    /// size.</param>
    /// <param name="PassPhrase">The pass phrase to use to encrypt the private key. If no pass phrase is specified (or it is empty), unencrypted PEM structure is saved.</param>
    /// <returns><c>true</c> if private key has been saved successfully, 
    /// otherwise <c>false</c>.</returns>
    public bool SaveKeyToBufferPEM(ref byte[] Buffer, ref int Size, string PassPhrase)
    {
        int vEncryptionAlgorithm;
        if (!SBStrUtils.__Global.StringIsEmpty(PassPhrase)) 
        {
            vEncryptionAlgorithm = EncryptionAlgorithm3DES;
        }
        else
        {
            vEncryptionAlgorithm = EncryptionAlgorithmIdentity;
        }
        return SaveKeyToBufferPEM(ref Buffer, ref Size, vEncryptionAlgorithm, TSBSymmetricCryptoMode.cmCBC, PassPhrase);
    }

    public bool SaveKeyToBufferPEM(ref byte[] Buffer, int EncryptionAlgorithm, 
        TSBSymmetricCryptoMode EncryptionMode, string PassPhrase)
    {
        byte[] vBuffer = null;
        int vBufferLength = 0;
        bool result = SaveKeyToBufferPEM(ref vBuffer, ref vBufferLength, EncryptionAlgorithm, EncryptionMode, PassPhrase);
        if (vBufferLength > 0)
        {
            SetLength(ref vBuffer, vBufferLength);
            result = SaveKeyToBufferPEM(ref vBuffer, ref vBufferLength, EncryptionAlgorithm, EncryptionMode, PassPhrase);
            if (result)
            {
                SetLength(ref vBuffer, vBufferLength);
                Buffer = vBuffer;
            }
        }
        return result;
    }


    public bool SaveKeyToBufferPEM(ref byte[] Buffer, ref int Size, int EncryptionAlgorithm, TSBSymmetricCryptoMode EncryptionMode, string PassPhrase)
    {
        byte[] vBuffer = null;
        int vBufferLength = 0;
        string vType;
        bool result;
        SetLength(ref vBuffer, 0);
        SaveKeyToBuffer(ref vBuffer, ref vBufferLength);
        SetLength(ref vBuffer, vBufferLength);
        SaveKeyToBuffer(ref vBuffer, ref vBufferLength);
        if (vBufferLength == 0)
        {
            Size = 0;
            return false;
        }
        vBufferLength = Size;
        if ((FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm == AlgorithmRSA) ||
            (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm == AlgorithmRSAPSS) ||
            (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm == AlgorithmRSAOAEP))
        {
            vType = "RSA PRIVATE KEY";
        }
        else
            if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm == AlgorithmDSA)
            {
                vType = "DSA PRIVATE KEY";
            }
            else
                if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm == AlgorithmDH)
                {
                    vType = "DH PRIVATE KEY";
                }
                else
                    if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm == AlgorithmEC)
                    {
                        vType = "EC PRIVATE KEY";
                    }
                    else
                    {
                        vType = "PRIVATE KEY";
                    }
        result = SBPEM.__Global.EncodeEx(vBuffer, ref Buffer, ref vBufferLength, vType, EncryptionAlgorithm, EncryptionMode, PassPhrase);
        Size = vBufferLength;
        return result;
    }
    /// <summary>
    /// The <c>SaveToBufferPFX</c> method saves a certificate to the specified buffer 
    /// having the address passed.
    /// </summary>
    /// <param name="Buffer">Contains the reference to the buffer in which to store the certificate.</param>
    /// <param name="Password">Specify the password to encrypt the private key. If empty password is
    /// provided stream will be unprotected.</param>
    /// <param name="KeyEncryptionAlgorithm">The algorithm used to encrypt the private key. Please refer to
    /// the TSBKeyCrypt enumerated type.</param>
    /// <param name="CertEncryptionAlgorithm">The algorithm used to encrypt the certificate.</param>
    /// <returns><c>0</c> is no errors occures or appropriate value defined in the TSBPrivateKeyResults or TSBException.PKCS12.</returns>
    public int SaveToBufferPFX(out byte[] Buffer, string Password, int KeyEncryptionAlgorithm,
        int CertEncryptionAlgorithm)
    {
        int result = 0;
        int vBufferSize = 0;
        Buffer = null;
        SetLength(ref Buffer, 4096);
        result = SaveToBufferPFX(ref Buffer, ref vBufferSize, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm);
        if (result == ErrorPFXInsufficientBuffer)
        {
            SetLength(ref Buffer, vBufferSize);
            result = SaveToBufferPFX(ref Buffer, ref vBufferSize, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm);
        }
        else
            if (result == 0)
            {
                SetLength(ref Buffer, vBufferSize);
            }
        return result;
    }
    /// <summary>
    /// The <c>SaveToBufferPFX</c> method saves a certificate to the specified buffer 
    /// having the address passed.
    /// </summary>
    /// <param name="Buffer">Contains the reference to the buffer in which to store the certificate.</param>
    /// <param name="Size">Size of the buffer to use to store the file.
    /// <c>Size</c> gives the required minimum buffer size.</param>
    /// <param name="Password">Specify the password to encrypt the private key. If empty password is
    /// provided stream will be unprotected.</param>
    /// <param name="KeyEncryptionAlgorithm">The algorithm used to encrypt the private key. Please refer to
    /// the TSBKeyCrypt enumerated type.</param>
    /// <param name="CertEncryptionAlgorithm">The algorithm used to encrypt the certificate.</param>
    /// <returns><c>0</c> is no errors occures or appropriate value defined in the TSBPrivateKeyResults or TSBException.PKCS12.</returns>
    public int SaveToBufferPFX(ref byte[] Buffer, ref int Size, string Password, int KeyEncryptionAlgorithm,
        int CertEncryptionAlgorithm)
    {
        FKeyMaterial.StoreFormat = TSBKeyStoreFormat.ksfRaw;
        TElPKCS12Message message = new TElPKCS12Message();
        message.Iterations = 2048;
        message.KeyEncryptionAlgorithm = KeyEncryptionAlgorithm;
        message.CertEncryptionAlgorithm = CertEncryptionAlgorithm;
        message.CryptoProviderManager = FCryptoProviderManager;
        message.Password = Password;
        try
        {
            message.Certificates.Add(this, true);
            return message.SaveToBuffer(ref Buffer, ref Size);
        }
        finally
        {
            object vMessageObject = message;
            FreeAndNil(ref vMessageObject);
        }
    }
    /// <summary>
    /// The <c>SaveToBufferPFX</c> method saves a certificate to the specified buffer 
    /// having the address passed.
    /// </summary>
    /// <param name="Buffer">Contains the reference to the buffer in which to store the certificate.</param>
    /// <param name="StartIndex">Start index in buffer to put data from specified position.</param>
    /// <param name="Size">Size of the buffer to use to store the file.
    /// <c>Size</c> gives the required minimum buffer size.</param>
    /// <param name="Password">Specify the password to encrypt the private key. If empty password is
    /// provided stream will be unprotected.</param>
    /// <returns><c>0</c> is no errors occures or appropriate value defined in the TSBPrivateKeyResults or TSBException.PKCS12.</returns>
    public int SaveToBufferPFX(ref byte[] Buffer, int StartIndex, ref int Size, string Password)
    {
        byte[] vTempBuffer;
        int result = SaveToBufferPFX(out vTempBuffer, Password,
            PFXKeyEncryptionAlgorithm, PFXCertEncryptionAlgorithm
            );
        if (result == 0)
        {
            int vTempLength = vTempBuffer != null ? vTempBuffer.Length : 0;
            if (vTempLength > Size)
            {
                Size = vTempLength;
                result = ErrorPFXInsufficientBuffer;
            }
            else
            {
                Size = vTempLength;
                SBMove(vTempBuffer, 0, Buffer, StartIndex, Size);
            }
        }
        ReleaseArray(ref vTempBuffer);
        return result;
    }
    /// <summary>
    /// The SaveToBufferSPC method saves a certificate to the specified SPC format buffer.
    /// </summary>
    /// <param name="Buffer">Contains the reference to buffer in which to save the certificate.</param>
    /// <returns>0 is no errors occures or appropriate value defined in the TSBPrivateKeyResults or 
    /// TSBPKCS7MessageResults</returns>
    public int SaveToBufferSPC(out byte[] Buffer)
    {
        int vSize = 0;
        int result;
        Buffer = null;
        SaveToBufferSPC(ref Buffer, ref vSize);
        SetLength(ref Buffer, vSize);
        result = SaveToBufferSPC(ref Buffer, ref vSize);
        SetLength(ref Buffer, vSize);
        return result;
    }

    /// <summary>
    /// The SaveToBufferSPC method saves a certificate to the specified SPC format buffer.
    /// </summary>
    /// <param name="Buffer">Contains the reference to buffer in which to save 
    /// the certificate.</param>
    /// <param name="Size">If the buffer supplied is not large enough, the method 
    /// returns an error code and <c>Size</c> gives the required minimum
    /// size.</param>
    /// <returns><i>0</i> if no errors have occured and an error code
    /// if the buffer is too small to hold the certificate.</returns>
    public int SaveToBufferSPC(ref byte[] Buffer, ref int Size)
    {
        TElPKCS7Message message = new TElPKCS7Message();
        try
        {
            message.ContentType = TSBPKCS7ContentType.ctSignedData;
            message.SignedData.Version = 1;
            message.SignedData.Certificates.Add(this, true);
            if (message.SaveToBuffer(ref Buffer, ref Size))
            {
                return 0;
            }
            else
            {
                return ErrorInsufficientBuffer;
            }
        }
        finally
        {
            object vMessageObject = message;
            FreeAndNil(ref vMessageObject);
        }
    }

    /// <summary>
    /// The SaveKeyToBufferMS method saves a certificate's private key to the specified 
    /// MSKeyBlob-format buffer.
    /// </summary>
    /// <param name="Buffer">Receives the private key.</param>
    /// <returns><i>0</i> in success, otherwise an appropriate value defined in the
    /// TSBPrivateKeyResults enumerated type.</returns>
    public int SaveKeyToBufferMS(out byte[] Buffer)
    {
        Buffer = null;
        int vSize = -1;
        return SaveKeyToBufferMS(ref Buffer, ref vSize);
    }

    /// <summary>
    /// The SaveKeyToBufferMS method saves a certificate's private key to the specified 
    /// MSKeyBlob-format buffer.
    /// </summary>
    /// <param name="Buffer">The buffer to save the private key to.</param>
    /// <param name="Size">If the buffer supplied is not large enough, the method 
    /// returns an error code and <c>Size</c> gives the
    /// required minimum size.</param>
    /// <returns><i>0</i> in success, otherwise an appropriate value defined in the
    /// TSBPrivateKeyResults enumerated type.</returns>
    public int SaveKeyToBufferMS(ref byte[] Buffer, ref int Size)
    {
        byte[] vBuffer = null;
        try
        {
            if (!SaveKeyToBuffer(out vBuffer))
            {
                return ErrorMSKeyNotLoaded;
            }
            int vSize = Size;
            bool vResult;
            if (PublicKeyAlgorithm == AlgorithmRSA)
            {
                vResult = SBMSKeyBlob.__Global.WriteMSKeyBlob(vBuffer, ref Buffer, ref Size, KeyBlobTypeRSA);
            }
            else
                if (PublicKeyAlgorithm == AlgorithmDSA)
                {
                    vResult = SBMSKeyBlob.__Global.WriteMSKeyBlob(vBuffer, ref Buffer, ref Size, KeyBlobTypeDSA);
                }
                else
                {
                    return ErrorMSUnsupportedAlgorithm;
                }
            if (vResult)
            {
                return 0;
            }
            else
            {
                if (vSize < Size)
                {
                    return ErrorMSInsufficientBuffer;
                }
                else
                {
                    return ErrorMSInvalidKeyFormat;
                }
            }
        }
        finally
        {
            ReleaseArray(ref vBuffer);
        }
    }
#if !SB_COMPACT_FRAMEWORK
    public int SaveKeyToBufferNET(out byte[] Buffer)
    {
        Buffer = null;
        return ErrorNotSupported;
    }

    public int SaveKeyToBufferNET(ref byte[] Buffer, ref int Size)
    {
        return ErrorNotSupported;
    }
#endif
    /// <summary>
    /// The SaveKeyToBufferPVK method saves a certificate's private key to the specified 
    /// PVK-format buffer.
    /// </summary>
    /// <param name="Buffer">Receives the private key.</param>
    /// <param name="Password">Password to encrypt the key with. With an empty password
    /// no encryption is used - only plain text private key will be saved.</param>
    /// <param name="UseStrongEncryption">If <c>true</c>, a strong encryption key is derived
    /// from the password, otherwise a weak one. The default value is <c>true</c>.</param>
    /// <returns><i>0</i> in success, otherwise an appropriate value
    /// defined in the TSBPrivateKeyResults enumerated type.</returns>
    public int SaveKeyToBufferPVK(out byte[] Buffer, string Password, bool UseStrongEncryption = true)
    {
        int vSize = 0;
        int result;
        Buffer = null;
        SaveKeyToBufferPVK(ref Buffer, ref vSize, Password, UseStrongEncryption);
        SetLength(ref Buffer, vSize);
        result = SaveKeyToBufferPVK(ref Buffer, ref vSize, Password, UseStrongEncryption);
        SetLength(ref Buffer, vSize);
        return result;
    }

    /// <summary>
    /// The SaveKeyToBufferPVK method saves a certificate's private key to the specified 
    /// PVK-format buffer.
    /// </summary>
    /// <param name="Buffer">The buffer to save the private key to.</param>
    /// <param name="Size">If the buffer supplied is not large enough, the method 
    /// returns an error code and <c>Size</c> gives the
    /// required minimum size.</param>
    /// <param name="Password">Password to encrypt the key with. With an empty password
    /// no encryption is used - only plain text private key will be saved.</param>
    /// <param name="UseStrongEncryption">If <c>true</c>, a strong encryption key is derived
    /// from the password, otherwise a weak one. The default value is <c>true</c>.</param>
    /// <returns><i>0</i> in success, otherwise an appropriate value
    /// defined in the TSBPrivateKeyResults enumerated type.</returns>
    public unsafe int SaveKeyToBufferPVK(ref byte[] Buffer, ref int Size, string Password, bool UseStrongEncryption = true)
    {
        byte[] vKeyBuffer = null;
        byte[] vBuffer = null;
        byte[] vSalt = null;
        byte[] vKey = null;
        int vKeyBufferSize = 0;
        SaveKeyToBuffer(ref vKeyBuffer, ref vKeyBufferSize);
        if ((vKeyBufferSize == 0) || (!PrivateKeyExists))
        {
            return ErrorKeyNotLoaded;
        }

        SetLength(ref vKeyBuffer, vKeyBufferSize);
        if (!SaveKeyToBuffer(ref vKeyBuffer, ref vKeyBufferSize))
        {
            return ErrorKeyNotLoaded;
        }
        SetLength(ref vKeyBuffer, vKeyBufferSize);
        byte keyType;
        if (PublicKeyAlgorithm == AlgorithmRSA)
        {
            keyType = KeyBlobTypeRSA;
        }
        else
            if (PublicKeyAlgorithm == AlgorithmDSA)
            {
                keyType = KeyBlobTypeDSA;
            }
            else
            {
                return ErrorUnsupportedAlgorithm;
            }

        int vLength = 0;
        SBMSKeyBlob.__Global.WriteMSKeyBlob(vKeyBuffer, ref vBuffer, ref vLength, keyType);
        SetLength(ref vBuffer, vLength);
        if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(vKeyBuffer, ref vBuffer, ref vLength, keyType))
        {
            return ErrorInvalidKeyFormat;
        }
        if (vLength < 8)
        {
            return ErrorInternal;
        }
        TPVKHeader vHeader;
        if ((Password != null ? Password.Length : 0) > 0)
        {
            if (Size < (vLength + 16 + sizeof(TPVKHeader)))
            {
                Size = (vLength + 16 + sizeof(TPVKHeader));
                return ErrorInsufficientBuffer;
            }

            vSalt = GenerateSalt();
            vKey = __Global.PVK_DeriveKey(BytesOfString(Password), vSalt, !UseStrongEncryption);

            SetLength(ref vKeyBuffer, vLength - 8);
            SBMove(vBuffer, 8, vKeyBuffer, 0, vKeyBuffer.Length);
            
            Encrypt5ByteKey(vKey, ref vKeyBuffer);
            
            SBMove(vKeyBuffer, 0, vBuffer, 8, vLength - 8);

            vHeader.encrypted = 1;
            vHeader.saltlen = 16;
        }
        else
        {
            if (Size < (vLength + sizeof(TPVKHeader)))
            {
                Size = (vLength + sizeof(TPVKHeader));
                return ErrorInsufficientBuffer;
            }
            vHeader.encrypted = 0;
            vHeader.saltlen = 0;
        }

        vHeader.magic = PVKMagic;
        vHeader.reserved = 0;
        if (keyType == KeyBlobTypeRSA)
        {
            vHeader.keytype = PVKKeyTypeExchange;
        }
        else
        {
            vHeader.keytype = PVKKeyTypeSignature;
        }
        vHeader.keylen = (uint) vLength;
        SBMove(__Global.PVKHeaderToByteArray(vHeader), 0, Buffer, 0, sizeof(TPVKHeader));
        SBMove(vSalt, 0, Buffer, sizeof(TPVKHeader), (int) vHeader.saltlen);
        SBMove(vBuffer, 0, Buffer, sizeof(TPVKHeader) + (int) vHeader.saltlen, vLength);
        Size = sizeof(TPVKHeader) + (int) vHeader.saltlen + vLength;
        return 0;
    }

    /// <summary>
    /// The SaveKeyToBufferPKCS8 method saves a certificate's private key to the specified 
    /// PKCS #8-format buffer.
    /// </summary>
    /// <param name="Buffer">Receives the private key.</param>
    /// <param name="Password">The password to encrypt the private key with.</param>
    /// <returns><i>0</i> in success, otherwise an appropriate value
    /// defined in the TSBPrivateKeyResults or TSBAlgorithmIdentifierResults enumerated type.</returns>
    public int SaveKeyToBufferPKCS8(out byte[] Buffer, string Password)
    {
        int vSize = 0;
        int result;
        Buffer = null;
        SaveKeyToBufferPKCS8(ref Buffer, ref vSize, Password);
        SetLength(ref Buffer, vSize);
        result = SaveKeyToBufferPKCS8(ref Buffer, ref vSize, Password);
        SetLength(ref Buffer, vSize);
        return result;
    }

    public int SaveKeyToBufferPKCS8(ref byte[] Buffer, ref int Size, string Password)
    {
        byte[] vBuffer = null;
        int vBufferSize = 0;
        TElPKCS8PrivateKey vKey = new TElPKCS8PrivateKey();
        int result;
        try
        {
            vBufferSize = 0;
            SaveKeyToBuffer(ref vBuffer, ref vBufferSize);
            SetLength(ref vBuffer, vBufferSize);
            SaveKeyToBuffer(ref vBuffer, ref vBufferSize);
            SetLength(ref vBuffer, vBufferSize);
            vKey.KeyAlgorithm = PublicKeyAlgorithmIdentifier.AlgorithmOID;
            vKey.KeyMaterial = vBuffer;
            result = vKey.SaveToBuffer(Buffer, 0, ref Size, Password, false);
            ReleaseArray(ref vBuffer);
        }
        finally
        {
            object vKeyObject = vKey;
            FreeAndNil(ref vKeyObject);
        }
        return result;
    }
#if !SB_COMPACT_FRAMEWORK
    /// <summary>
    /// The SaveKeyValueToBuffer method saves a certificate's private key value to the 
    /// specified buffer.
    /// </summary>
    /// <param name="Buffer">The buffer to save the key value to.</param>
    /// <returns><c>true</c> if the value has been saved successfully, otherwise <c>false</c>.</returns>
    public bool SaveKeyValueToBuffer(out byte[] Buffer)
    {
        int vSize = 0;
        Buffer = null;
        SetLength(ref Buffer, 4096);
        bool result = SaveKeyValueToBuffer(ref Buffer, ref vSize);
        if (!result)
        {
            SetLength(ref Buffer, vSize);
            result = SaveKeyValueToBuffer(ref Buffer, ref vSize);
        }
        else
            if (result)
            {
                SetLength(ref Buffer, vSize);
            }
        return result;
    }
#endif
#if !SB_COMPACT_FRAMEWORK
    /// <summary>
    /// The SaveKeyValueToBuffer method saves a certificate's private key value to the 
    /// specified buffer.
    /// </summary>
    /// <param name="Buffer">The buffer to save the key value to.</param>
    /// <param name="Size">Specifies / takes the size of the buffer.</param>
    /// <returns><c>true</c> if the value has been saved successfully, otherwise <c>false</c>.</returns>
    public bool SaveKeyValueToBuffer(ref byte[] Buffer, ref int Size)
    {
        byte[] vValue = null;
        if (FKeyMaterial == null)
        {
            return false;
        }

        SetLength(ref vValue, 0);
        switch (PublicKeyAlgorithm)
        {
            case AlgorithmRSA:
                vValue = ((TElRSAKeyMaterial) FKeyMaterial).PrivateExponent;
                break;
            case AlgorithmDSA:
                vValue = ((TElDSAKeyMaterial) FKeyMaterial).X;
                break;
            case AlgorithmDH:
                vValue = ((TElDHKeyMaterial) FKeyMaterial).X;
                break;
            case AlgorithmEC:
                vValue = ((TElECKeyMaterial) FKeyMaterial).D;
                break;
            case AlgorithmGOST94:
                vValue = ChangeByteOrder(((TElGOST94KeyMaterial) FKeyMaterial).X);
                break;
            case AlgorithmGOST2001:
                vValue = ChangeByteOrder(((TElGOST2001KeyMaterial) FKeyMaterial).D);
                break;
            default:
                vValue = EmptyArray();
                break;
        }
        int vValueLength = vValue != null ? vValue.Length : 0;
        if (Size >= vValueLength)
        {
            Size = vValueLength;
            SBMove(vValue, 0, Buffer, 0, Size);
            return true;
        }
        else
        {
            Size = vValueLength;
            return false;
        }
    }
#endif
    /// <summary>
    /// The SaveToStream method saves a certificate to the specified stream.
    /// </summary>
    /// <param name="Stream">The stream to which to write certificate.</param>
    public void SaveToStream(Stream Stream)
    {
        byte[] vBuffer = null;

        int vBufferSize = 0;
        SaveToBuffer(ref vBuffer, ref vBufferSize);
        SetLength(ref vBuffer, vBufferSize);
        SaveToBuffer(ref vBuffer, ref vBufferSize);
        Stream.Write(vBuffer, 0, vBufferSize);
    }
    /// <summary>
    /// The SaveKeyToStream method saves a certificate's private key to the specified 
    /// stream.
    /// </summary>
    /// <param name="Stream">The stream to which to write private key.</param>
    public void SaveKeyToStream(Stream Stream)
    {
        byte[] vBuffer = null;

        int vBufferSize = 0;
        SetLength(ref vBuffer, vBufferSize);
        SaveKeyToBuffer(ref vBuffer, ref vBufferSize);
        SetLength(ref vBuffer, vBufferSize);
        SaveKeyToBuffer(ref vBuffer, ref vBufferSize);
        Stream.Write(vBuffer, 0, vBufferSize);
        ReleaseArray(ref vBuffer);
    }
    /// <summary>
    /// The SaveToStreamPEM method saves a certificate to the specified 
    /// stream in PEM format.
    /// </summary>
    /// <param name="Stream">The stream to which to write certificate.</param>
    /// <param name="PassPhrase">The pass phrase to use to encrypt the PEM data. If no pass phrase is specified (or it is empty), unencrypted PEM structure is saved.</param>
    public void SaveToStreamPEM(Stream Stream, string PassPhrase)
    {
        byte[] vBuffer = null;

        SetLength(ref vBuffer, FAllSize * 4);
        int vBufferSize = vBuffer != null ? vBuffer.Length : 0;
        SaveToBufferPEM(ref vBuffer, ref vBufferSize, PassPhrase);
        Stream.Write(vBuffer, 0, vBufferSize);
        ReleaseArray(ref vBuffer);
    }
    /// <summary>
    /// The SaveKeyToStreamPEM method saves a certificate's private key to the specified 
    /// stream in a PEM-encoded format.
    /// </summary>
    /// <param name="Stream">The stream to which to write private key.</param>
    /// <param name="PassPhrase">The pass phrase to use to encrypt the private key. </param>
    public void SaveKeyToStreamPEM(Stream Stream, string PassPhrase)
    {
        byte[] vBuffer = null;

        int vBufferSize = 0;
        SetLength(ref vBuffer, vBufferSize);
        SaveKeyToBufferPEM(ref vBuffer, ref vBufferSize, PassPhrase);
        SetLength(ref vBuffer, vBufferSize);
        SaveKeyToBufferPEM(ref vBuffer, ref vBufferSize, PassPhrase);
        Stream.Write(vBuffer, 0, vBufferSize);
        ReleaseArray(ref vBuffer);
    }
    /// <summary>
    /// The SaveKeyToStreamPEM method saves a certificate's private key to the specified 
    /// stream in a PEM-encoded format.
    /// </summary>
    /// <param name="Stream">The stream to which to write private key.</param>
    /// <param name="EncryptionAlgorithm">Specifies the algorithm to encrypt the private key with. If
    /// PassPhrase parameter is empty, EncryptionAlgorithm is ignored.</param>
    /// <param name="EncryptionMode">Specifies mode in which the encryption algorithm is supposed to be used.
    /// If PassPhrase parameter is empty, EncryptionMode is ignored.</param>
    /// <param name="PassPhrase">The pass phrase to use to encrypt the private key. If no pass phrase is specified (or it is empty), unencrypted PEM structure is saved.</param>
    public void SaveKeyToStreamPEM(Stream Stream, int EncryptionAlgorithm, TSBSymmetricCryptoMode EncryptionMode,
        string PassPhrase)
    {
        byte[] vBuffer = null;

        int vBufferSize = 0;
        SetLength(ref vBuffer, vBufferSize);
        SaveKeyToBufferPEM(ref vBuffer, ref vBufferSize, EncryptionAlgorithm, EncryptionMode, PassPhrase);
        SetLength(ref vBuffer, vBufferSize);
        SaveKeyToBufferPEM(ref vBuffer, ref vBufferSize, EncryptionAlgorithm, EncryptionMode, PassPhrase);
        Stream.Write(vBuffer, 0, vBufferSize);
        ReleaseArray(ref vBuffer);
    }
}
}

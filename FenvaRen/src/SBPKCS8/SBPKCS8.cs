using System;
using System.IO;
using System.Runtime.InteropServices;

using SBUtils;
using SBASN1Tree;
using SBPKCS5;
using SBRC4;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBMD.__Global;

namespace SBPKCS8
{
	/// <summary>
	/// <para>A class representing the PKCS#8 PrivateKeyInfo.</para>
	/// </summary>
    [ComVisible(true)]
	public class TElPKCS8PrivateKeyInfo : TSBDisposableBase
	{
        private const byte SB_ASN1_SEQUENCE = 0x30;
        private const byte SB_ASN1_INTEGER = 0x02;
        private const byte SB_ASN1_OCTETSTRING = 0x04;

        private const int ERROR_INVALID_ASN_DATA = 8961;
        private const int ERROR_INVALID_FORMAT = 8962;
        private const int ERROR_INVALID_VERSION = 8965;

        protected internal byte[] FPrivateKeyAlgorithm; // Property: PrivateKeyAlgorithm
        protected internal byte[] FPrivateKeyAlgorithmParams; // Property: PrivateKeyAlgorithmParams
        protected internal byte[] FPrivateKey; // Property: PrivateKey

        protected internal void SetPrivateKeyAlgorithm(byte[] V) 
        {
            FPrivateKeyAlgorithm = CloneArray(V);
        }

        protected internal void SetPrivateKeyAlgorithmParams(byte[] V) 
        {
            FPrivateKeyAlgorithmParams = CloneArray(V);
        }

        protected internal void SetPrivateKey(byte[] V) 
        {
            FPrivateKey = CloneArray(V);
        }

        protected internal void Clear()
        {
			SetLength(ref FPrivateKeyAlgorithm, 0);
			SetLength(ref FPrivateKeyAlgorithmParams, 0);
			SetLength(ref FPrivateKey, 0);
        }
		
		public TElPKCS8PrivateKeyInfo()
		{
		}

		public override void Destroy()
		{			
			ReleaseArrays(ref this.FPrivateKeyAlgorithm, ref this.FPrivateKeyAlgorithmParams, 
				ref this.FPrivateKey);
			base.Destroy();
		}

        /// <summary>
        /// Loads a <see cref="TElPKCS8PrivateKeyInfo"/> object from a buffer.
        /// </summary>
        /// <param name="Buffer">A buffer to load the object from.</param>
        /// <param name="StartIndex">Zero-based start position for the data in the buffer.</param>
        /// <param name="Count">The number of bytes to read starting from <paramref name="StartIndex"/>.</param>
        /// <returns>
        ///   <para>0, if the object is successfully loaded.</para>
        ///   <para>If an error occurs, an error code is returned.</para>
        /// </returns>
        public int LoadFromBuffer(byte[] Buffer, int StartIndex, int Count)
        {
            int result = 0;
            CheckLicenseKey();

            Clear();

            TElASN1ConstrainedTag MainSequence = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (!MainSequence.LoadFromBuffer(Buffer, StartIndex, Count))
                {
                    result = ERROR_INVALID_ASN_DATA;
                    return result;
                }

                if (MainSequence.Count != 1 || !MainSequence.GetField(0).IsConstrained || MainSequence.GetField(0).TagId != (int)SB_ASN1_SEQUENCE)
                {				
                    result = ERROR_INVALID_FORMAT;
                    return result;
                }

                TElASN1ConstrainedTag Body = (TElASN1ConstrainedTag)MainSequence.GetField(0);

                if (Body.Count < 3 || Body.Count > 4)
                {
                    result = ERROR_INVALID_FORMAT;
                    return result;
                }

                /* Version */
                if (Body.GetField(0).IsConstrained || Body.GetField(0).TagId != (int)SB_ASN1_INTEGER)
                {
                    result = ERROR_INVALID_FORMAT;
                    return result;
                }

                byte[] buf = ((TElASN1SimpleTag)Body.GetField(0)).Content;
                
                if ((buf != null ? buf.Length : 0) != 1 || buf[0] != 0)
                {
                    result = ERROR_INVALID_VERSION;
                    return result;
                }

                /* PrivateKeyAlgorithm */
                result = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Body.GetField(1),
                    ref FPrivateKeyAlgorithm, ref FPrivateKeyAlgorithmParams, false);
                if (result != 0)
                    return result;

                if (Body.GetField(2).IsConstrained || Body.GetField(2).TagId != (int)SB_ASN1_OCTETSTRING)
                {
                    result = ERROR_INVALID_FORMAT;
                    return result;
                }

                FPrivateKey = ((TElASN1SimpleTag)Body.GetField(2)).Content;
            }
            finally
            {
                object SequenceObj = MainSequence;
                FreeAndNil(ref SequenceObj);
            }

            return result;
        }
		/// <summary>
		/// Saves a <see cref="TElPKCS8PrivateKeyInfo"/> object to a buffer.
		/// </summary>
		/// <param name="Buffer">A buffer to save the object to.</param>
		/// <param name="StartIndex">Zero-based index of the position in the buffer.</param>
		/// <param name="Count">
		/// <para>The maximal number of bytes that may be saved to the buffer.</para>
		/// <para>If the function succeeds, the value of this parameter is set to the number of bytes actually written to the buffer.</para>
		/// </param>
		/// <returns>
		///   <b>True</b> if the object is saved successfully.
		///   <para>If an error occurs, <b>False</b> is returned.</para>
		/// </returns>
		public bool SaveToBuffer(byte [] Buffer, int StartIndex, ref int Count)
		{
			bool result;
			byte [] buf = null;

			CheckLicenseKey();

			TElASN1ConstrainedTag MainSequence = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                MainSequence.TagId = (int)SB_ASN1_SEQUENCE;

                TElASN1SimpleTag Body = (TElASN1SimpleTag)MainSequence.GetField(MainSequence
                                                                                                    .AddField(false));
                Body.TagId = SB_ASN1_INTEGER;
                Body.Content = GetByteArrayFromByte((byte)0);

                TElASN1ConstrainedTag AlgIdDom = (TElASN1ConstrainedTag)MainSequence.GetField(MainSequence.AddField(true));
                SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(AlgIdDom, FPrivateKeyAlgorithm, FPrivateKeyAlgorithmParams, 0, true);

                Body = (TElASN1SimpleTag)MainSequence.GetField(MainSequence.AddField(false));
                
                Body.TagId = SB_ASN1_OCTETSTRING;
                Body.Content = FPrivateKey;

                int len = 0;

                MainSequence.SaveToBuffer(ref buf, ref len);

                if (len > Count)
                {
                    result = false;
                }
                else
                {
                    SetLength(ref buf, len);
                    
                    MainSequence.SaveToBuffer(ref buf, ref len);

                    SBMove(buf, 0, Buffer, StartIndex, len);

                    result = true;
                }

                ReleaseArray(ref buf);
                Count = len;
			}
			finally
			{
				object SequenceObj = MainSequence;
				FreeAndNil(ref SequenceObj);
			}

			return result;
		}

        /// <summary>
        /// Loads the PrivateKeyInfo data from a stream.
        /// </summary>
        /// <param name="Stream">A stream to load the data from.</param>
        /// <param name="Count">The number of bytes to read (if 0 - all remaining data will be loaded).</param>
        /// <returns>
        ///   <para>0, if the object is successfully loaded.</para>
        ///   <para>An error code, if an error occurs.</para>
        /// </returns>
        public int LoadFromStream(Stream Stream, int Count = 0)
        {
            int result;

            byte[] Buf = null;
            if (Count == 0)
                Count = (int)(Stream.Length - Stream.Position);
            SetLength(ref Buf, Count);

            if (Count > 0)
            {
                int Read = SBStreams.__Global.StreamRead(Stream, ref Buf, 0, Count);
                result = LoadFromBuffer(Buf, 0, Read);
                ReleaseArray(ref Buf);
            }
            else
                result = ERROR_INVALID_FORMAT;

            return result;
        }
		
		/// <summary>
		/// Saves a <see cref="TElPKCS8PrivateKeyInfo"/> object to a stream.
		/// </summary>
		/// <param name="Stream">A stream to save the object to.</param>
		/// <returns>
		///   <b>True</b> if the object is saved successfully.
		///   <para>If an error occurs, <b>False</b> is returned.</para>
		/// </returns>
		public bool SaveToStream(Stream Stream)
		{
			bool result;

			byte [] buf = null;
			int sz = 0;
			SaveToBuffer(buf, 0, ref sz);
			SetLength(ref buf, sz);			
			result = SaveToBuffer(buf, 0, ref sz);

			if (!result)
				return result;

			Stream.Write(buf, 0, sz);

			ReleaseArray(ref buf);
			return result;
		}

		/// <summary>
		/// Holds the private key algorithm identifier.
		/// </summary>
		public byte [] PrivateKeyAlgorithm
		{
            set { SetPrivateKeyAlgorithm(value); }
            get {return FPrivateKeyAlgorithm;}       
		}


		/// <summary>
		/// Holds the private key algorithm parameters.
		/// </summary>
		public byte [] PrivateKeyAlgorithmParams
		{
            set { SetPrivateKeyAlgorithmParams(value); }
            get { return FPrivateKeyAlgorithmParams; }  
		}


		/// <summary>
		/// Holds the private key itself.
		/// </summary>
		public byte [] PrivateKey
		{
            set { SetPrivateKey(value); }
            get { return FPrivateKey; }  
		}
	}

	
	/// <summary>
	/// <para>A class representing the private key storage, described in the PKCS#8 specification.</para>
	/// <para>This class works directly with PKCS#8 and can also use PKCS#5 encryption.</para>
	/// </summary>
    [ComVisible(true)]
	public class TElPKCS8PrivateKey : TSBDisposableBase
	{
		private const int ERROR_OK = 0;
		private const int ERROR_PEM_INVALID_FORMAT = 7425;
		private const int ERROR_INVALID_ASN_DATA = 8961;
		private const int ERROR_INVALID_FORMAT = 8962;
		private const int ERROR_UNSUPPORTED_ALGORITHM = 8963;
		private const int ERROR_INVALID_PASSWORD = 8964;
		private const int ERROR_INVALID_PARAMETER = 8966;
		private const int ERROR_UNKNOWN = 8967;
		private const int ERROR_BUFFER_TOO_SMALL = 8968;

		private const int ALGORITHM_RC4 = 28673;
		private const int DEFAULT_SYMMETRIC_ALGORITHM = 28682;
		private const int ALGORITHM_HASH_MD5 = 28929;

		private TElPKCS8PrivateKeyInfo FKeyInfo;
		private TElPKCS8EncryptedPrivateKeyInfo FEncryptedKeyInfo;
		
		private int FAlgorithm;
		private bool FUseNewFeatures;
        
        private int ProcessEncryptedInfo(string Password)
        {
            int result = 0;

            TRC4Context RC4Context = new TRC4Context();

            byte[] Data = null;
            byte[] Key = null;

            byte[] MD5 = EmptyArray();

            if (TElPKCS5PBE.IsAlgorithmSupported(FEncryptedKeyInfo.FEncryptionAlgorithm))
            {
                try
                {
                    TElPKCS5PBE PBE = new TElPKCS5PBE(FEncryptedKeyInfo.FEncryptionAlgorithm,
                        FEncryptedKeyInfo.FEncryptionAlgorithmParams);

                    try
                    {
                        int len = 0;

                        PBE.Decrypt(FEncryptedKeyInfo.FEncryptedData, 0, FEncryptedKeyInfo.FEncryptedData != null ? 
                            FEncryptedKeyInfo.FEncryptedData.Length               : 0, Data, 0, ref len, Password);
                        SetLength(ref Data, len);
                        PBE.Decrypt(FEncryptedKeyInfo.FEncryptedData, 0, FEncryptedKeyInfo.FEncryptedData != null ? 
                            FEncryptedKeyInfo.FEncryptedData.Length               : 0, Data, 0, ref len, Password);
						SetLength(ref Data, len);
                        FAlgorithm = PBE.Algorithm;
						FUseNewFeatures = PBE.Version == TSBPKCS5Version.sbP5v2;
                    }
                    finally
                    {
                        object PBEObj = PBE;
                        FreeAndNil(ref PBEObj);
                    }
                }
                catch (EElPKCS5UnsupportedError)
                {
                    result = ERROR_UNSUPPORTED_ALGORITHM;
                }
                catch (EElPKCS5InvalidParameterError)
                {
                    result = ERROR_INVALID_PARAMETER;
                }
                catch (EElPKCS5InvalidPasswordError)
                {
                    result = ERROR_INVALID_PASSWORD;
                }
                catch (Exception E)
                {
                    if (DefaultExceptionHandler(E))
                        throw;
                    result = ERROR_UNKNOWN;
                }
            }
            else if (GetAlgorithmByOID(FEncryptedKeyInfo.FEncryptionAlgorithm, false) == ALGORITHM_RC4)
            {
                MD5 = DigestToBinary128(HashMD5(BytesOfString(Password)));

                SetLength(ref Key, 16);
                SBMove(MD5, 0, Key, 0, 16);

                SBRC4.__Global.Initialize(ref RC4Context, Key);

                SetLength(ref Data, FEncryptedKeyInfo.FEncryptedData != null ? 
                    FEncryptedKeyInfo.FEncryptedData.Length       : 0);
                SBRC4.__Global.Decrypt(ref RC4Context, FEncryptedKeyInfo.FEncryptedData, ref Data, (uint)
                    (FEncryptedKeyInfo.FEncryptedData != null ? FEncryptedKeyInfo.FEncryptedData.Length : 0));
                FAlgorithm = ALGORITHM_RC4;
            }
            else
            {
                result = ERROR_UNSUPPORTED_ALGORITHM;
                return result;
            }

            if (result == 0)
            {
                result = FKeyInfo.LoadFromBuffer(Data, 0, Data != null ? Data.Length : 0);
                if (result == ERROR_INVALID_ASN_DATA)
                {
                    result = ERROR_INVALID_PASSWORD;
                }
            }

            ReleaseArray(ref Data);

            return result;
        }

        // Property methods

        /// <summary>
        /// Specifies the encryption algorithm to use when saving.
        /// </summary>
        public int SymmetricAlgorithm
        {
            get { return GetSymmetricAlgorithm();  }
            set { SetSymmetricAlgorithm(value); }
        }


        /// <summary>
        /// <para>Specifies that the class should use the new features of PKCS#5 v2.0.</para>
        /// <para>Usually, there is no need to set this property as it doesn't affect reading functions.</para>
        /// </summary>
        public bool UseNewFeatures
        {
            set { SetUseNewFeatures(value); }
            get { return GetUseNewFeatures(); }
        }


        /// <summary>
        /// Holds the key material loaded.
        /// </summary>
        public byte[] KeyMaterial
        {
            set { SetKeyMaterial(value); }
            get { return GetKeyMaterial(); }
        }


        /// <summary>
        /// Holds the key algorithm identifier.
        /// </summary>
        public byte[] KeyAlgorithm
        {
            set { SetKeyAlgorithm(value); }
            get { return GetKeyAlgorithm(); }
        }


        /// <summary>
        /// Holds the key algorithm parameters.
        /// </summary>
        public byte[] KeyAlgorithmParams
        {
            set { SetKeyAlgorithmParams(value); }
            get { return GetKeyAlgorithmParams(); }
        }

        private void SetSymmetricAlgorithm(int Value)
        {
            FAlgorithm = Value;
        }

        private int GetSymmetricAlgorithm()
        {
            return FAlgorithm;
        }


        private void SetUseNewFeatures(bool Value)
        {
            FUseNewFeatures = Value;
        }

        private bool GetUseNewFeatures()
        {
            return FUseNewFeatures;
        }


        private byte[] GetKeyMaterial()
        {
            return FKeyInfo.FPrivateKey;
        }

        private void SetKeyMaterial(byte[] Value)
        {
            FKeyInfo.FPrivateKey = CloneArray(Value);
        }


        private byte[] GetKeyAlgorithm()
        {
            return FKeyInfo.FPrivateKeyAlgorithm;
        }

        private void SetKeyAlgorithm(byte[] Value)
        {
            FKeyInfo.FPrivateKeyAlgorithm = CloneArray(Value);
        }


        private byte[] GetKeyAlgorithmParams()
        {
            return FKeyInfo.FPrivateKeyAlgorithmParams;
        }

        private void SetKeyAlgorithmParams(byte[] Value)
        {
            FKeyInfo.FPrivateKeyAlgorithmParams = CloneArray(Value);
        }

		/// <summary>
		/// Creates an instance of the <see cref="TElPKCS8PrivateKey"/> class.
		/// </summary>
		public TElPKCS8PrivateKey()
		{
			this.FKeyInfo = new TElPKCS8PrivateKeyInfo();
			this.FEncryptedKeyInfo = new TElPKCS8EncryptedPrivateKeyInfo();
			this.FUseNewFeatures = false;
		}

		public override void Destroy()
		{		
			object Obj = this.FKeyInfo;
			FreeAndNil(ref Obj);
			this.FKeyInfo = null;
			Obj = this.FEncryptedKeyInfo;
            FreeAndNil(ref Obj);
			this.FEncryptedKeyInfo = null;

			base.Destroy();
		}

        /// <summary>
        /// Loads the private key from a buffer.
        /// </summary>
        /// <param name="Buffer">A buffer containing the private key to be loaded.</param>
        /// <param name="StartIndex">Zero-based start position for the private key.</param>
        /// <param name="Count">The number of bytes to read starting from <paramref name="StartIndex"/>.</param>
        /// <param name="Passphrase">The password used for encrypting the private key.</param>
        /// <returns>
        /// <para>0, if the key is successfully loaded.</para>
        /// <para>An error code, if an error occurs.</para>
        /// </returns>
        public int LoadFromBuffer(byte[] Buffer, int StartIndex, int Count, string Passphrase = "")
        {                      
            int result;
            byte[] Buf = null;
            string Hdr = null;
            byte[] Processed = null;

            CheckLicenseKey();

            FAlgorithm = 0xffff;

            int sz = Count;
            SetLength(ref Buf, Count);

            byte[] encoded = CloneArray(Buffer, StartIndex, Count);
            sz = 0;
            SBPEM.__Global.Decode(encoded, ref Processed, Passphrase, ref sz, ref Hdr);
            SetLength(ref Processed, sz);
            result = SBPEM.__Global.Decode(encoded, ref Processed, Passphrase, ref sz, ref Hdr);
            SBMove(Processed, 0, Buf, 0, sz);
            ReleaseArrays(ref encoded, ref Processed);

            switch (result)
            {
                case ERROR_OK:
                {
                    break;
                }
                case ERROR_PEM_INVALID_FORMAT:
                {
                    sz = Count;
                    SetLength(ref Buf, sz);
                    SBMove(Buffer, StartIndex, Buf, 0, Buf != null ? Buf.Length : 0);
                    break;
                }
                default:
                {
                    return result;
                }
            }

            try
            {
                result = FKeyInfo.LoadFromBuffer(Buf, 0, sz);
                if (result != ERROR_OK)
                {
                    result = FEncryptedKeyInfo.LoadFromBuffer(Buf, 0, sz);
                    if (result != ERROR_OK)
                    {
                        return result;
                    }
                    result = ProcessEncryptedInfo(Passphrase);
                }
                else
                {
                    FAlgorithm = DEFAULT_SYMMETRIC_ALGORITHM;
                }
            }
            finally
            {
                ReleaseArray(ref Buf);
            }

            return result;
        }

		/// <summary>
		/// Saves the private key to a buffer.
		/// </summary>
		/// <param name="Buffer">A buffer to save the private key to.</param>
		/// <param name="StartIndex">Zero-based index of the position in the buffer.</param>
		/// <param name="Count">
		/// <para>The maximal number of bytes that may be saved to the buffer.</para>
		/// <para>If the function succeeds, this parameter is set to the number of bytes actually written to the buffer.</para>
		/// </param>
		/// <param name="Passphrase">The password used for encrypting the private key.</param>
		/// <param name="UsePEMEnvelope">
		///   <para>Indicates whether or not the key should be output as a PEM-encoded file.</para>
		///   <para>Default value - <b>True</b>.</para>
		/// </param>
		/// <returns>
		///   <para>0, if the key is successfully saved.</para>
		///   <para>An error code, if an error occurs.</para>
		/// </returns>
		public int SaveToBuffer(byte [] Buffer, int StartIndex, ref int Count, string Passphrase = "",
            bool UsePEMEnvelope = true)
		{
            int result;
            byte[] Buf = null;
            byte[] ES = null;
            SBRC4.TRC4Context RC4Context = new SBRC4.TRC4Context();
            byte[] MD5 = EmptyArray();
            int len = 0;
            int sz = 0;
            string Header;
            if (FKeyInfo.FPrivateKeyAlgorithm == null || FKeyInfo.FPrivateKeyAlgorithm.Length == 0)
            {
                result = ERROR_UNSUPPORTED_ALGORITHM;
                return result;
            }

            if (Passphrase != null && Passphrase.Length > 0)
            {
                if (FAlgorithm == ALGORITHM_RC4)
                {
                    len = 0;
                    FKeyInfo.SaveToBuffer(Buf, 0, ref len);
                    SetLength(ref Buf, len);
                    FKeyInfo.SaveToBuffer(Buf, 0, ref len);
                    SetLength(ref Buf, len);

                    MD5 = DigestToBinary128(HashMD5(BytesOfString(Passphrase)));

                    SBRC4.__Global.Initialize(ref RC4Context, MD5);

                    SetLength(ref FEncryptedKeyInfo.FEncryptedData, len);
                    SetLength(ref ES, len);
                    SBRC4.__Global.Encrypt(ref RC4Context, Buf, ref ES, (uint) len);
                    SBMove(ES, 0, FEncryptedKeyInfo.FEncryptedData, 0, len);

                    ReleaseArray(ref ES, true);
                    FEncryptedKeyInfo.FEncryptionAlgorithmParams = EmptyArray();
                    FEncryptedKeyInfo.FEncryptionAlgorithm = (byte[])SB_OID_RC4;


                }
                else
                {
                    len = 0;
                    FKeyInfo.SaveToBuffer(Buf, 0, ref len);
                    SetLength(ref Buf, len);
                    FKeyInfo.SaveToBuffer(Buf, 0, ref len);
                    SetLength(ref Buf, len);
                
                    TElPKCS5PBE PBE = CreatePBE();
                    if (PBE == null)
                    {
                        result = ERROR_UNSUPPORTED_ALGORITHM;
                        return result;
                    }

                    try
                    {
                        try
                        {
                            sz = 0;
                            PBE.Encrypt(Buf, 0, len, ES, 0, ref sz, Passphrase);
                            SetLength(ref ES, sz);
                            PBE.Encrypt(Buf, 0, len, ES, 0, ref sz, Passphrase);
                            SetLength(ref ES, sz);

                            FEncryptedKeyInfo.FEncryptionAlgorithm =
                                CloneArray(PBE.EncryptionAlgorithmOID);
                            FEncryptedKeyInfo.FEncryptionAlgorithmParams =
                                CloneArray(PBE.EncryptionAlgorithmParams);
                            FEncryptedKeyInfo.FEncryptedData = CloneArray(ES);
                        }
                        finally
                        {
                            object PBEObj = PBE;
                            FreeAndNil(ref PBEObj);
                        }
                    }
                    catch (Exception E)
                    {
                        if (DefaultExceptionHandler(E))
                            throw;
                        result = ERROR_UNSUPPORTED_ALGORITHM;
                        return result;
                    }
                }

                len = 0;
                FEncryptedKeyInfo.SaveToBuffer(ES, 0, ref len);
                SetLength(ref ES, len);
                FEncryptedKeyInfo.SaveToBuffer(ES, 0, ref len);
                Header = "ENCRYPTED PRIVATE KEY";
            }
            else
            {
                len = 0;
                FKeyInfo.SaveToBuffer(ES, 0, ref len);
                SetLength(ref ES, len);
                FKeyInfo.SaveToBuffer(ES, 0, ref len);
                SetLength(ref ES, len);
                Header = "PRIVATE KEY";
            }

            if (UsePEMEnvelope)
            {
                sz = 0;
                SBPEM.__Global.Encode(ES, ref Buf, ref sz, Header, false, "");
                SetLength(ref Buf, sz);
                SBPEM.__Global.Encode(ES, ref Buf, ref sz, Header, false, "");

                if (sz > Count)
                {
                    result = ERROR_BUFFER_TOO_SMALL;
                }
                else
                {
                    SBMove(Buf, 0, Buffer, StartIndex, sz);
                    ReleaseArray(ref Buf);
                    result = ERROR_OK;
                }

                Count = sz;
            }
            else
            {
                if (len > Count)
                {
                    result = ERROR_BUFFER_TOO_SMALL;
                }
                else
                {
                    SBMove(ES, 0, Buffer, StartIndex, len);
                    ReleaseArray(ref ES);
                    result = ERROR_OK;
                }

                Count = len;
            }

            return result;
		}

        /// <summary>
        /// Loads the private key from a stream.
        /// </summary>
        /// <param name="Stream">A stream to load the private key from.</param>
        /// <param name="Passphrase">The password used for encrypting the private key.</param>
        /// <returns>
        /// <para>0, if the key is successfully loaded.</para>
        /// <para>An error code, if an error occurs.</para>
        /// </returns>
        public int LoadFromStream(Stream Stream, string Passphrase = "", int Count = 0)
        {
            int result;

            byte[] Buf = null;

            if (Count == 0)
                Count = (int)(Stream.Length - Stream.Position);
            
            SetLength(ref Buf, Count);

          
            if (Count > 0)
            {
                int Read = SBStreams.__Global.StreamRead(Stream, ref Buf, 0, Count);

                result = LoadFromBuffer(Buf, 0, Read, Passphrase);
                ReleaseArray(ref Buf);
            }
            else
            {
                result = ERROR_INVALID_FORMAT;
            }

            return result;
        }

        /// <summary>
        /// Saves the private key to a stream.
        /// </summary>
        /// <param name="Stream">A stream to save the private key to.</param>
        /// <param name="Passphrase">The password used for encrypting the private key.</param>
        /// <param name="UsePEMEnvelope">
        ///   <para>Indicates whether or not the key should be output as a PEM-encoded file.</para>
        ///   <para>Default value - <b>True</b>.</para>
        /// </param>
        /// <returns>
        ///   <para>0, if the key is successfully saved.</para>      
        ///   <para>If an error occurs, an error code is returned.</para>
        /// </returns>
        public int SaveToStream(Stream Stream, string Passphrase = "", bool UsePEMEnvelope = true)
        {
            int result;

            byte[] Buf = null;

            int sz = 0;
            SaveToBuffer(Buf, 0, ref sz, Passphrase, UsePEMEnvelope);
            SetLength(ref Buf, sz);
            
            result = SaveToBuffer(Buf, 0, ref sz, Passphrase, UsePEMEnvelope);

            Stream.Write(Buf, 0, sz);

            ReleaseArray(ref Buf);
            return result;
        }

        private TElPKCS5PBE CreatePBE()
        {
            try
            {
                return new TElPKCS5PBE(FAlgorithm, ALGORITHM_HASH_MD5, FUseNewFeatures);
            }
            catch (Exception E)
            {
                if (DefaultExceptionHandler(E))
                    throw;
                return null;
            }
        }
	}

	/// <summary>
	/// This exception is raised if the module doesn't support some of the operations that
	/// are required.
	/// </summary>
    [ComVisible(true)]
    public class EElPKCS8Error : ESecureBlackboxError
    {
        public EElPKCS8Error(string AMessage)
            : base(AMessage) { }

        public EElPKCS8Error(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage) { }

        public EElPKCS8Error(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage) { }

        public EElPKCS8Error(int AErrorCode, string AMessage, Exception InnerException)
            : base(AErrorCode, AMessage, InnerException) { }

        public EElPKCS8Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }

        public EElPKCS8Error(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1) { }

        public EElPKCS8Error(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1) { }

        public EElPKCS8Error(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2) { }

        public EElPKCS8Error(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2) { }

        public EElPKCS8Error(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2) { }

        public EElPKCS8Error(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2) { }

        public EElPKCS8Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

        public EElPKCS8Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

        public EElPKCS8Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }

        public EElPKCS8Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

        public EElPKCS8Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

        public EElPKCS8Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

        public EElPKCS8Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

        public EElPKCS8Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    }
}

using System;
using System.Runtime;
using System.Runtime.InteropServices;


using SBStrUtils;
using SBUtils;
using SBTypes;
using SBSymmetricCrypto;
using SBPublicKeyCrypto;
using SBCryptoProv;
using SBSharedResource;



namespace SBSSHKeyStorage
{
	#region Interface part
	#region TElSSHKey
	
	public partial class TElSSHKey : TSBDisposableBase
	{
		/// <summary>
		/// Builds the private part of an SSH.com-style key blob from FKeyBlob. The result is empty
		/// when there is no blob, when FAlgorithm is neither 0 nor 1, or when a component has zero
		/// length.
		/// </summary>
		private byte[] EncodeSSHComPrivateKey()
		{
			byte[] result = null;
			byte[] rsaM = null;
			byte[] rsaE = null;
			byte[] rsaD = null;
			byte[] dsaP = null;
			byte[] rsaP = null;
			byte[] rsaQ = null;
			byte[] rsaE1 = null;
			byte[] rsaE2 = null;
			byte[] rsaU = null;
			byte[] blob = null;
			byte[] dsaQ = null;
			byte[] dsaG = null;
			byte[] dsaX = null;
			byte[] dsaY = null;
			try
			{
				SBUtils.__Global.SetLength(ref result, 0);
				int keyBlobSize = FKeyBlob != null ? FKeyBlob.Length : 0;
				if (keyBlobSize > 0)
				{
					object tempObject1;
					if (FAlgorithm == 0)
					{
						int mSize = 0;
						int eSize = 0;
						int dSize = 0;
						int pSize = 0;
						int qSize = 0;
						int e1Size = 0;
						int e2Size = 0;
						int uSize = 0;
						TElRSAKeyMaterial rsaKey = new TElRSAKeyMaterial();
						try
						{
							// The first call is made with empty buffers and only fills in the size
							// of each component. The buffers are then sized to match and the call
							// is made again to get the actual bytes.
							rsaKey.DecodePrivateKey(FKeyBlob, 0, keyBlobSize, ref rsaM, 0, ref mSize, ref rsaE, 0, ref eSize,
								ref rsaD, 0, ref dSize, ref rsaP, 0, ref pSize, ref rsaQ, 0, ref qSize,
								ref rsaE1, 0, ref e1Size, ref rsaE2, 0, ref e2Size, ref rsaU, 0, ref uSize);
							// The method returns an empty result when any RSA component is
							// missing. It never emits a partial key.
							if (mSize <= 0 || eSize <= 0 || dSize <= 0 || pSize <= 0 || qSize <= 0 ||
								e1Size <= 0 || e2Size <= 0 || uSize <= 0)
								return result;
							SBUtils.__Global.SetLength(ref rsaM, mSize);
							SBUtils.__Global.SetLength(ref rsaE, eSize);
							SBUtils.__Global.SetLength(ref rsaD, dSize);
							SBUtils.__Global.SetLength(ref rsaP, pSize);
							SBUtils.__Global.SetLength(ref rsaQ, qSize);
							SBUtils.__Global.SetLength(ref rsaE1, e1Size);
							SBUtils.__Global.SetLength(ref rsaE2, e2Size);
							SBUtils.__Global.SetLength(ref rsaU, uSize);
							if (rsaKey.DecodePrivateKey(FKeyBlob, 0, keyBlobSize, ref rsaM, 0, ref mSize, ref rsaE, 0, ref eSize,
								ref rsaD, 0, ref dSize, ref rsaP, 0, ref pSize, ref rsaQ, 0, ref qSize,
								ref rsaE1, 0, ref e1Size, ref rsaE2, 0, ref e2Size, ref rsaU, 0, ref uSize))
							{
								// Trims each buffer to the length the second decode actually
								// wrote, which can be shorter than the size it reported first. E1
								// and E2 are not trimmed because they are not part of the output.
								SBUtils.__Global.SetLength(ref rsaM, mSize);
								SBUtils.__Global.SetLength(ref rsaE, eSize);
								SBUtils.__Global.SetLength(ref rsaD, dSize);
								SBUtils.__Global.SetLength(ref rsaP, pSize);
								SBUtils.__Global.SetLength(ref rsaQ, qSize);
								SBUtils.__Global.SetLength(ref rsaU, uSize);
								// The field order is fixed as e, d, n, u, p, q. The reader expects
								// this order, so reordering the fields breaks compatibility.
								blob = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { EncodeSSHComMPInt(rsaE), EncodeSSHComMPInt(rsaD),
									EncodeSSHComMPInt(rsaM), EncodeSSHComMPInt(rsaU), EncodeSSHComMPInt(rsaP), EncodeSSHComMPInt(rsaQ) });
								int blobSize = blob != null ? blob.Length : 0;
								SBUtils.__Global.SetLength(ref result, blobSize);
								SBUtils.__Global.SBMove(blob, 0, result, 0, result != null ? result.Length : 0);
							}
						}
						finally
						{
							tempObject1 = rsaKey;
							SBUtils.__Global.FreeAndNil(ref tempObject1);
							rsaKey = (TElRSAKeyMaterial) tempObject1;
						}
					}
					else if (FAlgorithm == 1)
					{
						SBUtils.__Global.SetLength(ref blob, 0);
						TElDSAKeyMaterial dsaKey = new TElDSAKeyMaterial();
						try
						{
							int pSize = 0;
							int qSize = 0;
							int gSize = 0;
							int ySize = 0;
							int xSize = 0;
							// Uses the same two-pass sizing as the RSA branch. The first call only
							// reports the lengths of P, Q, G, Y and X.
							dsaKey.DecodePrivateKey(FKeyBlob, 0, keyBlobSize, ref dsaP, 0, ref pSize, ref dsaQ, 0, ref qSize,
								ref dsaG, 0, ref gSize, ref dsaY, 0, ref ySize, ref dsaX, 0, ref xSize);
							if (pSize <= 0 || qSize <= 0 || gSize <= 0 || ySize <= 0 || xSize <= 0)
								return result;
							SBUtils.__Global.SetLength(ref dsaP, pSize);
							SBUtils.__Global.SetLength(ref dsaQ, qSize);
							SBUtils.__Global.SetLength(ref dsaG, gSize);
							SBUtils.__Global.SetLength(ref dsaX, xSize);
							SBUtils.__Global.SetLength(ref dsaY, ySize);
							if (dsaKey.DecodePrivateKey(FKeyBlob, 0, keyBlobSize, ref dsaP, 0, ref pSize, ref dsaQ, 0, ref qSize,
								ref dsaG, 0, ref gSize, ref dsaY, 0, ref ySize, ref dsaX, 0, ref xSize))
							{
								SBUtils.__Global.SetLength(ref dsaP, pSize);
								SBUtils.__Global.SetLength(ref dsaQ, qSize);
								SBUtils.__Global.SetLength(ref dsaG, gSize);
								SBUtils.__Global.SetLength(ref dsaX, xSize);
								SBUtils.__Global.SetLength(ref dsaY, ySize);
								// The DSA order is p, g, q, y, x. This differs from the decode
								// order (p, q, g, y, x) and must stay as written.
								blob = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { EncodeSSHComMPInt(dsaP), EncodeSSHComMPInt(dsaG),
									EncodeSSHComMPInt(dsaQ), EncodeSSHComMPInt(dsaY), EncodeSSHComMPInt(dsaX) });
								int blobSize = blob != null ? blob.Length : 0;
								SBUtils.__Global.SetLength(ref result, blobSize);
								SBUtils.__Global.SBMove(blob, 0, result, 0, result != null ? result.Length : 0);
							}
						}
						finally
						{
							tempObject1 = dsaKey;
							SBUtils.__Global.FreeAndNil(ref tempObject1);
							dsaKey = (TElDSAKeyMaterial) tempObject1;
						}
					}
				}
			}
			finally
			{
				// The finally block releases every component buffer on every exit path, including
				// the early returns.
				SBUtils.__Global.ReleaseArray(ref rsaM);
				SBUtils.__Global.ReleaseArray(ref rsaE);
				SBUtils.__Global.ReleaseArray(ref rsaD);
				SBUtils.__Global.ReleaseArray(ref dsaP);
				SBUtils.__Global.ReleaseArray(ref rsaP);
				SBUtils.__Global.ReleaseArray(ref rsaQ);
				SBUtils.__Global.ReleaseArray(ref rsaE1);
				SBUtils.__Global.ReleaseArray(ref rsaE2);
				SBUtils.__Global.ReleaseArray(ref rsaU);
				SBUtils.__Global.ReleaseArray(ref blob);
				SBUtils.__Global.ReleaseArray(ref dsaQ);
				SBUtils.__Global.ReleaseArray(ref dsaG);
				SBUtils.__Global.ReleaseArray(ref dsaX);
				SBUtils.__Global.ReleaseArray(ref dsaY);
			}
			return result;
		}
		
		/// <summary>
		/// Encrypts Blob in place with AES-CBC using a zero IV and no padding. Size must be a
		/// multiple of 16. Otherwise the method returns false and leaves Blob untouched. For
		/// example, 48 is accepted and 50 is rejected.
		/// </summary>
		private bool EncryptAESCBC(byte[] Blob, int Index, int Size, byte[] KeyStr)
		{
			bool result = false;
			if (Size % 16 > 0)
				return result;
			// The buffer is encrypted in place, so the output is written over the input at the
			// same index.
			TElAESSymmetricCrypto crypto = new TElAESSymmetricCrypto(28679, TSBSymmetricCryptoMode.cmCBC, (TElCustomCryptoProvider) null);
			crypto.Padding = TSBSymmetricCipherPadding.cpNone;
			TElSymmetricKeyMaterial keyMaterial = new TElSymmetricKeyMaterial((TElCustomCryptoProvider) null);
			try
			{
				keyMaterial.Key = KeyStr;
				keyMaterial.IV = SBUtils.__Global.ZeroArray(16);
				crypto.KeyMaterial = keyMaterial;
				int outSize = Size;
				crypto.Encrypt(Blob, Index, Size, ref Blob, Index, ref outSize);
				result = true;
			}
			finally
			{
				object tempObject1 = crypto;
				SBUtils.__Global.FreeAndNil(ref tempObject1);
				crypto = (TElAESSymmetricCrypto) tempObject1;
				tempObject1 = keyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObject1);
				keyMaterial = (TElSymmetricKeyMaterial) tempObject1;
			}
			return result;
		}
		
		/// <summary>
		/// Formats a header item as Name + Value, followed by CRLF. An empty value produces an
		/// empty string, so the whole line is omitted.
		/// </summary>
		private string FormatHeaderLine(string ItemName, string ItemValue)
		{
			string result = "";
			int valueLength = ItemValue != null ? ItemValue.Length : 0;
			int nameLength = ItemName != null ? ItemName.Length : 0;
			if (valueLength > 0)
			{
				// A value that fits in fewer than 70 columns together with the name is written
				// unquoted on a single line.
				if (valueLength < 70 - nameLength)
				{
					result = ItemName + ItemValue;
				}
				else
				{
					int position = 0;
					// A longer value is quoted and split across lines. Each line ends with a
					// backslash continuation. The first chunk takes 70 - nameLength - 2 characters
					// to leave room for the quote and the backslash. For example, a 10-character
					// name gives a 58-character first chunk.
					result = ItemName + "\"" + SBStrUtils.__Global.StringSubstring(ItemValue, position, 70 - nameLength - 2) + "\\" + "\r\n";
					position = 70 - nameLength - 2;
					// Every following full line carries 69 characters plus the backslash. The
					// remainder, which is at most 69 characters, goes on the last line, followed
					// by the closing quote.
					while (valueLength - position > 69)
					{
						result = result + SBStrUtils.__Global.StringSubstring(ItemValue, position, 69) + "\\" + "\r\n";
						position = position + 70 - 1;
					}
					result = result + SBStrUtils.__Global.StringSubstring(ItemValue, position, valueLength - position) + "\"";
				}
				result += "\r\n";
			}
			return result;
		}
		
		/// <summary>
		/// Decrypts Blob in place with 3DES-CBC using a zero IV and no padding. The length of Blob
		/// is expected to be a multiple of 8.
		/// </summary>
		private void Decrypt3DESCBC(byte[] Key, ref byte[] Blob)
		{
			byte[] source = null;
			TEl3DESSymmetricCrypto crypto = new TEl3DESSymmetricCrypto(TSBSymmetricCryptoMode.cmCBC, (TElCustomCryptoProvider) null);
			crypto.Padding = TSBSymmetricCipherPadding.cpNone;
			TElSymmetricKeyMaterial keyMaterial = new TElSymmetricKeyMaterial((TElCustomCryptoProvider) null);
			try
			{
				keyMaterial.Key = Key;
				keyMaterial.IV = SBUtils.__Global.ZeroArray(8);
				crypto.KeyMaterial = keyMaterial;
				int size = Blob != null ? Blob.Length : 0;
				// The input is copied first because Decrypt writes its output into Blob itself.
				SBUtils.__Global.SetLength(ref source, size);
				SBUtils.__Global.SBMove(Blob, 0, source, 0, size);
				crypto.Decrypt(source, 0, size, ref Blob, 0, ref size);
				SBUtils.__Global.ReleaseArray(ref source);
			}
			finally
			{
				object tempObject1 = crypto;
				SBUtils.__Global.FreeAndNil(ref tempObject1);
				crypto = (TEl3DESSymmetricCrypto) tempObject1;
				tempObject1 = keyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObject1);
				keyMaterial = (TElSymmetricKeyMaterial) tempObject1;
			}
		}
		
		/// <summary>
		/// Strips leading zero bytes and then adds exactly one 0x00 back when the top bit is set or
		/// the value is empty. This makes the value a positive MPInt. For example, 00 00 80 01
		/// becomes 00 80 01, 7F stays 7F, and 00 00 becomes 00.
		/// </summary>
		private void NormalizeMPInt(ref byte[] Value)
		{
			int length = Value != null ? Value.Length : 0;
			if (length == 0)
				return;
			int zeroCount = 0;
			while ((zeroCount < Value.Length) && (Value[zeroCount] == 0))
				zeroCount++;
			if (zeroCount > 0)
			{
				SBUtils.__Global.SBMove(Value, zeroCount, Value, 0, Value.Length - zeroCount);
				SBUtils.__Global.SetLength(ref Value, Value.Length - zeroCount);
			}
			if ((Value == null) || (Value.Length == 0) || (Value[0] >= 128))
				Value = SBUtils.__Global.SBConcatArrays((byte) 0, Value);
		}
	}
	

	#endregion

	#endregion
}


namespace SBSSHKeyStorage
{
	#region Implementation part

    /// <summary>
    /// Encapsulates an SSH keys manager.
    ///     Use TElSSHCustomKeyStorage class to manage a set of keys in SSH code. 
    /// 
    /// </summary>
    [SBTypes.PopulateAsyncMethods(true)]
    [System.ComponentModel.ToolboxItem(false)]
    [ComVisible(true)]
    public abstract class TElSSHCustomKeyStorage : TSBControlBase
    {
        protected TElSharedResource FSharedResource;
        protected TElCustomCryptoProviderManager FCryptoProviderManager;

        protected abstract int GetCount();

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public abstract TElSSHKey GetKeys(int Index);

        public abstract void Add(TElSSHKey Key);

        public abstract void Remove(int Index);

        public abstract void Clear();

        public abstract int IndexOf(TElSSHKey Key);

        public abstract int LoadPublic(System.IO.Stream F, int Count = 0);

        public abstract int LoadPublic(string Filename);

        public abstract int SavePublic(System.IO.Stream F);

        public abstract int SavePublic(string Filename);

        protected void SetCryptoProviderManager(TElCustomCryptoProviderManager Value)
        {
            FCryptoProviderManager = Value;
        }

        public TElSSHCustomKeyStorage(System.ComponentModel.Component AOwner)
        {
            FSharedResource = new TElSharedResource();
        }
        
        public TElSSHCustomKeyStorage()
            : this(null)
        {
        }
        
        public override void Destroy()
        {
			object tempObject1 = FSharedResource;
            SBUtils.__Global.FreeAndNil(ref tempObject1);
            FSharedResource = (TElSharedResource) tempObject1; 
            base.Destroy();
        }
		
		[System.Runtime.CompilerServices.IndexerName("Keys")]
        public TElSSHKey this[int Index]
        {
            get
            {
	            return GetKeys(Index);
            }
        }
        
        /// <summary>
        /// Returns the number of keys in the list.
        ///   Use Count property to get the number of SSH keys in the list.
        /// 
        /// </summary>
        public int Count
        {
            get
            {
                return GetCount();
            }
        }

        public TElCustomCryptoProviderManager CryptoProviderManager
        {
            get
            {
                return FCryptoProviderManager;
            }
            set
            {
                SetCryptoProviderManager(value);
            }
        }
    }

    /// <summary>
    /// Encapsulates an SSH keys manager.
    ///     Use TElSSHMemoryKeyStorage class to manage a set of keys in SSH code. The class stores a keyset in memory and is not capable of updating a file or a set of files being read from.
    /// 
    /// </summary>
    [SBTypes.PopulateAsyncMethods(true)]
    [System.ComponentModel.ToolboxItem(true)][ComVisible(true)]
    public partial class TElSSHMemoryKeyStorage : TElSSHCustomKeyStorage
    {
        /// <summary>
        /// Reads take the shared read lock. Writes (Add, Remove, Clear) take the write lock.
        /// </summary>
        protected override int GetCount()
        {
            FSharedResource.WaitToRead();
            try
            {
                return FList.Count;
            }
            finally
            {
                FSharedResource.Done();
            }
        }


        /// <summary>
        /// Returns key with specified index
        ///   Use Keys property to retrieve the specified key.
        ///   Key with the index of 0 is the first key in the storage. Key with the index of StorageName.Count - 1 is the last 
        /// key in  the storage.
        /// 
        /// </summary>
        ///  
        /// <returns>Created and loaded TElSSHKey object.</returns>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override TElSSHKey GetKeys(int Index)
        {
            FSharedResource.WaitToRead();
            try
            {
                // An index past the end returns null instead of throwing. A negative index is not
                // checked here.
                if (Index < FList.Count)
                    return FList[Index] as TElSSHKey;
                else
                    return null;
            }
            finally
            {
                FSharedResource.Done();
            }
        }

        public TElSSHMemoryKeyStorage(System.ComponentModel.Component AOwner)
            : base(AOwner)
        {
            FList = new TSBDisposableObjectList();
        }
        
        public TElSSHMemoryKeyStorage()
            : this(null)
        {
        }
        
        public override void Destroy()
        {
            Clear();
			object tempObject1 = FList;
            SBUtils.__Global.FreeAndNil(ref tempObject1);
            FList = (TSBDisposableObjectList) tempObject1; 
            base.Destroy();
        }
        
        /// <summary>
        /// Adds a key to the manager.
        ///   The Add method allows you to add a key to the manager. The method expects a TElSSHKey object passed, 
        /// therefore  in order to add a key it is required to reate a TElSSHKey object, populated with key data and then 
        /// add  the latter to the storage using the Add method. Note that the best way to keep a key object's lifecycle to the application, i.e. create an object by the application start and destroy it by the application termination.
        /// 
        /// </summary>
        ///  
        /// <param name="Key">Key to be added</param>
        public override void Add(TElSSHKey Key)
        {

            // The license is checked before the null key check, so a call with a null key still
            // throws when the license lacks both packages.
            SBUtils.__Global.CheckLicenseKey(3);
            
            if (!SBUtils.__Global.SwSPackageIncluded(13) && !SBUtils.__Global.SwSPackageIncluded(14))
            {
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }

            if (Key == null)
                return;
            FSharedResource.WaitToWrite();
            try
            {
                // The storage keeps its own copy of the key, tied to this storage's crypto
                // provider manager. The caller keeps ownership of Key and may free it.
                TElSSHKey newKey = Key.CreateObjectInstance();
                newKey.CryptoProviderManager = FCryptoProviderManager;
                Key.Copy(ref newKey);
                FList.Add(newKey);
            }
            finally
            {
                FSharedResource.Done();
            }
        }
        
        /// <summary>
        /// Removes a key from the manager.
        ///   Removes a key from the storage with the specified index. Key index is determined by its position in a storage, 
        /// so  key with the index of 0 is the first key in the storage. Key with the index of StorageName.Count - 1 is the last 
        /// key  in the storage.
        /// 
        /// </summary>
        /// 
        /// <param name="Index">Key index</param>
        public override void Remove(int Index)
        {

            SBUtils.__Global.CheckLicenseKey(3);
            
            if (!SBUtils.__Global.SwSPackageIncluded(13) && !SBUtils.__Global.SwSPackageIncluded(14))
            {
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }

            FSharedResource.WaitToWrite();
            try
            {
                // An out-of-range index is ignored silently. The removed key is freed because the
                // storage owns its copies.
                if (Index < FList.Count)
                {
                    TElSSHKey key = FList[Index] as TElSSHKey;
                    FList.RemoveAt(Index);
                    if (key != null)
                    {
						object tempObject1 = key;
                        SBUtils.__Global.FreeAndNil(ref tempObject1);
						key = (TElSSHKey) tempObject1;
                    }
                }
            }
            finally
            {
                FSharedResource.Done();
            }
        }
        
        /// <summary>
        /// Removes all keys from the manager.
        /// 
        /// </summary>
        public override void Clear()
        {
            FSharedResource.WaitToWrite();
            try
            {
	            // Each entry is removed from the list before it is freed, so the list never holds
	            // a freed object.
	            while (FList.Count > 0)
	            {
		            TElSSHKey key = FList[0] as TElSSHKey;
		            FList.RemoveAt(0);
		            if (key != null)
		            {
						object tempObject1 = key;
		                SBUtils.__Global.FreeAndNil(ref tempObject1);
						key = (TElSSHKey) tempObject1;
		            }
	            }
            }
            finally
            {
                FSharedResource.Done();
            }
        }
        
        /// <summary>
        /// Loads public keys from the stream.
        ///   The method accepts the stream plus the optional parameter specifying the number of bytes to be read from the 
        /// stream. Note that the storage does not remove any extra data from the stream; also the Count property is not 
        /// reset. Therefore if the storage has been previously populated with some data - for example, some keys had been 
        /// added using the Add method - the newly loaded keys will be added to the end of the storage.
        /// 
        /// </summary>
        /// 
        /// <param name="F">Stream to load from</param>
        /// <param name="Count">Number of bytes to load</param>
        /// 
        /// <returns>The return value represents the result of operation. 0 indicates successful 
        ///    completion of the function. Any other value represents an error, and denotes the 
        ///    exact kind of error encountered.</returns>
        public override int LoadPublic(System.IO.Stream F, int Count = 0)
        {
            // Parses one key per line. Lines are separated by CR or LF, and blank lines are
            // skipped. Valid keys are appended to the existing contents. The method returns the
            // code from the last key that failed to load, or 0 if every key loaded.
            byte[] buf = null;
            
            byte[] keyBlob = null;

            int keyLength = 0;
                        
            // A Count of 0 means the stream is read from its current position to the end. The
            // return value of Read is not checked.
            if (Count == 0)
            Count = (int)(F.Length - F.Position); 
            SBUtils.__Global.SetLength(ref buf, Count);
            F.Read(buf, 0, buf.Length);
            int i = 0;
            int result = 0;
            while (i < buf.Length + 0)
            {
                keyBlob = GetNextPublicKey(buf, i, buf.Length - i, ref keyLength);
                if (keyBlob != null && keyBlob.Length > 0)
                {
                    try
                    {
                        TElSSHKey key = new TElSSHKey();
                        try
                        {
                            key.CryptoProviderManager = FCryptoProviderManager;
                            int res = key.LoadPublicKey(keyBlob, keyBlob.Length);
                            if (res == 0)
                            {
                                // Add stores a copy, so the temporary key is always freed in the
                                // finally block below.
                                Add(key);
                            }
                            else
                            {
                                result = res;
                            }
                        }
                        finally
                        {
						    object tempObject1 = key;
                            SBUtils.__Global.FreeAndNil(ref tempObject1);
							key = (TElSSHKey) tempObject1;
                        }
                    }
                    catch (System.Exception E)
                    {
                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                    }
                }
                // keyLength includes the skipped line breaks. After the last line it stays
                // positive, so the loop ends when the buffer is used up.
                i += keyLength;
            }
            SBUtils.__Global.ReleaseArray(ref buf);
            SBUtils.__Global.ReleaseArray(ref keyBlob);
            return result;
        }

        /// <summary>
        /// Loads public keys from the file.
        ///   The method accepts the file name. Note that the storage does not remove any extra data from the stream; 
        /// also the  Count property is not reset. Therefore if the storage has been previously populated with some data - for 
        /// example,  some keys had been added using the Add method - the newly loaded keys will be added to the end of the 
        /// storage.
        /// 
        /// </summary>
        /// 
        /// <param name="Filename">Path to the file where keys are loaded from</param>
        /// 
        /// <returns>The return value represents the result of operation. 0 indicates successful 
        ///    completion of the function. Any other value represents an error, and denotes the 
        ///    exact kind of error encountered.</returns>
        public override int LoadPublic(string Filename)
        {
            // An exception that DefaultExceptionHandler does not rethrow is turned into error code
            // 3331.
            try {
                System.IO.FileStream fs = new System.IO.FileStream(Filename, 
                    System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                try
                {
                    return LoadPublic(fs, 0);
                }
                finally
                {
                    fs.Close();
                }
            }
            catch (System.Exception e)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(e))
                throw;
                return 3331;
            }
        }
        
        /// <summary>
        /// Saves the specified keys to the stream.
        ///   Use SavePublic to save public keys to a file or a stream.
        /// 
        /// </summary>
        /// 
        /// <param name="F">Stream to save keys to</param>
        /// 
        /// <returns>The return value represents the result of operation. 0 indicates successful 
        ///    completion of the function. Any other value represents an error, and denotes the 
        ///    exact kind of error encountered.</returns>
        public override int SavePublic(System.IO.Stream F)
        {
            byte[] keyBlob = null;
            int res = 0;

            // Writes every key as an OpenSSH public key line with CRLF endings. A clone is used so
            // the stored key's KeyFormat stays unchanged. The method always returns 0.
            int i = Count - 1;
            int j = 0;
            if (j <= i)
            {
                i++;
                do
                {
                {
                    TElSSHKey clone = this[j].Clone();
                    try
                    {
                        int keySize = 0;
                        clone.KeyFormat = TSBSSHKeyFormat.kfOpenSSH;
                        // The first call only finds the required size. The second call fills the
                        // buffer, and the key is written only when that call succeeds.
                        clone.SavePublicKey(ref keyBlob, ref keySize, TSBEOLMarker.emCRLF);
                        SBUtils.__Global.SetLength(ref keyBlob, keySize);
                        if (clone.SavePublicKey(ref keyBlob, ref keySize, TSBEOLMarker.emCRLF) == 0)
                        {
                            F.Write(keyBlob, 0, keySize);
                        }
                    }
                    finally
                    {
				        object tempObject1 = clone;
                        SBUtils.__Global.FreeAndNil(ref tempObject1);
                        clone = (TElSSHKey) tempObject1; 
                    }
                }
                  j++;
                }
                while (!(j == i));
            }
            
            SBUtils.__Global.ReleaseArray(ref keyBlob);
            return res;
        }
        
        /// <summary>
        /// Saves keys to the file.
        ///   The method accepts the file name. Note that the component will overwrite the file; in order to append to the 
        /// existing file, open the file as a stream and use a SavePublic(Stream) method.
        /// 
        /// </summary>
        /// 
        /// <param name="Filename">Destination filename</param>
        /// 
        /// <returns>The return value represents the result of operation. 0 indicates successful 
        ///    completion of the function. Any other value represents an error, and denotes the 
        ///    exact kind of error encountered.</returns>
        public override int SavePublic(string Filename)
        {
            try {
                // FileMode.Create truncates any existing file.
                System.IO.FileStream fs = new System.IO.FileStream(Filename, System.IO.FileMode.Create);
                try
                {
                    return SavePublic(fs);
                }
                finally
                {
                    fs.Close();
                }
            }
            catch (System.Exception e)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(e))
                throw;
                return 3331;
            }
        }
        
        /// <summary>
        /// Returns the index of a stored key.
        ///   Use IndexOf to search the storage for the specific key. On success the method returns the index, otherwise 
        /// it  returns -1.
        /// 
        /// </summary>
        /// 
        /// <param name="Key">Key to be searched for</param>
        /// 
        /// <returns>Index desired key or -1.</returns>
        public override int IndexOf(TElSSHKey Key)
        {
            byte[] tmpFP1 = null;
            byte[] tmpFP2 = null;

            int res = -1;
            // Two keys match only when both the MD5 and SHA-1 fingerprints are equal. A null Key
            // throws here.
            byte[] digest1 = SBUtils.__Global.DigestToBinary128(Key.GetFingerprintMD5());
            byte[] digest2 = SBUtils.__Global.DigestToBinary160(Key.GetFingerprintSHA1());
            int i = Count - 1;
            int j = 0;
            if (j <= i)
            {
                i++;
                do
                {
                {
                    tmpFP1 = SBUtils.__Global.DigestToBinary128(this[j].GetFingerprintMD5());
                    tmpFP2 = SBUtils.__Global.DigestToBinary160(this[j].GetFingerprintSHA1());
                    if (SBUtils.__Global.CompareContent(digest1, tmpFP1) && SBUtils.__Global.CompareContent(digest2, tmpFP2))
                    {
                        res = j;
                        break;
                    }
                }
                  j++;
                }
                while (!(j == i));
            }

            SBUtils.__Global.ReleaseArray(ref digest1);
            SBUtils.__Global.ReleaseArray(ref digest2);
            SBUtils.__Global.ReleaseArray(ref tmpFP1);
            SBUtils.__Global.ReleaseArray(ref tmpFP2);

            return res;
        }
        
        /// <summary>
        /// Returns the next line of Buffer, starting at StartIndex, without its CR and LF
        /// characters. Read receives the number of bytes consumed, including the leading line
        /// breaks. The result is empty when only line breaks remain.
        /// </summary>
        byte[] GetNextPublicKey(byte[] Buffer, int StartIndex, int Size, ref int Read)
        {
            int i = StartIndex;
            Read = 0;
            while ((Size > 0) && ((Buffer[i] == 0x0d) || (Buffer[i] == 0x0a)))
            {
                i++;
                Size--;
                Read++;
            }
            
            int ResKeySize = 0;
            int ResKeyPos = i;
            while ((Size > 0) && !((Buffer[i] == 0x0d) || (Buffer[i] == 0x0a)))
            {
                ResKeySize++;
                i++;
                Size--;
                Read++;
            }
            
            return SBUtils.__Global.CloneArray(Buffer, ResKeyPos, ResKeySize);
        }
    }
    

	#endregion
}


namespace SBSSHKeyStorage
{
	#region Interface part
	#region Exceptions
	
	/// <summary>
	/// Encapsulates SSH key and key managers errors
	/// 
	/// </summary>
	[ComVisible(true)]
	public class EElSSHKeyStorageError : ESecureBlackboxError
	{
		public EElSSHKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2){}
		
		public EElSSHKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2){}
		
		public EElSSHKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2){}
		
		public EElSSHKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1){}
		
		public EElSSHKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1){}
		
		public EElSSHKeyStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4){}
		
		public EElSSHKeyStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3){}
		
		public EElSSHKeyStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3){}
		
		public EElSSHKeyStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2){}
		
		public EElSSHKeyStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2){}
		
		public EElSSHKeyStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2){}
		
		public EElSSHKeyStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2){}
		
		public EElSSHKeyStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1){}
		
		public EElSSHKeyStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1){}
		
		public EElSSHKeyStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage){}
		
		public EElSSHKeyStorageError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException){}
		
		public EElSSHKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage){}
		
		public EElSSHKeyStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage){}
		
		public EElSSHKeyStorageError(string AMessage) : base(AMessage){}
	}
	

	#endregion
	#endregion
}

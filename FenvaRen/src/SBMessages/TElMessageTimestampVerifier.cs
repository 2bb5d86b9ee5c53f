using System;
using System.IO;
using System.Collections;
using System.Web;
using System.Reflection;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.ComponentModel;

using SBUtils;
using SBConstants;
using SBX509;
using SBPKCS7;
using SBRDN;
using SBRandom;
using SBStrUtils;
using SBHashFunction;
using SBCustomCertStorage;
using SBASN1Tree;
using SBTSPClient;
using System.Runtime.InteropServices;


#pragma warning disable 429, 618, 219, 162
using HttpUtility = System.Web.HttpUtility;

namespace SBMessages
{
	/// <summary>
    /// Verifies timestamped data structures and detached timestamps.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	[ToolboxItem(true)]
	[ComVisible(true)]
	public class  TElMessageTimestampVerifier : TElMessageProcessor
	{
		private const int ErrorInsufficientBufferSpace = 8196;
		private const int ErrorInvalidFormat = 8198;
		private const int ErrorUnsupportedHashAlgorithm = 8212;
		private const int ErrorInvalidTimestamp = 8218;
		private const int ErrorInvalidStructure = 8230;

		private const int Asn1ConstructedSequence = 48;
		private const int Asn1OctetString = 4;

		private string FDataURI;
		private string FFileName;
		private string FMediaType;
		private ArrayList FTimestamps;

		protected SBTSPClient.TElClientTSPInfo GetTimestamp(int Index)
		{
			if (Index >=0 && Index < FTimestamps.Count)
				return FTimestamps[Index] as SBTSPClient.TElClientTSPInfo;
			else
				return null;
		}
		
		protected int GetTimestampCount()
		{
			return FTimestamps.Count;
		}

		/// <summary>
		/// Splits a DER MessageImprint (a SEQUENCE of an AlgorithmIdentifier SEQUENCE and an OCTET
		/// STRING) into the hash algorithm OID and the hash bytes. Returns false and leaves the
		/// outputs untouched on any structural mismatch.
		/// </summary>
		protected bool ParseMessageImprint(byte[] Imprint, ref byte[] HashAlgOID, ref byte[] Hash)
		{
			
            byte[] Error = null, Params = null;
			
            bool result = false;
            TElASN1ConstrainedTag R1 = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (R1.LoadFromBuffer(Imprint))
                {
                    if ((R1.Count == 1) && R1.GetField(0).CheckType(Asn1ConstructedSequence, true))
                    {
                        TElASN1ConstrainedTag R2 = (TElASN1ConstrainedTag)(R1.GetField(0));
                        if ((R2.Count == 2) && R2.GetField(0).CheckType(Asn1ConstructedSequence, true) && R2.GetField(1).CheckType(Asn1OctetString, false))
                        {
                            int ApiRet = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(R2.GetField(0), ref Error, ref Params, false);
                            if (ApiRet == 0)
                            {
                            	// The first out value of ProcessAlgorithmIdentifier is the
                            	// algorithm OID, despite the local name.
                            	HashAlgOID = Error;
	                            Hash = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(R2.GetField(1)).Content;
                                result = true;
                            }
                        }
                    }
                }
            }
            finally
            {
                object tempObject3 = R1; SBUtils.__Global.FreeAndNil(ref tempObject3); R1 = (SBASN1Tree.TElASN1ConstrainedTag)tempObject3;
            }
            return result;
		}

		/// <summary>
		/// Shared core for embedded and detached checks. Returns 0 or one of the error codes above.
		/// Parsed timestamps are appended to FTimestamps and stay there after return, including on
		/// a later failure.
		/// </summary>
		protected int InternalVerify(Stream InStream, Stream DataStream, Stream OutStream, long InCount, long DataCount)
		{
			byte[] Buffer = null, ClaimedImprint = null, HashAlgOID = null;
			
			SBUtils.__Global.CheckLicenseKey(8);
			if (1u - SBUtils.__Global.GetTimeLen() != 0)
				__Global.TickCounter();
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			SBPKCS7.TElPKCS7Message PKCSMessage = new SBPKCS7.TElPKCS7Message();
			try
			{	
				for (int k = 0; k < FTimestamps.Count; k++)
					((TElClientTSPInfo)(FTimestamps[k])).Free();
				FTimestamps.Clear();
				int ApiRet = PKCSMessage.LoadFromStream(InStream, (int)(InCount));
				if (ApiRet != 0)
					return ErrorInvalidFormat;
					 
				if (PKCSMessage.ContentType != SBPKCS7.TSBPKCS7ContentType.ctTimestampedData)
					return ErrorInvalidStructure;
            		
				// A package with no timestamps is rejected as invalid rather than treated as
				// vacuously verified.
				if (PKCSMessage.TimestampedData.TimestampCount == 0)
					return ErrorInvalidTimestamp;
				
				FDataURI = SBUtils.__Global.StringOfBytes(PKCSMessage.TimestampedData.DataURI);
				FFileName = SBStrUtils.__Global.UTF8ToStr(PKCSMessage.TimestampedData.FileName);
				FMediaType = SBUtils.__Global.StringOfBytes(PKCSMessage.TimestampedData.MediaType);				
				
				SBTSPClient.TElClientTSPInfo T;
				int i_ = 0, stop_ = PKCSMessage.TimestampedData.TimestampCount - 1;
				if (i_ <= stop_)
				{
					stop_ += 1;
					do
					{
						T = new SBTSPClient.TElClientTSPInfo();
					    // Each entry is parsed as CMS; the first failure frees only that entry and
					    // stops, leaving the earlier ones in the list.
					    ApiRet = T.ParseCMS(PKCSMessage.TimestampedData[i_].EncodedTimestamp);
						if (ApiRet != 0)
						{
							object tempObject5 = T; SBUtils.__Global.FreeAndNil(ref tempObject5); T = (SBTSPClient.TElClientTSPInfo)tempObject5;
							return ErrorInvalidTimestamp;
						}
						// FTimestamps is cleared at the start of each call, so it only holds
						// this package's timestamps and the chain check indexes within them.
						FTimestamps.Add(T);
						i_++;
					} while (!(i_ == stop_));
				}
				
				// Each timestamp must cover the previous one
				stop_ = 1;
				// Walks from the newest timestamp down to index 1; each one's imprint must equal
				// the hash of the encoded timestamp just before it. With three timestamps, index 2
				// is checked against index 1, then index 1 against index 0. With only one
				// timestamp the loop is skipped.
				i_ = this.TimestampCount - 1;
				if (i_ >= stop_)
				{
					stop_ -= 1;
					do
					{
						if (!this.ParseMessageImprint(this[i_].MessageImprint, ref HashAlgOID, ref ClaimedImprint))
							return ErrorInvalidTimestamp;
						
                        SBHashFunction.TElHashFunction Hash;
                        try
						{
							// An unknown hash algorithm is reported as its own error code instead
							// of as an invalid timestamp.
							Hash = new SBHashFunction.TElHashFunction(HashAlgOID, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
						}
						catch (SBHashFunction.EElHashFunctionUnsupportedError )
                        {
							return ErrorUnsupportedHashAlgorithm;
                        }
						
						byte[] HashResult;
						try
						{
							// Hashes the raw encoded bytes of the previous entry, so any change to
							// that entry's encoding breaks the chain even if its parsed content
							// looks the same.
							Buffer = PKCSMessage.TimestampedData[i_ - 1].EncodedValue;
							Hash.Update(Buffer, 0, Buffer != null ? Buffer.Length : 0);
							HashResult = Hash.Finish();
						}
						finally
						{
							object tempObject7 = Hash; SBUtils.__Global.FreeAndNil(ref tempObject7); Hash = (SBHashFunction.TElHashFunction)tempObject7;
						}
						
						if (!SBUtils.__Global.CompareContent(HashResult, ClaimedImprint))
							return ErrorInvalidTimestamp;
						
						i_--;
					} while (!(i_ == stop_));
				}

				// Verify the first timestamp's imprint
				if (!this.ParseMessageImprint(this[0].MessageImprint, ref HashAlgOID, ref ClaimedImprint))
					return ErrorInvalidTimestamp;
				
                SBHashFunction.TElHashFunction Hash1;
                try
				{
					Hash1 = new SBHashFunction.TElHashFunction(HashAlgOID, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
				}
				catch (SBHashFunction.EElHashFunctionUnsupportedError )
                {
					return ErrorUnsupportedHashAlgorithm;
                }
				
				byte[] HashResult1;
				try
                {
                    // Metadata enters the hash only when it is present and flagged as
                    // hash-protected, and it is fed before the content so the digest matches the
                    // order the timestamp was made over.
                    if (PKCSMessage.TimestampedData.MetaDataAvailable && PKCSMessage.TimestampedData.HashProtected)
                    {
    					Buffer = PKCSMessage.TimestampedData.WriteMetadata();
    					Hash1.Update(Buffer, 0, Buffer != null ? Buffer.Length : 0);
                    }
                    
					// Calculate the hash of the timestamped data
					if (PKCSMessage.TimestampedData.DataSource.Size > 0)
					{
						long tot = 0; 
						int ssr = 0;

						// Content is hashed in 32 KB chunks so large payloads are never held whole
						// in memory.
						SBUtils.__Global.SetLength(ref Buffer, 32768);  

						while (tot < PKCSMessage.TimestampedData.DataSource.Size)
						{
							// Reads by absolute offset, so the source position does not carry over
							// between reads; a short or zero read ends the loop early rather than
							// spinning.
							ssr = PKCSMessage.TimestampedData.DataSource.Read(Buffer, 0, Buffer != null ? Buffer.Length : 0, tot);
							if (ssr <= 0)
								break;
								
							Hash1.Update(Buffer, 0, ssr);
							tot += ssr;

							// Progress is reported after each chunk; a false return aborts by
							// raising the cancellation error, which the finally blocks below still
							// clean up after.
							if (!DoProgress(PKCSMessage.TimestampedData.DataSource.Size, tot))
								RaiseCancelledByUserError();
						}
					}
					else 
					if (DataStream != null)
                    {
						long tot = 0; 
						int ssr = 0;

						SBUtils.__Global.SetLength(ref Buffer, 32768);  

                        // A DataCount of zero means "everything from the current position to the
                        // end", so the stream must be seekable for Length to work.
                        if (DataCount == 0)
                            DataCount = DataStream.Length - DataStream.Position;
						while (tot < DataCount)
						{
							// Reads at most the bytes still remaining in DataCount, so a longer
							// stream never pushes more than DataCount bytes into the hash.
							ssr = DataStream.Read(Buffer, 0, (int)Math.Min(Buffer != null ? Buffer.Length : 0, DataCount - tot));
							if (ssr <= 0)
								break;
								
							Hash1.Update(Buffer, 0, ssr);
							tot += ssr;

							if (!DoProgress(DataCount, tot))
								RaiseCancelledByUserError();
						}
                    }
					HashResult1 = Hash1.Finish();
				}
				finally
				{
					object tempObject9 = Hash1; SBUtils.__Global.FreeAndNil(ref tempObject9); Hash1 = (SBHashFunction.TElHashFunction)tempObject9;
                    SBUtils.__Global.ReleaseArray(ref Buffer);
				}

				// ClaimedImprint here belongs to timestamp 0, overwriting the value left by the
				// chain loop above.
				if (!SBUtils.__Global.CompareContent(HashResult1, ClaimedImprint))
					return ErrorInvalidTimestamp;

				// Output the content
				if ((PKCSMessage.TimestampedData.DataSource.Size > 0) && (OutStream != null))
				{
					long tot = 0; 
					SBUtils.__Global.SetLength(ref Buffer, 32768);

					try
					{
						while (tot < PKCSMessage.TimestampedData.DataSource.Size)
						{
							int ssr = PKCSMessage.TimestampedData.DataSource.Read(Buffer, 0, Buffer != null ? Buffer.Length : 0, tot);
							if (ssr <= 0)
								break;

							OutStream.Write(Buffer, 0, ssr);
							tot += ssr;
						}
					}
					finally
					{
                        SBUtils.__Global.ReleaseArray(ref Buffer);
					}
				}
				return 0;
			}
			finally
			{
				object tempObject11 = PKCSMessage; SBUtils.__Global.FreeAndNil(ref tempObject11); PKCSMessage = (SBPKCS7.TElPKCS7Message)tempObject11;
			}
		}
		
		public TElMessageTimestampVerifier(Component AOwner) : base()
		{
			FDataURI = SBStrUtils.__Global.EmptyString;
			FFileName = SBStrUtils.__Global.EmptyString;
			FMediaType = SBStrUtils.__Global.EmptyString;
			FTimestamps = new ArrayList();
			FDisposed = false;
		}

		public TElMessageTimestampVerifier() :
			this(null)
		{
		}

        /// <summary>
        /// Frees every parsed timestamp before the list itself, since the list owns them.
        /// </summary>
        public override void Destroy()
        {
			int i_ = 0, stop_ = FTimestamps.Count - 1;
			if (i_ <= stop_)
			{
				stop_ += 1;
				do
				{
					((TElClientTSPInfo)(FTimestamps[i_])).Free();
					i_++;
				} while (!(i_ == stop_));
			}
			
            object tempObject1 = FTimestamps; SBUtils.__Global.FreeAndNil(ref tempObject1); FTimestamps = (System.Collections.ArrayList)tempObject1;
            
            base.Destroy();                     
        }
        
		/// <summary>
        /// Verifies the detached timestamp from a byte array.
        /// </summary>
		/// <param name="InBuffer">Input buffer cotaining the verified timestamp structure.</param>
		/// <param name="OutBuffer">Output buffer to be filled with timestamped data if it is stored inside the timestamp.</param>
		/// <param name="OutSize">Output buffer size. On call, must be set to the size of OutBuffer. On return, contains the amount of data written.</param>
        /// <returns>0 if successful, an error code otherwise.</returns>
		public virtual int Verify(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			int result;

			// Rejects early when OutBuffer is smaller than the input, and reports the input length
			// as the needed size, before any parsing.
			if (OutSize < (InBuffer != null ? InBuffer.Length : 0))
			{
				OutSize = (int)(InBuffer != null ? InBuffer.Length : 0);
				result = ErrorInsufficientBufferSpace;
				return result;
			}
			
			MemoryStream InStream = new MemoryStream();
			MemoryStream OutStream = new MemoryStream();
			try
			{	
				InStream.Write(InBuffer, 0, InBuffer != null ? InBuffer.Length : 0);
				InStream.Position = 0;

				result = Verify(InStream, OutStream);
				
				if (result == 0)
				{
					// The decoded content may still exceed OutSize; OutSize is then set to the
					// real length so the caller can retry with a larger buffer.
					if (OutStream.Length > OutSize)
					{
						OutSize = (int)(OutStream.Length);
						result = ErrorInsufficientBufferSpace;
					}
					else
					{
						OutSize = (int)(OutStream.Length);
						OutStream.Position = 0;
						OutStream.Read(OutBuffer, 0, OutSize);
					}
				}
				
			}
			finally
			{
				object tempObject3 = InStream; SBUtils.__Global.FreeAndNil(ref tempObject3); InStream = (System.IO.MemoryStream)tempObject3;
				object tempObject4 = OutStream; SBUtils.__Global.FreeAndNil(ref tempObject4); OutStream = (System.IO.MemoryStream)tempObject4;
			}
			return result;
		}
		
		/// <summary>
        /// Verifies the detached timestamp from a byte array.
        /// </summary>
		/// <param name="InBuffer">Input buffer containing the verified timestamp structure.</param>
		/// <param name="InStartIndex">Start index into the input buffer.</param>
		/// <param name="InSize">Size of the input buffer. </param>
		/// <param name="OutBuffer">Output buffer to be filled with timestamped data if it is stored inside the timestamp.</param>
		/// <param name="OutStartIndex">Start Index into the output buffer.</param>
        /// <param name="OutSize">Size of the output buffer. On call, must be set to the size of OutBuffer. On return, contains the amount of data written.</param>
        /// <returns>0 if successful, an error code otherwise.</returns>
        public int Verify(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer,
            				int OutStartIndex, ref int OutSize)
        {
			byte[] Output = null;
        	
        	int result;
        	// Copies the slice so the inner overload sees a zero-based array; Output is sized from
        	// the caller's OutSize so the capacity checks apply.
        	byte[] Input = SBUtils.__Global.CloneArray(InBuffer, InStartIndex, InSize);
			try
			{
				SBUtils.__Global.SetLength(ref Output, OutSize);
				
				result = this.Verify(Input, ref Output, ref OutSize);
				
		        if (result == 0)
		            SBUtils.__Global.SBMove(Output, 0, OutBuffer, OutStartIndex, OutSize);
			}
			finally
			{
                SBUtils.__Global.ReleaseArrays(ref Input, ref Output);
			}
            return result;
        }
        
		
		/// <summary>
        /// Verifies the detached timestamp from a stream.
        /// </summary>
		/// <param name="InStream">Input stream containing the verified timestamp structure</param>		
		/// <param name="OutStream">Output stream to be filled with timestamped data if it is stored inside the timestamp.</param>
		/// <param name="InCount">Amount of data to be read from the InStream.</param>
        /// <returns>0 if successful, an error code otherwise.</returns>
        public int Verify(Stream InStream, Stream OutStream, long InCount = 0)
        {
			// No separate data stream is given, so the data must be embedded in the package.
			return this.InternalVerify(InStream, null, OutStream, InCount, 0);
        }
        
		
		/// <summary>
        /// Verifies a detached timestamp against the supplied data where both timestamp data are supplied as byte arrays.
        /// </summary>
		/// <param name="Buffer">Timestamp structure buffer.</param>
		/// <param name="Data">Timestamped data buffer.</param>
        /// <returns>0 if successful, an error code otherwise.</returns>
		public virtual int VerifyDetached(byte[] Buffer, byte[] Data)
		{
			MemoryStream BufferStream = new MemoryStream();
			MemoryStream DataStream = new MemoryStream();
			try
			{	
				BufferStream.Write(Buffer, 0, Buffer != null ? Buffer.Length : 0);
				BufferStream.Position = 0;
				DataStream.Write(Data, 0, Data != null ? Data.Length : 0);
				DataStream.Position = 0;

				return this.VerifyDetached(BufferStream, DataStream, 0, 0);
			}
			finally
			{
				object tempObject2 = BufferStream; SBUtils.__Global.FreeAndNil(ref tempObject2); BufferStream = (System.IO.MemoryStream)tempObject2;
				object tempObject3 = DataStream; SBUtils.__Global.FreeAndNil(ref tempObject3); DataStream = (System.IO.MemoryStream)tempObject3;
			}
		}
		
		/// <summary>
        /// Verifies a detached timestamp against the supplied data where both timestamp data are supplied as byte arrays.
        /// </summary>
		/// <param name="Buffer">Buffer containing the verified timestamp structure. </param>
		/// <param name="Index">Start index into input buffer.</param>
		/// <param name="Size">Size of input buffer.</param>
		/// <param name="DataBuffer">Buffer containing bytes to be verified against the timestamp.</param>
		/// <param name="DataIndex">Start index into data input buffer.</param>
		/// <param name="DataSize">Size of data input buffer.</param>
        /// <returns>0 if successful, an error code otherwise.</returns>
        public int VerifyDetached(byte[] Buffer, int Index, int Size,
            byte[] DataBuffer, int DataIndex, int DataSize)
        {
			byte[] InputBuffer = SBUtils.__Global.CloneArray(Buffer, Index, Size);
			byte[] InputData = null;

			try
			{
                InputData = SBUtils.__Global.CloneArray(DataBuffer, DataIndex, DataSize);
                return this.VerifyDetached(InputBuffer, InputData);
            }
            finally
            {
                SBUtils.__Global.ReleaseArrays(ref InputBuffer, ref InputData);
            }
        }
        
		
		/// <summary>
        /// Takes two input streams, one containing the detached timestamp and another containing the timestamped
		/// data, and verifies the detached timestamp for the given data.
        /// </summary>
		/// <param name="InStream">Input stream containing the verified timestamp structure.</param>		
		/// <param name="DataStream">Input stream containing data to be verified against the timestamp.</param>
		/// <param name="InCount">Amount of input data to be read from InStream.</param>
		/// <param name="DataCount">Amount of data to be read from DataStream; 0 reads up to the end of the stream.</param>
        /// <returns>0 if successful, an error code otherwise.</returns>
        public int VerifyDetached(Stream InStream, Stream DataStream, long InCount = 0, long DataCount = 0)
        {
			// No output stream: detached verification only checks and never copies content out.
			return this.InternalVerify(InStream, DataStream, null, InCount, DataCount);
        }
       

		/// <summary>
		/// Tells whether the provided timestamp is a detached timestamp.
		/// </summary>
		/// <param name="Timestamp">Timestamp to test the type of.</param>
		/// <param name="DataURI">Optional data URI specified in the timestamp.</param>
		/// <param name="FileName">Optional data file name specified in the timestamp.</param>
		/// <returns>True, if the timestamp is a detached timestamp, false if not.</returns>
		public static bool IsTimestampDetached(byte[] Timestamp, ref string DataURI, ref string FileName)
		{
			SBPKCS7.TElPKCS7Message Message = new SBPKCS7.TElPKCS7Message();
			bool result = false;
			try
			{
				int ApiRet = Message.LoadFromBuffer(Timestamp);
				// A package counts as detached when it parses as timestamped data with no embedded
				// content. Parse failures or other content types return false with the ref strings
				// unchanged.
				if ((ApiRet == 0) && (Message.ContentType == SBPKCS7.TSBPKCS7ContentType.ctTimestampedData) && (Message.TimestampedData.DataSource.Size == 0))
				{
					result = true;
					DataURI = SBUtils.__Global.StringOfBytes(Message.TimestampedData.DataURI);
					FileName = SBStrUtils.__Global.UTF8ToStr(Message.TimestampedData.FileName);
				}
			}
			finally
			{
				object tempObject1 = Message; SBUtils.__Global.FreeAndNil(ref tempObject1); Message = (SBPKCS7.TElPKCS7Message)tempObject1;
			}
			
			return result;
		}

		/// <summary>
		/// Tells whether the provided timestamp is a detached timestamp.
		/// </summary>
		/// <param name="Timestamp">Timestamp structure containing the tested detached timestamp.</param>
		/// <param name="StartIndex">Start index into the timestamp buffer.</param>
		/// <param name="Size">Size of the timestamp buffer.</param>
		/// <param name="DataURI">Optional data URI specified in the timestamp.</param>
		/// <param name="FileName">Optional data file name specified in the timestamp.</param>
		/// <returns>True, if the timestamp is a detached timestamp, false if not.</returns>
		public static bool IsTimestampDetached(byte[] Timestamp, int StartIndex, int Size, ref string DataURI, 
			ref string FileName)
		{
			byte[] Buffer = SBUtils.__Global.CloneArray(Timestamp, StartIndex, Size);
			try
			{
				return IsTimestampDetached(Buffer, ref DataURI, ref FileName);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
		}

		/// <summary>
		/// Tells whether the provided timestamp is a detached timestamp.
		/// </summary>
		/// <param name="Timestamp">Stream containing the tested timestamp.</param>
		/// <param name="Count">Amount of data to be read from the input stream.</param>
		/// <param name="DataURI">Optional data URI specified in the timestamp.</param>
		/// <param name="FileName">Optional data file name specified in the timestamp.</param>
		/// <returns>True, if the timestamp is a detached timestamp, false if not.</returns>
		public static bool IsTimestampDetached(Stream Timestamp, ref string DataURI, ref string FileName, long Count = 0)
		{
			SBPKCS7.TElPKCS7Message Message = new SBPKCS7.TElPKCS7Message();
			bool result = false;
			try
			{
				// Count is narrowed to int, so values above int.MaxValue do not survive the cast.
				int ApiRet = Message.LoadFromStream(Timestamp, (int)(Count));
				if ((ApiRet == 0) && (Message.ContentType == SBPKCS7.TSBPKCS7ContentType.ctTimestampedData) && (Message.TimestampedData.DataSource.Size == 0))
				{
					result = true;
					DataURI = SBUtils.__Global.StringOfBytes(Message.TimestampedData.DataURI);
					FileName = SBStrUtils.__Global.UTF8ToStr(Message.TimestampedData.FileName);
				}
			}
			finally
			{
				object tempObject1 = Message; SBUtils.__Global.FreeAndNil(ref tempObject1); Message = (SBPKCS7.TElPKCS7Message)tempObject1;
			}
			return result;
		}

		/// <summary>
		/// Indexer property. Returns timestamp at the corresponding index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Timestamps")]
		public SBTSPClient.TElClientTSPInfo this[int Index] { get { return this.GetTimestamp(Index); } }

		/// <summary>
		/// Returns the count of timestamps.
		/// </summary>
		public int TimestampCount { get { return this.GetTimestampCount(); } }
		
		/// <summary>
		/// Retrieves the Data URI of the timestamp being verified.
		/// </summary>
		public string DataURI { get { return FDataURI; } }
		/// <summary>
		/// Retrieves the File Name of the timestamp being verified.
		/// </summary>
		public string FileName { get { return FFileName; } }
		/// <summary>
		/// Retrieves the Media Type of the timestamp being verified.
		/// </summary>
		public string MediaType { get { return FMediaType; } }
	}
}

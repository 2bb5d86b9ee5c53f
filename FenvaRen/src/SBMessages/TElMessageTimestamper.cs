/*
 * Builds a PKCS#7 timestamped-data message for content read from a stream, using one or more TSP
 * clients. The stream overload hashes the content with the first client's hash algorithm, putting
 * the encoded metadata first when requested, and asks that client for a timestamp. Each further
 * client then timestamps the encoding of the previous timestamp, which produces a chain. The
 * content is embedded from the same stream range unless IncludeContent is off, in which case a
 * DataURI or file name must be set. The byte-array overloads wrap the input in memory streams,
 * check the caller's capacity against an estimate first and copy the saved message back out.
 * Clients live in FTSPClientList and are reached by index; index 0 is also the TSPClient property.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


using SBTypes;
using SBConstants;
using SBUtils;
using SBTSPClient;
using SBHashFunction;
using SBCryptoProv;
using SBPKCS7;
using Global = SBUtils.__Global;

namespace SBMessages
{
//
//  TElMessageTimestamper
//
	[ToolboxItem(true)]
	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
    public partial class TElMessageTimestamper : TElMessageProcessor
    {
		private bool FUseUndefSize;
		private bool FIncludeContent;
		private bool FProtectMetadata;
		private string FDataURI;
		private string FFileName;
		private string FMediaType;

		/// <summary>
		/// Returns null for an out-of-range index instead of throwing, so this[0] is null while no
		/// client is added.
		/// </summary>
		protected TElCustomTSPClient GetTSPClients(int Index)
		{
            if ((Index >= 0) && (Index < FTSPClientList.Count))
                return (FTSPClientList[Index] as TElCustomTSPClient);
            return null;
		}

        protected int GetTSPClientsCount()
        {
            return FTSPClientList.Count;
        }

        protected TElCustomTSPClient GetTSPClient()
        {
			// default property getter
            return this[0];
        }

        /// <summary>
        /// Replaces the first client when one exists; otherwise appends it, which makes it the
        /// first client.
        /// </summary>
        protected void SetTSPClient(TElCustomTSPClient Client)
        {
			// default property setter
            if (FTSPClientList.Count > 0)
                FTSPClientList[0] = Client;
            else
                AddTSPClient(Client);
        }

        /// <summary>
        /// Upper-bound guess for the output buffer: 2048 bytes of overhead plus 4096 per client, so
        /// 10000 input bytes with two clients give 10000 + 2048 + 8192 = 20240.
        /// </summary>
        protected int CalculateEstimatedSize(int InputSize)
        {
            return InputSize + 2048 + 4096 * TSPClientsCount;
        }

	    // Public
        
		public TElMessageTimestamper(Component AOwner) : base()
		{
			// Defaults: content embedded, metadata not hashed, undefined-size encoding on, empty
			// URI, file name and media type, and an empty client list.
			FUseUndefSize = true;
			FIncludeContent = true;
			FProtectMetadata = false;
			FDataURI = SBStrUtils.__Global.EmptyString;
			FFileName = SBStrUtils.__Global.EmptyString;
			FMediaType = SBStrUtils.__Global.EmptyString;
			FTSPClientList = new TSBDisposableObjectList();
		}

	    public TElMessageTimestamper() : this(null)
        {
            // do nothing
        }
        
		public override void Destroy()
        {
			// Releases the client list before the base class teardown.
			object tempRefVar = FTSPClientList;
			Global.FreeAndNil(ref tempRefVar);
			FTSPClientList = (TSBDisposableObjectList)tempRefVar;
            base.Destroy();
        }

        public int Timestamp(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
        {
            int result = 0;
            int EstimatedSize;
            MemoryStream InStream;
            MemoryStream OutStream;
            object tempRefVar;

            EstimatedSize = CalculateEstimatedSize((InBuffer == null) ? 0 : InBuffer.Length);
            // Rejects up front when the capacity is below the estimate, returning 8196 and
            // reporting the estimate in OutSize without contacting any server.
            if (OutSize < EstimatedSize)
            {
                result = 8196;
                OutSize = EstimatedSize;
                return result;
            }
            InStream = new MemoryStream();
            OutStream = new MemoryStream();
            try
            {
                InStream.Write(InBuffer, 0, (InBuffer == null) ? 0 : InBuffer.Length);
                // Rewinds so the stream overload starts hashing and embedding from the first byte.
                InStream.Position = 0;
                result = Timestamp(InStream, OutStream);
                if (result == 0)
                {
                    // Copies the saved message when the capacity exceeds its length; otherwise
                    // OutSize reports that length and 8196 is returned.
                    if (OutSize > OutStream.Length)
                    {
                        OutSize = (int) OutStream.Length;
                        OutStream.Position = 0;
                        OutStream.Read(OutBuffer, 0, OutSize);
                    }
                    else
                    {
                        OutSize = (int)OutStream.Length;
                        result = 8196;
                    }
                }
            }
            finally
            {
                tempRefVar = InStream;
                Global.FreeAndNil(ref tempRefVar);
                InStream = (MemoryStream)tempRefVar;
                tempRefVar = OutStream;
                Global.FreeAndNil(ref tempRefVar);
                OutStream = (MemoryStream)tempRefVar;
            }
            return result;
        }

        public int Timestamp(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex,
            ref int OutSize)
        {
            int result = 0;
            byte[] TextBuffer = null;
            byte[] OutBufTemp = null;

            // Copies a slice only when the range is not the whole array; otherwise the whole input
            // is cloned.
            if ((InStartIndex > 0) || (InSize != ((InBuffer == null) ? 0 : InBuffer.Length)))
            {
                Global.SetLength(ref TextBuffer, InSize);
                Global.SBMove(InBuffer, InStartIndex, TextBuffer, 0, InSize);
            }
            else
                TextBuffer = Global.CloneArray(InBuffer);
            try
            {
                // OutSize is both the capacity of the temporary buffer and, after the call, the
                // produced or required length.
                Global.SetLength(ref OutBufTemp, OutSize);
                result = Timestamp(TextBuffer, ref OutBufTemp, ref OutSize);
                if ((result == 0) && (OutSize > 0))
                    Global.SBMove(OutBufTemp, 0, OutBuffer, OutStartIndex, OutSize);
            }
            finally
            {
                Global.ReleaseArrays(ref TextBuffer, ref OutBufTemp);
            }
            return result;
        }

        public int Timestamp(Stream InStream, Stream OutStream, long InCount = 0)
        {
            int result = 0;
            int i;
            long FStart;
            long FPosition;
            TElPKCS7Message Msg;
            byte[] Hash;
            byte[] Timestamp = null;
            byte[] Buf = null;
            int ReadCount;
            int ServerResult;
            int FailureInfo;
            object tempRefVar;

			TElHashFunction Hashfunc = null;
            EElHashFunctionUnsupportedError HFError;

            Global.CheckLicenseKey(7);

            if (Global.GetTimeLen() != 1)
                __Global.TickCounter();
            // Without embedded content, a DataURI or file name must say where the data lives;
            // otherwise 8228 is returned before any work.
            if (!FIncludeContent && ((FDataURI == null) || (FDataURI.Length == 0)) &&
                ((FFileName == null) || (FFileName.Length == 0)))
                return 8228;
            // At least one client is required; 8217 otherwise.
            if (TSPClientsCount < 1)
                return 8217;
            Msg = new TElPKCS7Message();
			Msg.ContentType = TSBPKCS7ContentType.ctTimestampedData;
            try
            {
				// DataURI and MediaType are converted with BytesOfString, and the file name as
				// UTF-8.
				Msg.TimestampedData.DataURI = Global.BytesOfString(FDataURI);
				Msg.TimestampedData.FileName = SBStrUtils.__Global.StrToUTF8(FFileName);
				Msg.TimestampedData.MediaType = Global.BytesOfString(FMediaType);
				Msg.TimestampedData.HashProtected = FProtectMetadata;
				// Metadata counts as present when metadata protection is on or a file name or
				// media type is set; a DataURI alone does not count.
				Msg.TimestampedData.MetaDataAvailable = FProtectMetadata || (FFileName != null && FFileName.Length > 0)
						|| (FMediaType != null && FMediaType.Length > 0);
				Msg.UseUndefSize = FUseUndefSize;
                try
                {
					// The first client's hash algorithm decides how the content is hashed; an
					// unsupported one returns 8212, and the outer finally frees the message.
					Hashfunc = new TElHashFunction(this[0].HashAlgorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
					
				}
                catch(EElHashFunctionUnsupportedError e)
                {
                        HFError = e;
						result = 8212;
                        return result;
                }

                try
                {
                    // When metadata is protected, its encoding is hashed before the content, so
                    // the first timestamp covers both.
                    if (Msg.TimestampedData.MetaDataAvailable &&
                        FProtectMetadata)
                    {
                        Buf = Msg.TimestampedData.WriteMetadata();
						Hashfunc.Update(Buf);
                    }
                    FStart = InStream.Position;
                    FPosition = InStream.Position;
                    // InCount 0 means everything from the current position to the end: position
                    // 100 in a 1000-byte stream hashes 900 bytes.
                    if (InCount == 0)
                        InCount = InStream.Length - FStart;
                    Global.SetLength(ref Buf, 32768);
                    // If Read returns 0 before InCount bytes are read, the loop stops early.
                    while (!(FPosition >= FStart + InCount))
                    {
                        // Reads at most 32768 bytes or what remains of the range, so no bytes past
                        // FStart + InCount are hashed.
                        ReadCount = InStream.Read(Buf, 0, (int)Math.Min((Buf == null) ? 0 : Buf.Length, FStart + InCount - FPosition));
                        if (ReadCount > 0)
                        {
							Hashfunc.Update(Buf, 0, ReadCount);
                            FPosition += ReadCount;
                            // Progress is reported against the stream's total length and absolute
                            // position; a false return from DoProgress aborts through
                            // RaiseCancelledByUserError.
                            if (!DoProgress(InStream.Length, FPosition))
                                RaiseCancelledByUserError();
                        }
                        else
                            break;
                    }
					Hash = Hashfunc.Finish();
                }
                finally
                {
					tempRefVar = Hashfunc;
					Global.FreeAndNil(ref tempRefVar);
					Hashfunc = (TElHashFunction)tempRefVar;
                    Global.ReleaseArray(ref Buf);
                }

                // Rewinds to the range start so the same bytes can be embedded later by
                // DataSource.
                InStream.Position = FStart;

                // A non-zero result or an empty token from the first client yields 8229.
                result = this[0].Timestamp(Hash, out ServerResult, out FailureInfo, out Timestamp);
                if ((result != 0) || (Timestamp == null) || (Timestamp.Length == 0))
                {
                    result = 8229;
                    return result;
                }
                // AddTimestamp creates entry 0, which receives the encoded token.
                Msg.TimestampedData.AddTimestamp();
                Msg.TimestampedData[0].EncodedTimestamp = Global.CloneArray(Timestamp);
                // Each further client stamps a hash of the previous entry's timestamp-and-CRL
                // encoding, using its own hash algorithm; with three clients, client 1 covers
                // entry 0 and client 2 covers entry 1.
                for (i = 1; i < TSPClientsCount; i++)
                {
                    try
                    {
						Hashfunc = new TElHashFunction(this[i].HashAlgorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
					}
                    catch(EElHashFunctionUnsupportedError e)
                    {
                            HFError = e;
							result = 8212;
                            return result;
                    }

                    try
                    {
                        Buf = Msg.TimestampedData.WriteTimestampAndCRL(Msg.TimestampedData[i - 1]);
						Hashfunc.Update(Buf);
						Hash = Hashfunc.Finish();
                    }
                    finally
					{
						tempRefVar = Hashfunc;
						Global.FreeAndNil(ref tempRefVar);
						Hashfunc = (TElHashFunction)tempRefVar;
                        Global.ReleaseArray(ref Buf);
                    }

                    // A failure anywhere in the chain returns 8229 before anything is written to
                    // OutStream.
                    result = this[i].Timestamp(Hash, out ServerResult, out FailureInfo, out Timestamp);
                    if ((result != 0) || (Timestamp == null) || (Timestamp.Length == 0))
                    {
                        result = 8229;
                        return result;
                    }
                    Msg.TimestampedData.AddTimestamp();
                    Msg.TimestampedData[i].EncodedTimestamp = Global.CloneArray(Timestamp);
                }
                // Content is referenced by stream range, so InStream must stay readable until
                // SaveToStream completes.
                if (FIncludeContent)
                    Msg.TimestampedData.DataSource.Init(InStream, FStart, InCount);
                Msg.SaveToStream(OutStream);
                result = 0;
            }
            finally
            {
                tempRefVar = Msg;
                Global.FreeAndNil(ref tempRefVar);
                Msg = (TElPKCS7Message)tempRefVar;
            }
            return result;
        }

        public int AddTSPClient(TElCustomTSPClient Client)
        {
            return FTSPClientList.Add(Client);
        }

        /// <summary>
        /// Out-of-range indexes are ignored without error.
        /// </summary>
        public void RemoveTSPClient(int Index)
        {
            if ((Index >= 0) && (Index < FTSPClientList.Count))
                FTSPClientList.RemoveAt(Index);
        }

        public void RemoveTSPClient(TElCustomTSPClient Client)
        {
            FTSPClientList.Remove(Client);
        }


		/// <summary>
		/// IndexerName exposes this indexer as TSPClients to languages that use named indexed
		/// properties.
		/// </summary>
		[IndexerName("TSPClients")]
        public TElCustomTSPClient this[int Index]
        {
            get
            {
                return GetTSPClients(Index);
            }
        }
        
		public int TSPClientsCount
        {
            get
            {
                return GetTSPClientsCount();
            }
        }
        
		/// <summary>
		/// Alias for the client at index 0; setting it replaces that client or adds the first one.
		/// </summary>
		public TElCustomTSPClient TSPClient
        {
            get
            {
                return GetTSPClient();
            }
            set
            {
                SetTSPClient(value);
            }
        }

		public bool IncludeContent
		{
			get
			{
			    return FIncludeContent;
			}
			set
			{
				FIncludeContent = value;
			}
		}

		public bool ProtectMetadata
		{
			get
			{
			    return FProtectMetadata;
			}
			set
			{
				FProtectMetadata = value;
			}
		}

		public string DataURI
		{
			get
			{
			    return FDataURI;
			}
			set
			{
				FDataURI = value;
			}
		}

		public string FileName
		{
			get
			{
			    return FFileName;
			}
			set
			{
				FFileName = value;
			}
		}

		public string MediaType
		{
			get
			{
			    return FMediaType;
			}
			set
			{
				FMediaType = value;
			}
		}

		public bool UseUndefSize
		{
			get
			{
				return FUseUndefSize;
			}
			set
			{
				FUseUndefSize = value;
			}
		}
	}
}

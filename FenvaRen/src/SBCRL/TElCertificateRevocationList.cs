/*
 * Reads, edits and writes X.509 certificate revocation lists held as DER or Base64 bytes.
 * LoadFromBuffer decodes Base64 input into FCRLBinary and parses it in one of two ways. The legacy
 * way builds a full ASN.1 tree and walks it with ParseCertList and ParseRevokedCertificates. The
 * default way registers tag-path handlers on a streaming processor. Those handlers read straight
 * from FCRLBinary by offset and report failures through FAsyncLoadResult. Revoked entries live in
 * FItems. The Add, Remove and IndexOf methods match a certificate first by issuer name and then by
 * serial number. SaveCertList builds the to-be-signed structure back into an ASN.1 tree.
 */
namespace SBCRL
{
	using System.Runtime.InteropServices;
	using SBTypes;
	using SBConstants;
	using System.Collections;
	using System;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.IO;
	using SBUtils;
	using SBAlgorithmIdentifier;
	using SBASN1Tree;
	using SBX509;
	using SBStrUtils;
	using SBEncoding;
	using SBPEM;
	using SBRandom;

	[ToolboxItem(true), ComVisible(true), SBTypes.PopulateAsyncMethods(true)]
	public class TElCertificateRevocationList : TElAbstractCRL
	{
		#region Fields
		/// <summary>
		/// Holds the TElRevocationItem entries in file order. The list owns them: ClearList, both
		/// Remove overloads and Destroy free each item before dropping it.
		/// </summary>
		protected internal ArrayList FItems;
		/// <summary>
		/// Error code that the stream-walk handlers set. When it is nonzero,
		/// LoadFromBufferStreamWalk returns it in place of the processor's own outcome, so it must
		/// be reset to 0 before each walk.
		/// </summary>
		protected internal int FAsyncLoadResult;
        /// <summary>
        /// Scratch state for the entry extension being walked. The OID bytes go here, with
        /// FAsyncExtOIDLen giving the valid length. The buffer only grows, so it can be longer than
        /// the current OID.
        /// </summary>
        protected internal byte[] FAsyncExtOID;
        protected internal int FAsyncExtOIDLen;
        /// <summary>
        /// Criticality flag of the current entry extension. The sequence handler resets it, and the
        /// BOOLEAN handler sets it when that element is present.
        /// </summary>
        protected internal bool FAsyncExtCritical;
		#endregion

		#region Methods
		/// <summary>
		/// Passes the reference through an object variable so the library's untyped FreeAndNil can
		/// be used on any class-typed field or local, then writes the outcome back into the typed
		/// reference.
		/// </summary>
		private static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T)Temp;
		}

		/// <summary>
		/// Parses the to-be-signed part of a CRL from a tree tag. The position moves through:
		/// optional version, signatureAlgorithm, issuer, thisUpdate, optional nextUpdate, optional
		/// revoked list, optional [0] extensions. The fields up to thisUpdate are mandatory. Once
		/// thisUpdate is read the result becomes 0, so every later early return reports success.
		/// </summary>
		protected internal int ParseCertList(TElASN1ConstrainedTag Tag)
		{
            // Default failure code, returned by every structural early exit before thisUpdate is
            // accepted.
            var result = 8705;

            // 48 is the DER SEQUENCE tag. An empty sequence cannot even hold the signature
            // algorithm.
            if ((Tag.TagId != 48) || (Tag.Count < 1))
                return result;

            var Position = 0;

            // A primitive first element can only be the version INTEGER. A constructed first
            // element means the version was omitted, and FVersion keeps the value the caller set
            // (LoadFromBuffer resets it to 0).
            if (!Tag.GetField(Position).IsConstrained)
            {
                var vTagVersion = Tag.GetField(Position);

                // The version must be a one-byte INTEGER (tag 2) holding 1 or 2. Either value is
                // treated as a v2 list.
                if (((vTagVersion.TagId != 2) ||
                    (((TElASN1SimpleTag)vTagVersion).Content == null ||
                        ((TElASN1SimpleTag)vTagVersion).Content.Length != 1)) || ((((TElASN1SimpleTag)vTagVersion).Content[0] !=
                        2) && (((TElASN1SimpleTag)vTagVersion).Content[0] != 1)))
                {
                    return result;
                }

                // FVersion 2 is what later allows entry extensions and CRL extensions. Without it,
                // those cause error 8709.
                FVersion = 2;
                Position++;
            }

            // Frees the algorithm left from an earlier load before a new one replaces it.
            if (FSignatureAlgorithm != null)
                FreeAndNil(ref FSignatureAlgorithm);

            try
            {
                // If the element is not constructed, the cast throws inside the try, so a
                // malformed field ends up as error 8706 unless the global handler asks for a
                // rethrow.
                FSignatureAlgorithm = TElAlgorithmIdentifier.CreateFromTag((TElASN1ConstrainedTag)Tag.GetField(Position));
            }
            catch (System.Exception E)
            {
                // DefaultExceptionHandler decides whether the exception propagates. When it
                // returns false, the failure becomes a return code.
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                return 8706;
            }

            Position++;

            // Issuer and thisUpdate are mandatory, so running out of fields here is a failure.
            if ((Position >= Tag.Count))
                return result;

            if ((!Tag.GetField(Position).IsConstrained))
                return result;

            // The issuer Name must be a constructed tag that FIssuer can load.
            if (!FIssuer.LoadFromTag((TElASN1ConstrainedTag)Tag.GetField(Position), false))
                return result;

            Position++;

            if ((Position >= Tag.Count))
                return result;

            {
                // thisUpdate must be a primitive time. Tag 23 is UTCTime and tag 24 is
                // GeneralizedTime, and each is decoded from its raw content bytes as a string.
                if (Tag.GetField(Position).IsConstrained)
                    return result;

                var ThisUpdateTag = Tag.GetField(Position).TagId;

                if ((ThisUpdateTag == 23))
                {
                    FThisUpdate = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Tag.GetField(Position)).Content), false);
                }
                else
                {
                    if ((ThisUpdateTag == 24))
                    {
                        FThisUpdate = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Tag.GetField(Position)).Content));
                    }
                    else
                    {
                        return result;
                    }
                }

                Position++;
            }
            // Everything from here on is optional, so the minimal valid list (algorithm, issuer,
            // thisUpdate) already succeeds.
            result = 0;

            // No nextUpdate and nothing after it. MinValue marks nextUpdate as absent, and
            // SaveCertList relies on this to omit the field.
            if ((Position >= Tag.Count))
            {
                FNextUpdate = System.DateTime.MinValue;
                
                return result;
            }
            
            // nextUpdate is told apart from the revoked list by being primitive. The revoked list
            // and the extensions are both constructed.
            if ((!Tag.GetField(Position).IsConstrained))
            {
                byte NextUpdateTag = Tag.GetField(Position).TagId;
                
                if ((NextUpdateTag == 23))
                {
                    FNextUpdate = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Tag.GetField(Position)).Content), false);
                }
                else
                {
                    if ((NextUpdateTag == 24))
                    {
                        FNextUpdate = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Tag.GetField(Position)).Content));
                    }
                    else
                    {
                        return result;
                    }
                }
                
                Position++;
            }

            if ((Position >= Tag.Count))
                return result;

            // A constructed SEQUENCE at this point is the revokedCertificates list. If it is
            // missing, the next field may still be the [0] extensions.
            if ((Tag.GetField(Position).IsConstrained && (Tag.GetField(Position).TagId == 48)))
            {
                // An entry parse error becomes the result and is returned before the extensions
                // are read.
                result = this.ParseRevokedCertificates((TElASN1ConstrainedTag)Tag.GetField(Position));

                if ((result != 0))
                    return result;

                Position++;
            }

            if ((Position >= Tag.Count))
                return result;

            // Tag 160 is the constructed context tag [0] that wraps the CRL extensions. Any other
            // trailing field is ignored and the result is still success.
            if ((Tag.GetField(Position).IsConstrained && (Tag.GetField(Position).TagId == 160))) 
            {
                // Extensions are allowed only on version 2 lists.
                if ((FVersion != 2))
                {
                    return 8709;    
                }
                
                // The [0] wrapper is passed whole, and FExtensions reads the inner SEQUENCE from
                // it.
                FExtensions.LoadFromTag((TElASN1ConstrainedTag)Tag.GetField(Position));
            }
            else
            {
                return result;
            }

            return 0;
        }

        /// <summary>
        /// Appends one TElRevocationItem per revokedCertificates entry to FItems. Each entry must
        /// be a SEQUENCE of serial INTEGER, a UTCTime or GeneralizedTime revocation date, and
        /// optional extensions. The first malformed entry stops parsing with 8705, and items
        /// already appended stay in the list.
        /// </summary>
        protected internal int ParseRevokedCertificates(TElASN1ConstrainedTag Tag)
        {
            var result = 8705;
            var CRDate = System.DateTime.MinValue;
            
            var RCTag = Tag.TagId;

            if ((RCTag != 48))
            {
                return result;
            }

            // Pre-sizes the list for all entries plus spare room. For example, 500 entries reserve
            // 1524 slots.
            FItems.Capacity = (Tag.Count + 1024);

            var i = 0;
            var L = Tag.Count - 1;

            // A do-while over 0..Count-1, guarded so that an empty revoked list appends nothing
            // and returns 0.
            if ((i <= L))
            {
                var _to = L + 1;

                do
                {
                    // Each entry must itself be a constructed SEQUENCE (48).
                    if ((!Tag.GetField(i).IsConstrained || (Tag.GetField(i).TagId != 48)))
                    {
                        return result;
                    }
                    
                    var Seq = (TElASN1ConstrainedTag)Tag.GetField(i);

                    // Serial number and revocation date are both mandatory, so two fields is the
                    // minimum.
                    if ((Seq.Count < 2))
                    {
                        return result;
                    }

                    if ((Seq.GetField(0).IsConstrained || (Seq.GetField(0).TagId != 2)))
                    {
                        return result;
                    }

                    var Number = ((TElASN1SimpleTag)Seq.GetField(0)).Content;

                    // The revocation date accepts tag 23 (UTCTime) or 24 (GeneralizedTime) and is
                    // decoded from its content bytes as text.
                    if ((!Seq.GetField(1).IsConstrained && (Seq.GetField(1).TagId == 23)))
                    {
                        CRDate = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Seq.GetField(1)).Content), false);
                    }
                    else if ((!Seq.GetField(1).IsConstrained && (Seq.GetField(1).TagId == 24)))
                    {
                        CRDate = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Seq.GetField(1)).Content));
                    }
                    else
                    {
                        return result;
                    }

                    // A third field means the entry has extensions, which version 1 lists may not
                    // carry.
                    if ((Seq.Count == 3 && FVersion != 2))
                    {
                        return 8709;
                    }

                    // Extensions are parsed now only when delayed loading is off or the legacy
                    // mode is on. An entry without extensions is marked loaded straight away, so
                    // nothing is attempted later for it.
                    var Item = new TElRevocationItem(this);

                    // Extensions
                	if ((Seq.Count == 3 && (!FUseDelayedLoad || FUseLegacyLoadMode)))
                    {
                        result = Item.Extensions.LoadFromTag((TElASN1ConstrainedTag)Seq.GetField(2));
                    }
                    else if (Seq.Count == 2)
                    {
                        Item.Extensions.FLoaded = true;
                    }

                    // The serial is the raw INTEGER content, including any leading zero byte that
                    // DER keeps for sign.
                    Item.SerialNumber = Number;

                    Item.RevocationDate = CRDate;

                    FItems.Add(Item);

                    i++;
                }
                while (!(i == _to));
            }
            
            return 0;
        }

        /// <summary>
        /// Writes the to-be-signed CRL structure into Tag, in this order: version,
        /// signatureAlgorithm, issuer, thisUpdate, optional nextUpdate, optional revoked list,
        /// optional [0] extensions. FSignatureAlgorithm must be set first, because it is
        /// dereferenced without a check.
        /// </summary>
        protected internal void SaveCertList(TElASN1ConstrainedTag Tag, TElX509Certificate Certificate)
        {
			// ver
			Tag.TagId = 48;

			// AddField(false) adds a primitive child and returns its index, which GetField turns
			// into the tag.
			var temp = Tag.GetField(Tag.AddField(false));
            var Integer = (TElASN1SimpleTag)temp;
            Integer.TagId = 2;

            // The version is always written as INTEGER 1, the encoding of a v2 list, whatever
            // FVersion holds.
            var Content = SBUtils.__Global.GetByteArrayFromByte(((byte) (1)));
            Integer.Content = Content;
			SBUtils.__Global.ReleaseArray(ref Content);

            // signatureAlgorithm
            var vSeq_ = Tag.GetField(Tag.AddField(true));
            var vSeq = (TElASN1ConstrainedTag)vSeq_;
            FSignatureAlgorithm.SaveToTag(vSeq);

            // issuer
            vSeq_ = Tag.GetField(Tag.AddField(true));
            vSeq = (TElASN1ConstrainedTag)vSeq_;

            FIssuer.SaveToTag(vSeq);

            // thisUpdate
            {
				var temp0 = Tag.GetField(Tag.AddField(false));
				var v = (TElASN1SimpleTag)temp0;

				// Dates before 2050 are written as UTCTime (23), and later dates as
				// GeneralizedTime (24). For example, a year of 2049 gives tag 23 and a year of
				// 2050 gives tag 24.
				if ((FThisUpdate.Year < 2050))
				{
					v.TagId = 23;
					Content = (byte[])(TByteArrayConst)SBUtils.__Global.DateTimeToUTCTime(FThisUpdate, false);
					v.Content = Content;
					SBUtils.__Global.ReleaseArray(ref Content);
				}
				else
				{
					v.TagId = 24;
					Content = (byte[])(TByteArrayConst)SBUtils.__Global.DateTimeToGeneralizedTime(FThisUpdate);
					v.Content = Content;
					SBUtils.__Global.ReleaseArray(ref Content);
				}
			}

            // Next Update
			if ((FNextUpdate != System.DateTime.MinValue))
			{
				// A nextUpdate of MinValue means absent, so nothing is written for it.
				var temp1 = Tag.GetField(Tag.AddField(false));
				var v = (TElASN1SimpleTag)temp1;

				if ((FNextUpdate.Year < 2050))
				{
					v.TagId = 23;
					Content = (byte[])(TByteArrayConst)SBUtils.__Global.DateTimeToUTCTime(FNextUpdate, false);
					v.Content = Content;
					SBUtils.__Global.ReleaseArray(ref Content);
				}
				else
				{
					v.TagId = 24;
					Content = (byte[])(TByteArrayConst)SBUtils.__Global.DateTimeToGeneralizedTime(FNextUpdate);
					v.Content = Content;
					SBUtils.__Global.ReleaseArray(ref Content);
				}
			}

            // CRLEntry Sequence
            if ((FItems.Count > 0))
            {
				// The revoked list is left out entirely when there are no items.
				var temp2 = Tag.GetField(Tag.AddField(true));
				var v = (TElASN1ConstrainedTag)temp2;
                SaveRevokedCertificates(v);
            }

			// CRLExtensions
			if ((FExtensions.Included != 0 || FExtensions.OtherCount > 0))
			{
				// Extensions are written when any known extension is marked included or when
				// unrecognised extensions are held.
				var temp2 = Tag.GetField(Tag.AddField(true));
				var v = (TElASN1ConstrainedTag)temp2;

				// The extensions SEQUENCE is nested inside an explicit [0] (160) wrapper, the form
				// ParseCertList and HandleSPTBSExtensions expect to read back.
				v.TagId = 160;

				var temp3 = v.GetField(v.AddField(true));
				var v2 = (TElASN1ConstrainedTag)temp3;
				FExtensions.SaveToTag(v2);
			}
        }

        /// <summary>
        /// Writes each item in FItems as a SEQUENCE of serial INTEGER, revocation date and, when
        /// present, an extensions SEQUENCE. The item order is kept, so reading the output back
        /// gives the same indexes.
        /// </summary>
        protected internal void SaveRevokedCertificates(TElASN1ConstrainedTag Tag)
        {
			Tag.TagId = 48;
			var i = 0;
			var L = FItems.Count - 1;
			
			if ((i <= L))
			{
				var _to = L + 1;

				do
				{
					// Entry
					var crlEntry = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
                    crlEntry.TagId = 48;

                    // userCertificate
                    var integer = (TElASN1SimpleTag)crlEntry.GetField(crlEntry.AddField(false));
                    integer.TagId = 2;
                    // The stored serial bytes are written as they are, with no re-encoding of sign
                    // or length.
                    integer.Content = (FItems[i] as TElRevocationItem).SerialNumber;

                    // revocationDate
					var crdate = (TElASN1SimpleTag)crlEntry.GetField(crlEntry.AddField(false));
					var rd = (FItems[i] as TElRevocationItem).RevocationDate;

					// The same 2050 rule as the list dates picks UTCTime or GeneralizedTime for
					// each entry.
					if (rd.Year < 2050)
					{
						crdate.TagId = 23;
						var rvdate = (byte[])(TByteArrayConst)SBUtils.__Global.DateTimeToUTCTime((FItems[i] as TElRevocationItem).RevocationDate, false);
						crdate.Content = rvdate;
						SBUtils.__Global.ReleaseArray(ref rvdate);
					}
					else
					{
						crdate.TagId = 24;
						var rvdate = (byte[])(TByteArrayConst)SBUtils.__Global.DateTimeToGeneralizedTime((FItems[i] as TElRevocationItem).RevocationDate);
						crdate.Content = rvdate;
						SBUtils.__Global.ReleaseArray(ref rvdate);
					}

					// The extensions field is emitted under the same condition as the CRL-level
					// extensions, so entries without extensions stay two-element sequences.
					if (((FItems[i] as TElRevocationItem).Extensions.Included != 0 || (FItems[i] as TElRevocationItem).Extensions.OtherCount > 0))
					{
						var crlEntryExt_ = crlEntry.GetField(crlEntry.AddField(true));
						var crlEntryExt = (TElASN1ConstrainedTag)crlEntryExt_;

						(FItems[i] as TElRevocationItem).Extensions.SaveToTag(crlEntryExt);
					}

					i++;
				}
				while (!(i == _to));
			}
        }
        
        /// <summary>
        /// Frees items from the end of the list and drops the cached encoding and the to-be-signed
        /// offsets. Clear and Destroy both rely on this, and after a Clear the old encoded bytes
        /// are no longer available to Assign.
        /// </summary>
        protected internal void ClearList()
        {
            while (FItems.Count > 0)
            {
                if (FItems[FItems.Count - 1] != null)
                    (FItems[FItems.Count - 1] as TElRevocationItem).Free();

                FItems.RemoveAt(FItems.Count - 1);
            }

            // The TBS offsets refer into FCRLBinary, so they are reset together with it.
            SBUtils.__Global.SetLength(ref FCRLBinary, 0);
            FTBSOffset = 0;
            FTBSLen = 0;
        }

        protected internal int GetCount()
        {
            return FItems.Count;
        }

        /// <summary>
        /// Stores the item as given, without any issuer or duplicate checks and without copying it.
        /// </summary>
        protected internal override bool AddItemToList(TElRevocationItem Item)
        {
            FItems.Add(Item);
            return true;
        }
        
        /// <summary>
        /// Stream-walk handler for the to-be-signed SEQUENCE. It records its offset and size within
        /// FCRLBinary, the same values the legacy loader takes from the tree, and lets the walk
        /// enter its children.
        /// </summary>
        protected internal void HandleSPTBSCertList(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            FTBSOffset = (int)TagInfo.Offset;
            FTBSLen = (int)TagInfo.Size;
            Action = TSBASN1TagPathAction.tpaContinue;
        }

        /// <summary>
        /// Handlers read FCRLBinary directly using TagInfo offsets. This only works because
        /// LoadFromBuffer passes FCRLBinary at start index 0 to the walker.
        /// </summary>
        protected internal void HandleSPTBSVersion(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            // The same rule as the legacy parser: a one-byte INTEGER holding 1 or 2, or else the
            // walk is terminated.
            if (((TagInfo.ContentSize != 1 || (((FCRLBinary[(int)TagInfo.ContentOffset] != 2) && (FCRLBinary[(int)TagInfo.ContentOffset] != 1)))))) 
            	{
                Action = TSBASN1TagPathAction.tpaTerminate;
            }
            else
            {
                FVersion = 2;
                Action = TSBASN1TagPathAction.tpaContinue;
            }
        }

        /// <summary>
        /// Registered for both position 1 (after a version) and position 0 (no version). When it
        /// fires at index 0, every known path whose third step starts at 1 or later is moved down
        /// one place, so the later handlers match. For example, the issuer path 2,2 becomes 1,1 and
        /// thisUpdate 3,3 becomes 2,2.
        /// </summary>
        protected internal void HandleSPTBSSignatureAlgorithm(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            if (TagInfo.Index == 0)
            {
				// The loop runs L over 0..PathCount-1. The bound is stepped up by one so that the
				// equality test ends it after the last path.
				var i = ((TElASN1SmartStreamProcessor)Sender).PathCount - 1;
				var L = 0;
				bool iterate_to = false;
				if (L <= i)
				{
					i++;
					iterate_to = true;
				}
				while (iterate_to)
				{
					var arg = ((TElASN1SmartStreamProcessor)Sender)[L];

					if ((arg.ElementCount >= 3 && (arg[0].Equals(48, true, 0, 0) &&
						arg[1].Equals(48, true, 0, 0) && (arg[2].MinIndex >= 1))))
					{
						// SEQUENCE sequence
						// SEQUENCE ">0" sequence
						// SEQUENCE ">0" ">1" index
						arg[2].MinIndex = arg[2].MinIndex - 1;
						arg[2].MaxIndex = arg[2].MaxIndex - 1;
					}
					L++;
					if (L == i)
						iterate_to = false;
				}
			}

            // Any algorithm from an earlier load is freed before it is replaced.
            if (FSignatureAlgorithm != null)
                FreeAndNil(ref FSignatureAlgorithm);

            try
            {
                // The algorithm is parsed from the whole tag range. tpaSkip then stops the walker
                // from descending into it, because no child paths are registered.
                FSignatureAlgorithm = TElAlgorithmIdentifier.CreateFromBuffer(FCRLBinary, (int)TagInfo.Offset, (int)TagInfo.Size);
                Action = TSBASN1TagPathAction.tpaSkip;
            }
            catch (System.Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                FAsyncLoadResult = 8706;
                Action = TSBASN1TagPathAction.tpaTerminate;
            }
        }

        /// <summary>
        /// The issuer Name is loaded from its byte range and its subtree is skipped. A Name that
        /// fails to load terminates the walk.
        /// </summary>
        protected internal void HandleSPTBSIssuer(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            if (FIssuer.LoadFromBuffer(FCRLBinary, (int)TagInfo.Offset, (int)TagInfo.Size, false))
            {
                Action = TSBASN1TagPathAction.tpaSkip;
            }
            else
            {
                Action = TSBASN1TagPathAction.tpaTerminate;
            }
        }

        /// <summary>
        /// Decodes thisUpdate from its content bytes read as UTF-8 text. Tag 23 is UTCTime and 24
        /// is GeneralizedTime, and any other tag terminates the walk.
        /// </summary>
        protected internal void HandleSPTBSThisUpdate(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            var S = SBStrUtils.__Global.UTF8ToStr(SBUtils.__Global.CloneArray(FCRLBinary, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize));
            Action = TSBASN1TagPathAction.tpaContinue;
            if ((TagInfo.TagID == 23))
            {
                FThisUpdate = SBUtils.__Global.UTCTimeToDateTime(S, false);
            }
            else
            {
                if ((TagInfo.TagID == 24))
                {
                    FThisUpdate = SBUtils.__Global.GeneralizedTimeToDateTime(S);
                }
                else
                {
                    Action = TSBASN1TagPathAction.tpaTerminate;
                }
            }
        }
        
        /// <summary>
        /// The same decoding as thisUpdate, but stored in FNextUpdate. It is registered only for
        /// position 4, where nextUpdate sits when a version is present.
        /// </summary>
        protected internal void HandleSPTBSNextUpdate(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            var S = SBStrUtils.__Global.UTF8ToStr(SBUtils.__Global.CloneArray(FCRLBinary, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize));
            Action = TSBASN1TagPathAction.tpaContinue;
            
            if ((TagInfo.TagID == 23))
            {
                FNextUpdate = SBUtils.__Global.UTCTimeToDateTime(S, false);
            }
            else
            {
                if ((TagInfo.TagID == 24))
                {
                    FNextUpdate = SBUtils.__Global.GeneralizedTimeToDateTime(S);
                }
                else
                {
                    Action = TSBASN1TagPathAction.tpaTerminate;
                }
            }
        }
        
        /// <summary>
        /// Fires when a SEQUENCE sits where nextUpdate would be, meaning nextUpdate was omitted. It
        /// marks nextUpdate as absent and moves every path at or after this index down one place.
        /// For example, with a version present the revoked list path 5,5 becomes 4,4 and the [0]
        /// extensions 5,6 become 4,5.
        /// </summary>
        protected internal void HandleSPTBSCertListSeqNoNextUpdate(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            FNextUpdate = System.DateTime.MinValue;
            var i = ((TElASN1SmartStreamProcessor)Sender).PathCount - 1;
            var L = 0;
			
			bool iterate_to = false;
			if (L <= i)
			{
				i++;
				iterate_to = true;
			}
			while (iterate_to)
			{
				var arg = ((TElASN1SmartStreamProcessor)Sender)[L];

				// The comparison uses this tag's own index. After an earlier version shift, the
				// check still lines up with the already adjusted positions.
				if (((arg.ElementCount >= 3 && (arg[0].Equals(48, true, 0, 0) &&
					arg[1].Equals(48, true, 0, 0))) && (arg[2].MinIndex >= TagInfo.Index)))
				{
					// SEQUENCE sequence
					// SEQUENCE ">0" sequence
					// SEQUENCE ">0" ">1" index
					arg[2].MinIndex = arg[2].MinIndex - 1;
					arg[2].MaxIndex = arg[2].MaxIndex - 1;
				}
				L++;
				if (L == i)
					iterate_to = false;
			}
		}
        
        /// <summary>
        /// Starts a new entry. The serial, date and extension handlers that follow always fill the
        /// last item in FItems.
        /// </summary>
        protected internal void HandleSPTBSEntrySeq(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            FItems.Add(new TElRevocationItem(this));
        }

        /// <summary>
        /// The Count guard ignores fields if no entry sequence has been seen. The serial is copied
        /// out of FCRLBinary.
        /// </summary>
        protected internal void HandleSPTBSEntrySerial(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            if ((FItems.Count == 0))
                return;

            ((TElRevocationItem)FItems[FItems.Count - 1]).FSerialNumber = SBUtils.__Global.CloneArray(FCRLBinary, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize);
			Action = TSBASN1TagPathAction.tpaContinue;
        }

        protected internal void HandleSPTBSEntryRevDate(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            if ((FItems.Count == 0))
                return;

            // Decodes the entry's revocation date from UTF-8 text. An unexpected tag terminates
            // the walk and leaves the date unset.
            var S = SBStrUtils.__Global.UTF8ToStr(SBUtils.__Global.CloneArray(FCRLBinary, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize));
            Action = TSBASN1TagPathAction.tpaContinue;

            System.DateTime vDate_;
            
            if ((TagInfo.TagID == 23))
            {
                vDate_ = SBUtils.__Global.UTCTimeToDateTime(S, false);
            }
            else
            {
                if ((TagInfo.TagID == 24))
                {
                    vDate_ = SBUtils.__Global.GeneralizedTimeToDateTime(S);
                }
                else
                {
                    Action = TSBASN1TagPathAction.tpaTerminate;
                    return;
                }
            }

            ((TElRevocationItem)FItems[FItems.Count - 1]).FRevocationDate = vDate_;
        }

        /// <summary>
        /// With delayed loading, only the extension block's offset and length are stored on the
        /// item and the subtree is skipped. Without it, the walk descends into the per-extension
        /// handlers, which are registered only in that case.
        /// </summary>
        protected internal void HandleSPTBSEntryExtensions(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            if ((FItems.Count == 0))
                return;

            if (FUseDelayedLoad)
            {
                ((TElRevocationItem)FItems[FItems.Count - 1]).FExtensionsOffset = TagInfo.Offset;
                ((TElRevocationItem)FItems[FItems.Count - 1]).FExtensionsLength = (int)TagInfo.Size;
                Action = TSBASN1TagPathAction.tpaSkip;
            }
            else
            {
                Action = TSBASN1TagPathAction.tpaContinue;
            }
        }

        /// <summary>
        /// Called at the start of each extension SEQUENCE. It clears the per-extension scratch
        /// state, so a criticality flag from the previous extension cannot carry over.
        /// </summary>
        protected internal void HandleSPTBSEntryExtensionsExtSeq(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            FAsyncExtOIDLen = 0;
            FAsyncExtCritical = false;
        }

        protected internal void HandleSPTBSEntryExtensionsExtOID(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            // The OID buffer grows only when a longer OID arrives. Shorter ones reuse it, and
            // FAsyncExtOIDLen marks the used prefix.
            if (TagInfo.ContentSize > (FAsyncExtOID == null ? 0 : FAsyncExtOID.Length))
                SBUtils.__Global.SetLength(ref FAsyncExtOID, (int)TagInfo.ContentSize);
            FAsyncExtOIDLen = (int)TagInfo.ContentSize;
            SBUtils.__Global.SBMove(FCRLBinary, (int)TagInfo.ContentOffset, FAsyncExtOID, 0, FAsyncExtOIDLen);
        }

        protected internal void HandleSPTBSEntryExtensionsExtCritical(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            // The BOOLEAN counts as true when its first content byte is nonzero. Empty content
            // counts as false.
            FAsyncExtCritical = TagInfo.ContentSize > 0 && FCRLBinary[(int)TagInfo.ContentOffset] != 0;
        }

        /// <summary>
        /// The value OCTET STRING is matched at index 1 or 2, depending on whether the optional
        /// BOOLEAN came before it. The extension is added with the OID and criticality collected by
        /// the earlier handlers.
        /// </summary>
        protected internal void HandleSPTBSEntryExtensionsExtValue(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            ((TElRevocationItem)FItems[FItems.Count - 1]).Extensions.AddExtension(FAsyncExtOID, 0, FAsyncExtOIDLen, FAsyncExtCritical, FCRLBinary, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize);
        }

        /// <summary>
        /// Loads the CRL-level [0] extensions. A non-v2 list fails with 8705. The outcome goes into
        /// FAsyncLoadResult, which also decides between skipping the subtree and terminating the
        /// walk.
        /// </summary>
        protected internal void HandleSPTBSExtensions(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            if ((FVersion != 2))
            {
                FAsyncLoadResult = 8705;
            }
            else
            {
                // The tag's byte range is parsed into a temporary tree that is always freed. It
                // must hold exactly one constructed [0] element.
                var ExtTag = new TElASN1ConstrainedTag();
                
                try
                {
                    if (ExtTag.LoadFromBuffer(FCRLBinary, (int)TagInfo.Offset, (int)TagInfo.Size))
                    {
                        if (ExtTag.Count == 1 && ExtTag.GetField(0).CheckType(160, true))
                        {
                            FAsyncLoadResult = FExtensions.LoadFromTag((TElASN1ConstrainedTag)ExtTag.GetField(0));
                        }
                        else
                        {
                            FAsyncLoadResult = 8705;
                        }
                    }
                    else
                    {
                        FAsyncLoadResult = 8705;
                    }
                }
                finally
                {
                    FreeAndNil(ref ExtTag);
                }
            }
            
            if ((FAsyncLoadResult == 0))
            {
                Action = TSBASN1TagPathAction.tpaSkip;
            }
            else
            {
                Action = TSBASN1TagPathAction.tpaTerminate;
            }
        }

        /// <summary>
        /// Compares the outer signatureAlgorithm with the one read from the to-be-signed part. A
        /// mismatch or a parse failure sets 8708. The walk also terminates if an earlier handler
        /// already left an error.
        /// </summary>
        protected internal void HandleSPSignatureAlgorithm(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            try
            {
                var TmpAlgId = TElAlgorithmIdentifier.CreateFromBuffer(FCRLBinary, (int)TagInfo.Offset, (int)TagInfo.Size);

                try
                {

                    // The temporary identifier is freed in the finally block whether or not it
                    // matches.
                    if (!TmpAlgId.Equals(FSignatureAlgorithm))
                        FAsyncLoadResult = 8708;
                }
                finally
                {
                    FreeAndNil(ref TmpAlgId);
                }
            }
            catch (System.Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;

                FAsyncLoadResult = 8708;
            }

            if ((FAsyncLoadResult == 0))
            {
                Action = TSBASN1TagPathAction.tpaSkip;
            }
            else
            {
                Action = TSBASN1TagPathAction.tpaTerminate;
            }
        }

        /// <summary>
        /// Copies the signature BIT STRING content. A leading 0 byte (the unused-bits count) is
        /// dropped, so content 00 AB CD becomes AB CD. A nonzero first byte is kept as it is.
        /// </summary>
        protected internal void HandleSPSignature(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            FSignature = SBUtils.__Global.CloneArray(FCRLBinary, (int)TagInfo.ContentOffset, (int)TagInfo.ContentSize);

            if (((FSignature != null ? FSignature.Length : 0) > 0 && (FSignature[0] == 0)))
                FSignature = SBUtils.__Global.CloneArray(FSignature, 1, -1 + (FSignature == null ? 0 : FSignature.Length));

            Action = TSBASN1TagPathAction.tpaContinue;
        }

        /// <summary>
        /// Rejects any tag that has no registered path by raising EElCRLError 8705 with the tag's
        /// full path text.
        /// </summary>
        protected internal void HandleSPUnknownPath(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action)
        {
            throw new EElCRLError(8705, "A tag with unexpected path detected: " + TagInfo.SaveToStringFullPath());
        }

        /// <summary>
        /// Tree-based loader. The outer element must be a SEQUENCE of exactly three parts:
        /// to-be-signed list, signatureAlgorithm, and signature BIT STRING. The algorithm must
        /// equal the one inside the to-be-signed part. On success, FCRLBinary holds only the bytes
        /// the outer tag spans.
        /// </summary>
        protected internal int LoadFromBufferLegacy(byte[] Buffer, int StartIndex, int Size)
        {
            // Seeds the random generator with an empty array before parsing. The stream-walk
            // loader does the same.
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

            var Tag = TElASN1ConstrainedTag.CreateInstance();
            
            try
            {
                var result = 8705;

                // Passing FUseDelayedLoad lets the tree loader defer work. TagLen is the length of
                // the single outer tag, or -1 on failure.
                var TagLen = Tag.LoadFromBufferSingle(Buffer, StartIndex, Size, FUseDelayedLoad);

                if ((TagLen == -1))
                    return result;

                if ((Tag.Count != 1))
                    return result;

                var CertList = (TElASN1ConstrainedTag)Tag.GetField(0);

                // Exactly three children are required, so trailing elements inside the outer
                // sequence are rejected.
                if ((!CertList.IsConstrained || (CertList.TagId != 48) || (CertList.Count != 3)))
                    return result;

                if ((!CertList.GetField(0).IsConstrained))
                    return result;

                result = this.ParseCertList((TElASN1ConstrainedTag)CertList.GetField(0));

                if ((result != 0))
                    return result;

                // The to-be-signed offset and length come from the tree tag itself.
                FTBSOffset = (int)CertList.GetField(0).TagOffset;
                FTBSLen = (int)CertList.GetField(0).TagSize;
                // From here on, failures of the outer algorithm check report 8708 rather than
                // 8705.
                result = 8708;

                if ((!CertList.GetField(1).IsConstrained))
                    return result;

                TElAlgorithmIdentifier SigAlg;
                
                try
                {
                    SigAlg = TElAlgorithmIdentifier.CreateFromTag((TElASN1ConstrainedTag)CertList.GetField(1));
                }
                catch (System.Exception E)
                {
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                    return result;
                }

                if (!SigAlg.Equals(FSignatureAlgorithm))
                {
                    FreeAndNil(ref SigAlg);
                    return result;
                }
                
                FreeAndNil(ref SigAlg);

                // Tag 3 is BIT STRING. A missing or constructed signature is a structural error,
                // 8705.
                if ((CertList.GetField(2).IsConstrained || CertList.GetField(2).TagId != 3))
                {
                    return 8705;
                }

                FSignature = ((TElASN1SimpleTag)CertList.GetField(2)).Content;

                if (((FSignature != null ? FSignature.Length : 0) > 0 && (FSignature[0] == 0)))
                    FSignature = SBUtils.__Global.CloneArray(FSignature, 1, -1 + (FSignature == null ? 0 : FSignature.Length));

                // Keeps only the bytes the outer tag occupies. For example, a 1000-byte buffer
                // whose tag spans 950 bytes keeps 950.
                FCRLBinary = SBUtils.__Global.CloneArray(Buffer, StartIndex, TagLen);

                return 0;
            }
            finally
            {
                FreeAndNil(ref Tag);
            }
        }
        
        /// <summary>
        /// Registers the CRL layout as tag paths on a streaming processor and runs it once over the
        /// buffer. Each path is a colon-joined list of steps, with tag name, constructed flag and
        /// allowed index range. A path without a handler only marks that tag as allowed. Every tag
        /// outside these paths counts as unknown.
        /// </summary>
        protected internal int LoadFromBufferStreamWalk(byte[] Buffer, int StartIndex, int Size)
        {
            var result = 8705;
            // Must start at 0, because handlers only ever set it to an error and the finally block
            // treats any nonzero value as the result.
            FAsyncLoadResult = 0;
            
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            
            var stp = new TElASN1SmartStreamProcessor();
            
            try
            {
                // Unknown paths are not tolerated, so the registered list is the full grammar
                // accepted in this mode.
                stp.TolerateUnknownPaths = false;

                stp.AddKnownPath("SEQUENCE,true,0,0");
                stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0", HandleSPTBSCertList);
                stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:INTEGER,false,0,0", HandleSPTBSVersion);
                // The algorithm path is registered at both 1,1 and 0,0. The handler then shifts
                // the later positions when the version is absent.
                stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,1,1", HandleSPTBSSignatureAlgorithm);
                stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,0,0", HandleSPTBSSignatureAlgorithm);
                stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,2,2", HandleSPTBSIssuer);
                stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:UTCTIME,false,3,3", HandleSPTBSThisUpdate);
                stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:GENERALIZEDTIME,false,3,3", HandleSPTBSThisUpdate);
                stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:UTCTIME,false,4,4", HandleSPTBSNextUpdate);
                stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:GENERALIZEDTIME,false,4,4", HandleSPTBSNextUpdate);
                // A SEQUENCE at position 4 can only be the revoked list with nextUpdate missing.
                // Its handler shifts the following positions down by one.
                stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,4,4", HandleSPTBSCertListSeqNoNextUpdate);
                stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5");
                // The entry index range 0..2147483647 accepts any number of revoked entries.
                stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647", HandleSPTBSEntrySeq);
                stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:INTEGER,false,0,0", HandleSPTBSEntrySerial);
                stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:UTCTIME,false,1,1", HandleSPTBSEntryRevDate);
                stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:GENERALIZEDTIME,false,1,1", HandleSPTBSEntryRevDate);
                stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:SEQUENCE,true,2,2", HandleSPTBSEntryExtensions);
                // With delayed loading, entry extensions are skipped as a block, so their inner
                // paths are registered only for eager loading.
                if ((!FUseDelayedLoad))
                {
                    stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:SEQUENCE,true,2,2:SEQUENCE,true,0,2147483647", HandleSPTBSEntryExtensionsExtSeq);
                    stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:SEQUENCE,true,2,2:SEQUENCE,true,0,2147483647:OBJECT,false,0,0", HandleSPTBSEntryExtensionsExtOID);
                    stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:SEQUENCE,true,2,2:SEQUENCE,true,0,2147483647:BOOLEAN,false,1,1", HandleSPTBSEntryExtensionsExtCritical);
                    // The value step allows index 1 or 2 because the criticality BOOLEAN before it
                    // is optional.
                    stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:SEQUENCE,true,2,2:SEQUENCE,true,0,2147483647:OCTET STRING,false,1,2", HandleSPTBSEntryExtensionsExtValue);                 
				}
                
				// The [0] extensions may sit at index 5 or 6, depending on whether the revoked
				// list is present. Both ranges can shift down through the version and nextUpdate
				// handlers.
				stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:"+"160,true,5,6", HandleSPTBSExtensions);
                stp.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,1,1", HandleSPSignatureAlgorithm);
                stp.AddKnownPath("SEQUENCE,true,0,0:BIT STRING,false,2,2", HandleSPSignature);
                
                // Any result other than -1 counts as a successful walk, but a handler error still
                // replaces it in the finally block.
                var Processed = stp.ProcessBuffer(Buffer, StartIndex, Size, true);

                if ((Processed != -1))
                    result = 0;
            }
			finally
			{
            
                // A handler's error code takes precedence, even when an exception is propagating.
                if ((FAsyncLoadResult != 0))
                    result = FAsyncLoadResult;
                
				FreeAndNil(ref stp);
			}
			
			return result;
        }
		#endregion
		#region Properties
		/// <summary>
		/// Returns the stored item itself, not a copy, so changes made through it alter the list.
		/// </summary>
		[IndexerName("Items")]
        public TElRevocationItem this[int Index]
        {
            get
            {
                return GetItems(Index);
            }
        }

        /// <summary>
        /// Returns the item's serial array directly, without copying it.
        /// </summary>
        public byte[] get_SerialNumbers(int Index)
        {
            return GetSerialNumbers(Index);
        }

        public System.DateTime get_RevocationDates(int Index)
        {
            return GetRevocationDates(Index);
        }

        /// <summary>
        /// Returns a number of revocation items stored in the CRL.
        /// </summary>
        public int Count
        {
            get
            {
                return GetCount();
            }
        }

        /// <summary>
        /// Determines whether the extensions of the revocation items are loaded lazily upon first access to the extension.
        /// </summary>
        /// <seealso cref="UseLegacyLoadMode" />
        public bool UseDelayedLoad
        {
            get
            {
                return FUseDelayedLoad;
            }
            set
            {
                FUseDelayedLoad = value;
            }
        }

        /// <summary>
        /// This property controls the type of algorithm that will be used to parse a list.
        /// </summary>
        /// <seealso cref="TElCertificateRevocationList.UseDelayedLoad" />
        public bool UseLegacyLoadMode
        {
            get { return FUseLegacyLoadMode; }
            set { FUseLegacyLoadMode = value; }
        }
		#endregion
		#region Constructors and Destructors
		/// <summary>
		/// Delayed loading is on and the stream walk is the default parser.
		/// </summary>
		public TElCertificateRevocationList(Component Owner) : base()
		{
			FSignatureAlgorithm = null;
			FItems = new ArrayList();
			FTBSOffset = 0;
			FTBSLen = 0;
			FUseDelayedLoad = true;
			FUseLegacyLoadMode = false;
			// Preallocates the OID scratch buffer with 32 bytes, so OIDs up to that length need no
			// reallocation.
			SBUtils.__Global.SetLength(ref FAsyncExtOID, 32);
			FAsyncExtOIDLen = 0;
			FAsyncExtCritical = false;
			FDisposed = false;
		}

		public TElCertificateRevocationList() : this((Component)null)
		{
		}

        /// <summary>
        /// Items are freed before the list that holds them, and then the signature algorithm.
        /// </summary>
        public override void Destroy()
        {
            ClearList();
            FreeAndNil(ref FItems);

			if (FSignatureAlgorithm != null)
				FreeAndNil(ref FSignatureAlgorithm);

			base.Destroy();
		}
		#endregion
		#region Static Methods
		/// <summary>
        /// Returns a file format of a CRL file.
        /// </summary>
        /// <param name="FileName">Name of the file.</param>
        /// <returns>File format of the CRL file.</returns>
        /// <seealso cref="TElCertificateRevocationList" />
		public static int DetectCRLFileFormat(string FileName)
		{
            // Stays 0 when the file cannot be opened or read and the exception handler swallows
            // the error.
            var res = 0;
            
			try
			{
                var fs = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                
                try
                {
	                res = DetectCRLFileFormat(fs);
                }
                finally
                {
	                fs.Close();
                }
            }
            catch (System.Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
            }

            return res;
        }

        /// <summary>
        /// Returns a file format of a CRL file.
        /// </summary>
        /// <param name="Stream">A stream.</param>
        /// <returns>File format of the CRL file.</returns>
        /// <seealso cref="TElCertificateRevocationList" />
		public static int DetectCRLFileFormat(Stream Stream)
		{
			byte[] Buffer = null;

			// Reads everything from the current position to the end, then restores the position so
			// the caller's stream is unchanged.
			int P = (int)Stream.Position;
			int Len = (int)(Stream.Length - Stream.Position);

			SBUtils.__Global.SetLength(ref Buffer, (int)(Len));
			Stream.Read(Buffer, 0, (int)(Len));
			Stream.Position = P;

			int result = DetectCRLFileFormat(Buffer);

			SBUtils.__Global.ReleaseArray(ref Buffer);

			return result;
		}

		/// <summary>
        /// Returns a file format of a CRL file.
        /// </summary>
        /// <param name="Buffer">A buffer.</param>
        /// <returns>File format of the CRL file.</returns>
        /// <seealso cref="TElCertificateRevocationList" />
		public static int DetectCRLFileFormat(byte[] Buffer)
		{
			// Tries a plain load first and returns 1 if it yields a non-empty CRL. It then tries a
			// PEM load and returns 2. 0 means neither worked. A temporary list is used so no
			// caller state changes.
			var result = 0;
			var C = new TElCertificateRevocationList(null);

			try
			{
                try
                {
                	// LoadFromBuffer also decodes bare Base64, so such input can already be
                	// reported as 1 here.
                	C.LoadFromBuffer(Buffer, 0, Buffer == null ? 0 : Buffer.Length);

					if ((C.CRLSize > 0))
					{
                    	return 1;
					}
                }
                catch (System.Exception E)
                {
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                }

                try
                {
                	// An empty password string is passed. Result 7426 is accepted as format 2 even
                	// without a loaded CRL, and other nonzero results are raised as PEM errors,
                	// which the catch below may swallow.
                	var Res = C.LoadFromBufferPEM(Buffer, "");

					if ((Res != 0 && Res != 7426))
                		SBPEM.__Global.RaisePEMError(Res);
				
					if ((Res == 7426 || C.CRLSize > 0))
                	{
                    	return 2;
					}
                }
                catch (System.Exception E)
                {
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                }
            }
            finally
            {
                FreeAndNil(ref C);
            }
            
			return result;
        }
		#endregion
		#region Methods
        /// <summary>
        /// Adds the certificate as revoked now, in UTC. It returns -1 if the certificate's issuer
        /// lacks any of the CRL issuer's attribute values, or if an item already matches its
        /// serial. Otherwise it returns the new index.
        /// </summary>
        public int Add(TElX509Certificate Certificate)
        {
			SBUtils.__Global.CheckLicenseKey();

        	var vIssuer = new TElByteArrayList();

            try
            {
				// For each attribute of the CRL issuer, the certificate issuer's values under the
				// same OID must include that exact value. An issuer with no attributes passes
				// everything.
				var i = FIssuer.Count - 1;
				var L = 0;
				bool iterate_to = false;
				if (L <= i)
				{
					i++;
					iterate_to = true;
				}
				while (iterate_to)
				{
					Certificate.IssuerRDN.GetValuesByOID(FIssuer.get_OIDs(L), vIssuer);

					if (vIssuer.IndexOf(FIssuer[L]) < 0)
						return -1;

					L++;
					if (L == i)
						iterate_to = false;
				}
			}
			finally
			{
				FreeAndNil(ref vIssuer);
			}
			{
				// The duplicate check uses SerialNumberCorresponds, the same match as IndexOf and
				// Remove.
				var i = FItems.Count - 1;
				var L = 0;
				
				bool iterate_to = false;
				if (L <= i)
				{
					i++;
					iterate_to = true;
				}
				while (iterate_to)
				{
					if (SBX509.__Global.SerialNumberCorresponds(Certificate, (((TElRevocationItem)FItems[L])).FSerialNumber))
						return -1;

					L++;
					if (L == i)
						iterate_to = false;
				}
			}
			{
				var revItem = new TElRevocationItem(this);

				// The serial is taken with GetOriginalSerialNumber from the certificate.
				revItem.FSerialNumber = SBX509.__Global.GetOriginalSerialNumber(Certificate);
				revItem.FRevocationDate = System.DateTime.Now.ToUniversalTime();

				return FItems.Add(revItem);
			}
		}

        /// <summary>
        /// Adds a raw serial number with no issuer check. An existing item with the same byte
        /// content returns -1. The array is cloned, so later changes to the caller's array do not
        /// affect the list.
        /// </summary>
        public int Add(byte[] SerialNumber)
        {
			var i = FItems.Count - 1;
			var L = 0;
			
			bool iterate_to = false;
			if (L <= i)
			{
				i++;
				iterate_to = true;
			}
			while (iterate_to)
			{
				if (SBUtils.__Global.CompareContent((((TElRevocationItem)FItems[L])).FSerialNumber, SerialNumber))
					return -1;

				L++;
				if (L == i)
					iterate_to = false;
			}

			var revItem = new TElRevocationItem(this);

			revItem.FSerialNumber = SBUtils.__Global.CloneArray(SerialNumber);
			revItem.FRevocationDate = System.DateTime.Now.ToUniversalTime();
			
			return FItems.Add(revItem);
		}
		
		/// <summary>
		/// Copies by reparsing the source's stored encoding with this object's own load settings.
		/// Items changed on the source after its last load are not carried over, and a failed parse
		/// throws "Invalid CRL".
		/// </summary>
		public override void Assign(TElAbstractCRL Source)
        {
			if ((this.LoadFromBuffer(((TElCertificateRevocationList)Source).FCRLBinary, 0, ((TElCertificateRevocationList)Source).FCRLBinary == null ? 0 : ((TElCertificateRevocationList)Source).FCRLBinary.Length) != 0))
			{
				throw new EElCRLError("Invalid CRL");
			}
			this.Location = ((TElCertificateRevocationList)Source).Location;
		}
        
		/// <summary>
		/// A failed Assign frees the half-built copy before rethrowing, so the caller receives
		/// either a full clone or an exception.
		/// </summary>
		public override TElAbstractCRL Clone()
        {
			TElAbstractCRL result = new TElCertificateRevocationList(null);
			
			try
			{
				result.Assign(this);
			}
			catch (System.Exception)
			{
				FreeAndNil(ref result);
				throw;
			}
			
			return result;
		}
		
        /// <summary>
        /// Removes the certificate revocation item that corresponds to the specified certificate from the CRL.
        /// </summary>
        /// <param name="Certificate">The certificate to be removed from the CRL.</param>
        /// <returns>True is the item was present in the CRL, false if the item was not found.</returns>
        public bool Remove(TElX509Certificate Certificate)
        {
            // Uses the same issuer-then-serial matching as IndexOf. Only the first matching item
            // is freed and removed.
            var vIssuer = new TElByteArrayList();

            try
            {
                var i = FIssuer.Count - 1;
                var L = 0;
                
                bool iterate_to = false;
				if (L <= i)
				{
					i++;
					iterate_to = true;
				}
				while (iterate_to)
				{
					Certificate.IssuerRDN.GetValuesByOID(FIssuer.get_OIDs(L), vIssuer);

					if (vIssuer.IndexOf(FIssuer[L]) < 0)
						return false;

					L++;
					if (L == i)
						iterate_to = false;
				}
			}
			finally
			{
				FreeAndNil(ref vIssuer);
			}

			{
				var i = FItems.Count - 1;
				var L = 0;
				
				bool iterate_to = false;
				if (L <= i)
				{
					i++;
					iterate_to = true;
				}
				while (iterate_to)
				{
					if (SBX509.__Global.SerialNumberCorresponds(Certificate, (FItems[L] as TElRevocationItem).FSerialNumber))
					{
						(((TElRevocationItem)FItems[L])).Free();

						FItems.RemoveAt(L);

						return true;
					}

					L++;
					if (L == i)
						iterate_to = false;
				}
			}

			return false;
        }

        /// <summary>
        /// Removes the certificate revocation item stored at the specified position in the CRL.
        /// </summary>
        /// <param name="Index">Index of the certificate revocation item to be removed.</param>
        /// <returns>True in case of success, false otherwise.</returns>
        public bool Remove(int Index)
        {
            // An out-of-range index returns false rather than throwing.
            if ((Index >= 0 && Index < FItems.Count))
            {
                (FItems[Index] as TElRevocationItem).Free();

                FItems.RemoveAt(Index);

                return true;
            }
            else
                return false;
        }
        
        /// <summary>
        /// Checks if the certificate is revoked, i.e. if it was added into the CRL.
        /// </summary>
        /// <param name="Certificate">The certificate to check.</param>
        /// <returns>True if the certificate is revoked, false otherwise.</returns>
		public override bool IsPresent(TElX509Certificate Certificate)
        {
			// Present means IndexOf found a match under the issuer and serial rules.
			return this.IndexOf(Certificate) >= 0;
		}
        
        /// <summary>
        /// Gets the CRL item corresponded to the certificate.
        /// </summary>
        /// <param name="Certificate">The certificate to search.</param>
        /// <returns>The CRL item corresponding to the certificate or null if not found.</returns>
		/// <remarks>
        /// Call <see cref="Destroy">Destroy</see> to destroy the returned certificate revocation item.
		/// </remarks>
		public override TElRevocationItem GetCertItem(TElX509Certificate Certificate)
        {
            // Returns a new item assigned from the stored one. The caller owns it, and the list's
            // own item is left untouched.
            var r = this.IndexOf(Certificate);
			TElRevocationItem result;
			if (r > -1)
			{
				result = new TElRevocationItem(this);

				result.Assign(FItems[r] as TElRevocationItem);
			}
			else
				result = null;

			return result;
		}
        
        /// <summary>
        /// Searches the list for a particular CRL item and returns its index in case of success.
        /// </summary>
        /// <param name="Certificate">The certificate to search.</param>
        /// <returns>The index of the item in case of success, -1 otherwise.</returns>
		public int IndexOf(TElX509Certificate Certificate)
        {
            // Returns -1 early when the certificate's issuer does not contain every attribute
            // value of the CRL issuer. Otherwise it returns the first item whose serial
            // corresponds.
            var res = -1;
			var vIssuer = new TElByteArrayList();
			
			try
			{
				var i = FIssuer.Count - 1;
				var L = 0;
				
				bool iterate_to = false;
				if (L <= i)
				{
					i++;
					iterate_to = true;
				}
				while (iterate_to)
				{
					Certificate.IssuerRDN.GetValuesByOID(FIssuer.get_OIDs(L), vIssuer);

					if (vIssuer.IndexOf(FIssuer[L]) < 0)
						return res;

					L++;
					if (L == i)
						iterate_to = false;
				}
			}
			finally
			{
				FreeAndNil(ref vIssuer);
			}

			{
				// Scans items in list order and stops at the first match, so duplicates added
				// through AddItemToList are found at their lowest index.
				var i = FItems.Count - 1;
				var L = 0;
				bool iterate_to = false;
				
				if (L <= i)
				{
					i++;
					iterate_to = true;
				}
				while (iterate_to)
				{
					if (SBX509.__Global.SerialNumberCorresponds(Certificate, (((TElRevocationItem)FItems[L])).FSerialNumber))
					{
						res = L;
						break;
					}

					L++;
					if (L == i)
						iterate_to = false;
				}
			}

			return res;
		}
		
		/// <summary>
        /// Clears the certificate revocation list of individual certificate revocation items.
        /// </summary>
        public void Clear()
        {
            // Destroys the items stored in the list.
            ClearList();
        }

        /// <summary>
        /// Initializes the CRL from the buffer.
        /// </summary>
        /// <param name="Buffer">The buffer, containing a DER- or PEM- encoded CRL.</param>
        /// <param name="StartIndex">The start index of the DER- or PEM- encoded CRL.</param>
        /// <param name="Size">The size of the CRL encoding.</param>
        /// <returns>0 on success, error code if an error occurs.</returns>
        public override int LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            // Resets all loaded state before parsing, so a failed load leaves an empty list with
            // no encoding.
            SBUtils.__Global.CheckLicenseKey();

            var result = 8705;
            
            // Version 0 stays in place unless a version INTEGER is found, and that blocks
            // extensions.
            FVersion = 0;
            SBUtils.__Global.SetLength(ref FCRLBinary, 0);

            FTBSOffset = 0;
            FTBSLen = 0;

            var Sz = 0;

            ClearList();

            // decode PEM-encoded stream if needed
            if ((SBPEM.__Global.IsBase64UnicodeSequence(Buffer, StartIndex, Size)))
            {
                // The Base64 decoders write into FCRLBinary, which is first sized to the input
                // length as an upper bound. Sz comes back as the decoded length, and the array is
                // then trimmed to it. For example, 100 Base64 characters decode to at most 75
                // bytes.
                Sz = Size;
                SBUtils.__Global.SetLength(ref FCRLBinary, Sz);
                SBEncoding.__Global.Base64UnicodeDecode(Buffer, StartIndex, Size, ref FCRLBinary, 0, ref Sz);
                SBUtils.__Global.SetLength(ref FCRLBinary, Sz);
            }
            else if ((SBPEM.__Global.IsBase64Sequence(Buffer, StartIndex, Size)))
            {
                Sz = Size;
                SBUtils.__Global.SetLength(ref FCRLBinary, Sz);
                SBEncoding.__Global.Base64Decode(Buffer, StartIndex, Size, ref FCRLBinary, 0, ref Sz);
                SBUtils.__Global.SetLength(ref FCRLBinary, Sz);
            }
            else
            {
                // Binary input is copied, so the caller may reuse its buffer. The parsers then
                // work on FCRLBinary from index 0.
                FCRLBinary = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
                
                Sz = Size;
            }

            try
            {
                // UseLegacyLoadMode picks the tree parser. Otherwise the streaming walk runs, and
                // its handlers require that the buffer passed in is FCRLBinary.
                if (FUseLegacyLoadMode)
                    result = this.LoadFromBufferLegacy(FCRLBinary, 0, Sz);
                else
                    result = this.LoadFromBufferStreamWalk(FCRLBinary, 0, Sz);
            }
            finally
            {
                // Runs even if a parser throws. The cached bytes are released on any failure.
                if ((result != 0))
                    SBUtils.__Global.ReleaseArray(ref FCRLBinary);
            }
            
            return result;
        }
        
        /// <summary>
        /// Initializes the CRL from the stream.
        /// </summary>
        /// <param name="Stream">The stream, containing a DER- or PEM- encoded CRL.</param>
        /// <param name="Count">The number of bytes to read; 0 reads up to the end of the stream.</param>
        /// <returns>0 on success, error code if an error occurs.</returns>
        public override int LoadFromStream(Stream Stream, int Count = 0)
        {
            byte[] Buffer = null;

            // A count of 0 means the rest of the stream. A larger count is capped at what remains.
            if ((Count == 0))
            {
                Count = (int)(Stream.Length - Stream.Position);
            }
            else
            {
                Count = (int)SBUtils.__Global.Min((long)(Count), (long)(Stream.Length - Stream.Position));
            }

            SBUtils.__Global.SetLength(ref Buffer, (int)(Count));
            
            var res = Stream.Read(Buffer, 0, (int)(Count));

            // Read may return fewer bytes than requested, so the buffer is trimmed to what was
            // actually read before parsing.
            SBUtils.__Global.SetLength(ref Buffer, (int)(res));
            
            var result = this.LoadFromBuffer(Buffer, 0, res);

            SBUtils.__Global.ReleaseArray(ref Buffer);

            return result;
        }
        
        #region Getters and Setters
		[EditorBrowsable(EditorBrowsableState.Never)]
        public TElRevocationItem GetItems(int Index)
        {
            // An index out of range fails in the ArrayList. A non-item slot gives null.
            return FItems[Index] as TElRevocationItem;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte[] GetSerialNumbers(int Index)
        {
            // A null slot raises EElCRLError 8716 instead of returning a default serial.
            if ((FItems[Index] != null))
                return (FItems[Index] as TElRevocationItem).FSerialNumber;
			else
                throw new EElCRLError(8716, "Internal error");
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        public System.DateTime GetRevocationDates(int Index)
        {
            // The same null-slot rule as GetSerialNumbers, with the date returned as stored.
            if ((FItems[Index] != null))
                return (FItems[Index] as TElRevocationItem).FRevocationDate;
			else
                throw new EElCRLError(8716, "Internal error");
		}
        #endregion
        #endregion
	}
}

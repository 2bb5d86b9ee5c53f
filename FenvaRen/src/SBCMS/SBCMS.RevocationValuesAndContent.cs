/*
 * Two classes are defined here. TElCMSRevocationValues keeps a list of CRLs, a list of OCSP
 * responses and an optional pair of other revocation type and value bytes. GetValue encodes them
 * as one ASN.1 SEQUENCE with items tagged 160, 161 and 162, and SetValue parses such an encoding
 * back into the lists. Every mutator sets FRecalculateValue, so GetValue rebuilds the encoding
 * only after a change and otherwise returns a copy of the cached FValue. TElCMSContent joins an
 * ordered list of data sources into one logical byte range that Read addresses by offset, and
 * keeps a list of known hashes beside it.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using ClsStream = System.IO.Stream;
using System.ComponentModel;

namespace SBCMS
{
  [ComVisible(true)]
  public class TElCMSRevocationValues : TElCMSProperty
  {
    /// <summary>
    /// Content bytes of the object identifier, written as the content of an OBJECT tag, so without
    /// its own tag and length.
    /// </summary>
    protected internal System.Byte[] FOtherRevType;
    /// <summary>
    /// Complete encoded element, written with no header added, so it must already carry its own tag
    /// and length.
    /// </summary>
    protected internal System.Byte[] FOtherRevValues;

    /// <summary>
    /// Owns TElAbstractCRL instances; RemoveCRL and ClearCRLs call Free on them before dropping
    /// them from the list.
    /// </summary>
    protected internal ArrayList FCRLs;

    protected internal ArrayList FOCSPResponses;

    protected internal override System.Byte[] GetObjectID()
    {
      return SBConstants.__Global.SB_OID_REVOCATION_VALUES;
    }

    protected internal int GetCRLCount()
    {
      return FCRLs.Count;
    }

    protected internal int GetOCSPResponseCount()
    {
      return FOCSPResponses.Count;
    }


    /// <summary>
    /// With FRecalculateValue set, builds a SEQUENCE holding only the non-empty groups, in the
    /// order CRLs (160), OCSP responses (161), other revocation info (162), each wrapping an inner
    /// SEQUENCE. It encodes the tree and caches a copy in FValue. Result is a scratch buffer reused
    /// for each CRL or response and released at the end.
    /// </summary>
    protected internal override byte[] GetValue()
    {
      TElCMSRevocationValues __self = this;
      Byte[] Result = SBUtils.__Global.EmptyArray();
      SBASN1Tree.TElASN1ConstrainedTag ASN1 = null;
      SBASN1Tree.TElASN1ConstrainedTag SubItem = null;
      int i = 0;
      SBASN1Tree.TElASN1SimpleTag Field = null;
      int Size = 0;
      System.Byte[] Value = null;
      try
      {
        if (FRecalculateValue)
        {
          ASN1 = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
          try
          {
            ASN1.TagId = SBConstants.__Global.SB_ASN1_SEQUENCE;

            if (__self.GetCRLCount() > 0)
            {
              SubItem = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(ASN1.GetField(ASN1.AddField(true)));
              SubItem.TagId = 160;
              SBASN1Tree.TElASN1ConstrainedTag SubItem2 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(SubItem.GetField(SubItem.AddField(true)));
              SubItem2.TagId = SBConstants.__Global.SB_ASN1_SEQUENCE;
              for (i = 0; i <= __self.GetCRLCount() - 1; i++)
              {
                Field = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SubItem2.GetField(SubItem2.AddField(false)));
                // No header is written for this field, so the bytes from the CRL's own
                // SaveToBuffer go in as they are.
                Field.WriteHeader = false;
                // Two-pass sizing: with Size at 0, the first SaveToBuffer call only reports the
                // length needed. If it reports 812, Result is resized to 812 and the second call
                // fills it.
                Size = 0;
                __self.GetCRL(i).SaveToBuffer(ref Result , ref Size);
                SBUtils.__Global.SetLength(ref Result , Size);
                __self.GetCRL(i).SaveToBuffer(ref Result , ref Size);
                SBUtils.__Global.SetLength(ref Result , Size);
                Field.Content = Result ;
              }
            }

            if (__self.GetOCSPResponseCount() > 0)
            {
              SubItem = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(ASN1.GetField(ASN1.AddField(true)));
              SubItem.TagId = 161;
              SBASN1Tree.TElASN1ConstrainedTag SubItem2 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(SubItem.GetField(SubItem.AddField(true)));
              SubItem2.TagId = SBConstants.__Global.SB_ASN1_SEQUENCE;
              for (i = 0; i <= __self.GetOCSPResponseCount() - 1; i++)
              {
                Field = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SubItem2.GetField(SubItem2.AddField(false)));
                Field.WriteHeader = false;
                Size = 0;
                __self.GetOCSPResponse(i).SaveBasic(ref Result , (byte)0, ref Size);
                SBUtils.__Global.SetLength(ref Result , Size);
                __self.GetOCSPResponse(i).SaveBasic(ref Result , (byte)0, ref Size);
                SBUtils.__Global.SetLength(ref Result , Size);
                Field.Content = Result ;
              }
            }
            // A null FOtherRevType counts as length 0, so the 162 item is written only when a type
            // is set.
            int tmp_0;
            System.Byte[] tmp_1 = FOtherRevType;
            if (tmp_1 != null)
            {
              tmp_0 = tmp_1.Length;
            }
            else
            {
              tmp_0 = 0;
            }

            if (tmp_0 > 0)
            {
              SubItem = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(ASN1.GetField(ASN1.AddField(true)));
              SubItem.TagId = 162;
              SBASN1Tree.TElASN1ConstrainedTag SubItem2 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(SubItem.GetField(SubItem.AddField(true)));
              SubItem2.TagId = SBConstants.__Global.SB_ASN1_SEQUENCE;
              Field = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SubItem2.GetField(SubItem2.AddField(false)));
              Field.TagId = SBConstants.__Global.SB_ASN1_OBJECT;
              Field.Content = FOtherRevType ;
              Field = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SubItem2.GetField(SubItem2.AddField(false)));
              // FOtherRevValues is copied in without a header, matching how SetValue stores the
              // full encoding of that element.
              Field.WriteHeader = false;
              Field.Content = FOtherRevValues ;
            }

            // The whole tree is encoded with the same two-pass sizing as the items above.
            Size = 0;
            ASN1.SaveToBuffer(ref Value , ref Size);
            SBUtils.__Global.SetLength(ref Value , Size);
            ASN1.SaveToBuffer(ref Value , ref Size);
            SBUtils.__Global.SetLength(ref Value , Size);
          }
          finally
          {
            object __tmp_6 = ASN1;
            SBUtils.__Global.FreeAndNil(ref __tmp_6);
            ASN1 = (SBASN1Tree.TElASN1ConstrainedTag)__tmp_6;
          }
          // The cache holds its own copy, so the array returned to the caller is separate from
          // FValue.
          SBUtils.__Global.ReleaseArray(ref FValue);
          FValue = SBUtils.__Global.CloneArray(Value); // clone Value ;
        }
        else
        {
          // A clone is returned so a caller changing the array cannot alter the cached encoding.
          Value = SBUtils.__Global.CloneArray(FValue); // clone FValue ;
        }
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref Result);
      }
      return Value;
    }

    /// <summary>
    /// Empties both lists (freeing the CRLs) before parsing. Input that does not load, or whose top
    /// level is not exactly one SEQUENCE, raises EElCMSError 9219. The three optional items are
    /// then matched only in the order 160, 161, 162. Each check looks at the current position, so
    /// an item out of that order is ignored without an error.
    /// </summary>
    protected internal override void SetValue(Byte[] Value)
    {
      TElCMSRevocationValues __self = this;
      __self.Clear();
      base.SetValue(Value);
      Byte[] StreamData = SBUtils.__Global.EmptyArray();
      SBASN1Tree.TElASN1ConstrainedTag ASN1 = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
      try
      {
        if (!ASN1.LoadFromBuffer(Value))
        {
          throw new EElCMSError(9219, "Invalid revocation values");
        }
        if ((ASN1.Count != 1) || !ASN1.GetField((int)0).CheckType(SBConstants.__Global.SB_ASN1_SEQUENCE, true))
        {
          throw new EElCMSError(9219, "Invalid revocation values");
        }

        // let's traverse through the items
        SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(ASN1.GetField((int)0));
        int i = 0;

        // An empty SEQUENCE leaves both lists empty. The finally block still frees the tree.
        if (i >= Tag.Count)
        {
          return;
        }
        // Trace for a SEQUENCE holding only a 161 item: i is 0, the 160 check fails and i stays 0,
        // the 161 check matches and i becomes 1, and the next bounds check returns.
        if (Tag.GetField(i).CheckType(160, true))
        {
          // parse CRL
          SBASN1Tree.TElASN1ConstrainedTag Item = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(i));
          // A 160 item that is not a single SEQUENCE is skipped. Its position is still consumed by
          // the i++ below.
          if ((Item.Count == 1) && Item.GetField((int)0).CheckType(SBConstants.__Global.SB_ASN1_SEQUENCE, true))
          {
            Item = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Item.GetField((int)0));
            for (int j = 0; j <= Item.Count - 1; j++)
            {
              int Size = 0;
              // Each element is encoded again into StreamData with two-pass sizing, because the
              // CRL loader reads raw bytes.
              Item.GetField(j).SaveToBuffer(ref StreamData , ref Size);
              SBUtils.__Global.SetLength(ref StreamData , Size);
              Item.GetField(j).SaveToBuffer(ref StreamData , ref Size);
              SBUtils.__Global.SetLength(ref StreamData , Size);
              // An empty CRL is added first and then loaded. A non-zero LoadFromBuffer result, or
              // an exception that DefaultExceptionHandler does not ask to rethrow, removes it
              // again. Bad entries are dropped and the rest are kept.
              int Index = __self.AddCRL();
              int tmp_2;
              try
              {
                tmp_2 = (__self[Index].LoadFromBuffer(StreamData, 0, Size) != 0) ? 1 : 0;
              }
              catch (Exception __tmp_3)
              {
                Exception E = __tmp_3;
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                {
                  throw ;
                }
                tmp_2 = 1;
              }

              if (tmp_2 == 1)
              {
                __self.RemoveCRL(Index);
              }
            }
          }
          i++;
        }

        if (i >= Tag.Count)
        {
          return;
        }
        if (Tag.GetField(i).CheckType(161, true))
        {
          // parse ocsp response
          SBASN1Tree.TElASN1ConstrainedTag Item = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(i));
          if ((Item.Count == 1) && Item.GetField((int)0).CheckType(SBConstants.__Global.SB_ASN1_SEQUENCE, true))
          {
            Item = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Item.GetField((int)0));
            for (int j = 0; j <= Item.Count - 1; j++)
            {
              int Size = 0;
              Item.GetField(j).SaveToBuffer(ref StreamData , ref Size);
              SBUtils.__Global.SetLength(ref StreamData , Size);
              Item.GetField(j).SaveToBuffer(ref StreamData , ref Size);
              SBUtils.__Global.SetLength(ref StreamData , Size);
              // Here only an exception triggers removal, because Load gives no result code to
              // check.
              int Index = __self.AddOCSPResponse();
              try
              {
                __self.get_OCSPResponses(Index).Load(StreamData, 0, Size);
              }
              catch (Exception __tmp_4)
              {
                Exception E = __tmp_4;
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                {
                  throw ;
                }
                __self.RemoveOCSPResponse(Index);
              }

            }
          }
          i++;
        }

        if (i >= Tag.Count)
        {
          return;
        }
        if (Tag.GetField(i).CheckType(162, true))
        {
          //parse other rev info
          SBASN1Tree.TElASN1ConstrainedTag Item = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(i));
          if ((Item.Count == 1) && Item.GetField((int)0).CheckType(SBConstants.__Global.SB_ASN1_SEQUENCE, true))
          {
            Item = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Item.GetField((int)0));
            // Accepted only when the inner SEQUENCE holds exactly two elements and the first is an
            // OBJECT. Otherwise both other revocation fields stay as they were.
            if ((Item.Count == 2) && Item.GetField((int)0).CheckType(SBConstants.__Global.SB_ASN1_OBJECT, false))
            {
              // Only the OID content bytes are kept, which is the form GetValue writes back under
              // an OBJECT tag.
              FOtherRevType = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Item.GetField((int)0)).Content;
              int Size = 0;
              Item.GetField(1).SaveToBuffer(ref StreamData , ref Size);
              SBUtils.__Global.SetLength(ref StreamData , Size);
              Item.GetField(1).SaveToBuffer(ref StreamData , ref Size);
              SBUtils.__Global.SetLength(ref StreamData , Size);
              FOtherRevValues = SBUtils.__Global.CloneArray(StreamData); // clone StreamData ;
            }
          }
        }
      }
      finally
      {
        object __tmp_7 = ASN1;
        SBUtils.__Global.FreeAndNil(ref __tmp_7);
        ASN1 = (SBASN1Tree.TElASN1ConstrainedTag)__tmp_7;
        SBUtils.__Global.ReleaseArray(ref StreamData);
      }
      // The parsed lists now match the stored value, so GetValue can return the cached bytes
      // instead of rebuilding them.
      FRecalculateValue = false;
    }

    /// <summary>
    /// Stores a copy of Value and marks the encoding for rebuild.
    /// </summary>
    protected internal void SetOtherRevType(Byte[] Value)
    {
      FOtherRevType = SBUtils.__Global.CloneArray(Value); // clone Value ;
      FRecalculateValue = true;
    }

    protected internal void SetOtherRevValues(Byte[] Value)
    {
      FOtherRevValues = SBUtils.__Global.CloneArray(Value); // clone Value ;
      FRecalculateValue = true;
    }

    /// <summary>
    /// The as cast yields null instead of throwing if an element is not a TElAbstractCRL. An Index
    /// out of range throws from ArrayList.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public SBCRL.TElAbstractCRL GetCRL(int Index)
    {
      return FCRLs[Index] as SBCRL.TElAbstractCRL;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public SBOCSPClient.TElOCSPResponse GetOCSPResponse(int Index)
    {
      return FOCSPResponses[Index] as SBOCSPClient.TElOCSPResponse;
    }

    /// <summary>
    /// Both lists start empty, so the count getters and GetValue work on a new instance without
    /// further setup.
    /// </summary>
    public TElCMSRevocationValues()
    {
      FCRLs = new System.Collections.ArrayList();
      FOCSPResponses = new System.Collections.ArrayList();
    }

    /// <summary>
    /// Frees the contained objects through the two clear methods before freeing the lists that hold
    /// them, then releases the other revocation arrays.
    /// </summary>
    public override void Destroy()
    {
      TElCMSRevocationValues __self = this;
      __self.ClearCRLs();
      __self.ClearOCSPResponses();
      object __tmp_68 = FCRLs;
      SBUtils.__Global.FreeAndNil(ref __tmp_68);
      FCRLs = (System.Collections.ArrayList)__tmp_68;
      __tmp_68 = FOCSPResponses;
      SBUtils.__Global.FreeAndNil(ref __tmp_68);
      FOCSPResponses = (System.Collections.ArrayList)__tmp_68;
      SBUtils.__Global.ReleaseArrays(ref FOtherRevType, ref FOtherRevValues);
      base.Destroy();
    }

    /// <summary>
    /// Adds an empty TElCertificateRevocationList and returns its index. The caller fills it
    /// through the CRLs indexer.
    /// </summary>
    public int AddCRL()
    {
      int Result = FCRLs.Add(new SBCRL.TElCertificateRevocationList(null));
      FRecalculateValue = true;
      return Result;
    }

    public int AddOCSPResponse()
    {
      int Result = FOCSPResponses.Add(new SBOCSPClient.TElOCSPResponse());
      FRecalculateValue = true;
      return Result;
    }

    /// <summary>
    /// Frees the CRL, then removes it. Indexes of later CRLs shift down by one.
    /// </summary>
    public void RemoveCRL(int Index)
    {
      (FCRLs[Index] as SBCRL.TElAbstractCRL).Free();
      FCRLs.RemoveAt(Index);
      FRecalculateValue = true;
    }

    /// <summary>
    /// Indexes of later responses shift down by one.
    /// </summary>
    public void RemoveOCSPResponse(int Index)
    {
      FOCSPResponses.RemoveAt(Index);
      FRecalculateValue = true;
    }

    /// <summary>
    /// Frees each CRL before the list is emptied, since the list owns them.
    /// </summary>
    public void ClearCRLs()
    {
      int i = 0;
      for (i = 0; i <= FCRLs.Count - 1; i++)
      {
        (FCRLs[i] as SBCRL.TElAbstractCRL).Free();
      }
      FCRLs.Clear();
      FRecalculateValue = true;
    }

    public void ClearOCSPResponses()
    {
      int i = 0;
      for (i = 0; i <= FOCSPResponses.Count - 1; i++)
      {
        (FOCSPResponses[i] as SBOCSPClient.TElOCSPResponse).Free();
      }
      FOCSPResponses.Clear();
      FRecalculateValue = true;
    }

    /// <summary>
    /// Empties both lists. Each clear already marks the encoding for rebuild.
    /// </summary>
    public void Clear()
    {
      TElCMSRevocationValues __self = this;
      __self.ClearCRLs();
      __self.ClearOCSPResponses();
      FRecalculateValue = true;
    }

    /// <summary>
    /// Exposed under the name CRLs. It returns the same object that GetCRL gives.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("CRLs")]
    public SBCRL.TElAbstractCRL this[int Index]
    {
      get
      {
        TElCMSRevocationValues __self = this;
        return __self.GetCRL(Index);
      }
    }

    
    /// <summary>
    /// Method form of OCSP response access, which is what SetValue uses to load each new response.
    /// </summary>
    public SBOCSPClient.TElOCSPResponse get_OCSPResponses(int Index)
    {
      TElCMSRevocationValues __self = this;
      return __self.GetOCSPResponse(Index);
    }

    public int CRLCount
    {
      get
      {
        TElCMSRevocationValues __self = this;
        return __self.GetCRLCount(); 
      }
    }

    public int OCSPResponseCount
    {
      get
      {
        TElCMSRevocationValues __self = this;
        return __self.GetOCSPResponseCount(); 
      }
    }

    /// <summary>
    /// The getter returns the stored array itself; the setter stores a copy and marks the encoding
    /// for rebuild.
    /// </summary>
    public System.Byte[] OtherRevType
    {
      get
      {
        return FOtherRevType;
      }
      set
      {
        TElCMSRevocationValues __self = this;
        __self.SetOtherRevType(value);
      }
    }

    /// <summary>
    /// Same copy-on-set and rebuild rule as OtherRevType.
    /// </summary>
    public System.Byte[] OtherRevValues
    {
      get
      {
        return FOtherRevValues;
      }
      set
      {
        TElCMSRevocationValues __self = this;
        __self.SetOtherRevValues(value);
      }
    }
  }

  /// <summary>
  /// Presents content split across several data sources as one byte range, with a list of known
  /// hashes alongside.
  /// </summary>
  [SBTypes.PopulateAsyncMethods(true)]
  [ComVisible(true)]
  public class TElCMSContent : SBUtils.TSBDisposableBase
  {
    /// <summary>
    /// Ordered sources that are joined end to end into one logical range. This object owns them and
    /// Clear frees them.
    /// </summary>
    protected internal ArrayList FSources;
    /// <summary>
    /// Only stored and returned; no code in this class reads it.
    /// </summary>
    protected internal bool FContentIsHash;
    protected internal Byte[] FRawContent;
    /// <summary>
    /// Owns TElCMSHash entries, which RemoveKnownHash and ClearKnownHashes free.
    /// </summary>
    protected internal ArrayList FKnownHashes;

    protected internal SBASN1Tree.TElASN1DataSource GetSource(int Index)
    {
      return FSources[Index] as SBASN1Tree.TElASN1DataSource;
    }

    protected internal int GetSourceCount()
    {
      return FSources.Count;
    }

    /// <summary>
    /// Sums the sizes of all sources. Sources of 100 and 50 bytes give 150, and with no sources the
    /// result is 0.
    /// </summary>
    protected internal long GetSize()
    {
      long Result = 0;
      int i = 0;
      for (i = 0; i <= FSources.Count - 1; i++)
      {
        Result += (FSources[i] as SBASN1Tree.TElASN1DataSource).Size; 
      }
      return Result;
    }

    protected internal TElCMSHash GetKnownHash(int Index)
    {
      return FKnownHashes[Index] as TElCMSHash;
    }

    protected internal int GetKnownHashCount()
    {
      return FKnownHashes.Count;
    }

    public TElCMSContent()
    {
      FSources = new System.Collections.ArrayList();
      FContentIsHash = false;
      SBUtils.__Global.SetLength(ref FRawContent, 0);
      FKnownHashes = new System.Collections.ArrayList();
    }

    /// <summary>
    /// Copies each content part of the signed data into a new source by Clone. RawMultipartContent
    /// is copied only when it is non-empty; otherwise FRawContent is left unset.
    /// </summary>
    public TElCMSContent(SBPKCS7.TElPKCS7SignedData Data)
    {
      FSources = new System.Collections.ArrayList();
      for (int i = 0; i <= Data.ContentPartCount - 1; i++)
      {
        SBASN1Tree.TElASN1DataSource Src = new SBASN1Tree.TElASN1DataSource();
        Data.get_ContentParts(i).Clone(Src);
        FSources.Add(Src);
      }
      FContentIsHash = false;
      int tmp_5;
      Byte[] tmp_6 = Data.RawMultipartContent;
      if (tmp_6 != null)
      {
        tmp_5 = tmp_6.Length;
      }
      else
      {
        tmp_5 = 0;
      }

      if (tmp_5 > 0)
      {
        FRawContent = SBUtils.__Global.CloneArray(Data.RawMultipartContent); // clone Data.RawMultipartContent ;
      }
      FKnownHashes = new System.Collections.ArrayList();
    }

    /// <summary>
    /// Takes its sources from the encrypted content parts. FRawContent is not set here.
    /// </summary>
    public TElCMSContent(SBPKCS7.TElPKCS7SignedAndEnvelopedData Data)
    {
      FSources = new ArrayList();
      for (int i = 0; i <= Data.EncryptedContent.EncryptedContentPartCount - 1; i++)
      {
        SBASN1Tree.TElASN1DataSource Src = new SBASN1Tree.TElASN1DataSource();
        Data.EncryptedContent[i].Clone(Src);
        FSources.Add(Src);
      }
      FContentIsHash = false;
      FKnownHashes = new System.Collections.ArrayList();
    }

    /// <summary>
    /// Clear frees the sources and hashes first, then the two lists themselves are freed.
    /// </summary>
    public override void Destroy()
    {
      TElCMSContent __self = this;
      __self.Clear();
      object __tmp_76 = FSources;
      SBUtils.__Global.FreeAndNil(ref __tmp_76);
      FSources = (System.Collections.ArrayList)__tmp_76;
      __tmp_76 = FKnownHashes;
      SBUtils.__Global.FreeAndNil(ref __tmp_76);
      FKnownHashes = (System.Collections.ArrayList)__tmp_76;
      base.Destroy();
    }

    /// <summary>
    /// Frees every source, releases the raw content and frees all known hashes. ContentIsHash keeps
    /// its value.
    /// </summary>
    public void Clear()
    {
      TElCMSContent __self = this;
      int i = 0;
      for (i = 0; i <= FSources.Count - 1; i++)
      {
        (FSources[i] as SBASN1Tree.TElASN1DataSource).Free();
      }
      SBUtils.__Global.ReleaseArray(ref FRawContent);
      FSources.Clear();
      __self.ClearKnownHashes();
    }

    /// <summary>
    /// Replaces any existing content with a single source covering Size bytes of the stream from
    /// Offset.
    /// </summary>
    public void Init(ClsStream Stream, long Offset, long Size)
    {
      TElCMSContent __self = this;
      __self.Clear();
      SBASN1Tree.TElASN1DataSource Src = new SBASN1Tree.TElASN1DataSource();
      Src.Init(Stream, Offset, Size);
      FSources.Add(Src);
    }
    /// <summary>
    /// Replaces any existing content with a single source over Size bytes of Buffer from
    /// StartIndex.
    /// </summary>
    public void Init(byte[] Buffer, int StartIndex, int Size)
    {
      TElCMSContent __self = this;
      __self.Clear();
      SBASN1Tree.TElASN1DataSource Src = new SBASN1Tree.TElASN1DataSource();
      Src.Init(Buffer, StartIndex, Size);
      FSources.Add(Src);
    }

    /// <summary>
    /// Offset is a position in the joined range and Ofs is the running start of each source.
    /// Sources of 100 and 50 bytes, Offset 90, Size 30: if the first source returns its 10
    /// remaining bytes, Offset becomes 100 and Size 20, and the second source is read from its own
    /// offset 0. The result is the total number of bytes read, and 0 if Offset is past the end.
    /// </summary>
    public int Read(ref Byte[] Buffer, int StartIndex, int Size, long Offset)
    {
      long Ofs = 0;
      int n = 0;
      int optr = StartIndex;
      int i = 0;
      for (i = 0; i <= FSources.Count - 1; i++)
      {
        if (Size == 0)
        {
          break;
        }
        SBASN1Tree.TElASN1DataSource Src = FSources[i] as SBASN1Tree.TElASN1DataSource;
        // A source that ends at or before Offset is skipped, but its size still moves Ofs forward.
        if (Offset < Ofs + Src.Size)
        {
          int Read = Src.Read(Buffer, optr, Size, (long)(Offset - Ofs));
          optr += Read;
          Offset += Read;
          n += Read;
          Size -= Read;
        }
        Ofs += Src.Size;
      }
      return n;
    }

    /// <summary>
    /// Adds an empty hash entry and returns its index.
    /// </summary>
    public int AddKnownHash()
    {
      return FKnownHashes.Add(new TElCMSHash());
    }

    /// <summary>
    /// Stores copies of HashAlgParams and Hash, so later changes to the caller's arrays do not
    /// affect the entry.
    /// </summary>
    public int AddKnownHash(int AlgID, Byte[] HashAlgParams, Byte[] Hash)
    {
      int Result = FKnownHashes.Add(new TElCMSHash());
      (FKnownHashes[Result] as TElCMSHash).FHashAlgorithm = AlgID;
      (FKnownHashes[Result] as TElCMSHash).FHashAlgorithmParams = SBUtils.__Global.CloneArray(HashAlgParams); // clone HashAlgParams ;
      (FKnownHashes[Result] as TElCMSHash).FHashValue = SBUtils.__Global.CloneArray(Hash); // clone Hash ;
      return Result;
    }

    /// <summary>
    /// Frees the entry, then removes it. Indexes of later entries shift down by one.
    /// </summary>
    public void RemoveKnownHash(int Index)
    {
      (FKnownHashes[Index] as TElCMSHash).Free();
      FKnownHashes.RemoveAt(Index);
    }

    public void ClearKnownHashes()
    {
      int i = 0;
      for (i = 0; i <= FKnownHashes.Count - 1; i++)
      {
        (FKnownHashes[i] as TElCMSHash).Free();
      }
      FKnownHashes.Clear();
    }

    public long Size
    {
      get
      {
        TElCMSContent __self = this;
        return __self.GetSize(); 
      }
    }

    public bool ContentIsHash
    {
      get
      {
        return FContentIsHash;
      }
      set
      {
        FContentIsHash = value;
      }
    }

    /// <summary>
    /// Returns the stored array itself, not a copy.
    /// </summary>
    public System.Byte[] RawContent
    {
      get
      {
        return FRawContent;
      }
    }

    /// <summary>
    /// Exposed under the name KnownHashes. It returns the same object that GetKnownHash gives.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("KnownHashes")]
    public TElCMSHash this[int Index]
    {
      get
      {
        TElCMSContent __self = this;
        return __self.GetKnownHash(Index);
      }
    }

    public int KnownHashCount
    {
      get
      {
        TElCMSContent __self = this;
        return __self.GetKnownHashCount(); 
      }
    }
  }
}

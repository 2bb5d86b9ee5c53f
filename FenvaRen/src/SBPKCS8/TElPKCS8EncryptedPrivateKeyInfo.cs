/*
 * Holds an encrypted private key as three byte arrays and converts it to and from an ASN.1
 * structure. The arrays are the encryption algorithm identifier, its parameters and the encrypted
 * bytes. Loading runs from stream to buffer to tag: LoadFromStream reads bytes, LoadFromBuffer
 * parses them into a tree and checks the outer SEQUENCE, and LoadFromTag moves the algorithm
 * identifier and OCTET STRING into the fields. Saving runs the other way: SaveToTag builds the
 * tree, SaveToBuffer measures and serializes it, and SaveToStream writes it. Load methods return 0
 * or a PKCS8 error code, and the buffer and stream save methods return false when the output does
 * not fit.
 */
namespace SBPKCS8 {
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Design;
using SBPublicKeyCrypto;
using SBConstants;
using SBMath;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBRandom;
using SBRSA;
using SBSHA;
using SBDSA;
using SBPKCS8;

	[ComVisible(true)]
  public class TElPKCS8EncryptedPrivateKeyInfo : TSBDisposableBase {

	/// <summary>
	/// Filled by LoadFromTag from the algorithm identifier and written back by SaveToTag; all three
	/// fields are released together in Destroy.
	/// </summary>
	protected internal byte[] FEncryptionAlgorithm;
	protected internal byte[] FEncryptionAlgorithmParams;
	protected internal byte[] FEncryptedData;

  protected internal void SetEncryptionAlgorithm(byte[] V) {
    FEncryptionAlgorithm = SBUtils.__Global.CloneArray(V);
  }

  protected internal void SetEncryptionAlgorithmParams(byte[] V) {
    FEncryptionAlgorithmParams = SBUtils.__Global.CloneArray(V);
  }

  protected internal void SetEncryptedData(byte[] V) {
    FEncryptedData = SBUtils.__Global.CloneArray(V);
  }

  public override void Destroy() {
    SBUtils.__Global.ReleaseArrays(ref FEncryptionAlgorithm, ref FEncryptionAlgorithmParams, ref FEncryptedData);
    base.Destroy();
  }

  /// <summary>
  /// Expects exactly one top-level element, a constructed SEQUENCE (tag 48, 0x30). Bytes that do
  /// not parse give INVALID_ASN_DATA, and any other shape, including extra top-level elements,
  /// gives INVALID_FORMAT. The temporary tree is freed in the finally block on every return path.
  /// </summary>
  public int LoadFromBuffer(System.Byte[] Buffer, int StartIndex, int Count) {
    SBUtils.__Global.CheckLicenseKey();
    TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
    try {
      if (!tag.LoadFromBuffer(Buffer, StartIndex, Count)) {
        return __Global.SB_PKCS8_ERROR_INVALID_ASN_DATA;
      }
      if (tag.Count != 1 || !tag.GetField(0).IsConstrained || tag.GetField(0).TagId != 48) {
        return __Global.SB_PKCS8_ERROR_INVALID_FORMAT;
      }
      return LoadFromTag((TElASN1ConstrainedTag)tag.GetField(0));
    } finally {
      object obj = tag;
      SBUtils.__Global.FreeAndNil(ref obj);
    }
  }

  /// <summary>
  /// Encodes in two passes. The first tag.SaveToBuffer call gets a null array and size 0 only to
  /// learn the encoded length. If that length exceeds Count, nothing is copied and false is
  /// returned. Otherwise an array of exactly that length is filled and copied to Buffer at
  /// StartIndex. Count is set to the encoded length in both cases, so a 120-byte encoding with
  /// Count 100 returns false and leaves Count at 120 for a retry.
  /// </summary>
  public bool SaveToBuffer(System.Byte[] Buffer, int StartIndex, ref int Count) {
    byte[] data = null;
    SBUtils.__Global.CheckLicenseKey();
    TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
    bool result;
    try {
      SaveToTag(tag);
      int size = 0;
      tag.SaveToBuffer(ref data, ref size);
      if (size > Count) {
        result = false;
      } else {
        SBUtils.__Global.SetLength(ref data, size);
        tag.SaveToBuffer(ref data, ref size);
        SBUtils.__Global.SBMove(data, 0, Buffer, StartIndex, size);
        result = true;
      }
      SBUtils.__Global.ReleaseArray(ref data);
      Count = size;
    } finally {
      object obj = tag;
      SBUtils.__Global.FreeAndNil(ref obj);
    }
    return result;
  }

  public int LoadFromStream(System.IO.Stream Stream, int Count = 0) {
    byte[] data = null;
    if (Count == 0) {
      // A Count of 0 means the rest of the stream from its current position; an empty stream
      // yields INVALID_FORMAT.
      Count = (int)(Stream.Length - Stream.Position);
    }
    SBUtils.__Global.SetLength(ref data, Count);
    int result;
    if (Count > 0) {
      // Parses only the number of bytes actually read, which can be less than Count.
      int read = SBStreams.__Global.StreamRead(Stream, ref data, 0, Count);
      result = LoadFromBuffer(data, 0, read);
      SBUtils.__Global.ReleaseArray(ref data);
    } else {
      result = __Global.SB_PKCS8_ERROR_INVALID_FORMAT;
    }
    return result;
  }

  /// <summary>
  /// Calls SaveToBuffer twice: first with a null buffer and size 0 only to obtain the encoded
  /// length, then with an array of that length. Nothing is written to Stream unless the second call
  /// succeeds.
  /// </summary>
  public bool SaveToStream(System.IO.Stream Stream) {
    byte[] data = null;
    int size = 0;
    SaveToBuffer(data, 0, ref size);
    SBUtils.__Global.SetLength(ref data, size);
    bool result = SaveToBuffer(data, 0, ref size);
    if (!result) {
      return result;
    }
    Stream.Write(data, 0, size);
    SBUtils.__Global.ReleaseArray(ref data);
    return result;
  }

  /// <summary>
  /// Expects exactly two children: a constructed SEQUENCE (48) holding the algorithm identifier and
  /// a primitive OCTET STRING (4) holding the encrypted bytes. Any other shape returns
  /// INVALID_FORMAT before a field is touched. A nonzero code from ProcessAlgorithmIdentifier is
  /// returned as is, and FEncryptedData then keeps its earlier value.
  /// </summary>
  public int LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag) {
    if (Tag.Count != 2 || !Tag.GetField(0).IsConstrained || Tag.GetField(1).IsConstrained
      || Tag.GetField(0).TagId != 48 || Tag.GetField(1).TagId != 4) {
      return __Global.SB_PKCS8_ERROR_INVALID_FORMAT;
    }
    int result = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Tag.GetField(0), ref FEncryptionAlgorithm, ref FEncryptionAlgorithmParams, false);
    if (result != 0) {
      return result;
    }
    FEncryptedData = ((TElASN1SimpleTag)Tag.GetField(1)).Content;
    return 0;
  }

  /// <summary>
  /// Writes into the caller's tag: it sets the tag id to SEQUENCE and adds a constructed
  /// algorithm-identifier child and a primitive OCTET STRING child. Fields the tag already holds
  /// are not removed here. Always returns true.
  /// </summary>
  public bool SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag) {
    Tag.TagId = 48;
    TElASN1ConstrainedTag algorithmTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
    SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(algorithmTag, FEncryptionAlgorithm, FEncryptionAlgorithmParams, 0, true);
    TElASN1SimpleTag dataTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
    dataTag.TagId = 4;
    dataTag.Content = FEncryptedData;
    return true;
  }

  public TElPKCS8EncryptedPrivateKeyInfo() {
  }

  public byte[] EncryptionAlgorithm {
    get { return FEncryptionAlgorithm; }
    set { SetEncryptionAlgorithm(value); }
  }

  public byte[] EncryptionAlgorithmParams {
    get { return FEncryptionAlgorithmParams; }
    set { SetEncryptionAlgorithmParams(value); }
  }

  public byte[] EncryptedData {
    get { return FEncryptedData; }
    set { SetEncryptedData(value); }
  }
}
}

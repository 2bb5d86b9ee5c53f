/*
 * Serializes OpenPGP signature packets and their subpackets into bytes, and deep-copies them
 * between instances. BeforeSave builds FInternalBuffer from the entity's fields. Versions 2 and 3
 * use a fixed header followed by the signature material. Version 4 writes a header, a
 * length-prefixed hashed subpacket area, an unhashed area and then the material. Each subpacket
 * class answers a size query when given no room and writes its body when given a buffer, so
 * BeforeSave calls SaveToBuffer twice per subpacket. Assign rebuilds the copied subpackets from
 * their type codes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
using SBTypes;
using SBSHA2;
using SBPGPUtils;
using SBPGPConstants;
using SBDSA;
using SBBlowfish;
using SBRC2;
using SBRC4;
using SBTwofish;
using SBPGPKeys;
using SBPGPExceptions;
using System.Management;
using SBPKCS10;
using SBPKCS7Utils;
using SBX509;
using static SBUtils.__Global;
using static SBPGPUtils.__Global;

namespace SBPGPEntities
{
  [ComVisible(true)]
  public partial class TElPGPSignatureEntity : TElPGPEntity
  {
    /// <summary>
    /// Selects the layout in BeforeSave: 2 or 3 gives the fixed layout, 4 gives the subpacket
    /// layout, and any other value leaves FInternalBuffer untouched.
    /// </summary>
    protected internal byte FVersion;

    protected internal byte FSignatureClass;

    /// <summary>
    /// Only the version 2/3 layout writes this field, as a 4-byte big-endian timestamp.
    /// </summary>
    protected internal DateTime FCreationTime;

    /// <summary>
    /// Eight bytes, copied into the version 2/3 header at offset 7; the version 4 layout does not
    /// write it.
    /// </summary>
    protected internal byte[] FKeyID = new byte[8];

    protected internal int FPublicKeyAlgorithm;

    protected internal int FHashAlgorithm;

    /// <summary>
    /// Written as two big-endian bytes just before the signature material in both layouts.
    /// </summary>
    protected internal UInt16 FLeftBits;

    /// <summary>
    /// Value0 and, depending on the public key algorithm, Value1 are copied raw and back to back,
    /// with no length prefix added by BeforeSave.
    /// </summary>
    protected internal TSBPGPSignatureMaterial FSignatureMaterial;

    /// <summary>
    /// Filled by the version 4 path of BeforeSave with the encoded hashed subpacket area, excluding
    /// its own 2-byte length field.
    /// </summary>
    protected internal byte[] FHashedSubpacketsData;

    /// <summary>
    /// Owned by the entity and freed in Destroy; each entry's Hashed flag decides which area
    /// BeforeSave writes it into.
    /// </summary>
    protected internal TElPGPSignatureSubpackets FSubpackets;

    /// <summary>
    /// Accepts only packet type 2, the same value the constructor puts in FPacketType.
    /// </summary>
    protected internal override bool IsValidType(byte PacketType)
    {
        return PacketType == 2;
    }

    protected internal override void BeforeSave()
    {
      byte[] Buf = null;
      byte[] Body = null;
      byte[] Tmp = null;
      byte[] TmpBuf = null;
      try
      {
        SetLength(ref Body, 0);
        SetLength(ref Buf, 128);
        if ((FVersion == 3) || (FVersion == 2))
        {
          uint Time = DateTimeToTimestamp(FCreationTime);
          // With either bit of mask 9 set, only the class byte and the 4-byte time are emitted (5
          // bytes); the finally block still runs after this return.
          if ((WriteFlags & 9) != 0)
          {
            SetLength(ref FInternalBuffer, 5);
            FInternalBuffer[0] = FSignatureClass;
            FInternalBuffer[1] = (byte) (Time >> 24);
            FInternalBuffer[2] = (byte) ((Time >> 16) & 0xFF);
            FInternalBuffer[3] = (byte) ((Time >> 8) & 0xFF);
            FInternalBuffer[4] = (byte) (Time & 0xFF);

            return;
          }

          Buf[0] = FVersion;
          Buf[1] = 5;
          Buf[2] = FSignatureClass;
          Buf[3] = (byte) (Time >> 24);
          Buf[4] = (byte) ((Time >> 16) & 0xff);
          Buf[5] = (byte) ((Time >> 8) & 0xff);
          Buf[6] = (byte) (Time & 0xff);
          // The key ID takes bytes 7 to 14, so the header ends at byte 18 and the material starts
          // at 19.
          SBMove(FKeyID, 0, Buf, 7, 8);
          Buf[15] = (byte)FPublicKeyAlgorithm;
          Buf[16] = (byte)FHashAlgorithm;
          Buf[17] = (byte)((FLeftBits >> 8) & 0xff);
          Buf[18] = (byte) (FLeftBits & 0xff);
          // 19 = version 1 + constant 1 + class 1 + time 4 + key ID 8 + algorithms 2 + left bits
          // 2.
          UInt16 I = 19;
          byte material_length;
          // Public key algorithms 1 and 3 carry one material value; every other algorithm writes
          // two.
          if ((FPublicKeyAlgorithm == 1) || (FPublicKeyAlgorithm == 3))
            material_length = 1;
          else
            material_length = 2;
          for (int J = 0; J < material_length; J++)
          {
            if (J == 0)
              Body = FSignatureMaterial.Value0;
            else
              Body = FSignatureMaterial.Value1;
            UInt16 L = (Body == null) ? (UInt16)0 : (UInt16)Body.Length;
            // Buf grows only when the remaining room is smaller than the next value, so the
            // initial 128 bytes usually suffice.
            if ((Buf == null ? 0 : Buf.Length) - I < L)
            {
              SetLength(ref Buf, L + I);
            }

            SBMove(Body, 0, Buf, I, L);
            I += L;
          }
          
          SetLength(ref FInternalBuffer, I);
          SBMove(Buf, 0, FInternalBuffer, 0, I);
        }
        else if (FVersion == 4)
        {
          // Bytes 4 and 5 are left open here for the hashed area length, which is known only after
          // the loop.
          Buf[0] = FVersion;
          Buf[1] = FSignatureClass;
          Buf[2] = (byte)FPublicKeyAlgorithm;
          Buf[3] = (byte)FHashAlgorithm;
          int I = 6;
          int L = 0;
          UInt16 J;
          for (J = 0; J < FSubpackets.Count; J++)
          {
            if ((FSubpackets[J] != null) && ((FSubpackets[J] as TElPGPSignatureSubpacket).Hashed))
            {
              int M = 0;
              // Calling with Size zero and an empty buffer is a size query: the subpacket classes
              // here return their body size in M without writing.
              SetLength(ref TmpBuf, 0);
              (FSubpackets[J] as TElPGPSignatureSubpacket).SaveToBuffer(ref TmpBuf, ref M);
              // The type byte carries the critical flag in its top bit, e.g. type 2 marked
              // critical becomes 0x82.
              byte ST = (FSubpackets[J] as TElPGPSignatureSubpacket).SubpacketType;

              if ((FSubpackets[J] as TElPGPSignatureSubpacket).Critical)
                ST |= (0x80);
              // M now counts the body plus the type byte, which is the value the length header
              // encodes.
              M += 1;
              byte HL;
              // Picks the shortest header the subpacket's FLengthType allows. M=10 gives header
              // [10, type]. M=300 gives the two-byte form 192|((300-192)>>8)=192 and
              // (300-192)&0xFF=108. M from 8384 upward gives 255 followed by four big-endian
              // bytes.
              if ((M < 192) && ((FSubpackets[J] as TElPGPSignatureSubpacket).FLengthType <= 1))
              {
                SetLength(ref Tmp, 2 + M);
                Tmp[0] = (byte)M;
                Tmp[1] = (byte)ST;
                HL = 2;
              }
              else if ((M < 8384) && ((FSubpackets[J] as TElPGPSignatureSubpacket).FLengthType <= 2))
              {
                // Two-byte lengths span 192 to 8383; for M=8383 the first byte is 192|31=223.
                SetLength(ref Tmp, 3 + M);
                Tmp[0] = (byte)(192 | ((M - 192) >> 8));
                Tmp[1] = (byte)((M - 192) & 0xFF);
                Tmp[2] = (byte) ST;
                HL = 3;
              }
              else
              {
                SetLength(ref Tmp, 6 + M);
                Tmp[0] = (byte) 255;
                Tmp[1] = (byte) (((uint)M >> 24) & 0xFF);
                Tmp[2] = (byte) ((M >> 16) & 0xFF);
                Tmp[3] = (byte) ((M >> 8) & 0xFF);
                Tmp[4] = (byte) (M & 0xFF);
                Tmp[5] = (byte) ST;
                HL = 6;
              }
              // M returns to the body size so the second SaveToBuffer call gets a buffer exactly
              // that large and writes the body into it.
              M -= 1;
              SetLength(ref TmpBuf, M);
              (FSubpackets[J] as TElPGPSignatureSubpacket).SaveToBuffer(ref TmpBuf, ref M);
              // The body goes right after the HL header bytes, and M then becomes the full encoded
              // size appended to Buf.
              SBMove(TmpBuf, 0, Tmp, HL, M);
              M += HL;
              if ((Buf == null ? 0 : Buf.Length) < I + M)
              {
                SetLength(ref Buf, I + M);
              }

              SBMove(Tmp, 0, Buf, I, M);
              I += M;
              L += M;
            }
          }
          // The hashed area size must fit the 16-bit length field written at bytes 4 and 5.
          if (L > 65535)
          {
            throw new EElPGPInvalidSignatureSubpacketsException("Invalid signature subpackets");
          }

          // Keeps a copy of the hashed area exactly as laid out in Buf, starting after the two
          // length bytes.
          SetLength(ref FHashedSubpacketsData, L);
          SBMove(Buf, 6, FHashedSubpacketsData, 0, L);
          Buf[4] = (byte)((UInt32)(L >> 8) & 0xFF);
          Buf[5] = (byte)(L & 0xFF);
          // P marks where the unhashed area's 2-byte length goes; the two bytes are reserved only
          // when mask 9 is clear.
          int P = I;
          if ((Buf == null ? 0 : Buf.Length) < I + 2)
          {
            SetLength(ref Buf, I + 2);
          }

          if ((WriteFlags & 9) == 0)
            I += 2;
          L = 0;
          // The unhashed area is skipped when any bit of mask 13 is set. With mask 9 set the
          // output ends after the hashed area. With only the remaining bit 4 set, an empty
          // unhashed area with length 0 is still written.
          if ((WriteFlags & 13) == 0)
          {
            for (J = 0; J < FSubpackets.Count; J++)
            {
              if ((FSubpackets[J] != null) && (!(FSubpackets[J] as TElPGPSignatureSubpacket).Hashed))
              {
                int M = 0;
                SetLength(ref TmpBuf, 0);
                (FSubpackets[J] as TElPGPSignatureSubpacket).SaveToBuffer(ref TmpBuf, ref M);
                M += 1;
                byte ST = (FSubpackets[J] as TElPGPSignatureSubpacket).SubpacketType;
                if ((FSubpackets[J] as TElPGPSignatureSubpacket).Critical)
                  ST |= (0x80);
                byte HL;
                // Same header selection as for the hashed area, e.g. M=50 gives the header [50,
                // type].
                if ((M < 192) && ((FSubpackets[J] as TElPGPSignatureSubpacket).FLengthType <= 1))
                {
                  SetLength(ref Tmp, 2 + M);
                  Tmp[0] = (byte)M;
                  Tmp[1] = ST;
                  HL = 2;
                }
                else if ((M < 8384) && ((FSubpackets[J] as TElPGPSignatureSubpacket).FLengthType <= 2))
                {
                  SetLength(ref Tmp, 3 + M);
                  Tmp[0] = (byte)(192 | ((M - 192) >> 8));
                  Tmp[1] = (byte)((M - 192) & 0xFF);
                  Tmp[2] = ST;
                  HL = 3;
                }
                else
                {
                  SetLength(ref Tmp, 6 + M);
                  Tmp[0] = 255;
                  Tmp[1] = (byte)(((UInt32)M >> 24) & 0xFF);
                  Tmp[2] = (byte)((M >> 16) & 0xFF);
                  Tmp[3] = (byte)((M >> 8) & 0xFF);
                  Tmp[4] = (byte)(M & 0xFF);
                  Tmp[5] = ST;
                  HL = 6;
                }
                M -= 1;
                SetLength(ref TmpBuf, M);
                (FSubpackets[J] as TElPGPSignatureSubpacket).SaveToBuffer(ref TmpBuf, ref M);
                SBMove(TmpBuf, 0, Tmp, HL, M);
                M += HL;
                if ((Buf == null ? 0 : Buf.Length) < I + M)
                {
                  SetLength(ref Buf, I + M);
                }

                SBMove(Tmp, 0, Buf, I, M);
                I += M;
                L += M;
              }
            }
          }
          // The unhashed area also needs a 16-bit length, so it is limited to 65535 bytes.
          if (L > 65535)
          {
            throw new EElPGPInvalidSignatureSubpacketsException("Invalid signature subpackets");
          }

          // Makes room for the two left-bits bytes that follow the unhashed area.
          if ((Buf == null ? 0 : Buf.Length) < I + 2)
          {
            SetLength(ref Buf, I + 2);
          }

          // The unhashed length, left bits and material are written only for the full form; with
          // mask 9 set, FInternalBuffer holds just the header and the hashed area.
          if ((WriteFlags & 9) == 0)
          {
            Buf[P] = (byte) ((L >> 8) & 0xFF);
            Buf[P + 1] = (byte) (L & 0xFF);
            Buf[I] = (byte) ((FLeftBits >> 8) & 0xFF);
            Buf[I + 1] = (byte) (FLeftBits & 0xFF);
            I += 2;
            byte l;
            // In this layout algorithm 100 also carries a single material value, in addition to 1
            // and 3.
            if ((FPublicKeyAlgorithm == 1) || (FPublicKeyAlgorithm == 3) || (FPublicKeyAlgorithm == 100))
              l = 1;
            else
              l = 2;

            for (int K = 0; K < l; K++)
            {
              if (K == 0)
                Body = FSignatureMaterial.Value0;
              else
                Body = FSignatureMaterial.Value1;
              L = (Body == null) ? 0 : Body.Length;
              if ((Buf == null ? 0 : Buf.Length) < I + L)
              {
                SetLength(ref Buf, L + I);
              }

              SBMove(Body, 0, Buf, I, L);
              I += L;
            }
          }

          SetLength(ref FInternalBuffer, I);
          SBMove(Buf, 0, FInternalBuffer, 0, I);
        }
      }
      finally
      {
        // Runs on the early return and on the subpacket-length exceptions as well, releasing the
        // scratch arrays.
        ReleaseArrays(ref Buf, ref Tmp);
        ReleaseArray(ref TmpBuf);
      }
    }

    /// <summary>
    /// New entities default to version 4, so BeforeSave uses the subpacket layout unless Version is
    /// changed.
    /// </summary>
    public TElPGPSignatureEntity()
    {
      FPacketType = 2;
      FSubpackets = new TElPGPSignatureSubpackets();
      FVersion = 4;
    }

    /// <summary>
    /// Frees the owned subpacket collection and the cached hashed area before the base cleanup.
    /// </summary>
    public override void Destroy()
    {
      object O = FSubpackets;
      FreeAndNil(ref O);
      FSubpackets = (TElPGPSignatureSubpackets)O;
      ReleaseArray(ref FHashedSubpacketsData);
      base.Destroy();
    }

    /// <summary>
    /// Deep-copies another signature entity: scalar fields, fresh copies of each byte array, and
    /// new subpacket objects.
    /// </summary>
    public override void Assign(object Source)
    {
      // The base copy runs before the type check, so a Source of another entity type reaches
      // base.Assign before the exception is thrown.
      base.Assign(Source);
      if (!((Source is TElPGPSignatureEntity)))
      {
        throw new EElPGPInvalidTypeCastException("Invalid type cast");
      }

      FVersion = (Source as TElPGPSignatureEntity).FVersion;
      // FBuffer is resized to the source length; a null or empty source gives length 0, and the
      // move is skipped.
      SetLength(ref FBuffer, (((Source as TElPGPSignatureEntity).FBuffer == null) ? 0 : ((Source as TElPGPSignatureEntity).FBuffer).Length));
      if (((FBuffer == null) ? 0 : FBuffer.Length) > 0)
      {
        SBMove((Source as TElPGPSignatureEntity).FBuffer, 0, FBuffer, 0, ((FBuffer == null) ? 0 : FBuffer.Length));
      }

      FSignatureClass = (Source as TElPGPSignatureEntity).FSignatureClass;
      FCreationTime = (Source as TElPGPSignatureEntity).FCreationTime;
      // Copies the 8 bytes into this entity's own FKeyID array instead of sharing the source's
      // array.
      SBMove((Source as TElPGPSignatureEntity).FKeyID, 0, FKeyID, 0, 8);
      FPublicKeyAlgorithm = (Source as TElPGPSignatureEntity).FPublicKeyAlgorithm;
      FHashAlgorithm = (Source as TElPGPSignatureEntity).FHashAlgorithm;
      FLeftBits = (Source as TElPGPSignatureEntity).FLeftBits;
      // Each material value gets its own array of the source length, so later changes to the
      // source do not affect this copy.
      SetLength(ref FSignatureMaterial.Value0, (((Source as TElPGPSignatureEntity).FSignatureMaterial.Value0 == null) ? 0 : ((Source as TElPGPSignatureEntity).FSignatureMaterial.Value0).Length));
      if (((FSignatureMaterial.Value0 == null) ? 0 : FSignatureMaterial.Value0.Length) > 0)
      {
        SBMove((Source as TElPGPSignatureEntity).FSignatureMaterial.Value0, 0, FSignatureMaterial.Value0, 0, ((FSignatureMaterial.Value0 == null) ? 0 : FSignatureMaterial.Value0.Length));
      }

      SetLength(ref FSignatureMaterial.Value1, (((Source as TElPGPSignatureEntity).FSignatureMaterial.Value1 == null) ? 0 : ((Source as TElPGPSignatureEntity).FSignatureMaterial.Value1).Length));
      if (((FSignatureMaterial.Value1 == null) ? 0 : FSignatureMaterial.Value1.Length) > 0)
      {
        SBMove((Source as TElPGPSignatureEntity).FSignatureMaterial.Value1, 0, FSignatureMaterial.Value1, 0, ((FSignatureMaterial.Value1 == null) ? 0 : FSignatureMaterial.Value1.Length));
      }

      SetLength(ref FHashedSubpacketsData, (((Source as TElPGPSignatureEntity).FHashedSubpacketsData == null) ? 0 : ((Source as TElPGPSignatureEntity).FHashedSubpacketsData).Length));
      if (((FHashedSubpacketsData == null) ? 0 : FHashedSubpacketsData.Length) > 0)
      {
        SBMove((Source as TElPGPSignatureEntity).FHashedSubpacketsData, 0, FHashedSubpacketsData, 0, ((FHashedSubpacketsData == null) ? 0 : FHashedSubpacketsData.Length));
      }

      int K = (Source as TElPGPSignatureEntity).FSubpackets.Count - 1;
      int I = 0;
      if (I <= K)
      {
        K += 1;
        do
        {
          TElPGPSignatureSubpacket SubPacket;
          // Creates an empty object of the class that matches the source subpacket's type code;
          // the copied subpacket's own Assign then fills it.
          switch (((Source as TElPGPSignatureEntity).FSubpackets[I] as TElPGPSignatureSubpacket).SubpacketType)
          {
            case 0x02:
              SubPacket = new TElPGPCreationTimeSignatureSubpacket();
              break;
            case 0x03:
              SubPacket = new TElPGPExpirationTimeSignatureSubpacket();
              break;
            case 0x04:
              SubPacket = new TElPGPExportableCertificationSignatureSubpacket();
              break;
            case 0x05:
              SubPacket = new TElPGPTrustSignatureSubpacket();
              break;
            case 0x06:
              SubPacket = new TElPGPRegularExpressionSignatureSubpacket();
              break;
            case 0x07:
              SubPacket = new TElPGPRevocableSignatureSubpacket();
              break;
            case 0x09:
              SubPacket = new TElPGPKeyExpirationTimeSignatureSubpacket();
              break;
            case 0x0B:
              SubPacket = new TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket();
              break;
            case 0x0C:
              SubPacket = new TElPGPRevocationKeySignatureSubpacket();
              break;
            case 0x10:
              SubPacket = new TElPGPIssuerKeyIDSignatureSubpacket();
              break;
            case 0x14:
              SubPacket = new TElPGPNotationDataSignatureSubpacket();
              break;
            case 0x15:
              SubPacket = new TElPGPPreferredHashAlgorithmsSignatureSubpacket();
              break;
            case 0x16:
              SubPacket = new TElPGPPreferredCompressionAlgorithmsSignatureSubpacket();
              break;
            case 0x17:
              SubPacket = new TElPGPKeyServerPreferencesSignatureSubpacket();
              break;
            case 0x18:
              SubPacket = new TElPGPPreferredKeyServerSignatureSubpacket();
              break;
            case 0x19:
              SubPacket = new TElPGPPrimaryUserIDSignatureSubpacket();
              break;
            case 0x1A:
              SubPacket = new TElPGPPolicyURLSignatureSubpacket();
              break;
            case 0x1B:
              SubPacket = new TElPGPKeyFlagsSignatureSubpacket();
              break;
            case 0x1C:
              SubPacket = new TElPGPSignersUserIDSignatureSubpacket();
              break;
            case 0x1D:
              SubPacket = new TElPGPReasonForRevocationSignatureSubpacket();
              break;
            case 0x1E:
              SubPacket = new TElPGPFeaturesSignatureSubpacket();
              break;
            case 0x1F:
              SubPacket = new TElPGPTargetSignatureSubpacket();
              break;
            case 0x20:
              SubPacket = new TElPGPEmbeddedSignatureSignatureSubpacket();
              break;
            case 0x64:
              SubPacket = new TElPGPX509SignatureSubpacket();
              break;
            // Subpackets with type codes not listed above come out null and are not copied.
            default:
              SubPacket = null;
              break;
          }
          if (SubPacket != null)
          {
            // Each new subpacket takes its fields from the source subpacket and is added to this
            // entity's collection, which then owns it.
            SubPacket.Assign((Source as TElPGPSignatureEntity).FSubpackets[I]);
            FSubpackets.Add(SubPacket);
            SubPacket = null;
          }

          I++;
        }
        while (I != K);
      }
    }

    /// <summary>
    /// Delegates to Dest.Assign, so the copy rules are the same in both directions.
    /// </summary>
    public override void AssignTo(object Dest)
    {
      if (!((Dest is TElPGPSignatureEntity)))
      {
        throw new EElPGPInvalidTypeCastException("Invalid type cast");
      }

      (Dest as TElPGPSignatureEntity).Assign(this);
    }

    public byte Version
    {
      get
      {
        return FVersion;
      }

      set
      {
        FVersion = value;
      }
    }

    public byte SignatureClass
    {
      get
      {
        return FSignatureClass;
      }

      set
      {
        FSignatureClass = value;
      }
    }

    public DateTime CreationTime
    {
      get
      {
        return FCreationTime;
      }

      set
      {
        FCreationTime = value;
      }
    }

    /// <summary>
    /// The getter returns the live array. The setter stores the reference it is given, and
    /// BeforeSave reads 8 bytes from it.
    /// </summary>
    public byte[] KeyID
    {
        get
        {
            return FKeyID;
        }
        
        set
      {
        FKeyID = value;
      }
    }

    public int PublicKeyAlgorithm
    {
      get
      {
        return FPublicKeyAlgorithm;
      }

      set
      {
        FPublicKeyAlgorithm = value;
      }
    }

    public int HashAlgorithm
    {
      get
      {
        return FHashAlgorithm;
      }

      set
      {
        FHashAlgorithm = value;
      }
    }

    /// <summary>
    /// Read-only; callers edit the owned collection in place, and Destroy frees it.
    /// </summary>
    public TElPGPSignatureSubpackets Subpackets
    {
      get
      {
        return FSubpackets;
      }
    }

    public TSBPGPSignatureMaterial SignatureMaterial
    {
      get
      {
        return FSignatureMaterial;
      }

      set
      {
        FSignatureMaterial = value;
      }
    }

    public UInt16 LeftBits
    {
      get
      {
        return FLeftBits;
      }

      set
      {
        FLeftBits = value;
      }
    }
  } // TElPGPSignatureEntity

  /// <summary>
  /// Base class for signature subpackets. It holds the hashed, critical and length-form flags and
  /// defines the SaveToBuffer protocol: report the size when there is no room, write the body when
  /// the buffer is large enough.
  /// </summary>
  [ComVisible(true)]
  public class TElPGPSignatureSubpacket : TSBDisposableBase
  {
    internal bool FHashed;

    internal bool FCritical;

    /// <summary>
    /// BeforeSave compares this value: 0 or 1 allows the one-byte length, 2 allows at most the
    /// two-byte form, and larger values force the five-byte form.
    /// </summary>
    internal int FLengthType;

    /// <summary>
    /// Subclasses return their type code, which BeforeSave writes after the length header and
    /// Assign switches on.
    /// </summary>
    internal virtual byte GetPacketType()
    {
      return 0;
    }

    protected internal virtual void LoadFromBuffer(byte[] Buffer, int Size)
    {
    }

    /// <summary>
    /// The base writes nothing and reports size 0, so a base instance encodes as a length of 1
    /// followed by only its type byte.
    /// </summary>
    protected internal virtual void SaveToBuffer(ref byte[] Buffer, ref int Size)
    {
      Size = 0;
    }

    /// <summary>
    /// New subpackets go into the hashed area, are not critical and use the shortest length form
    /// that fits.
    /// </summary>
    public TElPGPSignatureSubpacket()
    {
      FHashed = true;
      FCritical = false;
      FLengthType = 0;
    }

    public override void Destroy()
    {
      base.Destroy();
    }

    /// <summary>
    /// Copies only the three flags; subclasses call this first and then copy their own value.
    /// </summary>
    virtual public void Assign(Object Source)
    {
      if (!((Source is TElPGPSignatureSubpacket)))
      {
        throw new EElPGPInvalidTypeCastException("Invalid type cast");
      }
      FHashed = (Source as TElPGPSignatureSubpacket).FHashed;
      FCritical = (Source as TElPGPSignatureSubpacket).FCritical;
      FLengthType = (Source as TElPGPSignatureSubpacket).FLengthType;
    }

    virtual public void AssignTo(Object Dest)
    {
      if (!(Dest is TElPGPSignatureSubpacket))
      {
        throw new EElPGPInvalidTypeCastException("Invalid type cast");
      }
      (Dest as TElPGPSignatureSubpacket).Assign(this);
    }

    public bool Hashed
    {
      get
      {
        return FHashed;
      }
      set
      {
        FHashed = value;
      }
    }

    public bool Critical
    {
      get
      {
        return FCritical;
      }
      set
      {
        FCritical = value;
      }
    }

    /// <summary>
    /// Reports the plain code; the critical bit 0x80 is added only while saving.
    /// </summary>
    public byte SubpacketType
    {
      get
      {
        return GetPacketType();
      }
    }
  } // TElPGPSignatureSubpacket

  [ComVisible(true)]
  public class TElPGPCreationTimeSignatureSubpacket : TElPGPSignatureSubpacket
  {
    internal DateTime FCreationTime;

    internal override byte GetPacketType()
    {
      return 2;
    }

    /// <summary>
    /// With a null buffer or Size below 4 it only reports 4. Otherwise it writes the timestamp
    /// big-endian, e.g. 0x5F5E1000 becomes 5F 5E 10 00.
    /// </summary>
    protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
    {
      uint Time;
      if ((Buffer == null) || (Size < 4))
      {
        Size = 4;
        return;
      }

      Time = DateTimeToTimestamp(FCreationTime);
      Buffer[0] = (byte) (Time >> 24);
      Buffer[1] = (byte) ((Time >> 16) & 0xFF);
      Buffer[2] = (byte) ((Time >> 8) & 0xFF);
      Buffer[3] = (byte) (Time & 0xFF);

      Size = 4;
    }

    override public void Assign(Object Source)
    {
      base.Assign(Source);
      if (!((Source is TElPGPCreationTimeSignatureSubpacket)))
      {
        throw new EElPGPInvalidTypeCastException("Invalid type cast");
      }

      FCreationTime = (Source as TElPGPCreationTimeSignatureSubpacket).FCreationTime;
    }

    override public void AssignTo(Object Dest)
    {
      if (!((Dest is TElPGPCreationTimeSignatureSubpacket)))
      {
        throw new EElPGPInvalidTypeCastException("Invalid type cast");
      }

      (Dest as TElPGPCreationTimeSignatureSubpacket).Assign(this);
    }

    public DateTime CreationTime
    {
      get
      {
        return FCreationTime;
      }
      set
      {
        FCreationTime = value;
      }
    }
  } // TElPGPCreationTimeSignatureSubpacket

  [ComVisible(true)]
  public class TElPGPExpirationTimeSignatureSubpacket : TElPGPSignatureSubpacket
  {
    internal int FExpirationTime;

    internal override byte GetPacketType()
    {
      return 3;
    }

    /// <summary>
    /// Uses the same size-query rule as the creation time subpacket. The int is written big-endian,
    /// e.g. 86400 (0x15180) becomes 00 01 51 80.
    /// </summary>
    protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
    {
      if ((Buffer == null) || (Size < 4))
      {
        Size = 4;
        return;
      }
      // Each cast keeps the low 8 bits, so a negative value is written as its two's-complement
      // bytes.
      Buffer[0] = (byte) (FExpirationTime >> 24);
      Buffer[1] = (byte) ((FExpirationTime >> 16) & 0xFF);
      Buffer[2] = (byte) ((FExpirationTime >> 8) & 0xFF);
      Buffer[3] = (byte) (FExpirationTime & 0xFF);

      Size = 4;
    }

    override public void Assign(Object Source)
    {
      base.Assign(Source);
      if (!((Source is TElPGPExpirationTimeSignatureSubpacket)))
      {
        throw new EElPGPInvalidTypeCastException("Invalid type cast");
      }

      FExpirationTime = (Source as TElPGPExpirationTimeSignatureSubpacket).FExpirationTime;
    }

    override public void AssignTo(Object Dest)
    {
      if (!((Dest is TElPGPExpirationTimeSignatureSubpacket)))
      {
        throw new EElPGPInvalidTypeCastException("Invalid type cast");
      }

      (Dest as TElPGPExpirationTimeSignatureSubpacket).Assign(this);
    }

    public int ExpirationTime
    {
      get
      {
        return FExpirationTime;
      }
      set
      {
        FExpirationTime = value;
      }
    }
  } // TElPGPExpirationTimeSignatureSubpacket

  /// <summary>
  /// Carries a whole signature entity whose serialized form is the subpacket body.
  /// </summary>
  [ComVisible(true)]
  public class TElPGPEmbeddedSignatureSignatureSubpacket : TElPGPSignatureSubpacket
  {
    internal TElPGPSignatureEntity FSignature;

    internal override byte GetPacketType()
    {
      return 32;
    }

    /// <summary>
    /// Copies Size bytes into the nested entity's FBuffer and lets BodyLoaded parse them into its
    /// fields.
    /// </summary>
    protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
    {
      base.LoadFromBuffer(Buffer, Size);
      SetLength(ref FSignature.FBuffer, Size);

      SBMove(Buffer, 0, FSignature.FBuffer, 0, Size);

      FSignature.BodyLoaded();
    }

    /// <summary>
    /// BeforeSave rebuilds the nested entity's bytes on every call, and the outer BeforeSave calls
    /// this twice, so the nested signature is serialized twice per save.
    /// </summary>
    protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
    {
      int i;
      FSignature.BeforeSave();
      i = (FSignature.FInternalBuffer == null) ? 0 : FSignature.FInternalBuffer.Length;
      // This is a size query when Buffer is null or smaller than the nested result; only the
      // length is reported.
      if ((Size < i) || (Buffer == null))
      {
        Size = i;
        return;
      }
      SBMove(FSignature.FInternalBuffer, 0, Buffer, 0, i);
      Size = i;
    }

    /// <summary>
    /// The nested entity is owned by this subpacket and starts as a version 4 signature.
    /// </summary>
    public TElPGPEmbeddedSignatureSignatureSubpacket()
    {
      FSignature = new TElPGPSignatureEntity();
    }

    /// <summary>
    /// Frees the owned nested entity before the base cleanup.
    /// </summary>
    public override void Destroy()
    {
      object O = FSignature;
      FreeAndNil(ref O);
      FSignature = (TElPGPSignatureEntity)O;
      base.Destroy();
    }

    /// <summary>
    /// The nested signature is deep-copied through its own Assign rather than sharing the source's
    /// object.
    /// </summary>
    override public void Assign(Object Source)
    {
      base.Assign(Source);
      if (!((Source is TElPGPEmbeddedSignatureSignatureSubpacket)))
      {
        throw new EElPGPInvalidTypeCastException("Invalid type cast");
      }

      FSignature.Assign((Source as TElPGPEmbeddedSignatureSignatureSubpacket).FSignature);
    }

    override public void AssignTo(Object Dest)
    {
      if (!((Dest is TElPGPEmbeddedSignatureSignatureSubpacket)))
      {
        throw new EElPGPInvalidTypeCastException("Invalid type cast");
      }

      (Dest as TElPGPEmbeddedSignatureSignatureSubpacket).Assign(this);
    }

    /// <summary>
    /// The setter stores the given entity, and that entity is the one Destroy frees.
    /// </summary>
    public TElPGPSignatureEntity Signature
    {
      get
      {
        return FSignature;
      }
      set
      {
        FSignature = value;
      }
    }
  } // TElPGPEmbeddedSignatureSignatureSubpacket
}

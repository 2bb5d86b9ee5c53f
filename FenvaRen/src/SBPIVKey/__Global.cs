using System.Runtime.InteropServices;
using System.Security;
using System;
using System.IO;

using SBConstants;
using SBSCWin;
using SBStrUtils;
using SBUtils;

namespace SBPIVKey
{
  [ComVisible(true)]
  public partial class __Global
  {
    public static readonly TByteArrayConst PIV_KEY_HANDLES_ARR =
      (TByteArrayConst) "";

    internal static readonly TByteArrayConst PIV_OID_CCC =
      (TByteArrayConst) "_\xC1\x07";

    internal static readonly TByteArrayConst PIV_OID_CHUID =
      (TByteArrayConst) "_\xC1\x02";

    internal static readonly TByteArrayConst PIV_OID_KEY_9A =
      (TByteArrayConst) "_\xC1\x05";

    internal static readonly TByteArrayConst PIV_OID_CHFP =
      (TByteArrayConst) "_\xC1\x03";

    internal static readonly TByteArrayConst PIV_OID_SECOBJ =
      (TByteArrayConst) "_\xC1\x06";

    internal static readonly TByteArrayConst PIV_OID_CHFI =
      (TByteArrayConst) "_\xC1\x08";

    internal static readonly TByteArrayConst PIV_OID_KEY_9E =
      (TByteArrayConst) "_\xC1\x01";

    internal static readonly TByteArrayConst PIV_OID_KEY_9C =
      (TByteArrayConst) "_\xC1\x0A";

    internal static readonly TByteArrayConst PIV_OID_KEY_9D =
      (TByteArrayConst) "_\xC1\x0B";

    internal static readonly TByteArrayConst PIV_OID_PI =
      (TByteArrayConst) "_\xC1\x09";

    internal static readonly TByteArrayConst PIV_OID_DO =
      (TByteArrayConst) "~";

    internal static readonly TByteArrayConst PIV_OID_KHO =
      (TByteArrayConst) "_\xC1\x0C";

    internal static readonly TByteArrayConst PIV_OID_KEY_82 =
      (TByteArrayConst) "_\xC1\x0D";

    internal static readonly TByteArrayConst PIV_OID_KEY_83 =
      (TByteArrayConst) "_\xC1\x0E";

    internal static readonly TByteArrayConst PIV_OID_KEY_84 =
      (TByteArrayConst) "_\xC1\x0F";

    internal static readonly TByteArrayConst PIV_OID_KEY_85 =
      (TByteArrayConst) "_\xC1\x10";

    internal static readonly TByteArrayConst PIV_OID_KEY_86 =
      (TByteArrayConst) "_\xC1\x11";

    internal static readonly TByteArrayConst PIV_OID_KEY_87 =
      (TByteArrayConst) "_\xC1\x12";

    internal static readonly TByteArrayConst PIV_OID_KEY_88 =
      (TByteArrayConst) "_\xC1\x13";

    internal static readonly TByteArrayConst PIV_OID_KEY_89 =
      (TByteArrayConst) "_\xC1\x14";

    internal static readonly TByteArrayConst PIV_OID_KEY_8A =
      (TByteArrayConst) "_\xC1\x15";

    internal static readonly TByteArrayConst PIV_OID_KEY_8B =
      (TByteArrayConst) "_\xC1\x16";

    internal static readonly TByteArrayConst PIV_OID_KEY_8C =
      (TByteArrayConst) "_\xC1\x17";

    internal static readonly TByteArrayConst PIV_OID_KEY_8D =
      (TByteArrayConst) "_\xC1\x18";

    internal static readonly TByteArrayConst PIV_OID_KEY_8E =
      (TByteArrayConst) "_\xC1\x19";

    internal static readonly TByteArrayConst PIV_OID_KEY_8F =
      (TByteArrayConst) "_\xC1\x1A";

    internal static readonly TByteArrayConst PIV_OID_KEY_90 =
      (TByteArrayConst) "_\xC1\x1B";

    internal static readonly TByteArrayConst PIV_OID_KEY_91 =
      (TByteArrayConst) "_\xC1\x1C";

    internal static readonly TByteArrayConst PIV_OID_KEY_92 =
      (TByteArrayConst) "_\xC1\x1D";

    internal static readonly TByteArrayConst PIV_OID_KEY_93 =
      (TByteArrayConst) "_\xC1\x1E";

    internal static readonly TByteArrayConst PIV_OID_KEY_94 =
      (TByteArrayConst) "_\xC1\x1F";

    internal static readonly TByteArrayConst PIV_OID_KEY_95 =
      (TByteArrayConst) "_\xC1 ";

    internal static readonly TByteArrayConst PIV_OID_CHII =
      (TByteArrayConst) "_\xC1!";

    internal static readonly TByteArrayConst PIV_OID_BITGT =
      (TByteArrayConst) "\u007Fa";

    internal static readonly TByteArrayConst PIV_OID_KEY_04 =
      (TByteArrayConst) "_\xC1\"";

    internal static readonly TByteArrayConst PIV_OID_PCRDC =
      (TByteArrayConst) "_\xC1#";

    [SecuritySafeCritical]
    public static uint PivECDSASignature(/* System.UIntPtr */ IntPtr hCard, uint hKey, byte[] inbuf, int index, int size, byte[] outbuf)
    {
      byte[] obuf = null;
      byte[] ibuf = null;
      string strbuf = "|" + new string((char)((short)(size + 4)), 1) + "\x82\0" + "\x81" + new string((char)((short)size), 1);
      string s = "\0\x87\x11" + new string((char)((short)hKey), 1) + new string((char)((short)(size + SBStrUtils.__Global.SBLength(strbuf))), 1) + strbuf;
      SBUtils.__Global.SetLength(ref ibuf, size);
      SBUtils.__Global.SBMove(inbuf, index, ibuf, 0, size);
      uint res = SBSCWin.__Global.SCTransmit(hCard, s + SBUtils.__Global.StringOfBytes(ibuf), ref obuf);

      if (SBSCWin.__Global.SCSuccess(res))
        res = ExtractDataObject(0x82, obuf, outbuf);

      SBUtils.__Global.ReleaseArray(ref obuf);
      SBUtils.__Global.ReleaseString(ref ibuf);

      return res;
    }

    [SecuritySafeCritical]
    public static uint PivRSASignature(/* System.UIntPtr */ IntPtr hCard, uint hKey, byte[] inbuf, int index, int size, byte[] outbuf)
    {
      string cmd = null;
      string data = null;

      byte[] rbuf = null;
      byte[] obuf = null;

      int add = 4;
      if (size + add < 256)
        add = 256 - size;

      SBUtils.__Global.SetLength(ref obuf, add + size);
      SBUtils.__Global.FillByteArray(obuf, 2, add - 3, 0xFF);
      obuf[0] = 0;
      obuf[1] = 1;
      obuf[add - 1] = 0;
      SBUtils.__Global.SBMove(inbuf, index, obuf, add, size);
      string obufs = SBUtils.__Global.StringOfBytes(obuf, 0, 255);

      string strbuf = "|\x82" + new string((char)((short)(SBUtils.__Global.Length(obuf) >> 8)), 1) +
      new string((char)((short)(SBUtils.__Global.Length(obuf) + 6)), 1) + "\x82\0" + "\x81\x82" +
      new string((char)((short)(SBUtils.__Global.Length(obuf) >> 8)), 1) + new string((char)((short)SBUtils.__Global.Length(obuf)), 1);

      string s = "\x10\x87\x07" + new string((char)((short)hKey), 1) + "\xFF" + strbuf;

      SBUtils.__Global.SetLength(ref obufs, 255 - SBStrUtils.__Global.SBLength(strbuf));

	  byte obufl = (byte) SBStrUtils.__Global.SBLength(obufs);
      uint res = SBSCWin.__Global.SCTransmit(hCard, s + obufs, ref rbuf);
      SBUtils.__Global.ReleaseArray(ref rbuf);

      if (res == 0)
      {
        byte outl = (byte) (SBUtils.__Global.Length(obuf) - obufl);
        data = SBUtils.__Global.StringOfBytes(obuf, obufl, outl);
        cmd = "\0" + "\x87\x07" + new string((char)((short)hKey), 1) + new string((char)outl, 1);
        res = SBSCWin.__Global.SCTransmit(hCard, cmd + data + "\0", ref rbuf);
      }

      if (SBSCWin.__Global.SCSuccess(res))
        res = ExtractDataObject(0x82, rbuf, outbuf);

      SBUtils.__Global.ReleaseArray(ref rbuf);
      SBUtils.__Global.ReleaseArray(ref obuf);
      SBUtils.__Global.ReleaseString(ref s);
      SBUtils.__Global.ReleaseString(ref cmd);
      SBUtils.__Global.ReleaseString(ref obufs);
      SBUtils.__Global.ReleaseString(ref data);
      SBUtils.__Global.ReleaseString(ref strbuf);

      return res;
    }

    public static uint PivEncryptAES128(/* System.UIntPtr */ IntPtr hCard, byte[] inbuf, int index, int size)
    {
      return PivEncryptSymmetric(hCard, 8, inbuf, index, size);
    }

    public static uint PivEncryptAES192(/* System.UIntPtr */ IntPtr hCard, byte[] inbuf, int index, int size)
    {
      return PivEncryptSymmetric(hCard, 10, inbuf, index, size);
    }

    public static uint PivEncryptAES256(/* System.UIntPtr */ IntPtr hCard, byte[] inbuf, int index, int size)
    {
      return PivEncryptSymmetric(hCard, 12, inbuf, index, size);
    }

    public static uint PivEncrypt3DES(/* System.UIntPtr */ IntPtr hCard, byte[] inbuf, int index, int size)
    {
      return PivEncryptSymmetric(hCard, 0, inbuf, index, size);
    }

    public static uint PivDecryptAES128(/* System.UIntPtr */ IntPtr hCard, byte[] inbuf, int index, int size)
    {
      return PivDecryptSymmetric(hCard, 8, inbuf, index, size);
    }

    public static uint PivDecryptAES192(/* System.UIntPtr */ IntPtr hCard, byte[] inbuf, int index, int size)
    {
      return PivDecryptSymmetric(hCard, 10, inbuf, index, size);
    }

    public static uint PivDecryptAES256(/* System.UIntPtr */ IntPtr hCard, byte[] inbuf, int index, int size)
    {
      return PivDecryptSymmetric(hCard, 12, inbuf, index, size);
    }

    public static uint PivDecrypt3DES(/* System.UIntPtr */ IntPtr hCard, byte[] inbuf, int index, int size)
    {
      return PivDecryptSymmetric(hCard, 0, inbuf, index, size);
    }

    public static SBX509.TElX509Certificate PivGetAuthX509Cert(/* System.UIntPtr */ IntPtr hCard, uint hKey)
    {
      byte[] auth = null;
      bool compressed = false;
      SBX509.TElX509Certificate AuthCert = null;

      if (SBSCWin.__Global.SCSuccess(PivGetAuthCertByHandle(hCard, hKey, ref auth, ref compressed)))
      {
        if (!compressed)
        {
          AuthCert = new SBX509.TElX509Certificate(null);
          try
          {
            AuthCert.LoadFromBufferAuto(auth, 0, SBUtils.__Global.Length(auth), "");
          }
          catch (Exception)
          {
            object __unusedval1 = AuthCert;
            SBUtils.__Global.FreeAndNil(ref __unusedval1);
            AuthCert = (SBX509.TElX509Certificate)__unusedval1;
          }
        }
        else
        {
          MemoryStream tmpstream = new MemoryStream();
          MemoryStream tmpstream1 = new MemoryStream();
          try
          {
            tmpstream.Write(auth, 0, SBUtils.__Global.Length(auth));
            tmpstream.Position = 0;

            SBArcGZip.TElGZipReader reader = new SBArcGZip.TElGZipReader(null);

            try
            {
              reader.Open(tmpstream);
              reader.Extract(tmpstream1);

              tmpstream1.Position = 0;

              AuthCert = new SBX509.TElX509Certificate(null);
              try
              {
                AuthCert.LoadFromStreamAuto(tmpstream1, "", (int)tmpstream1.Length);
              }
              catch (Exception)
              {
                object __unusedval2 = AuthCert;
                SBUtils.__Global.FreeAndNil(ref __unusedval2);
                AuthCert = (SBX509.TElX509Certificate)__unusedval2;
              }
            }
            finally
            {
              object __unusedval3 = reader;
              SBUtils.__Global.FreeAndNil(ref __unusedval3);
              reader = (SBArcGZip.TElGZipReader)__unusedval3;
            }
          }
          finally
          {
            object __unusedval4 = tmpstream;
            SBUtils.__Global.FreeAndNil(ref __unusedval4);
            tmpstream = (MemoryStream)__unusedval4;
            object __unusedval5 = tmpstream1;
            SBUtils.__Global.FreeAndNil(ref __unusedval5);
            tmpstream1 = (MemoryStream)__unusedval5;
          }
        }
        SBUtils.__Global.ReleaseArray(ref auth);
      }

      return AuthCert;
    }

    public static bool PivTestKeyByHandle(/* System.UIntPtr */ IntPtr hCard, uint hKey)
    {
      bool result = false;

      switch (hKey)
      {
        case 0x9A:
          result = PivTestAuthCert9A(hCard);
          break;

        case 0x9C:
          result = PivTestAuthCert9C(hCard);
          break;

        case 0x9D:
          result = PivTestAuthCert9D(hCard);
          break;

        case 0x9E:
          result = PivTestAuthCert9E(hCard);
          break;
      }

      return result;
    }

    [SecuritySafeCritical]
    public static bool PivIsVerifyNeeded(/* System.UIntPtr */ IntPtr hCard, ref byte VerifyCounterLeft)
    {
      byte[] obuf = null;
      bool result = true;

      VerifyCounterLeft = 255;
      uint res = SBSCWin.__Global.SCTransmit(hCard, "\0\x20\0\x80", ref obuf);

      if (SBSCWin.__Global.SCSuccess(res))
        result = false;

      if ((res & 0x63C0) == 0x63C0)
      {
        VerifyCounterLeft = (byte)(res & 0xF);
        result = true;
      }
      else
        if (res == 0x6983)
          result = false;

      SBUtils.__Global.SetLength(ref obuf, 0);
      return result;
    }

    [SecuritySafeCritical]
    public static uint PivGetStatus(/* System.UIntPtr */ IntPtr hCard)
    {
      byte[] outbuf = null;

      uint res = SBSCWin.__Global.SCTransmit(hCard,
        // list of contents of security domain
        "\x80\xF2\x40\x00\x0B\x4F\x09\xA0\x00\x00\x03\x08\x00\x00\x10\x00\x00",

        ref outbuf);

      SBUtils.__Global.ReleaseArray(ref outbuf);
      return res;
    }

    public static uint PivGetCardCapabilityContainer(/* System.UIntPtr */ IntPtr hCard, ref byte[] Data)
    {
      return PivGetObjectByID(hCard, PIV_OID_CCC, ref Data);
    }

    [SecuritySafeCritical]
    public static uint PivSelectCardManager(/* System.UIntPtr */ IntPtr hCard)
    {
      byte[] obuf = null;

      uint res = SBSCWin.__Global.SCTransmit(hCard,
        "\x00\xA4\x04\x00\x08\xA0\x00\x00\x00\x03\x00\x00\x00\x00", ref obuf);

      SBUtils.__Global.SetLength(ref obuf, 0);

      return res;
    }

    [SecuritySafeCritical]
    public static uint PivSelectGlobalPlatformPackage(/* System.UIntPtr */ IntPtr hCard)
    {
      byte[] obuf = null;

      uint res = SBSCWin.__Global.SCTransmit(hCard,
        "\x00\xA4\x04\x00\x08\xA0\x00\x00\x01\x51\x00\x00\x00\x00", ref obuf);

      SBUtils.__Global.ReleaseArray(ref obuf);

      return res;
    }

    [SecuritySafeCritical]
    public static uint PivMutualAuth(/* System.UIntPtr */ IntPtr hCard, char Key)
    {
      byte[] obuf = null;
      byte[] challenge = new byte[9];
      byte[] response = new byte[9];

      bool response_sent = false;

      bool match = false;

      uint res = SBSCWin.__Global.SCTransmit(hCard, "\0\x87\0" + new string(Key, 1), ref obuf);

      if (SBSCWin.__Global.SCFailed(res))
        return res;

      int i = 0;
      ++i;
      int len = (int) SBSCWin.__Global.SCGetDataLen(obuf, i);
      i += SBSCWin.__Global.SCGetDataPos(obuf, i);
      int e = i + len;

      while (i < e)
      {
        byte tag = obuf[i];
        ++i;
        uint len1 = SBSCWin.__Global.SCGetDataLen(obuf, i);
        uint pos = (uint) (i + SBSCWin.__Global.SCGetDataPos(obuf, i));
        i = (int)(pos + len1);

        if (tag == 0x80)
        {
          for (int j = 0; j <= 7; j++)
            challenge[j] = obuf[j + pos];
        }
      }

      SBUtils.__Global.SetLength(ref obuf, 0);

      res = SBSCWin.__Global.SCTransmit(hCard,
        "\x00\x87\x00" + new string(Key, 1) + "\x18|\x16" + "\x80\x08" + new string((char)response[0], 1) + new string((char)response[1], 1) + new string((char)response[2], 1) + new string((char)response[3], 1)
        + new string((char)response[4], 1) + new string((char)response[5], 1) + new string((char)response[6], 1) + new string((char)response[7], 1) + "\x82\0\0", ref obuf);

      if (SBSCWin.__Global.SCFailed(res))
        return res;

      response_sent = true;

      i = 0;
      ++i;
      len = (int)SBSCWin.__Global.SCGetDataLen(obuf, i);
      i += SBSCWin.__Global.SCGetDataPos(obuf, i);
      e = i + len;

      while (i < e)
      {
        byte tag = obuf[i];
        ++i;
        uint len1 = SBSCWin.__Global.SCGetDataLen(obuf, i);
        uint pos = (uint)(i + SBSCWin.__Global.SCGetDataPos(obuf, i));
        i = (int)(pos + len1);

        if (tag == 0x82)
        {
          match = true;

          for (int j = 0; j <= 7; j++)
          {
            if (response[j] != obuf[j + pos])
            {
              match = false;
              break;
            }
          }
        }
      }

      SBUtils.__Global.SetLength(ref obuf, 0);

      return res;
    }

    [SecuritySafeCritical]
    public static uint PivUnblockApplicationPin(/* System.UIntPtr */ IntPtr hCard, string PUK, string newPin)
    {
      byte[] rbuf = null;
      uint res;

      if (SBStrUtils.__Global.SBLength(PUK) > 8 || SBStrUtils.__Global.SBLength(newPin) > 8)
      {
        res = 0x80100004;
        return res;
      }

      var _p1 = SBStrUtils.__Global.StringPadRight(PUK, (char) 0xFF, 8);
      var _p2 = SBStrUtils.__Global.StringPadRight(newPin, (char) 0xFF, 8);

      var _cmd = "\x00\x2C\x00\x80\x10" +
        _p1 +
        _p2;

      res = SBSCWin.__Global.SCTransmit(hCard, _cmd, ref rbuf);

      SBUtils.__Global.SetLength(ref rbuf, 0);

      return res;
    }

    public static uint PivGenerateECDSA256KeyPair(/* System.UIntPtr */ IntPtr hCard, uint hKey, ref byte[] publickey)
    {
      byte[] ignoredexp = null;
      return PivGenerateAsymmetricKeyPair(hCard, (byte)hKey, 0x11, ref publickey, ref ignoredexp);

    }
    
    public static uint PivGenerateECDSA384KeyPair(/* System.UIntPtr */ IntPtr hCard, uint hKey, ref byte[] publickey)
    {
      byte[] ignoredexp = null;
      return PivGenerateAsymmetricKeyPair(hCard, (byte)hKey, 0x14, ref publickey, ref ignoredexp);
    }

    public static uint PivGenerateRSAKeyPair(/* System.UIntPtr */ IntPtr hCard, uint hKey, ref byte[] modulus, ref byte[] exponent)
    {
      return PivGenerateAsymmetricKeyPair(hCard, (byte)hKey, 0x07, ref modulus, ref exponent);
    }

    [SecuritySafeCritical]
    public static uint PivApplicationAdminAuth(/* System.UIntPtr */ IntPtr hCard)
    {
      byte[] obuf = null;
      byte[] challenge = new byte[8];
      byte[] response = new byte[8];

      bool challenge_found = false;
      uint res = SBSCWin.__Global.SCTransmit(hCard, "", ref obuf);

      if (SBSCWin.__Global.SCFailed(res))
        return res;

      int i = 0;
      ++i;
      int len = (int)SBSCWin.__Global.SCGetDataLen(obuf, i);
      i += SBSCWin.__Global.SCGetDataPos(obuf, i);
      int e = i + len;

      while (i < e)
      {
        byte tag = obuf[i];
        ++i;
        uint len1 = SBSCWin.__Global.SCGetDataLen(obuf, i);
        uint pos = (uint)(i + SBSCWin.__Global.SCGetDataPos(obuf, i));
        i = (int)(pos + len1);

        if (tag == 0x81)
        {
          for (int j = 0; j <= 7; j++)
            challenge[j] = obuf[j + pos];
        }
      }

      SBUtils.__Global.SetLength(ref obuf, 0);

      res = SBSCWin.__Global.SCTransmit(hCard, "" + new string((char)response[0], 1) +
      new string((char)response[1], 1) + new string((char)response[2], 1) + new string((char)response[3], 1) + new string((char)response[4], 1) +
      new string((char)response[5], 1) + new string((char)response[6], 1) + new string((char)response[7], 1), ref obuf);

      SBUtils.__Global.SetLength(ref obuf, 0);

      if (SBSCWin.__Global.SCFailed(res))
        return res;

      challenge_found = true;
      return res;
    }

    public static uint PivVerifyGlobal(/* System.UIntPtr */ IntPtr hCard, string PinCode)
    {
      return PivVerify(hCard, PinCode, '\x00');
    }

    public static uint PivVerifyCardApp(/* System.UIntPtr */ IntPtr hCard, string PinCode)
    {
      return PivVerify(hCard, PinCode, '\x80');
    }

    public static uint PivGetSMkey(/* System.UIntPtr */ IntPtr hCard, ref byte[] outbuf)
    {
      byte[] obuf = null;
      uint ret = PivGetObjectByID(hCard, PIV_OID_KEY_04, ref obuf);
      outbuf = obuf;
      return ret;
    }

    public static uint PivGetPairingCodeRefData(/* System.UIntPtr */ IntPtr hCard, ref byte[] outbuf)
    {
      byte[] obuf = null;
      uint ret = PivGetObjectByID(hCard, PIV_OID_PCRDC, ref obuf);
      outbuf = obuf;
      return ret;
    }

    public static uint PivGetDiscoveryObject(/* System.UIntPtr */ IntPtr hCard, ref byte[] outbuf)
    {
      byte[] obuf = null;
      uint ret = PivGetObjectByID(hCard, PIV_OID_DO, ref obuf);
      outbuf = obuf;
      return ret;
    }

    public static bool PivTestAuthCert9A(/* System.UIntPtr */ IntPtr hCard)
    {
      byte[] obuf = null;

      bool result = SBSCWin.__Global.SCSuccess(PivGetObjectByID(hCard, PIV_OID_KEY_9A, ref obuf));

      SBUtils.__Global.ReleaseArray(ref obuf);

      return result;
    }

    public static bool PivTestAuthCert9C(/* System.UIntPtr */ IntPtr hCard)
    {
      byte[] obuf = null;

      bool result = SBSCWin.__Global.SCSuccess(PivGetObjectByID(hCard, PIV_OID_KEY_9C, ref obuf));

      SBUtils.__Global.ReleaseArray(ref obuf);

      return result;
    }

    public static bool PivTestAuthCert9D(/* System.UIntPtr */ IntPtr hCard)
    {
      byte[] obuf = null;

      bool result = SBSCWin.__Global.SCSuccess(PivGetObjectByID(hCard, PIV_OID_KEY_9D, ref obuf));

      SBUtils.__Global.ReleaseArray(ref obuf);

      return result;
    }

    public static bool PivTestAuthCert9E(/* System.UIntPtr */ IntPtr hCard)
    {
      byte[] obuf = null;

      bool result = SBSCWin.__Global.SCSuccess(PivGetObjectByID(hCard, PIV_OID_KEY_9E, ref obuf));

      SBUtils.__Global.ReleaseArray(ref obuf);

      return result;
    }

    [SecuritySafeCritical]
    public static uint PivCardHolderAuthVCI(/* System.UIntPtr */ IntPtr hCard, ref byte[] inbuf, ref byte[] outbuf)
    {
      byte[] obuf = null;
      string value1 = "11111111111111111111111111111111";
      string value2 = "22222222222222222222222222222222";
      uint res = SBSCWin.__Global.SCTransmit(hCard, "\x00\x87\x27\x04\x50\x7C\x4E\x81\x4C\x00\x00\x00\x00\x00\x00\x00\x00\x00\x04" + value1 + value2 + "\x82\x00\x00", ref obuf);
      outbuf = obuf;
      return res;
    }

    public static uint PivPutPairingCodeRefData(/* System.UIntPtr */ IntPtr hCard)
    {
      byte[] obuf = null;
      SBUtils.__Global.SetLength(ref obuf, 10);
      for (int i = 0; i <= 9; i++)
        obuf[i] = (byte)i;
      return PivPutData(hCard, PIV_OID_PCRDC, obuf);
    }

    [SecuritySafeCritical]
    public static uint PivGetObjectByID(/* System.UIntPtr */ IntPtr hCard, TByteArrayConst ObjID, ref byte[] Data)
    {
      byte ObjIDlen = (byte)ObjID.Length();

      return SBSCWin.__Global.SCTransmit(hCard,
        "\x00\xCB\x3F\xFF" + new string((char)((short)(ObjIDlen + 2)), 1) + "\x5C" + new string((char)ObjIDlen, 1) +
      SBUtils.__Global.StringOfBytes((byte[])ObjID) + "\x00", ref Data);
    }

    [SecuritySafeCritical]
    public static uint PivPutData(/* System.UIntPtr */ IntPtr hCard,
      TByteArrayConst objType, byte[] inbuf)
    {
      byte[] obuf = null;
      byte addlen = 0;
      byte len = (byte)SBUtils.__Global.Length(inbuf);

      string s = "" +
      new string((char)addlen, 1) + "\xDB\x3F\xFF" +
      new string((char)((short)(len + (len < 0x80 ? 4 : 5) + objType.Length())), 1) + "\x5C" + new string((char)((short)objType.Length()), 1) +
      SBUtils.__Global.StringOfBytes((byte[])objType) + "\x53" + (len < 0x80 ? "" : "\x81") + new string((char)len, 1) + SBUtils.__Global.StringOfBytes(inbuf);

      uint res = SBSCWin.__Global.SCTransmit(hCard, s, ref obuf);
      SBUtils.__Global.SetLength(ref obuf, 0);

      return res;
    }

    internal static uint PivGetAuthCert9B(/* System.UIntPtr */ IntPtr hCard, ref byte[] outbuf)
    {
      byte[] obuf = null;
      outbuf = obuf;
      return 0;
    }

    internal static uint PivGetAuthCertByHandle(/* System.UIntPtr */ IntPtr hCard, uint hKey, ref byte[] outbuf, ref bool Compressed)
    {
      byte[] obuf = null;
      byte InfoByte = 0;
      uint res = 0x80100004;

      switch (hKey)
      {
        case 0x9A:
          res = PivGetObjectByID(hCard, PIV_OID_KEY_9A, ref obuf);
          break;
        case 0x9C:
          res = PivGetObjectByID(hCard, PIV_OID_KEY_9C, ref obuf);
          break;
        case 0x9D:
          res = PivGetObjectByID(hCard, PIV_OID_KEY_9D, ref obuf);
          break;
        case 0x9E:
          res = PivGetObjectByID(hCard, PIV_OID_KEY_9E, ref obuf);
          break;
      }

      if (res == 0)
        ExtractX509CertBuffer(ref obuf, ref InfoByte, ref outbuf);

      SBUtils.__Global.SetLength(ref obuf, 0);

      if ((InfoByte & 1) == 1)
        Compressed = true;
      else
        Compressed = false;

      return res;
    }

    [SecuritySafeCritical]
    internal static uint PivVerify(/* System.UIntPtr */ IntPtr hCard, string PinCode, char PinRef)
    {
      byte[] obuf = null;

      if ((byte)PinCode.Length > 8)
      {
        uint resultq = 0x80100004;
        return resultq;
      }

      var _newPass = SBStrUtils.__Global.StringPadRight(PinCode, (char) 0xFF, 8);

      var s = "\0\x20\0" + new string(PinRef, 1) + "\x08";
      s += _newPass;

      uint result = SBSCWin.__Global.SCTransmit(hCard, s, ref obuf);

      SBUtils.__Global.SetLength(ref obuf, 0);

      return result;
    }

    [SecuritySafeCritical]
    internal static uint PivResetVerifyStatus(/* System.UIntPtr */ IntPtr hCard)
    {
      byte[] obuf = null;

      uint result = SBSCWin.__Global.SCTransmit(hCard, "\x00\x20\xFF\x80", ref obuf);

      SBUtils.__Global.SetLength(ref obuf, 0);

      return result;
    }

    [SecuritySafeCritical]
    internal static uint PivChangePin(/* System.UIntPtr */ IntPtr hCard, string oldPin, string newPin, byte Key)
    {
      byte[] obuf = null;

      byte oldlen = (byte) SBStrUtils.__Global.SBLength(oldPin);
      byte newlen = (byte) SBStrUtils.__Global.SBLength(newPin);

      if (oldlen > 8 || newlen > 8)
      {
        uint resultq = 0x80100004;
        return resultq;
      }

	  var _oldPass = SBStrUtils.__Global.StringPadRight(oldPin, (char) 0xFF, 8);
      var _newPass = SBStrUtils.__Global.StringPadRight(newPin, (char) 0xFF, 8);

      var s = "\0\x24\0" + new string((char)Key, 1) + "\x10";
      s += _oldPass;
      s += _newPass;

      uint result = SBSCWin.__Global.SCTransmit(hCard, s, ref obuf);

      SBUtils.__Global.SetLength(ref obuf, 0);

      return result;
    }

    internal static uint PivChangeGlobalPin(/* System.UIntPtr */ IntPtr hCard, string oldPin, string newPin)
    {
      return PivChangePin(hCard, oldPin,  newPin, 0);
    }

    internal static uint PivChangeApplicationPin(/* System.UIntPtr */ IntPtr hCard, string oldPin, string newPin)
    {
      return PivChangePin(hCard, oldPin, newPin, 0x80);
    }

    internal static uint PivChangePUKPin(/* System.UIntPtr */ IntPtr hCard, string oldPin, string newPin)
    {
      return PivChangePin(hCard, oldPin, newPin, 0x81);
    }

    [SecuritySafeCritical]
    internal static uint PivGeneralAuthenticate(/* System.UIntPtr */ IntPtr hCard, byte alg, byte Key, byte dataObj, byte[] inbuf)
    {
      byte[] obuf = null;

      byte chainingbit = 0;

      if (SBUtils.__Global.Length(inbuf) > 256)
        chainingbit = 0x01;

	  var __s1 = "" + new string((char)chainingbit, 1) + "\x87" + new string((char)alg, 1) + new string((char)Key, 1);

      var __s2 = __s1 + new string((char)((short)(SBUtils.__Global.Length(inbuf) + 4)), 1) + "\x7C" + new string((char)((short)(SBUtils.__Global.Length(inbuf) + 2)), 1) + new string((char)dataObj, 1) +
      new string((char)((short)SBUtils.__Global.Length(inbuf)), 1) + SBUtils.__Global.StringOfBytes(inbuf);

      uint res = SBSCWin.__Global.SCTransmit(hCard, __s2, ref obuf);
      SBUtils.__Global.SetLength(ref obuf, 0);
      return res;
    }

    internal static uint ExtractDataObject(int tag, byte[] inbuf, byte[] outbuf)
    {
      uint pos = 0;
      uint len = 0;
      uint res = 0;

      int i = 0;
      ++i;
      int len1 = (int) SBSCWin.__Global.SCGetDataLen(inbuf, i);
      i += SBSCWin.__Global.SCGetDataPos(inbuf, i);
      int e = i + len1;

      while (i < e)
      {
        tag = inbuf[i];
        ++i;
        len = SBSCWin.__Global.SCGetDataLen(inbuf, i);
        pos = (uint)(i + SBSCWin.__Global.SCGetDataPos(inbuf, i));

        i = (int)(pos + len);

        if (tag == 0x80 || tag == 0x81 || tag == 0x82 || tag == 0x85)
          break;

        res = 0x80100011;
      }

      if (res == 0)
        SBUtils.__Global.SBMove(inbuf, (int)pos, outbuf, 0, (int)len);

      return res;
    }

    [SecuritySafeCritical]
    internal static uint PivCardHolderAuth(/* System.UIntPtr */ IntPtr hCard, ref byte[] inbuf, ref byte[] outbuf)
    {
      byte[] obuf = null;
      byte inlen = 0;

      string header = "|\xFF\x81";
      string padding = new string('\xFF', System.Math.Max(255 - (SBStrUtils.__Global.SBLength(header)
         + SBUtils.__Global.Length(inbuf)), 0));
      string data = SBUtils.__Global.StringOfBytes(inbuf);
      SBUtils.__Global.SetLength(ref data, SBUtils.__Global.Length(inbuf) - inlen);

      uint res = SBSCWin.__Global.SCTransmit(hCard, header + padding + data, ref obuf);

      if (SBSCWin.__Global.SCSuccess(res) == false)
        return res;

      SBUtils.__Global.SetLength(ref obuf, 0);

      inlen = (byte)(SBStrUtils.__Global.SBLength(header) - 6);

      uint _offset = (uint) (SBUtils.__Global.Length(inbuf) - inlen);
      string _pac = SBStrUtils.__Global.WideStringOfEx(inbuf, (long) _offset, SBUtils.__Global.Length(inbuf));

      string s2 = "\u007C" + new string((char)inlen, 1) + _pac + "\0";

      res = SBSCWin.__Global.SCTransmit(hCard, s2, ref obuf);
      if (SBSCWin.__Global.SCSuccess(res))
        res = ExtractDataObject(0x82, obuf, outbuf);
      SBUtils.__Global.SetLength(ref obuf, 0);

      return res;
    }

    internal static uint PivEncryptSymmetric(/* System.UIntPtr */ IntPtr hCard, int AlgID, byte[] inbuf, int index, int size)
    {
      byte[] tmpbuf = null;
      byte[] obuf = null;

      SBUtils.__Global.SetLength(ref tmpbuf, size);

      SBUtils.__Global.SBMove(inbuf, index, tmpbuf, 0, size);
      uint res = SBSCWin.__Global.SCTransmit(hCard, "\0\x87" + new string((char)((short)AlgID), 1) + "\x9B" +
      new string((char)((short)(size + 6)), 1) + "\x7C" + new string((char)((short)(size + 4)), 1) + "\x81" + new string((char)((short)size), 1) + SBUtils.__Global.StringOfBytes(tmpbuf) + "\x82\0" + "\0", ref obuf);

      if (SBSCWin.__Global.SCSuccess(res))
        res = ExtractDataObject(0x82, obuf, tmpbuf);

      SBUtils.__Global.SBMove(tmpbuf, 0, inbuf, index, size);
      SBUtils.__Global.ReleaseString(ref tmpbuf);
      SBUtils.__Global.ReleaseArray(ref obuf);
      return res;
    }

    [SecuritySafeCritical]
    internal static uint PivDecryptSymmetric(/* System.UIntPtr */ IntPtr hCard, int AlgID, byte[] inbuf, int index, int size)
    {
      byte[] tmpbuf = null;
      byte[] obuf = null;

      SBUtils.__Global.SetLength(ref tmpbuf, size);
      SBUtils.__Global.SBMove(inbuf, index, tmpbuf, 0, size);
      uint res = SBSCWin.__Global.SCTransmit(hCard, "\0\x87" + new string((char)((short)AlgID), 1) + "\x9B" +
      new string((char)((short)(size + 6)), 1) + "\x7C" + new string((char)((short)(size + 4)), 1) + "\x80" + new string((char)((short)size), 1) + SBUtils.__Global.StringOfBytes(tmpbuf) + "\x82\0" + "\0", ref obuf);

      if (SBSCWin.__Global.SCSuccess(res))
        res = ExtractDataObject(0x82, obuf, tmpbuf);

      SBUtils.__Global.SBMove(tmpbuf, 0, inbuf, index, size);
      SBUtils.__Global.ReleaseString(ref tmpbuf);
      SBUtils.__Global.ReleaseArray(ref obuf);
      return res;
    }

    [SecuritySafeCritical]
    internal static uint PivGenerateAsymmetricKeyPair(/* System.UIntPtr */ IntPtr hCard, byte Key, byte CMID, ref byte[] publickey, ref byte[] exponent)
    {
      byte[] obuf = null;
      byte cls = 0;

      ushort len = (ushort)SBUtils.__Global.Length(exponent);
      ushort plen = (ushort)(len > 0 ? len + 2 : 0);

      string _data = "" + new string((char)cls, 1) + "\x47\0" + new string((char)Key, 1) + new string((char)((short)(plen + 5)), 1) + "\xAC" +
      new string((char)((short)(plen + 3)), 1) + "\x80\x01" + new string((char)CMID, 1);

      if (len > 0)
        _data = _data + "\x81" + new string((char)len, 1) + SBUtils.__Global.StringOfBytes(exponent);

      _data += '\0';

      uint res = SBSCWin.__Global.SCTransmit(hCard, _data, ref obuf);

      if (res != 0)
        return res;

      int i = 0;
      ++i;
      ++i;
      int len1 = (int)SBSCWin.__Global.SCGetDataLen(obuf, i);
      i += SBSCWin.__Global.SCGetDataPos(obuf, i);
      int e = i + len1;

      while (i < e)
      {
        byte tag = obuf[i];
        ++i;
        uint len2 = SBSCWin.__Global.SCGetDataLen(obuf, i);
        uint pos = (uint)(i + SBSCWin.__Global.SCGetDataPos(obuf, i));
        i = (int)(pos + len2);

        switch (tag)
        {
          case 0x81:
            SBUtils.__Global.SetLength(ref publickey, (int)len2);
            SBUtils.__Global.SBMove(obuf, (int)pos, publickey, 0, (int)len2);
            break;
          case 0x82:
            SBUtils.__Global.SetLength(ref exponent, (int)len2);
            SBUtils.__Global.SBMove(obuf, (int)pos, exponent, 0, (int)len2);
            break;
          case 0x86:
            SBUtils.__Global.SetLength(ref publickey, (int)len2);
            SBUtils.__Global.SBMove(obuf, (int)pos, publickey, 0, (int)len2);
            break;
        }
      }
      SBUtils.__Global.ReleaseArray(ref obuf);

      return res;
    }

    internal static uint PivListApplications(/* System.UIntPtr */ IntPtr hCard)
    {
      byte[] payload = null;

      uint result = SBSCWin.__Global.SCTransmit(hCard, "\0\xA4\x04\0\x08\xA0\0\0\x01\x44\x47\x50\x31\0", ref payload);

      SBUtils.__Global.SetLength(ref payload, 0);

      return result;
    }

    internal static uint PivGetCCC(/* System.UIntPtr */ IntPtr hCard)
    {
      byte[] payload = null;

      uint result = SBSCWin.__Global.SCTransmit(hCard, "", ref payload);

      SBUtils.__Global.SetLength(ref payload, 0);

      return result;
    }

    internal static uint PivGetSecurityObject(/* System.UIntPtr */ IntPtr hCard)
    {
      byte[] payload = null;

      uint result = SBSCWin.__Global.SCTransmit(hCard, "", ref payload);

      SBUtils.__Global.SetLength(ref payload, 0);

      return result;
    }

    internal static uint GET_CHALLENGE(/* System.UIntPtr */ IntPtr hCard, ref byte[] chal)
    {
      byte[] payload = null;

      uint result = SBSCWin.__Global.SCTransmit(hCard, "\x80\xB4\x00\x00\x00", ref payload);

      chal = SBUtils.__Global.CloneArray(payload);

      SBUtils.__Global.ReleaseArray(ref payload);

      return result;
    }
  }
}

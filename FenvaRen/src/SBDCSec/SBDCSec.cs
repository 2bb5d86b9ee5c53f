/*
 * Computes and checks integrity codes (MDCs) for DC messages, and holds the parameters and the
 * handler base used for request signing. CalculateMDC derives a 32-byte key from an epoch and a
 * key, or from the machine name when the key is empty. It then HMACs a random salt followed by the
 * message's ASN.1 encoding and stores the epoch, a version word, the salt and the MAC. VerifyMDC
 * parses that record, checks the target ID and the age, rebuilds the key from the stored epoch and
 * compares the MACs. TElDCParameters owns three objects that it frees on destroy.
 */
using System;
using System.IO;
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBStringList;
using SBRandom;
using SBMath;
using SBAES;
using SBHashFunction;
using SBRSA;
using SBPublicKeyCrypto;
using SBHMAC;
using SBGOSTCommon;
using SBRC2;
using SBRC4;
using SBTwofish;
using SBPKCS12;
using SBRDN;
using SBPEM;
using SBASN1Tree;
using SBDC;
using SBDCEnc;
using SBDCASN1Enc;
using SBDCSec;
using System.Runtime.InteropServices;

namespace SBDCSec
{
    [ComVisible(true)]
    public class TElDCMDC
    {
        static readonly byte[] ala = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
        static readonly byte[] alb = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

        /// <summary>
        /// Derives Len bytes of key material by chaining 1024 keyed hash rounds per block. Each
        /// round is keyed with the previous output and hashes fixed data, the 64-bit epoch,
        /// GetC7(), the key or machine identifier, and the block index. The result depends on
        /// Epoch, so verification has to use the epoch stored in the MDC. The final digest is
        /// appended and resized to Len.
        /// </summary>
        protected byte[] GenerateMDCKey(uint Epoch, byte[] Key, int Len)
        {
			byte[] res = null;
            byte[] tmp = null;
			// Number of digest-sized blocks needed to cover Len bytes, rounded up: with a digest
			// of d bytes, Len 32 gives (31 / d) + 1.
			int num = (Len - 1) / ((TElHashFunction.GetDigestSizeBits(28932, (SBCryptoProv.TElCustomCryptoProvider)null) >> 3)) + 1;
            TElHMACKeyMaterial km = new TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
            try
            {
                long lEpoch = Epoch;
                res = SBUtils.__Global.EmptyArray();
                int tempInt_i = 0;
                int tempForEndVar1 = (num - 1);
                if (tempInt_i <= tempForEndVar1)
                {
                    tempForEndVar1++;
                    do
                    {
                        tmp = alb;
                        byte[] tempVar_Src = alb;
                        tmp = SBUtils.__Global.CloneArray(tmp, 0, tempVar_Src != null ? tempVar_Src.Length : 0);
                        int tempInt_j = 0;
                        int tempForEndVar2 = 1023;
                        if (tempInt_j <= tempForEndVar2)
                        {
                            tempForEndVar2++;
                            do
                            {
                                km.Key = SBUtils.__Global.CloneArray(tmp);
                                TElHashFunction dg = new TElHashFunction(28932, (SBCryptoProv.TElCustomCryptoProvider)null);
                                try
                                {
                                    dg.Key = km;
                                    byte[] tempVar_Src1 = ala;
                                    dg.Update(ala, 0, tempVar_Src1 != null ? tempVar_Src1.Length : 0);
                                    dg.Update(SBUtils.__Global.GetBytes64(lEpoch));
                                    dg.Update(SBUtils.__Global.GetC7());
                                    // A null or empty key falls back to the local machine name, so
                                    // such MDCs verify only on a machine with the same name.
                                    if (Key != null ? Key.Length > 0 : false)
                                        dg.Update(Key);
                                    else
                                        dg.Update(GetComputerUID());
                                    dg.Update(SBUtils.__Global.GetBytes32((uint)tempInt_i));
                                    tmp = dg.Finish();
                                }
                                finally
                                {
                                    object tempObject_dg = dg;
                                    SBUtils.__Global.FreeAndNil(ref tempObject_dg);
                                    dg = (TElHashFunction)tempObject_dg;
                                }
                                tempInt_j++;
                            }
                            while (tempInt_j != tempForEndVar2);
                        }
                        tempInt_i++;
                    }
                    while (tempInt_i != tempForEndVar1);
                }
                res = SBUtils.__Global.SBConcatArrays(res, SBUtils.__Global.CloneArray(tmp));
                SBUtils.__Global.SetLength(ref res, Len);
            }
            finally
            {
                object tempObject_km = km;
                SBUtils.__Global.FreeAndNil(ref tempObject_km);
                km = (TElHMACKeyMaterial)tempObject_km;
            }
            return res;
        }

        protected byte[] GetComputerUID()
        {
            return SBStrUtils.__Global.StrToUTF8(System.Environment.MachineName);
        }

        /// <summary>
        /// Encodes Msg with the ASN.1 DC encoding in memory and computes an HMAC keyed with Key
        /// over Salt followed by the encoded bytes. With HmacOnly the bare MAC is returned.
        /// Otherwise the record is a 2-byte big-endian version 2, then the salt, then the MAC,
        /// which is the layout VerifyMDC parses.
        /// </summary>
        protected byte[] GenerateMessageMDCRecord(TElDCBaseMessage Msg, byte[] Key, byte[] Salt, bool HmacOnly)
        {
            byte[] encMsg = null;
            MemoryStream mem = new MemoryStream();
            try
            {
                Msg.SaveToStream(mem, SBDCASN1Enc.__Global.DCASN1Encoding(), "");
                SBUtils.__Global.SetLength(ref encMsg, (int)mem.Length);
                mem.Position = 0;
                mem.Read(encMsg, 0, encMsg != null ? encMsg.Length : 0);
            }
            finally
            {
                object tempObject_mem = mem;
                SBUtils.__Global.FreeAndNil(ref tempObject_mem);
                mem = (MemoryStream)tempObject_mem;
            }
            TElHMACKeyMaterial km = new TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
            byte[] macSrc;
            try
            {
                km.Key = Key;
                TElHashFunction dgst = new TElHashFunction(29443, km);
                try
                {
                    dgst.Update(Salt);
                    dgst.Update(encMsg);
                    macSrc = dgst.Finish();
                }
                finally
                {
                    object tempObject_dgst = dgst;
                    SBUtils.__Global.FreeAndNil(ref tempObject_dgst);
                    dgst = (TElHashFunction)tempObject_dgst;
                }
            }
            finally
            {
                object tempObject_km = km;
                SBUtils.__Global.FreeAndNil(ref tempObject_km);
                km = (TElHMACKeyMaterial)tempObject_km;
            }
            byte[] res;
            if (HmacOnly)
                res = macSrc;
            else
                res = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetByteArrayFromWordBE(2), Salt, macSrc);

            return res;
        }

        protected byte[] WriteVarSizeByteArray(byte[] Buf)
        {
            byte[] tempDest = null;
            int tempInt_l;
            byte[] tempVar_Src = Buf;
            tempInt_l = (tempVar_Src != null ? tempVar_Src.Length : 0);
            int l = tempInt_l;
            SBUtils.__Global.SetLength(ref tempDest, 2);
            tempDest[0] = (byte)((l >> 8) & 255);
            tempDest[1] = (byte)((uint)l & 255);
            return SBUtils.__Global.SBConcatArrays(tempDest, Buf);
        }

        #region Methods Implementation

        /// <summary>
        /// The 16-byte salt is random on each call, so two MDCs for the same message and epoch
        /// differ. Resulting MDC layout: 8-byte epoch, 2-byte version, 16-byte salt, then the MAC.
        /// </summary>
        public TElDCMessageMDCMessage CalculateMDC(TElDCBaseMessage Msg, uint Epoch, byte[] Key)
        {
            TElDCMDC dc = this;
            byte[] salt = null;
            byte[] mdck = dc.GenerateMDCKey(Epoch, Key, 32);
            SBUtils.__Global.SetLength(ref salt, 16);
            byte[] tempArr_salt = salt;
            byte[] tempVar_Dest = salt;
            SBRandom.__Global.SBRndGenerate(tempArr_salt, 0, tempVar_Dest != null ? tempVar_Dest.Length : 0);
            byte[] macsrc = dc.GenerateMessageMDCRecord(Msg, mdck, salt, false);
            TElDCMessageMDCMessage res = new TElDCMessageMDCMessage();
            res.TargetID = Msg.ID;
            res.MDC = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetBytes64((long)Epoch), macsrc);
            return res;
        }

        /// <summary>
        /// Returns mdcFailure for a wrong target, a record that is too short or has an unknown
        /// version, or a MAC mismatch. Returns mdcExpired when the stored epoch is ahead of Epoch
        /// or older than ExpirationTime allows. Returns mdcSuccess only when the recomputed MAC
        /// matches. An ExpirationTime of 0 turns the age check off.
        /// </summary>
        public TSBDCMDCVerificationResult VerifyMDC(TElDCBaseMessage Msg, TElDCMessageMDCMessage MDCMsg, uint Epoch, uint ExpirationTime, byte[] Key)
        {
            TElDCMDC dc = this;
            TSBDCMDCVerificationResult res = TSBDCMDCVerificationResult.mdcFailure;

            if (Msg.ID != MDCMsg.TargetID)
                return res;
            if ((MDCMsg.MDC != null ? MDCMsg.MDC.Length : 0) < 8)
                return res;
            // The stored epoch is read as a 64-bit big-endian value and cut down to 32 bits,
            // matching the uint that CalculateMDC writes.
            uint epoch = (uint)SBUtils.__Global.GetInt64BEFromByteArray(MDCMsg.MDC, 0);
            byte[] m = SBUtils.__Global.CloneArray(MDCMsg.MDC, 8, (MDCMsg.MDC != null ? MDCMsg.MDC.Length : 0) - 8);
            // Example: stored epoch 100, ExpirationTime 50 and Epoch 160 give 150 < 160, so the
            // MDC is expired; with Epoch 150 it is still accepted. A stored epoch greater than
            // Epoch counts as expired.
            if (ExpirationTime != 0)
                if ((epoch <= Epoch) ? (epoch + ExpirationTime) < Epoch : true)
            {
                res = TSBDCMDCVerificationResult.mdcExpired;
                return res;
            }
            // 50 bytes is the minimum for the version word (2), the salt (16) and a 32-byte MAC,
            // with the salt at offset 2 and the MAC at offset 18. Bytes past these 50 are ignored.
            if (!((m != null ? m.Length : 0) < 50) && (SBUtils.__Global.GetWordBEFromByteArray(m, 0) == 2))
            {
                byte[] mdck = dc.GenerateMDCKey(epoch, Key, 32);
                byte[] salt = SBUtils.__Global.CloneArray(m, 2, 16);
                byte[] d = SBUtils.__Global.CloneArray(m, 18, 32);
                byte[] macsrc = dc.GenerateMessageMDCRecord(Msg, mdck, salt, true);
                if (SBUtils.__Global.CompareMem(macsrc, d))
                    res = TSBDCMDCVerificationResult.mdcSuccess;
            }
            return res;
        }

        #endregion
    }

    /// <summary>
    /// Defaults to asmPKCS1 and rcoSigningOnly. The two RDN objects and the security parameters are
    /// created here and freed in Destroy, so callers fill them through the read-only properties
    /// rather than replacing them.
    /// </summary>
    [ComVisible(true)]
    public class TElDCParameters  : TSBDisposableBase
    {
        protected internal TSBDCAsyncSignMethod FAsyncSignMethod;
        protected internal TElRelativeDistinguishedName FParameters;
        protected internal TElDCSecurityParameters FSecurityParameters;
        protected internal TElRelativeDistinguishedName FSigningCertInfo;
        protected internal TSBDCRequestedCertificatesOption FRequestedCertificates;

        public TElDCParameters()
        {
            FParameters = new TElRelativeDistinguishedName();
            FAsyncSignMethod = TSBDCAsyncSignMethod.asmPKCS1;
            FSecurityParameters = new TElDCSecurityParameters();
            FSigningCertInfo = new TElRelativeDistinguishedName();
            FRequestedCertificates = TSBDCRequestedCertificatesOption.rcoSigningOnly;
        }

        public override void Destroy()
        {
            object tempObject_FParameters = FParameters;
            SBUtils.__Global.FreeAndNil(ref tempObject_FParameters);
            FParameters = (TElRelativeDistinguishedName)tempObject_FParameters;
            object tempObject_FSecurityParameters = FSecurityParameters;
            SBUtils.__Global.FreeAndNil(ref tempObject_FSecurityParameters);
            FSecurityParameters = (TElDCSecurityParameters)tempObject_FSecurityParameters;
            object tempObject_FSigningCertInfo = FSigningCertInfo;
            SBUtils.__Global.FreeAndNil(ref tempObject_FSigningCertInfo);
            FSigningCertInfo = (TElRelativeDistinguishedName)tempObject_FSigningCertInfo;
            base.Destroy();
        }
        #region Properties Implementation

        public TSBDCAsyncSignMethod AsyncSignMethod
        {
            get { return FAsyncSignMethod; }
            set { FAsyncSignMethod = value; }
        }

        public TElRelativeDistinguishedName SigningCertInfo
        {
            get { return FSigningCertInfo; }
        }

        public TSBDCRequestedCertificatesOption RequestedCertificates
        {
            get { return FRequestedCertificates; }
            set { FRequestedCertificates = value; }
        }

        public TElRelativeDistinguishedName Parameters
        {
            get { return FParameters; }
        }

        public TElDCSecurityParameters SecurityParameters
        {
            get { return FSecurityParameters; }
        }

        #endregion
    }

    [ComVisible(true)]
    public class TElDCClientRequestSignatureHandler  : TSBDisposableBase
	{		
		/// <summary>
		/// The base implementation throws EElDCSigningError on every call, so a usable handler has
		/// to override both SignHash and GetName.
		/// </summary>
		public virtual byte[] SignHash(byte[] Hash, TElDCParameters Pars, TElStringList SigParams)
		{
			throw new EElDCSigningError("Unsupported operation");
		}

		public virtual string GetName()
		{
			throw new EElDCSigningError("Unsupported operation");
		}
	}
}

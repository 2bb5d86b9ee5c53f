/*
 * Finds the storage context that a PKCS#11-backed X.509 certificate was loaded from. ParseSKI
 * splits the certificate's StorageName into CRLF-terminated fields: token serial, hash, slot ID,
 * module ID and consumer ID. GetContextByCertificate then narrows the search one level at a time
 * using those fields. It picks the module from the global module list, then a slot of that module,
 * then a cert-storage consumer in that slot, and finally an entry in the owning storage's context
 * list. The class also holds the message texts for storage errors.
 */
using System;
using SBPKCS11Base;
using SBUtils;
using SBStrUtils;
using System.Runtime.InteropServices;
using SBCustomCertStorage;
using SBX509;

namespace SBPKCS11CertStorage
{
    [ComVisible(true)]
    public class __Global
    {
        internal const string SPKCS11ProviderNotOpened = "PKCS#11 storage is not opened";
        internal const string SNoPKCS11ProviderSpecified = "No PKCS#11 provider DLL has been specified";
        internal const string SIndexOutOfBounds = "Index out of bounds";
        internal const string SObjectNotFound = "Object not found";
        /// <summary>
        /// In both algorithm messages, {0} is a format slot that is filled with the certificate
        /// algorithm.
        /// </summary>
        internal const string SAlgorithmDoesNotSupportEncryption = "Certificate algorithm ({0}) does not support encryption";
        internal const string SAlgorithmDoesNotSupportSigning = "Certificate algorithm ({0}) does not support signing";
        internal const string SInternalError = "Internal error";
        internal const string SNotPKCS11Certificate = "Not a PKCS#11 certificate";
        internal const string SUnsupportedCertificateType = "Unsupported certificate type";
        internal const string SUnsupportedKeyType = "Unsupported key type";
        internal const string SOnlyOneSessionAllowed = "Only one session allowed";
        internal const string SComponentRequiresElevatedPermissions = "The component requires elevated permissions";
        internal const string SPKCS11SessionDoesNotBelongToStorage = "The provided PKCS11 session was created by a different storage component";

        /// <summary>
        /// Throws EElCertStorageError only when the certificate is not marked as PKCS#11 or its
        /// StorageName does not parse. At every later level a failed match returns null instead of
        /// throwing. At each level the first match wins, and i is reused as the found index, with
        /// -1 meaning none.
        /// </summary>
        public static TElPKCS11StgCtx GetContextByCertificate(TElX509Certificate Cert)
        {
            string hash = null;
            uint sid = 0;
            string ss = null;
            byte[] mid = null;
            byte[] cid = null;
            if (Cert.BelongsTo != SBX509.__Global.BT_PKCS11)
            {
                throw new EElCertStorageError(SNotPKCS11Certificate);
            }
            if (!ParseSKI(Cert.StorageName, out ss, out sid, out hash, out mid, out cid))
            {
                throw new EElCertStorageError(SNotPKCS11Certificate);
            }
            TElPKCS11StgCtx result = null;
            TElPKCS11CertStorage stg = null;
            int i = -1;
            // cnt is the last index, so the j <= cnt guard skips the do-while when the list is
            // empty. Modules are matched by comparing the bytes of UniqueID.
            int cnt = SBPKCS11Base.__Global.ModuleList.ModuleCount - 1;
            int j = 0;
            if (j <= cnt)
            {
                do
                {
                    TElPKCS11Module mdl = SBPKCS11Base.__Global.ModuleList[j];
                    if (SBUtils.__Global.CompareMem(mid, mdl.UniqueID))
                    {
                        i = j;
                        break;
                    }
                    j++;
                } while (!(j == cnt + 1));
            }
            if (i == -1)
            {
                return result;
            }
            TElPKCS11Module lib = SBPKCS11Base.__Global.ModuleList[i];
            i = -1;
            cnt = lib.SlotCount - 1;
            j = 0;
            if (j <= cnt)
            {
                do
                {
                    // A slot must match both its numeric ID and its token serial. The same slot ID
                    // holding a different token therefore does not match.
                    if (lib.get_Slot(j).SlotID == sid && lib.get_Slot(j).TokenSerial == ss)
                    {
                        i = j;
                        break;
                    }
                    j++;
                } while (!(j == cnt + 1));
            }
            if (i == -1)
            {
                return result;
            }
            TElPKCS11SlotInfo slot = lib.get_Slot(i);
            i = -1;
            cnt = slot.ConsumerCount - 1;
            j = 0;
            if (j <= cnt)
            {
                do
                {
                    // Only TElPKCS11ConsumerCertStorage consumers are tested. It is their owning
                    // storage, not the consumer itself, that must carry the consumer ID.
                    if (slot[j] is TElPKCS11ConsumerCertStorage)
                    {
                        stg = (slot[j] as TElPKCS11ConsumerCertStorage).FOwner;
                        if (SBUtils.__Global.CompareMem(cid, stg.UniqueID))
                        {
                            i = j;
                            break;
                        }
                    }
                    j++;
                } while (!(j == cnt + 1));
            }
            if (i == -1)
            {
                return result;
            }
            if (slot[i] is TElPKCS11ConsumerCertStorage)
            {
                stg = (slot[i] as TElPKCS11ConsumerCertStorage).FOwner;
                i = -1;
                // The matched storage's context list is searched by plain string equality on Hash.
                cnt = stg.FCtxList.Count - 1;
                j = 0;
                if (j <= cnt)
                {
                    do
                    {
                        if ((stg.FCtxList[j] as TElPKCS11StgCtx).Hash == hash)
                        {
                            i = j;
                            break;
                        }
                        j++;
                    } while (!(j == cnt + 1));
                }
                if (i == -1)
                {
                    return result;
                }
            }
            if (stg != null)
            {

                // The found entry is returned cast to TElPKCS11StgCtx.
                result = stg.FCtxList[i] as TElPKCS11StgCtx;
            }
            return result;
        }

        /// <summary>
        /// Drops the leading zero bytes among the first Size bytes and returns a copy of the rest.
        /// For example, {0,0,5,7} with Size 4 stops at i = 2 and returns {5,7}. If all Size bytes
        /// are zero, the result is an empty array.
        /// </summary>
        internal static byte[] TruncateZeros(byte[] Buffer, int Size)
        {
            int i = 0;
            while (i <= Size - 1 && Buffer[i] == 0)
            {
                i++;
            }
            return SBUtils.__Global.CloneArray<Byte>(Buffer, i, Size - i);
        }

        /// <summary>
        /// Expects six CRLF-terminated fields: an ignored first field, then token serial, hash,
        /// decimal slot ID, module ID and consumer ID. Any text after the sixth CRLF is ignored.
        /// For example, "x\r\nS1\r\nH\r\n3\r\nAB12\r\nCD\r\n" yields serial "S1", hash "H" and slot
        /// 3. Returns false as soon as a CRLF is missing. The out values already assigned by then
        /// remain set.
        /// </summary>
        private static bool ParseSKI(string S, out string TokenSerial, out uint SlotID, out string Hash, out byte[] ModuleID, out byte[] ConsumerID)
        {
            bool result = false;
            TokenSerial = null;
            SlotID = 0;
            Hash = null;
            ModuleID = null;
            ConsumerID = null;
            int markerPos = SBStrUtils.__Global.StringIndexOf(S, "\r\n");
            if (markerPos < 0)
            {
                return result;
            }
            // Everything before the first CRLF is skipped; parsing resumes two characters past the
            // marker.
            string ssx = SBStrUtils.__Global.StringSubstring(S, markerPos + 2, S != null ? S.Length : 0);
            markerPos = SBStrUtils.__Global.StringIndexOf(ssx, "\r\n");
            if (markerPos < 0)
            {
                return result;
            }
            TokenSerial = SBStrUtils.__Global.StringSubstring(ssx, 0, markerPos - 0);
            ssx = SBStrUtils.__Global.StringSubstring(ssx, markerPos + 2, ssx != null ? ssx.Length : 0);

            markerPos = SBStrUtils.__Global.StringIndexOf(ssx, "\r\n");
            if (markerPos < 0)
            {
                return result;
            }
            Hash = SBStrUtils.__Global.StringSubstring(ssx, 0, markerPos - 0);
            ssx = SBStrUtils.__Global.StringSubstring(ssx, markerPos + 2, ssx != null ? ssx.Length : 0);

            markerPos = SBStrUtils.__Global.StringIndexOf(ssx, "\r\n");
            if (markerPos < 0)
            {
                return result;
            }
            try
            {
                // Text that is not a valid uint makes uint.Parse throw. DefaultExceptionHandler
                // then decides whether the exception propagates or the method returns false.
                SlotID = uint.Parse(SBStrUtils.__Global.StringSubstring(ssx, 0, markerPos - 0));
            }
            catch (Exception E)
            {
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				return result;
            }
            ssx = SBStrUtils.__Global.StringSubstring(ssx, markerPos + 2, ssx != null ? ssx.Length : 0);

            markerPos = SBStrUtils.__Global.StringIndexOf(ssx, "\r\n");
            if (markerPos < 0)
            {
                return result;
            }
            try
            {
                // The buffer is sized at half the field's character count, so the 4-character
                // field "AB12" gets 2 bytes. The second SetLength trims it to the size
                // StringToBinary writes back into sz.
                int sz = (markerPos - 0) >> 1;
                SBUtils.__Global.SetLength(ref ModuleID, sz);
                SBUtils.__Global.StringToBinary(SBStrUtils.__Global.StringSubstring(ssx, 0, markerPos - 0), ref ModuleID, ref sz);
                SBUtils.__Global.SetLength(ref ModuleID, sz);
            }
            catch (Exception E)
            {
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				return result;
            }
            ssx = SBStrUtils.__Global.StringSubstring(ssx, markerPos + 2, ssx != null ? ssx.Length : 0);

            markerPos = SBStrUtils.__Global.StringIndexOf(ssx, "\r\n");
            if (markerPos < 0)
            {
                return result;
            }
            try
            {
                // The consumer ID is decoded the same way as the module ID, with the same
                // rethrow-or-false handling on failure.
                int sz = (markerPos - 0) >> 1;
                SBUtils.__Global.SetLength(ref ConsumerID, sz);
                SBUtils.__Global.StringToBinary(SBStrUtils.__Global.StringSubstring(ssx, 0, markerPos - 0), ref ConsumerID, ref sz);
                SBUtils.__Global.SetLength(ref ConsumerID, sz);
            }
            catch (Exception E)
            {
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				return result;
            }
            return true;
        }

    }

	/// <summary>
	/// Unit inherits __Global and adds no members, so the static members are reachable through
	/// either class name.
	/// </summary>
	[ComVisible(true)]
	public class Unit : __Global
	{

	}
}

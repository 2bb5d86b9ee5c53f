/*
 * Checks an ASN.1-encoded message imprint against an expected hash. ValidateImprint parses the
 * Imprint buffer into a tree and walks it as an algorithm identifier followed by a hash value. It
 * compares the algorithm's OID with the one mapped from the Algorithm constant, and the hash bytes
 * with HashedData. The parsed tree is freed in a finally block on every exit path.
 */
using System.Runtime.InteropServices;
using System;
using System.ComponentModel;
using SBUtils;
using SBConstants;
using SBRandom;
using SBX509;
using SBASN1Tree;
using SBX509Ext;
namespace SBTSPCommon
{
[ToolboxItem(false)]
[ComVisible(true)]
public class TElTSPClass : TSBControlBase
{
    public TElTSPClass(TSBComponentBase Owner)
    {
    }

    public TElTSPClass()
                : 
            this(null)
    {
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    /// <summary>
    /// Returns true only when every structural and content check passes; a malformed or mismatched
    /// element makes it return false instead of throwing. Example: SEQUENCE { SEQUENCE { OID },
    /// OCTET STRING of 32 bytes } with a matching OID and 32 equal bytes yields true, while the
    /// same buffer with one differing hash byte yields false.
    /// </summary>
    public Boolean ValidateImprint(Int32 Algorithm, byte[] HashedData, byte[] Imprint)
    {
        Boolean result;
        result = false;
        byte[] vOID;
        vOID = SBUtils.__Global.EmptyArray();
        TElASN1ConstrainedTag vImprint;
        TElASN1ConstrainedTag vMessageImprint;
        TElASN1ConstrainedTag vHashAlgorithm;
        TElASN1SimpleTag vHashOID;
        TElASN1SimpleTag vHashedData;
        vImprint = (TElASN1ConstrainedTag)(TElASN1ConstrainedTag.CreateInstance());
        try
        {
            try
            {
                if (!vImprint.LoadFromBuffer(Imprint))
                {
                    return result;
                }
            }
            catch(Exception E)
            {
                // Parse exceptions become a false result, unless DefaultExceptionHandler returns
                // true, in which case the original exception is rethrown.
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                {
                    throw;
                }

                return result;
            }

            // The buffer must hold exactly one top-level element; zero elements or several give
            // false.
            if (vImprint.Count != 1)
            {
                return result;
            }

            vMessageImprint = (TElASN1ConstrainedTag)((TElASN1ConstrainedTag)(vImprint.GetField(0)));
            if (vMessageImprint == null || !vMessageImprint.IsConstrained)
            {
                return result;
            }

            // Only the first two fields are examined; any further fields are ignored.
            if (vMessageImprint.Count < 2)
            {
                return result;
            }

            vHashAlgorithm = (TElASN1ConstrainedTag)((TElASN1ConstrainedTag)(vMessageImprint.GetField(0)));
            if (vHashAlgorithm == null || !vHashAlgorithm.IsConstrained)
            {
                return result;
            }

            // The algorithm identifier may hold the OID alone, or the OID plus one parameters
            // element.
            if (!((vHashAlgorithm.Count == 1) || (vHashAlgorithm.Count == 2)))
            {
                return result;
            }

            vHashOID = (TElASN1SimpleTag)((TElASN1SimpleTag)(vHashAlgorithm.GetField(0)));
            // Tag 6 is the ASN.1 universal OBJECT IDENTIFIER tag.
            if (vHashOID.TagId != 6)
            {
                return result;
            }

            vOID = SBConstants.__Global.GetOIDByHashAlgorithm(Algorithm);
            // An algorithm with no known OID (a null or empty result) fails here, so such an
            // algorithm never validates.
            if (((vOID) == null ? 0 : vOID.Length) == 0 || !SBUtils.__Global.CompareMem(vHashOID.Content, vOID))
            {
                return result;
            }

            vHashedData = (TElASN1SimpleTag)((TElASN1SimpleTag)(vMessageImprint.GetField(1)));
            // Tag 4 is the ASN.1 OCTET STRING tag, which carries the hash value.
            if (vHashedData.TagId != 4)
            {
                return result;
            }

            // Lengths are compared first, with null counted as length 0, so CompareMem is only
            // reached for buffers of equal length.
            if ((((vHashedData.Content) == null ? 0 : vHashedData.Content.Length) != ((HashedData) == null ? 0 : HashedData.Length)) || !SBUtils.__Global.CompareMem(HashedData, vHashedData.Content))
            {
                return result;
            }
        }
        finally
        {
            // FreeAndNil takes a ref object, so the tag goes through a temporary and is then
            // written back.
            object vImprintObject = vImprint;
            SBUtils.__Global.FreeAndNil(ref vImprintObject);
            vImprint = (TElASN1ConstrainedTag)vImprintObject;
        }

        return true;
    }
}
}

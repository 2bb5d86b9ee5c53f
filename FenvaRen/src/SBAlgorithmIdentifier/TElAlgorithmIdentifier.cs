/*
 * Represents an algorithm identifier as an ASN.1 SEQUENCE with an OBJECT IDENTIFIER first and
 * optional parameters after it, and picks the concrete subclass for a given OID. CreateFromBuffer
 * and CreateFromTag parse an encoding, match the OID against fixed lists of constants to choose a
 * subclass, then let that instance validate and load itself through LoadFromTag. CreateByAlgorithm
 * and CreateByAlgorithmOID choose the subclass from a number or OID without parsing. Each instance
 * keeps the OID bytes and a numeric algorithm code, which SetAlgorithmOID updates together and
 * only when the virtual CheckAlgorithmOID accepts the OID. Subclasses supply the accepted OIDs and
 * the parameter encoding through virtual hooks, while serialization runs SaveToTag then
 * SaveParameters, with temporary tag trees freed in finally blocks.
 */
using System;

using SBConstants;
using SBASN1;
using SBASN1Tree;
using SBUtils;
using SBAlgorithmIdentifier;

namespace SBAlgorithmIdentifier {

/// <summary>
/// Base type for algorithm identifiers; the subclasses created by the factories decide, through
/// CheckAlgorithmOID, LoadParameters and SaveParameters, which OIDs an instance accepts and how its
/// parameters are encoded. Used directly, it accepts no OID, so loading into a plain instance fails
/// and setting its OID has no effect.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class TElAlgorithmIdentifier : TSBDisposableBase
{
    /// <summary>
    /// Content bytes of the OBJECT IDENTIFIER, written as the first field by SaveToTag;
    /// SetAlgorithmOID and Assign set it together with FAlgorithm.
    /// </summary>
    internal byte[] FAlgorithmOID;
    /// <summary>
    /// Numeric code for FAlgorithmOID, taken from the public-key table or, when that gives 32767,
    /// from the signature table; it starts at 32767, the value SetAlgorithmOID treats as no
    /// public-key match.
    /// </summary>
    internal int FAlgorithm;

    public TElAlgorithmIdentifier()
	{
		FAlgorithmOID = SBUtils.__Global.EmptyArray();
		// An empty OID with the 32767 code is the state kept until a subclass accepts an OID
		// through SetAlgorithmOID.
		FAlgorithm = 32767;
	}
    
    /// <summary>
    /// Copies only the two base fields from Source. The copy does not pass through
    /// CheckAlgorithmOID, so the target takes the source's OID whatever its own type would accept.
    /// </summary>
    public virtual new void  Assign(TElAlgorithmIdentifier Source)
	{
        // Source already has this static type, so the test fails only when Source is null; that
        // case throws this error instead of a null dereference on the lines below.
        if (!((object)(Source) is TElAlgorithmIdentifier))
        {
			throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
        }

		FAlgorithmOID = SBUtils.__Global.CloneArray(Source.FAlgorithmOID);
		FAlgorithm = Source.FAlgorithm;
    }
    
    /// <summary>
    /// Builds a copy of the same concrete kind: CreateByAlgorithmOID picks the subclass from this
    /// instance's OID, and the virtual Assign then copies the state, including any fields an
    /// overriding subclass copies. An OID that none of the factory lists maps raises Unknown
    /// algorithm identifier.
    /// </summary>
    public virtual new TElAlgorithmIdentifier Clone()
    {
        TElAlgorithmIdentifier Algorithm = CreateByAlgorithmOID(FAlgorithmOID);
        Algorithm.Assign(this);
        return Algorithm;
    }
    
    /// <summary>
    /// Compares two identifiers by their SaveToBuffer output rather than field by field, so the OID
    /// and the parameter encoding both count. Algorithm must be non-null, and two identifiers whose
    /// output is empty compare as unequal because of the Size &gt; 0 test.
    /// </summary>
    public virtual new bool Equals(TElAlgorithmIdentifier Algorithm)
	{
		bool result = false;
		
		byte[] Buf = null;
		byte[] AlgBuf = null;
		
		int Size = 0;
		int AlgSize = 0;
		// Each buffer is produced in two passes: the first call with a null buffer and Size 0
		// leaves in Size the length that SetLength then allocates, the second call writes into
		// that space, and the last SetLength trims each array to the size actually written.
		SaveToBuffer(ref Buf, ref Size);
		Algorithm.SaveToBuffer(ref AlgBuf, ref AlgSize);
		SBUtils.__Global.SetLength(ref Buf, Size);
		SBUtils.__Global.SetLength(ref AlgBuf, AlgSize);
		SaveToBuffer(ref Buf, ref Size);
		Algorithm.SaveToBuffer(ref AlgBuf, ref AlgSize);
		SBUtils.__Global.SetLength(ref Buf, Size);
		SBUtils.__Global.SetLength(ref AlgBuf, AlgSize);

		// Different lengths settle the result without a byte comparison.
		if (Size != AlgSize)
		{
			return false;
		}

		// Example: two identifiers with the same OID and the same parameter encoding serialize to
		// identical bytes and give true; the same OID with different parameters differs in length
		// or in some byte and gives false.
		result = ((Size > 0) && SBUtils.__Global.CompareMem(Buf, 0, AlgBuf, 0, Size));
		
		SBUtils.__Global.ReleaseArrays(ref Buf, ref AlgBuf);
		
		return result;
    }
    
    /// <summary>
    /// Parses Size bytes of Buffer from StartIndex into a new identifier of the subclass its OID
    /// selects. Failed parsing raises Invalid algorithm identifier, and the temporary tag tree is
    /// freed in the finally block on success and on error.
    /// </summary>
    public static TElAlgorithmIdentifier CreateFromBuffer(byte[] Buffer, int StartIndex, int Size)
        
    {
        TElAlgorithmIdentifier result = null;

        TElASN1ConstrainedTag Tag;
		Tag = TElASN1ConstrainedTag.CreateInstance();
        
        try
        {
            if (!Tag.LoadFromBuffer(Buffer, StartIndex, Size))
            {
                throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
            }
            // Tag is only a container for the parsed top-level elements; Count must be exactly 1,
            // so data after the identifier is rejected, and that element must be constructed,
            // since CreateFromTag reads its children.
            if ((Tag.Count != 1) || !(Tag.GetField(0).IsConstrained))
            {
                throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
            }

            // Only the inner constructed element is passed on, so CreateFromTag sees the
            // SEQUENCE's children as its fields.
            result = CreateFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)));
        }
        finally
        {
			{
				object TempObj123 = Tag;
				SBUtils.__Global.FreeAndNil(ref TempObj123);
				Tag = (TElASN1ConstrainedTag)TempObj123;
			}
        }

        return result;
    }
    
    /// <summary>
    /// Factory for an already parsed SEQUENCE: it must hold one or two fields with an OBJECT first,
    /// and the content of that first field selects the subclass. The new instance then loads itself
    /// with LoadFromTag, which checks the OID against that subclass's CheckAlgorithmOID and reads
    /// the parameters, so an OID listed here can still be rejected there.
    /// </summary>
    public static TElAlgorithmIdentifier CreateFromTag(TElASN1ConstrainedTag Tag)
        
    {
        if ((Tag.Count < 1) || (Tag.Count > 2) || !(Tag.GetField(0).CheckType((int)(SBASN1.__Global.SB_ASN1_OBJECT), false)))
        {
            throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
        }
        byte[] Content = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0)).Content;
        TElAlgorithmIdentifier result = null;

        // Branches are tried in order and the first matching list wins; an OID in none of them
        // throws Unknown algorithm identifier. This RSA list also holds SB_OID_MD5, which the
        // matching list in CreateByAlgorithmOID does not, so an MD5 OID maps to a subclass here
        // but not when creating by OID.
        if (SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_RSAENCRYPTION) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_RSASIGNATURE_RIPEMD160) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION2) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_SHA1_RSA) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_SHA3_224_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_SHA3_256_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_SHA3_384_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_SHA3_512_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_BLAKE2S_128_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_BLAKE2S_160_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_BLAKE2S_224_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_BLAKE2S_256_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_BLAKE2B_160_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_BLAKE2B_256_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_BLAKE2B_384_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_BLAKE2B_512_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_EA_RSA) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_MD5))
        {
            result = new TElRSAAlgorithmIdentifier();
        }
		else if (SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_RSAPSS))
		{
            result = new TElRSAPSSAlgorithmIdentifier();
        }
		else if (SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_RSAOAEP))
		{
            result = new TElRSAOAEPAlgorithmIdentifier();
        }
		else if (SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_DSA) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_DSA_SHA1) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_DSA_ALT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_DSA_SHA1_ALT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_DSA_SHA224) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_DSA_SHA256) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_DSA_SHA3_224_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_DSA_SHA3_256_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_DSA_BLAKE2S_224_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_DSA_BLAKE2S_256_INT))
		{
            result = new TElDSAAlgorithmIdentifier();
        }
		else if (SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_DH))
		{
            result = new TElDHAlgorithmIdentifier();
        }
		else if (SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_EC_KEY))
		{
            result = new TElECAlgorithmIdentifier();
        }
		else if (SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_SHA1) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_RECOMMENDED) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_SHA224) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_SHA256) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_SHA384) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_SHA512) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_SHA3_224_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_SHA3_256_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_SHA3_384_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_SHA3_512_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_128_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_160_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_224_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_256_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_160_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_256_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_384_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_512_INT) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_SPECIFIED) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA1) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA224) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA384) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA512))
		{
            result = new TElECDSAAlgorithmIdentifier();
        }
		else if (SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_GOST_R3410_1994) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_GOST_R3410_2001))
		{
            result = new TElGOST3410AlgorithmIdentifier();
        }
		else if (SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994) || 
            SBUtils.__Global.CompareContent(Content, SBConstants.__Global.SB_OID_GOST_R3411_1994_WITH_GOST_R3410_2001))
		{
            result = new TElGOST3411WithGOST3410AlgorithmIdentifier();
        }
        else
        {
            throw new EElAlgorithmIdentifierError("Unknown algorithm identifier");
        }

		if (result != null) 
		{
			// Loading goes through the subclass's virtual overrides, since result already has its
			// concrete type.
			result.LoadFromTag(Tag);
		}

		return result;
	}
    
    /// <summary>
    /// Maps an algorithm number to its OID, looking in the public-key table first and in the
    /// signature table when that gives null or empty, then creates the subclass for that OID
    /// through CreateByAlgorithmOID.
    /// </summary>
    public static TElAlgorithmIdentifier CreateByAlgorithm(int Algorithm)
	{
		byte[] OID = SBConstants.__Global.GetOIDByPKAlgorithm(Algorithm);
        if ((OID == null) || (((Array)(OID)).Length == 0)) 
		{
			OID = SBConstants.__Global.GetOIDBySigAlgorithm(Algorithm);
		}
        return CreateByAlgorithmOID(OID);
    }
    
    /// <summary>
    /// Selects the subclass from the same OID lists as CreateFromTag but builds it without parsing,
    /// so no parameters are loaded here.
    /// </summary>
    public static TElAlgorithmIdentifier CreateByAlgorithmOID(byte[] OID)
    {
        TElAlgorithmIdentifier result;

        if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAENCRYPTION) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSASIGNATURE_RIPEMD160) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION2) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSA) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_224_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_256_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_384_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_512_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_128_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_160_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_224_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_256_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_160_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_256_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_384_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_512_RSAENCRYPTION_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EA_RSA))
		{
            result = new TElRSAAlgorithmIdentifier();
        }
		else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAPSS))
		{
			result = new TElRSAPSSAlgorithmIdentifier();
        }
		else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAOAEP))
		{
			result = new TElRSAOAEPAlgorithmIdentifier();
        }
		else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA1) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_ALT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA1_ALT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA224) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA256) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA3_224_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA3_256_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_BLAKE2S_224_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_BLAKE2S_256_INT))
		{
            result = new TElDSAAlgorithmIdentifier();
        }
		else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DH))
		{
            result = new TElDHAlgorithmIdentifier();
        }
		else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EC_KEY))
		{
            result = new TElECAlgorithmIdentifier();
        }
		else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA1) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_RECOMMENDED) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA224) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA256) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA384) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA512) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_224_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_256_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_384_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_512_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_128_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_160_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_224_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_256_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_160_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_256_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_384_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_512_INT) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SPECIFIED) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA1) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA224) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA384) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA512))
        {
            result = new TElECDSAAlgorithmIdentifier();
        }
        else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_GOST_R3410_1994) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_GOST_R3410_2001))
        {
            result = new TElGOST3410AlgorithmIdentifier();
        }
        else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994) || 
            SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_GOST_R3411_1994_WITH_GOST_R3410_2001))
        {
            result = new TElGOST3411WithGOST3410AlgorithmIdentifier();
        }
        else
        {
            throw new EElAlgorithmIdentifierError("Unknown algorithm identifier");
        }

        // The property setter runs SetAlgorithmOID, which keeps the OID only when the new
        // subclass's CheckAlgorithmOID accepts it; a rejected OID leaves the defaults without an
        // error, while an accepted one also sets the numeric Algorithm.
        result.AlgorithmOID = OID;
        return result;
    }

    /// <summary>
    /// Reports whether this instance would accept the OID for an algorithm number. Unlike
    /// CreateByAlgorithm and SetAlgorithm, the first lookup here is GetOIDByAlgorithm rather than
    /// GetOIDByPKAlgorithm, with the same fallback to the signature table on null or empty.
    /// </summary>
    public virtual bool IsAlgorithmSupported(int Algorithm)
	{
		byte[] OID = SBConstants.__Global.GetOIDByAlgorithm(Algorithm);
        if ((OID == null) || (((Array)(OID)).Length == 0)) 
		{
			OID = SBConstants.__Global.GetOIDBySigAlgorithm(Algorithm);
		}
        return CheckAlgorithmOID(OID);
    }
    
    /// <summary>
    /// Loads this existing instance from an encoded buffer without changing its type, so the OID
    /// must be one this instance's CheckAlgorithmOID accepts. Unlike CreateFromBuffer, it tolerates
    /// extra top-level elements and uses only the first, which must be constructed.
    /// </summary>
    public virtual new void  LoadFromBuffer(byte[] Buffer)
	{
        TElASN1ConstrainedTag Tag;
		Tag = TElASN1ConstrainedTag.CreateInstance();

		try 
        {
			if (!Tag.LoadFromBuffer(Buffer))
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
			}

			if ((Tag.Count < 1) || !(Tag.GetField(0).IsConstrained))
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
			}

			LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)));
        }
        finally
        {
			{
				object TempObj024 = Tag;
				SBUtils.__Global.FreeAndNil(ref TempObj024);
				Tag = (TElASN1ConstrainedTag)TempObj024;
			}
		}
    }
    
    /// <summary>
    /// Serializes by building a temporary tag tree with SaveToTag and writing it out; the return
    /// value and the Buffer/Size convention are those of the tag's SaveToBuffer, and the tree is
    /// freed even if writing throws.
    /// </summary>
    public virtual new bool SaveToBuffer(ref byte[] Buffer, ref int Size)
	{
        TElASN1ConstrainedTag Tag;
		Tag = TElASN1ConstrainedTag.CreateInstance();

		try 
		{
			SaveToTag(Tag);
			return Tag.SaveToBuffer(ref Buffer, ref Size);
		}
        finally
        {
			{
				object TempObj025 = Tag;
				SBUtils.__Global.FreeAndNil(ref TempObj025);
				Tag = (TElASN1ConstrainedTag)TempObj025;
			}
        }
    }
    
    /// <summary>
    /// Same shape check as CreateFromTag: one or two fields, the first an OBJECT. The OID must also
    /// pass this type's CheckAlgorithmOID, otherwise Unknown algorithm identifier is raised before
    /// any state changes.
    /// </summary>
    public virtual new void LoadFromTag(TElASN1ConstrainedTag Tag)
    {
        if ((Tag.Count < 1) || (Tag.Count > 2) || !(Tag.GetField(0).CheckType((int)(SBASN1.__Global.SB_ASN1_OBJECT), false)))
        {
            throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
        }
        if (!CheckAlgorithmOID(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0)).Content))
		{
			throw new EElAlgorithmIdentifierError("Unknown algorithm identifier");
		}
		// Going through the property setter also fills the numeric Algorithm from the OID tables.
		// Parameters are read last, so a parameter error is raised after the new OID is already
		// stored.
		AlgorithmOID = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0)).Content;
		LoadParameters(Tag);
	}
    
    /// <summary>
    /// Rebuilds Tag from scratch as a SEQUENCE whose first field is an OBJECT holding
    /// FAlgorithmOID, then lets SaveParameters append what follows; anything already in Tag is
    /// cleared first.
    /// </summary>
    public virtual new void SaveToTag(TElASN1ConstrainedTag Tag)
	{
        Tag.Clear();
        Tag.TagId = (int)(SBASN1.__Global.SB_ASN1_SEQUENCE);
        Tag.AddField(false);
        Tag.GetField(0).TagId = (int)(SBASN1.__Global.SB_ASN1_OBJECT);
        SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0)).Content = FAlgorithmOID;
        SaveParameters(Tag);
    }
    
    /// <summary>
    /// Returns only the encoded parameters, the second field SaveToTag produces, using the same
    /// two-pass sizing as Equals on that field. With the base SaveParameters the result is the
    /// encoded NULL element.
    /// </summary>
    public virtual new byte[] WriteParameters()
    {
        TElASN1ConstrainedTag Tag;
		Tag = TElASN1ConstrainedTag.CreateInstance();

		byte[] result = default(byte[]);
        try
        {
            SaveToTag(Tag);
            // A count of 1 means SaveParameters added no field, so an empty array is returned.
            if (Tag.Count == 1) 
			{
				result = SBUtils.__Global.EmptyArray();
			}
            else
            {
                int Size = 0;
                Tag.GetField(1).SaveToBuffer(ref result, ref Size);
                SBUtils.__Global.SetLength(ref result, Size);
                Tag.GetField(1).SaveToBuffer(ref result, ref Size);
            }
        }
        finally
        {
			{
				object TempObj026 = Tag;
				SBUtils.__Global.FreeAndNil(ref TempObj026);
				Tag = (TElASN1ConstrainedTag)TempObj026;
			}
		}
		return result;
	}
    
    /// <summary>
    /// Base parameter rule: the SEQUENCE must have exactly two fields and the second must be NULL.
    /// A tag with only the OID passes LoadFromTag's count check but fails here unless a subclass
    /// overrides this method.
    /// </summary>
    internal virtual void LoadParameters(TElASN1ConstrainedTag Tag)
	{
        if ((Tag.Count != 2) || !Tag.GetField(1).CheckType((int)(SBASN1.__Global.SB_ASN1_NULL), false))
        {
            throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
        }
    }

    /// <summary>
    /// Writing to index 1 is correct only because SaveToTag has just cleared the tag and added the
    /// OID at index 0.
    /// </summary>
    internal virtual void SaveParameters(TElASN1ConstrainedTag Tag)
	{
		Tag.AddField(false);
		Tag.GetField(1).TagId = (int)(SBASN1.__Global.SB_ASN1_NULL);
    }
    
    /// <summary>
    /// Decides which OIDs an instance accepts; LoadFromTag throws and SetAlgorithmOID does nothing
    /// when it returns false. The base version accepts none, so loading succeeds only for
    /// subclasses that override it.
    /// </summary>
    internal virtual bool CheckAlgorithmOID(byte[] OID)
	{
        return false;
    }
    
    /// <summary>
    /// Converts the number to an OID with the same public-key-then-signature lookup as
    /// CreateByAlgorithm and hands it to SetAlgorithmOID, so a number whose OID is not accepted
    /// leaves the instance unchanged.
    /// </summary>
    internal virtual void SetAlgorithm(int Value)
	{
        byte[] OID = SBConstants.__Global.GetOIDByPKAlgorithm(Value);
        if ((OID == null) || (((Array)(OID)).Length == 0)) 
		{
			OID = SBConstants.__Global.GetOIDBySigAlgorithm(Value);
		}
        SetAlgorithmOID(OID);
    }
    
    internal virtual void SetAlgorithmOID(byte[] Value)
	{
        if (!CheckAlgorithmOID(Value)) 
		{
			return;
		}

		// The number comes from the public-key table; 32767 from it means no match there, and the
		// signature table is asked instead. Example: an OID listed only as a signature algorithm
		// yields 32767 on the first lookup and its signature number on the second.
		int Algorithm = SBConstants.__Global.GetPKAlgorithmByOID(Value);

        if (Algorithm == 32767) 
		{
			Algorithm = SBConstants.__Global.GetSigAlgorithmByOID(Value);
		}
        
		// OID and number are stored together and only after validation, so a rejected value
		// changes neither.
		FAlgorithmOID = SBUtils.__Global.CloneArray(Value);
		FAlgorithm = Algorithm;
    }
    
    /// <summary>
    /// Base classification answers no for every category; subclasses override the ones that apply.
    /// </summary>
    internal virtual bool GetIsSignatureAlgorithm()
	{
        return false;
    }

    internal virtual bool GetIsPublicKeyAlgorithm()
	{
        return false;
    }

    internal virtual bool GetIsEncryptionAlgorithm()
	{
        return false;
    }

    internal virtual bool GetIsHashAlgorithm()
	{
        return false;
    }
    
    /// <summary>
    /// Base value is 32767, the same code the constructor stores in FAlgorithm.
    /// </summary>
    internal virtual int GetSignatureHashAlgorithm()
	{
        return 32767;
    }

    /// <summary>
    /// Getter returns the stored array reference; the setter validates through SetAlgorithmOID and
    /// silently ignores an OID this type rejects.
    /// </summary>
    public byte[] AlgorithmOID
	{
    	get
        {
        	return FAlgorithmOID;
        }
        set
        {
        	SetAlgorithmOID(value);
        }
    }

    /// <summary>
    /// Setting maps the number to an OID and validates it; a number whose OID this type rejects is
    /// ignored without error.
    /// </summary>
    public int Algorithm
	{
    	get
        {
        	return FAlgorithm;
        }
        set
        {
        	SetAlgorithm(value);
        }
    }

    /// <summary>
    /// These read-only flags forward to the virtual Get methods, so their answers come from the
    /// concrete subclass.
    /// </summary>
    public bool IsSignatureAlgorithm
	{
    	get
        {
        	return GetIsSignatureAlgorithm();
        }
    }
    
    public bool IsPublicKeyAlgorithm
	{
    	get
        {
        	return GetIsPublicKeyAlgorithm();
        }
    }
    
    public bool IsEncryptionAlgorithm
	{
    	get
        {
        	return GetIsEncryptionAlgorithm();
        }
    }
    
    public bool IsHashAlgorithm
	{
    	get
        {
        	return GetIsHashAlgorithm();
        }
    }
    
    public int SignatureHashAlgorithm
	{
    	get
        {
        	return GetSignatureHashAlgorithm();
        }
    }
}

}

/*
 * Reads and writes the parameters part of ASN.1 algorithm identifiers for RSA-OAEP, DSA and DH.
 * Each class overrides LoadParameters, which parses field 1 of a constrained tag, and
 * SaveParameters, which appends that field to a tag that already holds one child. Parsed values
 * land in the same fields that the properties and Assign use, so a load followed by a save
 * re-encodes the current state. CheckAlgorithmOID and the GetIs* overrides give the base class
 * per-algorithm answers. The DSA and DH classes clone byte arrays on every set and on Assign.
 */
using System;
using System.Runtime.InteropServices;

namespace SBAlgorithmIdentifier
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TElRSAOAEPAlgorithmIdentifier : TElAlgorithmIdentifier
{
internal int FHashAlgorithm;
internal int FMGF;
internal int FMGFHashAlgorithm;
internal string FStrLabel;
internal bool FWriteDefaults;
/// <summary>
/// Reads the RSAES-OAEP parameter SEQUENCE. Defaults are reset first so that nothing from an
/// earlier load survives; a NULL parameter (tag 0x05) keeps those defaults.
/// </summary>
internal override void LoadParameters(SBASN1Tree.TElASN1ConstrainedTag Tag)
{
SBASN1Tree.TElASN1ConstrainedTag FldTag;
SBASN1Tree.TElASN1ConstrainedTag ConFldTag;
int I;
int J;
FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
FMGFHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
FMGF = SBConstants.__Global.SB_ALGORITHM_MGF1;
FStrLabel = "";
if (Tag.GetField(1).CheckType(0x05, false))
{
return;
}
if (!Tag.GetField(1).CheckType(0x30, true))
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
ConFldTag = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(1);
// The SEQUENCE may hold at most three optional context fields, [0] hash, [1] mask generation and
// [2] label.
if (ConFldTag.Count > 3)
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
I = 0;
J = 0;
while (I < 3 && J < ConFldTag.Count)
{
if (!ConFldTag.GetField(J).IsConstrained)
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
FldTag = (SBASN1Tree.TElASN1ConstrainedTag)ConFldTag.GetField(J);
J++;
// Each explicit context tag must wrap exactly one inner element.
if (!FldTag.IsConstrained || FldTag.Count != 1)
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
switch (FldTag.TagId)
{
case 0xA0:
if (I > 0 || !FldTag.GetField(0).IsConstrained)
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
FldTag = (SBASN1Tree.TElASN1ConstrainedTag)FldTag.GetField(0);
// The inner hash AlgorithmIdentifier is an OID with an optional NULL, so it has one or two
// children.
if (FldTag.Count > 2 || FldTag.Count < 1 || !FldTag.GetField(0).CheckType(0x06, false))
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
if (FldTag.Count > 1 && !FldTag.GetField(1).CheckType(0x05, false))
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
// The hash OID is mapped to an internal algorithm code by GetHashAlgorithmByOID.
FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((SBASN1Tree.TElASN1SimpleTag)FldTag.GetField(0)).Content);
I = 1;
break;
case 0xA1:
if (I > 10 || !FldTag.GetField(0).IsConstrained)
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
FldTag = (SBASN1Tree.TElASN1ConstrainedTag)FldTag.GetField(0);
if (FldTag.Count != 2 || !FldTag.GetField(0).CheckType(0x06, false)
|| !FldTag.GetField(1).CheckType(0x30, true))
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
// Only MGF1 is accepted as the mask generation function. Any other OID is reported as unsupported
// rather than as malformed.
if (!SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)FldTag.GetField(0)).Content, SBConstants.__Global.SB_OID_MGF1))
{
throw new EElAlgorithmIdentifierError("Unsupported algorithm parameters");
}
FldTag = (SBASN1Tree.TElASN1ConstrainedTag)FldTag.GetField(1);
// The MGF1 parameter is itself a hash AlgorithmIdentifier, checked the same way as the [0] field.
if (FldTag.Count > 2 || FldTag.Count < 1 || !FldTag.GetField(0).CheckType(0x06, false))
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
if (FldTag.Count > 1 && !FldTag.GetField(1).CheckType(0x05, false))
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
FMGFHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((SBASN1Tree.TElASN1SimpleTag)FldTag.GetField(0)).Content);
I = 2;
break;
case 0xA2:
if (I > 2 || !FldTag.GetField(0).CheckType(0x30, true))
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
FldTag = (SBASN1Tree.TElASN1ConstrainedTag)FldTag.GetField(0);
if (FldTag.Count != 2 || !FldTag.GetField(0).CheckType(0x06, false))
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
// The label source must be the pSpecified OID, followed by an OCTET STRING holding the label
// bytes.
if (!SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)FldTag.GetField(0)).Content, SBConstants.__Global.SB_OID_OAEP_SRC_SPECIFIED))
{
throw new EElAlgorithmIdentifierError("Unsupported algorithm parameters");
}
if (!FldTag.GetField(1).CheckType(0x04, false))
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
// The label is kept as a string, and SaveParameters converts it back with BytesOfString.
FStrLabel = SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)FldTag.GetField(1)).Content);
I = 3;
break;
default:
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
}
}
/// <summary>
/// Appends the OAEP parameters as field 1 of Tag, which must already hold one field, because the
/// new child is read back at index 1.
/// </summary>
internal override void SaveParameters(SBASN1Tree.TElASN1ConstrainedTag Tag)
{
SBASN1Tree.TElASN1ConstrainedTag ConFldTag;
SBASN1Tree.TElASN1SimpleTag FldTag;
// Only MGF1 can be encoded, so any other MGF value stops the save with an error.
if (FMGF != SBConstants.__Global.SB_ALGORITHM_MGF1)
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
// When every value is the default and WriteDefaults is off, the parameters are written as a bare
// NULL instead of an empty SEQUENCE.
if (!FWriteDefaults && FHashAlgorithm == SBConstants.__Global.SB_ALGORITHM_DGST_SHA1 && SBStrUtils.__Global.StringIsEmpty(FStrLabel) && FMGFHashAlgorithm
== SBConstants.__Global.SB_ALGORITHM_DGST_SHA1)
{
Tag.AddField(false);
Tag.GetField(1).TagId = 0x05;
}
else
{
Tag.AddField(true);
Tag.GetField(1).TagId = 0x30;
// From here on Tag refers to the new SEQUENCE, so the optional fields are added to it in [0], [1],
// [2] order.
Tag = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(1);
// The [0] field is written only for a non-default hash or when WriteDefaults is set. For example,
// SHA-256 with an SHA-1 MGF hash and an empty label gives a SEQUENCE holding only [0].
if (FWriteDefaults || FHashAlgorithm != SBConstants.__Global.SB_ALGORITHM_DGST_SHA1)
{
ConFldTag = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
ConFldTag.TagId = 0xA0;
ConFldTag = (SBASN1Tree.TElASN1ConstrainedTag)ConFldTag.GetField(ConFldTag.AddField(true));
ConFldTag.TagId = 0x30;
FldTag = (SBASN1Tree.TElASN1SimpleTag)ConFldTag.GetField(ConFldTag.AddField(false));
FldTag.TagId = 0x06;
FldTag.Content = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
FldTag = (SBASN1Tree.TElASN1SimpleTag)ConFldTag.GetField(ConFldTag.AddField(false));
FldTag.TagId = 0x05;
}
// The [1] field nests MGF1's OID and then a hash AlgorithmIdentifier (OID, NULL) inside it.
if (FWriteDefaults || FMGFHashAlgorithm != SBConstants.__Global.SB_ALGORITHM_DGST_SHA1)
{
ConFldTag = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
ConFldTag.TagId = 0xA1;
ConFldTag = (SBASN1Tree.TElASN1ConstrainedTag)ConFldTag.GetField(ConFldTag.AddField(true));
ConFldTag.TagId = 0x30;
FldTag = (SBASN1Tree.TElASN1SimpleTag)ConFldTag.GetField(ConFldTag.AddField(false));
FldTag.TagId = 0x06;
FldTag.Content = (byte[])SBConstants.__Global.SB_OID_MGF1;
ConFldTag = (SBASN1Tree.TElASN1ConstrainedTag)ConFldTag.GetField(ConFldTag.AddField(true));
ConFldTag.TagId = 0x30;
FldTag = (SBASN1Tree.TElASN1SimpleTag)ConFldTag.GetField(ConFldTag.AddField(false));
FldTag.TagId = 0x06;
FldTag.Content = SBConstants.__Global.GetOIDByHashAlgorithm(FMGFHashAlgorithm);
FldTag = (SBASN1Tree.TElASN1SimpleTag)ConFldTag.GetField(ConFldTag.AddField(false));
FldTag.TagId = 0x05;
}
// The label is written only when it is non-empty, even when WriteDefaults is set.
if (!SBStrUtils.__Global.StringIsEmpty(StrLabel))
{
ConFldTag = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
ConFldTag.TagId = 0xA2;
ConFldTag = (SBASN1Tree.TElASN1ConstrainedTag)ConFldTag.GetField(ConFldTag.AddField(true));
ConFldTag.TagId = 0x30;
FldTag = (SBASN1Tree.TElASN1SimpleTag)ConFldTag.GetField(ConFldTag.AddField(false));
FldTag.TagId = 0x06;
FldTag.Content = (byte[])SBConstants.__Global.SB_OID_OAEP_SRC_SPECIFIED;
FldTag = (SBASN1Tree.TElASN1SimpleTag)ConFldTag.GetField(ConFldTag.AddField(false));
FldTag.TagId = 0x04;
FldTag.Content = SBUtils.__Global.BytesOfString(StrLabel);
}
}
}
/// <summary>
/// Recognises only the RSA-OAEP OID.
/// </summary>
internal override bool CheckAlgorithmOID(byte[] OID)
{
return SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAOAEP);
}
internal override bool GetIsSignatureAlgorithm()
{
return false;
}
internal override bool GetIsPublicKeyAlgorithm()
{
return true;
}
internal override bool GetIsEncryptionAlgorithm()
{
return true;
}
/// <summary>
/// Starts from the same defaults that LoadParameters resets to, with WriteDefaults off so that an
/// all-default identifier saves as NULL.
/// </summary>
public TElRSAOAEPAlgorithmIdentifier()
{
FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
FMGF = SBConstants.__Global.SB_ALGORITHM_MGF1;
FMGFHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
FStrLabel = "";
FAlgorithmOID = (byte[])SBConstants.__Global.SB_OID_RSAOAEP;
FAlgorithm = 12;
FWriteDefaults = false;
}
/// <summary>
/// Base state is copied before the type check, so a source of any other type has already been
/// copied into the base part when the error is raised.
/// </summary>
public override void Assign(SBAlgorithmIdentifier.TElAlgorithmIdentifier Source)
{
base.Assign(Source);
// A plain RSA source carries no OAEP settings, so the OAEP fields fall back to their defaults.
if (Source is TElRSAAlgorithmIdentifier)
{
FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
FStrLabel = "";
FMGF = SBConstants.__Global.SB_ALGORITHM_MGF1;
FMGFHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
}
else if (Source is TElRSAOAEPAlgorithmIdentifier)
{
FHashAlgorithm = ((Source) as TElRSAOAEPAlgorithmIdentifier).FHashAlgorithm;
FStrLabel = ((Source) as TElRSAOAEPAlgorithmIdentifier).FStrLabel;
FMGF = ((Source) as TElRSAOAEPAlgorithmIdentifier).FMGF;
FMGFHashAlgorithm = ((Source) as TElRSAOAEPAlgorithmIdentifier).FMGFHashAlgorithm;
}
else
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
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

public int MGF
{
get
{
return FMGF;
}
set
{
FMGF = value;
}
}

public int MGFHashAlgorithm
{
get
{
return FMGFHashAlgorithm;
}
set
{
FMGFHashAlgorithm = value;
}
}

public string StrLabel
{
get
{
return FStrLabel;
}
set
{
FStrLabel = value;
}
}

/// <summary>
/// Controls whether SaveParameters writes default hash and MGF fields explicitly instead of
/// collapsing them.
/// </summary>
public bool WriteDefaults
{
get
{
return FWriteDefaults;
}
set
{
FWriteDefaults = value;
}
}
};

[System.Runtime.InteropServices.ComVisible(true)]
public class TElDSAAlgorithmIdentifier : TElAlgorithmIdentifier
{
/// <summary>
/// P, Q and G start as empty arrays, and SaveParameters writes them only when all three are
/// non-empty.
/// </summary>
internal byte[] FP;
internal byte[] FQ;
internal byte[] FG;
/// <summary>
/// Checks the DSA parameters against the algorithm in FAlgorithmOID and FAlgorithm. Signature OIDs
/// allow only a NULL parameter field, and only algorithm 4 reads domain parameters.
/// </summary>
internal override void LoadParameters(SBASN1Tree.TElASN1ConstrainedTag Tag)
{
// Only the tag id is compared here, so for these signature OIDs any parameter field with tag 0x05
// passes.
if ((SBUtils.__Global.CompareContent(SBConstants.__Global.SB_OID_DSA_SHA1, FAlgorithmOID) || SBUtils.__Global.CompareContent(SBConstants.__Global.SB_OID_DSA_SHA1_ALT, FAlgorithmOID)
|| SBUtils.__Global.CompareContent(SBConstants.__Global.SB_OID_DSA_SHA224, FAlgorithmOID) || SBUtils.__Global.CompareContent(SBConstants.__Global.SB_OID_DSA_SHA256, FAlgorithmOID)
|| SBUtils.__Global.CompareContent(SBConstants.__Global.SB_OID_DSA_SHA3_224_INT, FAlgorithmOID) || SBUtils.__Global.CompareContent(SBConstants.__Global.SB_OID_DSA_SHA3_256_INT,
FAlgorithmOID) || SBUtils.__Global.CompareContent(SBConstants.__Global.SB_OID_DSA_BLAKE2S_224_INT, FAlgorithmOID) || SBUtils.__Global.CompareContent(SBConstants.__Global.SB_OID_DSA_BLAKE2S_256_INT,
FAlgorithmOID)) && Tag.Count > 1 && Tag.GetField(1).TagId != 0x05)
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
// With a single field (no parameters) nothing is read, and P, Q and G keep their previous values.
if (Tag.Count == 2 && FAlgorithm == 4)
{
if (Tag.GetField(1).CheckType(0x30, true))
{
SBASN1Tree.TElASN1ConstrainedTag algoParams = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(1);
// The domain parameters must be exactly three INTEGERs, stored in the order P, Q, G.
if (algoParams.Count != 3 || !algoParams.GetField(0).CheckType(0x02, false) || !algoParams.GetField(1).CheckType(0x02,
false) || !algoParams.GetField(2).CheckType(0x02, false))
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
FP = __Global.ReadASN1TagData((SBASN1Tree.TElASN1SimpleTag)algoParams.GetField(0));
FQ = __Global.ReadASN1TagData((SBASN1Tree.TElASN1SimpleTag)algoParams.GetField(1));
FG = __Global.ReadASN1TagData((SBASN1Tree.TElASN1SimpleTag)algoParams.GetField(2));
}
else if (!Tag.GetField(1).CheckType(0x05, false))
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
}
}
/// <summary>
/// Appends the SEQUENCE of P, Q, G as field 1 of Tag. It does so only for algorithm 4 with all
/// three arrays non-empty; otherwise nothing is appended, not even a NULL. For example, if P and Q
/// are set but G is empty, the tag keeps one field.
/// </summary>
internal override void SaveParameters(SBASN1Tree.TElASN1ConstrainedTag Tag)
{
SBASN1Tree.TElASN1ConstrainedTag algoParams;
if (FAlgorithm == 4 && SBUtils.__Global.GetLength(FP) > 0 && SBUtils.__Global.GetLength(FQ) > 0 && SBUtils.__Global.GetLength(FG)
> 0)
{
Tag.AddField(true);
algoParams = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(1);
algoParams.TagId = 0x30;
algoParams.AddField(false);
algoParams.GetField(0).TagId = 0x02;
algoParams.AddField(false);
algoParams.GetField(1).TagId = 0x02;
algoParams.AddField(false);
algoParams.GetField(2).TagId = 0x02;
__Global.WriteASN1TagData((SBASN1Tree.TElASN1SimpleTag)algoParams.GetField(0), FP);
__Global.WriteASN1TagData((SBASN1Tree.TElASN1SimpleTag)algoParams.GetField(1), FQ);
__Global.WriteASN1TagData((SBASN1Tree.TElASN1SimpleTag)algoParams.GetField(2), FG);
}
}
/// <summary>
/// Accepts the plain DSA OIDs and each DSA signature OID that LoadParameters checks.
/// </summary>
internal override bool CheckAlgorithmOID(byte[] OID)
{
return SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_ALT) || SBUtils.__Global.CompareContent(OID,
SBConstants.__Global.SB_OID_DSA_SHA1) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA1_ALT) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA224) ||
SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA256) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA3_224_INT) || SBUtils.__Global.CompareContent(OID,
SBConstants.__Global.SB_OID_DSA_SHA3_256_INT) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_BLAKE2S_224_INT) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_BLAKE2S_256_INT);
}
/// <summary>
/// True only for the seven algorithm codes that GetSignatureHashAlgorithm maps to a hash.
/// </summary>
internal override bool GetIsSignatureAlgorithm()
{
return Algorithm == 5 || Algorithm == 34 || Algorithm == 35
|| Algorithm == 60 || Algorithm == 61 || Algorithm == 86
|| Algorithm == 87;
}
internal override bool GetIsPublicKeyAlgorithm()
{
return Algorithm == 4;
}
internal override bool GetIsEncryptionAlgorithm()
{
return false;
}
/// <summary>
/// Maps each signature algorithm code to its digest code. Unlisted codes, including 4, fall back to
/// SHA-1.
/// </summary>
internal override int GetSignatureHashAlgorithm()
{
switch (Algorithm)
{
case 5:
return SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
case 34:
return SBConstants.__Global.SB_ALGORITHM_DGST_SHA224;
case 35:
return SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
case 60:
return 28943;
case 61:
return 28946;
case 86:
return 28949;
case 87:
return 28950;
default:
return SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
}
}
/// <summary>
/// The setters clone their input, so the caller's array can be changed later without affecting this
/// identifier.
/// </summary>
internal void SetP(byte[] V)
{
FP = SBUtils.__Global.CloneArray(V);
}
internal void SetQ(byte[] V)
{
FQ = SBUtils.__Global.CloneArray(V);
}
internal void SetG(byte[] V)
{
FG = SBUtils.__Global.CloneArray(V);
}
/// <summary>
/// Empty arrays make GetLength return 0, so a fresh identifier saves no domain parameters.
/// </summary>
public TElDSAAlgorithmIdentifier()
{
FAlgorithmOID = (byte[])SBConstants.__Global.SB_OID_DSA;
FAlgorithm = 4;
SBUtils.__Global.SetLength(ref FP, 0);
SBUtils.__Global.SetLength(ref FQ, 0);
SBUtils.__Global.SetLength(ref FG, 0);
}
/// <summary>
/// The arrays are released before base.Destroy runs.
/// </summary>
public override void Destroy()
{
SBUtils.__Global.ReleaseArray(ref FP);
SBUtils.__Global.ReleaseArray(ref FQ);
SBUtils.__Global.ReleaseArray(ref FG);
base.Destroy();
}
/// <summary>
/// Base state is copied before the type check. P, Q and G are cloned, so the two identifiers do not
/// share arrays afterwards.
/// </summary>
public override void Assign(SBAlgorithmIdentifier.TElAlgorithmIdentifier Source)
{
base.Assign(Source);
if (!(Source is TElDSAAlgorithmIdentifier))
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
}
FP = SBUtils.__Global.CloneArray(((Source) as TElDSAAlgorithmIdentifier).FP);
FQ = SBUtils.__Global.CloneArray(((Source) as TElDSAAlgorithmIdentifier).FQ);
FG = SBUtils.__Global.CloneArray(((Source) as TElDSAAlgorithmIdentifier).FG);
}
/// <summary>
/// The getter returns the stored array itself, not a copy.
/// </summary>
public byte[] P
{
get
{
return FP;
}
set
{
SetP(value);
}
}

public byte[] Q
{
get
{
return FQ;
}
set
{
SetQ(value);
}
}

public byte[] G
{
get
{
return FG;
}
set
{
SetG(value);
}
}
};

[System.Runtime.InteropServices.ComVisible(true)]
public class TElDHAlgorithmIdentifier : TElAlgorithmIdentifier
{
internal byte[] FP;
internal byte[] FQ;
internal byte[] FG;
/// <summary>
/// Unlike DSA, DH parameters are required: the tag must have exactly two fields, or loading fails.
/// </summary>
internal override void LoadParameters(SBASN1Tree.TElASN1ConstrainedTag Tag)
{
SBASN1Tree.TElASN1ConstrainedTag algoParams;
if (Tag.Count == 2)
{
if (!Tag.GetField(1).CheckType(0x30, true))
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
algoParams = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(1);
// At least three INTEGERs are needed, read in the order P, G, Q. Any extra children are ignored.
if (algoParams.Count < 3 || !algoParams.GetField(0).CheckType(0x02, false) || !algoParams.GetField(1).CheckType(0x02,
false) || !algoParams.GetField(2).CheckType(0x02, false))
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
FP = __Global.ReadASN1TagData((SBASN1Tree.TElASN1SimpleTag)algoParams.GetField(0));
FG = __Global.ReadASN1TagData((SBASN1Tree.TElASN1SimpleTag)algoParams.GetField(1));
FQ = __Global.ReadASN1TagData((SBASN1Tree.TElASN1SimpleTag)algoParams.GetField(2));
}
else
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
}
}
/// <summary>
/// Always appends the parameter SEQUENCE as field 1, whatever the array lengths, writing P, G, Q in
/// the same order that LoadParameters reads them.
/// </summary>
internal override void SaveParameters(SBASN1Tree.TElASN1ConstrainedTag Tag)
{
SBASN1Tree.TElASN1ConstrainedTag algoParams;
Tag.AddField(true);
algoParams = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(1);
algoParams.TagId = 0x30;
algoParams.AddField(false);
algoParams.GetField(0).TagId = 0x02;
algoParams.AddField(false);
algoParams.GetField(1).TagId = 0x02;
algoParams.AddField(false);
algoParams.GetField(2).TagId = 0x02;
__Global.WriteASN1TagData((SBASN1Tree.TElASN1SimpleTag)algoParams.GetField(0), FP);
__Global.WriteASN1TagData((SBASN1Tree.TElASN1SimpleTag)algoParams.GetField(1), FG);
__Global.WriteASN1TagData((SBASN1Tree.TElASN1SimpleTag)algoParams.GetField(2), FQ);
}
/// <summary>
/// Recognises only the DH OID.
/// </summary>
internal override bool CheckAlgorithmOID(byte[] OID)
{
return SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DH);
}
internal override bool GetIsSignatureAlgorithm()
{
return false;
}
internal override bool GetIsPublicKeyAlgorithm()
{
return true;
}
internal override bool GetIsEncryptionAlgorithm()
{
return true;
}
internal void SetP(byte[] V)
{
FP = SBUtils.__Global.CloneArray(V);
}
internal void SetQ(byte[] V)
{
FQ = SBUtils.__Global.CloneArray(V);
}
internal void SetG(byte[] V)
{
FG = SBUtils.__Global.CloneArray(V);
}
/// <summary>
/// Sets the DH OID and algorithm code 6, with empty P, Q and G.
/// </summary>
public TElDHAlgorithmIdentifier() : base()
{
FAlgorithmOID = (byte[])SBConstants.__Global.SB_OID_DH;
FAlgorithm = 6;
SBUtils.__Global.SetLength(ref FP, 0);
SBUtils.__Global.SetLength(ref FQ, 0);
SBUtils.__Global.SetLength(ref FG, 0);
}
public override void Destroy()
{
SBUtils.__Global.ReleaseArray(ref FP);
SBUtils.__Global.ReleaseArray(ref FQ);
SBUtils.__Global.ReleaseArray(ref FG);
base.Destroy();
}
/// <summary>
/// As with DSA, base state is copied first and the arrays are cloned only for a DH source.
/// </summary>
public override void Assign(SBAlgorithmIdentifier.TElAlgorithmIdentifier Source)
{
base.Assign(Source);
if (!(Source is TElDHAlgorithmIdentifier))
{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
}
FP = SBUtils.__Global.CloneArray(((Source) as TElDHAlgorithmIdentifier).FP);
FQ = SBUtils.__Global.CloneArray(((Source) as TElDHAlgorithmIdentifier).FQ);
FG = SBUtils.__Global.CloneArray(((Source) as TElDHAlgorithmIdentifier).FG);
}
/// <summary>
/// The getters return the stored arrays, while the setters store clones.
/// </summary>
public byte[] P
{
get
{
return FP;
}
set
{
SetP(value);
}
}

public byte[] Q
{
get
{
return FQ;
}
set
{
SetQ(value);
}
}

public byte[] G
{
get
{
return FG;
}
set
{
SetG(value);
}
}
};

};

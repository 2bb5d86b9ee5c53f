// Lost constants of SBASN1: identifier octets of the universal types and context tags (X.690).
// The ones SBASN1Tree and SBUtils also declare are inherited from TSBASN1TagIds, so that they are
// read as SBASN1.__Global.X but a "using static SBASN1.__Global" does not make them ambiguous with
// those units' own.
namespace SBASN1
{
  [System.Runtime.InteropServices.ComVisible(true)]
  public class TSBASN1TagIds
  {
    public const byte SB_ASN1_BOOLEAN = 0x01;
    public const byte SB_ASN1_INTEGER = 0x02;
    public const byte SB_ASN1_BITSTRING = 0x03;
    public const byte SB_ASN1_NULL = 0x05;
    public const byte SB_ASN1_OBJECT = 0x06;
    public const byte SB_ASN1_PRINTABLESTRING = 0x13;
    public const byte SB_ASN1_IA5STRING = 0x16;
    public const byte SB_ASN1_UTCTIME = 0x17;
    public const byte SB_ASN1_GENERALIZEDTIME = 0x18;
    public const byte SB_ASN1_VISIBLESTRING = 0x1A;
    public const byte SB_ASN1_SEQUENCE = 0x30;
    public const byte SB_ASN1_SET = 0x31;
    public const byte SB_ASN1_A0 = 0xA0;
    public const byte SB_ASN1_A1 = 0xA1;
  }

  public partial class __Global : TSBASN1TagIds
  {
    public const byte SB_ASN1_OCTETSTRING = 0x04;
    public const byte SB_ASN1_BIT_STRING = 0x03;
    public const byte SB_ASN1_OBJECT_IDENTIFIER = 0x06;
    public const byte SB_ASN1_CONTEXT_SPECIFIC = 0x80;

    public const byte ASN1_BOOLEAN = 0x01;
    public const byte ASN1_INTEGER = 0x02;
    public const byte ASN1_OCTETSTRING = 0x04;
    public const byte ASN1_OBJECT = 0x06;
    public const byte ASN1_SEQUENCE = 0x30;
  }
}

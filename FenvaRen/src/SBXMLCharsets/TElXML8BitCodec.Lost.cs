// Lost constructors of TElXML8BitCodec, written anew: a codec with no stream yet, in the system
// default charset or in the named one.
namespace SBXMLCharsets
{
  public partial class TElXML8BitCodec
  {
    public TElXML8BitCodec() : this((System.IO.Stream)null) {
    }

    public TElXML8BitCodec(string aEncoding) : base((System.IO.Stream)null) {
      SetCharsetName(aEncoding);
    }
  }
}

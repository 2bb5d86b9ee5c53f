/*
 * Exception for a failed conversion. Its message joins the charset description and the given text,
 * worded as decoding or encoding according to the flag.
 */
using System;
using System.Runtime.InteropServices;
using SBChSConvBase;

namespace SBChSConv {
  [ComVisible(true)]
  public class EPlConvError : Exception {
    public EPlConvError(bool Encoding, IPlCharset Charset, string ErrorMessage) : base(string.Format(!Encoding ? "{0} decoding error: {1}" : "{0} ecoding error: {1}", Charset.GetDescription(), ErrorMessage))
    {
    }
  }
}

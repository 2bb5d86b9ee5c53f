/*
 * Declares a COM-visible callback that receives the sender and a dictionary value being deleted.
 */
using System.Runtime.InteropServices;

using SBUtils;

using SBUtils = SBUtils;


namespace SBDictionary
{
  [ComVisible(true)]
  public delegate void TSBDictionaryDeleteValueEvent(object Sender, object Value);

}

using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace SBXMLPath 
{
// ************************* Pure structures and enums *************************
/// <summary>
  /// Callback type.
  /// </summary>
  [ComVisible(true)]
  public delegate void TSBXPathCustomFunctionEvent (
              object Sender, 
              string FunctionName,  
              ref ArrayList List);

} // namespace

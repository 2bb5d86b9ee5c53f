using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace SBXMLCore 
{

// ************************* Pure structures and enums **************************

  /// <summary>
  /// Callback type.
  /// </summary>
  [ComVisible(true)]
  public delegate bool TElXMLValidationFunc (char c);

} // namespace SBXMLCore

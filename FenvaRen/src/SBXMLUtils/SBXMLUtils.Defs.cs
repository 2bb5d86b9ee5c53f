using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace SBXMLUtils 
{

// ******************************* Pure structures and enums ********************

  [ComVisible(true)]
  public enum TSBXMLDateTimeFormat
  {
  /// <summary> Only use the year (example '2005')</summary>
  xdfYear = 0,
  /// <summary> Combine year + month ('2005-11')</summary>
  xdfYearMonth = 1,
  /// <summary> Combine year + month + day ('2005-11-01')</summary>
  xdfFullDate = 2,
  /// <summary> Combine date with hours and minutes ('2005-11-01T15:55')</summary>
  xdfDateHoursMinutes = 3,
  /// <summary> Combine date with seconds ('2005-11-01T15:55:30)</summary>
  xdfDateTimeWithSeconds = 4,
  /// <summary> Combine date with seconds and second fractions ('2005-11-01T15:55:30.504')</summary>
  xdfDateTimeWithSecondFraction = 5,
  /// <summary> Do combine date, hours, second and second fractions ('2005-11-01T15:55:30.504')</summary>
  xdfFullDateTime = 6
  }

}  // namespace SBXMLUtils

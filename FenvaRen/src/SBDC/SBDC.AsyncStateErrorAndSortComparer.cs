/*
 * Declares an exception type whose constructors all pass their arguments unchanged to
 * ESecureBlackboxError, and a non-generic IComparer that orders TElDCBaseMessage objects by their
 * ID strings. The exception adds no fields or behaviour of its own, so code that catches it can
 * only tell these errors apart by type. Non-generic sorting routines call the comparer's Compare
 * method on pairs of items.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using SBConstants;
using SBX509;
using SBUtils;
using Unit = SBX509;

namespace SBDC
{
  /// <summary>
  /// Message text, error codes and any inner exception are all stored and formatted by
  /// ESecureBlackboxError, so these constructors only choose which base overload runs.
  /// </summary>
  [ComVisible(true)]	
	public class EElDCAsyncStateError : ESecureBlackboxError
  {
    public EElDCAsyncStateError(String AMessage) : base(AMessage)
    {
    }
    
    public EElDCAsyncStateError(int AErrorCode, String AMessage) : base(AErrorCode, AMessage)
    {
    }
    
    public EElDCAsyncStateError(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }
    
    public EElDCAsyncStateError(int AErrorCode, String AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
    {
    }
      
    public EElDCAsyncStateError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : 
      base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    /// <summary>
    /// These overloads take a message format plus one to four string or int parameters, and the
    /// base class combines them into the final message.
    /// </summary>
    public EElDCAsyncStateError(int AErrorCode, string AMessageFormat, string Param1) :
      base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElDCAsyncStateError(int AErrorCode, string AMessageFormat, int Param1) :
      base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElDCAsyncStateError(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
      base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElDCAsyncStateError(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
      base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElDCAsyncStateError(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
      base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElDCAsyncStateError(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
      base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElDCAsyncStateError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
      base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElDCAsyncStateError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
      base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElDCAsyncStateError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) :
      base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    /// <summary>
    /// Overloads from here on also carry ASupplErrorCode, a supplementary code that is passed to
    /// the base alongside the main error code.
    /// </summary>
    public EElDCAsyncStateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
      base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElDCAsyncStateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
      base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElDCAsyncStateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) :
      base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElDCAsyncStateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) :
      base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElDCAsyncStateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) :
      base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
  }

  /// <summary>
  /// Passing this comparer to a sort orders messages by ID and ignores their contents.
  /// </summary>
  [ComVisible(true)]
  public class TElDCSigMessageSortComparer : System.Collections.IComparer
  {

    /// <summary>
    /// Both items must be non-null TElDCBaseMessage instances, because the as cast yields null for
    /// anything else and reading ID on null throws NullReferenceException.
    /// </summary>
    public int Compare(object Item1, object Item2)
    {
      // The sign of the result comes straight from CompareStr on the two IDs.
      return SBUtils.__Global.CompareStr((Item1 as TElDCBaseMessage).ID, (Item2 as TElDCBaseMessage).ID);
    }
  }
  
  }

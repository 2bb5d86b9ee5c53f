/*
 * Holds the shared settings of the DC encoding unit and the base class for encodings. A
 * process-wide static slot keeps the default encoding, which can be set and read without checks.
 * Two helpers write booleans as text through SBConstants.BooleanStrings and parse them back.
 * TElDCEncoding's Encode and Decode throw until a derived class overrides them.
 */
using SBStrUtils;
using SBUtils;
using System.IO;

using System.Runtime.InteropServices;	
namespace SBDCEnc
{
////////////////////////////////////////////////////////////////////////////////
//  Unit
////////////////////////////////////////////////////////////////////////////////
[ComVisible(true)]
public class __Global
{
    
    
    
    internal const string SNotImplementedUseDerivedClasses = "Method not implemented. Use derived classes.";
    internal const string SBadBooleanValue = "Bad boolean value";
    internal const string SRequiredNodeNotFound = "Required node not found";
    internal const string SEncodingObjectNotFound = "Encoding object not found";


  /// <summary>
  /// Null until SetDefaultDCEncoding is called; the setter replaces the reference without freeing
  /// the previous one.
  /// </summary>
  internal static TElDCEncoding G_DCDefaultEncoding = null;

	
  public static void  SetDefaultDCEncoding(TElDCEncoding Value)
  {
	G_DCDefaultEncoding = Value;
  }


  public static TElDCEncoding GetDefaultDCEncoding()
  {
	return G_DCDefaultEncoding;
  }


  internal static string BooleanToStr(bool V)
  {
    // Index 1 is used for true and index 0 for false.
    return SBConstants.__Global.BooleanStrings[V ? 1 : 0];
  }


  /// <summary>
  /// Lowercases the input first, so TRUE parses as true; anything other than true or false, such as
  /// yes, throws EElDCEncodingError.
  /// </summary>
  internal static bool StrToBoolean(string S)
  {
    string vValue = SBStrUtils.__Global.LowerCase(S);
    if (vValue == "true")
      return true;
    else if (vValue == "false")
      return false;
    else
      throw new EElDCEncodingError(SBadBooleanValue);
  }
}


/// <summary>
/// Adds nothing and exposes the same static members under the name Unit.
/// </summary>
[ComVisible(true)]
public class Unit
	: __Global
{
}
	

////////////////////////////////////////////////////////////////////////////////
//  TElDCEncoding
////////////////////////////////////////////////////////////////////////////////
[ComVisible(true)]
public class TElDCEncoding
	: TSBDisposableBase
{
    
    public virtual void Encode(TElDCNode Root, Stream Stream)
    {
        throw new EElDCEncodingError(__Global.SNotImplementedUseDerivedClasses);
    }


    public virtual void Decode(TElDCNode Root, Stream Stream, int Count)
    {
        throw new EElDCEncodingError(__Global.SNotImplementedUseDerivedClasses);
    }


    public virtual string GetName()
    {
        return "Base";
    }


    public virtual string GetDescription()
    {
        return "A prototype class for all DC encodings. Please do not use this class explicitly, use descendant classes instead.";
    }


    public TElDCEncoding()
        :base()
    {
    }
}

}

/*
 * Processing units derived from TElSwSBaseProcessingUnit each pop values from a shared ArrayList
 * stack through __Global helpers, check them or copy them into the license record that
 * SwSGetLicense returns, and hand back a jump number. Checks that fail OR a distinct bit into
 * FValidationFailures, so failures from several units add up, and return 55. Some units only store
 * fields, some throw EElLicenseError, and one decrypts the popped input and pushes the result back
 * onto the stack. The pops in each unit must match the order in which the values were pushed. Each
 * unit has a nested MetaClass singleton that reports its type and builds new instances.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

using SBConstants;
using SBCRC;
using SBUtils;

namespace SBUtils
{
/// <summary>
/// Pops one integer and checks it against 34876 XORed with the global G_SwSID.
/// </summary>
internal class SB_SWS_C_BD5D8394 : TElSwSBaseProcessingUnit
{
  public override Int32 Process(
    ArrayList Stack)
  {
    Int32 Result;
    long I;

    // Exactly one value is taken from the stack, whichever branch runs.
    I = __Global.SwSPopInteger(Stack);
    // The value must equal the XORed constant and be non-negative. If it does not, bit 2 is set on
    // the shared license record and 55 is returned instead of 15.
    if (I != (long)(34876u ^ __Global.G_SwSID) || I < 0)
    {
      Result = /* OP_JUMP */ 55;
      __Global.SwSGetLicense().FValidationFailures |= 2;
    }
    else
    {
      Result = /* OP_JUMP */ 15;
    }

    return Result;
  }

  /// <summary>
  /// Returns the shared MetaClass singleton rather than a new object, so every instance of this
  /// unit reports the same metaclass.
  /// </summary>
  public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
  {
    return SB_SWS_C_BD5D8394.MetaClass.fInstance;
  }

  new public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
  {
    public MetaClass()
    {
    }

    new public static SB_SWS_C_BD5D8394.MetaClass Instance { get {
      return fInstance; }}

    public override Type ActualType { get {
      return typeof(SB_SWS_C_BD5D8394); }}

    internal readonly static SB_SWS_C_BD5D8394.MetaClass fInstance;

    /// <summary>
    /// The static constructor creates fInstance once, before Instance or GetMetaClass can read it,
    /// so neither returns null.
    /// </summary>
    static MetaClass()
    {
      fInstance = new SB_SWS_C_BD5D8394.MetaClass();
    }

    /// <summary>
    /// Each call builds a separate unit with no state of its own; shared data lives only on the
    /// stack and in the license record.
    /// </summary>
    public override object @new()
    {
      return new SB_SWS_C_BD5D8394();
    }
  }

}

/// <summary>
/// Reads four value pairs that narrow the use window and the build window of the license record, or
/// check a fixed integer when a pair carries no timestamp.
/// </summary>
internal class SB_SWS_C_CAE4E622 : TElSwSBaseProcessingUnit
{
  public override Int32 Process(
    ArrayList Stack)
  {
    Int32 Result;
    long/* of Int32 */ I;
    TElSwSLicenseInformation Dest;
    Byte[] S = null;
    Int32 FSwSI0 = 0;
    DateTime FSwSD1 = default(DateTime);

    // Starts at the success jump 56; any failed integer check below overwrites it with 55, and the
    // later pairs are still popped and processed.
    Result = /* OP_JUMP */ 56;
    Dest = __Global.SwSGetLicense();
    // Each pair pops an integer first and then a byte array. An empty array means the integer is
    // checked instead, and a non-empty array is decoded as a timestamp and the integer is ignored.
    I = __Global.SwSPopInteger(Stack);
    S = __Global.SwSPopByteArray(Stack);
    if (StringUtils.ByteArrayLength(S) == 0)
    {
      FSwSI0 = (Int32)(I);
      if (FSwSI0 != (Int32)(12079u ^ __Global.G_SwSID) || FSwSI0 < 0)
      {
        Result = /* OP_JUMP */ 55;
        Dest.FValidationFailures |= 4;
      }
    }
    else
    {
      FSwSD1 = __Global.SwSDecodeTimestamp(S);
      // A start time only moves later: it is replaced when unset or when the stored value is
      // before the new one. If stored times of day 1 and day 3 meet a decoded day 2, a start of
      // day 1 becomes day 2 and a start of day 3 stays.
      if (__Global.IsEmptyDateTime(Dest.FUseFromTime) || __Global.DateTimeBefore(Dest.FUseFromTime, FSwSD1))
        Dest.FUseFromTime = FSwSD1;
    }
    I = __Global.SwSPopInteger(Stack);
    S = __Global.SwSPopByteArray(Stack);
    if (StringUtils.ByteArrayLength(S) == 0)
    {
      FSwSI0 = (Int32)(I);
      if (FSwSI0 != (Int32)(35228u ^ __Global.G_SwSID) || FSwSI0 < 0)
      {
        Result = /* OP_JUMP */ 55;
        Dest.FValidationFailures |= 4;
      }
    }
    else
    {
      FSwSD1 = __Global.SwSDecodeTimestamp(S);
      // An end time only moves earlier, the reverse of the start rule, so repeated runs can only
      // shrink the window.
      if (__Global.IsEmptyDateTime(Dest.FUseToTime) || __Global.DateTimeAfter(Dest.FUseToTime, FSwSD1))
        Dest.FUseToTime = FSwSD1;
    }
    I = __Global.SwSPopInteger(Stack);
    S = __Global.SwSPopByteArray(Stack);
    if (StringUtils.ByteArrayLength(S) == 0)
    {
      FSwSI0 = (Int32)(I);
      if (FSwSI0 != (Int32)(12318u ^ __Global.G_SwSID) || FSwSI0 < 0)
      {
        Result = /* OP_JUMP */ 55;
        // The build-window pairs report failure with bit 8, where the use-window pairs use bit 4.
        Dest.FValidationFailures |= 8;
      }
    }
    else
    {
      FSwSD1 = __Global.SwSDecodeTimestamp(S);
      if (__Global.IsEmptyDateTime(Dest.FBuiltFromTime) || __Global.DateTimeBefore(Dest.FBuiltFromTime, FSwSD1))
        Dest.FBuiltFromTime = FSwSD1;
    }
    I = __Global.SwSPopInteger(Stack);
    S = __Global.SwSPopByteArray(Stack);
    if (StringUtils.ByteArrayLength(S) == 0)
    {
      FSwSI0 = (Int32)(I);
      if (FSwSI0 != (Int32)(55578u ^ __Global.G_SwSID) || FSwSI0 < 0)
      {
        Result = /* OP_JUMP */ 55;
        Dest.FValidationFailures |= 8;
      }
    }
    else
    {
      FSwSD1 = __Global.SwSDecodeTimestamp(S);
      if (__Global.IsEmptyDateTime(Dest.FBuiltToTime) || __Global.DateTimeAfter(Dest.FBuiltToTime, FSwSD1))
        Dest.FBuiltToTime = FSwSD1;
    }

    return Result;
  }

  public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
  {
    return SB_SWS_C_CAE4E622.MetaClass.fInstance;
  }

  new public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
  {
    public MetaClass()
    {
    }

    new public static SB_SWS_C_CAE4E622.MetaClass Instance { get {
      return fInstance; }}

    public override Type ActualType { get {
      return typeof(SB_SWS_C_CAE4E622); }}

    internal readonly static SB_SWS_C_CAE4E622.MetaClass fInstance;

    static MetaClass()
    {
      fInstance = new SB_SWS_C_CAE4E622.MetaClass();
    }

    public override object @new()
    {
      return new SB_SWS_C_CAE4E622();
    }
  }

}

/// <summary>
/// Same single-integer check as the first unit, against 35617 XOR G_SwSID. A mismatch sets bit 4
/// and returns 55; a match returns 10.
/// </summary>
internal class SB_SWS_C_2D2B333F : TElSwSBaseProcessingUnit
{
  public override Int32 Process(
    ArrayList Stack)
  {
    Int32 Result;
    long I;

    I = __Global.SwSPopInteger(Stack);
    if (I != (long)(35617u ^ __Global.G_SwSID) || I < 0)
    {
      Result = /* OP_JUMP */ 55;
      __Global.SwSGetLicense().FValidationFailures |= 4;
    }
    else
    {
      Result = /* OP_JUMP */ 10;
    }

    return Result;
  }

  public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
  {
    return SB_SWS_C_2D2B333F.MetaClass.fInstance;
  }

  new public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
  {
    public MetaClass()
    {
    }

    new public static SB_SWS_C_2D2B333F.MetaClass Instance { get {
      return fInstance; }}

    public override Type ActualType { get {
      return typeof(SB_SWS_C_2D2B333F); }}

    internal readonly static SB_SWS_C_2D2B333F.MetaClass fInstance;

    static MetaClass()
    {
      fInstance = new SB_SWS_C_2D2B333F.MetaClass();
    }

    public override object @new()
    {
      return new SB_SWS_C_2D2B333F();
    }
  }

}

/// <summary>
/// Builds the sets of included and excluded version numbers on the license record from ranges and
/// single values popped from the stack.
/// </summary>
internal class SB_SWS_C_F1B44159 : TElSwSBaseProcessingUnit
{
  public override Int32 Process(
    ArrayList Stack)
  {
    TElSwSLicenseInformation Dest;
    TElIntegerArray FSwSO1 = null;
    object FSwSO2 = null;
    Int32 FSwSI0 = 0;
    Int32 FSwSI1 = 0;
    Int32 FSwSI2 = 0;
    Int32 FN = 0;
    Int32 FR = 0;

    Dest = __Global.SwSGetLicense();
    try
    {
      // Scratch list that gathers included numbers without duplicates before they are filtered
      // into the license record; the finally block releases it even if a pop throws.
      FSwSO1 = new TElIntegerArray();
      // The first pop is the number of ranges; a count of zero or below skips the range loop.
      FSwSI0 = (Int32)(__Global.SwSPopInteger(Stack));
      while (FSwSI0 > 0)
      {
        FSwSI1 = (Int32)(__Global.SwSPopInteger(Stack));
        // A low bound of zero or less becomes 1, and a high bound of zero or less becomes 127. A
        // range popped as 0 and 5 therefore adds 1 through 5.
        if (FSwSI1 <= 0)
          FSwSI1 = 1;
        FSwSI2 = (Int32)(__Global.SwSPopInteger(Stack));
        if (FSwSI2 <= 0)
          FSwSI2 = 127;
        FR = FSwSI2;
        FN = FSwSI1;
        // The loop runs FN up to the original high bound inclusive, because FR is raised by one
        // and the loop stops on equality. A low bound above the high bound adds nothing.
        if (FN <= FR)
          for (FR += 1; FN != FR; FN++)
            if (FSwSO1.FirstIndexOf(FN) < 0)
              FSwSO1.Add(FN);
        FSwSI0--;
      }
      // Both counts are popped before any single value: first the included count, then the
      // excluded count.
      FSwSI0 = (Int32)(__Global.SwSPopInteger(Stack));
      FSwSI1 = (Int32)(__Global.SwSPopInteger(Stack));
      // Only count minus one values are popped. A count of 3 gives FR 1 and pops two values, and a
      // count of 0 or 1 pops none.
      FR = FSwSI0 - 2;
      FSwSI2 = 0;
      if (FSwSI2 <= FR)
        for (FR += 1; FSwSI2 != FR; FSwSI2++)
        {
          FN = (Int32)(__Global.SwSPopInteger(Stack));
          if (FSwSO1.FirstIndexOf(FN) < 0)
            FSwSO1.Add(FN);
        }
      FR = FSwSO1.Count - 1;
      FSwSI2 = 0;
      // Only values from 1 to 127 reach FIncludedVersions, and a value already there is not added
      // twice, so range and single values out of bounds are dropped.
      if (FSwSI2 <= FR)
        for (FR += 1; FSwSI2 != FR; FSwSI2++)
          if (FSwSO1[FSwSI2] >= 1 && FSwSO1[FSwSI2] <= 127 && Dest.FIncludedVersions.FirstIndexOf(FSwSO1[FSwSI2]) < 0)
            Dest.FIncludedVersions.Add(FSwSO1[FSwSI2]);
      // Excluded values are popped after all included ones, again count minus one of them, and are
      // filtered to 1..127 without duplicates.
      FR = FSwSI1 - 2;
      FSwSI2 = 0;
      if (FSwSI2 <= FR)
        for (FR += 1; FSwSI2 != FR; FSwSI2++)
        {
          FN = (Int32)(__Global.SwSPopInteger(Stack));
          if (FN >= 1 && FN <= 127 && Dest.FExcludedVersions.FirstIndexOf(FN) < 0)
            Dest.FExcludedVersions.Add(FN);
        }
    }
    finally
    {
      // FreeAndNil takes an object by reference, so the list goes through the object variable and
      // is cast back.
      FSwSO2 = FSwSO1;
      __Global.FreeAndNil(ref FSwSO2);
      FSwSO1 = (TElIntegerArray)FSwSO2;
    }

    // Always returns 40; this unit sets no failure bit.
    return /* OP_JUMP */ 40;
  }

  public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
  {
    return SB_SWS_C_F1B44159.MetaClass.fInstance;
  }

  new public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
  {
    public MetaClass()
    {
    }

    new public static SB_SWS_C_F1B44159.MetaClass Instance { get {
      return fInstance; }}

    public override Type ActualType { get {
      return typeof(SB_SWS_C_F1B44159); }}

    internal readonly static SB_SWS_C_F1B44159.MetaClass fInstance;

    static MetaClass()
    {
      fInstance = new SB_SWS_C_F1B44159.MetaClass();
    }

    public override object @new()
    {
      return new SB_SWS_C_F1B44159();
    }
  }

}

/// <summary>
/// Single-integer check against 586 XOR G_SwSID. A mismatch sets bit 16 and returns 55; a match
/// returns 2.
/// </summary>
internal class SB_SWS_C_231D8775 : TElSwSBaseProcessingUnit
{
  public override Int32 Process(
    ArrayList Stack)
  {
    Int32 Result;
    long I;

    I = __Global.SwSPopInteger(Stack);
    if (I != (long)(586u ^ __Global.G_SwSID) || I < 0)
    {
      Result = /* OP_JUMP */ 55;
      __Global.SwSGetLicense().FValidationFailures |= 16;
    }
    else
    {
      Result = /* OP_JUMP */ 2;
    }

    return Result;
  }

  public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
  {
    return SB_SWS_C_231D8775.MetaClass.fInstance;
  }

  new public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
  {
    public MetaClass()
    {
    }

    new public static SB_SWS_C_231D8775.MetaClass Instance { get {
      return fInstance; }}

    public override Type ActualType { get {
      return typeof(SB_SWS_C_231D8775); }}

    internal readonly static SB_SWS_C_231D8775.MetaClass fInstance;

    static MetaClass()
    {
      fInstance = new SB_SWS_C_231D8775.MetaClass();
    }

    public override object @new()
    {
      return new SB_SWS_C_231D8775();
    }
  }

}

/// <summary>
/// Copies the licensee name and the serial number from the stack into the license record without
/// checking them.
/// </summary>
internal class SB_SWS_C_351F1BEA : TElSwSBaseProcessingUnit
{
  public override Int32 Process(
    ArrayList Stack)
  {
    TElSwSLicenseInformation Dest;

    Dest = __Global.SwSGetLicense();
    // The licensee bytes are on top and are turned from UTF-8 into a string; the serial number
    // below them is kept as raw bytes.
    Dest.FLicensee = SBStrUtils.__Global.UTF8ToStr(__Global.SwSPopByteArray(Stack));
    Dest.FSerialNumber = __Global.SwSPopByteArray(Stack);

    // Always returns 22.
    return /* OP_JUMP */ 22;
  }

  public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
  {
    return SB_SWS_C_351F1BEA.MetaClass.fInstance;
  }

  new public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
  {
    public MetaClass()
    {
    }

    new public static SB_SWS_C_351F1BEA.MetaClass Instance { get {
      return fInstance; }}

    public override Type ActualType { get {
      return typeof(SB_SWS_C_351F1BEA); }}

    internal readonly static SB_SWS_C_351F1BEA.MetaClass fInstance;

    static MetaClass()
    {
      fInstance = new SB_SWS_C_351F1BEA.MetaClass();
    }

    public override object @new()
    {
      return new SB_SWS_C_351F1BEA();
    }
  }

}

/// <summary>
/// Single-integer check against 33286 XOR G_SwSID. A mismatch sets bit 32 and returns 55; a match
/// returns 61.
/// </summary>
internal class SB_SWS_C_1B75FB73 : TElSwSBaseProcessingUnit
{
  public override Int32 Process(
    ArrayList Stack)
  {
    Int32 Result;
    long I;

    I = __Global.SwSPopInteger(Stack);
    if (I != (long)(33286u ^ __Global.G_SwSID) || I < 0)
    {
      Result = /* OP_JUMP */ 55;
      __Global.SwSGetLicense().FValidationFailures |= 32;
    }
    else
    {
      Result = /* OP_JUMP */ 61;
    }

    return Result;
  }

  public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
  {
    return SB_SWS_C_1B75FB73.MetaClass.fInstance;
  }

  new public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
  {
    public MetaClass()
    {
    }

    new public static SB_SWS_C_1B75FB73.MetaClass Instance { get {
      return fInstance; }}

    public override Type ActualType { get {
      return typeof(SB_SWS_C_1B75FB73); }}

    internal readonly static SB_SWS_C_1B75FB73.MetaClass fInstance;

    static MetaClass()
    {
      fInstance = new SB_SWS_C_1B75FB73.MetaClass();
    }

    public override object @new()
    {
      return new SB_SWS_C_1B75FB73();
    }
  }

}

/// <summary>
/// Stores the creation timestamp, the magic bytes and the key version from the stack, in that pop
/// order, and always returns 49.
/// </summary>
internal class SB_SWS_C_03858224 : TElSwSBaseProcessingUnit
{
  public override Int32 Process(
    ArrayList Stack)
  {
    TElSwSLicenseInformation Dest;

    Dest = __Global.SwSGetLicense();
    Dest.FCreated = __Global.SwSDecodeTimestamp(__Global.SwSPopByteArray(Stack));
    Dest.FMagic = __Global.SwSPopByteArray(Stack);
    // The popped integer is cast down to Int32 for FKeyVersion.
    Dest.FKeyVersion = (Int32)(__Global.SwSPopInteger(Stack));

    return /* OP_JUMP */ 49;
  }

  public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
  {
    return SB_SWS_C_03858224.MetaClass.fInstance;
  }

  new public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
  {
    public MetaClass()
    {
    }

    new public static SB_SWS_C_03858224.MetaClass Instance { get {
      return fInstance; }}

    public override Type ActualType { get {
      return typeof(SB_SWS_C_03858224); }}

    internal readonly static SB_SWS_C_03858224.MetaClass fInstance;

    static MetaClass()
    {
      fInstance = new SB_SWS_C_03858224.MetaClass();
    }

    public override object @new()
    {
      return new SB_SWS_C_03858224();
    }
  }

}

/// <summary>
/// Requires a popped integer of zero, then records a second popped value next to the current tick
/// count.
/// </summary>
internal class SB_SWS_C_A62F3830 : TElSwSBaseProcessingUnit
{
  public override Int32 Process(
    ArrayList Stack)
  {
    Int32 Result;
    TElSwSLicenseInformation Dest;

    Dest = __Global.SwSGetLicense();
    // Any value other than zero sets bit 64 and returns 55; zero returns 23.
    if (__Global.SwSPopInteger(Stack) != 0)
    {
      Result = /* OP_JUMP */ 55;
      Dest.FValidationFailures |= 64;
    }
    else
    {
      Result = /* OP_JUMP */ 23;
    }
    // Runs on both branches, so the second value is always popped and FT1 and FT2 are always
    // overwritten.
    Dest.FT1 = __Global.SwSPopInteger(Stack);
    // FT2 receives the current tick count, widened to long, at the moment this unit runs.
    Dest.FT2 = ((long)(__Global.GetTickCount()));

    return Result;
  }

  public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
  {
    return SB_SWS_C_A62F3830.MetaClass.fInstance;
  }

  new public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
  {
    public MetaClass()
    {
    }

    new public static SB_SWS_C_A62F3830.MetaClass Instance { get {
      return fInstance; }}

    public override Type ActualType { get {
      return typeof(SB_SWS_C_A62F3830); }}

    internal readonly static SB_SWS_C_A62F3830.MetaClass fInstance;

    static MetaClass()
    {
      fInstance = new SB_SWS_C_A62F3830.MetaClass();
    }

    public override object @new()
    {
      return new SB_SWS_C_A62F3830();
    }
  }

}

/// <summary>
/// Never returns: any call throws EElLicenseError with the version message, ending processing
/// through the exception.
/// </summary>
internal class SB_SWS_C_7F20688D : TElSwSBaseProcessingUnit
{
  public override Int32 Process(
    ArrayList Stack)
  {
    throw new EElLicenseError("The provided license key cannot be used with current version of the product. Please contact support to get a new key.");
  }

  public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
  {
    return SB_SWS_C_7F20688D.MetaClass.fInstance;
  }

  new public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
  {
    public MetaClass()
    {
    }

    new public static SB_SWS_C_7F20688D.MetaClass Instance { get {
      return fInstance; }}

    public override Type ActualType { get {
      return typeof(SB_SWS_C_7F20688D); }}

    internal readonly static SB_SWS_C_7F20688D.MetaClass fInstance;

    static MetaClass()
    {
      fInstance = new SB_SWS_C_7F20688D.MetaClass();
    }

    public override object @new()
    {
      return new SB_SWS_C_7F20688D();
    }
  }

}

/// <summary>
/// Never returns: any call throws EElLicenseError with the edition message.
/// </summary>
internal class SB_SWS_C_FF7FE12D : TElSwSBaseProcessingUnit
{
  public override Int32 Process(
    ArrayList Stack)
  {
    throw new EElLicenseError("The provided license key cannot be used with current edition of the product. Please contact support to get a new key.");
  }

  public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
  {
    return SB_SWS_C_FF7FE12D.MetaClass.fInstance;
  }

  new public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
  {
    public MetaClass()
    {
    }

    new public static SB_SWS_C_FF7FE12D.MetaClass Instance { get {
      return fInstance; }}

    public override Type ActualType { get {
      return typeof(SB_SWS_C_FF7FE12D); }}

    internal readonly static SB_SWS_C_FF7FE12D.MetaClass fInstance;

    static MetaClass()
    {
      fInstance = new SB_SWS_C_FF7FE12D.MetaClass();
    }

    public override object @new()
    {
      return new SB_SWS_C_FF7FE12D();
    }
  }

}


/// <summary>
/// Never returns: any call throws EElLicenseError with the validity-period message.
/// </summary>
internal class SB_SWS_C_F6730374 : TElSwSBaseProcessingUnit
{
  public override Int32 Process(
    ArrayList Stack)
  {
    throw new EElLicenseError("The provided license key has expired or is not yet valid for use with the current version of the product. Please contact support to get a new key.");
  }

  public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
  {
    return SB_SWS_C_F6730374.MetaClass.fInstance;
  }

  new public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
  {
    public MetaClass()
    {
    }

    new public static SB_SWS_C_F6730374.MetaClass Instance { get {
      return fInstance; }}

    public override Type ActualType { get {
      return typeof(SB_SWS_C_F6730374); }}

    internal readonly static SB_SWS_C_F6730374.MetaClass fInstance;

    static MetaClass()
    {
      fInstance = new SB_SWS_C_F6730374.MetaClass();
    }

    public override object @new()
    {
      return new SB_SWS_C_F6730374();
    }
  }

}


/// <summary>
/// Never returns: any call throws EElLicenseError with the executable-name message.
/// </summary>
internal class SB_SWS_C_DA8336E2 : TElSwSBaseProcessingUnit
{
  public override Int32 Process(
    ArrayList Stack)
  {
    throw new EElLicenseError("The provided license key is not valid for use with the executable name of the current process");
  }

  public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
  {
    return SB_SWS_C_DA8336E2.MetaClass.fInstance;
  }

  new public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
  {
    public MetaClass()
    {
    }

    new public static SB_SWS_C_DA8336E2.MetaClass Instance { get {
      return fInstance; }}

    public override Type ActualType { get {
      return typeof(SB_SWS_C_DA8336E2); }}

    internal readonly static SB_SWS_C_DA8336E2.MetaClass fInstance;

    static MetaClass()
    {
      fInstance = new SB_SWS_C_DA8336E2.MetaClass();
    }

    public override object @new()
    {
      return new SB_SWS_C_DA8336E2();
    }
  }

}


/// <summary>
/// Returns -1 without touching the stack or the license record.
/// </summary>
internal class SB_SWS_C_992AC45C : TElSwSBaseProcessingUnit
{
  public override Int32 Process(
    ArrayList Stack)
  {
    return -1;
  }

  public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
  {
    return SB_SWS_C_992AC45C.MetaClass.fInstance;
  }

  new public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
  {
    public MetaClass()
    {
    }

    new public static SB_SWS_C_992AC45C.MetaClass Instance { get {
      return fInstance; }}

    public override Type ActualType { get {
      return typeof(SB_SWS_C_992AC45C); }}

    internal readonly static SB_SWS_C_992AC45C.MetaClass fInstance;

    static MetaClass()
    {
      fInstance = new SB_SWS_C_992AC45C.MetaClass();
    }

    public override object @new()
    {
      return new SB_SWS_C_992AC45C();
    }
  }

}

/// <summary>
/// Checks the length of a popped input and decrypts it with key material unpacked from embedded
/// data, then pushes the result back onto the stack.
/// </summary>
internal class SB_SWS_C_85F4C6CB : TElSwSBaseProcessingUnit
{
  public override Int32 Process(
    ArrayList Stack)
  {
    Byte[] S = null;
    Byte[] N = null;
    Byte[] N1 = null;
    Byte[] E1 = null;
    Int32 E1Len = 0;
    Int32 FSwSI0 = 0;

    Int32 Result;
    Int32 L;
    Byte[] K = null;
    Byte[] Input = null;

    Int32 DataLen = 0;
    SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory CF = null;
    SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto C = null;
    SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey Key = null;
    object Obj = null;

    // The declared length is popped before the data. If they differ, 93 is returned at once,
    // nothing is pushed, and no decryption is tried.
    DataLen = (Int32)(__Global.SwSPopInteger(Stack));
    Input = __Global.SwSPopByteArray(Stack);
    if (!(StringUtils.ByteArrayLength(Input) == DataLen))
    {
      Result = /* OP_JUMP */ 93;
      return Result;
    }
    try
    {
      // Embedded Base64 data; it is decrypted below to get the bytes that DecodePublicKey reads.
      K = SBEncoding.__Global.Base64DecodeArray(
           "wtj+FfsB4SjDkUPHDUARJ7iNwayw+mF0prBO27Sr5wBfNoarA3R2VQ8vLyQqzh/6lUd"
          +"rYjFwGobWax5/W9gdabHjjDuJ4pVecjTTyjoFBfu+jsTj+I9SEkCgnnVn+XqtkSAyZs"
          +"rUv5Tu678IS+ad6wxGIAvsdeniabzB7KwA5rX/f/ozGisQBKo9aNEuDcqmOJJwmELcR"
          +"w9TUWrrJ1Cp++aW8zQj3s+6I0LanFsam/LM4sVj+7bJdy7rOQHLkENESpjYX8nP6Gic"
          +"CmYm9YD1GUA+osW5S4QP+GSgfnGksmBoWsYcfMqGknQiVd/ExfBjcrBTsLVM1Ycj9or"
          +"tHpTaaDhsipxEIWBTOMCg1PCnlBlgKT0NVc78KIiIiCKEBp3tV/Jk0jj9");
      CF = new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory();
      try
      {
        // The symmetric engine is created from the factory with algorithm identifier 28677 in CFB8
        // mode.
        C = CF.CreateInstance(28677, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCFB8);
        try
        {
          Key = new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey(
            SBCryptoProvBuiltIn.__Global.BuiltInCryptoProvider());
          try
          {
            // The 32 decoded bytes are split in order: the first 16 become the key and the last 16
            // the IV.
            byte[] encKey = SBEncoding.__Global.Base16DecodeString("A8313B84FFE023941B40A701C3385E706189F9207A1818FE2B37606F01649B44");
            byte[] keyBytes = new byte[16];
            byte[] ivBytes = new byte[16];
            Buffer.BlockCopy(encKey, 0, keyBytes, 0, 16);
            Buffer.BlockCopy(encKey, 16, ivBytes, 0, 16);

            Key.Value = keyBytes;
            Key.IV = ivBytes;
            C.KeyMaterial = Key;
            L = 0;
            // Two-pass call: the first runs with S empty and L zero, and the L it returns sizes S
            // before the second call writes into it.
            C.Decrypt(K, 0, StringUtils.ByteArrayLength(K), ref S, 0, ref L);
            __Global.SetLength(ref S, L);
            C.Decrypt(K, 0, StringUtils.ByteArrayLength(K), ref S, 0, ref L);
            __Global.SetLength(ref S, L);
          }
          finally
          {
            // Key, engine and factory are freed in reverse order of creation by nested finally
            // blocks, each passing through Obj because FreeAndNil takes an object by reference.
            Obj = Key;
            __Global.FreeAndNil(ref Obj);
            Key = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey)Obj;
          }
        }
        finally
        {
          Obj = C;
          __Global.FreeAndNil(ref Obj);
          C = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto)Obj;
        }
      }
      finally
      {
        Obj = CF;
        __Global.FreeAndNil(ref Obj);
        CF = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory)Obj;
      }

      FSwSI0 = 0;
      // DecodePublicKey is also called twice: the first pass fills the lengths FSwSI0 and E1Len, N
      // and N1 are resized to them, and the second pass fills the arrays.
      SBRSA.__Global.DecodePublicKey(S, ref N, ref FSwSI0, ref N1, ref E1Len, ref E1, false);
      __Global.SetLength(ref N, FSwSI0);
      __Global.SetLength(ref N1, E1Len);
      SBRSA.__Global.DecodePublicKey(S, ref N, ref FSwSI0, ref N1, ref E1Len, ref E1, false);
      __Global.SetLength(ref N, FSwSI0);
      __Global.SetLength(ref N1, E1Len);
      // S and FSwSI0 are reset so the RSA step can reuse them as its output buffer and length.
      FSwSI0 = 0;
      __Global.SetLength(ref S, 0);
      // First RSA pass, used only to get the output length that sizes S; its return value is
      // ignored.
      SBRSA.__Global.
        Decrypt(Input, N, N1, ref S, ref FSwSI0, (SBRSA.TElRSAAntiTimingParams)null);
      __Global.SetLength(ref S, FSwSI0);
      // Only the second call decides the jump: 38 when it reports success, 3 when it does not.
      if (SBRSA.__Global.Decrypt(Input, N, N1, ref S, ref FSwSI0, (SBRSA.TElRSAAntiTimingParams)null))
      {
        __Global.SetLength(ref S, FSwSI0);
        Result = /* OP_JUMP */ 38;
      }
      else
      {
        Result = /* OP_JUMP */ 3;
      }
      // S is pushed in both cases, so later units find a value on the stack whether or not the RSA
      // step succeeded.
      __Global.SwSPushByteArray(Stack, S);
    }
    catch  (Exception)
    {
      Result = /* OP_JUMP */ 43;
    }

    return Result;
  }

  /// <summary>
  /// Returns the shared metaclass singleton for this unit.
  /// </summary>
  public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
  {
    return SB_SWS_C_85F4C6CB.MetaClass.fInstance;
  }

  new public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
  {
    public MetaClass()
    {
    }

    new public static SB_SWS_C_85F4C6CB.MetaClass Instance { get {
      return fInstance; }}

    public override Type ActualType { get {
      return typeof(SB_SWS_C_85F4C6CB); }}

    internal readonly static SB_SWS_C_85F4C6CB.MetaClass fInstance;

    static MetaClass()
    {
      fInstance = new SB_SWS_C_85F4C6CB.MetaClass();
    }

    /// <summary>
    /// Creates a fresh unit; like the others it holds no fields, so instances are interchangeable.
    /// </summary>
    public override object @new()
    {
      return new SB_SWS_C_85F4C6CB();
    }
  }

}

}

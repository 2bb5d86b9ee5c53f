/*
 * Holds a timestamp's info: nonce, serial number, time, accuracy in seconds, milliseconds and
 * microseconds, and a TSA name. The accuracy and the name each have a separate Set flag. The
 * constructor fills the nonce with random bytes, Assign copies another instance, Reset clears the
 * values, and Destroy frees the owned name object and the arrays. The nested MetaClass provides
 * one shared factory that creates new instances.
 */
using System.Runtime.InteropServices;
using System;
using System.ComponentModel;
using SBUtils;
using SBConstants;
using SBRandom;
using SBX509;
using SBASN1Tree;
using SBX509Ext;
namespace SBTSPCommon
{
[ToolboxItem(false)]
[ComVisible(true)]
public class TElTSPInfo : TSBDisposableBase
{
    /// <summary>
    /// Arrays are cloned when set through SetNonce, SetSerialNumber or Assign. The property
    /// getters, however, return the stored arrays themselves, so a caller that edits a returned
    /// array changes this object.
    /// </summary>
    protected internal byte[] FNonce;
    protected internal byte[] FSerialNumber;
    protected internal DateTime FTime;
    /// <summary>
    /// Neither the accuracy setters nor edits to FTSAName change FAccuracySet or FTSANameSet.
    /// Callers must set these flags themselves to mark those values as present.
    /// </summary>
    protected internal Boolean FAccuracySet;
    protected internal Int32 FAccuracySec;
    protected internal Int32 FAccuracyMilli;
    protected internal Int32 FAccuracyMicro;
    protected internal TElGeneralName FTSAName;
    protected internal Boolean FTSANameSet;
    protected internal virtual void SetNonce(byte[] Nonce)
    {
        FNonce = SBUtils.__Global.CloneArray(Nonce);
    }

    protected internal void SetSerialNumber(byte[] SN)
    {
        FSerialNumber = SBUtils.__Global.CloneArray(SN);
    }

    public TElTSPInfo()
                : 
            base()
    {
        FTSAName = new TElGeneralName();
        // Each new instance gets its own 8-byte random nonce without the caller supplying one.
        SBUtils.__Global.SetLength(ref FNonce, 8);
        SBRandom.__Global.SBRndGenerate(FNonce, 0, (Int32)(((FNonce) == null) ? 0 : FNonce.Length));
        // The first byte is always odd and in the range 1 to 127: 0xFE becomes 0xFF, then 0x7F,
        // and 0x80 becomes 0x81, then 0x01. Read as a big-endian signed integer, the nonce is
        // therefore positive, non-zero and has no leading zero byte.
        FNonce[0] = (byte)((FNonce[0] | 0x01) & 0x7F);
    }

    public class MetaClass
    {
        internal static readonly MetaClass fInstance;
        public MetaClass() { }
        public static MetaClass Instance
        {
            get
            {
                return fInstance;
            }
        }
        public virtual Type ActualType
        {
            get
            {
                return typeof(TElTSPInfo);
            }
        }
        /// <summary>
        /// The static constructor creates the single MetaClass instance that Instance and
        /// GetMetaClass return.
        /// </summary>
        static MetaClass()
        {
            fInstance = new MetaClass();
        }
        /// <summary>
        /// Goes through the public constructor, so each created object gets a fresh random nonce.
        /// </summary>
        public virtual object @new()
        {
            return new TElTSPInfo();
        }
    }
    /// <summary>
    /// FTSAName is owned by this object and freed here, before the arrays are released and base
    /// cleanup runs.
    /// </summary>
    public override void Destroy()
    {
        object vTSPClass_TElGeneralName = FTSAName;
        SBUtils.__Global.FreeAndNil(ref vTSPClass_TElGeneralName);
        FTSAName = (TElGeneralName)vTSPClass_TElGeneralName;
        SBUtils.__Global.ReleaseArray(ref FNonce);
        SBUtils.__Global.ReleaseArray(ref FSerialNumber);
        base.Destroy();
    }

    public virtual void Assign(TElTSPInfo Source)
    {
        // Source is already typed as TElTSPInfo, so this test fails only for null, which raises
        // EConvertError.
        if (!(Source is TElTSPInfo))
        {
            throw new EConvertError(SBTSPCommon.__Global.SInvalidObjectType);
        }
        else
        {
            FNonce = SBUtils.__Global.CloneArray(Source.FNonce);
            FSerialNumber = SBUtils.__Global.CloneArray(Source.FSerialNumber);
            FTime = Source.FTime;
            FAccuracySet = Source.FAccuracySet;
            FAccuracySec = Source.FAccuracySec;
            FAccuracyMilli = Source.FAccuracyMilli;
            FAccuracyMicro = Source.FAccuracyMicro;
            // The name is copied into the existing FTSAName object rather than shared with Source,
            // so each instance keeps owning its own name.
            FTSAName.Assign(Source.FTSAName);
            FTSANameSet = Source.FTSANameSet;
        }
    }

    public virtual void Reset()
    {
        // After Reset the nonce is empty, not random as it is after construction.
        FNonce = SBUtils.__Global.EmptyArray();
        FSerialNumber = SBUtils.__Global.EmptyArray();
        FTime = DateTime.FromOADate(0);
        FAccuracySet = false;
        FAccuracySec = 0;
        FAccuracyMilli = 0;
        FAccuracyMicro = 0;
        // The name object is kept and only marked as unknown, so references already taken from
        // TSAName remain usable.
        FTSAName.NameType = TSBGeneralName.gnUnknown;
        FTSANameSet = false;
    }

    public byte[] SerialNumber
    {
        get
        {
            return (byte[])FSerialNumber;
        }

        set
        {
            SetSerialNumber(value);
        }
    }

    public virtual byte[] Nonce
    {
        get
        {
            return (byte[])FNonce;
        }

        set
        {
            SetNonce(value);
        }
    }

    public virtual DateTime Time
    {
        get
        {
            return (DateTime)FTime;
        }

        set
        {
            FTime = value;
        }
    }

    public virtual Int32 AccuracySec
    {
        get
        {
            return (Int32)FAccuracySec;
        }

        set
        {
            FAccuracySec = value;
        }
    }

    public virtual Int32 AccuracyMilli
    {
        get
        {
            return (Int32)FAccuracyMilli;
        }

        set
        {
            FAccuracyMilli = value;
        }
    }

    public virtual Int32 AccuracyMicro
    {
        get
        {
            return (Int32)FAccuracyMicro;
        }

        set
        {
            FAccuracyMicro = value;
        }
    }

    public virtual Boolean AccuracySet
    {
        get
        {
            return (Boolean)FAccuracySet;
        }

        set
        {
            FAccuracySet = value;
        }
    }

    /// <summary>
    /// There is no setter: the returned object belongs to this instance, is edited in place and is
    /// freed by Destroy.
    /// </summary>
    public virtual TElGeneralName TSAName
    {
        get
        {
            return (TElGeneralName)FTSAName;
        }
    }

    public virtual Boolean TSANameSet
    {
        get
        {
            return (Boolean)FTSANameSet;
        }

        set
        {
            FTSANameSet = value;
        }
    }

    /// <summary>
    /// Returns the shared MetaClass instance; because the method is virtual, a derived class can
    /// return its own.
    /// </summary>
    public virtual MetaClass GetMetaClass()
    {
        return TElTSPInfo.MetaClass.fInstance;
    }
}
}

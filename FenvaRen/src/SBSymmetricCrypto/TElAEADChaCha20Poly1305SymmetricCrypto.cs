using System.Runtime.InteropServices;
using System;
using SBUtils;
using SBCryptoProv;
using SBPoly1305;
namespace SBSymmetricCrypto
{
[ComVisible(true)]
public class TElAEADChaCha20Poly1305SymmetricCrypto : TElSymmetricCrypto
{
    private byte[] FAAD;
    private TSBPoly1305Mode FPoly1305Mode;
    private byte[] GetAAD()
    {
        byte[] result;
        if (FContext != null)
        {
            result = FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD, null);
        }
        else
        {
            result = FAAD;
        }
        return result;
    }

    private void SetAAD(byte[] Value)
    {
        FAAD = SBUtils.__Global.CloneArray(Value);
        if (FContext != null)
        {
            FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD, Value);
        }
    }

    private byte[] FTag = new byte[16];
    private byte[] GetTag()
    {
        byte[] result;
        result = new byte[16];
        if (FContext != null)
        {
            var vTag = FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG, null);
            for (Int32 i = 0; i <= 15; i++)
            {
                result[i] = vTag[i];
            }

            SBUtils.__Global.ReleaseArray(ref vTag);
        }
        else
        {
            for (Int32 i = 0; i <= 15; i++)
            {
                result[i] = FTag[i];
            }

        }
        return result;
    }

    private void SetTag(byte[] Value)
    {
        byte[] vTag = null;
        for (Int32 i = 0; i <= 15; i++)
        {
            FTag[i] = Value[i];
        }

        if (FContext != null)
        {
            SBUtils.__Global.SetLength(ref vTag, 16);
            for (Int32 i = 0; i <= 15; i++)
            {
                vTag[i] = Value[i];
            }

            FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG, vTag);
            SBUtils.__Global.ReleaseArray(ref vTag);
        }
    }

    private TSBPoly1305Mode GetPoly1305Mode()
    {
        TSBPoly1305Mode result;
        Int32 i;
        if (FContext != null)
        {
            i = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE, null), 0);
            switch (i)
            {
                case 2:
                    result = TSBPoly1305Mode.pmSSL;
                    break;
                case 1:
                    result = TSBPoly1305Mode.pmOpenSSH;
                    break;
                default:
                    result = TSBPoly1305Mode.pmDefault;
                    break;
            }
        }
        else
        {
            result = FPoly1305Mode;
        }
        return result;
    }

    private void SetPoly1305Mode(TSBPoly1305Mode Value)
    {
        FPoly1305Mode = Value;
        if (FContext != null)
        {
            Int32 vDataTypeTemp_TSBPoly1305Mode = 0;
            switch (Value)
            {
                case TSBPoly1305Mode.pmSSL:
                    vDataTypeTemp_TSBPoly1305Mode = 2;
                    break;
                case TSBPoly1305Mode.pmOpenSSH:
                    vDataTypeTemp_TSBPoly1305Mode = 1;
                    break;
                default:
                    vDataTypeTemp_TSBPoly1305Mode = 0;
                    break;
            }

            FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE, SBCryptoProvUtils.__Global.GetBufferFromInteger(vDataTypeTemp_TSBPoly1305Mode));
        }
    }

    protected override void Init()
    {
        base.Init();
        FAAD = SBUtils.__Global.EmptyArray();
    }

    public TElAEADChaCha20Poly1305SymmetricCrypto() : 
            base(0x7024, 0x7316, TSBSymmetricCryptoMode.cmDefault, (TElCustomCryptoProvider)null)
    {
        this.FPoly1305Mode = TSBPoly1305Mode.pmDefault;
    }

    public TElAEADChaCha20Poly1305SymmetricCrypto(Int32 AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : 
            base(0x7024, 0x7316, Mode, CryptoProvider)
    {
        FMode = Mode;
        this.FPoly1305Mode = TSBPoly1305Mode.pmDefault;
    }

    public TElAEADChaCha20Poly1305SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : 
            base(0x7024, 0x7316, Mode, CryptoProvider)
    {
        FMode = Mode;
        this.FPoly1305Mode = TSBPoly1305Mode.pmDefault;
    }

    public TElAEADChaCha20Poly1305SymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : 
            base(0x7024, 0x7316, Mode, CryptoProvider)
    {
        FMode = Mode;
        this.FPoly1305Mode = TSBPoly1305Mode.pmDefault;
    }

    public TElAEADChaCha20Poly1305SymmetricCrypto(Int32 AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
            base(0x7024, 0x7316, Mode, Manager, CryptoProvider)
    {
        FMode = Mode;
        this.FPoly1305Mode = TSBPoly1305Mode.pmDefault;
    }

    public TElAEADChaCha20Poly1305SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
            base(0x7024, 0x7316, Mode, Manager, CryptoProvider)
    {
        FMode = Mode;
        this.FPoly1305Mode = TSBPoly1305Mode.pmDefault;
    }

    public TElAEADChaCha20Poly1305SymmetricCrypto(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
            base(0x7024, 0x7316, Mode, Manager, CryptoProvider)
    {
        FMode = Mode;
        this.FPoly1305Mode = TSBPoly1305Mode.pmDefault;
    }

    public new byte[] AAD
    {
        get
        {
            return (byte[])GetAAD();
        }

        set
        {
            SetAAD(value);
        }
    }

    public new byte[] Tag
    {
        get
        {
            var result = (byte[] )GetTag();
return result;
        }

        set
        {
            SetTag(value);
        }
    }

    public TSBPoly1305Mode Poly1305Mode
    {
        get
        {
            return (TSBPoly1305Mode )GetPoly1305Mode();
        }

        set
        {
            SetPoly1305Mode(value);
        }
    }

    public override TElSymmetricCrypto.MetaClass GetMetaClass()
    {
        return TElAEADChaCha20Poly1305SymmetricCrypto.MetaClass.fInstance;
    }

    public override void Destroy()
    {
        SBUtils.__Global.ReleaseArray(ref FAAD);
        base.Destroy();
    }

    new public class MetaClass : TElSymmetricCrypto.MetaClass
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
        public override Type ActualType
        {
            get
            {
                return typeof(TElAEADChaCha20Poly1305SymmetricCrypto);
            }
        }
        static MetaClass()
        {
            fInstance = new MetaClass();
        }
        public override object @new()
        {
            return new TElAEADChaCha20Poly1305SymmetricCrypto();
        }

        public override object @new(Int32 AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
        {
            return new TElAEADChaCha20Poly1305SymmetricCrypto(
                    AlgID,
                    Mode,
                    CryptoProvider);
        }

        public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
        {
            return new TElAEADChaCha20Poly1305SymmetricCrypto(
                    AlgOID,
                    Mode,
                    CryptoProvider);
        }

        public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
        {
            return new TElAEADChaCha20Poly1305SymmetricCrypto(
                    Mode,
                    CryptoProvider);
        }

        public override object @new(Int32 AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
        {
            return new TElAEADChaCha20Poly1305SymmetricCrypto(
                    AlgID,
                    Mode,
                    Manager,
                    CryptoProvider);
        }

        public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
        {
            return new TElAEADChaCha20Poly1305SymmetricCrypto(
                    AlgOID,
                    Mode,
                    Manager,
                    CryptoProvider);
        }

        public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
        {
            return new TElAEADChaCha20Poly1305SymmetricCrypto(
                    Mode,
                    Manager,
                    CryptoProvider);
        }
    }
}
}

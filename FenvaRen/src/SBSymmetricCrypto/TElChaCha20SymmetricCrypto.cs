using System.Runtime.InteropServices;
using System;
using SBUtils;
using SBCryptoProv;
using SBPoly1305;
namespace SBSymmetricCrypto
{
[ComVisible(true)]
public class TElChaCha20SymmetricCrypto : TElSymmetricCrypto
{
    private UInt32 FCounter;
    private UInt32 GetCounter()
    {
        UInt32 result;
        if (FContext != null)
        {
            result = (UInt32 )SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER, null), 0);
        }
        else
        {
            result = FCounter;
        }
        return result;
    }

    private void SetCounter(UInt32 Value)
    {
        FCounter = Value;
        if (FContext != null)
        {
            FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER, SBCryptoProvUtils.__Global.GetBufferFromInteger((int)(Value)));
        }
    }

    protected override void Init()
    {
        base.Init();
        FCounter = 0;
    }

    public TElChaCha20SymmetricCrypto() : 
            base(0x7024, TSBSymmetricCryptoMode.cmDefault, (TElCustomCryptoProvider)null)
    {
    }

    public TElChaCha20SymmetricCrypto(Int32 AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : 
            base(0x7024, Mode, CryptoProvider)
    {
        FMode = Mode;
    }

    public TElChaCha20SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : 
            base(0x7024, Mode, CryptoProvider)
    {
        FMode = Mode;
    }

    public TElChaCha20SymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : 
            base(0x7024, Mode, CryptoProvider)
    {
        FMode = Mode;
    }

    public TElChaCha20SymmetricCrypto(Int32 AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
            base(AlgID, Mode, Manager, CryptoProvider)
    {
        FMode = Mode;
    }

    public TElChaCha20SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
            base(AlgOID, Mode, Manager, CryptoProvider)
    {
        FMode = Mode;
    }

    public TElChaCha20SymmetricCrypto(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
            base(Mode, Manager, CryptoProvider)
    {
        FMode = Mode;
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
                return typeof(TElChaCha20SymmetricCrypto);
            }
        }
        static MetaClass()
        {
            fInstance = new MetaClass();
        }
        public override object @new()
        {
            return new TElChaCha20SymmetricCrypto();
        }

        public override object @new(Int32 AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
        {
            return new TElChaCha20SymmetricCrypto(
                    AlgID,
                    Mode,
                    CryptoProvider);
        }

        public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
        {
            return new TElChaCha20SymmetricCrypto(
                    AlgOID,
                    Mode,
                    CryptoProvider);
        }

        public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
        {
            return new TElChaCha20SymmetricCrypto(
                    Mode,
                    CryptoProvider);
        }

        public override object @new(Int32 AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
        {
            return new TElChaCha20SymmetricCrypto(
                    AlgID,
                    Mode,
                    Manager,
                    CryptoProvider);
        }

        public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
        {
            return new TElChaCha20SymmetricCrypto(
                    AlgOID,
                    Mode,
                    Manager,
                    CryptoProvider);
        }

        public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
        {
            return new TElChaCha20SymmetricCrypto(
                    Mode,
                    Manager,
                    CryptoProvider);
        }
    }
    public UInt32 Counter
    {
        get
        {
            return (UInt32 )GetCounter();
        }

        set
        {
            SetCounter(value);
        }
    }

    public override TElSymmetricCrypto.MetaClass GetMetaClass()
    {
        return TElChaCha20SymmetricCrypto.MetaClass.fInstance;
    }
}
}

/*
 * Creates symmetric cipher objects from an integer algorithm ID or an OID by resolving a crypto
 * provider, and defines AES, Blowfish, Twofish and IDEA subclasses of TElSymmetricCrypto.
 * TElSymmetricCryptoFactory always resolves in the same order: an assigned CryptoProvider wins,
 * otherwise the assigned CryptoProviderManager picks a provider, otherwise the global default
 * manager does. It then checks that the provider supports the algorithm and chooses the concrete
 * class from the ID or OID. Each cipher subclass forwards its constructors to the base and carries
 * a nested MetaClass singleton whose @new overloads mirror those constructors. The AES MetaClass
 * also wraps and unwraps keys through the BouncyCastle AES key-wrap engines.
 */
namespace SBSymmetricCrypto {
    using SBTypes;
    using System.Runtime.InteropServices;
    using SBCryptoProv;
    using SBUtils;
    using SBCryptoProvUtils;
    using SBConstants;
    using SBCryptoProvManager;

    /// <summary>
    /// The factory's only state is an optional provider and an optional manager, both null at
    /// first, so a new factory resolves through the global default manager until one of them is
    /// assigned.
    /// </summary>
    [SBTypes.PopulateAsyncMethods(true)]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public class TElSymmetricCryptoFactory {
        /// <summary>
        /// When set, this takes priority over FCryptoProviderManager in every factory method, and
        /// no provider lookup happens at all.
        /// </summary>
        private TElCustomCryptoProvider FCryptoProvider;
        
        /// <summary>
        /// Read only while FCryptoProvider is null; when this is also null, each method falls back
        /// to the global default manager.
        /// </summary>
        private TElCustomCryptoProviderManager FCryptoProviderManager;
        
        public TElSymmetricCryptoFactory() {
        }
        
        /// <summary>
        /// Picks a provider for the OID in the requested mode and checks support, returning null
        /// instead of throwing when nothing fits.
        /// </summary>
        public TElSymmetricCrypto CreateInstance(System.Byte[] OID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault) {
            TElCustomCryptoProvider Provider;
            TElCustomCryptoProviderManager Manager;
            if ((FCryptoProvider != null)) {
                Provider = FCryptoProvider;
            }
            else {
                if ((FCryptoProviderManager == null)) {
                    // The default manager is fetched anew on each call rather than cached in
                    // FCryptoProviderManager, so assigning a manager later still takes effect.
                    Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
                }
                else {
                    Manager = FCryptoProviderManager;
                }
                // The empty array stands for "no algorithm parameters", and the mode enum is
                // converted to the form the provider API takes.
                Provider = Manager.GetSuitableProvider(OID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(Mode));
            }
            // The support check covers both sources: an assigned provider skipped lookup entirely
            // and is checked only here, and a manager that found nothing leaves Provider null,
            // which also ends in null.
            if (((Provider != null) 
                        && Provider.IsAlgorithmSupported(OID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(Mode)))) {
                // OIDs are compared by content, so any array holding the same bytes as the
                // constant matches, not only the constant instance itself.
                if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_GOST_28147_1989)) {
                    return new TElGOST28147SymmetricCrypto(OID, Mode, FCryptoProvider);
                }
                else {
                    if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RC4)) {
                        return new TElRC4SymmetricCrypto(OID, Mode, FCryptoProvider);
                    }
                    else {
                        // Every other supported OID gets the generic class.
                        return new TElSymmetricCrypto(OID, Mode, FCryptoProvider);
                    }
                }
            }
            else {
                // Callers must test the result for null; an unsupported algorithm or mode gives no
                // exception here.
                return null;
            }
        }
        
        /// <summary>
        /// Same resolution as the OID overload but keyed by integer ID; here the manager and the
        /// resolved provider are both handed to the created object.
        /// </summary>
        public TElSymmetricCrypto CreateInstance(int Alg, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault) {
            TElCustomCryptoProvider Provider;
            // Initialized to null because it is passed to the constructors below even when an
            // assigned provider skipped the manager branch; the object then gets a null manager
            // and the assigned provider.
            TElCustomCryptoProviderManager Manager = null;
            if ((FCryptoProvider != null)) {
                Provider = FCryptoProvider;
            }
            else {
                if ((FCryptoProviderManager == null)) {
                    Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
                }
                else {
                    Manager = FCryptoProviderManager;
                }
                Provider = Manager.GetSuitableProvider(Alg, __Global.ConvertSymmetricCryptoMode(Mode));
            }
            if (((Provider != null) 
                        && Provider.IsAlgorithmSupported(Alg, __Global.ConvertSymmetricCryptoMode(Mode)))) {
                // IDs 28707 and 28673 select dedicated subclasses; any other supported ID gets the
                // generic TElSymmetricCrypto.
                if ((Alg == 28707)) {
                    return new TElGOST28147SymmetricCrypto(Alg, Mode, Manager, Provider);
                }
                else {
                    if ((Alg == 28673)) {
                        return new TElRC4SymmetricCrypto(Alg, Mode, Manager, Provider);
                    }
                    else {
                        return new TElSymmetricCrypto(Alg, Mode, Manager, Provider);
                    }
                }
            }
            else {
                return null;
            }
        }
        
        /// <summary>
        /// Like the two-argument ID overload, but Mac only takes part in choosing the class;
        /// provider lookup and the support check ignore it.
        /// </summary>
        public TElSymmetricCrypto CreateInstance(int Alg, int Mac, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault) {
            TElCustomCryptoProvider Provider;
            TElCustomCryptoProviderManager Manager = null;
            if ((FCryptoProvider != null)) {
                Provider = FCryptoProvider;
            }
            else {
                if ((FCryptoProviderManager == null)) {
                    Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
                }
                else {
                    Manager = FCryptoProviderManager;
                }
                Provider = Manager.GetSuitableProvider(Alg, __Global.ConvertSymmetricCryptoMode(Mode));
            }
            if (((Provider != null) 
                        && Provider.IsAlgorithmSupported(Alg, __Global.ConvertSymmetricCryptoMode(Mode)))) {
                if ((Alg == 28707)) {
                    return new TElGOST28147SymmetricCrypto(Alg, Mode, Manager, Provider);
                }
                else {
                    if ((Alg == 28673)) {
                        return new TElRC4SymmetricCrypto(Alg, Mode, Manager, Provider);
                    }
                    else {
                        // Only this exact pair selects the AEAD subclass: Alg 28708 with Mac 29462
                        // yields TElAEADChaCha20Poly1305SymmetricCrypto, while Alg 28708 with any
                        // other Mac falls through to the generic class.
                        if (((Alg == 28708) 
                                    && (Mac == 29462))) {
                            return new TElAEADChaCha20Poly1305SymmetricCrypto(Alg, Mode, Manager, Provider);
                        }
                        else {
                            return new TElSymmetricCrypto(Alg, Mode, Manager, Provider);
                        }
                    }
                }
            }
            else {
                // As in the other overloads, a missing or unsupporting provider gives null rather
                // than an exception.
                return null;
            }
        }
        
        /// <summary>
        /// Answers support with mode 0 and empty parameters, in the same provider, manager,
        /// default-manager order as CreateInstance, but it asks the manager directly instead of
        /// first choosing one provider.
        /// </summary>
        public bool IsAlgorithmSupported(System.Byte[] OID) {
            if ((FCryptoProvider != null)) {
                return FCryptoProvider.IsAlgorithmSupported(OID, SBUtils.__Global.EmptyArray(), 0);
            }
            else {
                if ((FCryptoProviderManager != null)) {
                    return FCryptoProviderManager.IsAlgorithmSupported(OID, SBUtils.__Global.EmptyArray(), 0);
                }
                else {
                    return SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(OID, SBUtils.__Global.EmptyArray(), 0);
                }
            }
        }
        
        /// <summary>
        /// Integer-ID counterpart of the OID check, again passing mode 0.
        /// </summary>
        public bool IsAlgorithmSupported(int Alg) {
            if ((FCryptoProvider != null)) {
                return FCryptoProvider.IsAlgorithmSupported(Alg, 0);
            }
            else {
                if ((FCryptoProviderManager != null)) {
                    return FCryptoProviderManager.IsAlgorithmSupported(Alg, 0);
                }
                else {
                    return SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(Alg, 0);
                }
            }
        }
        
        /// <summary>
        /// Reads the default key size and block size properties from the resolved provider, queried
        /// with mode 0, and stores them in the ref arguments; every path that returns gives true.
        /// </summary>
        public bool GetDefaultKeyAndBlockLengths(int Alg, ref int KeyLen, ref int BlockLen) {
            TElCustomCryptoProvider Provider;
            if ((FCryptoProvider != null)) {
                Provider = FCryptoProvider;
            }
            else {
                TElCustomCryptoProviderManager Manager;
                if ((FCryptoProviderManager != null)) {
                    Manager = FCryptoProviderManager;
                }
                else {
                    Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
                }
                // Only the single provider the manager picks is asked, and GetAlgorithmProperty is
                // called on it with no support check first.
                Provider = Manager.GetSuitableProvider(Alg, 0);
            }
            // Properties come back as buffers, so each one goes through GetIntegerPropFromBuffer
            // before it is stored.
            KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Provider.GetAlgorithmProperty(Alg, 0, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
            BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Provider.GetAlgorithmProperty(Alg, 0, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE), 0);
            return true;
        }
        
        /// <summary>
        /// OID version of the same lookup, passing the empty array as algorithm parameters at every
        /// step.
        /// </summary>
        public bool GetDefaultKeyAndBlockLengths(System.Byte[] OID, ref int KeyLen, ref int BlockLen) {
            TElCustomCryptoProvider Provider;
            if ((FCryptoProvider != null)) {
                Provider = FCryptoProvider;
            }
            else {
                TElCustomCryptoProviderManager Manager;
                if ((FCryptoProviderManager != null)) {
                    Manager = FCryptoProviderManager;
                }
                else {
                    Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
                }
                // Mode 0 is used here as well, both for picking the provider and for reading its
                // properties.
                Provider = Manager.GetSuitableProvider(OID, SBUtils.__Global.EmptyArray(), 0);
            }
            KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Provider.GetAlgorithmProperty(OID, SBUtils.__Global.EmptyArray(), 0, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE), 
                    0);
            BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Provider.GetAlgorithmProperty(OID, SBUtils.__Global.EmptyArray(), 0, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE), 0);
            return true;
        }
        
        /// <summary>
        /// Assigning a provider makes the factory ignore CryptoProviderManager; assigning null
        /// restores the manager path.
        /// </summary>
        public TElCustomCryptoProvider CryptoProvider {
            get {
                return FCryptoProvider;
            }
            set {
                FCryptoProvider = value;
            }
        }
        
        /// <summary>
        /// Only read while CryptoProvider is null; a null value here means the global default
        /// manager is used.
        /// </summary>
        public TElCustomCryptoProviderManager CryptoProviderManager {
            get {
                return FCryptoProviderManager;
            }
            set {
                FCryptoProviderManager = value;
            }
        }
    }
    
    /// <summary>
    /// Beyond the forwarding constructors, the AES class exposes static key-wrap helpers that
    /// delegate to its MetaClass singleton.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public class TElAESSymmetricCrypto : TElSymmetricCrypto {
        /// <summary>
        /// Passes 28677 straight to the base ID constructor, with the default mode and no provider.
        /// </summary>
        public TElAESSymmetricCrypto() : 
                base(28677, TSBSymmetricCryptoMode.cmDefault, null) {
        }
        
        /// <summary>
        /// AlgID is forwarded unchanged, so an instance of this class can carry an ID other than
        /// 28677.
        /// </summary>
        public TElAESSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : 
                base(AlgID, Mode, CryptoProvider) {
        }
        
        public TElAESSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : 
                base(AlgOID, Mode, CryptoProvider) {
        }
        
        /// <summary>
        /// The base Mode-only constructor runs first, with no algorithm, and FAlgID is set to 28677
        /// only after it returns.
        /// </summary>
        public TElAESSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : 
                base(Mode, CryptoProvider) {
            this.FAlgID = 28677;
        }
        
        public TElAESSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
                base(AlgID, Mode, Manager, CryptoProvider) {
        }
        
        public TElAESSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
                base(AlgOID, Mode, Manager, CryptoProvider) {
        }
        
        public TElAESSymmetricCrypto(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
                base(Mode, Manager, CryptoProvider) {
        }
        
        /// <summary>
        /// These static entry points route through MetaClass.fInstance, so they work without
        /// creating a cipher object.
        /// </summary>
        public static byte[] GetDefaultKeyWrapIV() {
            return TElAESSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyWrapIV();
        }
        
        public static byte[] KeyWrapEncrypt(int Algorithm, byte[] WrappedKey, byte[] KeyEncryptionKey, byte[] IV, TElCustomCryptoProviderManager Manager = null) {
            return TElAESSymmetricCrypto.MetaClass.fInstance.KeyWrapEncrypt(Algorithm, WrappedKey, KeyEncryptionKey, IV, Manager);
        }
        
        public static byte[] KeyWrapDecrypt(int Algorithm, byte[] EncryptedWrappedKey, byte[] KeyEncryptionKey, byte[] IV, TElCustomCryptoProviderManager Manager = null) {
            return TElAESSymmetricCrypto.MetaClass.fInstance.KeyWrapDecrypt(Algorithm, EncryptedWrappedKey, KeyEncryptionKey, IV, Manager);
        }
        
        /// <summary>
        /// Returning the AES singleton lets code that holds only a TElSymmetricCrypto reference
        /// reach the AES MetaClass and its key-wrap methods.
        /// </summary>
        public override TElSymmetricCrypto.MetaClass GetMetaClass() {
            return TElAESSymmetricCrypto.MetaClass.fInstance;
        }
        
        /// <summary>
        /// Class object for TElAESSymmetricCrypto; the static constructor creates fInstance once,
        /// before first use, and Instance returns that object.
        /// </summary>
        public class MetaClass : TElSymmetricCrypto.MetaClass {
            internal static readonly MetaClass fInstance;

            public MetaClass() {
            }

            public static MetaClass Instance {
                get {
                    return fInstance;
                }
            }

            public override System.Type ActualType {
                get {
                    return typeof(TElAESSymmetricCrypto);
                }
            }

            static MetaClass() {
                fInstance = new MetaClass();
            }

            public override object @new() {
                return new TElAESSymmetricCrypto();
            }

            public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider) {
                return new TElAESSymmetricCrypto(AlgID, Mode, CryptoProvider);
            }

            public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider) {
                return new TElAESSymmetricCrypto(AlgOID, Mode, CryptoProvider);
            }

            public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider) {
                return new TElAESSymmetricCrypto(Mode, CryptoProvider);
            }

            public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) {
                return new TElAESSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
            }

            public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) {
                return new TElAESSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
            }

            public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) {
                return new TElAESSymmetricCrypto(Mode, Manager, CryptoProvider);
            }

            /// <summary>
            /// Builds a new 8-byte array on each call with every byte set to 166, so a caller can
            /// change the result without affecting later calls.
            /// </summary>
            public virtual byte[] GetDefaultKeyWrapIV() {
                byte[] Result = default;
                SBUtils.__Global.SetLength(ref Result, 8);
                SBUtils.__Global.FillByteArray(Result, 166);
                return Result;
            }

            /// <summary>
            /// AES key wrap (RFC 3394) of WrappedKey under KeyEncryptionKey, with IV as the
            /// initial value (the default A6A6A6A6A6A6A6A6 when empty). A key whose length is not a
            /// multiple of 8 is wrapped with padding (RFC 5649). The AES key size follows the
            /// length of KeyEncryptionKey; Algorithm and Manager do not change the result.
            /// </summary>
            public virtual byte[] KeyWrapEncrypt(int Algorithm, byte[] WrappedKey, byte[] KeyEncryptionKey, byte[] IV, TElCustomCryptoProviderManager Manager) {
                // The padding choice depends only on the key length: a 16-byte key takes the plain
                // engine (16 % 8 = 0), a 20-byte key the padded one (20 % 8 = 4), and a null key
                // counts as length 0 and takes the plain engine.
                int Len = (WrappedKey != null) ? WrappedKey.Length : 0;
                return RunKeyWrap(true, (Len % 8) != 0, WrappedKey, KeyEncryptionKey, IV);
            }

            /// <summary>
            /// Unwraps a key wrapped by KeyWrapEncrypt. A wrong key or IV makes the integrity
            /// check fail with EElSymmetricCryptoError.
            /// </summary>
            public virtual byte[] KeyWrapDecrypt(int Algorithm, byte[] EncryptedWrappedKey, byte[] KeyEncryptionKey, byte[] IV, TElCustomCryptoProviderManager Manager) {
                // The plain engine is tried first; any EElSymmetricCryptoError it raises,
                // including one converted from an ArgumentException, leads to the padded retry,
                // and an error from that retry reaches the caller.
                try {
                    return RunKeyWrap(false, false, EncryptedWrappedKey, KeyEncryptionKey, IV);
                }
                catch (EElSymmetricCryptoError) {
                    // A failed check may mean the key was wrapped with padding.
                    return RunKeyWrap(false, true, EncryptedWrappedKey, KeyEncryptionKey, IV);
                }
            }

            /// <summary>
            /// Shared worker for both directions: Wrap chooses wrapping or unwrapping in Init,
            /// Padded chooses AesWrapPadEngine over AesWrapEngine, and null Data is treated as an
            /// empty array.
            /// </summary>
            private static byte[] RunKeyWrap(bool Wrap, bool Padded, byte[] Data, byte[] KeyEncryptionKey, byte[] IV) {
                Org.BouncyCastle.Crypto.IWrapper Wrapper = Padded ? (Org.BouncyCastle.Crypto.IWrapper)new Org.BouncyCastle.Crypto.Engines.AesWrapPadEngine() : new Org.BouncyCastle.Crypto.Engines.AesWrapEngine();
                // With a null or empty IV no ParametersWithIV is added and the engine keeps its
                // own default; a 4-byte IV is attached in both variants, while an 8-byte one is
                // attached only to the plain engine.
                Org.BouncyCastle.Crypto.ICipherParameters Params = new Org.BouncyCastle.Crypto.Parameters.KeyParameter(KeyEncryptionKey);
                // The padded variant takes only its own 4-byte IV; an 8-byte one is left out.
                if ((IV != null) && (IV.Length > 0) && (!Padded || IV.Length == 4))
                    Params = new Org.BouncyCastle.Crypto.Parameters.ParametersWithIV(Params, IV);
                try {
                    // Init sits inside the try, so an ArgumentException it raises is reported the
                    // same way as a failed integrity check.
                    Wrapper.Init(Wrap, Params);
                    int Len = (Data != null) ? Data.Length : 0;
                    return Wrap ? Wrapper.Wrap(Data ?? new byte[0], 0, Len) : Wrapper.Unwrap(Data ?? new byte[0], 0, Len);
                }
                catch (Org.BouncyCastle.Crypto.InvalidCipherTextException E) {
                    // Both exception types are rethrown keeping only their message, so callers,
                    // including the retry in KeyWrapDecrypt, see one error type.
                    throw new EElSymmetricCryptoError(E.Message);
                }
                catch (System.ArgumentException E) {
                    throw new EElSymmetricCryptoError(E.Message);
                }
            }
        }
    }
    
    /// <summary>
    /// The Blowfish subclass adds no behavior of its own: its constructors forward to the base, and
    /// its default ID is 28688.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public class TElBlowfishSymmetricCrypto : TElSymmetricCrypto {
        public TElBlowfishSymmetricCrypto() : 
                base(28688, TSBSymmetricCryptoMode.cmDefault, null) {
        }
        
        public TElBlowfishSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : 
                base(AlgID, Mode, CryptoProvider) {
        }
        
        public TElBlowfishSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : 
                base(AlgOID, Mode, CryptoProvider) {
        }
        
        /// <summary>
        /// As in the AES class, 28688 is assigned only after the base Mode-only constructor has
        /// run.
        /// </summary>
        public TElBlowfishSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : 
                base(Mode, CryptoProvider) {
            this.FAlgID = 28688;
        }
        
        public TElBlowfishSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
                base(AlgID, Mode, Manager, CryptoProvider) {
        }
        
        public TElBlowfishSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
                base(AlgOID, Mode, Manager, CryptoProvider) {
        }
        
        public TElBlowfishSymmetricCrypto(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
                base(Mode, Manager, CryptoProvider) {
        }
        
        /// <summary>
        /// Callers holding a TElSymmetricCrypto reference get the Blowfish class object through
        /// this override.
        /// </summary>
        public override TElSymmetricCrypto.MetaClass GetMetaClass() {
            return TElBlowfishSymmetricCrypto.MetaClass.fInstance;
        }
        
        /// <summary>
        /// Same singleton layout as the AES MetaClass, without the key-wrap methods.
        /// </summary>
        public class MetaClass : TElSymmetricCrypto.MetaClass {
            internal static readonly MetaClass fInstance;

            public MetaClass() {
            }

            public static MetaClass Instance {
                get {
                    return fInstance;
                }
            }

            public override System.Type ActualType {
                get {
                    return typeof(TElBlowfishSymmetricCrypto);
                }
            }

            static MetaClass() {
                fInstance = new MetaClass();
            }

            public override object @new() {
                return new TElBlowfishSymmetricCrypto();
            }

            public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider) {
                return new TElBlowfishSymmetricCrypto(AlgID, Mode, CryptoProvider);
            }

            public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider) {
                return new TElBlowfishSymmetricCrypto(AlgOID, Mode, CryptoProvider);
            }

            public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider) {
                return new TElBlowfishSymmetricCrypto(Mode, CryptoProvider);
            }

            public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) {
                return new TElBlowfishSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
            }

            public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) {
                return new TElBlowfishSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
            }

            public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) {
                return new TElBlowfishSymmetricCrypto(Mode, Manager, CryptoProvider);
            }

        }
    }
    
    /// <summary>
    /// Twofish counterpart of the Blowfish class, with 28689 as its default ID.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public class TElTwofishSymmetricCrypto : TElSymmetricCrypto {
        public TElTwofishSymmetricCrypto() : 
                base(28689, TSBSymmetricCryptoMode.cmDefault, null) {
        }
        
        public TElTwofishSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : 
                base(AlgID, Mode, CryptoProvider) {
        }
        
        public TElTwofishSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : 
                base(AlgOID, Mode, CryptoProvider) {
        }
        
        /// <summary>
        /// FAlgID becomes 28689 only after the base Mode-only constructor returns.
        /// </summary>
        public TElTwofishSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : 
                base(Mode, CryptoProvider) {
            this.FAlgID = 28689;
        }
        
        public TElTwofishSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
                base(AlgID, Mode, Manager, CryptoProvider) {
        }
        
        public TElTwofishSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
                base(AlgOID, Mode, Manager, CryptoProvider) {
        }
        
        public TElTwofishSymmetricCrypto(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
                base(Mode, Manager, CryptoProvider) {
        }
        
        /// <summary>
        /// Returns the Twofish singleton so the generic MetaClass type leads back to this concrete
        /// class.
        /// </summary>
        public override TElSymmetricCrypto.MetaClass GetMetaClass() {
            return TElTwofishSymmetricCrypto.MetaClass.fInstance;
        }
        
        public class MetaClass : TElSymmetricCrypto.MetaClass {
            internal static readonly MetaClass fInstance;

            public MetaClass() {
            }

            public static MetaClass Instance {
                get {
                    return fInstance;
                }
            }

            public override System.Type ActualType {
                get {
                    return typeof(TElTwofishSymmetricCrypto);
                }
            }

            static MetaClass() {
                fInstance = new MetaClass();
            }

            public override object @new() {
                return new TElTwofishSymmetricCrypto();
            }

            public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider) {
                return new TElTwofishSymmetricCrypto(AlgID, Mode, CryptoProvider);
            }

            public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider) {
                return new TElTwofishSymmetricCrypto(AlgOID, Mode, CryptoProvider);
            }

            public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider) {
                return new TElTwofishSymmetricCrypto(Mode, CryptoProvider);
            }

            public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) {
                return new TElTwofishSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
            }

            public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) {
                return new TElTwofishSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
            }

            public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) {
                return new TElTwofishSymmetricCrypto(Mode, Manager, CryptoProvider);
            }

        }
    }
    
    /// <summary>
    /// The IDEA subclass differs from the others only in its Mode-only constructor, which checks
    /// provider support before taking its ID.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public class TElIDEASymmetricCrypto : TElSymmetricCrypto {
        /// <summary>
        /// This parameterless path passes 28692 to the base directly and does not run the support
        /// check that the Mode-only constructor runs.
        /// </summary>
        public TElIDEASymmetricCrypto() : 
                base(28692, TSBSymmetricCryptoMode.cmDefault, null) {
        }
        
        public TElIDEASymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : 
                base(AlgID, Mode, CryptoProvider) {
        }
        
        public TElIDEASymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : 
                base(AlgOID, Mode, CryptoProvider) {
        }
        
        /// <summary>
        /// After the base constructor runs, the provider from GetSuitableCryptoProvider must
        /// support 28692 in the converted mode; otherwise EElSymmetricCryptoError is thrown and
        /// FAlgID is never set to 28692.
        /// </summary>
        public TElIDEASymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : 
                base(Mode, CryptoProvider) {
            TElIDEASymmetricCrypto Crypto = this;
            if (!GetSuitableCryptoProvider().IsAlgorithmSupported(28692, __Global.ConvertSymmetricCryptoMode(Mode))) {
                throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm {0}", Crypto.AlgID));
            }
            this.FAlgID = 28692;
        }
        
        public TElIDEASymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
                base(AlgID, Mode, Manager, CryptoProvider) {
        }
        
        public TElIDEASymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
                base(AlgOID, Mode, Manager, CryptoProvider) {
        }
        
        public TElIDEASymmetricCrypto(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
                base(Mode, Manager, CryptoProvider) {
        }
        
        /// <summary>
        /// Returns the IDEA singleton, matching the override pattern of the other subclasses.
        /// </summary>
        public override TElSymmetricCrypto.MetaClass GetMetaClass() {
            return TElIDEASymmetricCrypto.MetaClass.fInstance;
        }
        
        public class MetaClass : TElSymmetricCrypto.MetaClass {
            internal static readonly MetaClass fInstance;

            public MetaClass() {
            }

            public static MetaClass Instance {
                get {
                    return fInstance;
                }
            }

            public override System.Type ActualType {
                get {
                    return typeof(TElIDEASymmetricCrypto);
                }
            }

            static MetaClass() {
                fInstance = new MetaClass();
            }

            public override object @new() {
                return new TElIDEASymmetricCrypto();
            }

            public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider) {
                return new TElIDEASymmetricCrypto(AlgID, Mode, CryptoProvider);
            }

            public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider) {
                return new TElIDEASymmetricCrypto(AlgOID, Mode, CryptoProvider);
            }

            public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider) {
                return new TElIDEASymmetricCrypto(Mode, CryptoProvider);
            }

            public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) {
                return new TElIDEASymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
            }

            public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) {
                return new TElIDEASymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
            }

            public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) {
                return new TElIDEASymmetricCrypto(Mode, Manager, CryptoProvider);
            }

        }
    }
}

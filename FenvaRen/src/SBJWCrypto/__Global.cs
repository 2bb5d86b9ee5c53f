/*
 * Supplies the helpers and constants shared by the JSON Web crypto classes: error message texts,
 * base64url conversion of strings and byte arrays, reads of named JSON members that either throw
 * or fall back to a default, and writes that skip empty values. The parse functions turn header
 * strings into enum values by walking an enum range and comparing against a name table indexed by
 * the enum's integer value. JWEncrypt and JWDecrypt wrap a TElJWEncryption object to protect a
 * string with a password using fixed algorithms. Most tables after DoubleToInteger are parallel
 * arrays read with one index. For example, index 9 is ES512 in SSignAlgorithmValues,
 * jwkEllipticCurve in SignAlgKeys and 521 in SignAlgBits.
 */
using System;
using System.Runtime.InteropServices;
using SBJSON;

namespace SBJWCrypto
{
	[ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// Message texts for EElJWCryptoError, several of which are thrown by the helpers below.
		/// </summary>
		internal const string SEmptyKeySet = "Cannot perform the operation with empty key set";
		internal const string SEmptyPlaintext = "Cannot perform the operation on empty plaintext";
		internal const string SIncompleteKeyInformation = "Incomplete key information";
		internal const string SInvalidCompactEncrypted = "Invalid compact encoded encrypted JSON";
		internal const string SInvalidCompactSigned = "Invalid compact encoded signed JSON";
		internal const string SInvalidEncodedHeader = "Invalid encoded JSON signing/encryption header";
		internal const string SInvalidDecriptionInput = "Invalid decription input";
		internal const string SInvalidHeaderFormat = "Invalid JSON signing/encryption header format";
		internal const string SInvalidHeaderParams = "Invalid header params";
		internal const string SInvalidJWTFormat = "Invalid JWT format";
		internal const string SInvalidKeySet = "Key set cannot contains few keys with same ID and type";
		internal const string SInvalidKeyType = "Invalid key type";
		internal const string SInvalidKeyInformation = "Invalid key information";
		internal const string SJSONObjectExpected = "JSON object expected";
		internal const string SKeyAbsent = "Key must be provided";
		internal const string SNoneSignAlgNotAllowed = "Signing algorithm \"none\" does not allowed";
		internal const string SUnsupportedKeyFormat = "Unsupported key format";
		internal const string SUnknownSignAlgorithm = "Unknown signing algorithm";
		internal const string SUnknownKeyAlgorithm = "Unknown key encrypt/agreement algorithm";
		internal const string SUnknownEncAlgorithm = "Unknown encryption algorithm";
		internal const string SUnknownCompression = "Unknown compression";
		/// <summary>
		/// These messages are String.Format patterns. {0} receives the value or member name, and
		/// SKeyValueExpected also takes {1}.
		/// </summary>
		internal const string SEmptyValueNotAllowed = "Value \"{0}\" must not be empty";
		internal const string SHeaderMustNotExists = "Header \"{0}\" must not exists";
		internal const string SKeyValueExpected = "Expected key with value \"{0}\" set to \"{1}\"";
		internal const string SRequiredArrayNotFound = "Required array \"{0}\" not found in JSON";
		internal const string SRequiredValueNotFound = "Required value \"{0}\" not found in JSON";
		internal const string SUnsupportedKeyValue = "Key contains value \"{0}\" which is not supported";
		internal const string SValueNotFoundInHeaders = "Required value \"{0}\" not found in headers";
		internal const string SKeys = "keys";
        /// <summary>
        /// Encodes Value as UTF-8, then as base64, then converts it to the URL-safe alphabet.
        /// Base64UrlDecode undoes the same three steps in reverse order.
        /// </summary>
        public static string Base64UrlEncode(string Value)
        {
            return Base64UrlEncodeBytes(SBStrUtils.__Global.StrToUTF8(Value));
        }

        public static string Base64UrlDecode(string Value)
        {
            return SBStrUtils.__Global.UTF8ToStr(SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.Base64UrlToBase64(Value)));
        }

        internal static string Base64UrlEncodeBytes(byte[] Value)
        {
            return SBEncoding.__Global.Base64ToBase64Url(SBEncoding.__Global.Base64EncodeArray(Value, false));
        }

        /// <summary>
        /// Null and zero-length arrays are both rejected. For example, a null Value with ValueName
        /// "payload" throws with the message Value "payload" must not be empty.
        /// </summary>
        internal static void CheckJSONNotEmpty(byte[] Value, string ValueName)
        {
            byte[] a = Value;
            int b;
            if (Value != null)
            {
                b = a.Length;
            }
            else
            {
                b = 0;
            }

            if (b == 0)
            {
                throw new EElJWCryptoError(String.Format(SEmptyValueNotAllowed, ValueName));
            }
        }

        /// <summary>
        /// Returns JSON cast to an object, or throws SJSONObjectExpected for any other entity and
        /// for null. With FreeOnError the entity is freed before the throw, but only this method's
        /// copy of the reference is cleared, so the caller's variable still points at the freed
        /// entity and must not be used.
        /// </summary>
        internal static TElJsonObject GetJSONObject(TElJsonEntity JSON, bool FreeOnError)
        {
            TElJsonObject a;
            if ((JSON as TElJsonObject) != null)
            {
                a = JSON as TElJsonObject;
            }
            else
            {
                if (FreeOnError)
                {
                    object b = JSON;
                    SBUtils.__Global.FreeAndNil(ref b);
                    JSON = (TElJsonEntity)b;
                }

                throw new EElJWCryptoError(SJSONObjectExpected);
            }

            return a;
        }

        /// <summary>
        /// A missing member throws SRequiredValueNotFound naming it. A present member is read
        /// through AsString.
        /// </summary>
        internal static string GetJSONValue(TElJsonObject JSON, string ValueName)
        {
            TElJsonValue a = (TElJsonValue)JSON.GetValueIfExists(ValueName);
            string b;
            if (a != null)
            {
                b = a.AsString;
            }
            else
            {
                throw new EElJWCryptoError(String.Format(SRequiredValueNotFound, ValueName));
            }

            return b;
        }

        /// <summary>
        /// Same lookup, but a missing member yields DefValue instead of an error.
        /// </summary>
        internal static string GetJSONValueIfExists(TElJsonObject JSON, string ValueName, string DefValue)
        {
            TElJsonValue a = (TElJsonValue)JSON.GetValueIfExists(ValueName);
            string b;
            if (a != null)
            {
                b = a.AsString;
            }
            else
            {
                b = DefValue;
            }

            return b;
        }

        /// <summary>
        /// Url selects base64url decoding; otherwise standard base64 is used. A missing member
        /// throws when MustExists is set and otherwise yields a zero-length array, so callers can
        /// test Length rather than null.
        /// </summary>
        internal static byte[] GetJSONByteArray(TElJsonObject JSON, string ValueName, bool MustExists, bool Url, bool Int)
        {
            TElJsonValue a = (TElJsonValue)JSON.GetValueIfExists(ValueName);
            byte[] b = default(byte[]);
            if (a != null)
            {
                if (Url)
                {
                    b = SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.Base64UrlToBase64(a.AsString));
                }
                else
                {
                    b = SBEncoding.__Global.Base64DecodeArray(a.AsString);
                }
            }
            else
            {
                if (MustExists)
                {
                    throw new EElJWCryptoError(String.Format(SRequiredValueNotFound, ValueName));
                }

                SBUtils.__Global.SetLength(ref b, 0);
            }

            return b;
        }

        /// <summary>
        /// Both wrappers decode base64url and differ only in the Int argument they pass through.
        /// </summary>
        internal static byte[] GetJSONByteArrayUrl(TElJsonObject JSON, string ValueName, bool MustExists)
        {
            return GetJSONByteArray(JSON, ValueName, MustExists, true, false);
        }

        internal static byte[] GetJSONByteArrayUrlInt(TElJsonObject JSON, string ValueName, bool MustExists)
        {
            return GetJSONByteArray(JSON, ValueName, MustExists, true, true);
        }

        /// <summary>
        /// Returns the number of tokens the tokenizer yields for Value split on '.', with empty
        /// tokens requested and spaces trimmed, rather than a yes/no answer. The caller decides
        /// which count it accepts. The tokenizer is freed in finally.
        /// </summary>
        internal static int IsCompactSerialized(string Value)
        {
            string a = default(string);
            int b = 0;
            SBStringList.TElStringTokenizer c = new SBStringList.TElStringTokenizer();
            try
            {
                c.Delimiters = ".";
                c.TrimSpaces = true;
                c.ReturnEmptyTokens = true;
                c.SourceString = Value;
                while (true)
                {
                    if (!c.GetNext(ref a))
                    {
                        break;
                    }
                    b++;
                }
            }
            finally
            {
                object d = c;
                SBUtils.__Global.FreeAndNil(ref d);
                c = (SBStringList.TElStringTokenizer)d;
            }

            return b;
        }

        /// <summary>
        /// Encrypts Value with a password using A128CBC-HS256 for the content and
        /// PBES2-HS256+A128KW to wrap the key. It sets cty in the protected header to jwk+json and
        /// returns the compact serialization. The return value is computed before the finally block
        /// frees the encryptor.
        /// </summary>
        internal static string JWEncrypt(string Value, string Password, SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager)
        {
            TElJWEncryption a = new TElJWEncryption();
            try
            {
                a.CryptoProviderManager = CryptoProviderManager;
                a.EncAlgorithm = TSBJWEncAlgorithm.jwealA128CBC_HS256;
                a.KeyAlgorithm = TSBJWKeyAlgorithm.jwkalPBES2_HS256_A128KW;
                a.ProtectedHeader.SetStringValue("cty", "jwk+json");
                a.PlaintextAsString = Value;
                return a.EncryptToCompact(Password);
            }
            finally
            {
                object b = a;
                SBUtils.__Global.FreeAndNil(ref b);
                a = (TElJWEncryption)b;
            }
        }

        /// <summary>
        /// Returns the decrypted plaintext as a JSON object, or null when TryDecrypt reports
        /// failure or throws, so callers cannot tell those cases apart. Exceptions from
        /// CreatePasswordKey lie outside the inner catch and propagate. The key is freed before the
        /// encryptor.
        /// </summary>
        internal static TElJsonObject JWDecrypt(string Value, string Password, SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager)
        {
            TElJWEncryption a = new TElJWEncryption();
            TElJWKey b;
            TElJsonObject c;
            object d;
            try
            {
                a.CryptoProviderManager = CryptoProviderManager;
                b = a.CreatePasswordKey(Password);
                try
                {
                    try
                    {
                        if (a.TryDecrypt(Value, b))
                        {
                            c = a.PlaintextAsJSON;
                        }
                        else
                        {
                            c = null;
                        }
                    }
                    catch (Exception)
                    {
                        c = null;
                    }
                }
                finally
                {
                    d = b;
                    SBUtils.__Global.FreeAndNil(ref d);
                    b = (TElJWKey)d;
                }
            }
            finally
            {
                d = a;
                SBUtils.__Global.FreeAndNil(ref d);
                a = (TElJWEncryption)d;
            }

            return c;
        }

        /// <summary>
        /// Clears List first, so a missing optional array leaves it empty. The do-while is a
        /// counted loop: b ends up equal to Length, and an empty array (Length - 1 = -1) skips the
        /// body. For example, an array of 3 strings gives b = 3, and c runs 0, 1, 2, decoding and
        /// appending each element in order.
        /// </summary>
        internal static void ParseJSONByteArrayList(TElJsonObject JSON, string ValueName, SBUtils.TElByteArrayList List, bool MustExists, bool Url)
        {
            List.Clear();
            TElJsonArray a = JSON.GetArrayIfExists(ValueName);
            if (a != null)
            {
                int b = a.Length - 1;
                int c = 0;
                if (c <= b)
                {
                    b++;
                    do
                    {
                        byte[] d;
                        if (Url)
                        {
                            d = SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.Base64UrlToBase64(a.GetStringValue(c)));
                        }
                        else
                        {
                            d = SBEncoding.__Global.Base64DecodeArray(a.GetStringValue(c));
                        }

                        List.Add(d);
                        c++;
                    }
                    while (c != b);
                }
            }
            else if (MustExists)
            {
                throw new EElJWCryptoError(String.Format(SRequiredArrayNotFound, ValueName));
            }
        }

        /// <summary>
        /// Walks the enum from jwkEllipticCurve to jwkRSA inclusive, with b bumped one past the
        /// last value to act as the stop mark. It returns the first value whose table name matches;
        /// no match gives jwkUnknown. The name table has to follow the enum's order.
        /// </summary>
        internal static TSBJWKeyType ParseKeyType(string Value)
        {
            TSBJWKeyType a = TSBJWKeyType.jwkUnknown;
            TSBJWKeyType b = TSBJWKeyType.jwkRSA;
            TSBJWKeyType c = TSBJWKeyType.jwkEllipticCurve;
            if ((c) <= (b))
            {
                b = (TSBJWKeyType)((int)b + 1);
                do
                {
                    if (SBStrUtils.__Global.StringEquals(Value, __Global.SKeyTypeValues[((int)c)], true))
                    {
                        a = c;
                        break;
                    }

                    c = (TSBJWKeyType)((int)c + 1);
                } while (c != b);
            }

            return a;
        }

        /// <summary>
        /// Same walk over jwsalHS256 to jwsalNone, so the string none parses to jwsalNone and is
        /// not rejected here. Unmatched text gives jwsalUnknown.
        /// </summary>
        internal static TSBJWSignAlgorithm ParseSignAlgorithm(string Value)
        {
            TSBJWSignAlgorithm a = TSBJWSignAlgorithm.jwsalUnknown;
            TSBJWSignAlgorithm b = TSBJWSignAlgorithm.jwsalNone;
            TSBJWSignAlgorithm c = TSBJWSignAlgorithm.jwsalHS256;
            if ((c) <= (b))
            {
                b = (TSBJWSignAlgorithm)((int)b + 1);
                do
                {
                    if (SBStrUtils.__Global.StringEquals(Value, __Global.SSignAlgorithmValues[((int)c)], true))
                    {
                        a = c;
                        break;
                    }

                    c = (TSBJWSignAlgorithm)((int)c + 1);
                } while (c != b);
            }

            return a;
        }

        /// <summary>
        /// Same walk from jwkalDirect to jwkalPBES2_HS512_A256KW; unmatched text gives
        /// jwkalUnknown.
        /// </summary>
        internal static TSBJWKeyAlgorithm ParseKeyAlgorithm(string Value)
        {
            TSBJWKeyAlgorithm a = TSBJWKeyAlgorithm.jwkalUnknown;
            TSBJWKeyAlgorithm b = TSBJWKeyAlgorithm.jwkalPBES2_HS512_A256KW;
            TSBJWKeyAlgorithm c = TSBJWKeyAlgorithm.jwkalDirect;
            if ((c) <= (b))
            {
                b = (TSBJWKeyAlgorithm)((int)b + 1);
                do
                {
                    if (SBStrUtils.__Global.StringEquals(Value, __Global.SKeyAlgorithmValues[((int)c)], true))
                    {
                        a = c;
                        break;
                    }

                    c = (TSBJWKeyAlgorithm)((int)c + 1);
                } while (c != b);
            }

            return a;
        }

        /// <summary>
        /// Unlike the other parsers this one has no unknown value to return. It returns on the
        /// first match between jwealA128CBC_HS256 and jwealA256GCM and throws SUnknownEncAlgorithm
        /// otherwise.
        /// </summary>
        internal static TSBJWEncAlgorithm ParseEncAlgorithm(string Value)
        {
            TSBJWEncAlgorithm a = TSBJWEncAlgorithm.jwealA256GCM;
            TSBJWEncAlgorithm b = TSBJWEncAlgorithm.jwealA128CBC_HS256;
            if ((b) <= (a))
            {
                a = (TSBJWEncAlgorithm)((int)a + 1);
                do
                {
                    if (SBStrUtils.__Global.StringEquals(Value, __Global.SEncAlgorithmValues[((int)b)], true))
                    {
                        TSBJWEncAlgorithm c = b;
                        return c;
                    }

                    b = (TSBJWEncAlgorithm)((int)b + 1);
                } while (b != a);
            }

            throw new EElJWCryptoError(SUnknownEncAlgorithm);
        }

        /// <summary>
        /// DEF (SCompressionValues[1]) maps to deflate and an empty string to no compression. Any
        /// other text throws SUnknownCompression.
        /// </summary>
        internal static TSBJWCompression ParseCompression(string Value)
        {
            TSBJWCompression a;
            if (SBStrUtils.__Global.StringEquals(Value, __Global.SCompressionValues[1], true))
            {
                a = TSBJWCompression.jwcDeflate;
            }
            else if (SBStrUtils.__Global.StringIsEmpty(Value))
            {
                a = TSBJWCompression.jwcNone;
            }
            else
            {
                throw new EElJWCryptoError(SUnknownCompression);
            }

            return a;
        }

        /// <summary>
        /// Empty values are skipped, neither written nor deleted, so an existing member of that
        /// name keeps its old value.
        /// </summary>
        internal static void SaveStringToJSON(TElJsonObject JSON, string Name, string Value)
        {
            if (!SBStrUtils.__Global.StringIsEmpty(Value))
            {
                JSON.SetStringValue(Name, Value);
            }
        }

        /// <summary>
        /// Null and zero-length arrays are skipped the same way. Otherwise the bytes are written as
        /// base64url when Url is set, and as standard base64 if not.
        /// </summary>
        internal static void SaveByteArrayToJSON(TElJsonObject JSON, string Name, byte[] Value, bool Url)
        {
            byte[] a = Value;
            int b;
            if (Value != null)
            {
                b = a.Length;
            }
            else
            {
                b = 0;
            }

            if (b > 0)
            {
                if (Url)
                {
                    JSON.SetStringValue(Name, SBEncoding.__Global.Base64ToBase64Url(SBEncoding.__Global.Base64EncodeArray(Value, false)));
                }
                else
                {
                    JSON.SetStringValue(Name, SBEncoding.__Global.Base64EncodeArray(Value, false));
                }
            }
        }

        internal static void SaveByteArrayUrlToJSON(TElJsonObject JSON, string Name, byte[] Value)
        {
            SaveByteArrayToJSON(JSON, Name, Value, true);
        }

        /// <summary>
        /// Writes exactly as SaveByteArrayUrlToJSON does.
        /// </summary>
        internal static void SaveByteArrayUrlIntToJSON(TElJsonObject JSON, string Name, byte[] Value)
        {
            SaveByteArrayToJSON(JSON, Name, Value, true);
        }

        /// <summary>
        /// Unlike the single-array writer, an empty List still writes an empty JSON array under
        /// Name. Elements are encoded in list order, and the temporary array is freed in finally
        /// after SetArray.
        /// </summary>
        internal static void SaveByteArrayListToJSON(TElJsonObject JSON, string Name, SBUtils.TElByteArrayList List, bool Url)
        {
            TElJsonArray a = new TElJsonArray();
            try
            {
                int b = List.Count - 1;
                int c = 0;
                if (c <= b)
                {
                    b++;
                    do
                    {
                        if (Url)
                        {
                            a.Append(SBEncoding.__Global.Base64ToBase64Url(SBEncoding.__Global.Base64EncodeArray(List[c], false)));
                        }
                        else
                        {
                            a.Append(SBEncoding.__Global.Base64EncodeArray(List[c], false));
                        }

                        c++;
                    } while (c != b);
                }

                JSON.SetArray(Name, a);
            }
            finally
            {
                object d = a;
                SBUtils.__Global.FreeAndNil(ref d);
                a = (TElJsonArray)d;
            }
        }

        /// <summary>
        /// Truncates toward zero: 2.9 gives 2 and -2.9 gives -2. TElJWToken.Update passes minute
        /// offsets times 60 through it, so -1.01 minutes becomes -60 seconds, not -61.
        /// </summary>
        internal static int DoubleToInteger(double Value)
        {
            return (int)Math.Truncate(Value);
        }

        //<summary>
        //Key types.
        //</summary>
        //<remarks>
        //<para>
        //List of the supported names of key types that correspond to TSBJWKeyType type values.
        //</para>
        //</remarks>
        public static readonly string[] SKeyTypeValues = new string[] { ("" ), ("EC"), ("oct"), ("RSA") };
        //<summary>
        //Signing algorithms.
        //</summary>
        //<remarks>
        //<para>
        //List of the supported names of signing algorithms that correspond to TSBJWSignAlgorithm type values.
        //</para>
        //</remarks>
        public static readonly string[] SSignAlgorithmValues = new string[] { ("" ), ("HS256"), ("HS384"), ("HS512"), ("RS256"), ("RS384"), ("RS512"), ("ES256"), ("ES384"), ("ES512"), ("PS256"), ("PS384"), ("PS512"), ("none") };
        //<summary>
        //Supported key encryption and key agreement algorithms.
        //</summary>
        //<remarks>
        //<para>
        //List of the supported names of key encrypt/agreement algorithms that correspond to TSBJWKeyAlgorithm type values.
        //</para>
        //</remarks>
        public static readonly string[] SKeyAlgorithmValues = new string[] { ("" ), ("dir"), ("RSA1_5"), ("RSA-OAEP"), ("RSA-OAEP-256"), ("A128KW"), ("A192KW"), ("A256KW"), ("ECDH-ES"), ("ECDH-ES+A128KW"), ("ECDH-ES+A192KW"), ("ECDH-ES+A256KW"), ("A128GCMKW"), ("A192GCMKW"), ("A256GCMKW"), ("PBES2-HS256+A128KW"), ("PBES2-HS384+A192KW"), ("PBES2-HS512+A256KW") };
        //<summary>
        //Supported encryption algorithms.
        //</summary>
        //<remarks>
        //<para>
        //List of the supported names of encryption algorithms that correspond to TSBJWEncAlgorithm type values.
        //</para>
        //</remarks>
        public static readonly string[] SEncAlgorithmValues = new string[] { ("A128CBC-HS256"), ("A192CBC-HS384"), ("A256CBC-HS512"), ("A128GCM"), ("A192GCM"), ("A256GCM") };
        //<summary>
        //Values of the "zip" field of header.
        //</summary>
        //<remarks>
        //<para>
        //List of the supported names of values of the "zip" field of header that correspond to TSBJWCompression type values.
        //</para>
        //</remarks>
        public static readonly string[] SCompressionValues = new string[] { ("" ), ("DEF") };
        //<summary>
        //"crv" field values of EC keys.
        //</summary>
        //<remarks>
        //<para>
        //These names are used by the "crv" field of EC keys.
        //</para>
        //</remarks>
        public static readonly string[] SECCurveValues = new string[] { ("" ), ("P-256"), ("P-384"), ("P-521") };
        //<summary>
        //Lengths of EC field parameters.
        //</summary>
        //<remarks>
        //<para>
        //These parameters are used in calculation of length of "d", "x" and "y" EC key fields.
        //</para>
        //</remarks>
        public static readonly int[] ECCurveBits = new int[] { 0, 256, 384, 521 };
        //<summary>
        //Permitted usages.
        //</summary>
        //<remarks>
        //<para>
        //This values are used by the "use" field of key.
        //</para>
        //</remarks>
        public static readonly string[] SKeyUseValues = new string[] { ("" ), ("sig"), ("enc") };
        //<summary>
        //Types of key used for signing.
        //</summary>
        //<remarks>
        //<para>
        //List of types of keys used by the algorithms that correspond to TSBJWSignAlgorithm type values.
        //</para>
        //</remarks>
        public static readonly TSBJWKeyType[] SignAlgKeys = new TSBJWKeyType[] { TSBJWKeyType.jwkUnknown, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkUnknown };
        //<summary>
        //Bitlength of signing keys.
        //</summary>
        //<remarks>
        //<para>
        //Bitlength of signing keys corresponding to TSBJWSignAlgorithm type values.
        //</para>
        //</remarks>
        public static readonly int[] SignAlgBits = new int[] { 0, 256, 384, 512, 2048, 2048, 2048, 256, 384, 521, 2048, 2048, 2048, 0 };
        //<summary>
        //Types of keys used by key encryption or key agreement algorithms.
        //</summary>
        //<remarks>
        //<para>
        //List of types of keys used by the key encryption and key agreement algorithms.
        //</para>
        //</remarks>
        public static readonly TSBJWKeyType[] KeyAlgKeys = new TSBJWKeyType[] { TSBJWKeyType.jwkUnknown, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence };
        //<summary>
        //Bitlength of key encryption keys.
        //</summary>
        //<remarks>
        //<para>
        //Bitlength of key encryption keys corresponding to TSBJWKeyAlgorithm type values.
        //</para>
        //</remarks>
        public static readonly int[] KeyAlgBits = new int[] { 0, 0, 2048, 2048, 2048, 128, 192, 256, 0, 0, 0, 0, 128, 192, 256, 0, 0, 0 };
        //<summary>
        //Bitlength of content encryption keys.
        //</summary>
        //<remarks>
        //<para>
        //Bitlength of content encryption keys corresponding to TSBJWEncAlgorithm type values.
        //</para>
        //</remarks>
        public static readonly int[] EncAlgBits = new int[] { 256, 384, 512, 128, 192, 256 };
        //<summary>
        //Identifiers of encryption algorithms.
        //</summary>
        //<remarks>
        //<para>
        //Identifiers of encryption algorithms corresponding to TSBJWEncAlgorithm type values.
        //</para>
        //</remarks>
        public static readonly int[] EncAlgID = new int[] { 28677, 28678, 28679, 28677, 28678, 28679 };
        //<summary>
        //Identifiers of hashing algorithms used by encryption.
        //</summary>
        //<remarks>
        //<para>
        //Identifiers of hashing algorithms used by the encryption algorithms corresponding to TSBJWEncAlgorithm type values.
        //</para>
        //</remarks>
        public static readonly int[] EncHashAlgID = new int[] { 29443, 29444, 29445, 0, 0, 0 };
        //<summary>
        //Sizes of initialization vector.
        //</summary>
        //<remarks>
        //<para>
        //Sizes of initialization vector corresponding to TSBJWEncAlgorithm type values.
        //</para>
        //</remarks>
        public static readonly int[] EncIVSize = new int[] { 16, 16, 16, 12, 12, 12 };
        //<summary>
        //Results of validation.
        //</summary>
        //<remarks>
        //<para>
        //Results of validation.
        //</para>
        //</remarks>
        public static readonly TSBJWValidationResult[] VerificationResults = new TSBJWValidationResult[] { TSBJWValidationResult.jwvrSuccess, TSBJWValidationResult.jwvrInvalidSignature, TSBJWValidationResult.jwvrKeyNotFound, TSBJWValidationResult.jwvrFailure };
    }

	/// <summary>
	/// Unit adds nothing to __Global. It inherits every static helper, constant and table, so they
	/// can be reached under either class name.
	/// </summary>
	[ComVisible(true)]
	public class Unit : __Global
	{
	}
}

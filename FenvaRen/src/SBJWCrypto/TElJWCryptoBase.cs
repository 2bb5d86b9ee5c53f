namespace SBJWCrypto
{
	using System;
	using System.Runtime.InteropServices;
	using System.ComponentModel;
	
	using SBUtils;
	using SBCryptoProv;
	using SBRandom;
	using SBHashFunction;
	using SBStringList;
	using SBJSON;
	
	/// <summary>
	///  The class is a parent class for all JSON Web primitives
	/// </summary>
	[ComVisible(true)]
	public class TElJWCryptoBase : TSBComponentBase
	{
		
		protected internal TElCustomCryptoProviderManager FCryptoProviderManager;
		
		protected internal byte[] FData;
		
		protected internal String FKeyHeaderParams;
		
		protected internal TElStringList FKeyHeaderParamsList;
		
		protected internal TElJsonObject FProtectedHeader;
		
		protected internal TElJsonObject FUnprotectedHeader;
		
		protected internal String FUnprotectedHeaderParams;
		
		protected internal TElStringList FUnprotectedHeaderParamsList;
		
		protected internal String FPerRecipientHeaderParams;
		
		protected internal TElStringList FPerRecipientHeaderParamsList;
		
		
		protected internal TElCustomCryptoProviderManager GetCPM()
		{
			return FCryptoProviderManager;
		}
		
		
		/// <summary>
		/// An explicit Key takes precedence over KeySet. An incompatible Key yields null without
		/// the set being consulted.
		/// </summary>
		protected internal TElJWKey GetKey(String KeyID, TSBJWKeyType KeyType, int Bits, int Index, TElJWKey Key, TElJWKeySet KeySet)
		{
			TElJWKey Result;
			if ((Key != null))
			{
				if (Key.IsCompatible(GetKeyUse(false), KeyType, Bits))
				{
					Result = Key;
				}
				else
				{
					Result = null;
				}
				
			}
			else if ((KeySet != null))
			{
				Result = KeySet.GetBetterKey(KeyID, GetKeyUse(false), KeyType, Bits, Index);
			}
			else
			{
				Result = null;
			}
			
			return Result;
		}
		
		
		/// <summary>
		/// The required use comes from the concrete subclass: signature or encryption.
		/// IgnoreKeyUse, or any other subclass, gives unknown, which the key checks treat as no use
		/// requirement.
		/// </summary>
		protected internal TSBJWKeyUse GetKeyUse(bool IgnoreKeyUse)
		{
			TSBJWKeyUse Result;
			if ((!IgnoreKeyUse) && (this is TElJWSignature))
			{
				Result = TSBJWKeyUse.jwuseSignature;
			}
			else if ((!IgnoreKeyUse) && (this is TElJWEncryption))
			{
				Result = TSBJWKeyUse.jwuseEncryption;
			}
			else
			{
				Result = TSBJWKeyUse.jwuseUnknown;
			}
			
			return Result;
		}
		
		
		/// <summary>
		/// Returns exactly Len bytes from the library's random generator.
		/// </summary>
		protected internal byte[] GetRandom(int Len)
		{
			byte[] Result = default(byte[]);
			SBUtils.__Global.SetLength(ref Result, Len);
			SBRandom.__Global.SBRndGenerate(Result, 0, Len);
			return Result;
		}
		
		
		/// <summary>
		/// Lookup order is per-recipient header, then protected, then unprotected. ProtectedHeader
		/// is read without a null check, so it must not be null.
		/// </summary>
		protected internal int GetIntValueFromHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, bool MustExists, String ValueName, int DefValue)
		{
			int Result;
			if ((PerRecipientHeader != null) && (PerRecipientHeader.ValueExists(ValueName)))
			{
				Result = (int)(PerRecipientHeader.GetIntegerValue(ValueName));
			}
			else if (ProtectedHeader.ValueExists(ValueName))
			{
				Result = (int)(ProtectedHeader.GetIntegerValue(ValueName));
			}
			else if ((UnprotectedHeader != null) && (UnprotectedHeader.ValueExists(ValueName)))
			{
				Result = (int)(UnprotectedHeader.GetIntegerValue(ValueName));
			}
			else if (!MustExists)
			{
				Result = DefValue;
			}
			else
			{
				throw new EElJWCryptoError(String.Format("Required value \"{0}\" not found in headers", ValueName));
			}
			
			return Result;
		}
		
		
		/// <summary>
		/// Same lookup order as the integer variant. Null is returned when the value is missing and
		/// not required.
		/// </summary>
		protected internal TElJsonObject GetObjectValueFromHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, bool MustExists, String ValueName)
		{
			TElJsonObject Result;
			if ((PerRecipientHeader != null) && (PerRecipientHeader.ValueExists(ValueName)))
			{
				Result = PerRecipientHeader.GetObject(ValueName);
			}
			else if (ProtectedHeader.ValueExists(ValueName))
			{
				Result = ProtectedHeader.GetObject(ValueName);
			}
			else if ((UnprotectedHeader != null) && (UnprotectedHeader.ValueExists(ValueName)))
			{
				Result = UnprotectedHeader.GetObject(ValueName);
			}
			else if (!MustExists)
			{
				Result = null;
			}
			else
			{
				throw new EElJWCryptoError(String.Format("Required value \"{0}\" not found in headers", ValueName));
			}
			
			return Result;
		}
		
		
		/// <summary>
		/// Same lookup order. DefValue is returned only when the value is missing and MustExists is
		/// false.
		/// </summary>
		protected internal String GetStringValueFromHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, bool MustExists, String ValueName, String DefValue)
		{
			String Result;
			if ((PerRecipientHeader != null) && (PerRecipientHeader.ValueExists(ValueName)))
			{
				Result = PerRecipientHeader.GetStringValue(ValueName);
			}
			else if (ProtectedHeader.ValueExists(ValueName))
			{
				Result = ProtectedHeader.GetStringValue(ValueName);
			}
			else if ((UnprotectedHeader != null) && (UnprotectedHeader.ValueExists(ValueName)))
			{
				Result = UnprotectedHeader.GetStringValue(ValueName);
			}
			else if (!MustExists)
			{
				Result = DefValue;
			}
			else
			{
				throw new EElJWCryptoError(String.Format("Required value \"{0}\" not found in headers", ValueName));
			}
			
			return Result;
		}
		
		
		/// <summary>
		/// Placement rule: the per-recipient header if the name is listed in the per-recipient
		/// params; else the unprotected header if it already holds the name or lists it; else the
		/// protected header. Copies in the other headers are deleted so the value lives in one
		/// place. This variant dereferences ProtectedHeader in its first two branches.
		/// </summary>
		protected internal void SetIntValueInHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, String ValueName, int Value)
		{
			if ((PerRecipientHeader != null) && (FPerRecipientHeaderParamsList.IndexOf(ValueName) >= 0))
			{
				PerRecipientHeader.SetIntegerValue(ValueName, Value);
				ProtectedHeader.DeleteValue(ValueName);
				if ((UnprotectedHeader != null))
				{
					UnprotectedHeader.DeleteValue(ValueName);
				}
			}
			else if ((UnprotectedHeader != null) && ((!UnprotectedHeader.ValueExists(ValueName)) ? FUnprotectedHeaderParamsList.IndexOf(ValueName) >= 0 : true))
			{
				UnprotectedHeader.SetIntegerValue(ValueName, Value);
				ProtectedHeader.DeleteValue(ValueName);
			}
			else if ((ProtectedHeader != null))
			{
				ProtectedHeader.SetIntegerValue(ValueName, Value);
			}
		}
		
		
		/// <summary>
		/// Same placement rule as the integer variant, with null checks on every header.
		/// </summary>
		protected internal void SetObjectValueInHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, String ValueName, TElJsonObject Value)
		{
			if ((PerRecipientHeader != null) && (FPerRecipientHeaderParamsList.IndexOf(ValueName) >= 0))
			{
				PerRecipientHeader.SetObject(ValueName, Value);
				if ((ProtectedHeader != null))
				{
					ProtectedHeader.DeleteValue(ValueName);
				}
				if ((UnprotectedHeader != null))
				{
					UnprotectedHeader.DeleteValue(ValueName);
				}
			}
			else if ((UnprotectedHeader != null) && ((!UnprotectedHeader.ValueExists(ValueName)) ? FUnprotectedHeaderParamsList.IndexOf(ValueName) >= 0 : true))
			{
				UnprotectedHeader.SetObject(ValueName, Value);
				if ((ProtectedHeader != null))
				{
					ProtectedHeader.DeleteValue(ValueName);
				}
			}
			else if ((ProtectedHeader != null))
			{
				ProtectedHeader.SetObject(ValueName, Value);
			}
		}
		
		
		/// <summary>
		/// Same placement rule as the integer variant, with null checks on every header.
		/// </summary>
		protected internal void SetStringValueInHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, String ValueName, String Value)
		{
			if ((PerRecipientHeader != null) && (FPerRecipientHeaderParamsList.IndexOf(ValueName) >= 0))
			{
				PerRecipientHeader.SetStringValue(ValueName, Value);
				if ((ProtectedHeader != null))
				{
					ProtectedHeader.DeleteValue(ValueName);
				}
				if ((UnprotectedHeader != null))
				{
					UnprotectedHeader.DeleteValue(ValueName);
				}
			}
			else if ((UnprotectedHeader != null) && ((!UnprotectedHeader.ValueExists(ValueName)) ? FUnprotectedHeaderParamsList.IndexOf(ValueName) >= 0 : true))
			{
				UnprotectedHeader.SetStringValue(ValueName, Value);
				if ((ProtectedHeader != null))
				{
					ProtectedHeader.DeleteValue(ValueName);
				}
			}
			else if ((ProtectedHeader != null))
			{
				ProtectedHeader.SetStringValue(ValueName, Value);
			}
		}
		
		
		protected internal byte[] GetData()
		{
			return FData;
		}
		
		
		protected internal TElJsonObject GetDataAsJSON()
		{
			// FData must hold JSON text whose top level is an object.
			return __Global.GetJSONObject(TElJsonEntity.Read(FData), true);
		}
		
		
		protected internal String GetDataAsString()
		{
			// FData is read as UTF-8.
			return SBStrUtils.__Global.UTF8ToStr(FData);
		}
		
		
		protected internal void SetData(byte[] Value)
		{
			FData = Value;
		}
		
		
		protected internal void SetDataAsJSON(TElJsonObject Value)
		{
			// The serialized JSON text is converted to bytes with BytesOfString.
			FData = SBUtils.__Global.BytesOfString(Value.Write());
		}
		
		
		protected internal void SetDataAsString(String Value)
		{
			FData = SBStrUtils.__Global.StrToUTF8(Value);
		}
		
		
		protected internal void SetKeyHeaderParams(String Value)
		{
			// The value is validated before it is stored. An invalid value throws and leaves the
			// previous value and list unchanged.
			CheckHeaderParams(Value);
			FKeyHeaderParams = Value;
			SetParamsList(FKeyHeaderParamsList, Value);
		}
		
		
		protected internal void SetProtectedHeader(TElJsonObject Value)
		{
			// Assign copies content into the existing header object, so the object reference held
			// by callers stays valid.
			FProtectedHeader.Assign(Value);
		}
		
		
		protected internal void SetUnprotectedHeader(TElJsonObject Value)
		{
			FUnprotectedHeader.Assign(Value);
		}
		
		
		/// <summary>
		/// The value is validated before it is stored, so an invalid string changes nothing.
		/// </summary>
		protected internal void SetUnprotectedHeaderParams(String Value)
		{
			CheckHeaderParams(Value);
			FUnprotectedHeaderParams = Value;
			SetParamsList(FUnprotectedHeaderParamsList, Value);
		}
		
		
		/// <summary>
		/// Each comma-separated name may not contain whitespace, a comma, a colon, brackets or
		/// braces. Empty tokens are returned and contain no characters, so "kid,,alg" passes.
		/// </summary>
		protected internal static void CheckHeaderParams(String HeaderParams)
		{
			String Token = null;
			TElStringTokenizer Tokenizer = new TElStringTokenizer();
			try
			{
				Tokenizer.SourceString = HeaderParams;
				Tokenizer.Delimiters = ",";
				Tokenizer.ReturnEmptyTokens = true;
				while (true)
				{
					if (!Tokenizer.GetNext(ref Token))
					{
						break;
					}
					int I = 0;
					// A null token counts as length zero, so it is accepted.
					while (I < (Token != null ? Token.Length : 0) + 0)
					{
						if ((SBStrUtils.__Global.StringIndexOf("\t\n\r ,:[]{}", Token[I]) >= 0))
						{
							throw new EElJWCryptoError("Invalid header params");
						}
						I++;
					}
				}
			}
			finally
			{
				object __tmp10 = Tokenizer; SBUtils.__Global.FreeAndNil(ref __tmp10); Tokenizer = (TElStringTokenizer)__tmp10;
			}
		}
		
		
		protected internal static void SetParamsList(TElStringList ParamsList, String Params)
		{
			// The list is cleared first, so it reflects only the new string.
			ParamsList.Clear();
			TElStringTokenizer Tokenizer = new TElStringTokenizer();
			try
			{
				Tokenizer.SourceString = Params;
				Tokenizer.Delimiters = ",";
				Tokenizer.GetAll(ParamsList);
			}
			finally
			{
				object __tmp11 = Tokenizer; SBUtils.__Global.FreeAndNil(ref __tmp11); Tokenizer = (TElStringTokenizer)__tmp11;
			}
		}
		
		
		/// <summary>
		/// Copies key members whose names appear in KeyHeaderParams into the headers, using the
		/// same placement rule as the Set*ValueInHeaders methods. Nothing happens without a key or
		/// when no names are listed.
		/// </summary>
		protected internal void UpdateHeadersFromKey(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, TElJWKey Key)
		{
			if ((Key != null) && (FKeyHeaderParamsList.Count > 0))
			{
				// The key is saved in full, not public-only and not minimal, so every listed
				// member is available to copy.
				TElJsonObject Json = Key.SaveToJSON(false, false);
				try
				{
					int I_ = Json.Count - 1;
					int I = 0;
					if (I <= I_)
					{
						I_++;
						do
						{
							String Name = Json.NameAtIndex(I);
							if (FKeyHeaderParamsList.IndexOf(Name) >= 0)
							{
								// The value is cloned because Json is freed in the finally block
								// below.
								TElJsonEntity Value = Json.ValueAtIndex(I).Clone();
								// The per-recipient header is used if it already holds the name or
								// lists it in the per-recipient params.
								if ((PerRecipientHeader != null) && ((!PerRecipientHeader.ValueExists(Name)) ? FPerRecipientHeaderParamsList.IndexOf(Name) >= 0 : true))
								{
									PerRecipientHeader.SetValue(Name, Value);
									if ((UnprotectedHeader != null))
									{
										UnprotectedHeader.DeleteValue(Name);
									}
									if ((ProtectedHeader != null))
									{
										ProtectedHeader.DeleteValue(Name);
									}
								}
								else if ((UnprotectedHeader != null) && ((!UnprotectedHeader.ValueExists(Name)) ? FUnprotectedHeaderParamsList.IndexOf(Name) >= 0 : true))
								{
									UnprotectedHeader.SetValue(Name, Value);
									if ((ProtectedHeader != null))
									{
										ProtectedHeader.DeleteValue(Name);
									}
								}
								else if ((ProtectedHeader != null))
								{
									ProtectedHeader.SetValue(Name, Value);
								}
							}
							I++;
						}
						while (I != I_);
					}
					
				}
				finally
				{
					object __tmp12 = Json; SBUtils.__Global.FreeAndNil(ref __tmp12); Json = (TElJsonObject)__tmp12;
				}
			}
		}
		
		/// <summary>
		///  The class constructor.
		/// </summary>
		public TElJWCryptoBase() : base()
		{
			// The list must exist before SetKeyHeaderParams fills it. "kid" is the default key
			// header parameter.
			FKeyHeaderParamsList = new TElStringList();
			SetKeyHeaderParams("kid");
			// Data starts as an empty byte array, never null.
			FData = SBUtils.__Global.EmptyArray();
			FProtectedHeader = new TElJsonObject();
			FUnprotectedHeader = new TElJsonObject();
			FUnprotectedHeaderParams = SBStrUtils.__Global.EmptyString;
			FUnprotectedHeaderParamsList = new TElStringList();
			FPerRecipientHeaderParams = SBStrUtils.__Global.EmptyString;
			FPerRecipientHeaderParamsList = new TElStringList();
		}
		
		/// <summary>
		///  The class destructor.
		/// </summary>
		public override void Destroy()
		{
			object __tmp13 = FUnprotectedHeader; SBUtils.__Global.FreeAndNil(ref __tmp13); FUnprotectedHeader = (TElJsonObject)__tmp13;
			object __tmp14 = FPerRecipientHeaderParamsList; SBUtils.__Global.FreeAndNil(ref __tmp14); FPerRecipientHeaderParamsList = (TElStringList)__tmp14;
			object __tmp15 = FUnprotectedHeader; SBUtils.__Global.FreeAndNil(ref __tmp15); FUnprotectedHeader = (TElJsonObject)__tmp15;
			object __tmp16 = FUnprotectedHeaderParamsList; SBUtils.__Global.FreeAndNil(ref __tmp16); FUnprotectedHeaderParamsList = (TElStringList)__tmp16;
			object __tmp17 = FProtectedHeader; SBUtils.__Global.FreeAndNil(ref __tmp17); FProtectedHeader = (TElJsonObject)__tmp17;
			object __tmp18 = FKeyHeaderParamsList; SBUtils.__Global.FreeAndNil(ref __tmp18); FKeyHeaderParamsList = (TElStringList)__tmp18;
			base.Destroy();
		}
		
		/// <summary>
		///  Calculates HMAC.
		/// </summary>
		/// <param name="HashAlgID">
		///  The underlying hash algorithm to use.
		/// </param>
		/// <param name="Key">
		///  Key material.
		/// </param>
		/// <param name="HashInput">
		///  Hash input.
		/// </param>
		/// <returns>
		///  Hash.
		/// </returns>
		public byte[] CalcHMACSHA(int HashAlgID, byte[] Key, byte[] HashInput)
		{
			// The key material outlives the hash function built on it and is freed after it.
			TElHMACKeyMaterial KeyMaterial = new TElHMACKeyMaterial(GetCPM(), null);
			try
			{
				KeyMaterial.Key = Key;
				TElHashFunction Hash = new TElHashFunction(HashAlgID, KeyMaterial, GetCPM(), null);
				try
				{
					Hash.Update(HashInput);
					// The result is taken before the finally block frees the hash function.
					return Hash.Finish();
				}
				finally
				{
					object __tmp19 = Hash; SBUtils.__Global.FreeAndNil(ref __tmp19); Hash = (TElHashFunction)__tmp19;
				}
			}
			finally
			{
				object __tmp20 = KeyMaterial; SBUtils.__Global.FreeAndNil(ref __tmp20); KeyMaterial = (TElHMACKeyMaterial)__tmp20;
			}
		}
		
		/// <summary>
		///  Creates an empty JWK.
		/// </summary>
		/// <returns>
		///  JWK instance.
		/// </returns>
		public TElJWKey CreateKey()
		{
			return new TElJWKey(this);
		}
		
		/// <summary>
		///  Creates JWK from string.
		/// </summary>
		/// <param name="Value">
		///  String specifying JWK.
		/// </param>
		/// <returns>
		///  JWK instance.
		/// </returns>
		public TElJWKey CreateKey(String Value)
		{
			return CreateKey(Value, "", false);
		}
		
		/// <summary>
		///  Creates JWK from string.
		/// </summary>
		/// <param name="Value">
		///  String specifying JWK.
		/// </param>
		/// <param name="IgnoreKeyUse">
		///  Whether the jwkUse component of JWK is ignored.
		/// </param>
		/// <returns>
		///  JWK instance.
		/// </returns>
		public TElJWKey CreateKey(String Value, bool IgnoreKeyUse)
		{
			return CreateKey(Value, "", IgnoreKeyUse);
		}
		
		/// <summary>
		///  Creates JWK from string.
		/// </summary>
		/// <param name="Value">
		///  String specifying JWK.
		/// </param>
		/// <param name="Password">
		///  Password (only for compact serialized JWK).
		/// </param>
		/// <param name="IgnoreKeyUse">
		///  Whether the jwkUse component of JWK is ignored.
		/// </param>
		/// <returns>
		///  JWK instance.
		/// </returns>
		public TElJWKey CreateKey(String Value, String Password, bool IgnoreKeyUse)
		{
			TElJWKey Result = new TElJWKey(this);
			try
			{
				// The key's required use follows the subclass unless IgnoreKeyUse is set.
				Result.LoadFromString(Value, Password, GetKeyUse(IgnoreKeyUse), TSBJWKeyType.jwkUnknown);
			}
			catch (Exception E)
			{
				object __tmp21 = Result; SBUtils.__Global.FreeAndNil(ref __tmp21); Result = (TElJWKey)__tmp21;
				throw;
			}
			
			return Result;
		}
		
		/// <summary>
		///  Creates JWK from JSON object.
		/// </summary>
		/// <param name="JSON">
		///  JSON object specifying JWK.
		/// </param>
		/// <returns>
		///  JWK instance.
		/// </returns>
		public TElJWKey CreateKeyFromJSON(TElJsonObject JSON)
		{
			return CreateKeyFromJSON(JSON, false);
		}
		
		/// <summary>
		///  Creates JWK from JSON object.
		/// </summary>
		/// <param name="JSON">
		///  JSON object specifying JWK.
		/// </param>
		/// <param name="IgnoreKeyUse">
		///  Whether the jwkUse component of JWK is ignored.
		/// </param>
		/// <returns>
		///  JWK instance.
		/// </returns>
		public TElJWKey CreateKeyFromJSON(TElJsonObject JSON, bool IgnoreKeyUse)
		{
			TElJWKey Result = new TElJWKey(this);
			try
			{
				Result.LoadFromJSON(JSON, GetKeyUse(IgnoreKeyUse), TSBJWKeyType.jwkUnknown);
			}
			catch (Exception E)
			{
				object __tmp22 = Result; SBUtils.__Global.FreeAndNil(ref __tmp22); Result = (TElJWKey)__tmp22;
				throw;
			}
			
			return Result;
		}
		
		/// <summary>
		///  Creates an empty JWKSet.
		/// </summary>
		/// <returns>
		///  JWKSet instance.
		/// </returns>
		public TElJWKeySet CreateKeySet()
		{
			return new TElJWKeySet(this);
		}
		
		/// <summary>
		///  Creates JWKSet from string.
		/// </summary>
		/// <param name="Value">
		///  String specifying JWKSet.
		/// </param>
		/// <returns>
		///  JWKSet instance.
		/// </returns>
		public TElJWKeySet CreateKeySet(String Value)
		{
			return CreateKeySet(Value, "", false);
		}
		
		/// <summary>
		///  Creates JWKSet from string.
		/// </summary>
		/// <param name="Value">
		///  String specifying JWKSet.
		/// </param>
		/// <param name="IgnoreKeyUse">
		///  Whether the jwkUse component of JWK is ignored.
		/// </param>
		/// <returns>
		///  JWKSet instance.
		/// </returns>
		public TElJWKeySet CreateKeySet(String Value, bool IgnoreKeyUse)
		{
			return CreateKeySet(Value, "", IgnoreKeyUse);
		}
		
		/// <summary>
		///  Creates JWKSet from string.
		/// </summary>
		/// <param name="Value">
		///  String specifying JWKSet.
		/// </param>
		/// <param name="Password">
		///  Password (only for compact serialized JWK).
		/// </param>
		/// <param name="IgnoreKeyUse">
		///  Whether the jwkUse component of JWK is ignored.
		/// </param>
		/// <returns>
		///  JWKSet instance.
		/// </returns>
		public TElJWKeySet CreateKeySet(String Value, String Password, bool IgnoreKeyUse)
		{
			TElJWKeySet Result = new TElJWKeySet(this);
			try
			{
				// A set that fails to load is freed and the error is rethrown.
				Result.LoadFromString(Value, Password, GetKeyUse(IgnoreKeyUse));
			}
			catch (Exception E)
			{
				object __tmp23 = Result; SBUtils.__Global.FreeAndNil(ref __tmp23); Result = (TElJWKeySet)__tmp23;
				throw;
			}
			
			return Result;
		}
		
		/// <summary>
		///  Creates JWKSet from JSON object.
		/// </summary>
		/// <param name="JSON">
		///  JSON object specifying JWKSet.
		/// </param>
		/// <returns>
		///  JWKSet instance.
		/// </returns>
		public TElJWKeySet CreateKeySetFromJSON(TElJsonObject JSON)
		{
			return CreateKeySetFromJSON(JSON, false);
		}
		
		/// <summary>
		///  Creates JWKSet from JSON object.
		/// </summary>
		/// <param name="JSON">
		///  JSON object specifying JWKSet.
		/// </param>
		/// <param name="IgnoreKeyUse">
		///  Whether the jwkUse component of JWK is ignored.
		/// </param>
		/// <returns>
		///  JWKSet instance.
		/// </returns>
		public TElJWKeySet CreateKeySetFromJSON(TElJsonObject JSON, bool IgnoreKeyUse)
		{
			TElJWKeySet Result = new TElJWKeySet(this);
			try
			{
				Result.LoadFromJSON(JSON, GetKeyUse(IgnoreKeyUse));
			}
			catch (Exception E)
			{
				object __tmp24 = Result; SBUtils.__Global.FreeAndNil(ref __tmp24); Result = (TElJWKeySet)__tmp24;
				throw;
			}
			
			return Result;
		}
		
		/// <summary>
		///  Creates JWK from password.
		/// </summary>
		/// <param name="Password">
		///  Password.
		/// </param>
		/// <returns>
		///  JWK instance.
		/// </returns>
		public TElJWKey CreatePasswordKey(byte[] Password)
		{
			TElJWKey Result = new TElJWKey(this);
			// The password bytes become an octet-sequence key carrying this subclass's use.
			Result.SetOctetSequence(Password, GetKeyUse(false));
			return Result;
		}
		
		/// <summary>
		///  Creates JWK from password string.
		/// </summary>
		/// <param name="Password">
		///  Password string.
		/// </param>
		/// <returns>
		///  JWK instance.
		/// </returns>
		public TElJWKey CreatePasswordKey(String Password)
		{
			// The password string is encoded as UTF-8 before it becomes key material.
			return CreatePasswordKey(SBStrUtils.__Global.StrToUTF8(Password));
		}
		
		/// <summary>
		///  Gets token from JWT/Nested JWT.
		/// </summary>
		/// <param name="Token">
		///  Token.
		/// </param>
		public void GetToken(TElJWToken Token)
		{
		}
		
		/// <summary>
		///  Sets token to JWT/Nested JWT.
		/// </summary>
		/// <param name="Token">
		///  Token whose claims become the data and whose header becomes the protected or unprotected header.
		/// </param>
		/// <param name="ProtectHeader">
		///  Whether the header should be protected.
		/// </param>
		public void SetToken(TElJWToken Token, bool ProtectHeader)
		{
			// The token claims become the data. The other header is cleared so the token header
			// ends up in exactly one place.
			SetDataAsJSON(Token.Claims);
			if (ProtectHeader)
			{
				SetProtectedHeader(Token.Header);
				FUnprotectedHeader.Clear();
			}
			else
			{
				SetUnprotectedHeader(Token.Header);
				FProtectedHeader.Clear();
			}
		}
		
		/// <summary>
		///  Hold the current container's crypto provider manager
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			set
			{
				FCryptoProviderManager = value;
			}
		}
		
		/// <summary>
		///  Contains a string consisting of comma seprated names of header parameters that should 
		///  be treated as JWK parameters names.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string KeyHeaderParams
		{
			get
			{
				return FKeyHeaderParams;
			}
			set
			{
				SetKeyHeaderParams(value);
			}
		}
		
		/// <summary>
		///  The protected header.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TElJsonObject ProtectedHeader
		{
			get
			{
				return FProtectedHeader;
			}
			set
			{
				SetProtectedHeader(value);
			}
		}
		
		/// <summary>
		///  The unprotected header.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TElJsonObject UnprotectedHeader
		{
			get
			{
				return FUnprotectedHeader;
			}
			set
			{
				SetUnprotectedHeader(value);
			}
		}
		
		/// <summary>
		///  Contains a string consisting of comma seprated names of header parameters that
		///  should appear in an unprotected header when the header is being generated.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string UnprotectedHeaderParams
		{
			get
			{
				return FUnprotectedHeaderParams;
			}
			set
			{
				SetUnprotectedHeaderParams(value);
			}
		}
	}
}

namespace SBJWCrypto
{
	using System;
	using System.Runtime.InteropServices;
	
	using SBUtils;
	using SBStringList;
	using SBJSON;
	
	/// <summary>
	///  The class encapsulates a JWK Set.
	/// </summary>
	[ComVisible(true)]
	public class TElJWKeySet : TSBDisposableBase
	{
		
		/// <summary>
		/// Key set passed to every key this set creates while loading.
		/// </summary>
		private TElJWCryptoBase FCrypto;
		
		/// <summary>
		/// Each entry pairs the key's KeyID string with the key object. The set owns these objects,
		/// and Clear and DeleteKey free them.
		/// </summary>
		private TElStringList FKeys;
		
		private int GetCount()
		{
			return FKeys.Count;
		}
		
		
		public TElJWKeySet(TElJWCryptoBase Crypto) : base()
		{
			FCrypto = Crypto;
			FKeys = new TElStringList();
		}
		
		
		/// <summary>
		///  Destroys an instance of TElJWKeySet and releases all internal data.
		/// </summary>
		public override void Destroy()
		{
			// The keys are freed before the list is freed, because the list only holds references
			// to them.
			Clear();
			object __tmp1 = FKeys; SBUtils.__Global.FreeAndNil(ref __tmp1); FKeys = (TElStringList)__tmp1;
			base.Destroy();
		}
		
		
		/// <summary>
		///  Clears key set.
		/// </summary>
		public void Clear()
		{
			// The upper bound is computed once. An empty list skips the loop and goes straight to
			// FKeys.Clear.
			int I_ = FKeys.Count - 1;
			int I = 0;
			if (I <= I_)
			{
				I_++;
				do
				{
					TElJWKey V_ = GetKey(I);
					object __tmp2 = V_; SBUtils.__Global.FreeAndNil(ref __tmp2); V_ = (TElJWKey)__tmp2;
					// The slot is set to null after the key is freed, so the list never points at
					// a freed key before it is cleared.
					FKeys.set_Objects(I, null);
					I++;
				}
				while (I != I_);
			}
			
			FKeys.Clear();
		}
		
		
		/// <summary>
		///  Loads key set from JSON structure.
		/// </summary>
		/// <param name="JSON">
		///  JSON structure to be loaded.
		///  Must be a valid JWK or JWKSet structure.
		/// </param>
		/// <param name="KeyUse">
		///  Key use. Used to filter out inapplicable keys.
		/// </param>
		public void LoadFromJSON(TElJsonObject JSON, TSBJWKeyUse KeyUse)
		{
			// Two inputs are accepted: a JWK Set with a "keys" array, or a single JWK recognised
			// by its "kty" member. Anything else raises an error.
			TElJsonArray A = JSON.GetArrayIfExists("keys");
			if ((A != null))
			{
				int len = A.Length - 1;
				int I = 0;
				if (I <= len)
				{
					len++;
					do
					{
						TElJWKey K = new TElJWKey(FCrypto);
						try
						{
							// The key type is left unknown so the key works it out from the JSON
							// content. KeyUse is passed so the key can check it against its use.
							K.LoadFromJSON(__Global.GetJSONObject(A[I], false), KeyUse, TSBJWKeyType.jwkUnknown);
						}
						catch (Exception E)
						{
							// Only the key that failed is freed before the error is rethrown. Keys
							// added in earlier passes stay in the set.
							object __tmp3 = K; SBUtils.__Global.FreeAndNil(ref __tmp3); K = (TElJWKey)__tmp3;
							throw;
						}
						// This throws if a key with the same ID, type and length is already
						// present.
						AddKey(K);
						I++;
					}
					while (I != len);
				}
				
			}
			else if (JSON.ValueExists("kty"))
			{
				TElJWKey K = new TElJWKey(FCrypto);
				try
				{
					K.LoadFromJSON(JSON, KeyUse, TSBJWKeyType.jwkUnknown);
				}
				catch (Exception E)
				{
					object __tmp4 = K; SBUtils.__Global.FreeAndNil(ref __tmp4); K = (TElJWKey)__tmp4;
					throw;
				}
				AddKey(K);
			}
			else
			{
				throw new EElJWCryptoError(String.Format("Required array \"{0}\" not found in JSON", "keys"));
			}
		}
		
		/// <summary>
		///  Saves key set as a JSON structure.
		/// </summary>
		/// <param name="OnlyPublic">
		///  Whether the methods saves only public data.
		/// </param>
		/// <param name="Minimal">
		///  Whether only minimal set of required fields will be saved.
		/// </param>
		/// <returns>
		///  JSON structure that represents JWK Set.
		/// </returns>
		public TElJsonObject SaveToJSON(bool OnlyPublic, bool Minimal)
		{
			// The caller owns the returned object. On any failure the array and the result are
			// freed and the error is rethrown.
			TElJsonObject Result = new TElJsonObject();
			try
			{
				TElJsonArray A = new TElJsonArray();
				try
				{
					int len = FKeys.Count - 1;
					int I = 0;
					if (I <= len)
					{
						len++;
						do
						{
							// Keys are saved in the order they are stored in the set.
							A.Append(GetKey(I).SaveToJSON(OnlyPublic, Minimal));
							I++;
						}
						while (I != len);
					}
					
					Result.SetArray("keys", A);
				}
				catch (Exception E)
				{
					object __tmp5 = A; SBUtils.__Global.FreeAndNil(ref __tmp5); A = (TElJsonArray)__tmp5;
					throw;
				}
			}
			catch (Exception E)
			{
				object __tmp6 = Result; SBUtils.__Global.FreeAndNil(ref __tmp6); Result = (TElJsonObject)__tmp6;
				throw;
			}
			
			return Result;
		}
		
		/// <summary>
		///  Loads key set from string.
		/// </summary>
		/// <param name="Value">
		///  String specifying JWK (Set) or compact serialized JWK.
		/// </param>
		/// <param name="Password">
		///  Password (only for compact serialized JWK).
		/// </param>
		/// <param name="KeyUse">
		///  Key use. Used to filter out inapplicable keys.
		/// </param>
		public void LoadFromString(String Value, String Password, TSBJWKeyUse KeyUse)
		{
			// Any '{' in the string makes it JSON text; every other string is handled as compact
			// form.
			if ((SBStrUtils.__Global.StringIndexOf(Value, '{') >= 0))
			{
				// J is freed in the finally block whether or not loading succeeds.
				TElJsonObject J = __Global.GetJSONObject(TElJsonEntity.Read(Value), true);
				try
				{
					LoadFromJSON(J, KeyUse);
				}
				finally
				{
					object __tmp7 = J; SBUtils.__Global.FreeAndNil(ref __tmp7); J = (TElJsonObject)__tmp7;
				}
			}
			else if ((__Global.IsCompactSerialized(Value) == 5) && (!SBStrUtils.__Global.StringIsEmpty(Password)))
			{
				TElJWKey K = new TElJWKey(FCrypto);
				try
				{
					// The key is freed if loading fails, so a failed load adds nothing to the set.
					K.LoadFromString(Value, Password, KeyUse, TSBJWKeyType.jwkUnknown);
				}
				catch (Exception E)
				{
					object __tmp8 = K; SBUtils.__Global.FreeAndNil(ref __tmp8); K = (TElJWKey)__tmp8;
					throw;
				}
				AddKey(K);
			}
		}
		
		/// <summary>
		///  Adds another key to the set.
		/// </summary>
		/// <param name="Key">
		///  Key to be added.
		/// </param>
		public void AddKey(TElJWKey Key)
		{
			// Use is passed as unknown, so keys differing only in use still count as duplicates.
			// Index 0 means any match at all blocks the add. With an empty KeyID the ID is not
			// compared, so any key with the same type and length blocks it.
			TElJWKey K = GetBetterKey(Key.KeyID, TSBJWKeyUse.jwuseUnknown, Key.KeyType, Key.Bits, 0);
			if ((K == null))
			{
				FKeys.AddObject(Key.KeyID, Key);
			}
			else
			{
				throw new EElJWCryptoError("Key set cannot contains few keys with same ID and type");
			}
		}
		
		
		/// <summary>
		///  Deletes key from the key set.
		/// </summary>
		/// <param name="Index">
		///  Index of the key to be deleted (<see cref="O:TElJWKeySet.GetBetterKey"/>).
		/// </param>
		public void DeleteKey(int Index)
		{
			// The key is freed and its slot set to null before the entry is removed.
			TElJWKey K = GetKey(Index);
			object __tmp9 = K; SBUtils.__Global.FreeAndNil(ref __tmp9); K = (TElJWKey)__tmp9;
			FKeys.set_Objects(Index, null);
			(FKeys as System.Collections.ArrayList).RemoveAt(Index);
		}
		
		
		/// <summary>
		///  Selects the key that best matches the provided criteria.
		/// </summary>
		/// <param name="KeyID">
		///  Key ID selection criteria. If empty, the key ID is not examined.
		/// </param>
		/// <param name="KeyUse">
		///  Key use selection criteria.
		/// </param>
		/// <param name="KeyType">
		///  Key type selection criteria.
		/// </param>
		/// <param name="Bits">
		///  Key length selection criteria. If zero, the key length is not examined.
		/// </param>
		/// <param name="Index">
		///  If multiple key in the set meet the provided criteria, Index determines the
		///  index of key that would be returned.
		/// </param>
		/// <returns>
		///  JWK key class instance, if any key matches the provided criteria; otherwise
		///  a nil reference is returned.
		/// </returns>
		public TElJWKey GetBetterKey(String KeyID, TSBJWKeyUse KeyUse, TSBJWKeyType KeyType, int Bits, int Index)
		{
			// Idx is sized to the full count, so it can record every matching position. Matches
			// are stored in set order.
			int[] Idx = null;
			int Cnt = 0;
			SBUtils.__Global.SetLength(ref Idx, GetCount());
			int I_ = GetCount() - 1;
			int I = 0;
			if (I <= I_)
			{
				I_++;
				do
				{
					TElJWKey K = GetKey(I);
					if (K.IsCompatible(KeyUse, KeyType, Bits))
					{
						// An empty KeyID matches every compatible key.
						if ((SBStrUtils.__Global.StringIsEmpty(KeyID) || (KeyID == K.KeyID)))
						{
							Idx[Cnt] = I;
							Cnt++;
						}
					}
					I++;
				}
				while (I != I_);
			}
			
			TElJWKey Result;
			// Index picks among matches, not among all keys. Example: four keys where only keys 1
			// and 3 match give Idx = [1, 3]. Index 1 returns key 3, and Index 2 returns null.
			if (Index < Cnt)
			{
				Result = GetKey(Idx[Index]);
			}
			else
			{
				Result = null;
			}
			
			SBUtils.__Global.ReleaseArray(ref Idx);
			return Result;
		}
		
		/// <summary>
		///  Returns a key by index.
		/// </summary>
		/// <param name="Index">
		///  Index of the key to be get (<see cref="O:TElJWKeySet.GetBetterKey"/>).
		/// </param>
		/// <returns>
		///  JWK key class instance.
		/// </returns>
		public TElJWKey GetKey(int Index)
		{
			return (TElJWKey)FKeys.get_Objects(Index);
		}
		
		/// <summary>
		///  Holds the count of keys in the set.
		/// </summary>
		public int Count
		{
			get
			{
				return GetCount();
			}
		}
		
		/// <summary>
		///  Provides access to the individual keys.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Key")]
		public TElJWKey this[int Index]
		{
			get
			{
				return GetKey(Index);
			}
		}
	}
}

/*
 * Implements the built-in provider's side of the crypto-provider interface: capability queries,
 * key and object lifetime, key containers, streaming encrypt, decrypt, sign, verify and hash, and
 * a lock-guarded random generator. Each OID-taking overload resolves the OID to an integer
 * algorithm code with GetAlgorithmByOID and then defers to the integer overload. The encrypt,
 * decrypt, sign and verify Init methods check support, build a TElBuiltInCryptoContext, run the
 * matching Internal*Init step and register the context; the Update and Final calls then branch on
 * the context's FContextType. Keys, objects and contexts are recorded in lists under FLock only
 * when Options.StoreKeys is set, containers always, and the Release and Delete methods undo that
 * tracking before freeing.
 */
using System;
namespace SBCryptoProvBuiltIn
{
	public partial class TElBuiltInCryptoProvider
	{
		/// <summary>
		/// Forwards to the shared MetaClass instance, whose SetAsDefault passes that same instance
		/// to DoSetAsDefault.
		/// </summary>
		public static void SetAsDefault()
		{
			TElBuiltInCryptoProvider.MetaClass.fInstance.SetAsDefault();
		}

		/// <summary>
		/// Answers by algorithm family. Symmetric codes are asked of a freshly created symmetric
		/// factory, hash and MAC codes of TElBuiltInHashFunction, and public-key codes are matched
		/// against a fixed list; anything outside these families is false. Codes 28706 and 29448
		/// are accepted before any lookup. Mode is not consulted by any branch.
		/// </summary>
		public override bool IsAlgorithmSupported(int Algorithm, int Mode)
		{
			bool result;
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				if (Algorithm == 28706)
					result = true;
				else
				{
					SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory scf = null;
					// The factory lives only for this call and is freed in finally, even when its
					// IsAlgorithmSupported throws. Overrides of CreateSymmetricCryptoFactory must
					// return a TElBuiltInSymmetricCryptoFactory or a subclass, because the as-cast
					// otherwise yields null and the next call fails.
					try
					{
						scf = CreateSymmetricCryptoFactory() as SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory;
						result = scf.IsAlgorithmSupported(Algorithm);
					}
					finally
					{
						object __tmpObj = scf;
						SBUtils.__Global.FreeAndNil(ref __tmpObj);
						scf = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory)__tmpObj;
					}
				};
			}
			else if (
			SBConstants.__Global.IsHashAlgorithm(Algorithm) || 
			SBConstants.__Global.IsMACAlgorithm(Algorithm)
			)
			{
				if (Algorithm == 29448)
					result = true;
				else
				{
					result = SBCryptoProvBuiltInHash.TElBuiltInHashFunction.IsAlgorithmSupported(Algorithm);
				};
			}
			else if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
			{
				// Eight of these ten codes are the ones InternalCreateKey builds key classes for;
				// 29702 and 29705 are also reported as supported, but CreateKey has no branch for
				// them and raises 88081.
				result = (
				(Algorithm == 29697) || 
				(Algorithm == 29698) || 
				(Algorithm == 29699) || 
				(Algorithm == 29703) || 
				(Algorithm == 29702) || 
				(Algorithm == 29705) || 
				(Algorithm == 29701) || 
				(Algorithm == 29707) || 
				(Algorithm == 29700) || 
				(Algorithm == 29706)
				);
			}
			else
				result = false;
			return result;
		}

		/// <summary>
		/// An OID that GetAlgorithmByOID cannot resolve gives false rather than an error. AlgParams
		/// is not used.
		/// </summary>
		public override bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode)
		{
			int alg = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
			bool result;
			if (alg != SBConstants.__Global.SB_ALGORITHM_UNKNOWN)
				result = IsAlgorithmSupported(alg, Mode);
			else
				result = false;
			return result;
		}

		/// <summary>
		/// Decision order: algorithm-independent operations are supported except code 12; codes 3
		/// and 5 are never supported; otherwise the algorithm itself must pass
		/// IsAlgorithmSupported. Key-driven operations then need a non-null key, and secret-key
		/// operations need a key that is both secret and exportable. Operations 1 and 2 are further
		/// refused for algorithms 29698 and 29702. Example: with a key that passes the key checks,
		/// operation 1 on 29697 gives true and on 29698 gives false. Params is not consulted.
		/// </summary>
		public override bool IsOperationSupported(int Operation, int Algorithm, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params)
		{
			bool result;
			if (SBCryptoProvUtils.__Global.IsAlgorithmIndependentOperation(Operation))
			{
				result = Operation != 12;
			}
			else if ((Operation == 3) || (Operation == 5))
			{
				result = false;
			}
			else if (IsAlgorithmSupported(Algorithm, Mode))
			{
				if (SBCryptoProvUtils.__Global.IsKeyDrivenOperation(Operation))
				{
					if (Key != null)
					{
						if (SBCryptoProvUtils.__Global.IsSecretKeyOperation(Operation))
							result = Key.IsSecret && Key.IsExportable;
						else
							result = true;
						if (result)
						{
							if ((Operation == 1) || (Operation == 2))
								result = (Algorithm != 29698) && (Algorithm != 29702);
						}
					}
					else
						result = false;
				}
				else
					result = true;
			}
			else
				result = false;
			return result;
		}

		/// <summary>
		/// Unlike the other OID overloads, an unknown OID is not stopped here: SB_ALGORITHM_UNKNOWN
		/// is passed on, so algorithm-independent operations other than 12 still report true for an
		/// unrecognised OID.
		/// </summary>
		public override bool IsOperationSupported(int Operation, byte[] AlgOID, byte[] AlgParams, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params)
		{
	    	int alg = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
			return IsOperationSupported(Operation, alg, Mode, Key, Params);
		}

		/// <summary>
		/// Hash and MAC algorithms answer only the digest-size property, encoded with
		/// GetBufferFromInteger from GetDigestSizeBits, and throw 88090 for any other PropID.
		/// Symmetric algorithms answer the default key size or block size from a temporary factory.
		/// Any other family throws 88081.
		/// </summary>
		public override byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID)
		{
			if (
			SBConstants.__Global.IsHashAlgorithm(Algorithm) || 
			SBConstants.__Global.IsMACAlgorithm(Algorithm)
			)
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DIGEST_SIZE))
					return SBCryptoProvUtils.__Global.GetBufferFromInteger(SBUtils.__Global.GetDigestSizeBits(Algorithm));
				else
					throw new SBCryptoProv.EElCryptoProviderError(88090, "Unknown algorithm property ({0})", SBUtils.__Global.BinaryToString(PropID));
			}
			else if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				// Both lengths come from one factory call; only the one matching PropID is
				// returned.
				int DefaultKeyLength = 0, DefaultBlockLength = 0;
				SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory scf = null;
				// A return inside this try still runs the finally, so the factory is freed before
				// the buffer reaches the caller.
				try
				{
					scf = CreateSymmetricCryptoFactory() as SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory;
					if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE))
					{
						scf.GetDefaultKeyAndBlockLengths(Algorithm, ref DefaultKeyLength, ref DefaultBlockLength);
						return SBCryptoProvUtils.__Global.GetBufferFromInteger(DefaultKeyLength);
					}
					else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE))
					{
						scf.GetDefaultKeyAndBlockLengths(Algorithm, ref DefaultKeyLength, ref DefaultBlockLength);
						return SBCryptoProvUtils.__Global.GetBufferFromInteger(DefaultBlockLength);
					}
				}
				finally
				{
					object __tmpObj = scf;
					SBUtils.__Global.FreeAndNil(ref __tmpObj);
					scf = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory)__tmpObj;
				}
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
			// Reached only for a symmetric algorithm whose PropID matches neither key size nor
			// block size, so that case yields null instead of an exception.
			return null;
		}

		/// <summary>
		/// Unlike IsAlgorithmSupported with an OID, an unresolvable OID throws 88081 here, with the
		/// OID rendered by OIDToStr in the message.
		/// </summary>
		public override byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID)
		{
    		int alg = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
			byte[] result;
			if (alg != SBConstants.__Global.SB_ALGORITHM_UNKNOWN)
				result = GetAlgorithmProperty(alg, Mode, PropID);
			else
				throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			return result;
		}

		/// <summary>
		/// Class codes: 1 for symmetric, except 28673 and 28682 which get 2; 3 for public-key; 4
		/// for hash or MAC; 0 for anything else. The symmetric test runs first, so its result wins
		/// over the later family tests.
		/// </summary>
		public override int GetAlgorithmClass(int Algorithm)
		{
			int result;
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				if ((Algorithm == 28673) || (Algorithm == 28682))
					result = 2;
				else
					result = 1;
			}
			else if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
				result = 3;
			else if (
			SBConstants.__Global.IsHashAlgorithm(Algorithm) || 
			SBConstants.__Global.IsMACAlgorithm(Algorithm)
			)
				result = 4;
			else
				result = 0;
			return result;
		}

		/// <summary>
		/// Unresolvable OIDs map to class 0, the same class an unrecognised integer code gets.
		/// </summary>
		public override int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams)
		{
    		int alg = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
			int result;
			if (alg != SBConstants.__Global.SB_ALGORITHM_UNKNOWN)
				result = GetAlgorithmClass(alg);
			else
				result = 0;
			return result;
		}

		/// <summary>
		/// Lazily creates one shared provider in __Global.BuiltInCryptoProv and registers it with
		/// RegisterGlobalObject; later calls return that same object whichever provider instance
		/// they are made on.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoProvider GetDefaultInstance()
		{
			if (__Global.BuiltInCryptoProv == null)
			{
				__Global.BuiltInCryptoProv = new TElBuiltInCryptoProvider();
				SBUtils.__Global.RegisterGlobalObject(__Global.BuiltInCryptoProv);
			};
			return __Global.BuiltInCryptoProv;
		}

		/// <summary>
		/// Both CreateKey overloads end in InternalCreateKey. This one passes empty OID and
		/// parameter arrays, so the symmetric branch there falls back to the OID registered for
		/// Algorithm.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey CreateKey(int Algorithm, int Mode, SBCryptoProv.TElCPParameters Params = null)
		{
			return InternalCreateKey(Algorithm, Mode, SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), Params);
		}

		public override SBCryptoProv.TElCustomCryptoKey CreateKey(byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCPParameters Params = null)
		{
			// Passing SB_ALGORITHM_UNKNOWN makes InternalCreateKey resolve the algorithm from
			// AlgOID; the key's Mode is always 0 on this path.
			return InternalCreateKey(SBConstants.__Global.SB_ALGORITHM_UNKNOWN, 0, AlgOID, AlgParams, Params);
		}

		/// <summary>
		/// Only keys this provider owns may be cloned; others raise 88070. When StoreKeys is set
		/// the clone is added to FKeys under the write lock, and the IndexOf check keeps it from
		/// being listed twice.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey CloneKey(SBCryptoProv.TElCustomCryptoKey Key)
		{
			if (!OwnsObject(Key))
				throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
			SBCryptoProv.TElCustomCryptoKey result = Key.Clone(null);
			if (FOptions.StoreKeys)
			{
				FLock.WaitToWrite();
				try
				{
					if (FKeys.IndexOf(result) < 0)
						FKeys.Add(result);
				}
				finally
				{
					FLock.Done();
				}
			};
			// DoCreateObject is raised for the clone whether or not it was stored, as
			// InternalCreateKey does for new keys.
			DoCreateObject(result);
			return result;
		}

		/// <summary>
		/// Keys this provider does not own are left as they are, with no error. For owned keys the
		/// order is DoDestroyObject, removal from FKeys under the write lock, then freeing, with
		/// Key set to null through the ref parameter.
		/// </summary>
		public override void ReleaseKey(ref SBCryptoProv.TElCustomCryptoKey Key)
		{
			if (OwnsObject(Key))
			{
				DoDestroyObject(Key);
				FLock.WaitToWrite();
				int i;
				try
				{
					i = FKeys.IndexOf(Key);
					if (i >= 0)
						FKeys.RemoveAt(i);
				}
				finally
				{
					FLock.Done();
				};
				object __tmpObj = Key;
				SBUtils.__Global.FreeAndNil(ref __tmpObj);
				Key = (SBCryptoProv.TElCustomCryptoKey)__tmpObj;
			}
		}

		/// <summary>
		/// A built-in key that belongs to a key container is handed to that container's RemoveKey
		/// instead of being released here, and Key is set to null even if RemoveKey throws. Keys
		/// without a container go through ReleaseKey.
		/// </summary>
		public override void DeleteKey(ref SBCryptoProv.TElCustomCryptoKey Key)
		{
			if ((Key is TElBuiltInCryptoKey) && ((Key as TElBuiltInCryptoKey).FKeyContainer != null))
			{
              try
              {
				  (Key as TElBuiltInCryptoKey).FKeyContainer.RemoveKey(Key, null);
              }
              finally
              {
              	Key = null;
              }
			}
			else
				ReleaseKey(ref Key);
		}

		/// <summary>
		/// Decrypts the EncKey slice with Key under the KeyAlgOID algorithm, then wraps the
		/// plaintext as a new key of the EncKeyAlgOID algorithm. Operation code 9 with mode 0 must
		/// be supported for Key, otherwise 88067 is raised before anything is decrypted.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey DecryptKey(
			byte[] EncKey, int EncKeyStartIndex, int EncKeySize, 
			byte[] EncKeyAlgOID, byte[] EncKeyAlgParams, 
			SBCryptoProv.TElCustomCryptoKey Key, byte[] KeyAlgOID, byte[] KeyAlgParams, 
			SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			byte[] buf = null;
			if (IsOperationSupported(9, KeyAlgOID, KeyAlgParams, 0, Key, Params))
			{
				int len;
				len = 0;
				// Decrypt runs twice: the first call gets a null buffer and a zero len, after
				// which buf is sized to the len it reported; the second call writes into that
				// buffer with the caller's progress callback, and buf is trimmed to the final len.
				Decrypt(KeyAlgOID, KeyAlgParams, 0, Key, EncKey, EncKeyStartIndex, EncKeySize, ref buf, 0, ref len, 
					Params, null, null);
				SBUtils.__Global.SetLength(ref buf, len)	;
				Decrypt(KeyAlgOID, KeyAlgParams, 0, Key, EncKey, EncKeyStartIndex, EncKeySize, ref buf, 0, ref len, 
					Params, ProgressFunc, ProgressData);
				SBUtils.__Global.SetLength(ref buf, len);
				// The new key is created, and tracked when StoreKeys is set, before its Value is
				// assigned the decrypted bytes.
				SBCryptoProv.TElCustomCryptoKey result = CreateKey(EncKeyAlgOID, EncKeyAlgParams, Params);
				result.Value = buf;
				return result;
			}
			else
				throw new EElBuiltInCryptoProviderError(88067, "Decryption failed");
		}

		/// <summary>
		/// Each entry of Params is applied to the new object with SetObjectProp, using its OID and
		/// value. The object is recorded in FObjects only when StoreKeys is set, the same option
		/// that governs key tracking.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoObject CreateObject(SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoObject result = new TElBuiltInCryptoObject(this);
			if (Params != null)
			{
				for (int i = 0; i <= Params.Count - 1; i++)
				{
					result.SetObjectProp(Params.get_OIDs(i), Params[i]);
				}
			}
			if (FOptions.StoreKeys)
			{
				FLock.WaitToWrite();
				try
				{
					FObjects.Add(result);
				}
				finally
				{
					FLock.Done();
				}
			};
			DoCreateObject(result);
			return result;
		}

		/// <summary>
		/// Same ownership check and de-duplicated tracking as CloneKey, except that DoCreateObject
		/// is not raised for the cloned object.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoObject CloneObject(SBCryptoProv.TElCustomCryptoObject Obj)
		{
			if (!OwnsObject(Obj))
				throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
			SBCryptoProv.TElCustomCryptoObject result = Obj.Clone(null);
			if (FOptions.StoreKeys)
			{
				FLock.WaitToWrite();
				try
				{
					if (FObjects.IndexOf(result) < 0)
						FObjects.Add(result);
				}
				finally
				{
					FLock.Done();
				}
			};
			return result;
		}

		/// <summary>
		/// Mirrors ReleaseKey for FObjects: unowned objects are ignored, owned ones are announced,
		/// unlisted, freed and set to null.
		/// </summary>
		public override void ReleaseObject(ref SBCryptoProv.TElCustomCryptoObject Obj)
		{
			if (OwnsObject(Obj))
			{
				DoDestroyObject(Obj);
				FLock.WaitToWrite();
				int i;
				try
				{
					i = FObjects.IndexOf(Obj);
					if (i >= 0)
						FObjects.RemoveAt(i);
				}
				finally
				{
					FLock.Done();
				};
				object __tmpObj = Obj;
				SBUtils.__Global.FreeAndNil(ref __tmpObj);
				Obj = (SBCryptoProv.TElCustomCryptoObject)__tmpObj;
			}
		}

		/// <summary>
		/// Mirrors DeleteKey: an object held by a key container goes to that container's
		/// RemoveObject and Obj is cleared even if that throws; other objects are released.
		/// </summary>
		public override void DeleteObject(ref SBCryptoProv.TElCustomCryptoObject Obj)
		{
			if ((Obj is TElBuiltInCryptoObject) && ((Obj as TElBuiltInCryptoObject).FKeyContainer != null))
			{
              try
              {              
					(Obj as TElBuiltInCryptoObject).FKeyContainer.RemoveObject(Obj, null);
              }
              finally
              {
				  Obj = null;
              }
			}
			else
				ReleaseObject(ref Obj);
		}

		/// <summary>
		/// The encrypt, decrypt, sign and verify Init overloads share one pattern: reject
		/// unsupported algorithms with 88081, build a context, run the Internal*Init step, and on
		/// failure free the context and rethrow, so a half-initialised context is never tracked or
		/// returned. Only after that is it added to FContexts when StoreKeys is set and announced
		/// with DoCreateObject. ProgressFunc and ProgressData are not used.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext EncryptInit(int Algorithm, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(Algorithm, Mode))
			{
				result = new TElBuiltInCryptoContext(Algorithm, Mode, Key, this, Params);
				try
				{
					InternalEncryptInit(result);
				}
				catch (Exception)
				{
					object __tmpObj = result;
					SBUtils.__Global.FreeAndNil(ref __tmpObj);
					result = (SBCryptoProv.TElCustomCryptoContext)__tmpObj;
					throw;
				};
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(result);
					}
					finally
					{
						FLock.Done();
					}
				};
				DoCreateObject(result);
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
			return result;
		}

		/// <summary>
		/// Support is checked through the OID overload, so an unresolvable OID fails here, and the
		/// error text shows the OID as a string rather than a code.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext EncryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(AlgOID, AlgParams, Mode))
			{
				result = new TElBuiltInCryptoContext(AlgOID, AlgParams, Mode, Key, this, Params);
				try
				{
					InternalEncryptInit(result);
				}
				catch (Exception)
				{
					object __tmpObj = result;
					SBUtils.__Global.FreeAndNil(ref __tmpObj);
					result = (SBCryptoProv.TElCustomCryptoContext)__tmpObj;
					throw;
				};
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(result);
					}
					finally
					{
						FLock.Done();
					}
				};
				DoCreateObject(result);
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			return result;
		}

		/// <summary>
		/// Same flow as EncryptInit; InternalDecryptInit prepares the context for decryption and
		/// records the decrypt operation.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext DecryptInit(int Algorithm, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(Algorithm, Mode))
			{
				result = new TElBuiltInCryptoContext(Algorithm, Mode, Key, this, Params);
				try
				{
					InternalDecryptInit(result);
				}
				catch (Exception)
				{
					object __tmpObj = result;
					SBUtils.__Global.FreeAndNil(ref __tmpObj);
					result = (SBCryptoProv.TElCustomCryptoContext)__tmpObj;
					throw;
				};
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(result);
					}
					finally
					{
						FLock.Done();
					}
				};
				DoCreateObject(result);
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
			return result;
		}

		public override SBCryptoProv.TElCustomCryptoContext DecryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(AlgOID, AlgParams, Mode))
			{
				result = new TElBuiltInCryptoContext(AlgOID, AlgParams, Mode, Key, this, Params);
				try
				{
					InternalDecryptInit(result);
				}
				catch (Exception)
				{
					object __tmpObj = result;
					SBUtils.__Global.FreeAndNil(ref __tmpObj);
					result = (SBCryptoProv.TElCustomCryptoContext)__tmpObj;
					throw;
				};
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(result);
					}
					finally
					{
						FLock.Done();
					}
				};
				DoCreateObject(result);
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			return result;
		}

		/// <summary>
		/// Signing always uses mode 0. Detached is passed on to InternalSignInit, which raises
		/// 88073 for any context that is not public-key.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext SignInit(int Algorithm, SBCryptoProv.TElCustomCryptoKey Key, bool Detached, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(Algorithm, 0))
			{
				result = new TElBuiltInCryptoContext(Algorithm, 0, Key, this, Params);
				try
				{
					InternalSignInit(result, Detached);
				}
				catch (Exception)
				{
					object __tmpObj = result;
					SBUtils.__Global.FreeAndNil(ref __tmpObj);
					result = (SBCryptoProv.TElCustomCryptoContext)__tmpObj;
					throw;
				};
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(result);
					}
					finally
					{
						FLock.Done();
					}
				};
				DoCreateObject(result);
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
			return result;
		}

		public override SBCryptoProv.TElCustomCryptoContext SignInit(byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCustomCryptoKey Key, bool Detached, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(AlgOID, AlgParams, 0))
			{
				result = new TElBuiltInCryptoContext(AlgOID, AlgParams, 0, Key, this, Params);
				try
				{
					InternalSignInit(result, Detached);
				}
				catch (Exception)
				{
					object __tmpObj = result;
					SBUtils.__Global.FreeAndNil(ref __tmpObj);
					result = (SBCryptoProv.TElCustomCryptoContext)__tmpObj;
					throw;
				};
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(result);
					}
					finally
					{
						FLock.Done();
					}
				};
				DoCreateObject(result);
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			return result;
		}

		/// <summary>
		/// Mode is fixed at 0. The signature slice is handed over at init time, so VerifyUpdate
		/// only feeds data and VerifyFinal needs no signature argument.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext VerifyInit(int Algorithm, SBCryptoProv.TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(Algorithm, 0))
			{
				result = new TElBuiltInCryptoContext(Algorithm, 0, Key, this, Params);
				try
				{
					InternalVerifyInit(result, SigBuffer, SigStartIndex, SigSize);
				}
				catch (Exception)
				{
					object __tmpObj = result;
					SBUtils.__Global.FreeAndNil(ref __tmpObj);
					result = (SBCryptoProv.TElCustomCryptoContext)__tmpObj;
					throw;
				};
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(result);
					}
					finally
					{
						FLock.Done();
					}
				};
				DoCreateObject(result);
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
			return result;
		}

		public override SBCryptoProv.TElCustomCryptoContext VerifyInit(byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(AlgOID, AlgParams, 0))
			{
				result = new TElBuiltInCryptoContext(AlgOID, AlgParams, 0, Key, this, Params);
				try
				{
					InternalVerifyInit(result, SigBuffer, SigStartIndex, SigSize);
				}
				catch (Exception)
				{
					object __tmpObj = result;
					SBUtils.__Global.FreeAndNil(ref __tmpObj);
					result = (SBCryptoProv.TElCustomCryptoContext)__tmpObj;
					throw;
				};
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(result);
					}
					finally
					{
						FLock.Done();
					}
				};
				DoCreateObject(result);
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			return result;
		}

		/// <summary>
		/// Symmetric contexts stream straight through FSymCrypto. Public-key contexts produce no
		/// output until EncryptFinal: input is appended to FSpool and OutSize is set to 0. A null
		/// OutBuffer is a size query answered with OutSize 1 and nothing spooled, so a caller that
		/// first sizes and then calls again spools the data only once.
		/// </summary>
		public override void EncryptUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (Context is TElBuiltInCryptoContext)
			{
				if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.ctSymmetric)
				{
					(Context as TElBuiltInCryptoContext).FSymCrypto.EncryptUpdate(InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref OutSize);
				}
				else if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.ctPublicKey)
				{
					if (OutBuffer != null)
					{
						// Example: with 16 bytes already spooled and InSize 10, FSpool grows to 26
						// bytes and the new input is copied to positions 16 to 25.
						int l = (Context as TElBuiltInCryptoContext).FSpool != null? (Context as TElBuiltInCryptoContext).FSpool.Length : 0;
						SBUtils.__Global.SetLength(ref (Context as TElBuiltInCryptoContext).FSpool, l + InSize);
						SBUtils.__Global.SBMove(InBuffer, InStartIndex, (Context as TElBuiltInCryptoContext).FSpool, l, InSize);
						OutSize = 0;
					}
					else
						OutSize = 1;
				}
				else
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else
				throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
		}

		/// <summary>
		/// Same split as EncryptUpdate: symmetric data is decrypted as it arrives, public-key input
		/// is spooled and decrypted as a whole in DecryptFinal.
		/// </summary>
		public override void DecryptUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (Context is TElBuiltInCryptoContext)
			{
				if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.ctSymmetric)
				{
					(Context as TElBuiltInCryptoContext).FSymCrypto.DecryptUpdate(InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref OutSize);
				}
				else if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.ctPublicKey)
				{
					if (OutBuffer != null)
					{
						int l = (Context as TElBuiltInCryptoContext).FSpool != null? (Context as TElBuiltInCryptoContext).FSpool.Length : 0;
						SBUtils.__Global.SetLength(ref (Context as TElBuiltInCryptoContext).FSpool, l + InSize);
						SBUtils.__Global.SBMove(InBuffer, InStartIndex, (Context as TElBuiltInCryptoContext).FSpool, l, InSize);
						OutSize = 0;
					}
					else
						OutSize = 1;
				}
				else
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else
				throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
		}

		/// <summary>
		/// Only public-key contexts can sign. Data goes to FPKICrypto.SignUpdate directly rather
		/// than being spooled; a null OutBuffer is again a size query answered with OutSize 1, and
		/// in that case the input is not fed.
		/// </summary>
		public override void SignUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (Context is TElBuiltInCryptoContext)
			{
				if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.ctPublicKey)
				{
					if (OutBuffer != null)
					{
						(Context as TElBuiltInCryptoContext).FPKICrypto.SignUpdate(InBuffer, InStartIndex, InSize);
						OutSize = 0;
					}
					else
						OutSize = 1;
				}
				else
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else
				throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
		}

		/// <summary>
		/// Same as SignUpdate, feeding the data to FPKICrypto.VerifyUpdate.
		/// </summary>
		public override void VerifyUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (Context is TElBuiltInCryptoContext)
			{
				if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.ctPublicKey)
				{
					if (OutBuffer != null)
					{
						(Context as TElBuiltInCryptoContext).FPKICrypto.VerifyUpdate(InBuffer, InStartIndex, InSize);
						OutSize = 0;
					}
					else
						OutSize = 1;
				}
				else
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else
				throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
		}

		/// <summary>
		/// Symmetric contexts finish through FSymCrypto. For public-key contexts the whole FSpool
		/// is first encrypted into Temp only to learn the output length. A null Buffer receives
		/// that length in Size, raised to 1 when it is 0 so a size query never reports 0. Temp is
		/// released in finally on every path, including the error paths.
		/// </summary>
		public override void EncryptFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			byte[] Temp = null;
			try
			{
				if (Context is TElBuiltInCryptoContext)
				{
					if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.ctSymmetric)
					{
						(Context as TElBuiltInCryptoContext).FSymCrypto.FinalizeEncryption(ref Buffer, StartIndex, ref Size);
					}
					else if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.ctPublicKey)
					{
						TElBuiltInCryptoContext _ctx1 = (Context as TElBuiltInCryptoContext);
						int Written = 0;
						_ctx1.FPKICrypto.Encrypt(_ctx1.FSpool, 0, _ctx1.FSpool != null? _ctx1.FSpool.Length : 0, ref Temp, 0, ref Written);
						if (Buffer == null)
						{
							Size = Written;
							if (Size == 0)
								Size = 1;
						}
						else
						{
							// Example: if the trial encryption wrote 128 bytes and the caller
							// passes Size 64, 88080 is raised; with Size 256 the spool is
							// encrypted a second time directly into Buffer at StartIndex.
							if (Size < Written)
								throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
							(Context as TElBuiltInCryptoContext).FPKICrypto.Encrypt(
								_ctx1.FSpool, 0, _ctx1.FSpool != null? _ctx1.FSpool.Length : 0, ref Buffer, StartIndex, ref Size);
						}
					}
					else
						throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
				else
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Temp);
			}
		}

		/// <summary>
		/// Same two-pass pattern as EncryptFinal with Decrypt: one trial decryption of the spool
		/// into Temp to learn the length, then, when the caller's Size is large enough, a second
		/// decryption into Buffer.
		/// </summary>
		public override void DecryptFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			byte[] Temp = null;
			try
			{
				if (Context is TElBuiltInCryptoContext)
				{
					if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.ctSymmetric)
					{
						(Context as TElBuiltInCryptoContext).FSymCrypto.FinalizeDecryption(ref Buffer, StartIndex, ref Size);
					}
					else if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.ctPublicKey)
					{
						TElBuiltInCryptoContext _ctx1 = (Context as TElBuiltInCryptoContext);
						int Written = 0;
						_ctx1.FPKICrypto.Decrypt(_ctx1.FSpool, 0, _ctx1.FSpool != null? _ctx1.FSpool.Length : 0, ref Temp, 0, ref Written);
						if (Buffer == null)
						{
							Size = Written;
							if (Size == 0)
								Size = 1;
						}
						else
						{
							if (Size < Written)
								throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
							_ctx1.FPKICrypto.Decrypt(
								_ctx1.FSpool, 0, _ctx1.FSpool != null? _ctx1.FSpool.Length : 0, ref Buffer, StartIndex, ref Size);
						}
					}
					else
						throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
				else
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Temp);
			}
		}

		/// <summary>
		/// The signature is produced into Temp first to learn its length, then produced again into
		/// Buffer at StartIndex when the caller's Size is at least that length; a smaller Size
		/// raises 88080. A null Buffer only receives the length, at least 1.
		/// </summary>
		public override void SignFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			byte[] Temp = null;
			try
			{
				if (Context is TElBuiltInCryptoContext)
				{
					if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.ctPublicKey)
					{
						int Written = 0;
						(Context as TElBuiltInCryptoContext).FPKICrypto.SignFinal(ref Temp, 0, ref Written);
						if (Buffer == null)
						{
							Size = Written;
							if (Size == 0)
								Size = 1;
						}
						else
						{
							if (Size < Written)
								throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
							(Context as TElBuiltInCryptoContext).FPKICrypto.SignFinal(ref Buffer, StartIndex, ref Size);
						}
					}
					else
						throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
				else
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Temp);
			}
		}

		/// <summary>
		/// With a non-null Buffer the result comes from FPKICrypto.VerifyFinal and Size is set to
		/// 0, as verification writes no output. A null Buffer is a size query: Size becomes 1 and 3
		/// is returned without verifying.
		/// </summary>
		public override int VerifyFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			int result;
			if (Context is TElBuiltInCryptoContext)
			{
				if ((Context as TElBuiltInCryptoContext).FContextType == TSBBuiltInCryptoContextType.ctPublicKey)
				{
					if (Buffer != null)
					{
						result = (Context as TElBuiltInCryptoContext).FPKICrypto.VerifyFinal();
						Size = 0;
					}
					else
					{
						result = 3;
						Size = 1;
					}
				}
				else
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			else
				throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			return result;
		}

		/// <summary>
		/// No Internal*Init step runs here; HashUpdate and HashFinal use the context's
		/// FHashFunction directly. An algorithm that is supported but neither hash nor MAC is
		/// refused with 88081.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext HashInit(int Algorithm, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(Algorithm, 0))
			{
				if (!SBConstants.__Global.IsHashAlgorithm(Algorithm) && !SBConstants.__Global.IsMACAlgorithm(Algorithm))
					throw new EElBuiltInCryptoProviderError(88081, "Unsupported hash algorithm ({0})", Algorithm);
				result = new TElBuiltInCryptoContext(Algorithm, 0, Key, this, Params);
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(result);
					}
					finally
					{
						FLock.Done();
					}
				};
				DoCreateObject(result);
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
			return result;
		}

		public override SBCryptoProv.TElCustomCryptoContext HashInit(byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (IsAlgorithmSupported(AlgOID, AlgParams, 0))
			{
        		// The OID is resolved again only for the family check, and SB_ALGORITHM_UNKNOWN is
        		// exempt from that check.
        		int Algorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
				if (!SBConstants.__Global.IsHashAlgorithm(Algorithm) && 
					!SBConstants.__Global.IsMACAlgorithm(Algorithm) && 
					Algorithm != SBConstants.__Global.SB_ALGORITHM_UNKNOWN)
					throw new EElBuiltInCryptoProviderError(88081, "Unsupported hash algorithm ({0})", Algorithm);
				result = new TElBuiltInCryptoContext(AlgOID, AlgParams, 0, Key, this, Params);
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(result);
					}
					finally
					{
						FLock.Done();
					}
				};
				DoCreateObject(result);
			}
			else
				throw new SBCryptoProv.EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			return result;
		}

		/// <summary>
		/// Only hash contexts are accepted; any other context type or class raises 88074 before the
		/// data is touched.
		/// </summary>
		public override void HashUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (Context is TElBuiltInCryptoContext)
			{
				if ((Context as TElBuiltInCryptoContext).FContextType != TSBBuiltInCryptoContextType.ctHash)
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
				(Context as TElBuiltInCryptoContext).FHashFunction.Update(Buffer, StartIndex, Size);
			}
			else
				throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
		}

		/// <summary>
		/// Finish is called once per HashFinal on the context's FHashFunction, and its result is
		/// passed through CloneArray before being returned.
		/// </summary>
		public override byte[] HashFinal(SBCryptoProv.TElCustomCryptoContext Context, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			byte[] result;
			if (Context is TElBuiltInCryptoContext)
			{
				if ((Context as TElBuiltInCryptoContext).FContextType != TSBBuiltInCryptoContextType.ctHash)
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
				result = SBUtils.__Global.CloneArray((Context as TElBuiltInCryptoContext).FHashFunction.Finish());
			}
			else
				throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			return result;
		}

		/// <summary>
		/// Unlike the key and object release methods, a context that is not a built-in context of
		/// this provider raises 88074 instead of being ignored. The context is removed from
		/// FContexts before DoDestroyObject, the reverse of the key release order, and is then
		/// freed and set to null.
		/// </summary>
		public override void ReleaseCryptoContext(ref SBCryptoProv.TElCustomCryptoContext Context)
		{
			if ((Context is TElBuiltInCryptoContext) && (Context.CryptoProvider == (this)))
			{
				FLock.WaitToWrite();
				int i;
				try
				{
					i = FContexts.IndexOf(Context);
					if (i >= 0)
						FContexts.RemoveAt(i);
				}
				finally
				{
					FLock.Done();
				}
				DoDestroyObject(Context);
				object __tmpObj = Context;
				SBUtils.__Global.FreeAndNil(ref __tmpObj);
				Context = (SBCryptoProv.TElCustomCryptoContext)__tmpObj;
			}
			else
				throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
		}

		/// <summary>
		/// Only kcamDefault and kcamTransactional are accepted. The container receives the current
		/// file-system adapter before CreateNew; if either step throws it is freed and the
		/// exception rethrown. Containers are always added to FContainers, independent of
		/// StoreKeys.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKeyContainer CreateKeyContainer(bool Persistent, string ID, SBCryptoProv.TSBKeyContainerAccessMode AccessMode, SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKeyContainer result = null;
			if (!((AccessMode == SBCryptoProv.TSBKeyContainerAccessMode.kcamDefault) || (AccessMode == SBCryptoProv.TSBKeyContainerAccessMode.kcamTransactional)))
				throw new EElBuiltInCryptoProviderError(88115, "Unsupported key container access mode");
			result = new TElBuiltInCryptoKeyContainer(this);
			try
			{
				(result as TElBuiltInCryptoKeyContainer).FileSystemAdapter = CurrentFSAdapter();
				(result as TElBuiltInCryptoKeyContainer).CreateNew(Persistent, ID, AccessMode, Params);
			}
			catch (Exception)
			{
				object __tmpObj = result;
				SBUtils.__Global.FreeAndNil(ref __tmpObj);
				result = (SBCryptoProv.TElCustomCryptoKeyContainer)__tmpObj;
				throw;
			};
			FLock.WaitToWrite();
			try
			{
				FContainers.Add(result);
			}
			finally
			{
				FLock.Done();
			}
			DoCreateObject(result);
			return result;
		}

		/// <summary>
		/// Same flow as CreateKeyContainer, with Open in place of CreateNew, so an existing
		/// container is read through the current adapter.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKeyContainer OpenKeyContainer(string ID, SBCryptoProv.TSBKeyContainerAccessMode AccessMode, bool ReadOnly, SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKeyContainer result = null;
			if (!((AccessMode == SBCryptoProv.TSBKeyContainerAccessMode.kcamDefault) || (AccessMode == SBCryptoProv.TSBKeyContainerAccessMode.kcamTransactional)))
				throw new EElBuiltInCryptoProviderError(88115, "Unsupported key container access mode");
			result = new TElBuiltInCryptoKeyContainer(this);
			try
			{
				(result as TElBuiltInCryptoKeyContainer).FileSystemAdapter = CurrentFSAdapter();
				(result as TElBuiltInCryptoKeyContainer).Open(ID, AccessMode, ReadOnly, Params);
			}
			catch (Exception)
			{
				object __tmpObj = result;
				SBUtils.__Global.FreeAndNil(ref __tmpObj);
				result = (SBCryptoProv.TElCustomCryptoKeyContainer)__tmpObj;
				throw;
			};
			FLock.WaitToWrite();
			try
			{
				FContainers.Add(result);
			}
			finally
			{
				FLock.Done();
			}
			DoCreateObject(result);
			return result;
		}

		/// <summary>
		/// Owned containers are announced, removed from FContainers, closed and freed; the free
		/// runs even when Close throws, and that exception still propagates. Containers this
		/// provider does not own are ignored.
		/// </summary>
		public override void ReleaseKeyContainer(ref SBCryptoProv.TElCustomCryptoKeyContainer KeyContainer)
		{
			if (OwnsObject(KeyContainer))
			{
				DoDestroyObject(KeyContainer);
				FLock.WaitToWrite();
				try
				{
					int i = FContainers.IndexOf(KeyContainer);
					if (i >= 0)
						FContainers.RemoveAt(i);
				}
				finally
				{
					FLock.Done();
				};
				try
				{
					(KeyContainer as TElBuiltInCryptoKeyContainer).Close(null);
				}
				finally
				{
					object __tmpObj = KeyContainer;
					SBUtils.__Global.FreeAndNil(ref __tmpObj);
					KeyContainer = (SBCryptoProv.TElCustomCryptoKeyContainer)__tmpObj;
				}
			}
		}

		/// <summary>
		/// Same sequence as ReleaseKeyContainer, with Delete, which closes the container itself, in
		/// place of Close, before freeing.
		/// </summary>
		public override void DeleteKeyContainer(ref SBCryptoProv.TElCustomCryptoKeyContainer KeyContainer)
		{
			if (OwnsObject(KeyContainer))
			{
				DoDestroyObject(KeyContainer);
				FLock.WaitToWrite();
				try
				{
					int i = FContainers.IndexOf(KeyContainer);
					if (i >= 0)
						FContainers.RemoveAt(i);
				}
				finally
				{
					FLock.Done();
				};
				try
				{
					(KeyContainer as TElBuiltInCryptoKeyContainer).Delete(null);
				}
				finally
				{
					object __tmpObj = KeyContainer;
					SBUtils.__Global.FreeAndNil(ref __tmpObj);
					KeyContainer = (SBCryptoProv.TElCustomCryptoKeyContainer)__tmpObj;
				}
			}
		}

		public override int ListKeyContainers(SBStringList.TElStringList IDList, SBCryptoProv.TElCPParameters Params = null)
		{
			return 0;
		}

		public override int ListKeyContainers(SBStringList.TElStringList IDList, int StartIndex, int MaxCount, SBCryptoProv.TElCPParameters Params = null)
		{
			return 0;
		}

		/// <summary>
		/// Replaces the generator with a fresh TElRandom and seeds it from the caller's data, then
		/// from the clock through RandomSeedTime, then from the system source, all while
		/// FRandomAccess is held for writing.
		/// </summary>
		public override void RandomInit(byte[] BaseData, int BaseStartIndex, int BaseDataSize, SBCryptoProv.TElCPParameters Params = null)
		{
			FRandomAccess.WaitToWrite();
			try
			{
				object __tmpObj = FRandom;
				SBUtils.__Global.FreeAndNil(ref __tmpObj);
				FRandom = (SBRandom.TElRandom)__tmpObj;
				FRandom = (new SBRandom.TElRandom());
				RandomSeed(BaseData, BaseStartIndex, BaseDataSize);
				RandomSeedTime();
				FRandom.SeedSystem();
			}
			finally
			{
				FRandomAccess.Done();
			}
		}

		/// <summary>
		/// Mixes Data into the current generator under FRandomAccess; FRandom must already exist,
		/// which Init and RandomInit provide.
		/// </summary>
		public override void RandomSeed(byte[] Data, int DataStartIndex, int DataSize)
		{
			FRandomAccess.WaitToWrite();
			try
			{
				FRandom.Seed(Data, DataStartIndex, DataSize);
			}
			finally
			{
				FRandomAccess.Done();
			}
		}

		/// <summary>
		/// Generates Size bytes into Buffer under the random lock, written from StartIndex.
		/// </summary>
		public override void RandomGenerate(ref byte[] Buffer, int StartIndex, int Size)
		{
			FRandomAccess.WaitToWrite();
			try
			{
				FRandom.Generate(Buffer, StartIndex, Size);
			}
			finally
			{
				FRandomAccess.Done();
			}
		}

		/// <summary>
		/// Draws 4 random bytes read as an unsigned 32-bit value and cast to int, which gives a
		/// negative int for values of 2^31 and above. When MaxValue is 0 the raw value is returned
		/// unreduced. A positive MaxValue reduces the unsigned value, so for example 10 gives a
		/// result between 0 and 9; a negative MaxValue reduces the signed value.
		/// </summary>
		public override int RandomGenerate(int MaxValue)
		{
			FRandomAccess.WaitToWrite();
			byte[] buf = null;
			int result;
			try
			{
				buf = new byte[4];
				FRandom.Generate(ref buf, 4);
				result = (int)(BitConverter.ToUInt32(buf , 0));
				if (MaxValue != 0)
					result = MaxValue > 0 ? (int)(BitConverter.ToUInt32(buf, 0) % (uint)MaxValue) : result % MaxValue;
			}
			finally
			{
				FRandomAccess.Done();
				SBUtils.__Global.ReleaseArray(ref buf);
			};
			return result;
		}

		/// <summary>
		/// Returns the shared MetaClass singleton, the same object for every provider instance.
		/// </summary>
		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
	} // TElBuiltInCryptoProvider
} // SBCryptoProvBuiltIn

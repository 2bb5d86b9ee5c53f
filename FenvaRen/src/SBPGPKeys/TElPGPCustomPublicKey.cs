/*
 * Wraps a parsed OpenPGP public key packet (FKey) with its signatures, trust data and optional
 * crypto key material, and checks signatures made by this key. Several members serialize packets
 * by pointing an entity's write event at WritePacketData, which appends the bytes into the shared
 * FPacketData buffer; the bytes are then fed to a hash. The Verify family checks the key and
 * signature state, builds that hash from the packets the signature covers, and hands it to the
 * two-argument Verify overload. The key ID and fingerprint are computed lazily and cached. Buffer
 * and key state are guarded by FLock via AcquireLock and ReleaseLock.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using SBTypes;
using SBUtils;
using SBSharedResource;
using SBPublicKeyCrypto;
using SBHashFunction;
using SBPGPEntities;
using SBPGPUtils;
using SBPGPExceptions;

namespace SBPGPKeys
{
	[PopulateAsyncMethodsAttribute(true)]
	[ComVisibleAttribute(true)]
	public partial class TElPGPCustomPublicKey : TSBDisposableBase
	{
		/// <summary>
		/// Mirrors the entity's OldPacket flag; kept in step by SetUseOldPackets.
		/// </summary>
		internal bool FUseOldPackets;
		internal TElPGPCustomSecretKey FSecretKey;
		/// <summary>
		/// Scratch buffer shared by CalculateKeyID and every verify method: each one empties it,
		/// fills it through WritePacketData and hashes it, so calls must not overlap without the
		/// lock.
		/// </summary>
		internal byte[] FPacketData;
		internal bool FEnabled;
		/// <summary>
		/// -1 means "not set explicitly"; GetKeyHashAlgorithm then derives a value from the key
		/// instead.
		/// </summary>
		internal int FKeyHashAlgorithm;
		protected internal TElPGPPublicKeyEntity FKey;
		protected internal TElPGPTrust FTrust;
		/// <summary>
		/// Cache flag for FKeyID and FKeyFP; only set once a supported key version has been hashed.
		/// </summary>
		protected internal bool FKeyIDCalculated;
		/// <summary>
		/// Set once key data is filled in (for example by ImportKeyMaterial with a header); every
		/// verify method refuses to run while it is false.
		/// </summary>
		protected internal bool FReadOnly;
		protected internal byte[] FKeyID;
		protected internal byte[] FKeyFP;
		/// <summary>
		/// Material exported by PrepareForEncryption and held until CancelPreparation or Destroy
		/// frees it.
		/// </summary>
		protected internal TElPublicKeyMaterial FPreparedKM;
		/// <summary>
		/// True when the preparation was single-use, that is MultiUse was false.
		/// </summary>
		protected internal bool FDestroyPreparedKM;
		protected internal TElPublicKeyMaterial FKeyMaterial;
		protected internal TElSharedResource FLock;
		/// <summary>
		/// Creation time of the signature whose key expiration was last applied; OADate 0 means
		/// none applied yet.
		/// </summary>
		protected internal DateTime FLastCreationTime;
		
		/// <summary>
		/// Write-event target used while an entity is saved: appends Size bytes from Buffer at
		/// Index to the end of FPacketData. For example a 10-byte buffer and Size 5 grows it to 15
		/// bytes, the new bytes landing at offsets 10 to 14.
		/// </summary>
		internal void WritePacketData(System.Object Sender, System.Object UserData, byte[] Buffer, int Index, int Size)
		{
			AcquireLock();
			try
			{
				// A null buffer counts as empty, so the first write starts at offset 0.
				int oldSize = FPacketData == null ? 0 : FPacketData.Length;
				SBUtils.__Global.SetLength(ref FPacketData, oldSize + Size);
				SBUtils.__Global.SBMove(Buffer, Index, FPacketData, oldSize, Size);
			}
			finally
			{
				ReleaseLock();
			}
		}
		
		/// <summary>
		/// Overridable hook; the base version only drops the signatures.
		/// </summary>
		protected internal virtual void ClearLists()
		{
			this.ClearSignatures();
		}

		/// <summary>
		/// Fills FKeyID (8 bytes) and FKeyFP according to the key packet version, under the lock.
		/// </summary>
		protected internal void CalculateKeyID()
		{
			AcquireLock();
			byte[] hash = null;
			try
			{
				hash = SBUtils.__Global.EmptyArray();
				// Version 2 or 3: the key ID is taken straight from the first MPI and the
				// fingerprint hashes the bodies of the first two MPIs.
				if (this.FKey.Version == 3 || this.FKey.Version == 2)
				{
					// MPIntSize gives the total MPI size including its 2-byte length header; below
					// 64 bytes the key is rejected.
					int ms1len = SBPGPUtils.__Global.MPIntSize(this.FKey[0], 0, this.FKey[0] == null ? 0 : this.FKey[0].Length);
					if (ms1len < 64)
						throw new EElPGPInvalidKeyException("Invalid PGP key data");

					// Copies the last 8 bytes of the first MPI, for example bytes 120 to 127 of a
					// 128-byte MPI, as the key ID.
					SBUtils.__Global.SBMove(this.FKey[0], ms1len - 8, this.FKeyID, 0, 8);
					SBHashFunction.TElHashFunction hash_obj = null;
					SBPGPMD.__Global.MDInitialize(ref hash_obj, 1);

					for (int i = 0; i <= 1; i++)
					{
						// Offset 2 and size minus 2 skip each MPI's length header, so only the
						// number bytes enter the hash.
						hash_obj.Update(this.FKey[i], 2, SBPGPUtils.__Global.MPIntSize(this.FKey[i], 0, this.FKey[i] == null ? 0 : this.FKey[i].Length) - 2);
					}

					hash = SBPGPMD.__Global.MDFinalize(ref hash_obj);
					SBUtils.__Global.SetLength(ref this.FKeyFP, hash == null ? 0 : hash.Length);
					SBUtils.__Global.SBMove(hash, 0, FKeyFP, 0, hash == null ? 0 : hash.Length);
					this.FKeyIDCalculated = true;
				}
				else if (this.FKey.Version == 4)
				{
					// Version 4: the key packet is serialized into FPacketData and hashed with
					// hash algorithm 2 instead of hashing MPIs directly.
					SBUtils.__Global.SetLength(ref this.FPacketData, 0);
					// The entity's own write handler is kept so it can be restored after the
					// temporary redirect.
					TSBPGPWriteEvent tempOnWrite = this.FKey.FOnWrite;
					this.FKey.FOnWrite = new TSBPGPWriteEvent(WritePacketData);
					this.FKey.WriteFlags = 3;
					this.FKey.Save(null, null);
					this.FKey.WriteFlags = 0;
					this.FKey.FOnWrite = tempOnWrite;
					SBHashFunction.TElHashFunction hash_obj = null;
					SBPGPMD.__Global.MDInitialize(ref hash_obj, 2);
					hash_obj.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
					hash = SBPGPMD.__Global.MDFinalize(ref hash_obj);
					SBUtils.__Global.SetLength(ref this.FKeyFP, hash == null ? 0 : hash.Length);
					SBUtils.__Global.SBMove(hash, 0, FKeyFP, 0, hash == null ? 0 : hash.Length);
					// The key ID is the 8 fingerprint bytes starting at offset 12.
					SBUtils.__Global.SBMove(this.FKeyFP, 12, this.FKeyID, 0, 8);
					this.FKeyIDCalculated = true;
				}
				else
				{
					// Any other version gets an all-zero key ID and an empty fingerprint; the
					// cache flag stays false, so each later request recomputes.
					SBUtils.__Global.ZeroMemory(FKeyID);
					SBUtils.__Global.SetLength(ref this.FKeyFP, 0);
				}
			}
			finally
			{
				ReleaseLock();
				// The hash bytes have already been copied into FKeyFP, so the temporary array can
				// be released.
				SBUtils.__Global.ReleaseArray(ref hash);
			}
		}

		protected internal bool IsValidSignature(TElPGPSignature Signature)
		{
			return true;
		}

		/// <summary>
		/// Treats two keys as equal only if every check passes in order: same runtime type, same
		/// algorithm, same key ID, same fingerprint, same curve OID for algorithms 18 and 19, then
		/// identical public MPIs.
		/// </summary>
		protected internal bool Compare(TElPGPCustomPublicKey Source)
		{
			byte[] kid_First       = new byte[8];
			byte[] kid_Second      = new byte[8];
			bool   Result          = false;

			if (Source == null)
				return Result;

			if ( GetType().FullName != Source.GetType().FullName )
				return Result;

			if ( PublicKeyAlgorithm != Source.PublicKeyAlgorithm )
				return Result;

			kid_First       = this.KeyID();
			kid_Second      =   Source.KeyID();

			if (   !SBPGPUtils.__Global.CompareKeyID( kid_First, kid_Second)) 
				return Result;

			if (   !SBPGPUtils.__Global.CompareKeyFP( this.KeyFP(), Source.KeyFP() ) )
				return Result;

			if (( PublicKeyAlgorithm == 19  
				|| PublicKeyAlgorithm == 18)
				&& !SBUtils.__Global.CompareMem(FKey.CurveOID, Source.FKey.CurveOID))
				return Result;

			// The number of public MPIs compared comes from AlgorithmMPIntsPublic for the
			// algorithm; a length mismatch ends the check before any bytes are compared.
			for (int i = 0, loopTo = SBPGPUtils.__Global.AlgorithmMPIntsPublic(this.PublicKeyAlgorithm) - 1; i <= loopTo; i++)
			{
				int fieldLen = this.FKey[i] == null ? 0 : this.FKey[i].Length;
				if (fieldLen != (Source.FKey[i] == null ? 0 : Source.FKey[i].Length))
				{
					return Result;
				}

				if (fieldLen > 0 && !SBUtils.__Global.CompareMem(this.FKey[i], 0, Source.FKey[i], 0, fieldLen))
				{
					return Result;
				}
			}

			return true;
		}

		/// <summary>
		/// Merges another copy of the same key into this one; called after Compare has matched
		/// them.
		/// </summary>
		protected internal virtual void Update(TElPGPCustomPublicKey Source)
		{
			// A zero expiration on the source is ignored so it cannot clear an expiration already
			// set here.
			if (Source.Expires != 0)
			{
				this.Expires = Source.Expires;
			}

			for (int i = 0; i <= Source.SignatureCount - 1; i++)
			{
				// AddSignature merges duplicates into existing entries, so repeated merges do not
				// grow the list with copies.
				this.AddSignature(Source[i]);
			}

			// Trust is only copied when the source carries nonzero trust flags.
			if (Source.FTrust.FTrust.Flags != 0)
			{
				FTrust.Assign(Source.FTrust);
			}
		}

	    /// <summary>
	    /// Applies a signature's key expiration only when the signature is newer than the last one
	    /// applied (or none was applied) and it carries a nonzero expiration, so an older signature
	    /// cannot override a newer one.
	    /// </summary>
	    protected internal void RefreshKeyExpirationTime(TElPGPSignature Sig)
	    {
	        if ((FLastCreationTime == DateTime.FromOADate(0d) || SBUtils.__Global.DateTimeCompare(FLastCreationTime, Sig.CreationTime) == -1) && Sig.KeyExpirationTime != 0)
	        {
	            // The signature stores seconds while Expires is in the unit ConvertSecondsToDays
	            // produces.
	            Expires = SBPGPUtils.__Global.ConvertSecondsToDays(Sig.KeyExpirationTime);
	            FLastCreationTime = Sig.CreationTime;
	        }
	    }

	    protected internal int GetSignatureCount()
		{
			return this.FSignatures.Count;
		}

		protected internal DateTime GetTimeStamp()
		{
			return this.FKey.Timestamp;
		}

		protected internal void SetTimeStamp(DateTime TimeStamp)
		{
			this.FKey.Timestamp = TimeStamp;
		}

		protected internal int GetExpires()
		{
			return this.FKey.Expires;
		}

		protected internal void SetExpires(int Expires)
		{
			this.FKey.Expires = Expires;
		}

		protected internal int GetPublicKeyAlgorithm()
		{
			return this.FKey.PublicKeyAlgorithm;
		}

		/// <summary>
		/// Algorithms 1 to 3, 16, 17 and 20 report the bit count of the first MPI; 18 and 19 report
		/// the size of the named curve; any other algorithm throws.
		/// </summary>
		protected internal int GetBitsInKey()
		{
			int keyLen;
			switch (this.FKey.PublicKeyAlgorithm)
			{
				case 1:
				case 2:
				case 3:
					keyLen = SBPGPUtils.__Global.MPIntBitCount(this.FKey[0]);
					break;
				case 17:
					keyLen = SBPGPUtils.__Global.MPIntBitCount(this.FKey[0]);
					break;
				case 19:
				case 18:
					keyLen = SBPGPUtils.__Global.BitsInPGPCurve(this.Curve);
					break;
				case 20:
				case 16:
					keyLen = SBPGPUtils.__Global.MPIntBitCount(this.FKey[0]);
					break;
				default:
					throw new EElPGPNotImplementedException("Not implemented");
			}
			return keyLen;
		}

		protected internal int GetVersion()
		{
			return this.FKey.Version;
		}

		/// <summary>
		/// Reports true as soon as one signature on this key is a key or subkey revocation; an
		/// empty signature list gives false.
		/// </summary>
		protected internal virtual bool GetRevoked()
		{
			var t = false;
			for (int i = 0; i <= this.SignatureCount - 1; i++)
			{
				if (this[i].IsKeyRevocation() || this[i].IsSubkeyRevocation())
				{
					t = true;
					break;
				}
			}
			return t;
		}

		/// <summary>
		/// Returns the explicitly set value when there is one; otherwise derives it from the key on
		/// every call without caching it.
		/// </summary>
		protected internal int GetKeyHashAlgorithm()
		{
			int result = this.FKeyHashAlgorithm;
			if (result != -1)
				return result;

			int L;
			if (this.FKey.PublicKeyAlgorithm == 17)
			{
				L = ((this.FKey.DSAPublicGroupOrder)?.Length ?? 0);
				// L becomes the byte length of the DSA group order without its 2-byte header.
				// Traced: a 22-byte MPI gives L 20 and result 2; L 32 gives 8; L 48 gives 9; L 64
				// gives 10; any L below 20 or from 21 to 28 gives 11; L above 64 leaves -1.
				L = SBPGPUtils.__Global.MPIntSize(this.FKey.DSAPublicGroupOrder, 0, L) - 2;
				if (L == 20)
				{
					result = 2;
				}
				else if (L <= 28)
				{
					result = 11;
				}
				else if (L <= 32)
				{
					result = 8;
				}
				else if (L <= 48)
				{
					result = 9;
				}
				else if (L <= 64)
				{
					result = 10;
				}
			}
			else if (this.FKey.PublicKeyAlgorithm == 19)
			{
				// For algorithm 19 the curve number picks the result: 1 gives 8, 2 gives 9, 3
				// gives 10; other curves and other algorithms stay -1.
				L = SBPGPUtils.__Global.PGPCurveByOID(this.FKey.CurveOID);
				if (L == 1)
					result = 8;
				else if (L == 2)
					result = 9;
				else if (L == 3)
					result = 10;
			}
			return result;
		}

		/// <summary>
		/// Only algorithm 17 has a group order; any other algorithm gives 0.
		/// </summary>
		protected internal int GetQBits()
		{
			int result = 0;
			if (this.PublicKeyAlgorithm == 17)
			{
				result = SBPGPUtils.__Global.MPIntBitCount(this.FKey.DSAPublicGroupOrder);
			}
			return result;
		}

		/// <summary>
		/// Only algorithms 18 and 19 carry a curve OID; others give 0.
		/// </summary>
		protected internal virtual int GetCurve()
		{
			int result = 0;
			if (this.PublicKeyAlgorithm == 19 || this.PublicKeyAlgorithm == 18)
			{
				result = SBPGPUtils.__Global.PGPCurveByOID(this.FKey.CurveOID);
			}
			return result;
		}

		/// <summary>
		/// Keeps the cached flag and the packet entity's own flag in step so later saves use the
		/// same packet format.
		/// </summary>
		protected internal void SetUseOldPackets(bool Value)
		{
			this.FUseOldPackets = Value;
			this.FKey.OldPacket = Value;
		}
		
		/// <summary>
		/// Out-of-range indexes give null instead of throwing; the indexer relies on this.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TElPGPSignature GetSignatures(int Index)
		{
			TElPGPSignature result;
			if (Index >= FSignatures.Count || Index < 0)
			{
				result = null;
			}
			else
			{
				result = this.FSignatures[Index] as TElPGPSignature;
			}
			return result;
		}

		/// <summary>
		/// Starts with an 8-byte key ID buffer, empty lists and entity, no key material, enabled,
		/// and the -1 and OADate 0 "not set" markers that GetKeyHashAlgorithm and
		/// RefreshKeyExpirationTime test for.
		/// </summary>
		public TElPGPCustomPublicKey() : base()
		{
			this.FKeyID = new byte[8];
			this.FKey = new TElPGPPublicKeyEntity();
			this.FSignatures = new TSBDisposableObjectList();
			this.FTrust = new TElPGPTrust();
			this.FKeyIDCalculated = false;
			this.FReadOnly = false;
			this.FSecretKey = null;
			this.FPreparedKM = null;
			this.FEnabled = true;
			this.FKeyHashAlgorithm = -1;
			this.FKeyMaterial = null;
			this.FLock = new TElSharedResource();
			this.FLastCreationTime = DateTime.FromOADate(0d);
		}

		/// <summary>
		/// Frees each owned signature before the list itself, then the packet entity, trust, any
		/// key material, the scratch buffer and the lock, and only then the base object.
		/// </summary>
		public override void Destroy()
		{
			for (int i = 0; i <= this.FSignatures.Count - 1; i++)
			{
				if (this.FSignatures[i] != null)
					((TElPGPSignature)FSignatures[i]).Free();
			}
			object obj = FSignatures;
			SBUtils.__Global.FreeAndNil(ref obj);
			FSignatures = (TSBDisposableObjectList)obj;

			obj = FKey;
			SBUtils.__Global.FreeAndNil(ref obj);
			FKey = (TElPGPPublicKeyEntity)obj;
			obj = FTrust;
			SBUtils.__Global.FreeAndNil(ref obj);
			FTrust = (TElPGPTrust)obj;

			if (this.FPreparedKM != null)
			{
				obj = this.FPreparedKM;
				SBUtils.__Global.FreeAndNil(ref obj);
				this.FPreparedKM = (TElPublicKeyMaterial)obj;
			}
			if (this.FKeyMaterial != null)
			{
				obj = this.FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref obj);
				this.FKeyMaterial = (TElPublicKeyMaterial)obj;
			}

			SBUtils.__Global.ReleaseArray(ref this.FPacketData);
			obj = FLock;
			SBUtils.__Global.FreeAndNil(ref obj);
			FLock = (TElSharedResource)obj;
			base.Destroy();
		}

		/// <summary>
		/// Copies key packet, cached IDs, trust, flags and a clone of the key material; signatures
		/// are not copied. A null Source fails the type test and throws.
		/// </summary>
		public virtual void Assign(TElPGPCustomPublicKey Source)
		{
			if (!(Source is TElPGPCustomPublicKey))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			FKey.Assign(Source.FKey);
			this.FKeyIDCalculated = Source.FKeyIDCalculated;
			this.FKeyID = Source.FKeyID;
			this.FKeyFP = Source.FKeyFP;
			FTrust.Assign(Source.FTrust);
			this.FReadOnly = Source.FReadOnly;
			FKeyHashAlgorithm = Source.FKeyHashAlgorithm;
			FEnabled = Source.FEnabled;
			// Existing material is freed first so the clone below replaces it rather than leaking
			// it; when the source has none, this key ends up with none.
			if (FKeyMaterial != null)
			{
				object obj = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref obj);
				FKeyMaterial = (TElPublicKeyMaterial)obj;
			}
			if (Source.FKeyMaterial != null)
				FKeyMaterial = Source.FKeyMaterial.Clone() as TElPublicKeyMaterial;
		}

		/// <summary>
		/// Same copy as Assign, run from the other side; a null Dest throws.
		/// </summary>
		public virtual void AssignTo(TElPGPCustomPublicKey Dest)
		{
			if (!(Dest is TElPGPCustomPublicKey))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			Dest.Assign(this);
		}

		/// <summary>
		/// Returns the index of the stored signature: when an equal one already exists (by
		/// Signature.Compare) it is updated in place and its index returned, otherwise a private
		/// copy is appended, so the caller keeps ownership of the argument.
		/// </summary>
		public int AddSignature(TElPGPSignature Signature)
		{
			int result = -1;
			AcquireLock();
			try
			{
				if (IsValidSignature(Signature))
				{
					for (int i = 0; i <= FSignatures.Count - 1; i++)
					{
						if (Signature.Compare(this[i]))
						{
							this[i].Update(Signature);
							result = i;
							break;
						}
					}

					if (result == -1)
					{
						TElPGPSignature Sig = new TElPGPSignature();
						Sig.Assign(Signature);
						result = FSignatures.Add(Sig);
					}
				}
			}
			finally
			{
				ReleaseLock();
			}
			return result;
		}

		/// <summary>
		/// Returns false for an index outside the list and leaves the list unchanged.
		/// </summary>
		public bool RemoveSignature(int Index)
		{
			bool result = ( (Index >= 0) && (Index < FSignatures.Count));
			if ( result )
			{
				FSignatures.RemoveAt(Index);
			}
			return result;
		}

		/// <summary>
		/// IndexOf gives -1 for a signature not in the list, which the index overload turns into
		/// false.
		/// </summary>
		public bool RemoveSignature(TElPGPSignature Signature)
		{
			AcquireLock();
			try
			{
				var index = FSignatures.IndexOf(Signature);
				return RemoveSignature(index);
			}
			finally
			{
				ReleaseLock();
			}
		}

		/// <summary>
		/// Frees each signature object before emptying the list, since the list holds this key's
		/// own copies.
		/// </summary>
		public void ClearSignatures()
		{
			AcquireLock();
			try
			{
				for (int i = 0; i <= FSignatures.Count - 1; i++)
				{
					if (FSignatures[i] != null)
						((TElPGPSignature)FSignatures[i]).Free();
				}
				FSignatures.Clear();
			}
			finally
			{
				ReleaseLock();
			}
		}
		
		/// <summary>
		/// Checks a certification of a user ID or user attribute (classes 16 to 19) made by this
		/// key over PublicKey and User. The hash covers PublicKey's packet followed by the user's
		/// packet.
		/// </summary>
		public bool Verify(TElPGPCustomPublicKey PublicKey, TElPGPCustomUser User, TElPGPSignature Signature)
		{
			SBHashFunction.TElHashFunction hash  = null;
			byte[] keyIDFirst      = new byte[8];
			byte[] keyIDSecond     = new byte[8];

			// Both key and signature must be fully loaded before their packets can be serialized
			// for hashing.
			if (!this.FReadOnly)
				throw new EElPGPKeyException("Key data not set");

			if (!Signature.FReadOnly)
				throw new EElPGPInvalidSignatureException("Signature isn't filled properly");

			switch (Signature.FSignature.SignatureClass)
			{
				case 16:
				case 17:
				case 18:
				case 19:
					break;
				default:
					throw new EElPGPInvalidSignatureException("Invalid signature type");
			}

			// The signature must have been made by this key; a different signer ID throws rather
			// than returning false.
			keyIDFirst = Signature.SignerKeyID();
			keyIDSecond = this.KeyID();

			if ( !SBPGPUtils.__Global.CompareKeyID(keyIDFirst, keyIDSecond) )
				throw new EElPGPUserException("Key does not match signature");

			AcquireLock();
			try
			{
				// Version 4 hashes the key packet and the user packet as two separate chunks,
				// clearing the scratch buffer in between.
				if (Signature.FSignature.Version == 4)
				{
					// init hash
					SBPGPMD.__Global.MDInitialize(ref hash, Signature.HashAlgorithm);

					// hash packet
					SBUtils.__Global.SetLength(ref FPacketData, 0);
					TElPGPEntity sig_entity = PublicKey.FKey;
					var tempOnWrite = sig_entity.FOnWrite;
					// Temporarily routes the entity's output into FPacketData; WriteFlags 3
					// selects the serialized form used for hashing, and both the flags and the
					// handler are put back right after Save.
					sig_entity.FOnWrite = new TSBPGPWriteEvent(WritePacketData);
					sig_entity.WriteFlags = 3;
					sig_entity.Save(null, null);
					sig_entity.WriteFlags = 0;
					sig_entity.FOnWrite = tempOnWrite;
					// complete hash
					hash.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);

					// hash packet
					SBUtils.__Global.SetLength(ref FPacketData, 0);

					// Only user ID and user attribute packets can be certified; any other user
					// type throws.
					if (User is TElPGPUserID)
						sig_entity = (User as TElPGPUserID).FPacket;
					else if (User is TElPGPUserAttr)
						sig_entity = (User as TElPGPUserAttr).FPacket;
					else
						throw new EElPGPUserException("Invalid parameter");

					tempOnWrite = sig_entity.FOnWrite;
					sig_entity.FOnWrite = new TSBPGPWriteEvent(WritePacketData);
					sig_entity.WriteFlags = 3;
					sig_entity.Save(null, null);
					sig_entity.WriteFlags = 0;
					sig_entity.FOnWrite = tempOnWrite;
					// complete hash
					hash.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
				}
				else if (Signature.FSignature.Version == 3 || Signature.FSignature.Version == 2)
				{
					// init hash
					SBPGPMD.__Global.MDInitialize(ref hash, Signature.HashAlgorithm);

					// hash packet
					SBUtils.__Global.SetLength(ref FPacketData, 0);
					TElPGPEntity sig_entity = PublicKey.FKey;
					var tempOnWrite = sig_entity.FOnWrite;
					sig_entity.FOnWrite = new TSBPGPWriteEvent(WritePacketData);
					sig_entity.WriteFlags = 3;
					sig_entity.Save(null, null);
					sig_entity.WriteFlags = 0;
					sig_entity.FOnWrite = tempOnWrite;

					if (User is TElPGPUserID)
						sig_entity = (User as TElPGPUserID).FPacket;
					else if (User is TElPGPUserAttr)
						sig_entity = (User as TElPGPUserAttr).FPacket;
					else
						throw new EElPGPUserException("Invalid parameter");

					tempOnWrite = sig_entity.FOnWrite;
					sig_entity.FOnWrite = new TSBPGPWriteEvent(WritePacketData);
					sig_entity.WriteFlags = 1;
					sig_entity.Save(null, null);
					sig_entity.WriteFlags = 0;
					sig_entity.FOnWrite = tempOnWrite;

					// complete hash
					hash.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
				}
				else
				{
					// Unknown versions throw inside the try, and the finally still releases the
					// lock.
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version");
				}
			}
			finally
			{
				ReleaseLock();
			}

			return this.Verify(hash, Signature);
		}

		/// <summary>
		/// Checks a binding signature, classes 24 or 25. The hash input is the primary key's packet
		/// followed by the subkey's packet, and the order matters.
		/// </summary>
		public bool Verify(TElPGPCustomPublicKey Key, TElPGPSignature Signature)
		{
			SBHashFunction.TElHashFunction hash  = null;
			byte[] keyIDFirst      = new byte[8];
			byte[] keyIDSecond     = new byte[8];

			if (!this.FReadOnly)
				throw new EElPGPKeyException("Key data not set");

			if (!Signature.FReadOnly)
				throw new EElPGPInvalidSignatureException("Signature isn't filled properly");

			switch (Signature.FSignature.SignatureClass)
			{
				case 24:
				case 25:
					break;
				default:
					throw new EElPGPInvalidSignatureException("Invalid signature type");
			}

			keyIDFirst = Signature.SignerKeyID();
			keyIDSecond = this.KeyID();

			if ( !SBPGPUtils.__Global.CompareKeyID(keyIDFirst, keyIDSecond) )
				throw new EElPGPUserException("Key does not match signature");

			AcquireLock();
			try
			{
				// init hash
				SBPGPMD.__Global.MDInitialize(ref hash, Signature.HashAlgorithm);

				// hash packet
				SBUtils.__Global.SetLength(ref FPacketData, 0);
				// Class 25 puts Key's packet first and this key's second; class 24 reverses that.
				// For example, a class 24 signature checked on a primary key passing its subkey
				// hashes primary then subkey.
				TElPGPEntity sigEntity = (Signature.FSignature.SignatureClass == 25) ? Key.FKey : this.FKey;
				var tempOnWrite = sigEntity.FOnWrite;
				sigEntity.FOnWrite = new TSBPGPWriteEvent(WritePacketData);
				sigEntity.WriteFlags = 3;
				sigEntity.Save(null, null);
				sigEntity.WriteFlags = 0;
				sigEntity.FOnWrite = tempOnWrite;

				sigEntity = (Signature.FSignature.SignatureClass == 25) ? this.FKey : Key.FKey;
				tempOnWrite = sigEntity.FOnWrite;
				sigEntity.FOnWrite = new TSBPGPWriteEvent(WritePacketData);
				sigEntity.WriteFlags = 3;
				sigEntity.Save(null, null);
				sigEntity.WriteFlags = 0;
				sigEntity.FOnWrite = tempOnWrite;

				// complete hash
				hash.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
			}
			finally
			{
				ReleaseLock();
			}
			return Verify(hash, Signature);
		}

		/// <summary>
		/// Checks a class 64 signature; for versions 2 to 4 only the hash is initialized and no
		/// packet data is added before the final check.
		/// </summary>
		public bool Verify(TElPGPSignature Signature)
		{
			SBHashFunction.TElHashFunction hash  = null;
			byte[] keyIDFirst      = new byte[8];
			byte[] keyIDSecond     = new byte[8];

			if (!this.FReadOnly)
				throw new EElPGPKeyException("Key data not set");

			if (!Signature.FReadOnly)
				throw new EElPGPInvalidSignatureException("Signature isn't filled properly");

			if (Signature.FSignature.SignatureClass != 64)
				throw new EElPGPInvalidSignatureException("Invalid signature type");

			keyIDFirst = Signature.SignerKeyID();
			keyIDSecond = this.KeyID();
			if ( !SBPGPUtils.__Global.CompareKeyID(keyIDFirst, keyIDSecond) )
				throw new EElPGPUserException("Key does not match signature");

			if (Signature.FSignature.Version == 2 || Signature.FSignature.Version == 3 || Signature.FSignature.Version == 4)
			{
				// init hash
				SBPGPMD.__Global.MDInitialize(ref hash, Signature.HashAlgorithm);
			}
			else
			{
				throw new EElPGPInvalidSignatureException("Unknown PGP signature version");
			}
			return this.Verify(hash, Signature);
		}

		/// <summary>
		/// Checks a class 80 signature made by this key over another signature, SubjectSignature,
		/// whose packet is serialized into the hash.
		/// </summary>
		public bool Verify(TElPGPSignature SubjectSignature, TElPGPSignature Signature)
		{
			SBHashFunction.TElHashFunction hash  = null;
			byte[] keyIDFirst      = new byte[8];
			byte[] keyIDSecond     = new byte[8];

			if (!this.FReadOnly)
				throw new EElPGPKeyException("Key data not set");

			if (!Signature.FReadOnly)
				throw new EElPGPInvalidSignatureException("Signature isn't filled properly");

			if (Signature.FSignature.SignatureClass != 80)
				throw new EElPGPInvalidSignatureException("Invalid signature type");

			keyIDFirst = Signature.SignerKeyID();
			keyIDSecond = this.KeyID();
			if ( !SBPGPUtils.__Global.CompareKeyID(keyIDFirst, keyIDSecond) )
				throw new EElPGPUserException("Key does not match signature");

			AcquireLock();
			try
			{
				if (Signature.FSignature.Version == 4)
				{
					// init hash
					SBPGPMD.__Global.MDInitialize(ref hash, Signature.HashAlgorithm);

					// hash packet
					SBUtils.__Global.SetLength(ref FPacketData, 0);
					TSBPGPWriteEvent tempOnWrite = SubjectSignature.FSignature.FOnWrite;
					SubjectSignature.FSignature.FOnWrite = new TSBPGPWriteEvent(WritePacketData);
					// Version 4 writes the subject signature with WriteFlags 7, while versions 2
					// and 3 below use 3.
					SubjectSignature.FSignature.WriteFlags = 7;
					SubjectSignature.FSignature.Save(null, null);
					SubjectSignature.FSignature.WriteFlags = 0;
					SubjectSignature.FSignature.FOnWrite = tempOnWrite;

					// complete hash
					hash.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
				}
				else if (Signature.FSignature.Version == 3 || Signature.FSignature.Version == 2)
				{
					// init hash
					SBPGPMD.__Global.MDInitialize(ref hash, Signature.HashAlgorithm);

					// hash packet
					SBUtils.__Global.SetLength(ref FPacketData, 0);
					TSBPGPWriteEvent tempOnWrite = SubjectSignature.FSignature.FOnWrite;
					SubjectSignature.FSignature.FOnWrite = new TSBPGPWriteEvent(WritePacketData);
					SubjectSignature.FSignature.WriteFlags = 3;
					SubjectSignature.FSignature.Save(null, null);
					SubjectSignature.FSignature.WriteFlags = 0;
					SubjectSignature.FSignature.FOnWrite = tempOnWrite;

					// complete hash
					hash.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
				}
			}
			finally
			{
				ReleaseLock();
			}
			return this.Verify(hash, Signature);
		}

		
		/// <summary>
		/// Checks a class 31 signature made by this key over Key's packet alone; only version 4 is
		/// accepted and other versions throw an argument error.
		/// </summary>
		public bool DirectVerify(TElPGPCustomPublicKey Key, TElPGPSignature Signature)
		{
			SBHashFunction.TElHashFunction hash  = null;
			byte[] keyIDFirst      = new byte[8];
			byte[] keyIDSecond     = new byte[8];

			if (!this.FReadOnly)
				throw new EElPGPKeyException("Key data not set");

			if (!Signature.FReadOnly)
				throw new EElPGPInvalidSignatureException("Signature isn't filled properly");

			if (Signature.FSignature.SignatureClass != 31)
				throw new EElPGPInvalidSignatureException("Invalid signature type");

			AcquireLock();
			try
			{
				keyIDFirst = Signature.SignerKeyID();
				keyIDSecond = this.KeyID();

				if ( !SBPGPUtils.__Global.CompareKeyID(keyIDFirst, keyIDSecond) )
					throw new EElPGPUserException("Key does not match signature");

				if (Signature.FSignature.Version != 4)
					throw new EElPGPInvalidArgException("Invalid parameter");
				else
				{
					// init hash
					SBPGPMD.__Global.MDInitialize(ref hash, Signature.HashAlgorithm);

					// hash packet
					SBUtils.__Global.SetLength(ref FPacketData, 0);
					TSBPGPWriteEvent tempOnWrite = Key.FKey.FOnWrite;
					Key.FKey.FOnWrite = new TSBPGPWriteEvent(WritePacketData);
					Key.FKey.WriteFlags = 3;
					Key.FKey.Save(null, null);
					Key.FKey.WriteFlags = 0;
					Key.FKey.FOnWrite = tempOnWrite;
					// complete hash
					hash.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
				}
			}
			finally
			{
				ReleaseLock();
			}
			return this.Verify(hash, Signature);
		}

		
		/// <summary>
		/// Checks a revocation made by this key over Key: the expected class depends on Key's type,
		/// 32 for a TElPGPPublicKey and 40 for a TElPGPPublicSubkey; any other type throws.
		/// </summary>
		public bool RevocationVerify( TElPGPCustomPublicKey Key, TElPGPSignature Signature)
		{
			SBHashFunction.TElHashFunction hash  = null;
			byte[] keyIDFirst      = new byte[8];
			byte[] keyIDSecond     = new byte[8];
			int    Expected        = 0;

			if (!this.FReadOnly)
				throw new EElPGPKeyException("Key data not set");

			if (!Signature.FReadOnly)
				throw new EElPGPInvalidSignatureException("Signature isn't filled properly");


			if( Key is TElPGPPublicKey )
				Expected = 32;
			else if( Key is TElPGPPublicSubkey )
				Expected = 40;
			else
				throw new EElPGPUserException("Invalid parameter");

			if (Signature.FSignature.SignatureClass != Expected)
				throw new EElPGPInvalidSignatureException("Invalid signature type");

			AcquireLock();
			try
			{
				keyIDFirst = Signature.SignerKeyID();
				keyIDSecond = this.KeyID();

				if ( !SBPGPUtils.__Global.CompareKeyID(keyIDFirst, keyIDSecond) )
					throw new EElPGPUserException("Key does not match signature");

				if (Signature.FSignature.Version == 4)
				{
					// init hash
					SBPGPMD.__Global.MDInitialize(ref hash, Signature.HashAlgorithm);

					// hash packet
					SBUtils.__Global.SetLength(ref FPacketData, 0);
					TSBPGPWriteEvent tempOnWrite;
					// For a subkey at version 4, the parent key's packet is hashed first and the
					// subkey's packet follows it in the same buffer.
					if( Key is TElPGPPublicSubkey )
					{
						tempOnWrite = ((TElPGPPublicSubkey)Key).Supkey.FKey.FOnWrite;
						((TElPGPPublicSubkey)Key).Supkey.FKey.FOnWrite = new TSBPGPWriteEvent(WritePacketData);
						((TElPGPPublicSubkey)Key).Supkey.FKey.WriteFlags = 3;
						((TElPGPPublicSubkey)Key).Supkey.FKey.Save(null, null);
						((TElPGPPublicSubkey)Key).Supkey.FKey.WriteFlags = 0;
						((TElPGPPublicSubkey)Key).Supkey.FKey.FOnWrite = tempOnWrite;
					}

					tempOnWrite = Key.FKey.FOnWrite;
					Key.FKey.FOnWrite = new TSBPGPWriteEvent(WritePacketData);
					Key.FKey.WriteFlags = 3;
					Key.FKey.Save(null, null);
					Key.FKey.WriteFlags = 0;
					Key.FKey.FOnWrite = tempOnWrite;
					// complete hash
					hash.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
				}
				else if (Signature.FSignature.Version == 3 || Signature.FSignature.Version == 2)
				{
					// init hash
					SBPGPMD.__Global.MDInitialize(ref hash, Signature.HashAlgorithm);

					// hash packet
					SBUtils.__Global.SetLength(ref FPacketData, 0);
					TSBPGPWriteEvent tempOnWrite;
					tempOnWrite = Key.FKey.FOnWrite;
					Key.FKey.FOnWrite = new TSBPGPWriteEvent(WritePacketData);
					Key.FKey.WriteFlags = 3;
					Key.FKey.Save(null, null);
					Key.FKey.WriteFlags = 0;
					Key.FKey.FOnWrite = tempOnWrite;
					// complete hash
					hash.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
				}
				else
				{
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version");
				}
			}
			finally
			{
				ReleaseLock();
			}
			return Verify(hash, Signature);
		}

		
		/// <summary>
		/// Checks a class 48 revocation made by this key over Key and User; the packets are hashed
		/// as in the certification overload, including WriteFlags 1 for the user packet at versions
		/// 2 and 3.
		/// </summary>
		public bool RevocationVerify(TElPGPCustomPublicKey Key, TElPGPCustomUser User, TElPGPSignature Signature)
		{
			SBHashFunction.TElHashFunction hash  = null;
			byte[] keyIDFirst      = new byte[8];
			byte[] keyIDSecond     = new byte[8];

			if (!this.FReadOnly)
				throw new EElPGPKeyException("Key data not set");

			if (!Signature.FReadOnly)
				throw new EElPGPInvalidSignatureException("Signature isn't filled properly");

			if (Signature.FSignature.SignatureClass != 48)
				throw new EElPGPInvalidSignatureException("Invalid signature type");

			keyIDFirst = Signature.SignerKeyID();
			keyIDSecond = this.KeyID();
			if ( !SBPGPUtils.__Global.CompareKeyID(keyIDFirst, keyIDSecond) )
				throw new EElPGPUserException("Key does not match signature");

			AcquireLock();
			try
			{
				if (Signature.FSignature.Version == 4)
				{
					// init hash
					SBPGPMD.__Global.MDInitialize(ref hash, Signature.HashAlgorithm);

					// hash packet
					SBUtils.__Global.SetLength(ref FPacketData, 0);
					TElPGPEntity sigEntity = Key.FKey;
					var tempOnWrite = sigEntity.FOnWrite;
					sigEntity.FOnWrite = new TSBPGPWriteEvent(WritePacketData);
					sigEntity.WriteFlags = 3;
					sigEntity.Save(null, null);
					sigEntity.WriteFlags = 0;
					sigEntity.FOnWrite = tempOnWrite;
					if (User is TElPGPUserID)
						sigEntity = (User as TElPGPUserID).FPacket;
					else if (User is TElPGPUserAttr)
						sigEntity = (User as TElPGPUserAttr).FPacket;
					else
						throw new EElPGPUserException("Invalid parameter");

					tempOnWrite = sigEntity.FOnWrite;
					sigEntity.FOnWrite = new TSBPGPWriteEvent(WritePacketData);
					sigEntity.WriteFlags = 3;
					sigEntity.Save(null, null);
					sigEntity.WriteFlags = 0;
					sigEntity.FOnWrite = tempOnWrite;
					// complete hash
					hash.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
				}
				else if (Signature.FSignature.Version == 3 || Signature.FSignature.Version == 2)
				{
					// init hash
					SBPGPMD.__Global.MDInitialize(ref hash, Signature.HashAlgorithm);

					// hash packet
					SBUtils.__Global.SetLength(ref FPacketData, 0);
					TElPGPEntity sigEntity;
					TSBPGPWriteEvent tempOnWrite;
					sigEntity = Key.FKey;
					tempOnWrite = sigEntity.FOnWrite;
					sigEntity.FOnWrite = new TSBPGPWriteEvent(WritePacketData);
					sigEntity.WriteFlags = 3;
					sigEntity.Save(null, null);
					sigEntity.WriteFlags = 0;
					sigEntity.FOnWrite = tempOnWrite;

					if (User is TElPGPUserID)
						sigEntity = (User as TElPGPUserID).FPacket;
					else if (User is TElPGPUserAttr)
						sigEntity = (User as TElPGPUserAttr).FPacket;
					else
						throw new EElPGPUserException("Invalid parameter");

					tempOnWrite = sigEntity.FOnWrite;
					sigEntity.FOnWrite = new TSBPGPWriteEvent(WritePacketData);
					sigEntity.WriteFlags = 1;
					sigEntity.Save(null, null);
					sigEntity.WriteFlags = 0;
					sigEntity.FOnWrite = tempOnWrite;

					// complete hash
					hash.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
				}
				else
				{
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version");
				}
			}
			finally
			{
				ReleaseLock();
			}
			return Verify(hash, Signature);
		}

		
		/// <summary>
		/// Accepts class 48 like the user revocation check but hashes only Key's packet, and only
		/// for version 4; other versions throw an argument error.
		/// </summary>
		public bool DirectRevocationVerify(TElPGPCustomPublicKey Key, TElPGPSignature Signature)
		{
			SBHashFunction.TElHashFunction hash  = null;
			byte[] keyIDFirst      = new byte[8];
			byte[] keyIDSecond     = new byte[8];

			if (!this.FReadOnly)
				throw new EElPGPKeyException("Key data not set");

			if (!Signature.FReadOnly)
				throw new EElPGPInvalidSignatureException("Signature isn't filled properly");

			if (Signature.FSignature.SignatureClass != 48)
				throw new EElPGPInvalidSignatureException("Invalid signature type");

			AcquireLock();
			try
			{
				keyIDFirst = Signature.SignerKeyID();
				keyIDSecond = this.KeyID();

				if ( !SBPGPUtils.__Global.CompareKeyID(keyIDFirst, keyIDSecond) )
					throw new EElPGPUserException("Key does not match signature");

				if (Signature.FSignature.Version != 4)
					throw new EElPGPInvalidArgException("Invalid parameter");
				else
				{
					// init hash
					SBPGPMD.__Global.MDInitialize(ref hash, Signature.HashAlgorithm);

					// hash packet
					SBUtils.__Global.SetLength(ref FPacketData, 0);
					TSBPGPWriteEvent tempOnWrite = Key.FKey.FOnWrite;
					Key.FKey.FOnWrite = new TSBPGPWriteEvent(WritePacketData);
					Key.FKey.WriteFlags = 3;
					Key.FKey.Save(null, null);
					Key.FKey.WriteFlags = 0;
					Key.FKey.FOnWrite = tempOnWrite;
					// complete hash
					hash.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
				}
			}
			finally
			{
				ReleaseLock();
			}
			return Verify(hash, Signature);
		}

		/// <summary>
		/// Builds a new key material object from the key packet's MPIs; the caller owns the result.
		/// Algorithms outside 1 to 3, 16 to 20 give null.
		/// </summary>
		public TElPublicKeyMaterial ExportKeyMaterial()
		{
			TElPublicKeyMaterial result = null;
			byte[] modulus = null, modulus_mp = null;
			byte[] exponent = null, exponent_mp = null;
			byte[] p = null, p_mp = null;
			byte[] q_mp = null;
			byte[] g = null, g_mp = null;
			byte[] y = null, y_mp = null;
			byte[] q51 = null;

			SBUtils.__Global.SetLength(ref q51, 0);

			try
			{
				int size;
				switch (this.FKey.PublicKeyAlgorithm)
				{
					case 1:
					case 2:
					case 3:
						modulus = this.FKey.RSAPublicModulus;
						// Each MPI is stripped of its 2-byte length header: for example a 130-byte
						// MPI gives size 128, copied from offset 2 into the raw buffer the
						// material loader expects.
						size = SBPGPUtils.__Global.MPIntSize(modulus, 0, modulus == null ? 0 : modulus.Length) - 2;
						SBUtils.__Global.SetLength(ref modulus_mp, size);
						SBUtils.__Global.SBMove(modulus, 2, modulus_mp, 0, size);
						exponent = this.FKey.RSAPublicExponent;
						size = SBPGPUtils.__Global.MPIntSize(exponent, 0, exponent == null ? 0 : exponent.Length) - 2;
						SBUtils.__Global.SetLength(ref exponent_mp, size);
						SBUtils.__Global.SBMove(exponent, 2, exponent_mp, 0, size);
						result = new TElRSAKeyMaterial();
						(result as TElRSAKeyMaterial).LoadPublic(modulus_mp, 0, modulus_mp == null ? 0 : modulus_mp.Length, exponent_mp, 0, exponent_mp == null ? 0 : exponent_mp.Length);
						break;
					case 17:
						p = this.FKey.DSAPublicPrime;
						size = SBPGPUtils.__Global.MPIntSize(p, 0, p == null ? 0 : p.Length) - 2;
						SBUtils.__Global.SetLength(ref p_mp, size);
						SBUtils.__Global.SBMove(p, 2, p_mp, 0, size);
						q51 = this.FKey.DSAPublicGroupOrder;
						size = SBPGPUtils.__Global.MPIntSize(q51, 0, q51 == null ? 0 : q51.Length) - 2;
						SBUtils.__Global.SetLength(ref q_mp, size);
						SBUtils.__Global.SBMove(q51, 2, q_mp, 0, size);
						g = this.FKey.DSAPublicGroupGenerator;
						size = SBPGPUtils.__Global.MPIntSize(g, 0, g == null ? 0 : g.Length) - 2;
						SBUtils.__Global.SetLength(ref g_mp, size);
						SBUtils.__Global.SBMove(g, 2, g_mp, 0, size);
						y = this.FKey.DSAPublicKeyValue;
						size = SBPGPUtils.__Global.MPIntSize(y, 0, y == null ? 0 : y.Length) - 2;
						SBUtils.__Global.SetLength(ref y_mp, size);
						SBUtils.__Global.SBMove(y, 2, y_mp, 0, size);
						result = new TElDSAKeyMaterial();
						(result as TElDSAKeyMaterial).ImportPublicKey(p_mp, 0, p_mp == null ? 0 : p_mp.Length,
							q_mp, 0, q_mp == null ? 0 : q_mp.Length, g_mp, 0, g_mp == null ? 0 : g_mp.Length, y_mp, 0, y_mp == null ? 0 : y_mp.Length);
						// Only an explicitly set hash algorithm is passed on; the value
						// GetKeyHashAlgorithm would derive is not applied here.
						if (this.FKeyHashAlgorithm != -1)
						{
							(result as TElDSAKeyMaterial).HashAlgorithm = SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(this.FKeyHashAlgorithm);
						}
						break;
					case 19:
					case 18:
						result = new TElECKeyMaterial();
						(result as TElECKeyMaterial).CurveOID = this.FKey.CurveOID;
						q51 = this.FKey[0];
						size = SBPGPUtils.__Global.MPIntSize(q51, 0, q51 == null ? 0 : q51.Length) - 2;
						SBUtils.__Global.SetLength(ref q_mp, size);
						SBUtils.__Global.SBMove(q51, 2, q_mp, 0, size);
						(result as TElECKeyMaterial).Q = q_mp;
						break;
					case 20:
					case 16:
						p = this.FKey.ElGamalPrime;
						size = SBPGPUtils.__Global.MPIntSize(p, 0, p == null ? 0 : p.Length) - 2;
						SBUtils.__Global.SetLength(ref p_mp, size);
						SBUtils.__Global.SBMove(p, 2, p_mp, 0, size);
						g = this.FKey.ElGamalGroupGenerator;
						size = SBPGPUtils.__Global.MPIntSize(g, 0, g == null ? 0 : g.Length) - 2;
						SBUtils.__Global.SetLength(ref g_mp, size);
						SBUtils.__Global.SBMove(g, 2, g_mp, 0, size);
						y = this.FKey.ElGamalPublicKeyValue;
						size = SBPGPUtils.__Global.MPIntSize(y, 0, y == null ? 0 : y.Length) - 2;
						SBUtils.__Global.SetLength(ref y_mp, size);
						SBUtils.__Global.SBMove(y, 2, y_mp, 0, size);
						result = new TElElGamalKeyMaterial();
						(result as TElElGamalKeyMaterial).LoadPublic(p_mp, 0, p_mp == null ? 0 : p_mp.Length,
							g_mp, 0, g_mp == null ? 0 : g_mp.Length, y_mp, 0, y_mp == null ? 0 : y_mp.Length);
						break;
				}
			}
			finally
			{
				// The stripped copies are released once loaded; the unstripped arrays belong to
				// the packet entity and are left alone.
				SBUtils.__Global.ReleaseArrays(ref modulus_mp, ref exponent_mp, ref p_mp, ref q_mp, ref g_mp, ref y_mp);
			}
			return result;
		}

		/// <summary>
		/// Only replaces the stored material with a clone; the packet fields, algorithm and
		/// FReadOnly are left unchanged.
		/// </summary>
		public void ImportKeyMaterial(TElPublicKeyMaterial KeyMaterial)
		{
			if (!(KeyMaterial is TElRSAKeyMaterial || KeyMaterial is TElDSAKeyMaterial
				|| KeyMaterial is TElElGamalKeyMaterial || KeyMaterial is TElECKeyMaterial))
				throw new EElPGPKeyException("Unsupported key material");

			if (this.FKeyMaterial != null)
			{
				object obj = this.FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref obj);
				this.FKeyMaterial = (TElPublicKeyMaterial)obj;
			}
			this.FKeyMaterial = KeyMaterial.Clone() as TElPublicKeyMaterial;
		}

		/// <summary>
		/// Replaces the stored material and, unless KeyVersion is -2, rebuilds the packet header
		/// and MPIs from it. KeyVersion -1 means version 4 and a Timestamp of OADate 0 means the
		/// current UTC time.
		/// </summary>
		public void ImportKeyMaterial(TElPublicKeyMaterial KeyMaterial, DateTime Timestamp,
			int KeyVersion, int Expires)
		{
			byte alg;
			// Material type chooses the algorithm: RSA 1, DSA 17, ElGamal 20, EC 19; any other
			// type throws before the lock is taken.
			if (KeyMaterial is TElRSAKeyMaterial)
				alg = 1;
			else if (KeyMaterial is TElDSAKeyMaterial)
				alg = 17;
			else if (KeyMaterial is TElElGamalKeyMaterial)
				alg = 20;
			else if (KeyMaterial is TElECKeyMaterial)
				alg = 19;
			else
				throw new EElPGPKeyException("Unsupported key material");

			bool setHeader = KeyVersion != -2;

			AcquireLock();
			try
			{
				if (this.FKeyMaterial != null)
				{
					object obj = this.FKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref obj);
					this.FKeyMaterial = (TElPublicKeyMaterial)obj;
				}
				this.FKeyMaterial = KeyMaterial.Clone() as TElPublicKeyMaterial;

				// With KeyVersion -2 the return happens inside try, so the finally still releases
				// the lock.
				if (!setHeader)
					return;

				if (KeyVersion != -1)
					FKey.Version = KeyVersion;
				else
					FKey.Version = 4;

				if (Timestamp != DateTime.FromOADate(0d))
					FKey.Timestamp = Timestamp;
				else
					FKey.Timestamp = SBUtils.__Global.UTCNow();

				this.FKey.Expires = Expires;
				this.FKey.PublicKeyAlgorithm = (byte)alg;
				ExportMaterialToMPIs(KeyMaterial);
				// Marking the key filled in is what lets the verify methods accept it.
				FReadOnly = true;
			}
			finally
			{
				ReleaseLock();
			}
		}

		/// <summary>
		/// True when this key's algorithm can sign; otherwise, for a primary key with WithSubkeys
		/// set, true when any subkey's algorithm can sign. A subkey or WithSubkeys false only
		/// checks its own algorithm.
		/// </summary>
		public bool IsSigningKey(bool WithSubkeys = true)
		{
			bool result;
			if (SBPGPUtils.__Global.IsPublicKeySigningAlgorithm(PublicKeyAlgorithm))
				result = true;
			else if (this is TElPGPPublicKey && WithSubkeys)
			{
				result = false;
				for (int i = 0, loopTo = (this as TElPGPPublicKey).SubkeyCount - 1; i <= loopTo; i++)
				{
					if (SBPGPUtils.__Global.IsPublicKeySigningAlgorithm((this as TElPGPPublicKey)[i].PublicKeyAlgorithm))
					{
						result = true;
						break;
					}
				}
			}
			else
			{
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Same rule as IsSigningKey, for encryption-capable algorithms.
		/// </summary>
		public bool IsEncryptingKey(bool WithSubkeys = true)
		{
			bool result;
			if (SBPGPUtils.__Global.IsPublicKeyEncryptionAlgorithm(PublicKeyAlgorithm))
				result = true;
			else if (this is TElPGPPublicKey && WithSubkeys)
			{
				result = false;
				for (int i = 0, loopTo = (this as TElPGPPublicKey).SubkeyCount - 1; i <= loopTo; i++)
				{
					if (SBPGPUtils.__Global.IsPublicKeyEncryptionAlgorithm((this as TElPGPPublicKey)[i].PublicKeyAlgorithm))
					{
						result = true;
						break;
					}
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Only acts for encryption keys of algorithm 16 or 20; others return without doing
		/// anything. Preparing twice without CancelPreparation in between throws.
		/// </summary>
		public virtual void PrepareForEncryption(bool MultiUse = false)
		{
			if (IsEncryptingKey(false) &&
				(this.PublicKeyAlgorithm == 16
				|| this.PublicKeyAlgorithm == 20))
			{
				if (this.FPreparedKM != null)
					throw new EElPGPInvalidOperationException("Key is already prepared for the cryptographic operation");

				FPreparedKM = this.ExportKeyMaterial();
				FPreparedKM.PrepareForEncryption(MultiUse);
				// A single-use preparation is marked for disposal after use; a multi-use one is
				// kept.
				FDestroyPreparedKM = !MultiUse;
			}
		}

		/// <summary>
		/// Stops any pending background work on the prepared material before freeing it; does
		/// nothing if nothing was prepared.
		/// </summary>
		public virtual void CancelPreparation()
		{
			if (this.FPreparedKM != null)
			{
				this.FPreparedKM.CancelAsyncOperation();
				object obj = this.FPreparedKM;
				SBUtils.__Global.FreeAndNil(ref obj);
				this.FPreparedKM = (TElPublicKeyMaterial)obj;
			}
		}

		/// <summary>
		/// False when nothing is prepared, so callers cannot mistake "no work" for "work done".
		/// </summary>
		public virtual bool AsyncOperationFinished()
		{
			return (this.FPreparedKM != null) && this.FPreparedKM.AsyncOperationFinished;
		}

		/// <summary>
		/// Takes the write side of the shared resource; every AcquireLock must be paired with
		/// ReleaseLock, as the try/finally blocks here do.
		/// </summary>
		public void AcquireLock()
		{
			FLock.WaitToWrite();
		}
		
		public void ReleaseLock()
		{
			FLock.Done();
		}

		
		/// <summary>
		/// Computes the key ID on first use and returns a fresh 8-byte copy, so callers cannot
		/// change the cached value.
		/// </summary>
		public byte[] KeyID()
		{
			byte[] result = new byte[8];

			if (!this.FKeyIDCalculated)
			{
				this.CalculateKeyID();
			}

			SBUtils.__Global.SBMove(FKeyID, 0, result, 0, 8);

			return result;
		}
		
		/// <summary>
		/// Also triggers the lazy calculation; returns a copy of the fingerprint, which is empty
		/// for unsupported key versions.
		/// </summary>
		public byte[] KeyFP()
		{
			if (!this.FKeyIDCalculated)
			{
				this.CalculateKeyID();
			}
			byte[] result = null;
			SBUtils.__Global.SetLength(ref result, this.FKeyFP == null ? 0 : this.FKeyFP.Length);
			SBUtils.__Global.SBMove(this.FKeyFP, 0, result, 0, result == null ? 0 : result.Length);
			return result;
		}

		public DateTime Timestamp
		{
			get
			{
				return GetTimeStamp();
			}
			set
			{
				SetTimeStamp(value);
			}
		}

		public int Expires
		{
			get
			{
				return GetExpires();
			}
			set
			{
				SetExpires(value);
			}
		}

		public int PublicKeyAlgorithm
		{
			get
			{
				return GetPublicKeyAlgorithm();
			}
		}

		public int BitsInKey
		{
			get
			{
				return GetBitsInKey();
			}
		}

		/// <summary>
		/// Setting -1 goes back to the derived value; any other value is returned as is by the
		/// getter.
		/// </summary>
		public int KeyHashAlgorithm
		{
			get
			{
				return GetKeyHashAlgorithm();
			}
			set
			{
				FKeyHashAlgorithm = value;
			}
		}

		public int QBits
		{
			get
			{
				return GetQBits();
			}
		}

		public int Curve
		{
			get
			{
				return GetCurve();
			}
		}

		public int Version
		{
			get
			{
				return GetVersion();
			}
		}

		public bool UseOldPackets
		{
			get
			{
				return this.FUseOldPackets;
			}
			set
			{
				SetUseOldPackets(value);
			}
		}

		/// <summary>
		/// Out-of-range indexes give null through GetSignatures.
		/// </summary>
		[IndexerName("Signatures")]
		public TElPGPSignature this[int Index]
		{
			get
			{
				return GetSignatures(Index);
			}
		}

		public int SignatureCount
		{
			get
			{
				return GetSignatureCount();
			}
		}

		public bool Revoked
		{
			get
			{
				return GetRevoked();
			}
		}

		public bool Enabled
		{
			get
			{
				return FEnabled;
			}
			set
			{
				this.FEnabled = value;
			}
		}

		/// <summary>
		/// Writes the stored material back into the packet's MPI fields by type. The RSA, DSA and
		/// ElGamal branches read FKeyMaterial, while the EC branch reads the KeyMaterial argument,
		/// which ImportKeyMaterial has just cloned into FKeyMaterial.
		/// </summary>
		private void ExportMaterialToMPIs(TElPublicKeyMaterial KeyMaterial)
		{
			if (this.FKeyMaterial is TElRSAKeyMaterial)
			{
				this.FKey.RSAPublicModulus = SBPGPUtils.__Global.WriteMPInt((this.FKeyMaterial as TElRSAKeyMaterial).PublicModulus);
				this.FKey.RSAPublicExponent = SBPGPUtils.__Global.WriteMPInt((this.FKeyMaterial as TElRSAKeyMaterial).PublicExponent);
			}
			else if (this.FKeyMaterial is TElDSAKeyMaterial)
			{
				this.FKey.DSAPublicPrime = SBPGPUtils.__Global.WriteMPInt((this.FKeyMaterial as TElDSAKeyMaterial).P);
				this.FKey.DSAPublicGroupOrder = SBPGPUtils.__Global.WriteMPInt((this.FKeyMaterial as TElDSAKeyMaterial).Q);
				this.FKey.DSAPublicGroupGenerator = SBPGPUtils.__Global.WriteMPInt((this.FKeyMaterial as TElDSAKeyMaterial).G);
				this.FKey.DSAPublicKeyValue = SBPGPUtils.__Global.WriteMPInt((this.FKeyMaterial as TElDSAKeyMaterial).Y);
			}
			else if (this.FKeyMaterial is TElElGamalKeyMaterial)
			{
				this.FKey.ElGamalPrime = SBPGPUtils.__Global.WriteMPInt((this.FKeyMaterial as TElElGamalKeyMaterial).P);
				this.FKey.ElGamalGroupGenerator = SBPGPUtils.__Global.WriteMPInt((this.FKeyMaterial as TElElGamalKeyMaterial).G);
				this.FKey.ElGamalPublicKeyValue = SBPGPUtils.__Global.WriteMPInt((this.FKeyMaterial as TElElGamalKeyMaterial).Y);
			}
			else if (this.FKeyMaterial is TElECKeyMaterial)
			{
				this.FKey.ECPublicKey = SBPGPUtils.__Global.WriteMPInt((KeyMaterial as TElECKeyMaterial).Q);
				// The curve OID is stored with the EC point so GetCurve and GetBitsInKey can
				// resolve the curve later.
				this.FKey.CurveOID = (KeyMaterial as TElECKeyMaterial).CurveOID;
			}
		}
	}
}

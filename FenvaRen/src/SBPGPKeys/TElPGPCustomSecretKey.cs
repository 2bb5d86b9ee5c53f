/*
 * Holds an OpenPGP secret key packet (FKey) together with its public packet (FPublicKey.FKey), and
 * keeps the fields the two share in step: generation, import, timestamp and expiry changes write
 * both. The secret MPIs live in FKey.EncryptedKey. SetSecretData encrypts a plaintext MPI blob
 * under Passphrase using the version and S2K fields already set on FKey, and ChangeProtection
 * reads the current plaintext through GetSecretData, picks a new cipher, IV, salt and S2K mode,
 * sets Passphrase and re-encrypts. Signing and revocation methods serialize key, user or signature
 * packets through WritePacketData into the shared FPacketData buffer, hash those bytes and pass
 * the hash object to the hash-based Sign overload. FLock guards state changes through paired
 * AcquireLock and ReleaseLock calls in try/finally blocks.
 */
namespace SBPGPKeys {
using System;
using System.Text;
#pragma warning disable 219, 162

[SBTypes.PopulateAsyncMethods(true)]
[System.Runtime.InteropServices.ComVisible(true)] public partial class TElPGPCustomSecretKey : SBUtils.TSBDisposableBase {
	/* TElPGPCustomSecretKey.FUseOldPackets */
	internal bool FUseOldPackets;
	/* TElPGPCustomSecretKey.FPassphrase */
	internal string FPassphrase;
	/* TElPGPCustomSecretKey.FPacketData */
	internal byte[] FPacketData;
	/* TElPGPCustomSecretKey.FReadOnly */
	internal bool FReadOnly;
	/* TElPGPCustomSecretKey.FEnabled */
	internal bool FEnabled;
	/* TElPGPCustomSecretKey.FKeyHashAlgorithm */
	internal int FKeyHashAlgorithm;
	/* TElPGPCustomSecretKey.FLock */
	internal SBSharedResource.TElSharedResource FLock;
	/* TElPGPCustomSecretKey.FPublicKey */
	protected internal TElPGPCustomPublicKey FPublicKey;
	/* TElPGPCustomSecretKey.FKey */
	protected internal SBPGPEntities.TElPGPSecretKeyEntity FKey;
	/* TElPGPCustomSecretKey.FPreparedKM */
	protected internal SBPublicKeyCrypto.TElPublicKeyMaterial FPreparedKM;
	/* TElPGPCustomSecretKey.FGenerationKM */
	protected internal SBPublicKeyCrypto.TElPublicKeyMaterial FGenerationKM;
	/* TElPGPCustomSecretKey.FDestroyPreparedKM */
	protected internal bool FDestroyPreparedKM;
	/* TElPGPCustomSecretKey.FQBits */
	protected internal int FQBits;
	/* TElPGPCustomSecretKey.FCurve */
	protected internal int FCurve;
	/* TElPGPCustomSecretKey.FKeyMaterial */
	protected internal SBPublicKeyCrypto.TElPublicKeyMaterial FKeyMaterial;
	/* TElPGPCustomSecretKey.FGenerationBits */
	protected internal int FGenerationBits;
	/* TElPGPCustomSecretKey.FGenerationAlgorithm */
	protected internal int FGenerationAlgorithm;
	/* TElPGPCustomSecretKey.WritePacketData */
	internal void WritePacketData(Object Sender, Object UserData, byte[] Buffer, int Index, int Size) {
		// Installed as an entity's FOnWrite during Save. Each call appends Size bytes from Buffer,
		// starting at Index, to FPacketData, so a packet emitted in several chunks ends up
		// contiguous. For example, chunks of 6 and 10 bytes leave a 16-byte buffer. Callers empty
		// FPacketData before each capture and again after hashing it.
		this.AcquireLock();
		try {
			// A null buffer counts as length 0, so the first chunk is copied to offset 0.
			int oldLength = ((FPacketData != null) ? FPacketData.Length : 0);
			SBUtils.__Global.SetLength(ref FPacketData, oldLength + Size);
			SBUtils.__Global.SBMove(Buffer, Index, FPacketData, oldLength, Size);
		} finally {this.ReleaseLock();}
	}
	
	/* TElPGPCustomSecretKey.Compare */
	internal bool Compare(TElPGPCustomSecretKey Source) {
		// Returns true only when every check passes, in this order: same runtime type name, same
		// public-key algorithm, equal key IDs, equal fingerprints, equal curve OIDs for algorithms
		// 18 and 19, and byte-equal public MPIs. A null Source or the first mismatch returns
		// false.
		byte[] ownID;
		byte[] sourceID;
		bool result;
		int i;
		ownID = new byte[8];
		sourceID = new byte[8];
		result = false;
		if (Source == null) return result;
		// Comparing full type names means an instance of a derived type never matches an instance
		// of a different type, even if the key bytes are equal.
		if (GetType().FullName != Source.GetType().FullName) return result;
		if (PublicKeyAlgorithm != Source.PublicKeyAlgorithm) return result;
		ownID = KeyID();
		sourceID = Source.KeyID();
		if (!SBPGPUtils.__Global.CompareKeyID(ownID, sourceID)) return result;
		if (!SBPGPUtils.__Global.CompareKeyFP(KeyFP(), Source.KeyFP())) return result;
		// Only the EC codes 18 and 19 carry a curve OID, so the OID is compared only for them.
		if ((PublicKeyAlgorithm == 18 || PublicKeyAlgorithm == 19) && !SBUtils.__Global.CompareMem(FKey.CurveOID, Source.FKey.CurveOID)) return result;
		{
			// AlgorithmMPIntsPublic gives the number of public MPIs for the algorithm, and FKey[i]
			// indexes them. A null MPI counts as length 0, so two nulls match, but a null MPI
			// never matches a non-empty one.
			int count = SBPGPUtils.__Global.AlgorithmMPIntsPublic(PublicKeyAlgorithm);
			for (i = 0; i < count; i++) {
				int length = ((FKey[i] != null) ? FKey[i].Length : 0);
				if (length != ((Source.FKey[i] != null) ? Source.FKey[i].Length : 0)) return result;
				if ((length > 0) && !SBUtils.__Global.CompareMem(FKey[i], 0, Source.FKey[i], 0, length)) return result;
			}
		}
		return true;
	}
	
	/* TElPGPCustomSecretKey.GetProtection */
	private SBPGPConstants.TSBPGPProtectionType GetProtection() {
		SBPGPConstants.TSBPGPProtectionType result;
		// Versions 2 and 3 only distinguish unencrypted (cipher 0, ptNone) from encrypted (ptLow).
		// For version 4, cipher 0 is ptNone. Otherwise S2K usage 0 gives ptLow, and usage 254 or
		// 255 maps S2K type 0, 1 and 3 to ptLow, ptNormal and ptHigh, with any other type giving
		// ptNone. Any other usage value throws, and any other key version throws.
		if (FKey.Version == 3 || FKey.Version == 2) {
			if (FKey.SymmetricAlgorithm == 0) result = SBPGPConstants.TSBPGPProtectionType.ptNone;
			 else result = SBPGPConstants.TSBPGPProtectionType.ptLow;
		} else 	if (FKey.Version == 4) {
			if (FKey.SymmetricAlgorithm == 0) {
				result = SBPGPConstants.TSBPGPProtectionType.ptNone;
				return result;
			}
			if (FKey.S2KUsage == 0) {
				result = SBPGPConstants.TSBPGPProtectionType.ptLow;
				return result;
			}
			if (FKey.S2KUsage == 254 || FKey.S2KUsage == 255) {
				switch (FKey.S2K.S2KType) {
					case 0:
						result = SBPGPConstants.TSBPGPProtectionType.ptLow;
						break;
					case 1:
						result = SBPGPConstants.TSBPGPProtectionType.ptNormal;
						break;
					case 3:
						result = SBPGPConstants.TSBPGPProtectionType.ptHigh;
						break;
					default:
						result = SBPGPConstants.TSBPGPProtectionType.ptNone;
						break;
				}
			} else throw new SBPGPExceptions.EElPGPInvalidS2KException("Invalid S2K: Not enough data to calculate key material.");
		} else throw new SBPGPExceptions.EElPGPInvalidKeyException("Unknown PGP key version");
		return result;
	}
	
	/* TElPGPCustomSecretKey.GetHashAlgorithm */
	private int GetHashAlgorithm() {
		int result;
		// This is the S2K hash that ChangeProtection stores. ChangePassphrase passes it back in
		// unchanged.
		result = FKey.S2K.HashAlgorithm;
		return result;
	}
	
	/* TElPGPCustomSecretKey.GetTrust */
	private TElPGPTrust GetTrust() {
		TElPGPTrust result;
		// Trust is read from the public key. The secret key keeps no trust of its own.
		result = FPublicKey.FTrust;
		return result;
	}
	
	protected internal virtual void Update(TElPGPCustomSecretKey Source) {
		// Only the public half is merged. Subclasses can override to merge more.
		FPublicKey.Update(Source.FPublicKey);
	}
	
	/* TElPGPCustomSecretKey.CalculateSignatureVersion */
	protected internal int CalculateSignatureVersion(TElPGPSignature Signature) {
		int result;
		int i;
		// The version starts from the key version: 4 stays 4, 2 or 3 give 3, and anything else
		// throws. The loop then forces version 4 if any of the counted subpackets has a type other
		// than 2 or 16. For example, a version 3 key whose signature has only types 2 and 16 gets
		// version 3, and adding a type 25 subpacket makes it 4.
		if (FKey.Version == 4) result = 4;
		 else if (FKey.Version == 3 || FKey.Version == 2) result = 3;
		 else throw new SBPGPExceptions.EElPGPInvalidKeyException("Invalid key version");
		{
			// The count reported for seUndefined bounds the index used with Signature[i] below.
			int count = Signature.GetExtensionCount(SBPGPUtils.TSBPGPSignatureExtension.seUndefined);
			for (i = 0; i < count; i++) {
				if (Signature[i].SubpacketType != 2 && Signature[i].SubpacketType != 16) return 4;
			}
		}
		return result;
	}
	
	/* TElPGPCustomSecretKey.CalculateSignatureHashAlgorithm */
	protected internal int CalculateSignatureHashAlgorithm(TElPGPSignature Signature) {
		int result;
		// The rules run in order and later ones override earlier ones. An unrecognized requested
		// hash falls back to 2, and a version 3 signature with UseOldPackets uses 1. Algorithm 17
		// or 19 then takes KeyHashAlgorithm, and algorithm 20 always takes 2. Example: a DSA key
		// with a 32-byte q and no explicit KeyHashAlgorithm signs with hash 8, whatever hash the
		// signature asked for.
		result = Signature.HashAlgorithm;
		if (!SBPGPUtils.__Global.IsCorrectHashAlgorithm(Signature.HashAlgorithm)) result = 2;
		if (Signature.Version == 3 && UseOldPackets) result = 1;
		if (FKey.PublicKeyAlgorithm == 17 || FKey.PublicKeyAlgorithm == 19) result = KeyHashAlgorithm;
		 else if (FKey.PublicKeyAlgorithm == 20) result = 2;
		return result;
	}
	
	protected internal void RefreshKeyExpirationTime(TElPGPSignature Sig) {
		// Zero means the signature carries no key expiry, so the stored value is left alone. The
		// value is in seconds and is converted to days. DoSetExpires is called directly, so this
		// works even on a read-only key.
		if (Sig.KeyExpirationTime != 0) {
			DoSetExpires(SBPGPUtils.__Global.ConvertSecondsToDays(Sig.KeyExpirationTime));
		}
	}
	
	/* TElPGPCustomSecretKey.GetTimeStamp */
	protected internal System.DateTime GetTimeStamp() {
		// Reads the secret packet. SetTimeStamp keeps the public packet equal to it.
		return FKey.Timestamp;
	}
	
	/* TElPGPCustomSecretKey.SetTimeStamp */
	protected internal void SetTimeStamp(System.DateTime TimeStamp) {
		// Either half being read-only blocks the change. Both packets are updated together so they
		// never disagree.
		if (FReadOnly || FPublicKey.FReadOnly) throw new SBPGPExceptions.EElPGPKeyException("Cannot modify key");
		FKey.Timestamp = TimeStamp;
		FPublicKey.FKey.Timestamp = TimeStamp;
	}
	
	/* TElPGPCustomSecretKey.GetExpires */
	protected internal int GetExpires() {
		return FKey.Expires;
	}
	
	/* TElPGPCustomSecretKey.SetExpires */
	protected internal void SetExpires(int Expires) {
		// This is the public, guarded path. DoSetExpires is the unguarded path used by
		// RefreshKeyExpirationTime.
		if (FReadOnly || FPublicKey.FReadOnly) throw new SBPGPExceptions.EElPGPKeyException("Cannot modify key");
		this.DoSetExpires(Expires);
	}
	
	/* TElPGPCustomSecretKey.DoSetExpires */
	protected internal void DoSetExpires(int Expires) {
		// Expiry is kept in days, as RefreshKeyExpirationTime shows, and is written to both
		// packets.
		FKey.Expires = Expires;
		FPublicKey.FKey.Expires = Expires;
	}
	
	/* TElPGPCustomSecretKey.GetBitsInKey */
	protected internal int GetBitsInKey() {
		// Bit length comes from the public key, since both halves share the same public MPIs.
		return FPublicKey.BitsInKey;
	}
	
	/* TElPGPCustomSecretKey.GetPublicKeyAlgorithm */
	protected internal int GetPublicKeyAlgorithm() {
		return FKey.PublicKeyAlgorithm;
	}
	
	/* TElPGPCustomSecretKey.GetEncryptionAlgorithm */
	protected internal int GetEncryptionAlgorithm() {
		return FKey.SymmetricAlgorithm;
	}
	
	/* TElPGPCustomSecretKey.GetVersion */
	protected internal int GetVersion() {
		return FKey.Version;
	}
	
	/* TElPGPCustomSecretKey.GetCurve */
	protected internal int GetCurve() {
		int result;
		result = FCurve;
		// An explicit FCurve wins. The value 0 means not set: then, only for algorithms 18 and 19,
		// the curve is looked up from the packet's OID. Any other algorithm with no override
		// returns 0.
		if (result == 0 && (PublicKeyAlgorithm == 19 || PublicKeyAlgorithm == 18))	result = SBPGPUtils.__Global.PGPCurveByOID(FKey.CurveOID);
		return result;
	}
	
	/* TElPGPCustomSecretKey.SetCurve */
	protected internal void SetCurve(int Value) {
		// Stores the override only. Generate and BeginGenerate read it when choosing a curve, and
		// GetCurve returns it.
		FCurve = Value;
	}
	
	/* TElPGPCustomSecretKey.SetSecretData */
	protected internal void SetSecretData(byte[] Data) {
		byte[] key;
		byte[] plain;
		byte[] encrypted;
		SBSymmetricCrypto.TElSymmetricCrypto crypto;
		string salted;
		byte[] digest;
		byte[] iv;
		// Encrypts the plaintext secret MPI blob in Data into FKey.EncryptedKey, replacing the
		// previous ciphertext. It uses Passphrase and the version, cipher, S2K usage, S2K
		// specifier and IV already set on FKey, so ChangeProtection must set all of these and
		// Passphrase before calling it. The derived key, salted passphrase and digest are released
		// in finally.
		key = null;
		plain = null;
		encrypted = null;
		crypto = null;
		salted = null;
		this.AcquireLock();
		digest = null;
		iv = null;
		try
		{
			digest = SBUtils.__Global.EmptyArray();
			iv = SBUtils.__Global.EmptyArray();
			int KeySize;
			int DataSize;
			int RepIndex;
			int RepSize;
			ushort Checksum;
			// Version 4 encrypts the whole blob plus its trailer in one pass with FKey.IV.
			if (FKey.Version == 4) {
				uint ActSize;
				// KeySize depends on the cipher. With cipher 0 the key stays empty.
				KeySize = SBPGPUtils.__Global.SKGetKeySize(FKey.SymmetricAlgorithm);
				SBUtils.__Global.SetLength(ref key, 0);
				if (FKey.SymmetricAlgorithm != 0) {
					// A nonzero S2K usage derives the key through the S2K specifier (type, hash,
					// salt, count). Usage 0 with a cipher set uses the legacy derivation in the
					// else branch.
					if (FKey.S2KUsage != 0) key = FKey.S2K.GetSymmetricKey(Passphrase, KeySize);
					 else {
						SBUtils.__Global.SetLength(ref key, KeySize);
						// Legacy derivation fills the key in chunks of at most 16 bytes. Each
						// chunk is taken from a hash-1 digest of the passphrase, with one more
						// leading NUL character added per round. Example: KeySize 24 takes 16
						// bytes of H(p), then 8 bytes of H(NUL+p). When KeySize is 16 or less, a
						// single round is enough.
						RepIndex = 0;
						salted = Passphrase;
						while (true) {
							if (RepIndex >= KeySize) break;
							if ((KeySize - RepIndex) > 16)
								RepSize = 16;
							else
								RepSize = KeySize - RepIndex;
							// The length passed is salted.Length, the character count of the
							// string.
							digest = SBPGPMD.__Global.MDHash(1, SBUtils.__Global.BytesOfString(salted), ((salted != null) ? salted.Length : 0));
							SBUtils.__Global.SBMove(digest, 0, key, RepIndex, RepSize);
							salted = "\0" + salted;
							RepIndex += RepSize;
						}
					}
				}
				// The work is done on a copy, so the caller's Data is not changed when the trailer
				// is appended.
				DataSize = ((Data != null) ? Data.Length : 0);
				plain = SBStrUtils.__Global.Copy(Data);
				// Usage 254 appends a 20-byte hash-2 digest of the plaintext, and any other usage
				// appends the 16-bit checksum. Example: 300 bytes of MPIs become 320 bytes with
				// the digest or 302 bytes with the checksum before encryption.
				if (FKey.S2KUsage == 254) {
					ActSize = (uint)(DataSize + 20);
					SBUtils.__Global.SetLength(ref plain, (int)ActSize);
					digest = SBPGPMD.__Global.MDHash(2, plain, DataSize);
					SBUtils.__Global.SBMove(digest, 0, plain, DataSize, 20);
					DataSize += 20;
				} else {
					SBUtils.__Global.SetLength(ref plain, DataSize + 2);
					Checksum = SBPGPUtils.__Global.CalculateChecksum(Data);
					// The checksum is stored high byte first.
					plain[DataSize] = (byte)((uint)Checksum >> 8);
					plain[DataSize + 1] = (byte)(Checksum & 0xff);
					DataSize += 2;
				}
				// The ciphertext buffer is the same size as the plaintext. Encrypt may update
				// DataSize through its ref argument.
				SBUtils.__Global.SetLength(ref encrypted, DataSize);
				SBPGPUtils.__Global.SymmetricInitialize(FKey.SymmetricAlgorithm, ref crypto, key, FKey.IV);
				crypto.Encrypt(plain, 0, DataSize, ref encrypted, 0, ref DataSize);
				SBPGPUtils.__Global.SymmetricFinalize(ref crypto);
				// The new ciphertext replaces FKey.EncryptedKey outright. It is not written back
				// anywhere else.
				FKey.EncryptedKey = encrypted;
			} else if (FKey.Version == 3 || FKey.Version == 2) {
				int Index;
				int IVSize;
				// Versions 2 and 3 accept only ciphers 0, 1, 3, 4, 7 and 9. Any other cipher
				// throws before a key is derived. ChangeProtection uses the same set.
				if (!((FKey.SymmetricAlgorithm == 0) || (FKey.SymmetricAlgorithm == 1) || (FKey.SymmetricAlgorithm == 3) || (FKey.SymmetricAlgorithm == 7) || (FKey.SymmetricAlgorithm == 9) || (FKey.SymmetricAlgorithm == 4))) throw new SBPGPExceptions.EElPGPUnsupportedAlgorithmException(string.Format("Unsupported stream cipher algorithm : {0}", FKey.SymmetricAlgorithm));
				// EncryptionAlgorithm reads FKey.SymmetricAlgorithm. The key is derived with the
				// same NUL-prefix loop used by version 4 with usage 0.
				KeySize = SBPGPUtils.__Global.SKGetKeySize(EncryptionAlgorithm);
				if (FKey.SymmetricAlgorithm != 0) {
					SBUtils.__Global.SetLength(ref key, KeySize);
					RepIndex = 0;
					salted = Passphrase;
					while (true) {
						if (RepIndex >= KeySize) break;
						if ((KeySize - RepIndex) > 16)
							RepSize = 16;
						else
							RepSize = KeySize - RepIndex;
						digest = SBPGPMD.__Global.MDHash(1, SBUtils.__Global.BytesOfString(salted), ((salted != null) ? salted.Length : 0));
						SBUtils.__Global.SBMove(digest, 0, key, RepIndex, RepSize);
						salted = "\0" + salted;
						RepIndex += RepSize;
					}
				}
				// Versions 2 and 3 encrypt each MPI body separately and copy its 2-byte length
				// header in the clear. The plaintext checksum is then appended unencrypted, so the
				// output is Data.Length + 2 bytes.
				DataSize = ((Data != null) ? Data.Length : 0);
				SBUtils.__Global.SetLength(ref encrypted, ((Data != null) ? Data.Length : 0) + 2);
				Index = 0;
				SBPGPUtils.__Global.SymmetricInitialize(FKey.SymmetricAlgorithm, ref crypto, key, FKey.IV);
				IVSize = ((FKey.IV != null) ? FKey.IV.Length : 0);
				iv = SBStrUtils.__Global.Copy(FKey.IV, 0, IVSize);
				// Exactly four MPIs are processed, the number of secret MPIs Generate writes for
				// RSA (d, p, q and the coefficient). Before each MPI the cipher IV is reset to iv.
				// After it, iv becomes the last whole IV-sized block of that MPI's ciphertext.
				// Example: with IVSize 8 and a 130-byte body, (130-8)/8*8 = 120, so body bytes 120
				// to 127 seed the next MPI.
				for (RepIndex = 0; RepIndex <= 3; RepIndex++) {
					crypto.KeyMaterial.IV = iv;
					// MPIntSize counts the 2-byte header, so subtracting 2 gives the body length.
					// Index then advances past both the header and the body.
					RepSize = SBPGPUtils.__Global.MPIntSize(Data, Index, DataSize) - 2;
					crypto.Encrypt(Data, Index + 2, RepSize, ref encrypted, Index + 2, ref RepSize);
					SBUtils.__Global.SBMove(Data, Index, encrypted, Index, 2);
					// When the body is shorter than one block, or there is no IV, iv keeps its
					// previous value.
					if (RepSize >= IVSize && IVSize > 0) iv = SBStrUtils.__Global.Copy(encrypted, (Index + 2) + ((RepSize - IVSize) / IVSize) * IVSize, IVSize);
					Index += 2 + RepSize;
				}
				SBPGPUtils.__Global.SymmetricFinalize(ref crypto);
				// The checksum covers the whole plaintext Data, headers included, and is stored
				// high byte first.
				Checksum = SBPGPUtils.__Global.CalculateChecksum(Data);
				encrypted[DataSize] = (byte)((uint)Checksum >> 8);
				encrypted[DataSize + 1] = (byte)(Checksum & 0xff);
				FKey.EncryptedKey = encrypted;
			} else throw new SBPGPExceptions.EElPGPInvalidKeyException("Unknown PGP key version");
		}
		finally
		{
			// The lock is released first, then the local buffers and the salted passphrase are
			// released. None of these locals is shared.
			this.ReleaseLock();
			SBUtils.__Global.ReleaseArrays(ref key, ref plain, ref encrypted, ref iv, ref digest);
			SBUtils.__Global.ReleaseString(ref salted);
		}
	}
	
	/* TElPGPCustomSecretKey.SetUseOldPackets */
	protected internal void SetUseOldPackets(bool Value) {
		// The flag and the packet's OldPacket are kept equal. CalculateSignatureHashAlgorithm
		// reads the flag.
		FUseOldPackets = Value;
		FKey.OldPacket = Value;
	}
	
	/* TElPGPCustomSecretKey.GetKeyHashAlgorithm */
	protected internal int GetKeyHashAlgorithm() {
		int result;
		int size;
		int curve;
		// An explicit value (anything but -1) is returned as is. For DSA (17), the byte length of
		// q picks the hash: 20 gives 2, up to 28 gives 11, up to 32 gives 8, up to 48 gives 9, and
		// up to 64 gives 10. A q shorter than 20 bytes falls in the 28 band, and a longer q keeps
		// -1. For 19, curves 1, 2 and 3 give 8, 9 and 10. Everything else returns -1.
		result = FKeyHashAlgorithm;
		if (result != -1) return result;
		if (FKey.PublicKeyAlgorithm == 17) {
			size = (((FKey.DSAPublicGroupOrder != null) ? FKey.DSAPublicGroupOrder.Length : 0));
			// Subtracting the 2-byte MPI header gives q's length in bytes. For example, a 256-bit
			// q is 32 bytes and selects 8.
			size = SBPGPUtils.__Global.MPIntSize(FKey.DSAPublicGroupOrder, 0, size) - 2;
			if (size == 20) result = 2;
			 else if (size <= 28) result = 11;
			 else if (size <= 32) result = 8;
			 else if (size <= 48) result = 9;
			 else if (size <= 64) result = 10;
		} else if (FKey.PublicKeyAlgorithm == 19) {
			curve = SBPGPUtils.__Global.PGPCurveByOID(FKey.CurveOID);
			if (curve == 1) result = 8;
			 else if (curve == 2) result = 9;
			 else if (curve == 3) result = 10;
		}
		return result;
	}
	
	/* TElPGPCustomSecretKey.SetKeyHashAlgorithm */
	protected internal void SetKeyHashAlgorithm(int Value) {
		FKeyHashAlgorithm = Value;
	}
	
	/* TElPGPCustomSecretKey.GetQBits */
	protected internal int GetQBits() {
		int result;
		// Zero means not set. For DSA the value then falls back to the bit count of the stored q.
		// Generation passes FQBits as stored, so 0 reaches the key material unchanged.
		result = FQBits;
		if (result == 0 && PublicKeyAlgorithm == 17) result = SBPGPUtils.__Global.MPIntBitCount(FKey.DSAPublicGroupOrder);
		return result;
	}
	
	/* TElPGPCustomSecretKey.SetSignatureFields */
	protected internal void SetSignatureFields(TElPGPSignature Signature) {
		// A read-only signature is left untouched. Version 4 fills a zero creation time with
		// current UTC, makes sure an issuer key ID subpacket exists, and sets it to this key's ID.
		// Versions 2 and 3 store the creation time and key ID in the packet itself and drop all
		// extensions. Any other version throws.
		if (Signature.FReadOnly) return;
		if (Signature.FSignature.Version == 4) {
			if (System.DateTime.Compare(Signature.CreationTime, new System.DateTime(0L))  == 0) Signature.CreationTime = SBPGPUtils.__Global.UTCTime();
			// A subpacket is added only when none exists, so an existing issuer subpacket is
			// reused and overwritten rather than duplicated.
			if (Signature.GetExtensionCount(SBPGPUtils.TSBPGPSignatureExtension.seIssuerKeyID) == 0) Signature.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seIssuerKeyID, true, false);
			(Signature.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seIssuerKeyID, 0) as SBPGPEntities.TElPGPIssuerKeyIDSignatureSubpacket).KeyID = KeyID();
			Signature.FSignature.PublicKeyAlgorithm = FKey.PublicKeyAlgorithm;
		} else if (Signature.FSignature.Version == 3 || Signature.FSignature.Version == 2) {
			if (System.DateTime.Compare(Signature.CreationTime, new System.DateTime(0L))  == 0) Signature.CreationTime = SBPGPUtils.__Global.UTCTime();
			// The packet field mirrors the signature's creation time after any zero value has been
			// filled in.
			Signature.FSignature.CreationTime = Signature.CreationTime;
			Signature.FSignature.KeyID = KeyID();
			Signature.ClearExtensions();
			Signature.FSignature.PublicKeyAlgorithm = FKey.PublicKeyAlgorithm;
		} else throw new SBPGPExceptions.EElPGPInvalidSignatureException("Unknown PGP signature version");
	}
	
	/* TElPGPCustomSecretKey.Create */
	public TElPGPCustomSecretKey() : base() {
		// Seeds the random generator from timing data, then sets the defaults: empty passphrase,
		// writable, enabled, and KeyHashAlgorithm -1, QBits 0 and Curve 0, each meaning "derive
		// from the key".
		byte[] data;
		int i;
		ushort Checksum;
		data = null;
		FPreparedKM = null;
		FGenerationKM = null;
		FLock = new SBSharedResource.TElSharedResource();
		try
		{
			SBUtils.__Global.SetLength(ref data, 0);
			i = 0;
			// Builds about 1 KB of seed data. Each pass appends 8 bytes of UTC ticks when i mod 37
			// is below 23, otherwise 4 bytes of tick count, then a 2-byte checksum of everything
			// so far. Trace: i goes 0, 10, 20, 30, 36, 42 and so on. The loop stops once i reaches
			// 1024 or more.
			while (true) {
				if (i >= 1024) break;
				SBUtils.__Global.SetLength(ref data, i + 8);
				if (i % 37 < 11) {
					SBUtils.__Global.SBMove(System.BitConverter.GetBytes(SBPGPUtils.__Global.UTCTime().Ticks), 0, data, i, 8);
					i = i + 8;
				} else if (i % 37 < 23) {
					SBUtils.__Global.SBMove(System.BitConverter.GetBytes(SBPGPUtils.__Global.UTCTime().Ticks), 0, data, i, 8);
					i = i + 8;
				} else {
					uint ticks = SBUtils.__Global.GetTickCount();
					SBUtils.__Global.SBMove(System.BitConverter.GetBytes(ticks), 0, data, i, 4);
					i = i + 4;
				}
				{
					// The checksum covers all bytes collected so far and is appended in
					// BitConverter byte order.
					Checksum = SBPGPUtils.__Global.CalculateChecksum(data);
					SBUtils.__Global.SetLength(ref data, i + 2);
					SBUtils.__Global.SBMove(System.BitConverter.GetBytes(Checksum), 0, data, i, 2);
					i = i + 2;
				}
			}
			// All i bytes feed the seed, so the seed is at least 1024 bytes.
			SBRandom.__Global.SBRndSeed(data, 0, i);
			SBUtils.__Global.SetLength(ref FPassphrase, 0);
			FReadOnly = false;
			FKey = new SBPGPEntities.TElPGPSecretKeyEntity();
			FEnabled = true;
			FKeyHashAlgorithm = -1;
			FQBits = 0;
			FCurve = 0;
			FKeyMaterial = null;
		}
		finally
		{
			// The scratch seed buffer is released even if the constructor throws.
			SBUtils.__Global.ReleaseArray(ref data);
		}
	}
	
	/* TElPGPCustomSecretKey.Destroy */
	public override void Destroy() {
		// Frees the owned objects in order: secret packet, any prepared and pending generation
		// material, public key, key material, then the lock. Each field is left null. The captured
		// packet bytes and the passphrase are released before the base teardown runs last.
		object tmpref_FKey = FKey;
		SBUtils.__Global.FreeAndNil(ref tmpref_FKey);
		FKey = (SBPGPEntities.TElPGPSecretKeyEntity)tmpref_FKey;
		if (FPreparedKM != null) {
			object tmpref_FPreparedKM = FPreparedKM;
			SBUtils.__Global.FreeAndNil(ref tmpref_FPreparedKM);
			FPreparedKM = (SBPublicKeyCrypto.TElPublicKeyMaterial)tmpref_FPreparedKM;
		}
		if (FGenerationKM != null) {
			object tmpref_FGenerationKM = FGenerationKM;
			SBUtils.__Global.FreeAndNil(ref tmpref_FGenerationKM);
			FGenerationKM = (SBPublicKeyCrypto.TElPublicKeyMaterial)tmpref_FGenerationKM;
		}
		object tmpref_FPublicKey = FPublicKey;
		SBUtils.__Global.FreeAndNil(ref tmpref_FPublicKey);
		FPublicKey = (TElPGPCustomPublicKey)tmpref_FPublicKey;
		if (FKeyMaterial != null) {
			object tmpref_FKeyMaterial = FKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref tmpref_FKeyMaterial);
			FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)tmpref_FKeyMaterial;
		}
		object tmpref_FLock = FLock;
		SBUtils.__Global.FreeAndNil(ref tmpref_FLock);
		FLock = (SBSharedResource.TElSharedResource)tmpref_FLock;
		SBUtils.__Global.ReleaseArray(ref FPacketData);
		SBUtils.__Global.ReleaseString(ref FPassphrase);
		base.Destroy();
	}
	
	/* TElPGPCustomSecretKey.Assign */
	public virtual void Assign(TElPGPCustomSecretKey Source) {
		// Source is statically typed as this class, so this check fails only for a null Source.
		if (!(Source is TElPGPCustomSecretKey))
			throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
		// Packets are copied into the existing FKey and FPublicKey, so both must already exist.
		// The passphrase string reference is shared. FCurve, FUseOldPackets, and any pending
		// generation or prepared material keep this instance's own values.
		FKey.Assign(Source.FKey);
		FPublicKey.Assign(Source.FPublicKey);
		FReadOnly = Source.FReadOnly;
		FPassphrase = Source.FPassphrase;
		FKeyHashAlgorithm = Source.FKeyHashAlgorithm;
		FQBits = Source.FQBits;
		FEnabled = Source.FEnabled;
		// This instance's material is freed before cloning, so nothing leaks. If the source has no
		// material, FKeyMaterial ends up null.
		if (FKeyMaterial != null) {
			object tmpref_FKeyMaterial = FKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref tmpref_FKeyMaterial);
			FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)tmpref_FKeyMaterial;
		}
		if (Source.FKeyMaterial != null) FKeyMaterial = Source.FKeyMaterial.Clone() as SBPublicKeyCrypto.TElPublicKeyMaterial;
	}
	
	/* TElPGPCustomSecretKey.AssignTo */
	public virtual void AssignTo(TElPGPCustomSecretKey Dest) {
		// The same null check as Assign applies. The copy is then done by Dest.Assign.
		if (!(Dest is TElPGPCustomSecretKey))
			throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
		Dest.Assign(this);
	}
	
	/* TElPGPCustomSecretKey.Generate */
	public void Generate(string Password, int Bits, int Algorithm, bool UseOldFormat = (bool)(true), int Expires = (int)(0)) {
		// Creates a new key pair, writes its public MPIs to both packets, and writes its secret
		// MPIs plus checksum to FKey.EncryptedKey. It then protects them with Password through
		// ChangeProtection. If BeginGenerate left material in FGenerationKM, that material is
		// finished and consumed instead of generating afresh. The material must match the
		// algorithm, or "Invalid data" is thrown.
		byte[] publicExponent = null;
		byte[] modulus = null;
		byte[] privateExponent = null;
		byte[] primeP = null;
		byte[] primeQ = null;
		byte[] generator = null;
		byte[] exponent1 = null;
		byte[] exponent2 = null;
		byte[] coefficient = null;
		byte[] publicValue = null;
		byte[] privateValue = null;
		byte[] keyBlob = null;
		byte[] secretData = null;
		byte[] mpi = null;
		// The license check comes before the read-only guard. Generate marks the key read-only at
		// the end, so a second Generate on the same object throws.
		SBUtils.__Global.CheckLicenseKey(11);
		if (!SBUtils.__Global.SwSPackageIncluded(2)) throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
		if (FReadOnly || FPublicKey.FReadOnly) throw new SBPGPExceptions.EElPGPKeyException("Cannot modify key");
		this.AcquireLock();
		try
		{
			SBUtils.__Global.SetLength(ref mpi, 0);
			// The passphrase is cleared before the new secret is stored. ChangeProtection later
			// reads it back with this empty passphrase while the stored blob is still unencrypted.
			this.Passphrase = "";
			int curve = 0;
			SBMath.TLInt rsaModulus, rsaPublicExponent, rsaPrivateExponent, rsaPrimeP, rsaPrimeQ, rsaCoefficient, rsaGcd;
			SBMath.TLInt elgPrime, elgGenerator, elgSecret, elgPublic;
			SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial;
			int blobSize;
			int modulusSize, publicExponentSize, privateExponentSize, primePSize, primeQSize, exponent1Size, exponent2Size, coefficientSize;
			int pSize, qSize, gSize, ySize, xSize;
			int secretLen, partLen;
			ushort CheckSum;
			object tmpref_KeyMaterial;
			// Codes 1 to 3 build RSA material, 17 DSA, 18 and 19 EC, and 16 and 20 ElGamal. Any
			// other code throws.
			switch (Algorithm) {
				case 1:
				case 2:
				case 3:
					// RSA sizes must lie between 512 and 8192 bits inclusive. For example, 4096
					// passes and 256 throws.
					if (Bits > 8192 || Bits < 512) throw new SBPGPExceptions.EElPGPUserException("Invalid key size");
					SBMath.__Global.LCreate(out rsaModulus);
					SBMath.__Global.LCreate(out rsaPublicExponent);
					SBMath.__Global.LCreate(out rsaPrivateExponent);
					SBMath.__Global.LCreate(out rsaPrimeP);
					SBMath.__Global.LCreate(out rsaPrimeQ);
					SBMath.__Global.LCreate(out rsaCoefficient);
					SBMath.__Global.LCreate(out rsaGcd);
					try
					{
						// Without a pending BeginGenerate, the material is generated synchronously
						// here. Otherwise EndGenerate waits for the material started earlier.
						if (FGenerationKM == null) {
							KeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial();
							((SBPublicKeyCrypto.TElRSAKeyMaterial) KeyMaterial).Generate(Bits);
						} else {
							if (!(FGenerationKM is SBPublicKeyCrypto.TElRSAKeyMaterial)) throw new SBPGPExceptions.EElPGPKeyException("Invalid data");
							KeyMaterial = FGenerationKM;
							((SBPublicKeyCrypto.TElRSAKeyMaterial) KeyMaterial).EndGenerate();
						}
						// SaveSecret is called twice. The first call, with size 0, reports the
						// needed length, and the second fills the allocated buffer.
						blobSize = 0;
						((SBPublicKeyCrypto.TElRSAKeyMaterial) KeyMaterial).SaveSecret(ref keyBlob, 0, ref blobSize);
						SBUtils.__Global.SetLength(ref keyBlob, blobSize);
						((SBPublicKeyCrypto.TElRSAKeyMaterial) KeyMaterial).SaveSecret(ref keyBlob, 0, ref blobSize);
						modulusSize = 0;
						publicExponentSize = 0;
						privateExponentSize = 0;
						primePSize = 0;
						primeQSize = 0;
						exponent1Size = 0;
						exponent2Size = 0;
						coefficientSize = 0;
						((SBPublicKeyCrypto.TElRSAKeyMaterial) KeyMaterial).DecodePrivateKey(keyBlob, 0, blobSize, ref modulus, 0, ref modulusSize, ref publicExponent, 0, ref publicExponentSize, ref privateExponent, 0, ref privateExponentSize, ref primeP, 0, ref primePSize, ref primeQ, 0, ref primeQSize, ref exponent1, 0, ref exponent1Size, ref exponent2, 0, ref exponent2Size, ref coefficient, 0, ref coefficientSize);
						// Each buffer is sized to the length reported by the first
						// DecodePrivateKey pass, and the second pass fills them.
						SBUtils.__Global.SetLength(ref modulus, modulusSize);
						SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
						SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
						SBUtils.__Global.SetLength(ref primeP, primePSize);
						SBUtils.__Global.SetLength(ref primeQ, primeQSize);
						SBUtils.__Global.SetLength(ref exponent1, exponent1Size);
						SBUtils.__Global.SetLength(ref exponent2, exponent2Size);
						SBUtils.__Global.SetLength(ref coefficient, coefficientSize);
						((SBPublicKeyCrypto.TElRSAKeyMaterial) KeyMaterial).DecodePrivateKey(keyBlob, 0, blobSize, ref modulus, 0, ref modulusSize, ref publicExponent, 0, ref publicExponentSize, ref privateExponent, 0, ref privateExponentSize, ref primeP, 0, ref primePSize, ref primeQ, 0, ref primeQSize, ref exponent1, 0, ref exponent1Size, ref exponent2, 0, ref exponent2Size, ref coefficient, 0, ref coefficientSize);
						SBUtils.__Global.PointerToLInt(ref rsaModulus, modulus, 0, modulusSize);
						SBUtils.__Global.PointerToLInt(ref rsaPublicExponent, publicExponent, 0, publicExponentSize);
						SBUtils.__Global.PointerToLInt(ref rsaPrivateExponent, privateExponent, 0, privateExponentSize);
						SBUtils.__Global.PointerToLInt(ref rsaPrimeP, primeP, 0, primePSize);
						SBUtils.__Global.PointerToLInt(ref rsaPrimeQ, primeQ, 0, primeQSize);
						// LGCD over p and q supplies the coefficient stored as the fourth secret
						// MPI. The gcd output is not used.
						SBMath.__Global.LGCD(rsaPrimeP, rsaPrimeQ, ref rsaGcd, ref rsaCoefficient);
						// The secret packet takes the MPI array itself and the public packet gets
						// a copy, so the two never share a buffer.
						mpi = SBPGPUtils.__Global.WriteMPInt(rsaModulus);
						FKey.RSAPublicModulus = mpi;
						FPublicKey.FKey.RSAPublicModulus = SBStrUtils.__Global.Copy(mpi);
						mpi = SBPGPUtils.__Global.WriteMPInt(rsaPublicExponent);
						FKey.RSAPublicExponent = mpi;
						FPublicKey.FKey.RSAPublicExponent = SBStrUtils.__Global.Copy(mpi);
						// The secret blob holds d, p, q and the coefficient as consecutive MPIs,
						// followed by the checksum. The two CRT exponents are not stored.
						secretLen = 0;
						mpi = SBPGPUtils.__Global.WriteMPInt(rsaPrivateExponent);
						partLen = ((mpi != null) ? mpi.Length : 0);
						SBUtils.__Global.SetLength(ref secretData, secretLen + partLen);
						SBUtils.__Global.SBMove(mpi, 0, secretData, secretLen, partLen);
						secretLen += partLen;
						mpi = SBPGPUtils.__Global.WriteMPInt(rsaPrimeP);
						partLen = ((mpi != null) ? mpi.Length : 0);
						SBUtils.__Global.SetLength(ref secretData, secretLen + partLen);
						SBUtils.__Global.SBMove(mpi, 0, secretData, secretLen, partLen);
						secretLen += partLen;
						mpi = SBPGPUtils.__Global.WriteMPInt(rsaPrimeQ);
						partLen = ((mpi != null) ? mpi.Length : 0);
						SBUtils.__Global.SetLength(ref secretData, secretLen + partLen);
						SBUtils.__Global.SBMove(mpi, 0, secretData, secretLen, partLen);
						secretLen += partLen;
						mpi = SBPGPUtils.__Global.WriteMPInt(rsaCoefficient);
						partLen = ((mpi != null) ? mpi.Length : 0);
						SBUtils.__Global.SetLength(ref secretData, secretLen + partLen);
						SBUtils.__Global.SBMove(mpi, 0, secretData, secretLen, partLen);
						secretLen += partLen;
						// The checksum covers the four MPIs and is appended high byte first, so
						// the blob is secretLen + 2 bytes.
						CheckSum = SBPGPUtils.__Global.CalculateChecksum(secretData);
						SBUtils.__Global.SetLength(ref secretData, secretLen + 2);
						secretData[secretLen] = (byte)((uint)CheckSum >> 8);
						secretData[secretLen + 1] = (byte)(CheckSum & 0xff);
						// ImportKeyMaterial keeps a clone in FKeyMaterial and passes the public
						// part to FPublicKey, so the generated object can be freed just below.
						this.ImportKeyMaterial(KeyMaterial);
						// Whichever object was used is freed. Clearing FGenerationKM means a
						// second EndGenerate throws "not being generated".
						if (FGenerationKM != null) {
							tmpref_KeyMaterial = FGenerationKM;
							SBUtils.__Global.FreeAndNil(ref tmpref_KeyMaterial);
							FGenerationKM = (SBPublicKeyCrypto.TElPublicKeyMaterial)tmpref_KeyMaterial;
						} else {
							tmpref_KeyMaterial = KeyMaterial;
							SBUtils.__Global.FreeAndNil(ref tmpref_KeyMaterial);
							KeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)tmpref_KeyMaterial;
						}
					}
					finally
					{
						// The big-integer temporaries are destroyed even when generation or
						// decoding throws.
						SBMath.__Global.LDestroy(ref rsaModulus);
						SBMath.__Global.LDestroy(ref rsaPublicExponent);
						SBMath.__Global.LDestroy(ref rsaPrivateExponent);
						SBMath.__Global.LDestroy(ref rsaPrimeP);
						SBMath.__Global.LDestroy(ref rsaPrimeQ);
						SBMath.__Global.LDestroy(ref rsaCoefficient);
						SBMath.__Global.LDestroy(ref rsaGcd);
					}
					break;
				case 17:
					// DSA sizes must be at most 8192 bits and a multiple of 128. For example, 1024
					// and 2048 pass and 1000 throws. There is no lower bound here.
					if (Bits > 8192 || (Bits % 128) != 0) throw new SBPGPExceptions.EElPGPUserException("Invalid key size");
					// Only RSA keeps the old version 3 format. Every other algorithm is forced to
					// version 4.
					if (UseOldFormat) UseOldFormat = false;
					// FQBits is passed as the q size. Zero leaves the choice to the key material.
					if (FGenerationKM == null) {
						KeyMaterial = new SBPublicKeyCrypto.TElDSAKeyMaterial();
						((SBPublicKeyCrypto.TElDSAKeyMaterial) KeyMaterial).Generate(Bits, FQBits);
					} else {
						if (!(FGenerationKM is SBPublicKeyCrypto.TElDSAKeyMaterial)) throw new SBPGPExceptions.EElPGPKeyException("Invalid data");
						KeyMaterial = FGenerationKM;
						((SBPublicKeyCrypto.TElDSAKeyMaterial) KeyMaterial).EndGenerate();
					}
					blobSize = 0;
					((SBPublicKeyCrypto.TElDSAKeyMaterial) KeyMaterial).SaveSecret(ref keyBlob, 0, ref blobSize);
					SBUtils.__Global.SetLength(ref keyBlob, blobSize);
					((SBPublicKeyCrypto.TElDSAKeyMaterial) KeyMaterial).SaveSecret(ref keyBlob, 0, ref blobSize);
					pSize = 0;
					qSize = 0;
					gSize = 0;
					ySize = 0;
					xSize = 0;
					((SBPublicKeyCrypto.TElDSAKeyMaterial) KeyMaterial).DecodePrivateKey(keyBlob, 0, blobSize, ref primeP, 0, ref pSize, ref primeQ, 0, ref qSize, ref generator, 0, ref gSize, ref publicValue, 0, ref ySize, ref privateValue, 0, ref xSize);
					SBUtils.__Global.SetLength(ref primeP, pSize);
					SBUtils.__Global.SetLength(ref primeQ, qSize);
					SBUtils.__Global.SetLength(ref generator, gSize);
					SBUtils.__Global.SetLength(ref publicValue, ySize);
					SBUtils.__Global.SetLength(ref privateValue, xSize);
					((SBPublicKeyCrypto.TElDSAKeyMaterial) KeyMaterial).DecodePrivateKey(keyBlob, 0, blobSize, ref primeP, 0, ref pSize, ref primeQ, 0, ref qSize, ref generator, 0, ref gSize, ref publicValue, 0, ref ySize, ref privateValue, 0, ref xSize);
					// The buffers are trimmed again to the sizes the second decode reports.
					SBUtils.__Global.SetLength(ref primeP, pSize);
					SBUtils.__Global.SetLength(ref primeQ, qSize);
					SBUtils.__Global.SetLength(ref generator, gSize);
					SBUtils.__Global.SetLength(ref publicValue, ySize);
					SBUtils.__Global.SetLength(ref privateValue, xSize);
					this.ImportKeyMaterial(KeyMaterial);
					if (FGenerationKM != null) {
						tmpref_KeyMaterial = FGenerationKM;
						SBUtils.__Global.FreeAndNil(ref tmpref_KeyMaterial);
						FGenerationKM = (SBPublicKeyCrypto.TElPublicKeyMaterial)tmpref_KeyMaterial;
					} else {
						tmpref_KeyMaterial = KeyMaterial;
						SBUtils.__Global.FreeAndNil(ref tmpref_KeyMaterial);
						KeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)tmpref_KeyMaterial;
					}
					// The public MPIs are written after import. The public packet receives copies
					// of the secret packet's arrays.
					FKey.DSAPublicPrime = SBPGPUtils.__Global.WriteMPInt(primeP);
					FKey.DSAPublicGroupOrder = SBPGPUtils.__Global.WriteMPInt(primeQ);
					FKey.DSAPublicGroupGenerator = SBPGPUtils.__Global.WriteMPInt(generator);
					FKey.DSAPublicKeyValue = SBPGPUtils.__Global.WriteMPInt(publicValue);
					FPublicKey.FKey.DSAPublicPrime = SBStrUtils.__Global.Copy(FKey.DSAPublicPrime);
					FPublicKey.FKey.DSAPublicGroupOrder = SBStrUtils.__Global.Copy(FKey.DSAPublicGroupOrder);
					FPublicKey.FKey.DSAPublicGroupGenerator = SBStrUtils.__Global.Copy(FKey.DSAPublicGroupGenerator);
					FPublicKey.FKey.DSAPublicKeyValue = SBStrUtils.__Global.Copy(FKey.DSAPublicKeyValue);
					// The DSA secret blob is just the x MPI followed by its checksum.
					secretData = SBPGPUtils.__Global.WriteMPInt(privateValue);
					secretLen = ((secretData != null) ? secretData.Length : 0);
					CheckSum = SBPGPUtils.__Global.CalculateChecksum(secretData);
					SBUtils.__Global.SetLength(ref secretData, secretLen + 2);
					secretData[secretLen] = (byte)((uint)CheckSum >> 8);
					secretData[secretLen + 1] = (byte)(CheckSum & 0xff);
					break;
				case 18:
				case 19:
					// An explicit Curve wins. Otherwise Bits selects a curve, which is the only
					// use of Bits for EC, since no size range is checked.
					if (FCurve != 0) curve = FCurve;
					 else curve = SBPGPUtils.__Global.PGPCurveByBits(Bits);
					if (UseOldFormat) UseOldFormat = false;
					if (FGenerationKM == null) {
						KeyMaterial = new SBPublicKeyCrypto.TElECKeyMaterial();
						((SBPublicKeyCrypto.TElECKeyMaterial) KeyMaterial).CurveOID = SBPGPUtils.__Global.OIDByPGPCurve(curve);
						((SBPublicKeyCrypto.TElECKeyMaterial) KeyMaterial).Generate();
					} else {
						if (!(FGenerationKM is SBPublicKeyCrypto.TElECKeyMaterial)) throw new SBPGPExceptions.EElPGPKeyException("Invalid data");
						KeyMaterial = FGenerationKM;
						((SBPublicKeyCrypto.TElECKeyMaterial) KeyMaterial).EndGenerate();
					}
					this.ImportKeyMaterial(KeyMaterial);
					// Q is encoded twice, so each packet gets its own array.
					FKey.ECPublicKey = SBPGPUtils.__Global.WriteMPInt(((SBPublicKeyCrypto.TElECKeyMaterial) KeyMaterial).Q);
					FPublicKey.FKey.ECPublicKey = SBPGPUtils.__Global.WriteMPInt(((SBPublicKeyCrypto.TElECKeyMaterial) KeyMaterial).Q);
					FKey.CurveOID = SBPGPUtils.__Global.OIDByPGPCurve(curve);
					FPublicKey.FKey.CurveOID = FKey.CurveOID;
					// Only algorithm 18 carries the KDF hash and key-wrap cipher, both chosen from
					// the curve.
					if (Algorithm == 18) {
						FKey.KDFHashAlgorithm = (byte)SBPGPUtils.__Global.HashAlgorithmByPGPCurve(curve);
						FKey.KEKSymmetricAlgorithm = (byte)SBPGPUtils.__Global.SymmetricAlgorithmByPGPCurve(curve);
						FPublicKey.FKey.KDFHashAlgorithm = FKey.KDFHashAlgorithm;
						FPublicKey.FKey.KEKSymmetricAlgorithm = FKey.KEKSymmetricAlgorithm;
					}
					// The EC secret blob is the D MPI followed by its checksum.
					secretData = SBPGPUtils.__Global.WriteMPInt(((SBPublicKeyCrypto.TElECKeyMaterial) KeyMaterial).D);
					secretLen = ((secretData != null) ? secretData.Length : 0);
					CheckSum = SBPGPUtils.__Global.CalculateChecksum(secretData);
					SBUtils.__Global.SetLength(ref secretData, secretLen + 2);
					secretData[secretLen] = (byte)((uint)CheckSum >> 8);
					secretData[secretLen + 1] = (byte)(CheckSum & 0xff);
					if (FGenerationKM != null) {
						tmpref_KeyMaterial = FGenerationKM;
						SBUtils.__Global.FreeAndNil(ref tmpref_KeyMaterial);
						FGenerationKM = (SBPublicKeyCrypto.TElPublicKeyMaterial)tmpref_KeyMaterial;
					} else {
						tmpref_KeyMaterial = KeyMaterial;
						SBUtils.__Global.FreeAndNil(ref tmpref_KeyMaterial);
						KeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)tmpref_KeyMaterial;
					}
					break;
				case 16:
				case 20:
					// ElGamal uses the same 512 to 8192 bit range as RSA.
					if (Bits > 8192 || Bits < 512) throw new SBPGPExceptions.EElPGPUserException("Invalid key size");
					if (UseOldFormat) UseOldFormat = false;
					SBMath.__Global.LCreate(out elgPrime);
					SBMath.__Global.LCreate(out elgGenerator);
					SBMath.__Global.LCreate(out elgSecret);
					SBMath.__Global.LCreate(out elgPublic);
					if (FGenerationKM == null) {
						KeyMaterial = new SBPublicKeyCrypto.TElElGamalKeyMaterial();
						((SBPublicKeyCrypto.TElElGamalKeyMaterial) KeyMaterial).Generate(Bits);
					} else {
						if (!(FGenerationKM is SBPublicKeyCrypto.TElElGamalKeyMaterial)) throw new SBPGPExceptions.EElPGPKeyException("Invalid data");
						KeyMaterial = FGenerationKM;
						((SBPublicKeyCrypto.TElElGamalKeyMaterial) KeyMaterial).EndGenerate();
					}
					// P, G, Y and X are copied out before the material object is freed below.
					primeP = SBStrUtils.__Global.Copy(((SBPublicKeyCrypto.TElElGamalKeyMaterial) KeyMaterial).P);
					generator = SBStrUtils.__Global.Copy(((SBPublicKeyCrypto.TElElGamalKeyMaterial) KeyMaterial).G);
					publicValue = SBStrUtils.__Global.Copy(((SBPublicKeyCrypto.TElElGamalKeyMaterial) KeyMaterial).Y);
					privateValue = SBStrUtils.__Global.Copy(((SBPublicKeyCrypto.TElElGamalKeyMaterial) KeyMaterial).X);
					this.ImportKeyMaterial(KeyMaterial);
					if (FGenerationKM != null) {
						tmpref_KeyMaterial = FGenerationKM;
						SBUtils.__Global.FreeAndNil(ref tmpref_KeyMaterial);
						FGenerationKM = (SBPublicKeyCrypto.TElPublicKeyMaterial)tmpref_KeyMaterial;
					} else {
						tmpref_KeyMaterial = KeyMaterial;
						SBUtils.__Global.FreeAndNil(ref tmpref_KeyMaterial);
						KeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)tmpref_KeyMaterial;
					}
					// The raw values are converted to big integers and back through WriteMPInt to
					// get the MPI encoding with a length header.
					SBUtils.__Global.PointerToLInt(ref elgPrime, primeP, 0, ((primeP != null) ? primeP.Length : 0));
					SBUtils.__Global.PointerToLInt(ref elgGenerator, generator, 0, ((generator != null) ? generator.Length : 0));
					SBUtils.__Global.PointerToLInt(ref elgPublic, publicValue, 0, ((publicValue != null) ? publicValue.Length : 0));
					SBUtils.__Global.PointerToLInt(ref elgSecret, privateValue, 0, ((privateValue != null) ? privateValue.Length : 0));
					mpi = SBPGPUtils.__Global.WriteMPInt(elgPrime);
					FKey.ElGamalPrime = mpi;
					FPublicKey.FKey.ElGamalPrime = SBStrUtils.__Global.Copy(mpi);
					mpi = SBPGPUtils.__Global.WriteMPInt(elgGenerator);
					FKey.ElGamalGroupGenerator = mpi;
					FPublicKey.FKey.ElGamalGroupGenerator = SBStrUtils.__Global.Copy(mpi);
					mpi = SBPGPUtils.__Global.WriteMPInt(elgPublic);
					FKey.ElGamalPublicKeyValue = mpi;
					FPublicKey.FKey.ElGamalPublicKeyValue = SBStrUtils.__Global.Copy(mpi);
					mpi = SBPGPUtils.__Global.WriteMPInt(elgSecret);
					partLen = ((mpi != null) ? mpi.Length : 0);
					// The secret MPI is copied into a buffer already two bytes longer, and those
					// last two bytes receive the checksum.
					SBUtils.__Global.SetLength(ref secretData, partLen + 2);
					SBUtils.__Global.SBMove(mpi, 0, secretData, 0, partLen);
					CheckSum = SBPGPUtils.__Global.CalculateChecksum(secretData);
					secretData[partLen] = (byte)((uint)CheckSum >> 8);
					secretData[partLen + 1] = (byte)(CheckSum & 0xff);
					SBMath.__Global.LDestroy(ref elgPrime);
					SBMath.__Global.LDestroy(ref elgGenerator);
					SBMath.__Global.LDestroy(ref elgSecret);
					SBMath.__Global.LDestroy(ref elgPublic);
					break;
				default:
					// An unknown algorithm throws before any packet field is changed.
					throw new SBPGPExceptions.EElPGPUnsupportedAlgorithmException("Unknown Public Key algorithm");
			}
			// This is the unprotected state (cipher 0, usage 0, no IV) that GetProtection reports
			// as ptNone. It matches the plaintext blob stored below.
			FKey.S2KUsage = 0;
			FKey.IV = null;
			FKey.SymmetricAlgorithm = 0;
			// Both packets get the same creation time and expiry.
			FKey.Timestamp = SBPGPUtils.__Global.UTCTime();
			FPublicKey.Timestamp = FKey.Timestamp;
			FKey.Expires = Expires;
			FPublicKey.Expires = Expires;
			FKey.PublicKeyAlgorithm = (byte)Algorithm;
			FPublicKey.FKey.PublicKeyAlgorithm = (byte)Algorithm;
			int symAlgorithm, hashAlgorithm;
			// UseOldFormat can still be true only for RSA. That gives version 3 packets with
			// cipher 1 and hash 1.
			if (UseOldFormat) {
				FKey.Version = 3;
				FPublicKey.FKey.Version = 3;
				FKey.OldPacket = true;
				FPublicKey.FKey.OldPacket = true;
				symAlgorithm = 1;
				hashAlgorithm = 1;
			} else {
				FKey.Version = 4;
				FPublicKey.FKey.Version = 4;
				// Version 4 EC keys take their cipher and hash from the curve. Other algorithms
				// use cipher 3 and hash 2.
				if (Algorithm == 19 || Algorithm == 18) {
					hashAlgorithm = SBPGPUtils.__Global.HashAlgorithmByPGPCurve(curve);
					symAlgorithm = SBPGPUtils.__Global.SymmetricAlgorithmByPGPCurve(curve);
				} else {
					symAlgorithm = 3;
					hashAlgorithm = 2;
				}
			}
			// The plaintext secret blob is stored first. ChangeProtection then replaces it with
			// the encrypted form.
			FKey.EncryptedKey = secretData;
			// Both halves become read-only before ChangeProtection runs. From then on the signing
			// methods accept the key, and Timestamp, Expires and Generate refuse changes.
			FReadOnly = true;
			FPublicKey.FReadOnly = true;
			// The key is protected at ptNormal, but an empty Password turns this into ptNone
			// inside ChangeProtection.
			this.ChangeProtection(Password, SBPGPConstants.TSBPGPProtectionType.ptNormal, symAlgorithm, hashAlgorithm);
		}
		finally
		{
			// The lock is released, then every temporary buffer is released, including the
			// plaintext secret blob.
			this.ReleaseLock();
			SBUtils.__Global.ReleaseArrays(ref secretData, ref mpi, ref keyBlob);
			SBUtils.__Global.ReleaseArrays(ref publicExponent, ref modulus, ref privateExponent, ref primeP, ref primeQ, ref generator);
			SBUtils.__Global.ReleaseArrays(ref exponent1, ref exponent2, ref coefficient, ref privateValue, ref publicValue);
		}
	}
	
	/* TElPGPCustomSecretKey.BeginGenerate */
	public void BeginGenerate(int Bits, int Algorithm) {
		// Uses the same license and read-only checks as Generate. Only one generation may be
		// pending at a time.
		SBUtils.__Global.CheckLicenseKey(11);
		if (!SBUtils.__Global.SwSPackageIncluded(2)) throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
		if (FReadOnly || FPublicKey.FReadOnly) throw new SBPGPExceptions.EElPGPKeyException("Cannot modify key");
		if (FGenerationKM != null) throw new SBPGPExceptions.EElPGPUserException("Key is already prepared for the cryptographic operation");
		// Bits and Algorithm are stored for EndGenerate. Generate validates Bits, so an invalid
		// size is reported only at EndGenerate.
		FGenerationBits = Bits;
		FGenerationAlgorithm = Algorithm;
		switch (Algorithm) {
			case 1:
			case 2:
			case 3:
				FGenerationKM = new SBPublicKeyCrypto.TElRSAKeyMaterial();
				((SBPublicKeyCrypto.TElRSAKeyMaterial) FGenerationKM).BeginGenerate(Bits);
				break;
			case 17:
				FGenerationKM = new SBPublicKeyCrypto.TElDSAKeyMaterial();
				((SBPublicKeyCrypto.TElDSAKeyMaterial) FGenerationKM).BeginGenerate(Bits, FQBits);
				break;
			case 18:
			case 19:
				int curve;
				// The curve is fixed now, from FCurve or Bits. Generate later reuses the material
				// as built here.
				if (FCurve != 0) curve = FCurve;
				 else curve = SBPGPUtils.__Global.PGPCurveByBits(Bits);
				FGenerationKM = new SBPublicKeyCrypto.TElECKeyMaterial();
				((SBPublicKeyCrypto.TElECKeyMaterial) FGenerationKM).CurveOID = SBPGPUtils.__Global.OIDByPGPCurve(curve);
				((SBPublicKeyCrypto.TElECKeyMaterial) FGenerationKM).BeginGenerate(0);
				break;
			case 16:
			case 20:
				FGenerationKM = new SBPublicKeyCrypto.TElElGamalKeyMaterial();
				((SBPublicKeyCrypto.TElElGamalKeyMaterial) FGenerationKM).BeginGenerate(Bits);
				break;
			default:
				throw new SBPGPExceptions.EElPGPUnsupportedAlgorithmException("Unknown Public Key algorithm");
		}
	}
	
	/* TElPGPCustomSecretKey.EndGenerate */
	public void EndGenerate(string Password, bool UseOldFormat = (bool)(true), int Expires = (int)(0)) {
		// EndGenerate calls Generate with the stored bits and algorithm. Generate finishes
		// FGenerationKM and frees it. Calling EndGenerate without BeginGenerate throws.
		if (FGenerationKM != null) this.Generate(Password, FGenerationBits, FGenerationAlgorithm, UseOldFormat, Expires);
		 else throw new SBPGPExceptions.EElPGPKeyException("Key is not being generated, use BeginGenerate() method");
	}
	
	/* TElPGPCustomSecretKey.CancelGeneration */
	public void CancelGeneration() {
		// Does nothing when no generation is pending. Otherwise it first cancels and frees a
		// subkey generation started on a TElPGPSecretKey, then cancels this key's own async work.
		// The finally block frees FGenerationKM even if cancellation throws.
		object tmpref_FGeneratedSubkey;
		if (FGenerationKM != null) {
			try
			{
				if (this is TElPGPSecretKey && (((TElPGPSecretKey) this).FGeneratedSubkey != null)) {
					((TElPGPSecretKey) this).FGeneratedSubkey.CancelGeneration();
					tmpref_FGeneratedSubkey = ((TElPGPSecretKey) this).FGeneratedSubkey;
					SBUtils.__Global.FreeAndNil(ref tmpref_FGeneratedSubkey);
					((TElPGPSecretKey) this).FGeneratedSubkey = null;
				}
				FGenerationKM.CancelAsyncOperation();
			} finally {
				object tmpref_FGenerationKM = FGenerationKM;
				SBUtils.__Global.FreeAndNil(ref tmpref_FGenerationKM);
				FGenerationKM = (SBPublicKeyCrypto.TElPublicKeyMaterial)tmpref_FGenerationKM;
			}
		}
	}
	
	/* TElPGPCustomSecretKey.ChangePassphrase */
	public void ChangePassphrase(string NewPassphrase, SBPGPConstants.TSBPGPProtectionType ProtectionType = SBPGPConstants.TSBPGPProtectionType.ptNormal) {
		// Requires key data to be set, since FReadOnly is set only by Generate or import. It keeps
		// the current cipher and S2K hash and changes only the passphrase and protection type.
		if (!FReadOnly) throw new SBPGPExceptions.EElPGPKeyException("Key data not set");
		this.ChangeProtection(NewPassphrase, ProtectionType, EncryptionAlgorithm, HashAlgorithm);
	}
	
	/* TElPGPCustomSecretKey.ChangeProtection */
	public void ChangeProtection(string NewPassphrase, SBPGPConstants.TSBPGPProtectionType PrType, int EncAlgorithm = 3, int HshAlgorithm = 2) {
		byte[] IV;
		byte[] Salt;
		byte[] Data;
		IV = null;
		Salt = null;
		// Both algorithm codes are validated before the lock is taken. A rejected value leaves the
		// key unchanged.
		if (!SBPGPUtils.__Global.IsCorrectSymmetricAlgorithm(EncAlgorithm)) throw new SBPGPExceptions.EElPGPUnsupportedAlgorithmException(string.Format("Unsupported stream cipher algorithm : {0}", EncAlgorithm));
		if (!SBPGPUtils.__Global.IsCorrectHashAlgorithm(HshAlgorithm)) throw new SBPGPExceptions.EElPGPUnsupportedAlgorithmException("Unsupported hash algorithm");
		this.AcquireLock();
		Data = null;
		try
		{
			// The plaintext is read while Passphrase and the old protection fields are still in
			// place. The steps below overwrite the cipher, IV and S2K settings that describe the
			// old ciphertext.
			Data = this.GetSecretData();
			if (FKey.Version == 3 || FKey.Version == 2) {
				// Versions 2 and 3 accept only the ciphers SetSecretData can handle for them.
				if (EncAlgorithm == 0 || EncAlgorithm == 1 || EncAlgorithm == 3 || EncAlgorithm == 7 || EncAlgorithm == 9 || EncAlgorithm == 4) {
					FKey.SymmetricAlgorithm = (byte)EncAlgorithm;
				} else throw new SBPGPExceptions.EElPGPUnsupportedAlgorithmException(string.Format("Unsupported stream cipher algorithm : {0}", EncAlgorithm));
			} else {
				FKey.SymmetricAlgorithm = (byte)EncAlgorithm;
			}
			// The 8-byte salt is filled only for ptNormal and ptHigh. A fresh IV of the cipher's
			// block size is generated on every call.
			SBUtils.__Global.SetLength(ref Salt, 8);
			SBUtils.__Global.SetLength(ref IV, SBPGPUtils.__Global.SKGetBlockSize(EncAlgorithm));
			SBRandom.__Global.SBRndGenerate(IV, 0, ((IV != null) ? IV.Length : 0));
			FKey.IV = SBStrUtils.__Global.Copy(IV);
			FKey.S2K.HashAlgorithm = HshAlgorithm;
			// An empty or null new passphrase forces ptNone, whatever type was requested.
			if (((NewPassphrase != null) ? NewPassphrase.Length : 0) == 0) PrType = SBPGPConstants.TSBPGPProtectionType.ptNone;
			if (FKey.Version == 4) {
				// For any protected type, cipher 0 is upgraded to cipher 3 with a new IV of that
				// cipher's block size.
				switch (PrType) {
					case SBPGPConstants.TSBPGPProtectionType.ptNone:
						FKey.SymmetricAlgorithm = 0;
						FKey.S2KUsage = 0;
						FKey.IV = null;
						break;
					case SBPGPConstants.TSBPGPProtectionType.ptLow:
						if (FKey.SymmetricAlgorithm == 0) {
							FKey.SymmetricAlgorithm = 3;
							SBUtils.__Global.SetLength(ref IV, SBPGPUtils.__Global.SKGetBlockSize(FKey.SymmetricAlgorithm));
							SBRandom.__Global.SBRndGenerate(IV, 0, SBPGPUtils.__Global.SKGetBlockSize(FKey.SymmetricAlgorithm));
							FKey.IV = SBStrUtils.__Global.Copy(IV);
						}
						// ptLow uses usage 254, whose trailer in SetSecretData is a 20-byte
						// digest, with S2K type 0.
						FKey.S2KUsage = 254;
						FKey.S2K.S2KType = 0;
						break;
					case SBPGPConstants.TSBPGPProtectionType.ptNormal:
						if (FKey.SymmetricAlgorithm == 0) {
							FKey.SymmetricAlgorithm = 3;
							SBUtils.__Global.SetLength(ref IV, SBPGPUtils.__Global.SKGetBlockSize(FKey.SymmetricAlgorithm));
							SBRandom.__Global.SBRndGenerate(IV, 0, SBPGPUtils.__Global.SKGetBlockSize(FKey.SymmetricAlgorithm));
							FKey.IV = SBStrUtils.__Global.Copy(IV);
						}
						// ptNormal uses usage 255 (checksum trailer) with S2K type 3, count 96 and
						// a fresh random salt.
						FKey.S2KUsage = 255;
						FKey.S2K.S2KType = 3;
						FKey.S2K.Count = 96;
						SBRandom.__Global.SBRndGenerate(Salt, 0, ((Salt != null) ? Salt.Length : 0));
						FKey.S2K.Salt = Salt;
						break;
					case SBPGPConstants.TSBPGPProtectionType.ptHigh:
						if (FKey.SymmetricAlgorithm == 0) {
							FKey.SymmetricAlgorithm = 3;
							SBUtils.__Global.SetLength(ref IV, SBPGPUtils.__Global.SKGetBlockSize(FKey.SymmetricAlgorithm));
							SBRandom.__Global.SBRndGenerate(IV, 0, SBPGPUtils.__Global.SKGetBlockSize(FKey.SymmetricAlgorithm));
							FKey.IV = SBStrUtils.__Global.Copy(IV);
						}
						// ptHigh uses usage 254 (digest trailer) with S2K type 3, count 96 and a
						// fresh salt.
						FKey.S2KUsage = 254;
						FKey.S2K.S2KType = 3;
						FKey.S2K.Count = 96;
						SBRandom.__Global.SBRndGenerate(Salt, 0, ((Salt != null) ? Salt.Length : 0));
						FKey.S2K.Salt = Salt;
						break;
				}
			} else 		if (FKey.Version == 3 || FKey.Version == 2) {
				// Versions 2 and 3 treat every protected level the same way. Cipher 0 becomes
				// cipher 1 with a new IV, ptNone empties the IV, and an unknown type throws.
				switch (PrType) {
					case SBPGPConstants.TSBPGPProtectionType.ptNone:
						FKey.SymmetricAlgorithm = 0;
						FKey.IV = SBUtils.__Global.EmptyArray();
						break;
					case SBPGPConstants.TSBPGPProtectionType.ptLow:
					case SBPGPConstants.TSBPGPProtectionType.ptNormal:
					case SBPGPConstants.TSBPGPProtectionType.ptHigh:
						if (FKey.SymmetricAlgorithm == 0) {
							FKey.SymmetricAlgorithm = 1;
							SBUtils.__Global.SetLength(ref IV, SBPGPUtils.__Global.SKGetBlockSize(FKey.SymmetricAlgorithm));
							SBRandom.__Global.SBRndGenerate(IV, 0, SBPGPUtils.__Global.SKGetBlockSize(FKey.SymmetricAlgorithm));
							FKey.IV = SBStrUtils.__Global.Copy(IV);
						}
						break;
					default:
						throw new SBPGPExceptions.EElPGPInvalidDataException("Invalid parameter");
				}
			}
			// Passphrase is set just before SetSecretData, which derives the new key from it.
			this.Passphrase = NewPassphrase;
			this.SetSecretData(Data);
		}
		finally
		{
			this.ReleaseLock();
			// The plaintext copy is released with the extra true argument. The IV and salt scratch
			// buffers are released as well.
			SBUtils.__Global.ReleaseArray(ref Data, true);
			SBUtils.__Global.ReleaseArrays(ref IV, ref Salt);
		}
	}
	
	/* TElPGPCustomSecretKey.Sign */
	public void Sign(TElPGPPublicKey PublicKey, TElPGPCustomUser User, TElPGPSignature Signature, int CertType = (int)(0)) {
		SBHashFunction.TElHashFunction HashObject;
		SBPGPEntities.TSBPGPWriteEvent WriteEvent;
		SBPGPEntities.TElPGPEntity Save;
		int SignatureClass;
		HashObject = null;
		if (!FReadOnly) throw new SBPGPExceptions.EElPGPKeyException("Key data not set");
		// CertType 0 to 3 maps to signature classes 16 to 19. Any other value throws before the
		// signature is touched.
		if (CertType == 0) {
			SignatureClass = 16;
		}
		else if (CertType == 1) {
			SignatureClass = 17;
		}
		else if (CertType == 2) {
			SignatureClass = 18;
		}
		else if (CertType == 3) {
			SignatureClass = 19;
		}
		else 
			throw new SBPGPExceptions.EElPGPInvalidArgException("Invalid parameter");
		// Version, class and hash are set before hashing because the hash object is created from
		// Signature.HashAlgorithm.
		Signature.Version = (byte)CalculateSignatureVersion(Signature);
		Signature.FSignature.SignatureClass = (byte)SignatureClass;
		Signature.HashAlgorithm = CalculateSignatureHashAlgorithm(Signature);
		this.AcquireLock();
		try
		{
			if (Signature.Version == 4) {
				SBPGPMD.__Global.MDInitialize(ref HashObject, Signature.HashAlgorithm);
				// Capture pattern: empty the buffer, swap in WritePacketData, set write flags,
				// Save, then restore the flags and the entity's previous handler so its own output
				// callback still works afterwards.
				SBUtils.__Global.SetLength(ref FPacketData, 0);
				Save = PublicKey.FKey;
				WriteEvent = Save.FOnWrite;
				Save.FOnWrite = WritePacketData;
				Save.WriteFlags = 3u;
				Save.Save(null, null);
				Save.WriteFlags = 0u;
				Save.FOnWrite = WriteEvent;
				// Version 4 accepts a user ID or a user attribute packet. Any other user type
				// throws.
				if (User is TElPGPUserID)
					Save = ((TElPGPUserID)User).FPacket;
				else if (User is TElPGPUserAttr)
					Save = ((TElPGPUserAttr)User).FPacket;
				else
					throw new SBPGPExceptions.EElPGPUserException("Invalid parameter");
				WriteEvent = Save.FOnWrite;
				Save.FOnWrite = WritePacketData;
				Save.WriteFlags = 3u;
				Save.Save(null, null);
				Save.WriteFlags = 0u;
				Save.FOnWrite = WriteEvent;
				// The key packet and user packet are hashed as one concatenated buffer, then the
				// buffer is emptied.
				HashObject.Update(FPacketData, 0, ((FPacketData != null) ? FPacketData.Length : 0));
				SBUtils.__Global.SetLength(ref FPacketData, 0);
			} else if (Signature.Version == 3) {
				SBPGPMD.__Global.MDInitialize(ref HashObject, Signature.HashAlgorithm);
				SBUtils.__Global.SetLength(ref FPacketData, 0);
				Save = PublicKey.FKey;
				WriteEvent = Save.FOnWrite;
				Save.FOnWrite = WritePacketData;
				Save.WriteFlags = 3u;
				Save.Save(null, null);
				Save.WriteFlags = 0u;
				Save.FOnWrite = WriteEvent;
				// The version 3 path accepts only user IDs, and writes the user packet with flags
				// 1 instead of 3.
				if (User is TElPGPUserID)
					Save = ((TElPGPUserID)User).FPacket;
				else
					throw new SBPGPExceptions.EElPGPUserException("Invalid parameter");
				WriteEvent = Save.FOnWrite;
				Save.FOnWrite = WritePacketData;
				Save.WriteFlags = 1u;
				Save.Save(null, null);
				Save.WriteFlags = 0u;
				Save.FOnWrite = WriteEvent;
				HashObject.Update(FPacketData, 0, ((FPacketData != null) ? FPacketData.Length : 0));
				SBUtils.__Global.SetLength(ref FPacketData, 0);
			}
		}
		finally
		{
			this.ReleaseLock();
		}
		Save = null;
		// The user is marked read-only once certified. The final signing step runs outside the
		// lock.
		User.FReadOnly = true;
		this.Sign(HashObject, Signature, 0xff);
	}
	
	/* TElPGPCustomSecretKey.Sign */
	public void Sign(TElPGPCustomPublicKey Key, TElPGPSignature Signature, TElPGPSignature EmbeddedSignature = (TElPGPSignature)(null)) {
		int Ind;
		SBHashFunction.TElHashFunction HashObject;
		SBPGPEntities.TSBPGPWriteEvent WriteEvent;
		SBPGPEntities.TElPGPEntity Save;
		SBPGPEntities.TElPGPSignatureSubpacket ES;
		HashObject = null;
		if (!FReadOnly) throw new SBPGPExceptions.EElPGPKeyException("Key data not set");
		// Binding signatures require a version 4 key. Class 24 is used when this is a primary
		// secret key binding a public subkey, and class 25 when this is a secret subkey binding
		// its public primary key. Any other pairing throws.
		if (FKey.Version != 4) throw new SBPGPExceptions.EElPGPInvalidKeyException("Invalid key version");
		Signature.Version = 4;
		if ((this is TElPGPSecretKey) && (Key is TElPGPPublicSubkey))
			Signature.FSignature.SignatureClass = 24;
		else if ((this is TElPGPSecretSubkey) && (Key is TElPGPPublicKey))
			Signature.FSignature.SignatureClass = 25;
		else
			throw new SBPGPExceptions.EElPGPUserException("Invalid parameter");
		this.AcquireLock();
		try
		{
			Signature.HashAlgorithm = CalculateSignatureHashAlgorithm(Signature);
			SBPGPMD.__Global.MDInitialize(ref HashObject, Signature.HashAlgorithm);
			SBUtils.__Global.SetLength(ref FPacketData, 0);
			// The primary key packet is hashed first and the subkey packet second, for both 0x18
			// and 0x19.
			Save = (Signature.FSignature.SignatureClass == 25) ? Key.FKey : FPublicKey.FKey;
			WriteEvent = Save.FOnWrite;
			Save.FOnWrite = WritePacketData;
			Save.WriteFlags = 3u;
			Save.Save(null, null);
			Save.WriteFlags = 0u;
			Save.FOnWrite = WriteEvent;
			HashObject.Update(FPacketData, 0, ((FPacketData != null) ? FPacketData.Length : 0));
			SBUtils.__Global.SetLength(ref FPacketData, 0);
			Save = (Signature.FSignature.SignatureClass == 25) ? FPublicKey.FKey : Key.FKey;
			WriteEvent = Save.FOnWrite;
			Save.FOnWrite = WritePacketData;
			Save.WriteFlags = 3u;
			Save.Save(null, null);
			Save.WriteFlags = 0u;
			Save.FOnWrite = WriteEvent;
			HashObject.Update(FPacketData, 0, ((FPacketData != null) ? FPacketData.Length : 0));
			SBUtils.__Global.SetLength(ref FPacketData, 0);
			// An embedded signature is attached only for class 24, when the subkey's algorithm can
			// sign and one was supplied. Its packet is copied into a new embedded-signature
			// subpacket.
			if ((Signature.FSignature.SignatureClass == 24) && SBPGPUtils.__Global.AlgorithmCanSign(Key.PublicKeyAlgorithm) && (EmbeddedSignature != null)) {
				Ind = Signature.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seEmbeddedSig, true, false);
				ES = Signature[Ind];
				(ES as SBPGPEntities.TElPGPEmbeddedSignatureSignatureSubpacket).Signature.Assign(EmbeddedSignature.FSignature);
			}
			this.Sign(HashObject, Signature, 0xff);
		}
		finally
		{
			this.ReleaseLock();
			Save = null;
			ES = null;
		}
	}
	
	/* TElPGPCustomSecretKey.Sign */
	public void Sign(System.DateTime TimeStamp, TElPGPSignature Signature) {
		SBHashFunction.TElHashFunction HashObject;
		HashObject = null;
		// Class 64 hashes no packet data. Only the signature's own fields, with the given creation
		// time, go into the hash.
		if (!FReadOnly) throw new SBPGPExceptions.EElPGPKeyException("Key data not set");
		Signature.Version = (byte)CalculateSignatureVersion(Signature);
		Signature.FSignature.SignatureClass = 64;
		Signature.HashAlgorithm = CalculateSignatureHashAlgorithm(Signature);
		if (Signature.Version == 4) {
			Signature.CreationTime = TimeStamp;
			SBPGPMD.__Global.MDInitialize(ref HashObject, Signature.HashAlgorithm);
		} else if (Signature.Version == 3) {
			Signature.CreationTime = TimeStamp;
			SBPGPMD.__Global.MDInitialize(ref HashObject, Signature.HashAlgorithm);
		}
		this.Sign(HashObject, Signature, 0xff);
	}
	
	/* TElPGPCustomSecretKey.Sign */
	public void Sign(TElPGPSignature SubjectSignature, TElPGPSignature Signature) {
		// Class 80. Version 4 hashes the subject signature packet, then embeds a copy of it.
		// Version 3 hashes it with different write flags and embeds nothing.
		SBHashFunction.TElHashFunction HashObject;
		int Ind;
		SBPGPEntities.TSBPGPWriteEvent WriteEvent;
		SBPGPEntities.TElPGPSignatureSubpacket ES;
		HashObject = null;
		if (!FReadOnly) throw new SBPGPExceptions.EElPGPKeyException("Key data not set");
		this.AcquireLock();
		try
		{
			Signature.Version = (byte)CalculateSignatureVersion(Signature);
			Signature.FSignature.SignatureClass = 80;
			Signature.HashAlgorithm = CalculateSignatureHashAlgorithm(Signature);
			if (Signature.Version == 4) {
				SBPGPMD.__Global.MDInitialize(ref HashObject, Signature.HashAlgorithm);
				SBUtils.__Global.SetLength(ref FPacketData, 0);
				WriteEvent = SubjectSignature.FSignature.FOnWrite;
				SubjectSignature.FSignature.FOnWrite = WritePacketData;
				// The subject signature is written with flags 7 here, while the version 3 branch
				// uses 3.
				SubjectSignature.FSignature.WriteFlags = 7u;
				SubjectSignature.FSignature.Save(null, null);
				SubjectSignature.FSignature.WriteFlags = 0u;
				SubjectSignature.FSignature.FOnWrite = WriteEvent;
				HashObject.Update(FPacketData, 0, ((FPacketData != null) ? FPacketData.Length : 0));
				SBUtils.__Global.SetLength(ref FPacketData, 0);
				// The subject signature is embedded after its bytes have been hashed, so the
				// embedded copy is not part of this hash.
				Ind = Signature.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seEmbeddedSig, true, false);
				ES = Signature[Ind];
				(ES as SBPGPEntities.TElPGPEmbeddedSignatureSignatureSubpacket).Signature.Assign(SubjectSignature);
			} else if (Signature.Version == 3) {
				SBPGPMD.__Global.MDInitialize(ref HashObject, Signature.HashAlgorithm);
				SBUtils.__Global.SetLength(ref FPacketData, 0);
				WriteEvent = SubjectSignature.FSignature.FOnWrite;
				SubjectSignature.FSignature.FOnWrite = WritePacketData;
				SubjectSignature.FSignature.WriteFlags = 3u;
				SubjectSignature.FSignature.Save(null, null);
				SubjectSignature.FSignature.WriteFlags = 0u;
				SubjectSignature.FSignature.FOnWrite = WriteEvent;
				HashObject.Update(FPacketData, 0, ((FPacketData != null) ? FPacketData.Length : 0));
				SBUtils.__Global.SetLength(ref FPacketData, 0);
			}
			this.Sign(HashObject, Signature, 0xff);
		}
		finally
		{
			this.ReleaseLock();
			ES = null;
		}
	}
	
	/* TElPGPCustomSecretKey.DirectSign */
	public void DirectSign(TElPGPCustomPublicKey Key, TElPGPSignature Signature) {
		// Direct-key signature: always version 4, class 31, hashing only the given key packet. The
		// hash object is created before the lock is taken.
		SBHashFunction.TElHashFunction HashObject;
		SBPGPEntities.TSBPGPWriteEvent WriteEvent;
		SBPGPEntities.TElPGPEntity Save;
		HashObject = null;
		if (!FReadOnly) throw new SBPGPExceptions.EElPGPKeyException("Key data not set");
		Signature.Version = 4;
		Signature.FSignature.SignatureClass = 31;
		Signature.HashAlgorithm = CalculateSignatureHashAlgorithm(Signature);
		SBPGPMD.__Global.MDInitialize(ref HashObject, Signature.HashAlgorithm);
		this.AcquireLock();
		try
		{
			SBUtils.__Global.SetLength(ref FPacketData, 0);
			Save = Key.FKey;
			WriteEvent = Save.FOnWrite;
			Save.FOnWrite = WritePacketData;
			Save.WriteFlags = 3u;
			Save.Save(null, null);
			Save.WriteFlags = 0u;
			Save.FOnWrite = WriteEvent;
			HashObject.Update(FPacketData, 0, ((FPacketData != null) ? FPacketData.Length : 0));
			SBUtils.__Global.SetLength(ref FPacketData, 0);
		}
		finally
		{
			this.ReleaseLock();
		}
		Save = null;
		this.Sign(HashObject, Signature, 0xff);
	}
	
	/* TElPGPCustomSecretKey.Revoke */
	public void Revoke(TElPGPCustomPublicKey Key, TElPGPSignature Signature) {
		int Ind;
		SBHashFunction.TElHashFunction HashObject;
		SBPGPEntities.TSBPGPWriteEvent WriteEvent;
		SBPGPEntities.TElPGPEntity Save;
		SBPGPEntities.TElPGPSignatureSubpacket Subpacket;
		HashObject = null;
		// Class 32 revokes a primary key and class 40 a subkey. Any other key type throws.
		if (!FReadOnly) throw new SBPGPExceptions.EElPGPKeyException("Key data not set");
		this.AcquireLock();
		try
		{
			Signature.Version = (byte)(CalculateSignatureVersion(Signature));
			if (Key is TElPGPPublicKey)
				Signature.FSignature.SignatureClass = 32;
			else if (Key is TElPGPPublicSubkey)
				Signature.FSignature.SignatureClass = 40;
			else
				throw new SBPGPExceptions.EElPGPUserException("Invalid parameter");
			Signature.HashAlgorithm = CalculateSignatureHashAlgorithm(Signature);
			if (Signature.Version == 4) {
				SBPGPMD.__Global.MDInitialize(ref HashObject, Signature.HashAlgorithm);
				SBUtils.__Global.SetLength(ref FPacketData, 0);
				// For a subkey, the parent key packet (Supkey) is captured first and the subkey
				// packet second, into the same buffer, and both are hashed together.
				if (Key is TElPGPPublicSubkey) {
					Save = ((TElPGPPublicSubkey)Key).Supkey.FKey;
					WriteEvent = Save.FOnWrite;
					Save.FOnWrite = WritePacketData;
					Save.WriteFlags = 3u;
					Save.Save(null, null);
					Save.WriteFlags = 0u;
					Save.FOnWrite = WriteEvent;
				}
				Save = Key.FKey;
				WriteEvent = Save.FOnWrite;
				Save.FOnWrite = WritePacketData;
				Save.WriteFlags = 3u;
				Save.Save(null, null);
				Save.WriteFlags = 0u;
				Save.FOnWrite = WriteEvent;
				HashObject.Update(FPacketData, 0, ((FPacketData != null) ? FPacketData.Length : 0));
				SBUtils.__Global.SetLength(ref FPacketData, 0);
				// A reason-for-revocation subpacket with reason 0 and an empty comment is added
				// only when the signature has none.
				Subpacket = Signature.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seReasonForRevocation, 0);
				if (Subpacket == null) {
					Ind = Signature.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seReasonForRevocation, true, false);
					Subpacket = Signature[Ind];
					(Subpacket as SBPGPEntities.TElPGPReasonForRevocationSignatureSubpacket).Comment = "";
					(Subpacket as SBPGPEntities.TElPGPReasonForRevocationSignatureSubpacket).Reason = 0;
					Signature.FSignature.Subpackets.Add(Subpacket);
				}
			} else if (Signature.Version == 3) {
				SBPGPMD.__Global.MDInitialize(ref HashObject, Signature.HashAlgorithm);
				SBUtils.__Global.SetLength(ref FPacketData, 0);
				Save = Key.FKey;
				WriteEvent = Save.FOnWrite;
				Save.FOnWrite = WritePacketData;
				Save.WriteFlags = 3u;
				Save.Save(null, null);
				Save.WriteFlags = 0u;
				Save.FOnWrite = WriteEvent;
				HashObject.Update(FPacketData, 0, ((FPacketData != null) ? FPacketData.Length : 0));
				SBUtils.__Global.SetLength(ref FPacketData, 0);
			}
			this.Sign(HashObject, Signature, 0xff);
		}
		finally
		{
			this.ReleaseLock();
			Save = null;
			Subpacket = null;
		}
	}
	
	/* TElPGPCustomSecretKey.Revoke */
	public void Revoke(TElPGPPublicKey Key, TElPGPCustomUser User, TElPGPSignature Signature, TElPGPSignature RevokedSignature = (TElPGPSignature)(null)) {
		int Ind;
		SBHashFunction.TElHashFunction HashObject;
		SBPGPEntities.TSBPGPWriteEvent WriteEvent;
		SBPGPEntities.TElPGPEntity Save;
		SBPGPEntities.TElPGPSignatureSubpacket Subpacket;
		HashObject = null;
		if (!FReadOnly) throw new SBPGPExceptions.EElPGPKeyException("Key data not set");
		this.AcquireLock();
		try
		{
			Signature.Version = (byte)(CalculateSignatureVersion(Signature));
			// Class 48 is used for user certification revocation. The key packet and the user
			// packet are hashed in that order.
			Signature.FSignature.SignatureClass = 48;
			Signature.HashAlgorithm = CalculateSignatureHashAlgorithm(Signature);
			if (Signature.Version == 4) {
				SBPGPMD.__Global.MDInitialize(ref HashObject, Signature.HashAlgorithm);
				SBUtils.__Global.SetLength(ref FPacketData, 0);
				Save = Key.FKey;
				WriteEvent = Save.FOnWrite;
				Save.FOnWrite = WritePacketData;
				Save.WriteFlags = 3u;
				Save.Save(null, null);
				Save.WriteFlags = 0u;
				Save.FOnWrite = WriteEvent;
				if (User is TElPGPUserID)
					Save = ((TElPGPUserID)User).FPacket;
				else if (User is TElPGPUserAttr)
					Save = ((TElPGPUserAttr)User).FPacket;
				else
					throw new SBPGPExceptions.EElPGPUserException("Invalid parameter");
				WriteEvent = Save.FOnWrite;
				Save.FOnWrite = WritePacketData;
				Save.WriteFlags = 3u;
				Save.Save(null, null);
				Save.WriteFlags = 0u;
				Save.FOnWrite = WriteEvent;
				HashObject.Update(FPacketData, 0, ((FPacketData != null) ? FPacketData.Length : 0));
				SBUtils.__Global.SetLength(ref FPacketData, 0);
				Subpacket = Signature.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seReasonForRevocation, 0);
				if (Subpacket == null) {
					Ind = Signature.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seReasonForRevocation, true, false);
					Subpacket = Signature[Ind];
					(Subpacket as SBPGPEntities.TElPGPReasonForRevocationSignatureSubpacket).Comment = "";
					(Subpacket as SBPGPEntities.TElPGPReasonForRevocationSignatureSubpacket).Reason = 0;
				}
				// With a revoked signature supplied, a target subpacket records that signature's
				// algorithm, hash 2, and the hash-2 digest of its packet bytes. FPacketData was
				// emptied just before, so the digest covers only that packet.
				if (RevokedSignature != null) {
					if (Signature.GetExtensionCount(SBPGPUtils.TSBPGPSignatureExtension.seTarget) == 0) Signature.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seTarget, true, false);
					Subpacket = Signature.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seTarget, 0);
					(Subpacket as SBPGPEntities.TElPGPTargetSignatureSubpacket).PublicKeyAlgorithm = (byte)(RevokedSignature.FSignature.PublicKeyAlgorithm);
					(Subpacket as SBPGPEntities.TElPGPTargetSignatureSubpacket).HashAlgorithm = 2;
					// The revoked signature's packet is captured through the same WritePacketData
					// buffer used for hashing above.
					RevokedSignature.FSignature.FOnWrite = WritePacketData;
					RevokedSignature.FSignature.WriteFlags = 3u;
					RevokedSignature.FSignature.Save(null, null);
					RevokedSignature.FSignature.WriteFlags = 0u;
					RevokedSignature.FSignature.FOnWrite = WriteEvent;
					(Subpacket as SBPGPEntities.TElPGPTargetSignatureSubpacket).Hash = SBPGPMD.__Global.MDHash(2, FPacketData, ((FPacketData != null) ? FPacketData.Length : 0));
					SBUtils.__Global.SetLength(ref FPacketData, 0);
				}
			} else if (Signature.Version == 3) {
				SBPGPMD.__Global.MDInitialize(ref HashObject, Signature.HashAlgorithm);
				SBUtils.__Global.SetLength(ref FPacketData, 0);
				Save = Key.FKey;
				WriteEvent = Save.FOnWrite;
				Save.FOnWrite = WritePacketData;
				Save.WriteFlags = 3u;
				Save.Save(null, null);
				Save.WriteFlags = 0u;
				Save.FOnWrite = WriteEvent;
				if (User is TElPGPUserID)
					Save = ((TElPGPUserID)User).FPacket;
				else if (User is TElPGPUserAttr)
					Save = ((TElPGPUserAttr)User).FPacket;
				else
					throw new SBPGPExceptions.EElPGPUserException("Invalid parameter");
				WriteEvent = Save.FOnWrite;
				Save.FOnWrite = WritePacketData;
				Save.WriteFlags = 1u;
				Save.Save(null, null);
				Save.WriteFlags = 0u;
				Save.FOnWrite = WriteEvent;
				HashObject.Update(FPacketData, 0, ((FPacketData != null) ? FPacketData.Length : 0));
				SBUtils.__Global.SetLength(ref FPacketData, 0);
			}
			this.Sign(HashObject, Signature, 0xff);
		}
		finally
		{
			this.ReleaseLock();
			Save = null;
			Subpacket = null;
		}
	}
	
	/* TElPGPCustomSecretKey.DirectRevoke */
	public void DirectRevoke(TElPGPCustomPublicKey Key, TElPGPSignature Signature, TElPGPSignature RevokedSignature = (TElPGPSignature)(null)) {
		SBHashFunction.TElHashFunction HashObject;
		SBPGPEntities.TSBPGPWriteEvent WriteEvent;
		SBPGPEntities.TElPGPEntity Save;
		SBPGPEntities.TElPGPSignatureSubpacket Subpacket;
		HashObject = null;
		// Always version 4 and class 48, hashing only the key packet. Reason and target subpackets
		// are handled as in Revoke.
		if (!FReadOnly) throw new SBPGPExceptions.EElPGPKeyException("Key data not set");
		Signature.Version = 4;
		Signature.FSignature.SignatureClass = 48;
		Signature.HashAlgorithm = CalculateSignatureHashAlgorithm(Signature);
		SBPGPMD.__Global.MDInitialize(ref HashObject, Signature.HashAlgorithm);
		this.AcquireLock();
		try
		{
			SBUtils.__Global.SetLength(ref FPacketData, 0);
			Save = Key.FKey;
			WriteEvent = Save.FOnWrite;
			Save.FOnWrite = WritePacketData;
			Save.WriteFlags = 3u;
			Save.Save(null, null);
			Save.WriteFlags = 0u;
			Save.FOnWrite = WriteEvent;
			HashObject.Update(FPacketData, 0, ((FPacketData != null) ? FPacketData.Length : 0));
			SBUtils.__Global.SetLength(ref FPacketData, 0);
			Subpacket = Signature.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seReasonForRevocation, 0);
			if (Subpacket == null) {
				Signature.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seReasonForRevocation, true, false);
				Subpacket = Signature.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seReasonForRevocation, 0) as SBPGPEntities.TElPGPReasonForRevocationSignatureSubpacket;
				(Subpacket as SBPGPEntities.TElPGPReasonForRevocationSignatureSubpacket).Comment = "";
				(Subpacket as SBPGPEntities.TElPGPReasonForRevocationSignatureSubpacket).Reason = 0;
				Signature.FSignature.Subpackets.Add(Subpacket);
			}
			if (RevokedSignature != null) {
				if (Signature.GetExtensionCount(SBPGPUtils.TSBPGPSignatureExtension.seTarget) == 0) Signature.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seTarget, true, false);
				Subpacket = Signature.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seTarget, 0);
				(Subpacket as SBPGPEntities.TElPGPTargetSignatureSubpacket).PublicKeyAlgorithm = (byte)(RevokedSignature.FSignature.PublicKeyAlgorithm);
				(Subpacket as SBPGPEntities.TElPGPTargetSignatureSubpacket).HashAlgorithm = 2;
				RevokedSignature.FSignature.FOnWrite = WritePacketData;
				RevokedSignature.FSignature.WriteFlags = 3u;
				RevokedSignature.FSignature.Save(null, null);
				RevokedSignature.FSignature.WriteFlags = 0u;
				RevokedSignature.FSignature.FOnWrite = WriteEvent;
				(Subpacket as SBPGPEntities.TElPGPTargetSignatureSubpacket).Hash = SBPGPMD.__Global.MDHash(2, FPacketData, ((FPacketData != null) ? FPacketData.Length : 0));
				SBUtils.__Global.SetLength(ref FPacketData, 0);
			}
		}
		finally
		{
			this.ReleaseLock();
		}
		Save = null;
		Subpacket = null;
		this.Sign(HashObject, Signature, 0xff);
	}
	
	/* TElPGPCustomSecretKey.IsSigningKey */
	public bool IsSigningKey(bool WithSubkeys = (bool)(true)) {
		// Without a public key the answer is false. Otherwise the public key decides.
		bool result;
		result = false;
		if (FPublicKey != null)
			result = FPublicKey.IsSigningKey(WithSubkeys);
		return result;
	}
	
	/* TElPGPCustomSecretKey.IsEncryptingKey */
	public bool IsEncryptingKey(bool WithSubkeys = (bool)(true)) {
		bool result;
		result = false;
		if (FPublicKey != null)
			result = FPublicKey.IsEncryptingKey(WithSubkeys);
		return result;
	}
	
	/* TElPGPCustomSecretKey.ExportKeyMaterial */
	public SBPublicKeyCrypto.TElPublicKeyMaterial ExportKeyMaterial(bool PublicOnly = (bool)(false)) {
		SBPublicKeyCrypto.TElPublicKeyMaterial result;
		byte[] source;
		byte[] modulus;
		byte[] exponent;
		byte[] secretD;
		byte[] primeP;
		byte[] valueQ;
		byte[] generator;
		byte[] secretX;
		byte[] publicY;
		byte[] encoded;
		byte[] SecData;
		int Size;
		int Offset;
		source = null;
		modulus = null;
		exponent = null;
		secretD = null;
		primeP = null;
		valueQ = null;
		generator = null;
		secretX = null;
		publicY = null;
		encoded = null;
		SecData = null;
		result = null;
		try
		{
			SecData = SBUtils.__Global.EmptyArray();
			// The secret blob is read only when secret values are wanted. A blob shorter than 2
			// bytes returns null.
			if (!PublicOnly) {
				SecData = this.GetSecretData();
				if (((SecData != null) ? SecData.Length : 0) < 2) return result;
			}
			SBUtils.__Global.SetLength(ref source, 0);
			// Only the codes handled below produce material. Any other algorithm leaves the result
			// null. The caller owns the returned object.
			switch (FKey.PublicKeyAlgorithm) {
				case 1:
				case 2:
				case 3:
					source = FKey.RSAPublicModulus;
					// MPIntSize returns header plus body, so the body is copied from offset 2. For
					// example, a 2048-bit MPI is 258 bytes with a 256-byte body.
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref modulus, Size);
					SBUtils.__Global.SBMove(source, 2, modulus, 0, Size);
					source = FKey.RSAPublicExponent;
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref exponent, Size);
					SBUtils.__Global.SBMove(source, 2, exponent, 0, Size);
					if (!PublicOnly) {
						// Secret MPIs are parsed in order: d at offset 0, p at 2+|d|, then q. The
						// fourth (coefficient) is not read. For example, a 256-byte d puts p's
						// header at offset 258.
						Size = SBPGPUtils.__Global.MPIntSize(SecData, 0, ((SecData != null) ? SecData.Length : 0)) - 2;
						SBUtils.__Global.SetLength(ref secretD, Size);
						SBUtils.__Global.SBMove(SecData, 2, secretD, 0, Size);
						Offset = 2 + Size;
						Size = SBPGPUtils.__Global.MPIntSize(SecData, Offset, ((SecData != null) ? SecData.Length : 0) - Offset) - 2;
						SBUtils.__Global.SetLength(ref primeP, Size);
						SBUtils.__Global.SBMove(SecData, Offset + 2, primeP, 0, Size);
						Offset = Offset + 2 + Size;
						Size = SBPGPUtils.__Global.MPIntSize(SecData, Offset, ((SecData != null) ? SecData.Length : 0) - Offset) - 2;
						SBUtils.__Global.SetLength(ref valueQ, Size);
						SBUtils.__Global.SBMove(SecData, Offset + 2, valueQ, 0, Size);
						result = new SBPublicKeyCrypto.TElRSAKeyMaterial();
						// EncodePrivateKey is called twice. A size-0 pass reports the length, a
						// second pass fills the buffer, and the result is trimmed to the final
						// Size.
						Size = 0;
						(result as SBPublicKeyCrypto.TElRSAKeyMaterial).EncodePrivateKey(modulus, 0, ((modulus != null) ? modulus.Length : 0), exponent, 0, ((exponent != null) ? exponent.Length : 0), secretD, 0, ((secretD != null) ? secretD.Length : 0), primeP, 0, ((primeP != null) ? primeP.Length : 0), valueQ, 0, ((valueQ != null) ? valueQ.Length : 0), ref encoded, 0, ref Size);
						SBUtils.__Global.SetLength(ref encoded, Size);
						(result as SBPublicKeyCrypto.TElRSAKeyMaterial).EncodePrivateKey(modulus, 0, ((modulus != null) ? modulus.Length : 0), exponent, 0, ((exponent != null) ? exponent.Length : 0), secretD, 0, ((secretD != null) ? secretD.Length : 0), primeP, 0, ((primeP != null) ? primeP.Length : 0), valueQ, 0, ((valueQ != null) ? valueQ.Length : 0), ref encoded, 0, ref Size);
						SBUtils.__Global.SetLength(ref encoded, Size);
						result.LoadSecret(encoded, 0, ((encoded != null) ? encoded.Length : 0));
					} else {
						result = new SBPublicKeyCrypto.TElRSAKeyMaterial();
						(result as SBPublicKeyCrypto.TElRSAKeyMaterial).LoadPublic(modulus, 0, ((modulus != null) ? modulus.Length : 0), exponent, 0, ((exponent != null) ? exponent.Length : 0));
					}
					break;
				case 17:
					source = FKey.DSAPublicPrime;
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref primeP, Size);
					SBUtils.__Global.SBMove(source, 2, primeP, 0, Size);
					source = FKey.DSAPublicGroupOrder;
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref valueQ, Size);
					SBUtils.__Global.SBMove(source, 2, valueQ, 0, Size);
					source = FKey.DSAPublicGroupGenerator;
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref generator, Size);
					SBUtils.__Global.SBMove(source, 2, generator, 0, Size);
					source = FKey.DSAPublicKeyValue;
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref publicY, Size);
					SBUtils.__Global.SBMove(source, 2, publicY, 0, Size);
					if (!PublicOnly) {
						Size = SBPGPUtils.__Global.MPIntSize(SecData, 0, ((SecData != null) ? SecData.Length : 0)) - 2;
						SBUtils.__Global.SetLength(ref secretX, Size);
						SBUtils.__Global.SBMove(SecData, 2, secretX, 0, Size);
						result = new SBPublicKeyCrypto.TElDSAKeyMaterial();
						Size = 0;
						(result as SBPublicKeyCrypto.TElDSAKeyMaterial).EncodePrivateKey(primeP, 0, ((primeP != null) ? primeP.Length : 0), valueQ, 0, ((valueQ != null) ? valueQ.Length : 0), generator, 0, ((generator != null) ? generator.Length : 0), publicY, 0, ((publicY != null) ? publicY.Length : 0), secretX, 0, ((secretX != null) ? secretX.Length : 0), ref encoded, 0, ref Size);
						SBUtils.__Global.SetLength(ref encoded, Size);
						(result as SBPublicKeyCrypto.TElDSAKeyMaterial).EncodePrivateKey(primeP, 0, ((primeP != null) ? primeP.Length : 0), valueQ, 0, ((valueQ != null) ? valueQ.Length : 0), generator, 0, ((generator != null) ? generator.Length : 0), publicY, 0, ((publicY != null) ? publicY.Length : 0), secretX, 0, ((secretX != null) ? secretX.Length : 0), ref encoded, 0, ref Size);
						SBUtils.__Global.SetLength(ref encoded, Size);
						result.LoadSecret(encoded, 0, ((encoded != null) ? encoded.Length : 0));
					} else {
						result = new SBPublicKeyCrypto.TElDSAKeyMaterial();
						(result as SBPublicKeyCrypto.TElDSAKeyMaterial).ImportPublicKey(primeP, 0, ((primeP != null) ? primeP.Length : 0), valueQ, 0, ((valueQ != null) ? valueQ.Length : 0), generator, 0, ((generator != null) ? generator.Length : 0), publicY, 0, ((publicY != null) ? publicY.Length : 0));
					}
					break;
				case 18:
				case 19:
					result = new SBPublicKeyCrypto.TElECKeyMaterial();
					(result as SBPublicKeyCrypto.TElECKeyMaterial).CurveOID = FKey.CurveOID;
					// FKey[0] is the first public MPI, the EC point Q.
					source = FKey[0];
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref valueQ, Size);
					SBUtils.__Global.SBMove(source, 2, valueQ, 0, Size);
					(result as SBPublicKeyCrypto.TElECKeyMaterial).Q = valueQ;
					if (!PublicOnly) {
						Size = SBPGPUtils.__Global.MPIntSize(SecData, 0, ((SecData != null) ? SecData.Length : 0)) - 2;
						SBUtils.__Global.SetLength(ref secretD, Size);
						SBUtils.__Global.SBMove(SecData, 2, secretD, 0, Size);
						(result as SBPublicKeyCrypto.TElECKeyMaterial).D = secretD;
					}
					break;
				case 16:
				case 20:
					source = FKey.ElGamalPrime;
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref primeP, Size);
					SBUtils.__Global.SBMove(source, 2, primeP, 0, Size);
					source = FKey.ElGamalGroupGenerator;
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref generator, Size);
					SBUtils.__Global.SBMove(source, 2, generator, 0, Size);
					source = FKey.ElGamalPublicKeyValue;
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref publicY, Size);
					SBUtils.__Global.SBMove(source, 2, publicY, 0, Size);
					if (!PublicOnly) {
						Size = SBPGPUtils.__Global.MPIntSize(SecData, 0, ((SecData != null) ? SecData.Length : 0)) - 2;
						SBUtils.__Global.SetLength(ref secretX, Size);
						SBUtils.__Global.SBMove(SecData, 2, secretX, 0, Size);
						result = new SBPublicKeyCrypto.TElElGamalKeyMaterial();
						(result as SBPublicKeyCrypto.TElElGamalKeyMaterial).LoadSecret(primeP, 0, ((primeP != null) ? primeP.Length : 0), generator, 0, ((generator != null) ? generator.Length : 0), publicY, 0, ((publicY != null) ? publicY.Length : 0), secretX, 0, ((secretX != null) ? secretX.Length : 0));
					} else {
						result = new SBPublicKeyCrypto.TElElGamalKeyMaterial();
						(result as SBPublicKeyCrypto.TElElGamalKeyMaterial).LoadPublic(primeP, 0, ((primeP != null) ? primeP.Length : 0), generator, 0, ((generator != null) ? generator.Length : 0), publicY, 0, ((publicY != null) ? publicY.Length : 0));
					}
					break;
				// An unrecognized algorithm returns null rather than throwing.
				default:
					break;
			}
		}
		finally
		{
			// The decrypted secret blob and all scratch arrays are released. The returned object
			// is not.
			SBUtils.__Global.ReleaseArrays(ref SecData, ref encoded);
			SBUtils.__Global.ReleaseArrays(ref modulus, ref exponent, ref secretD, ref primeP, ref valueQ, ref generator, ref secretX, ref publicY);
		}
		return result;
	}
	
	/* TElPGPCustomSecretKey.ExportSecretKeyMaterial */
	public void ExportSecretKeyMaterial(SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial) {
		byte[] source;
		byte[] modulus;
		byte[] exponent;
		byte[] secretD;
		byte[] primeP;
		byte[] valueQ;
		byte[] generator;
		byte[] secretX;
		byte[] publicY;
		byte[] encoded;
		byte[] SecData;
		int Size;
		int Offset;
		source = null;
		modulus = null;
		exponent = null;
		secretD = null;
		primeP = null;
		valueQ = null;
		generator = null;
		secretX = null;
		publicY = null;
		encoded = null;
		SecData = this.GetSecretData();
		// Unlike ExportKeyMaterial, this fills a material object supplied by the caller, and
		// throws when the secret blob is shorter than 2 bytes. The caller's object must match the
		// key's algorithm for the typed calls below.
		if (((SecData != null) ? SecData.Length : 0) < 2) throw new SBPGPExceptions.EElPGPKeyException("Invalid PGP key data");
		SBUtils.__Global.SetLength(ref source, 0);
		try
		{
			switch (FKey.PublicKeyAlgorithm) {
				case 1:
				case 2:
				case 3:
					source = FKey.RSAPublicModulus;
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref modulus, Size);
					SBUtils.__Global.SBMove(source, 2, modulus, 0, Size);
					source = FKey.RSAPublicExponent;
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref exponent, Size);
					SBUtils.__Global.SBMove(source, 2, exponent, 0, Size);
					Size = SBPGPUtils.__Global.MPIntSize(SecData, 0, ((SecData != null) ? SecData.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref secretD, Size);
					SBUtils.__Global.SBMove(SecData, 2, secretD, 0, Size);
					Offset = 2 + Size;
					Size = SBPGPUtils.__Global.MPIntSize(SecData, Offset, ((SecData != null) ? SecData.Length : 0) - Offset) - 2;
					SBUtils.__Global.SetLength(ref primeP, Size);
					SBUtils.__Global.SBMove(SecData, Offset + 2, primeP, 0, Size);
					Offset = Offset + 2 + Size;
					Size = SBPGPUtils.__Global.MPIntSize(SecData, Offset, ((SecData != null) ? SecData.Length : 0) - Offset) - 2;
					SBUtils.__Global.SetLength(ref valueQ, Size);
					SBUtils.__Global.SBMove(SecData, Offset + 2, valueQ, 0, Size);
					Size = 0;
					(KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).EncodePrivateKey(modulus, 0, ((modulus != null) ? modulus.Length : 0), exponent, 0, ((exponent != null) ? exponent.Length : 0), secretD, 0, ((secretD != null) ? secretD.Length : 0), primeP, 0, ((primeP != null) ? primeP.Length : 0), valueQ, 0, ((valueQ != null) ? valueQ.Length : 0), ref encoded, 0, ref Size);
					SBUtils.__Global.SetLength(ref encoded, Size);
					(KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).EncodePrivateKey(modulus, 0, ((modulus != null) ? modulus.Length : 0), exponent, 0, ((exponent != null) ? exponent.Length : 0), secretD, 0, ((secretD != null) ? secretD.Length : 0), primeP, 0, ((primeP != null) ? primeP.Length : 0), valueQ, 0, ((valueQ != null) ? valueQ.Length : 0), ref encoded, 0, ref Size);
					SBUtils.__Global.SetLength(ref encoded, Size);
					KeyMaterial.LoadSecret(encoded, 0, ((encoded != null) ? encoded.Length : 0));
					break;
				case 17:
					source = FKey.DSAPublicPrime;
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref primeP, Size);
					SBUtils.__Global.SBMove(source, 2, primeP, 0, Size);
					source = FKey.DSAPublicGroupOrder;
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref valueQ, Size);
					SBUtils.__Global.SBMove(source, 2, valueQ, 0, Size);
					source = FKey.DSAPublicGroupGenerator;
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref generator, Size);
					SBUtils.__Global.SBMove(source, 2, generator, 0, Size);
					source = FKey.DSAPublicKeyValue;
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref publicY, Size);
					SBUtils.__Global.SBMove(source, 2, publicY, 0, Size);
					Size = SBPGPUtils.__Global.MPIntSize(SecData, 0, ((SecData != null) ? SecData.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref secretX, Size);
					SBUtils.__Global.SBMove(SecData, 2, secretX, 0, Size);
					Size = 0;
					(KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).EncodePrivateKey(primeP, 0, ((primeP != null) ? primeP.Length : 0), valueQ, 0, ((valueQ != null) ? valueQ.Length : 0), generator, 0, ((generator != null) ? generator.Length : 0), publicY, 0, ((publicY != null) ? publicY.Length : 0), secretX, 0, ((secretX != null) ? secretX.Length : 0), ref encoded, 0, ref Size);
					SBUtils.__Global.SetLength(ref encoded, Size);
					(KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).EncodePrivateKey(primeP, 0, ((primeP != null) ? primeP.Length : 0), valueQ, 0, ((valueQ != null) ? valueQ.Length : 0), generator, 0, ((generator != null) ? generator.Length : 0), publicY, 0, ((publicY != null) ? publicY.Length : 0), secretX, 0, ((secretX != null) ? secretX.Length : 0), ref encoded, 0, ref Size);
					SBUtils.__Global.SetLength(ref encoded, Size);
					KeyMaterial.LoadSecret(encoded, 0, ((encoded != null) ? encoded.Length : 0));
					// The DSA hash is set only when KeyHashAlgorithm was set explicitly, and is
					// translated from the PGP code.
					if (FKeyHashAlgorithm != -1) (KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).HashAlgorithm = SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(FKeyHashAlgorithm);
					break;
				case 18:
				case 19:
					(KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).CurveOID = FKey.CurveOID;
					source = FKey[0];
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref valueQ, Size);
					SBUtils.__Global.SBMove(source, 2, valueQ, 0, Size);
					(KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Q = valueQ;
					Size = SBPGPUtils.__Global.MPIntSize(SecData, 0, ((SecData != null) ? SecData.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref secretD, Size);
					SBUtils.__Global.SBMove(SecData, 2, secretD, 0, Size);
					(KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).D = secretD;
					break;
				case 16:
				case 20:
					source = FKey.ElGamalPrime;
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref primeP, Size);
					SBUtils.__Global.SBMove(source, 2, primeP, 0, Size);
					source = FKey.ElGamalGroupGenerator;
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref generator, Size);
					SBUtils.__Global.SBMove(source, 2, generator, 0, Size);
					source = FKey.ElGamalPublicKeyValue;
					Size = SBPGPUtils.__Global.MPIntSize(source, 0, ((source != null) ? source.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref publicY, Size);
					SBUtils.__Global.SBMove(source, 2, publicY, 0, Size);
					Size = SBPGPUtils.__Global.MPIntSize(SecData, 0, ((SecData != null) ? SecData.Length : 0)) - 2;
					SBUtils.__Global.SetLength(ref secretX, Size);
					SBUtils.__Global.SBMove(SecData, 2, secretX, 0, Size);
					(KeyMaterial as SBPublicKeyCrypto.TElElGamalKeyMaterial).LoadSecret(primeP, 0, ((primeP != null) ? primeP.Length : 0), generator, 0, ((generator != null) ? generator.Length : 0), publicY, 0, ((publicY != null) ? publicY.Length : 0), secretX, 0, ((secretX != null) ? secretX.Length : 0));
					break;
				default:
					break;
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArrays(ref SecData, ref encoded);
			SBUtils.__Global.ReleaseArrays(ref modulus, ref exponent, ref secretD, ref primeP, ref valueQ, ref generator, ref secretX, ref publicY);
		}
	}
	
	/* TElPGPCustomSecretKey.ImportKeyMaterial */
	public void ImportKeyMaterial(SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial) {
		// The same object serves as both secret and public material.
		this.ImportKeyMaterial(KeyMaterial, KeyMaterial);
	}
	
	/* TElPGPCustomSecretKey.ImportKeyMaterial */
	public void ImportKeyMaterial(SBPublicKeyCrypto.TElPublicKeyMaterial SecKeyMaterial, SBPublicKeyCrypto.TElPublicKeyMaterial PubKeyMaterial) {
		object tmpref_FKeyMaterial;
		// Both materials must be the same runtime type and one of the four supported kinds. The
		// public material must contain a public key whenever FPublicKey exists.
		if (SecKeyMaterial.GetType() != PubKeyMaterial.GetType()) throw new SBPGPExceptions.EElPGPKeyException("Inconsistent public and secret keys");
		if (!((SecKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial) || (SecKeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial) || (SecKeyMaterial is SBPublicKeyCrypto.TElElGamalKeyMaterial) || (SecKeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial))) throw new SBPGPExceptions.EElPGPKeyException("Unsupported key material");
		if (FPublicKey != null && !PubKeyMaterial.PublicKey) throw new SBPGPExceptions.EElPGPKeyException("No public key found");
		this.AcquireLock();
		try
		{
			if (FKeyMaterial != null) {
				tmpref_FKeyMaterial = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tmpref_FKeyMaterial);
				FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)tmpref_FKeyMaterial;
			}
			// A clone is stored, so the caller keeps ownership of SecKeyMaterial. Version,
			// algorithm, protection fields and FReadOnly are not touched by this overload.
			FKeyMaterial = SecKeyMaterial.Clone() as SBPublicKeyCrypto.TElPublicKeyMaterial;
			if (FPublicKey != null) {
				FPublicKey.ImportKeyMaterial(PubKeyMaterial);
				// When the secret DSA material reports no public part, the DSA public MPIs are
				// cloned from the public packet into the secret packet.
				if ((!SecKeyMaterial.PublicKey) && SecKeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial) {
					FKey.DSAPublicPrime = SBUtils.__Global.CloneArray(FPublicKey.FKey.DSAPublicPrime);
					FKey.DSAPublicGroupOrder = SBUtils.__Global.CloneArray(FPublicKey.FKey.DSAPublicGroupOrder);
					FKey.DSAPublicGroupGenerator = SBUtils.__Global.CloneArray(FPublicKey.FKey.DSAPublicGroupGenerator);
					FKey.DSAPublicKeyValue = SBUtils.__Global.CloneArray(FPublicKey.FKey.DSAPublicKeyValue);
				}
			}
		}
		finally
		{
			this.ReleaseLock();
		}
	}
	
	/* TElPGPCustomSecretKey.ImportKeyMaterial */
	public void ImportKeyMaterial(SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, System.DateTime Timestamp, int KeyVersion, int Expires) {
		this.ImportKeyMaterial(KeyMaterial, KeyMaterial, Timestamp, KeyVersion, Expires);
	}
	
	/* TElPGPCustomSecretKey.ImportKeyMaterial */
	public void ImportKeyMaterial(SBPublicKeyCrypto.TElPublicKeyMaterial SecKeyMaterial, SBPublicKeyCrypto.TElPublicKeyMaterial PubKeyMaterial, System.DateTime Timestamp, int KeyVersion, int Expires) {
		int pk;
		bool InitKeyData;
		object tmpref_FKeyMaterial;
		if (SecKeyMaterial.GetType() != PubKeyMaterial.GetType()) throw new SBPGPExceptions.EElPGPKeyException("Inconsistent public and secret keys");
		// The algorithm code comes from the material type: RSA gives 1, DSA 17, ElGamal 20 and EC
		// 19.
		if (SecKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial) pk = 1;
		else if (SecKeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial) pk = 17;
		else if (SecKeyMaterial is SBPublicKeyCrypto.TElElGamalKeyMaterial) pk = 20;
		else if (SecKeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial) pk = 19;
		else throw new SBPGPExceptions.EElPGPKeyException("Unsupported key material");
		if (FPublicKey != null && !PubKeyMaterial.PublicKey) throw new SBPGPExceptions.EElPGPKeyException("No public key found");
		this.AcquireLock();
		try
		{
			// KeyVersion -2 imports only the material. The packet fields and FReadOnly are left
			// unchanged.
			InitKeyData = KeyVersion != -2;
			if (FKeyMaterial != null) {
				tmpref_FKeyMaterial = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tmpref_FKeyMaterial);
				FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)tmpref_FKeyMaterial;
			}
			FKeyMaterial = SecKeyMaterial.Clone() as SBPublicKeyCrypto.TElPublicKeyMaterial;
			if (FPublicKey != null) {
				FPublicKey.ImportKeyMaterial(PubKeyMaterial, Timestamp, KeyVersion, Expires);
				if ((!SecKeyMaterial.PublicKey) && SecKeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial) {
					FKey.DSAPublicPrime = SBUtils.__Global.CloneArray(FPublicKey.FKey.DSAPublicPrime);
					FKey.DSAPublicGroupOrder = SBUtils.__Global.CloneArray(FPublicKey.FKey.DSAPublicGroupOrder);
					FKey.DSAPublicGroupGenerator = SBUtils.__Global.CloneArray(FPublicKey.FKey.DSAPublicGroupGenerator);
					FKey.DSAPublicKeyValue = SBUtils.__Global.CloneArray(FPublicKey.FKey.DSAPublicKeyValue);
				}
			}
			if (!InitKeyData) return;
			// KeyVersion -1 means the default version, 4.
			if (KeyVersion != -1) FKey.Version = KeyVersion;
			 else FKey.Version = 4;
			FKey.PublicKeyAlgorithm = (byte)pk;
			// The protection fields are reset: cipher 3 is recorded, but S2K usage 0, S2K type 0,
			// an empty IV and an empty EncryptedKey are set. No secret bytes are written here.
			FKey.SymmetricAlgorithm = 3;
			FKey.S2K.S2KType = 0;
			FKey.S2KUsage = 0;
			FKey.IV = SBUtils.__Global.EmptyArray();
			FKey.EncryptedKey = SBUtils.__Global.EmptyArray();
			// A Timestamp equal to the zero OLE Automation date means none was given, so the
			// current UTC time is used.
			if (Timestamp != DateTime.FromOADate(0d))
				FKey.Timestamp = Timestamp;
			else
				FKey.Timestamp = SBUtils.__Global.UTCNow();
			FKey.Expires = Expires;
			// Marking the key read-only lets the signing, revocation and ChangePassphrase methods
			// accept it.
			FReadOnly = true;
		}
		finally
		{
			this.ReleaseLock();
		}
	}
	
	/* TElPGPCustomSecretKey.KeyID */
	public byte[] KeyID() {
		// The key ID and fingerprint both come from the public half, so FPublicKey must exist.
		return FPublicKey.KeyID();
	}
	
	/* TElPGPCustomSecretKey.KeyFP */
	public byte[] KeyFP() {
		return FPublicKey.KeyFP();
	}
	
	/* TElPGPCustomSecretKey.PrepareForSigning */
	public virtual void PrepareForSigning(bool MultiUse = (bool)(false)) {
		bool preparationNeeded;
		// Only a key that can sign by itself (subkeys excluded by the false argument) with
		// algorithm 17 or 20 is prepared. Every other key returns without change.
		if (IsSigningKey(false)) {
			switch (PublicKeyAlgorithm) {
				case 17:
				case 20:
					preparationNeeded = true;
					break;
				default:
					preparationNeeded = false;
					break;
			}
		} else {
			preparationNeeded = false;
		}
		if (preparationNeeded) {
			/* preparation needed */
			if (FPreparedKM != null) throw new SBPGPExceptions.EElPGPInvalidOperationException("Key is already prepared for the cryptographic operation");
			// The prepared material is a public-only export. A second call while prepared throws.
			FPreparedKM = ExportKeyMaterial(true);
			FPreparedKM.PrepareForSigning(MultiUse);
			// FDestroyPreparedKM records that the preparation is for a single use.
			FDestroyPreparedKM = !MultiUse;
		}
	}
	
	/* TElPGPCustomSecretKey.CancelPreparation */
	public virtual void CancelPreparation() {
		object tmpref_FPreparedKM;
		if (FPreparedKM != null) {
			// Does nothing when nothing is prepared. Otherwise async work is cancelled before the
			// material is freed.
			FPreparedKM.CancelAsyncOperation();
			tmpref_FPreparedKM = FPreparedKM;
			SBUtils.__Global.FreeAndNil(ref tmpref_FPreparedKM);
			FPreparedKM = (SBPublicKeyCrypto.TElPublicKeyMaterial)tmpref_FPreparedKM;
		}
	}
	
	/* TElPGPCustomSecretKey.AsyncOperationFinished */
	public virtual bool AsyncOperationFinished() {
		bool result;
		result = false;
		// Prepared material takes precedence over pending generation. With neither, the result is
		// false.
		if (FPreparedKM != null) result = FPreparedKM.AsyncOperationFinished;
		 else if (FGenerationKM != null) result = FGenerationKM.AsyncOperationFinished;
		return result;
	}
	
	/* TElPGPCustomSecretKey.AcquireLock */
	public void AcquireLock() {
		// Every state-changing method pairs this with ReleaseLock in a finally block.
		FLock.WaitToWrite();
	}
	
	/* TElPGPCustomSecretKey.ReleaseLock */
	public void ReleaseLock() {
		FLock.Done();
	}
	
	/// <summary>
	/// The setter goes through SetUseOldPackets, so the packet's OldPacket flag follows the value.
	/// </summary>
	public bool UseOldPackets { get { return FUseOldPackets; } set { SetUseOldPackets(value); } }
	/// <summary>
	/// The setter throws on a read-only key and updates both packets.
	/// </summary>
	public System.DateTime Timestamp { get { return GetTimeStamp(); } set { SetTimeStamp(value); } }
	public int Version { get { return GetVersion(); } }
	/// <summary>
	/// Expiry is in days. The setter is guarded like Timestamp.
	/// </summary>
	public int Expires { get { return GetExpires(); } set { SetExpires(value); } }
	public int BitsInKey { get { return GetBitsInKey(); } }
	public int PublicKeyAlgorithm { get { return GetPublicKeyAlgorithm(); } }
	public int EncryptionAlgorithm { get { return GetEncryptionAlgorithm(); } }
	public int HashAlgorithm { get { return GetHashAlgorithm(); } }
	/// <summary>
	/// Setting -1 restores automatic selection from q size or curve.
	/// </summary>
	public int KeyHashAlgorithm { get { return GetKeyHashAlgorithm(); } set { SetKeyHashAlgorithm(value); } }
	/// <summary>
	/// The setter stores the value directly. Setting 0 restores derivation from q for DSA.
	/// </summary>
	public int QBits { get { return GetQBits(); } set { FQBits = value; } }
	/// <summary>
	/// Setting 0 restores derivation from the packet's curve OID.
	/// </summary>
	public int Curve { get { return GetCurve(); } set { SetCurve(value); } }
	public SBPGPConstants.TSBPGPProtectionType Protection { get { return GetProtection(); } }
	/// <summary>
	/// A plain field. SetSecretData derives keys from it, and ChangeProtection overwrites it only
	/// after reading the old plaintext.
	/// </summary>
	public  string Passphrase { get { return FPassphrase; } set { FPassphrase = value; } }
	public TElPGPTrust Trust { get { return GetTrust(); } }
	/// <summary>
	/// Only stored here and copied by Assign.
	/// </summary>
	public bool Enabled { get { return FEnabled; } set { FEnabled = value; } }
}
}

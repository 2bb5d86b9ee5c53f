/*
 * Models two kinds of PGP packet entities: a public key or subkey packet, and a streaming base
 * class with a literal-data packet built on it. The key entity keeps its algorithm parameters in a
 * six-slot byte-array table. In BeforeSave it serializes version, timestamp, optional expiry,
 * algorithm byte and the slots for that algorithm into FInternalBuffer, and on load it rejects the
 * packet if any bytes are left over. The streaming entity writes a header first
 * (SaveDeterminedPart), then pulls body data in chunks of up to 65536 bytes from OnRead, either in
 * one loop or one chunk per DataAvailable call in async mode. Output goes to the target stream
 * when saving to one, otherwise to the OnWrite handler; the literal entity supplies a header with
 * a mode byte, the UTF-8 file name and a timestamp.
 */
using System;
using System.IO;
using SBUtils;
using System.Collections.Generic;
using SBStrUtils;
namespace SBPGPEntities {
	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public partial class TElPGPPublicKeyEntity : TElPGPEntity {
		/// <summary>
		/// Packet version; SavePublicKeyFields produces output only for 2, 3 and 4.
		/// </summary>
		protected internal int FVersion;
		protected internal System.DateTime FTimestamp;
		/// <summary>
		/// Raw 32-bit timestamp; when nonzero it is written instead of converting FTimestamp.
		/// </summary>
		protected internal uint FOrigTimestamp;
		/// <summary>
		/// Written only for versions 2 and 3, as two bytes, so only bits 0-15 reach the output.
		/// </summary>
		protected internal int FExpires;
		protected internal byte FPublicKeyAlgorithm;
		/// <summary>
		/// Written with a one-byte length prefix, and only for algorithms 18 and 19.
		/// </summary>
		protected internal byte[] FCurveOID;
		/// <summary>
		/// This and FKEKSymmetricAlgorithm are written only for algorithm 18.
		/// </summary>
		protected internal byte FKDFHashAlgorithm;
		protected internal byte FKEKSymmetricAlgorithm;
		/// <summary>
		/// Six slots shared across algorithms: slot 0 is the RSA modulus, DSA prime, ElGamal prime
		/// or EC key depending on the algorithm, so setting one alias overwrites the others.
		/// </summary>
		protected internal byte[][] FKeyMaterial = new byte[6][];
		
		/// <summary>
		/// The DSA layout uses slots 0-3: prime, group order, generator, public value.
		/// </summary>
		private byte[] GetDSAPublicGroupGenerator()
		{
			return this.FKeyMaterial[2];
		}
		
		private byte[] GetDSAPublicGroupOrder()
		{
			return this.FKeyMaterial[1];
		}
		
		private byte[] GetDSAPublicKeyValue()
		{
			return this.FKeyMaterial[3];
		}
		
		private byte[] GetDSAPublicPrime()
		{
			return this.FKeyMaterial[0];
		}
		
		/// <summary>
		/// The ElGamal layout uses slots 0-2: prime, generator, public value.
		/// </summary>
		private byte[] GetElGamalGroupGenerator()
		{
			return this.FKeyMaterial[1];
		}
		
		private byte[] GetElGamalPrime()
		{
			return this.FKeyMaterial[0];
		}
		
		private byte[] GetElGamalPublicKeyValue()
		{
			return this.FKeyMaterial[2];
		}
		
		/// <summary>
		/// The RSA layout uses slot 0 for the modulus and slot 1 for the exponent; EC uses slot 0
		/// alone.
		/// </summary>
		private byte[] GetRSAPublicExponent()
		{
			return this.FKeyMaterial[1];
		}
		
		private byte[] GetRSAPublicModulus()
		{
			return this.FKeyMaterial[0];
		}
		
		private byte[] GetECPublicKey()
		{
			return this.FKeyMaterial[0];
		}
		
		/// <summary>
		/// Setters store the result of CloneArray, while getters return the stored array itself, so
		/// changes to a returned array affect the entity.
		/// </summary>
		private void SetDSAPublicGroupGenerator(byte[] Value)
		{
			this.FKeyMaterial[2] = SBUtils.__Global.CloneArray(Value);
		}
		
		private void SetDSAPublicGroupOrder(byte[] Value)
		{
			this.FKeyMaterial[1] = SBUtils.__Global.CloneArray(Value);
		}
		
		private void SetDSAPublicKeyValue(byte[] Value)
		{
			this.FKeyMaterial[3] = SBUtils.__Global.CloneArray(Value);
		}
		
		private void SetDSAPublicPrime(byte[] Value)
		{
			this.FKeyMaterial[0] = SBUtils.__Global.CloneArray(Value);
		}
		
		private void SetElGamalGroupGenerator(byte[] Value)
		{
			this.FKeyMaterial[1] = SBUtils.__Global.CloneArray(Value);
		}
		
		private void SetElGamalPrime(byte[] Value)
		{
			this.FKeyMaterial[0] = SBUtils.__Global.CloneArray(Value);
		}
		
		private void SetElGamalPublicKeyValue(byte[] Value)
		{
			this.FKeyMaterial[2] = SBUtils.__Global.CloneArray(Value);
		}
		
		private void SetRSAPublicExponent(byte[] Value)
		{
			this.FKeyMaterial[1] = SBUtils.__Global.CloneArray(Value);
		}
		
		private void SetRSAPublicModulus(byte[] Value)
		{
			this.FKeyMaterial[0] = SBUtils.__Global.CloneArray(Value);
		}
		
		private void SetECPublicKey(byte[] Value)
		{
			this.FKeyMaterial[0] = SBUtils.__Global.CloneArray(Value);
		}
		
		/// <summary>
		/// Passes a cursor and the remaining byte count by ref to LoadPublicKeyFields; any positive
		/// count left after the call rejects the packet, and a null FBuffer starts with a count of
		/// 0.
		/// </summary>
		protected internal override void BodyLoaded()
		{
			var length = this.FBuffer == null? 0 : this.FBuffer.Length;
			int Index = 0;
			this.LoadPublicKeyFields(ref Index, ref length);
			if (length > 0) {
				throw new SBPGPExceptions.EElPGPException("Invalid PGP packet");
			}
		}
		
		protected internal override void BeforeSave()
		{
			this.SavePublicKeyFields();
		}
		
		/// <summary>
		/// Rebuilds FInternalBuffer from the fields, growing it with SetLength before each copy;
		/// slots are appended as they are, with no length or framing added here. For versions other
		/// than 2, 3 and 4 the buffer is left untouched.
		/// </summary>
		protected internal void SavePublicKeyFields()
		{
			uint Value;
			int Index;
			int Len;
			if (((this.FVersion == 3) || (this.FVersion == 2))) {
				SBUtils.__Global.SetLength(ref this.FInternalBuffer, 8);
				this.FInternalBuffer[(int)(0)] = (byte)(this.FVersion);
				// Example: Value 0x5F3E2A10 is written big-endian as 5F 3E 2A 10 in bytes 1-4.
				if ((this.FOrigTimestamp != 0)) {
					Value = this.FOrigTimestamp;
				} else {
					Value = SBPGPUtils.__Global.DateTimeToTimestamp(this.FTimestamp);
				}
				this.FInternalBuffer[(int)(1)] = (byte)(Value >> 24);
				this.FInternalBuffer[(int)(2)] = (byte)(((Value >> 16) & 255));
				this.FInternalBuffer[(int)(3)] = (byte)(((Value >> 8) & 255));
				this.FInternalBuffer[(int)(4)] = (byte)((Value & 255));
				// Expiry is two big-endian bytes; FExpires 300 gives 1 then 44.
				this.FInternalBuffer[(int)(5)] = (byte)(this.FExpires >> 8);
				this.FInternalBuffer[(int)(6)] = (byte)((this.FExpires & 255));
				this.FInternalBuffer[(int)(7)] = this.FPublicKeyAlgorithm;
				Index = 8;
				// Versions 2 and 3 write slots 0 and 1 only, whatever the algorithm byte says.
				Len = (this.FKeyMaterial[(int)(0)] == null)? 0 : this.FKeyMaterial[(int)(0)].Length;
				SBUtils.__Global.SetLength(ref this.FInternalBuffer, Index + Len);
				SBUtils.__Global.SBMove(this.FKeyMaterial[(int)(0)], 0, this.FInternalBuffer, Index, Len);
				Index += Len;
				Len = (this.FKeyMaterial[(int)(1)] == null)? 0 : this.FKeyMaterial[(int)(1)].Length;
				SBUtils.__Global.SetLength(ref this.FInternalBuffer, Index + Len);
				SBUtils.__Global.SBMove(this.FKeyMaterial[(int)(1)], 0, this.FInternalBuffer, Index, Len);
			} else if ((this.FVersion == 4)) {
				SBUtils.__Global.SetLength(ref this.FInternalBuffer, 6);
				this.FInternalBuffer[(int)(0)] = (byte)(this.FVersion);
				if ((this.FOrigTimestamp != 0)) {
					Value = this.FOrigTimestamp;
				} else {
					Value = SBPGPUtils.__Global.DateTimeToTimestamp(this.FTimestamp);
				}
				this.FInternalBuffer[(int)(1)] = (byte)(Value >> 24);
				this.FInternalBuffer[(int)(2)] = (byte)(((Value >> 16) & 255));
				this.FInternalBuffer[(int)(3)] = (byte)(((Value >> 8) & 255));
				this.FInternalBuffer[(int)(4)] = (byte)((Value & 255));
				this.FInternalBuffer[(int)(5)] = this.FPublicKeyAlgorithm;
				Index = 6;
				// The slots written match the accessor layouts: 1-3 write two slots (RSA), 17 four
				// (DSA), and 16 and 20 three (ElGamal). 18 and 19 write the curve OID plus slot 0;
				// any other value leaves only the six-byte header.
				switch (this.FPublicKeyAlgorithm) {
					case 1:
					case 2:
					case 3:
						Len = (this.FKeyMaterial[(int)(0)] == null)? 0 : this.FKeyMaterial[(int)(0)].Length;
						SBUtils.__Global.SetLength(ref this.FInternalBuffer, Index + Len);
						SBUtils.__Global.SBMove(this.FKeyMaterial[(int)(0)], 0, this.FInternalBuffer, Index, Len);
						Index += Len;
						Len = (this.FKeyMaterial[(int)(1)] == null)? 0 : this.FKeyMaterial[(int)(1)].Length;
						SBUtils.__Global.SetLength(ref this.FInternalBuffer, Index + Len);
						SBUtils.__Global.SBMove(this.FKeyMaterial[(int)(1)], 0, this.FInternalBuffer, Index, Len);
						break;
					case 17:
						Len = (this.FKeyMaterial[(int)(0)] == null)? 0 : this.FKeyMaterial[(int)(0)].Length;
						SBUtils.__Global.SetLength(ref this.FInternalBuffer, Index + Len);
						SBUtils.__Global.SBMove(this.FKeyMaterial[(int)(0)], 0, this.FInternalBuffer, Index, Len);
						Index += Len;
						Len = (this.FKeyMaterial[(int)(1)] == null)? 0 : this.FKeyMaterial[(int)(1)].Length;
						SBUtils.__Global.SetLength(ref this.FInternalBuffer, Index + Len);
						SBUtils.__Global.SBMove(this.FKeyMaterial[(int)(1)], 0, this.FInternalBuffer, Index, Len);
						Index += Len;
						Len = (this.FKeyMaterial[(int)(2)] == null)? 0 : this.FKeyMaterial[(int)(2)].Length;
						SBUtils.__Global.SetLength(ref this.FInternalBuffer, Index + Len);
						SBUtils.__Global.SBMove(this.FKeyMaterial[(int)(2)], 0, this.FInternalBuffer, Index, Len);
						Index += Len;
						Len = (this.FKeyMaterial[(int)(3)] == null)? 0 : this.FKeyMaterial[(int)(3)].Length;
						SBUtils.__Global.SetLength(ref this.FInternalBuffer, Index + Len);
						SBUtils.__Global.SBMove(this.FKeyMaterial[(int)(3)], 0, this.FInternalBuffer, Index, Len);
						break;
					case 18:
					case 19:
						// The OID length is stored in one byte ahead of the OID; an 8-byte OID
						// yields 9 bytes here, and an empty OID yields a single 0.
						Len = (this.FCurveOID == null)? 0 : this.FCurveOID.Length;
						SBUtils.__Global.SetLength(ref this.FInternalBuffer, Index + Len + 1);
						this.FInternalBuffer[(int)(Index)] = (byte)(Len);
						SBUtils.__Global.SBMove(this.FCurveOID, 0, this.FInternalBuffer, Index + 1, Len);
						Index += Len + 1;
						Len = (this.FKeyMaterial[(int)(0)] == null)? 0 : this.FKeyMaterial[(int)(0)].Length;
						SBUtils.__Global.SetLength(ref this.FInternalBuffer, Index + Len);
						SBUtils.__Global.SBMove(this.FKeyMaterial[(int)(0)], 0, this.FInternalBuffer, Index, Len);
						Index += Len;
						// Only algorithm 18 appends four more bytes: two constant bytes, then the
						// KDF hash and KEK symmetric algorithm ids.
						if ((this.FPublicKeyAlgorithm == 18)) {
							SBUtils.__Global.SetLength(ref this.FInternalBuffer, Index + 4);
							this.FInternalBuffer[(int)(Index)] = 3;
							this.FInternalBuffer[(int)(Index + 1)] = 1;
							this.FInternalBuffer[(int)(Index + 2)] = this.FKDFHashAlgorithm;
							this.FInternalBuffer[(int)(Index + 3)] = this.FKEKSymmetricAlgorithm;
						}
						break;
					case 16:
					case 20:
						Len = (this.FKeyMaterial[(int)(0)] == null)? 0 : this.FKeyMaterial[(int)(0)].Length;
						SBUtils.__Global.SetLength(ref this.FInternalBuffer, Index + Len);
						SBUtils.__Global.SBMove(this.FKeyMaterial[(int)(0)], 0, this.FInternalBuffer, Index, Len);
						Index += Len;
						Len = (this.FKeyMaterial[(int)(1)] == null)? 0 : this.FKeyMaterial[(int)(1)].Length;
						SBUtils.__Global.SetLength(ref this.FInternalBuffer, Index + Len);
						SBUtils.__Global.SBMove(this.FKeyMaterial[(int)(1)], 0, this.FInternalBuffer, Index, Len);
						Index += Len;
						Len = (this.FKeyMaterial[(int)(2)] == null)? 0 : this.FKeyMaterial[(int)(2)].Length;
						SBUtils.__Global.SetLength(ref this.FInternalBuffer, Index + Len);
						SBUtils.__Global.SBMove(this.FKeyMaterial[(int)(2)], 0, this.FInternalBuffer, Index, Len);
						break;
				}
			}
		}

		/// <summary>
		/// Accepts both packet types the constructors can set: primary 6 and subkey 14.
		/// </summary>
		protected internal override bool IsValidType(byte PacketType)
		{
			switch (PacketType) {
				case 6:
				case 14:
					return true;
				default:
					return false;
			}
		}
		
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public void SetKeyMaterial(int Index, byte[] Value)
		{
			// Index must be 0-5; other values throw IndexOutOfRangeException from the array
			// access.
			this.FKeyMaterial[(int)(Index)] = SBUtils.__Global.CloneArray(Value);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public byte[] GetKeyMaterial(int Index)
		{
			// Returns the stored array, not a copy, and null for a slot never set.
			return this.FKeyMaterial[(int)(Index)];
		}

		/// <summary>
		/// Starts as a primary key packet; the KDF and KEK defaults matter only when saving
		/// algorithm 18, and the curve OID starts as an empty array rather than null.
		/// </summary>
		public TElPGPPublicKeyEntity() : base()
		{
			FPacketType = 6; // PKT_PUBKEY
			FKDFHashAlgorithm = 8; // Sha256
			FKEKSymmetricAlgorithm = 7; // Aes128
			FCurveOID = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Subkey selects packet type 14 instead of 6; the other defaults match the parameterless
		/// constructor.
		/// </summary>
		public TElPGPPublicKeyEntity(bool Subkey) : base()
		{
			if (Subkey) {
				FPacketType = 14; // PKT_PUBSUBKEY
			} else {
				FPacketType = 6; // PKT_PUBKEY
			}
			FKDFHashAlgorithm = 8; // Sha256
			FKEKSymmetricAlgorithm = 7; // Aes128
			FCurveOID = SBUtils.__Global.EmptyArray();
		}
		
		public override void Destroy()
		{
			// Each slot goes through ReleaseArray before base teardown; a null table gives a bound
			// of -1, so the loop is skipped.
			for (int i = 0, stop = (this.FKeyMaterial == null? 0 : this.FKeyMaterial.Length) - 1; i <= stop; i++) {
				SBUtils.__Global.ReleaseArray(ref this.FKeyMaterial[(int)(i)]);
			}
			base.Destroy();
		}

		public override void Assign(object Source)
		{
			// base.Assign runs before the type check, so for a wrong source the base fields are
			// already overwritten when the exception is thrown.
			base.Assign(Source);
			if (!(Source is TElPGPPublicKeyEntity)) {
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}
			// The six slots, the curve OID and FBuffer go through CloneArray; the scalar fields
			// are copied directly.
			for (int i = 0; i <= 5; i++) {
				FKeyMaterial[(int)(i)] = SBUtils.__Global.CloneArray((Source as TElPGPPublicKeyEntity).FKeyMaterial[(int)(i)]);
			}
			FVersion = (Source as TElPGPPublicKeyEntity).FVersion;
			FExpires = (Source as TElPGPPublicKeyEntity).FExpires;
			FPublicKeyAlgorithm = (Source as TElPGPPublicKeyEntity).FPublicKeyAlgorithm;
			FTimestamp = (Source as TElPGPPublicKeyEntity).FTimestamp;
			FOrigTimestamp = (Source as TElPGPPublicKeyEntity).FOrigTimestamp;

			FCurveOID = SBUtils.__Global.CloneArray((Source as TElPGPPublicKeyEntity).FCurveOID);
			FKDFHashAlgorithm = (Source as TElPGPPublicKeyEntity).KDFHashAlgorithm;
			FKEKSymmetricAlgorithm = (Source as TElPGPPublicKeyEntity).KEKSymmetricAlgorithm;
			
			FBuffer = SBUtils.__Global.CloneArray((Source as TElPGPPublicKeyEntity).FBuffer);
		}
		
		public override void AssignTo(object Dest)
		{
			// Delegates to Dest.Assign, so the copy rules are exactly those of Assign.
			if (!(Dest is TElPGPPublicKeyEntity)) {
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}
			(Dest as TElPGPPublicKeyEntity).Assign(this);
		}

		/// <summary>
		/// Source must pass Assign's TElPGPPublicKeyEntity check, or it throws before the packet
		/// type is examined. Secret type 5 then maps to 6 and 7 to 14; any other type throws after
		/// all fields have already been copied.
		/// </summary>
		public void AssignFromSecret(TElPGPSecretKeyEntity Source)
		{
			this.Assign(Source);
			if (Source.FPacketType == 5) {
				this.FPacketType = 6;
			} else if (Source.FPacketType == 7) {
				this.FPacketType = 14;
			} else {
				throw new SBPGPExceptions.EElPGPInvalidPacketTypeException("Invalid PGP packet type");
			}
		}
		
		public DateTime Timestamp {
			get {
				return this.FTimestamp;
			}
			set {
				FTimestamp = value;
			}
		}
		
		public int Expires {
			get {
				return this.FExpires;
			}
			set {
				FExpires = value;
			}
		}
		
		public byte PublicKeyAlgorithm {
			get {
				return this.FPublicKeyAlgorithm;
			}
			set {
				FPublicKeyAlgorithm = value;
			}
		}
		
		/// <summary>
		/// IndexerName exposes the indexer under the name KeyMaterial instead of Item; it forwards
		/// to GetKeyMaterial and SetKeyMaterial with the same 0-5 range.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerNameAttribute("KeyMaterial")]
		public byte[] this[int Index] {
			get { return GetKeyMaterial(Index); }
			set { SetKeyMaterial(Index,  value); }
		}

		public int Version {
			get {
				return this.FVersion;
			}
			set {
				FVersion = value;
			}
		}

		/// <summary>
		/// Unlike the key material setters, this setter stores the given array without CloneArray.
		/// </summary>
		public byte[] CurveOID {
			get {
				return this.FCurveOID;
			}
			set {
				FCurveOID = value;
			}
		}
		
		public byte KDFHashAlgorithm {
			get {
				return this.FKDFHashAlgorithm;
			}
			set {
				FKDFHashAlgorithm = value;
			}
		}
		
		public byte KEKSymmetricAlgorithm {
			get {
				return this.FKEKSymmetricAlgorithm;
			}
			set {
				FKEKSymmetricAlgorithm = value;
			}
		}
		
		/// <summary>
		/// These named properties alias table slots: setting RSAPublicModulus also changes
		/// DSAPublicPrime, ElGamalPrime and ECPublicKey, which read slot 0.
		/// </summary>
		public byte[] RSAPublicModulus {
			get {
				return this.GetRSAPublicModulus();
			}
			set {
				SetRSAPublicModulus(value);
			}
		}
		
		public byte[] RSAPublicExponent {
			get {
				return this.GetRSAPublicExponent();
			}
			set {
				SetRSAPublicExponent(value);
			}
		}
		
		public byte[] DSAPublicPrime {
			get {
				return this.GetDSAPublicPrime();
			}
			set {
				SetDSAPublicPrime(value);
			}
		}
		
		public byte[] DSAPublicGroupOrder {
			get {
				return this.GetDSAPublicGroupOrder();
			}
			set {
				SetDSAPublicGroupOrder(value);
			}
		}
		
		public byte[] DSAPublicGroupGenerator {
			get {
				return this.GetDSAPublicGroupGenerator();
			}
			set {
				SetDSAPublicGroupGenerator(value);
			}
		}
		
		public byte[] DSAPublicKeyValue {
			get {
				return this.GetDSAPublicKeyValue();
			}
			set {
				SetDSAPublicKeyValue(value);
			}
		}
		
		public byte[] ElGamalPrime {
			get {
				return this.GetElGamalPrime();
			}
			set {
				SetElGamalPrime(value);
			}
		}
		
		public byte[] ElGamalGroupGenerator {
			get {
				return this.GetElGamalGroupGenerator();
			}
			set {
				SetElGamalGroupGenerator(value);
			}
		}
		
		public byte[] ElGamalPublicKeyValue {
			get {
				return this.GetElGamalPublicKeyValue();
			}
			set {
				SetElGamalPublicKeyValue(value);
			}
		}

		public byte[] ECPublicKey {
			get {
				return this.GetECPublicKey();
			}
			set {
				SetECPublicKey(value);
			}
		}
	}
	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public partial class TElPGPStreamingEntity : TElPGPEntity {
		/// <summary>
		/// Reset to false before body chunks are saved, both in SaveUndeterminedPart and in
		/// asynchronous Save.
		/// </summary>
		protected internal bool FHeaderWritten;
		/// <summary>
		/// False until LoadHeader returns true; until then incoming chunks accumulate in FBuffer.
		/// </summary>
		protected internal bool FHeaderLoaded;
		protected internal bool FWriteFixedLength;
		protected internal TNotifyEvent FOnHeaderProcessed;
		protected internal TSBPGPTemporaryStreamEvent FOnTemporaryStream;
		/// <summary>
		/// Scratch stream prepared by CreateTemporaryStream; FFreeTempStream records whether
		/// Destroy frees it.
		/// </summary>
		protected internal System.IO.Stream FTempStream;
		protected internal bool FFreeTempStream;
		
		/// <summary>
		/// Resets the header state so a reused entity parses the header again on the next load.
		/// </summary>
		protected internal override void BeforeLoad()
		{
			FHeaderLoaded = false;
		}
		
		/// <summary>
		/// Hook that writes the header before the body; it is empty here, so a plain streaming
		/// entity has none.
		/// </summary>
		protected internal virtual void SaveDeterminedPart()
		{
		}
		
		/// <summary>
		/// Pulls body data from OnRead in chunks of up to 65536 bytes and passes each, trimmed to
		/// the reported Count, to SaveBodyChunk until the handler reports the last chunk. LastChunk
		/// starts true on each pass, so with no OnRead handler exactly one empty final chunk is
		/// saved.
		/// </summary>
		protected internal void SaveUndeterminedPart()
		{
			byte[] Buffer = default(byte[]);
			bool LastChunk;
			try {
				FHeaderWritten = false;
				do {
					SBUtils.__Global.SetLength(ref Buffer, 65536);
					var Count = 0;
					LastChunk = true;
					
					if (FOnRead != null) {
						FOnRead(this, FReadUserData, ref Buffer, 65536, ref Count, ref LastChunk);
					}
					SBUtils.__Global.SetLength(ref Buffer, Count);
					SaveBodyChunk(Buffer, LastChunk);
				} while (!LastChunk);
			} finally {
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
		}
		
		/// <summary>
		/// Writes go to FStream only while saving to a stream, otherwise to OnWrite; with neither,
		/// the data goes nowhere.
		/// </summary>
		protected internal void DoWrite(object UserData, byte[] Buffer, int Index, int Size)
		{
			if (FSavingToStream && FStream != null) {
				FStream.Write(Buffer, Index, Size);
			} else if (FOnWrite != null) {
				FOnWrite(this, UserData, Buffer, Index, Size);
			}
		}
		
		/// <summary>
		/// Before the header is loaded, each chunk is appended to FBuffer and LoadHeader retries on
		/// the whole accumulation; afterwards chunks go straight to DoWrite. Example: an override
		/// needing 10 bytes sees 4, then 12 bytes for chunks of 4 and 8.
		/// </summary>
		protected internal override void LoadBodyChunk(byte[] Buffer, bool ALastChunk = false)
		{
			if (!FHeaderLoaded) {
				var OldLength = FBuffer == null? 0 : FBuffer.Length;
				SBUtils.__Global.SetLength(ref FBuffer, OldLength + (Buffer == null? 0 : Buffer.Length));
				SBUtils.__Global.SBMove((Buffer), 0, FBuffer, OldLength, Buffer == null? 0 : Buffer.Length);
				FHeaderLoaded = LoadHeader();
			} else {
				DoWrite(FWriteUserData, Buffer, 0, Buffer == null? 0 : Buffer.Length);
			}
		}
		
		/// <summary>
		/// The base version treats the header as empty: it passes everything buffered so far to
		/// DoWrite, empties FBuffer and reports success, so the first chunk completes it.
		/// </summary>
		protected internal virtual bool LoadHeader()
		{
			var Result = true;
			
			DoWrite(FWriteUserData, FBuffer, 0, FBuffer == null? 0 : FBuffer.Length);
			SBUtils.__Global.SetLength(ref FBuffer, 0);
			return Result;
		}
		
		/// <summary>
		/// Lets the OnTemporaryStream handler supply a stream and its ownership flag; if none is
		/// supplied, a MemoryStream is created and owned. Either way the stream is truncated to
		/// zero length and rewound, so a supplied stream with content starts empty.
		/// </summary>
		protected internal void CreateTemporaryStream()
		{
			if (FOnTemporaryStream != null) {
				FOnTemporaryStream(this, ref FTempStream, ref FFreeTempStream);
			}
			if (FTempStream == null) {
				FTempStream = new System.IO.MemoryStream();
				FFreeTempStream = true;
			}
			FTempStream.Position = 0;
			FTempStream.SetLength(0);
			FTempStream.Position = 0;
		}

		public TElPGPStreamingEntity() : base()
		{
			FAsyncMode = false;
			FWriteFixedLength = false;
			FTempStream = null;
		}
		
		public override void Destroy()
		{
			// Only an owned stream is freed; a handler-supplied stream with FFreeTempStream false
			// is left alone.
			if (FTempStream != null && FFreeTempStream) {
				object __Object = FTempStream;
				SBUtils.__Global.FreeAndNil(ref __Object);
				FTempStream = (System.IO.Stream)(__Object);
			}
			base.Destroy();
		}
		
		/// <summary>
		/// Outside loading, each call moves one chunk of up to 65536 bytes from DoRead to
		/// SaveBodyChunk. When Done is reported, the state becomes lsFinished and OnFinish fires;
		/// later calls do nothing. While loading, the call goes to the base handling.
		/// </summary>
		public override void DataAvailable()
		{
			byte[] Buffer = null;
			int Size = 0;
			bool Done = false;
			
			if (FLoading) {
				base.DataAvailable();
			} else if (FLoadState != TSBPGPLoadState.lsFinished) {
				SBUtils.__Global.SetLength(ref Buffer, 65536);
				try {
					DoRead(ref Buffer, 65536, ref Size, ref Done);
					SBUtils.__Global.SetLength(ref Buffer, Size);
					SaveBodyChunk(Buffer, Done);
				} finally {
					SBUtils.__Global.ReleaseArray(ref Buffer);
				}
				
				if (Done) {
					FLoadState = TSBPGPLoadState.lsFinished;
					if (FOnFinish != null) {
						FOnFinish(this);
					}
				}
			}
		}
		
		public override void LoadFromStream(Stream Stream)
		{
		}
		
		/// <summary>
		/// Sends output to the given stream and writes the header and then the whole body
		/// synchronously, regardless of FAsyncMode.
		/// </summary>
		public override void SaveToStream(System.IO.Stream Stream)
		{
			FStream = Stream;
			FSavingToStream = true;
			SaveDeterminedPart();
			SaveUndeterminedPart();
		}
		
		/// <summary>
		/// Routes output to OnWrite with the given user data and sets the saving state. Synchronous
		/// mode writes the whole body here; async mode writes only the header and leaves the body
		/// to repeated DataAvailable calls.
		/// </summary>
		public override void Save(object AReadUserData, object AWriteUserData)
		{
			FSavingToStream = false;
			FReadUserData = AReadUserData;
			FWriteUserData = AWriteUserData;
			
			FLoading = false;
			FLoadState = TSBPGPLoadState.lsChunk;
			
			SaveDeterminedPart();
			if (!FAsyncMode) {
				SaveUndeterminedPart();
			} else {
				FHeaderWritten = false;
			}
		}
		
		public bool WriteFixedLength {
			get {
				return this.FWriteFixedLength;
			}
			set {
				FWriteFixedLength = value;
			}
		}
		
		/// <summary>
		/// Custom accessors combine and remove delegates on the backing field.
		/// </summary>
		public event TNotifyEvent OnHeaderProcessed {
			add {
				FOnHeaderProcessed = Delegate.Combine(FOnHeaderProcessed, value) as TNotifyEvent;
			}
			remove {
				FOnHeaderProcessed = Delegate.Remove(FOnHeaderProcessed, value) as TNotifyEvent;
			}
		}
		
		public event TSBPGPTemporaryStreamEvent OnTemporaryStream {
			add {
				FOnTemporaryStream = Delegate.Combine(FOnTemporaryStream, value) as TSBPGPTemporaryStreamEvent;
			}
			remove {
				FOnTemporaryStream = Delegate.Remove(FOnTemporaryStream, value) as TSBPGPTemporaryStreamEvent;
			}
		}
	}
	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public class TElPGPLiteral : TElPGPStreamingEntity {
		protected internal string FFilename;
		protected internal System.DateTime FTimestamp;
		protected internal bool FTextMode;
		
		/// <summary>
		/// Only packet type 11 is accepted.
		/// </summary>
		protected internal override bool IsValidType(byte PacketType)
		{
			return (PacketType == 11); // PKT_LITERAL
		}
		
		/// <summary>
		/// Builds the header in FBuffer without writing it: a mode byte from FTextMode, the name
		/// length in one byte, the UTF-8 name and a 4-byte big-endian timestamp. Example: Filename
		/// "a.txt" gives NameLength 5, an 11-byte buffer and the timestamp at offsets 7-10.
		/// </summary>
		protected internal override void SaveDeterminedPart()
		{
			byte[] Name = default(byte[]);
			try {
				Name = SBStrUtils.__Global.StrToUTF8(FFilename);
				var NameLength = (byte)(Name == null? 0 : Name.Length);
				SBUtils.__Global.SetLength(ref FBuffer, 6 + NameLength);
				if (FTextMode) {
					FBuffer[(int)(0)] = 116;
				} else {
					FBuffer[(int)(0)] = 98;
				}
				FBuffer[(int)(1)] = NameLength;
				SBUtils.__Global.SBMove(Name, 0, FBuffer, 2, NameLength);
				
				var TimestampValue = SBPGPUtils.__Global.DateTimeToTimestamp(FTimestamp);
				FBuffer[(int)(2 + NameLength)] = (byte)(TimestampValue >> 24);
				FBuffer[(int)(3 + NameLength)] = (byte)(((TimestampValue >> 16) & 255));
				FBuffer[(int)(4 + NameLength)] = (byte)(((TimestampValue >> 8) & 255));
				FBuffer[(int)(5 + NameLength)] = (byte)((TimestampValue & 255));
			} finally {
				SBUtils.__Global.ReleaseArray(ref Name);
			}
		}
		
		/// <summary>
		/// Empty override, so no fields are parsed from a loaded literal body here.
		/// </summary>
		protected internal override void BodyLoaded()
		{
		}

		public TElPGPLiteral() : base()
		{
			FPacketType = 11; // PKT_LITERAL
			FTextMode = false;
		}

		/// <summary>
		/// Releases the filename string before base teardown.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FFilename);
			base.Destroy();
		}

		public override void Assign(object Source)
		{
			// As in the key entity, base.Assign runs before the type check, so a failing source
			// has already altered the base fields.
			base.Assign(Source);
			if (!(Source is TElPGPLiteral)) {
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}
			
			FFilename = (Source as TElPGPLiteral).FFilename;
			FTextMode = (Source as TElPGPLiteral).FTextMode;
		}
		
		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPLiteral)) {
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}
			(Dest as TElPGPLiteral).Assign(this);
		}
		
		public string Filename {
			get {
				return this.FFilename;
			}
			set {
				FFilename = value;
			}
		}
		
		public DateTime Timestamp {
			get {
				return this.FTimestamp;
			}
			set {
				FTimestamp = value;
			}
		}
		
		public bool TextMode {
			get {
				return this.FTextMode;
			}
			set {
				FTextMode = value;
			}
		}
	}

}

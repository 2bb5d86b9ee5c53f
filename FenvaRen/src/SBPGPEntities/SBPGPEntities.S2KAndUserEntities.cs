/*
 * Parses, writes and applies OpenPGP string-to-key specifiers, and models user ID and user
 * attribute packets. TElPGPS2K reads a type byte plus type-specific fields in Load, writes the
 * same layout back in Save, and derives a symmetric key from a passphrase in GetSymmetricKey by
 * hashing through the SBPGPMD helpers. TElPGPUserIDEntity maps between packet body bytes and a
 * UTF-8 name through the BodyLoaded and BeforeSave hooks of its base entity. TElPGPUserAttrEntity
 * holds subpacket objects and, before a save, frames each one with a length header and type byte;
 * image subpackets supply a 16-byte header followed by image data. Copying between instances goes
 * through Assign or AssignTo, which throw EElPGPInvalidTypeCastException on a mismatched type.
 */
using System;
using System.Collections;
using System.Security;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBPublicKeyCrypto;
using SBRSA;
using SBDSA;
using SBX509;
using SBPGPExceptions;
using static SBUtils.__Global;

namespace SBPGPEntities
{
	/// <summary>
	/// A helper class for string-2-key conversion.
	/// </summary>
	[ComVisible(true)]
	
    public class TElPGPS2K :  SBUtils.TSBDisposableBase
	{
		
		// TSBDisposableBase
		
        protected internal int FHashAlgorithm;
		/// <summary>
		/// Parse and Assign copy exactly 8 bytes into this existing array in place, so it must hold
		/// at least 8 bytes.
		/// </summary>
		protected internal byte[] FSalt;
		/// <summary>
		/// Coded iteration byte used only by type 3; GetSymmetricKey decodes it into a byte count.
		/// </summary>
		protected internal byte FCount;
		/// <summary>
		/// Specifier type: 0 simple, 1 salted, 3 iterated. Load sets it only after Parse succeeds.
		/// </summary>
		protected internal byte FType;
		/// <summary>
		/// Reads the fields that follow the type byte, starting at Offset, and returns how many
		/// bytes it consumed. It sets hash, salt and count but never FType. Each branch checks the
		/// remaining length first and throws on short input.
		/// </summary>
		protected internal virtual int Parse(byte[] Buffer, int Offset, byte S2KType)
		{
			int PLen, Index, Result = 0;
			
			Index = Offset;
			// A null buffer counts as length 0, so the length checks below throw instead of
			// dereferencing it.
			PLen = (int)((Buffer != null ? Buffer.Length : 0) - Offset);
            switch(S2KType)
			{
				case 0:
					if (PLen < 1)
					{
						throw new EElPGPInvalidPacketException("Invalid PGP packet");
					}
					
					FHashAlgorithm = Buffer[Index];
					Index ++;
					
					break;
				case 1:
					if (PLen < 9)
					{
						throw new EElPGPInvalidPacketException("Invalid PGP packet");
					}
					
					FHashAlgorithm = Buffer[Index];
					// Salted layout: hash byte at Index, salt at Index+1 through Index+8, so 9
					// bytes are consumed.
					SBMove(Buffer, Index + 1, FSalt, 0, 8);
					Index = Index + 9;
					
					break;
				case 3:
					if (PLen < 10)
					{
						throw new EElPGPInvalidPacketException("Invalid PGP packet");
					}
					
					FHashAlgorithm = Buffer[Index];
					SBMove(Buffer, Index + 1, FSalt, 0, 8);
					// The count byte follows the salt, giving 10 bytes consumed for the iterated
					// type.
					FCount = Buffer[Index + 9];
					Index = Index + 10;
					
					break;
				
				default:
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
			}
			Result = (int)(Index - Offset);
			return Result;
		}
		
		/// <summary>
		/// Produces the Load layout including the leading type byte: 2, 10 or 11 bytes for types 0,
		/// 1 and 3. An unknown FType yields an empty array rather than an exception.
		/// </summary>
		protected internal virtual byte[] Write()
		{
			byte[] Result = null;
			switch(FType)
			{
				case 0:
					SetLength(ref Result, 2);
					Result[0] = 0;
					Result[1] = (byte) FHashAlgorithm;
					break;
				case 1:
					SetLength(ref Result, 10);
					Result[0] = 1;
					Result[1] = (byte) FHashAlgorithm;
					SBMove(FSalt, 0, Result, 2, 8);
					break;
				case 3:
					SetLength(ref Result, 11);
					Result[0] = 3;
					Result[1] = (byte) FHashAlgorithm;
					SBMove(FSalt, 0, Result, 2, 8);
					Result[10] = FCount;
					break;
				
				default:
					SetLength(ref Result, 0);
					break;
			}
			return Result;
		}
		
		protected internal void SetSalt(byte[] value)
		{
			FSalt = CloneArray(value);
		}
		
		/// <summary>
		/// Defaults to hash identifier 2 with the simple type and an 8-byte salt buffer.
		/// </summary>
		public TElPGPS2K():
			base()
		{
			FHashAlgorithm = 2; // SHA-1
			FType = 0; // Simple
			SetLength(ref FSalt, 8);
		}
		
		public override void Destroy()
		{
			ReleaseArray(ref FSalt);
			base.Destroy();
		}
		
		/// <summary>
		/// Copies all four fields. The salt is copied into this object's existing 8-byte array
		/// rather than replacing the array.
		/// </summary>
		public virtual void Assign(object Source)
		{
			if (!(Source is TElPGPS2K))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			
			FHashAlgorithm = (Source as TElPGPS2K).FHashAlgorithm;
			FCount = (Source as TElPGPS2K).FCount;
			SBMove((Source as TElPGPS2K).FSalt, 0, FSalt, 0, 8);
			FType = (Source as TElPGPS2K).FType;
		}
		
		public virtual void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPS2K))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			(Dest as TElPGPS2K).Assign(this);
		}
		
		// Returns number of forward bytes used
		//
		// Formats
		// 0 - Simple S2K
		// ----
		// 1 - Hash Algorithm
		//
		// 1 - Salted S2K
		// ----
		// 1 - Salted S2K
		// 1 - Hash Algorithm
		// 8 - Salt
		//
		// 3 - Iterated S2K
		// ----
		// 3 - Iterated S2K
		// 1 - Hash Algorithm
		// 8 - Salt
		// 1 - Count
		
		public int Load(byte[] Buffer, int Offset)
		{
			int Result;
			int PLen;
			int Index;
			byte N;
			
			// Returns the total bytes read, including the type byte; an iterated specifier returns
			// 1 + 10 = 11.
			Index = Offset;
			PLen = (int)((Buffer != null ? Buffer.Length : 0) - Offset);
			if (PLen < 1)
			{
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			}
			N = Buffer[Index];
			Index ++;
			// Type 2 is rejected here before Parse is called; any other unknown type is rejected
			// inside Parse.
			if (N != 2)
			{
				Result = Parse(Buffer, Index, N);
			}
			else
			{
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			}
			
			// Set only after Parse returns, so a throwing Parse leaves the previous type, although
			// hash and salt may already have been overwritten.
			FType = N;
			Index = Index + Result;
			Result = (int)(Index - Offset);
			return Result;
		}
		
		// byte array containing packet body
		//
		// Formats
		// 0 - Simple S2K
		// ----
		// 1 - Hash Algorithm
		//
		// 1 - Salted S2K
		// ----
		// 1 - Salted S2K
		// 1 - Hash Algorithm
		// 8 - Salt
		//
		// 3 - Iterated S2K
		// ----
		// 3 - Iterated S2K
		// 1 - Hash Algorithm
		// 8 - Salt
		// 1 - Count
		
		public byte[] Save()
		{
			return Write();
		}
		
		/// <summary>
		/// Builds Needed bytes by concatenating digests from several hashing passes. Pass Ctr
		/// hashes Ctr zero bytes before the data, so each pass yields a different digest. The last
		/// pass copies only what is still missing.
		/// </summary>
		public virtual byte[] GetSymmetricKey(string Passphrase, int Needed)
		{
			byte[] Result = null;
			byte[] Digest = null;
			byte[] EncodedPassword = null;
			byte[] HashBuffer = null;
			SBHashFunction.TElHashFunction HashObject;
			int DigestSize;
			int PassSize;
			int I;
			int Ctr;
			int RetrySize;
			try {
				HashObject = null;
				SetLength(ref Digest, 0);
				SetLength(ref Result, Needed);
				DigestSize = SBPGPMD.__Global.MDGetDigestSize(FHashAlgorithm);
				// Pass count is Needed divided by the digest size, rounded up: Needed 32 with a
				// 20-byte digest gives (31 / 20) + 1 = 2 passes.
				I = (int)((Needed - 1) / DigestSize + 1);
				EncodedPassword = SBPGPUtils.__Global.EncodePassword(Passphrase);
				PassSize = (int)(EncodedPassword != null ? EncodedPassword.Length : 0);
				// Room for the longest zero prefix (I - 1 bytes), 8 salt bytes and the passphrase.
				SetLength(ref HashBuffer, PassSize + I - 1 + 8);
				
				switch(FType)
				{
					case 0:
						for (Ctr = 0; Ctr < I; Ctr++)
						{
							// Zero prefix for this pass. Later passes use longer prefixes, so
							// bytes left over from earlier passes are overwritten.
							for (RetrySize = 0; RetrySize < Ctr - 0; RetrySize++)  HashBuffer[RetrySize] = 0;
							
							if (PassSize > 0)
							{
								SBMove(EncodedPassword, 0, HashBuffer, Ctr, PassSize);
							}
							
							// Simple type: Ctr zero bytes followed by the passphrase.
							Digest = SBPGPMD.__Global.MDHash(FHashAlgorithm, HashBuffer, PassSize + Ctr);
							
							if ( ((Ctr+1) * DigestSize) <= Needed )
							{
								SBMove(Digest, 0, Result, Ctr * DigestSize, DigestSize);
							}
							else
							{
								// Reached only on a partial final pass. With Needed 32 and 20-byte
								// digests, pass 1 copies 32 % 20 = 12 bytes at offset 20. When
								// Needed is an exact multiple, every pass takes the branch above.
								SBMove(Digest, 0, Result, Ctr * DigestSize, (Needed % DigestSize));
							}
						}
						
						break;
					case 1:
						for (Ctr = 0; Ctr < I; Ctr++)
						{
							for (RetrySize = 0; RetrySize < Ctr - 0; RetrySize++)  HashBuffer[RetrySize] = 0;
							
							// Salted type: zero prefix, then salt, then passphrase.
							SBMove(FSalt, 0, HashBuffer, Ctr, 8);
							if (PassSize > 0)
							{
								SBMove(EncodedPassword, 0, HashBuffer, Ctr + 8, PassSize);
							}
							
							Digest = SBPGPMD.__Global.MDHash(FHashAlgorithm, HashBuffer, PassSize + 8 + Ctr);
							
							if ( ((Ctr+1) * DigestSize) <= Needed )
							{
								SBMove(Digest, 0, Result, Ctr * DigestSize, DigestSize);
							}
							else
							{
								SBMove(Digest, 0, Result, Ctr * DigestSize, (int)(Needed % DigestSize));
							}
						}
						
						break;
					case 3:
						for (Ctr = 0; Ctr < I; Ctr++)
						{
							for (RetrySize = 0; RetrySize < Ctr - 0; RetrySize++)  HashBuffer[RetrySize] = 0;
							
							// Iterated type uses a fresh streaming hash each pass. The zero prefix
							// is fed first, because the salt and passphrase are then written over
							// the start of the same buffer.
							SBPGPMD.__Global.MDInitialize(ref HashObject, FHashAlgorithm);
							if (Ctr > 0)
							{
								HashObject.Update(HashBuffer, 0, Ctr);
							}
							
							SBMove(FSalt, 0, HashBuffer, 0, 8);
							if (PassSize > 0)
							{
								SBMove(EncodedPassword, 0, HashBuffer, 8, PassSize);
							}
							
							// Decoded byte count is (16 + low nibble) shifted left by (high nibble
							// + 6). Count 0x60 gives 16 << 12 = 65536 bytes, and the minimum is 16
							// << 6 = 1024.
							RetrySize = (int)((16 + (FCount & 15)) << ((FCount >> 4) + 6));
							// Hashes whole salt+passphrase units while more than one unit remains,
							// then the rest below. With an 8-byte passphrase (16-byte unit) and
							// 65536 bytes, the loop runs 4095 times and the final update hashes
							// the last 16 bytes.
							while (RetrySize > PassSize + 8)
							{
								HashObject.Update(HashBuffer, 0, PassSize + 8);
								RetrySize = (int)((long)RetrySize - (PassSize + 8));
							}
							
							if (RetrySize > 0)
							{
								HashObject.Update(HashBuffer, 0, RetrySize);
							}
							
							Digest = SBPGPMD.__Global.MDFinalize(ref HashObject);
							
							if ( ((Ctr+1) * DigestSize) <= Needed )
							{
								SBMove(Digest, 0, Result, Ctr * DigestSize, DigestSize);
							}
							else
							{
								SBMove(Digest, 0, Result, Ctr * DigestSize, (int)(Needed % DigestSize));
							}
						}
						
						break;
					default:
						// Both cases throw EElPGPInvalidS2KException; types 100–110 only get a
						// different message.
						if (FType >= 100 && FType <= 110)
						{
							throw new EElPGPInvalidS2KException("Unsupported S2K type");
						}
						
						throw new EElPGPInvalidS2KException("Invalid S2K type");
				}
				
				// Overwrites the final digest with zeros before the finally block releases the
				// buffers.
				for (RetrySize = 0; RetrySize < (Digest != null ? Digest.Length : 0); RetrySize++)
				{
					Digest[RetrySize] = 0;
				}
				
			} finally
			{
				ReleaseArrays(ref Digest, ref HashBuffer);
				ReleaseArray(ref EncodedPassword);
			}
			return Result;
		}
		
		/// <summary>
		/// Not validated on set. An invalid type surfaces later, as an exception in GetSymmetricKey
		/// or an empty array from Save.
		/// </summary>
		public byte S2KType
		{
			get
			{
				return FType;
			}
			set
			{
				FType = value;
			}
		}
		
		public byte[] Salt
		{
			get
			{
				return FSalt;
			}
			set
			{
				SetSalt(value);
			}
		}
		
		/// <summary>
		/// The coded byte, not an iteration count; see the decoding in GetSymmetricKey.
		/// </summary>
		public byte Count
		{
			get
			{
				return FCount;
			}
			set
			{
				FCount = value;
			}
		}
		
		/// <summary>
		/// Algorithm identifier passed to the SBPGPMD digest helpers; it also decides the digest
		/// size used to split the key.
		/// </summary>
		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}
		
	}
	
	/// <summary>
	/// A class encapsulating PGP user id
	/// </summary>
	
	[ComVisible(true)]
	
    public class TElPGPUserIDEntity :  TElPGPEntity
	{
		
		// TElPGPEntity
		
		protected internal string FName;
        /// <summary>
        /// Decodes the loaded packet body as UTF-8; a null or empty body gives an empty name.
        /// </summary>
        protected internal override void BodyLoaded()
		{
            if ((FBuffer != null ? FBuffer.Length : 0) > 0)
			{
				FName = SBStrUtils.__Global.UTF8ToStr(FBuffer);
			}
			else
			{
				FName = "";
			}
		}
		
		/// <summary>
		/// Accepts only packet type 13.
		/// </summary>
		protected internal override bool IsValidType(byte PacketType)
		{
            if (PacketType == 13)
				return true;
            else
                return false;
		}
		/// <summary>
		/// Inverse of BodyLoaded: the current name is re-encoded as UTF-8 into FInternalBuffer.
		/// </summary>
		protected internal override void BeforeSave()
		{
			FInternalBuffer = SBStrUtils.__Global.StrToUTF8(FName);
		}
		
		public TElPGPUserIDEntity():
			base()
		{
			FPacketType = 13; // user ID packet
		}
		
		public override void Destroy()
		{
			ReleaseString(ref FName);
			base.Destroy();
		}
		
		public override void Assign(object Source)
		{
			// The base copy runs before the type check, so base fields may already be copied when
			// this throws.
			base.Assign(Source);
			if (!(Source is TElPGPUserIDEntity))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			
			FName = (Source as TElPGPUserIDEntity).FName;
		}
		
		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPUserIDEntity))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			(Dest as TElPGPUserIDEntity).Assign(this);
		}
		
		public string Name
		{
			get
			{
				return FName;
			}
			set
			{
				FName = value;
			}
		}
		
	}
	
	/// <summary>
	/// PGP User Attribute subpacket
	/// </summary>
	
	[ComVisible(true)]
	
    public class TElPGPUserAttrSubpacket : TSBDisposableBase
	{
		
		// TSBDisposableBase
		
		protected internal byte FSubpacketType;
		/// <summary>
		/// Caps which length form BeforeSave may pick: below 2 allows the one-byte form, below 4
		/// the two-byte form, and anything else forces the five-byte form.
		/// </summary>
		protected internal byte FLengthType;
		protected internal virtual void LoadFromBuffer(byte[] Buffer, int Size)
		{
		}
		/// <summary>
		/// Size-query protocol used by TElPGPUserAttrEntity.BeforeSave; the base reports an empty
		/// body.
		/// </summary>
		protected internal virtual void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			Size = 0;
		}
		
		public TElPGPUserAttrSubpacket()
		{
			FSubpacketType = (byte) 0;
			FLengthType = (byte) 0;
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		public virtual void Assign(object Source)
		{
			if (!(Source is TElPGPUserAttrSubpacket))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			FSubpacketType = (Source as TElPGPUserAttrSubpacket).FSubpacketType;
			FLengthType = (Source as TElPGPUserAttrSubpacket).FLengthType;
		}
		
		public virtual void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPUserAttrSubpacket))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			(Dest as TElPGPUserAttrSubpacket).Assign(this);
		}
		
		/// <summary>
		/// The base always reports inequality; only overrides can report a match.
		/// </summary>
		public virtual bool Compare(TElPGPUserAttrSubpacket Source)
		{
			bool result = false;
			return result;
		}
		public byte SubpacketType
		{
			get
			{
				return FSubpacketType;
			}
			set
			{
				FSubpacketType = value;
			}
		}
	}
	
	/// <summary>
	/// Image subpacket
	/// </summary>
	
	[ComVisible(true)]
	
    public class TElPGPUserAttrImageSubpacket : TElPGPUserAttrSubpacket
	{
		
		// TElPGPUserAttrSubpacket
		
		protected internal byte FHeaderVersion;
		protected internal byte[] FHeaderBytes;
		protected internal byte FImageFormat;
		protected internal byte[] FImageData;
		/// <summary>
		/// Two-call protocol: if Buffer is null or Size is too small, only the required Size is
		/// reported and nothing is written. Only header version 1 is handled; for any other version
		/// neither Buffer nor Size is touched.
		/// </summary>
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			if (FHeaderVersion == 1)
			{
				if ((Buffer == null) || (Size < 16 + ((FImageData != null ? FImageData.Length : 0))))
				{
					Size = (int)(16 + ((FImageData != null ? FImageData.Length : 0)));
					return;
				}
				
				// Header starts with its own length 16 as two little-endian bytes, then version 1,
				// then the image format byte.
				Buffer[0] = 16;
				Buffer[1] = 0;
				Buffer[2] = 1;
				Buffer[3] = FImageFormat;
				
				if ((FHeaderBytes != null ? FHeaderBytes.Length : 0) > 0)
				{
					// Exactly 12 header bytes are copied into offsets 4–15 when any are present;
					// otherwise that range is zero-filled.
					SBMove(FHeaderBytes, 0, Buffer, 4, 12);
				}
				else
				{
					for (int I = 4; I <= 15; I++)
					{
						Buffer[I] = 0;
					}
				}
				
				// Image data starts at offset 16, so a 100-byte image gives Size 116.
				SBMove(FImageData, 0, Buffer, 16, (FImageData != null ? FImageData.Length : 0));
				Size = (int)(16 + ((FImageData != null ? FImageData.Length : 0)));
			}
		}
		
		protected internal void SetImageData(byte[] Data)
		{
			FImageData = CloneArray(Data);
		}
		
		public TElPGPUserAttrImageSubpacket():
			base()
		{
			FSubpacketType = (byte) 1;
			// image subpacket type
			SetLength(ref FImageData, 0);
		}
		
		public override void Destroy()
		{
			ReleaseArray(ref FHeaderBytes);
			ReleaseArray(ref FImageData);
			base.Destroy();
		}
		
		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPUserAttrImageSubpacket))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			FHeaderVersion = (Source as TElPGPUserAttrImageSubpacket).FHeaderVersion;
			FImageFormat = (Source as TElPGPUserAttrImageSubpacket).FImageFormat;
			// Arrays are cloned, so the two subpackets do not share image or header arrays.
			FImageData = CloneArray((Source as TElPGPUserAttrImageSubpacket).FImageData);
			FHeaderBytes = CloneArray((Source as TElPGPUserAttrImageSubpacket).FHeaderBytes);
		}
		
		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPUserAttrImageSubpacket))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			(Dest as TElPGPUserAttrImageSubpacket).Assign(this);
		}
		
		/// <summary>
		/// Equal when format, image bytes and header bytes all match; HeaderVersion is not
		/// compared. A null array and an empty array compare as equal, since both have length 0.
		/// </summary>
		public override bool Compare(TElPGPUserAttrSubpacket Source)
		{
			int i, num;
			bool result = false;
			if (!(Source is TElPGPUserAttrImageSubpacket))
			{
				return result;
			}
			
			if (ImageFormat != (Source as TElPGPUserAttrImageSubpacket).ImageFormat)
			{
				return result;
			}
			
			i = (FImageData != null ? FImageData.Length : 0);
			num = ((Source as TElPGPUserAttrImageSubpacket).FImageData != null ? (Source as TElPGPUserAttrImageSubpacket).FImageData.Length : 0);
			if (i != num)
			{
				return result;
			}
			if ((i > 0) && (!CompareMem(FImageData, 0, (Source as TElPGPUserAttrImageSubpacket).FImageData, 0, i)))
			{
				return result;
			}
			
			i = (FHeaderBytes != null ? FHeaderBytes.Length : 0);
			num = ((Source as TElPGPUserAttrImageSubpacket).FHeaderBytes != null ? (Source as TElPGPUserAttrImageSubpacket).FHeaderBytes.Length : 0);
			if (i != num)
			{
				return result;
			}
			if ((i > 0) && (!CompareMem(FHeaderBytes, 0, (Source as TElPGPUserAttrImageSubpacket).FHeaderBytes, 0, i)))
			{
				return result;
			}
			return true;
		}
		
		public byte HeaderVersion
		{
			get
			{
				return FHeaderVersion;
			}
			set
			{
				FHeaderVersion = value;
			}
		}
		
		public byte ImageFormat
		{
			get
			{
				return FImageFormat;
			}
			set
			{
				FImageFormat = value;
			}
		}
		
		public byte[] ImageData
		{
			get
			{
				return FImageData;
			}
			set
			{
				SetImageData(value);
			}
		}
		
	}
	
	/// <summary>
	/// A key encapsulating PGP USer Attribute packet
	/// </summary>
	
	[ComVisible(true)]
	
    public class TElPGPUserAttrEntity : TElPGPEntity
	{
		
		// TElPGPEntity
		
		protected internal System.Collections.ArrayList FSubpackets;
		
		/// <summary>
		/// Accepts only packet type 17.
		/// </summary>
		protected internal override bool IsValidType(byte PacketType)
		{
            if (PacketType == 17)
				return true;
            else
                return false;
		}
		/// <summary>
		/// Rebuilds FInternalBuffer from scratch as, per subpacket, a length header, the type byte
		/// and the body. SaveToBuffer runs twice per subpacket: first with an empty buffer to learn
		/// the size, then with a buffer of that size to fill it.
		/// </summary>
		protected internal override void BeforeSave()
		{
			byte[] Buff = null;
			byte[] SubBuff = null;
			try {
				SetLength(ref Buff, 6);
				SetLength(ref FInternalBuffer, 0);
				
				int Pos = 0;
				for (Int32 stop__ = FSubpackets.Count - 1, I = 0; I <= stop__; I++)
				{
					int Size = 0;
					SetLength(ref SubBuff, 0);
					(FSubpackets[I] as TElPGPUserAttrSubpacket).SaveToBuffer(ref SubBuff, ref Size);
					// The encoded length also counts the type byte; it is removed again after the
					// header is built.
					Size++;
					
					int Len;
					
					// One-byte form: a body of 99 bytes gives Size 100, so the header is [100]
					// plus the type byte, and Len is 2.
					if (Size < 192 && (FSubpackets[I] as TElPGPUserAttrSubpacket).FLengthType < 2)
					{
						Buff[0] = (byte) Size;
						Len = 2;
					}
					else
					{
						if (Size < 8384 && (FSubpackets[I] as TElPGPUserAttrSubpacket).FLengthType < 4)
						{
							// Two-byte form for 192..8383: Size 1000 gives 808 = 0x328, so the
							// bytes are 0xC3 and 0x28, and Len is 3.
							Buff[0] = (byte) (0xC0 | (((Size - 192) >> 8) & 255));
							Buff[1] = (byte) ((Size - 192) & 255);
							Len = 3;
						}
						else
						{
							// Five-byte form: 0xFF followed by the length as a big-endian 32-bit
							// value, and Len is 6.
							Buff[0] = 0xFF;
							Buff[1] = (byte) ((Size >> 24) & 255);
							Buff[2] = (byte) ((Size >> 16) & 255);
							Buff[3] = (byte) ((Size >> 8) & 255);
							Buff[4] = (byte) (Size & 255);
							Len = 6;
						}
					}
					
					Size--;
					// The type byte goes directly after the length bytes, at index Len - 1.
					Buff[Len - 1] = (FSubpackets[I] as TElPGPUserAttrSubpacket).FSubpacketType;
					
					SetLength(ref FInternalBuffer, Pos + Size + Len);
					SBMove(Buff, 0, FInternalBuffer, Pos, Len);
					// Second call: the buffer now has exactly the reported size, so the subpacket
					// writes its body.
					SetLength(ref SubBuff, Size);
					(FSubpackets[I] as TElPGPUserAttrSubpacket).SaveToBuffer(ref SubBuff, ref Size);
				    SBMove(SubBuff, 0, FInternalBuffer, Pos + Len, Size);
					
					Pos = (int)((Size + Pos + Len));
				}
			} finally
			{
				ReleaseArray(ref Buff);
				ReleaseArray(ref SubBuff);
			}
		}
		
		public TElPGPUserAttrEntity():
			base()
		{
			FPacketType = 17; // user attribute packet
			FSubpackets = new System.Collections.ArrayList();
		}
		
		public override void Destroy()
		{
			// Subpackets in the list belong to the entity and are freed along with it.
			for (Int32 stop__ = FSubpackets.Count - 1, I = 0; I <= stop__; I++)
			{
				(FSubpackets[I] as TElPGPUserAttrSubpacket).Free();
			}
			object _fsubpackets = FSubpackets;
			FreeAndNil(ref _fsubpackets);
			FSubpackets = (System.Collections.ArrayList) _fsubpackets;
			base.Destroy();
		}
		
		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPUserAttrEntity))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			
			FSubpackets.Clear();
			// Only image subpackets are recreated and copied; any other subpacket kind in the
			// source is skipped.
			for (Int32 stop__ = (Source as TElPGPUserAttrEntity).FSubpackets.Count - 1, I = 0; I <= stop__; I++)
			{
				TElPGPUserAttrSubpacket S = null;
				if ((Source as TElPGPUserAttrEntity).FSubpackets[I] as TElPGPUserAttrSubpacket is TElPGPUserAttrImageSubpacket)
				{
					S = new TElPGPUserAttrImageSubpacket();
				}
				if (S != null)
				{
					S.Assign((Source as TElPGPUserAttrEntity).FSubpackets[I] as TElPGPUserAttrSubpacket);
					FSubpackets.Add(S);
					S = null;
				}
			}
		}
		
		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPUserAttrEntity))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}
			
			(Dest as TElPGPUserAttrEntity).Assign(this);
		}
		
		/// <summary>
		/// Exposes the live list. Code here casts every item to TElPGPUserAttrSubpacket when saving
		/// and freeing.
		/// </summary>
		public System.Collections.ArrayList Subpackets
		{
			get
			{
				return FSubpackets;
			}
		}
		
	}
	
}

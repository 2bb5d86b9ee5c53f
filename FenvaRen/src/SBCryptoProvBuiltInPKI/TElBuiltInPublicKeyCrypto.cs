/*
 * Runs public-key encryption, decryption, signing and verification in two forms: a one-shot form
 * over byte arrays and a streaming form over streams. Each public wrapper checks the capability
 * flag and the key kind, clears per-operation state, and asks EstimateOutputSize for a size. It
 * then drives the virtual Init, Update and Final hooks, with Final always run from a finally
 * block. In this base class every hook, both capability getters and the buffer EstimateOutputSize
 * throw error 88067, so a derived class must override them before any wrapper can succeed. Hooks
 * emit data through WriteToOutput, which either grows FOutput or writes to FOutputStream. The
 * nested MetaClass singleton supplies the static name, description, algorithm checks and factory
 * methods.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBCryptoProvBuiltIn;

namespace SBCryptoProvBuiltInPKI
{
	[ComVisible(true)]
	public class TElBuiltInPublicKeyCrypto : TSBDisposableBase
	{
		/// <summary>
		/// Returned by the buffer Verify when it only reports the needed output size and performs
		/// no verification.
		/// </summary>
		private const int VerifyResultRequiresFullData = 3;

		/// <summary>
		/// Key checked by every public wrapper: Encrypt and both Verify forms need IsPublic, while
		/// Decrypt and both Sign forms need IsSecret. A null key fails those checks with error
		/// 88098.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoKey FKeyMaterial;
		/// <summary>
		/// Buffer-mode output, which WriteToOutput grows by appending. The buffer wrappers copy it
		/// to the caller or compare its length against OutSize.
		/// </summary>
		protected internal byte[] FOutput;
		/// <summary>
		/// Target for WriteToOutput while FOutputIsStream is true. The streaming wrappers set it
		/// after PrepareForOperation has cleared it.
		/// </summary>
		protected internal System.IO.Stream FOutputStream;
		protected internal bool FOutputIsStream;
		/// <summary>
		/// Cleared by Reset and PrepareForOperation.
		/// </summary>
		protected internal bool FFinished;
		/// <summary>
		/// Backing field of the InputIsHash property.
		/// </summary>
		protected internal bool FInputIsHash;
		/// <summary>
		/// Dropped in Destroy.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;
		
		/// <summary>
		/// The base version throws, so the SupportsEncryption check at the top of Encrypt and
		/// Decrypt throws unless a derived class overrides this.
		/// </summary>
		protected virtual bool GetSupportsEncryption()
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}
		
		
		/// <summary>
		/// The base version throws, so every Sign, SignDetached, Verify and VerifyDetached call
		/// fails at its SupportsSigning check unless this is overridden.
		/// </summary>
		protected virtual bool GetSupportsSigning()
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}
		
		
		/// <summary>
		/// Virtual hook behind the KeyMaterial setter. The base version only stores the reference.
		/// </summary>
		protected virtual void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{
			FKeyMaterial = Material;
		}
		
		
		/// <summary>
		/// Sends hook output to the current target. In stream mode the bytes go straight to
		/// FOutputStream. In buffer mode they are appended to FOutput, and a null FOutput counts as
		/// length 0. For example, if FOutput holds 10 bytes and Size is 5, the array becomes 15
		/// bytes long and the new bytes land at offsets 10 to 14.
		/// </summary>
		protected virtual void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			if (FOutputIsStream)
			{
				FOutputStream.Write(Buffer, Index, Size);
			}
			else
			{
				int Offs = ((FOutput != null) ? FOutput.Length : 0);
				SBUtils.__Global.SetLength(ref FOutput, Offs + Size);
				SBUtils.__Global.SBMove(Buffer, Index, FOutput, Offs, Size);
			}
		}
		
		
		/// <summary>
		/// Has the same effect as PrepareForOperation: empties FOutput, returns to buffer mode and
		/// clears FFinished.
		/// </summary>
		protected virtual void Reset()
		{
			SBUtils.__Global.SetLength(ref FOutput, 0);
			FOutputStream = null;
			FOutputIsStream = false;
			FFinished = false;
		}
		
		
		/// <summary>
		/// Called near the start of the wrappers, so leftover output and stream mode from an
		/// earlier call never leak into the next one. The streaming wrappers switch to stream mode
		/// only after this call.
		/// </summary>
		protected virtual void PrepareForOperation()
		{
			SBUtils.__Global.SetLength(ref FOutput, 0);
			FOutputStream = null;
			FOutputIsStream = false;
			FFinished = false;
		}
		
		
		/// <summary>
		/// These static helpers always consult the base MetaClass singleton. As shown, they return
		/// false, "Empty" and the base description.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int Alg)
		        { return MetaClass.fInstance.IsAlgorithmSupported(Alg); }
        
		protected internal static bool IsAlgorithmSupported(byte[] OID)
		        { return MetaClass.fInstance.IsAlgorithmSupported(OID); }
        
		protected internal static string GetName()
		        { return MetaClass.fInstance.GetName(); }
        
		protected internal static string GetDescription()
		        { return MetaClass.fInstance.GetDescription(); }
        
		
		/// <summary>
		/// The OID and Alg constructors ignore their argument and only chain to the parameterless
		/// constructor.
		/// </summary>
		public TElBuiltInPublicKeyCrypto(byte[] OID) : this()
		{
		}
		
		
		public TElBuiltInPublicKeyCrypto(int Alg) : this()
		{
		}
		
		
		public TElBuiltInPublicKeyCrypto()
		{
		}
		
		
		/// <summary>
		/// Releases the output buffer and drops the key, stream and provider references before the
		/// base teardown.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FOutput);
			FKeyMaterial = null;
			FOutputStream = null;
			FCryptoProvider = null;
			base.Destroy();
		}
		
		
		public virtual void SignInit(bool Detached)
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}
		
		
		public virtual void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}
		
		
		/// <summary>
		/// The buffer Sign forms pass the caller's OutBuffer, OutIndex and OutSize here, so an
		/// override writes the signature directly and sets OutSize. The streaming forms pass an
		/// empty array and size 0.
		/// </summary>
		public virtual void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}
		
		
		public virtual void EncryptInit()
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}
		
		
		public virtual void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}
		
		
		public virtual void EncryptFinal()
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}
		
		
		public virtual void DecryptInit()
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}
		
		
		public virtual void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}
		
		
		public virtual void DecryptFinal()
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}
		
		
		/// <summary>
		/// Receives the detached flag and the signature. Non-detached Verify passes null with index
		/// 0 and size 0.
		/// </summary>
		public virtual void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}
		
		
		public virtual void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}
		
		
		/// <summary>
		/// The int returned here becomes the return value of Verify and VerifyDetached.
		/// </summary>
		public virtual int VerifyFinal()
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}
		
		
		/// <summary>
		/// Uses a size-query protocol: with OutSize 0, a positive estimate is stored in OutSize and
		/// nothing is encrypted. For example, an estimate of 256 with OutSize 0 returns with
		/// OutSize set to 256. The same estimate with OutSize 100 throws "Buffer too small", and
		/// with OutSize 300 the call encrypts and reports the real length.
		/// </summary>
		public void Encrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			if (!SupportsEncryption)
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			if (((FKeyMaterial != null) ? !FKeyMaterial.IsPublic : true))
				throw new EElBuiltInCryptoProviderError(88098, "Public key not found");
			PrepareForOperation();
			// The long estimate is narrowed to int before it is compared.
			int Est = (int)EstimateOutputSize(InBuffer, InIndex, InSize, TSBBuiltInPublicKeyOperation.pkoEncrypt);
			if (Est > OutSize)
			{
				if (OutSize == 0)
				{
					OutSize = Est;
					return;
				}
				else
					throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
			}
			EncryptInit();
			// EncryptFinal sits in a finally block, so finalization runs even when EncryptUpdate
			// throws. The exception still propagates afterwards.
			try
			{
				EncryptUpdate(InBuffer, InIndex, InSize);
			}
			finally
			{
				EncryptFinal();
			}
			// Checks the real output length, not the estimate, against the caller's capacity
			// before copying.
			if (((FOutput != null) ? FOutput.Length : 0) > OutSize)
				throw new EElBuiltInCryptoProviderError(88080, "Primitive operation failed");
			OutSize = ((FOutput != null) ? FOutput.Length : 0);
			SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
		}
		
		
		/// <summary>
		/// Count 0 means all bytes from the current position to the end of InStream, which requires
		/// a stream that supports Length and Position.
		/// </summary>
		public void Encrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			byte[] Buffer = null;
			if (!SupportsEncryption)
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			if (((FKeyMaterial != null) ? !FKeyMaterial.IsPublic : true))
				throw new EElBuiltInCryptoProviderError(88098, "Public key not found");
			SBUtils.__Global.SetLength(ref Buffer, 4096);
			PrepareForOperation();
			if (Count == 0)
				Count = (int)(InStream.Length - InStream.Position);
			// The estimate's return value is discarded here, so only an exception raised inside
			// the estimate affects this call.
			EstimateOutputSize(null, 0, Count, TSBBuiltInPublicKeyOperation.pkoEncrypt);
			FOutputStream = OutStream;
			// Stream mode is set after PrepareForOperation because that call resets it. From here
			// on, WriteToOutput sends every output byte to OutStream.
			FOutputIsStream = true;
			EncryptInit();
			try
			{
				while (Count > 0)
				{
					// Reads in chunks of at most 4096 bytes. For example, Count 10000 is read as
					// 4096, 4096 and 1808 bytes. A Read that returns 0 ends the loop early.
					int C = InStream.Read(Buffer, 0, (int)SBUtils.__Global.Min(((Buffer != null) ? Buffer.Length : 0), Count));
					if (C == 0)
						break;
					EncryptUpdate(Buffer, 0, C);
					Count = Count - C;
				}
			}
			finally
			{
				EncryptFinal();
			}
			SBUtils.__Global.ReleaseArray(ref Buffer);
		}
		
		
		/// <summary>
		/// Mirrors the buffer Encrypt, including the OutSize-0 size query, but requires a secret
		/// key and uses pkoDecrypt. It is still gated by SupportsEncryption.
		/// </summary>
		public void Decrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			if (!SupportsEncryption)
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			if (((FKeyMaterial != null) ? !FKeyMaterial.IsSecret : true))
				throw new EElBuiltInCryptoProviderError(88098, "Secret key not found");
			PrepareForOperation();
			int Est = (int)EstimateOutputSize(InBuffer, InIndex, InSize, TSBBuiltInPublicKeyOperation.pkoDecrypt);
			if (Est > OutSize)
			{
				if (OutSize == 0)
				{
					OutSize = Est;
					return;
				}
				else
					throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
			}
			DecryptInit();
			try
			{
				DecryptUpdate(InBuffer, InIndex, InSize);
			}
			finally
			{
				DecryptFinal();
			}
			if (((FOutput != null) ? FOutput.Length : 0) > OutSize)
				throw new EElBuiltInCryptoProviderError(88080, "Primitive operation failed");
			OutSize = ((FOutput != null) ? FOutput.Length : 0);
			SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
		}
		
		
		/// <summary>
		/// Streaming counterpart of Decrypt, with the same Count rule and 4096-byte chunking as the
		/// streaming Encrypt.
		/// </summary>
		public void Decrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			byte[] Buffer = null;
			if (!SupportsEncryption)
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			if (((FKeyMaterial != null) ? !FKeyMaterial.IsSecret : true))
				throw new EElBuiltInCryptoProviderError(88098, "Secret key not found");
			SBUtils.__Global.SetLength(ref Buffer, 4096);
			PrepareForOperation();
			if (Count == 0)
				Count = (int)(InStream.Length - InStream.Position);
			EstimateOutputSize(null, 0, Count, TSBBuiltInPublicKeyOperation.pkoDecrypt);
			FOutputStream = OutStream;
			FOutputIsStream = true;
			DecryptInit();
			try
			{
				while (Count > 0)
				{
					int C = InStream.Read(Buffer, 0, (int)SBUtils.__Global.Min(((Buffer != null) ? Buffer.Length : 0), Count));
					if (C == 0)
						break;
					DecryptUpdate(Buffer, 0, C);
					Count = Count - C;
				}
			}
			finally
			{
				DecryptFinal();
			}
			SBUtils.__Global.ReleaseArray(ref Buffer);
		}
		
		
		/// <summary>
		/// Follows the same size-query protocol as Encrypt. Unlike Encrypt, the signature is not
		/// copied from FOutput: SignFinal writes into OutBuffer and updates OutSize itself.
		/// </summary>
		public void Sign(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			if (!SupportsSigning)
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			if (((FKeyMaterial != null) ? !FKeyMaterial.IsSecret : true))
				throw new EElBuiltInCryptoProviderError(88098, "Secret key not found");
			PrepareForOperation();
			int Est = (int)EstimateOutputSize(InBuffer, InIndex, InSize, TSBBuiltInPublicKeyOperation.pkoSign);
			if (Est > OutSize)
			{
				if (OutSize == 0)
				{
					OutSize = Est;
					return;
				}
				else
					throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
			}
			// false selects a non-detached signature. SignDetached passes true.
			SignInit(false);
			try
			{
				SignUpdate(InBuffer, InIndex, InSize);
			}
			finally
			{
				SignFinal(ref OutBuffer, OutIndex, ref OutSize);
			}
			// Compares any buffered FOutput against the OutSize that SignFinal left behind.
			if (((FOutput != null) ? FOutput.Length : 0) > OutSize)
				throw new EElBuiltInCryptoProviderError(88080, "Primitive operation failed");
		}
		
		
		/// <summary>
		/// Streams the input through SignUpdate, with output going to OutStream through
		/// WriteToOutput.
		/// </summary>
		public void Sign(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			byte[] Buffer = null;
			if (!SupportsSigning)
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			if (((FKeyMaterial != null) ? !FKeyMaterial.IsSecret : true))
				throw new EElBuiltInCryptoProviderError(88098, "Secret key not found");
			SBUtils.__Global.SetLength(ref Buffer, 4096);
			PrepareForOperation();
			if (Count == 0)
				Count = (int)(InStream.Length - InStream.Position);
			EstimateOutputSize(null, 0, Count, TSBBuiltInPublicKeyOperation.pkoSign);
			FOutputStream = OutStream;
			FOutputIsStream = true;
			SignInit(false);
			try
			{
				while (Count > 0)
				{
					int C = InStream.Read(Buffer, 0, (int)SBUtils.__Global.Min(((Buffer != null) ? Buffer.Length : 0), Count));
					if (C == 0)
						break;
					SignUpdate(Buffer, 0, C);
					Count = Count - C;
				}
			}
			finally
			{
				int FinalSize = 0;
				byte[] EmptyBuf = SBUtils.__Global.EmptyArray();
				// SignFinal receives an empty buffer and size 0, so OutStream is the only output
				// target set up for this call.
				SignFinal(ref EmptyBuf, 0, ref FinalSize);
			}
			SBUtils.__Global.ReleaseArray(ref Buffer);
		}
		
		
		/// <summary>
		/// Identical to the buffer Sign except that it uses pkoSignDetached for the estimate and
		/// passes true to SignInit.
		/// </summary>
		public void SignDetached(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			if (!SupportsSigning)
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			if (((FKeyMaterial != null) ? !FKeyMaterial.IsSecret : true))
				throw new EElBuiltInCryptoProviderError(88098, "Secret key not found");
			PrepareForOperation();
			int Est = (int)EstimateOutputSize(InBuffer, InIndex, InSize, TSBBuiltInPublicKeyOperation.pkoSignDetached);
			if (Est > OutSize)
			{
				if (OutSize == 0)
				{
					OutSize = Est;
					return;
				}
				else
					throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
			}
			SignInit(true);
			try
			{
				SignUpdate(InBuffer, InIndex, InSize);
			}
			finally
			{
				SignFinal(ref OutBuffer, OutIndex, ref OutSize);
			}
			if (((FOutput != null) ? FOutput.Length : 0) > OutSize)
				throw new EElBuiltInCryptoProviderError(88080, "Primitive operation failed");
		}
		
		
		/// <summary>
		/// Streaming detached signing, with the same chunking and final call as the streaming Sign.
		/// </summary>
		public void SignDetached(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			byte[] Buffer = null;
			if (!SupportsSigning)
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			if (((FKeyMaterial != null) ? !FKeyMaterial.IsSecret : true))
				throw new EElBuiltInCryptoProviderError(88098, "Secret key not found");
			SBUtils.__Global.SetLength(ref Buffer, 4096);
			PrepareForOperation();
			if (Count == 0)
				Count = (int)(InStream.Length - InStream.Position);
			EstimateOutputSize(null, 0, Count, TSBBuiltInPublicKeyOperation.pkoSignDetached);
			FOutputStream = OutStream;
			FOutputIsStream = true;
			SignInit(true);
			try
			{
				while (Count > 0)
				{
					int C = InStream.Read(Buffer, 0, (int)SBUtils.__Global.Min(((Buffer != null) ? Buffer.Length : 0), Count));
					if (C == 0)
						break;
					SignUpdate(Buffer, 0, C);
					Count = Count - C;
				}
			}
			finally
			{
				int FinalSize = 0;
				byte[] EmptyBuf = SBUtils.__Global.EmptyArray();
				SignFinal(ref EmptyBuf, 0, ref FinalSize);
			}
			SBUtils.__Global.ReleaseArray(ref Buffer);
		}
		
		
		/// <summary>
		/// Verifies data that carries its own signature, then copies any recovered output from
		/// FOutput to OutBuffer. With OutSize 0 and a positive estimate, it only sets OutSize and
		/// returns VerifyResultRequiresFullData (3).
		/// </summary>
		public int Verify(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			if (!SupportsSigning)
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			if (((FKeyMaterial != null) ? !FKeyMaterial.IsPublic : true))
				throw new EElBuiltInCryptoProviderError(88098, "Public key not found");
			PrepareForOperation();
			int Est = (int)EstimateOutputSize(InBuffer, InIndex, InSize, TSBBuiltInPublicKeyOperation.pkoVerify);
			int Result;
			if (Est > OutSize)
			{
				if (OutSize == 0)
				{
					OutSize = Est;
					Result = VerifyResultRequiresFullData;
					
					return Result;
				}
				else
					throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
			}
			// Non-detached: no separate signature is supplied, so all of the signed data arrives
			// through VerifyUpdate.
			VerifyInit(false, null, 0, 0);
			try
			{
				VerifyUpdate(InBuffer, InIndex, InSize);
			}
			finally
			{
				// The result is captured inside the finally block, so it is taken even when
				// VerifyUpdate throws. In that case the exception still propagates.
				Result = VerifyFinal();
			}
			if (((FOutput != null) ? FOutput.Length : 0) > OutSize)
				throw new EElBuiltInCryptoProviderError(88080, "Primitive operation failed");
			OutSize = ((FOutput != null) ? FOutput.Length : 0);
			SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
			return Result;
		}
		
		
		/// <summary>
		/// Any recovered output goes to OutStream. The method returns whatever VerifyFinal reports.
		/// </summary>
		public int Verify(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0)
		{
			byte[] Buffer = null;
			if (!SupportsSigning)
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			if (((FKeyMaterial != null) ? !FKeyMaterial.IsPublic : true))
				throw new EElBuiltInCryptoProviderError(88098, "Public key not found");
			SBUtils.__Global.SetLength(ref Buffer, 4096);
			PrepareForOperation();
			if (Count == 0)
				Count = (int)(InStream.Length - InStream.Position);
			EstimateOutputSize(null, 0, Count, TSBBuiltInPublicKeyOperation.pkoVerify);
			FOutputStream = OutStream;
			FOutputIsStream = true;
			int R;
			VerifyInit(false, null, 0, 0);
			int VResult;
			try
			{
				while (Count > 0)
				{
					R = InStream.Read(Buffer, 0, (int)SBUtils.__Global.Min(((Buffer != null) ? Buffer.Length : 0), Count));
					if (R == 0)
						break;
					VerifyUpdate(Buffer, 0, R);
					Count = Count - R;
				}
			}
			finally
			{
				VResult = VerifyFinal();
			}
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return VResult;
		}
		
		
		/// <summary>
		/// Calls neither PrepareForOperation nor EstimateOutputSize, so there is no size protocol.
		/// The signature reaches VerifyInit before any data is passed to VerifyUpdate.
		/// </summary>
		public int VerifyDetached(byte[] InBuffer, int InIndex, int InSize, byte[] SigBuffer, int SigIndex, int SigSize)
		{
			if (!SupportsSigning)
				throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			if (((FKeyMaterial != null) ? !FKeyMaterial.IsPublic : true))
				throw new EElBuiltInCryptoProviderError(88098, "Public key not found");
			VerifyInit(true, SigBuffer, SigIndex, SigSize);
			int Result;
			try
			{
				VerifyUpdate(InBuffer, InIndex, InSize);
			}
			finally
			{
				Result = VerifyFinal();
			}
			return Result;
		}
		
		
		/// <summary>
		/// Loads the whole signature into memory before streaming the data. SigCount 0 means the
		/// rest of SigStream, and InCount 0 means the rest of InStream.
		/// </summary>
		public int VerifyDetached(System.IO.Stream InStream, System.IO.Stream SigStream, int InCount = 0, int SigCount = 0)
		{
			int VerifyDetachedRet = default(int);
			byte[] Buffer = null;
			byte[] SigBuffer = null;
			try
			{
				if (!SupportsSigning)
					throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
				if (((FKeyMaterial != null) ? !FKeyMaterial.IsPublic : true))
					throw new EElBuiltInCryptoProviderError(88098, "Public key not found");
				SBUtils.__Global.SetLength(ref Buffer, 4096);
				PrepareForOperation();
				if (InCount == 0)
					InCount = (int)(InStream.Length - InStream.Position);
				if (SigCount == 0)
					SigCount = (int)(SigStream.Length - SigStream.Position);
				SBUtils.__Global.SetLength(ref SigBuffer, SigCount);
				// A single Read fills SigBuffer, and that buffer is handed to VerifyInit as
				// SigCount bytes.
				SigStream.Read(SigBuffer, 0, SigCount);
				VerifyInit(true, SigBuffer, 0, SigCount);
				int R;
				int VResult;
				try
				{
					while (InCount > 0)
					{
						R = InStream.Read(Buffer, 0, (int)SBUtils.__Global.Min(((Buffer != null) ? Buffer.Length : 0), InCount));
						if (R == 0)
							break;
						VerifyUpdate(Buffer, 0, R);
						InCount = InCount - R;
					}
				}
				finally
				{
					VResult = VerifyFinal();
				}
				VerifyDetachedRet = VResult;
				return VerifyDetachedRet;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref SigBuffer);
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
		}
		
		
		/// <summary>
		/// Every buffer and stream wrapper except VerifyDetached calls this first. The base version
		/// throws, so it must be overridden.
		/// </summary>
		public virtual long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}
		
		
		/// <summary>
		/// Convenience overload that passes a zero-length array and index 0 to the buffer overload.
		/// </summary>
		public virtual long EstimateOutputSize(long InSize, TSBBuiltInPublicKeyOperation Operation)
		{
			byte[] EmptyArray = null;
			SBUtils.__Global.SetLength(ref EmptyArray, 0);
			return EstimateOutputSize(EmptyArray, 0, InSize, Operation);
		}
		#region Properties implementation
		
		/// <summary>
		/// The setter routes through the virtual SetKeyMaterial, while the getter returns the
		/// stored reference directly.
		/// </summary>
		public SBCryptoProv.TElCustomCryptoKey KeyMaterial
		{
			get { return FKeyMaterial; }
			set { SetKeyMaterial(value); }
		}

		public bool SupportsEncryption
		{
			get { return GetSupportsEncryption(); }
		}

		public bool SupportsSigning
		{
			get { return GetSupportsSigning(); }
		}

		public bool InputIsHash
		{
			get { return FInputIsHash; }
			set { FInputIsHash = value; }
		}

		#endregion
		
		/// <summary>
		/// Virtual accessor for class-level information. The base version returns the base
		/// MetaClass singleton.
		/// </summary>
		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		/// <summary>
		/// Holds per-class information and factories. A single instance is created in the static
		/// constructor and exposed through Instance and fInstance.
		/// </summary>
		public class MetaClass
		{
			internal static readonly TElBuiltInPublicKeyCrypto.MetaClass fInstance;
			public MetaClass() {}
			public static TElBuiltInPublicKeyCrypto.MetaClass Instance
			{
				get { return fInstance; }
			}
			public virtual System.Type ActualType
			{
				get { return typeof(TElBuiltInPublicKeyCrypto); }
			}
			static MetaClass()
			{
				fInstance = new SBCryptoProvBuiltInPKI.TElBuiltInPublicKeyCrypto.MetaClass();
			}
			/// <summary>
			/// The base version claims no algorithm, whether it is given by number or by OID.
			/// </summary>
			protected internal virtual bool IsAlgorithmSupported(int Alg)
			{
				return false;
			}
            
			protected internal virtual bool IsAlgorithmSupported(byte[] OID)
			{
				return false;
			}
            
			protected internal virtual string GetName()
			{
				return "Empty";
			}
            
			protected internal virtual string GetDescription()
			{
				return "Base class for public key encryption. Do not instantiate.";
			}
            
			/// <summary>
			/// The factories build the base class. The OID and Alg values are accepted but ignored
			/// by the constructors they call.
			/// </summary>
			public virtual object @new(byte[] OID)
			{
				return new SBCryptoProvBuiltInPKI.TElBuiltInPublicKeyCrypto(OID);
			}
			public virtual object @new(int Alg)
			{
				return new SBCryptoProvBuiltInPKI.TElBuiltInPublicKeyCrypto(Alg);
			}
			public virtual object @new()
			{
				return new SBCryptoProvBuiltInPKI.TElBuiltInPublicKeyCrypto();
			}
		}
	}
}

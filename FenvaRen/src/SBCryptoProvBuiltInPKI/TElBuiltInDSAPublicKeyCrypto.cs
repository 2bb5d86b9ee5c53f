/*
 * Provides DSA signing and verification on top of the built-in public-key crypto base class. A
 * nested MetaClass singleton reports which algorithms are supported and creates instances, while
 * the instance methods run an init, update, final protocol. SignInit or VerifyInit must come
 * first: they empty FSpool and, unless FInputIsHash is set, create FHashFunction, which the Update
 * methods feed and the Final methods finish and free. When the input is already a hash, Update
 * calls append the raw bytes to FSpool instead, and Final uses them as the digest. SignFinal
 * computes r and s locally or through the key's asynchronous token, encodes them and writes them
 * to output; VerifyFinal decodes the signature stored by VerifyInit and checks it.
 */
using System;
using System.Runtime.InteropServices;

using Array = System.Array;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBMath;

using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInHash;
using SBCryptoProvBuiltInPKI;
using SBDSA;
using SBPKIAsync;

namespace SBCryptoProvBuiltInPKI
{
	[ComVisible(true)]
	public class TElBuiltInDSAPublicKeyCrypto : TElBuiltInPublicKeyCrypto
	{
		public new class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
		{
		    internal static readonly MetaClass fInstance;
		    public static MetaClass Instance
		    {
		        get
		        {
		        	return fInstance;
		        }
		    }
			public override Type ActualType
			{
				get
				{
					return typeof( TElBuiltInDSAPublicKeyCrypto );
				}
			}
			
			static MetaClass()
			{
				fInstance = new TElBuiltInDSAPublicKeyCrypto.MetaClass();
			}
			
	        protected internal override bool IsAlgorithmSupported( int Alg )
	        {
	            // Only the integer identifiers 4 and 5 are accepted; the int constructor throws
	            // for anything else.
	            return ( Alg == 4 ) || ( Alg == 5 );
	        }

	        protected internal override bool IsAlgorithmSupported( byte[] OID )
	        {
	            // An OID matches when its bytes equal either the plain DSA OID or the
	            // DSA-with-SHA1 OID; the comparison is by content, not by reference.
	            return SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA1);
	        }

	        protected internal override string GetName()
	        {
	            return "DSA";
	        }

	        protected internal override string GetDescription()
	        {
	            return "Implements DSA signing functionality";
	        }
            
            /// <summary>
            /// The factory overloads mirror the three public constructors, so unsupported OIDs or
            /// identifiers surface as the constructors' exceptions.
            /// </summary>
            public override object @new( byte[] OID )
            {
                return new TElBuiltInDSAPublicKeyCrypto( OID );
            }

            public override object @new( int Alg )
            {
                return new TElBuiltInDSAPublicKeyCrypto( Alg );
            }

            public override object @new()
            {
                return new TElBuiltInDSAPublicKeyCrypto( );
            }

		}
		
		/// <summary>
		/// FOID holds the OID chosen at construction, and FSpool collects raw input when
		/// FInputIsHash is set. FHashFunction exists only between an Init call and the matching
		/// Final. FSignature keeps the signature copied in VerifyInit for VerifyFinal to use.
		/// </summary>
		protected internal byte[] FOID;
		protected internal byte[] FSpool;
		protected internal TElBuiltInHashFunction FHashFunction;
		protected internal byte[] FSignature;
		
		/// <summary>
		/// Chooses the digest algorithm for SignInit and VerifyInit from the key's hash-algorithm
		/// property, read with an empty default. A lookup result of 32767 is replaced by 28929, so
		/// a key without a recognised hash OID still yields an identifier; only missing key
		/// material returns 32767 itself.
		/// </summary>
		protected internal int GetUsedHashFunction()
		{
			int Result;
			byte[] Hash;
			
			if ( FKeyMaterial != null )
			{
				Hash = FKeyMaterial.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, SBUtils.__Global.EmptyArray() );
				Result = SBConstants.__Global.GetHashAlgorithmByOID( Hash );
				
				if ( Result == 32767 )
				{
					Result = 28929;
				}
			}
			else
			{
				Result = 32767;
			}
			
			return Result;
		}

		protected override bool GetSupportsEncryption()
		{
			bool Result;
			Result = false;
			return Result;
		}

		protected override bool GetSupportsSigning()
		{
			bool Result;
			Result = true;
			return Result;
		}

		protected override void SetKeyMaterial( TElCustomCryptoKey Material )
		{
			// Only key objects whose Algorithm equals 29698 are accepted; any other key fails with
			// error 88070 and leaves the previous key in place.
			if ( Material.Algorithm != 29698 )
			{
				throw new EElBuiltInCryptoProviderError( 88070, "Bad key material" );
			}
			
			FKeyMaterial = Material;
		}
		

		/// <summary>
		/// These static helpers forward to the MetaClass singleton, so they answer the same way as
		/// the instance-level overrides.
		/// </summary>
		protected internal static bool IsAlgorithmSupported( int Alg )
		{
			bool Result;
			Result = (TElBuiltInDSAPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg));
			return Result;
		}

		protected internal static bool IsAlgorithmSupported( byte[] OID )
		{
			bool Result;
			Result = (TElBuiltInDSAPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID));
			return Result;
		}

		protected internal static string GetName()
		{
			string Result;
			Result = (TElBuiltInDSAPublicKeyCrypto.MetaClass.fInstance.GetName());
			return Result;
		}

		protected internal static string GetDescription()
		{
			string Result;
			Result = (TElBuiltInDSAPublicKeyCrypto.MetaClass.fInstance.GetDescription());
			return Result;
		}

		protected override void WriteToOutput( byte[] Buffer, int Index, int Size )
		{
			base.WriteToOutput(Buffer, Index, Size);
		}
		

		protected override void Reset()
		{
			// FInputIsHash is cleared after the base reset, so every reuse starts in hashing mode
			// until a caller sets the flag again.
			base.Reset();
			FInputIsHash = false;
		}

		/// <summary>
		/// FOID is assigned before the check, and the error message reports the rejected OID.
		/// GetMetaClass returns the DSA singleton, so this is the same test as the static
		/// IsAlgorithmSupported.
		/// </summary>
		public TElBuiltInDSAPublicKeyCrypto( byte[] OID ) : base()
		{
			FOID = OID;
			
			if ( !((TElBuiltInDSAPublicKeyCrypto.MetaClass)GetMetaClass()).IsAlgorithmSupported( OID ) )
			{
				throw new EElBuiltInCryptoProviderError( 88081, "Unsupported algorithm ({0})",
					SBStrUtils.__Global.OIDToStr( OID ) );
			}
		}

		public TElBuiltInDSAPublicKeyCrypto( int Alg ) : base()
		{
			// FOID starts empty and stays empty when the identifier is unsupported or when neither
			// lookup finds an OID; an empty FOID triggers the exception below.
			FOID = SBUtils.__Global.EmptyArray();
			
			if ( ((TElBuiltInDSAPublicKeyCrypto.MetaClass)GetMetaClass()).IsAlgorithmSupported( Alg ) )
			{
				// The public-key algorithm OID is tried first; the signature-algorithm OID is used
				// only when that lookup returns null or empty.
				FOID = SBConstants.__Global.GetOIDByPKAlgorithm( Alg );
				if ( FOID == null || (FOID).Length == 0 )
				{
					FOID = SBConstants.__Global.GetOIDBySigAlgorithm( Alg );
				}
			}
			
			if ( SBUtils.__Global.CompareContent( FOID, SBUtils.__Global.EmptyArray() ) )
			{
				throw new EElBuiltInCryptoProviderError( 88081, "Unsupported algorithm ({0})",
					Alg );
			}
		}

		/// <summary>
		/// Default construction is equivalent to passing the plain DSA OID.
		/// </summary>
		public TElBuiltInDSAPublicKeyCrypto() : this(SBConstants.__Global.SB_OID_DSA)
		{

		}

		

		
		public override void Destroy()
		{
			// Each buffer goes through a local because ReleaseArray takes a ref, and the field is
			// then set to whatever ReleaseArray left in that local.
			byte[] temp4 = FOID;
			SBUtils.__Global.ReleaseArray(ref temp4);
			FOID = temp4;
			byte[] temp3 = FSpool;
			SBUtils.__Global.ReleaseArray(ref temp3);
			FSpool = temp3;
			byte[] temp2 = FSignature;
			SBUtils.__Global.ReleaseArray(ref temp2);
			FSignature = temp2;
			// The hash object exists only when an Init ran without a matching Final, so it is
			// freed only when present, before the base cleanup.
			if ( FHashFunction != null )
			{
				TElBuiltInHashFunction temp1 = FHashFunction;
				object temp = temp1;
				SBUtils.__Global.FreeAndNil( ref temp );
				FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction) temp;
			}
			base.Destroy();
		}


		/// <summary>
		/// Encodes r and s with SBDSA into a scratch buffer sized to the caller's SigSize. The
		/// output is copied only when the encoding fits, but SigSize is always set to the reported
		/// length, so a caller can pass a small size to learn the size it needs. For example, with
		/// SigSize 10 and a reported length of 46, nothing is copied and SigSize becomes 46.
		/// </summary>
		public void EncodeSignature( byte[] R, int RIndex, int RSize, byte[] S, int SIndex, int SSize,
			ref byte[] Sig, int SigIndex, ref int SigSize )
		{
			byte[] Temp1 = null;
			byte[] Temp2 = null;
			byte[] Temp3 = null;
			
			try
			{
				Temp1 = SBStrUtils.__Global.Copy(R, RIndex, RSize);
				Temp2 = SBStrUtils.__Global.Copy(S, SIndex, SSize);
				SBUtils.__Global.SetLength(ref Temp3, SigSize);
				var temp1 = ( int )( SigSize );
				SBDSA.__Global.EncodeSignature(Temp1, Temp2, ref Temp3, ref temp1);
				
				if (temp1 <= SigSize)
				{
					SBUtils.__Global.SBMove(Temp3, 0, Sig, SigIndex, temp1);
				}
				SigSize = temp1;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Temp1);
				SBUtils.__Global.ReleaseArray(ref Temp2);
				SBUtils.__Global.ReleaseArray(ref Temp3);
			}

		}

		/// <summary>
		/// Decoding follows the same size protocol: R and S are written only when both decoded
		/// parts fit in RSize and SSize, and both sizes are always replaced by the lengths SBDSA
		/// reported.
		/// </summary>
		public void DecodeSignature( byte[] Sig, int SigIndex, int SigSize, ref byte[] R, int RIndex, ref int RSize, ref byte[] S, int SIndex, ref int SSize )
		{
			byte[] Temp1 = null;
			byte[] Temp2 = null;
			byte[] Sig1 = default(byte[]);
			
			try
			{
				Sig1 = SBStrUtils.__Global.Copy(Sig, SigIndex, SigSize);
				SBUtils.__Global.SetLength(ref Temp1, RSize);
				SBUtils.__Global.SetLength(ref Temp2, SSize);
				var temp3 = RSize;
				var temp4 = SSize;
				SBDSA.__Global.DecodeSignature(Sig1, ref Temp1, ref temp3, ref Temp2, ref temp4);
				
				if (temp3 <= RSize && temp4 <= SSize)
				{
					SBUtils.__Global.SBMove(Temp1, 0, R, RIndex, temp3);
					SBUtils.__Global.SBMove(Temp2, 0, S, SIndex, temp4);
				}
				RSize = temp3;
				SSize = temp4;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Temp1);
				SBUtils.__Global.ReleaseArray(ref Temp2);
				SBUtils.__Global.ReleaseArray(ref Sig1);
			}
		}

		

		public override void SignInit( bool Detached )
		{
			// Signing needs the secret part of the key, so a key without it is rejected before any
			// state changes.
			if ( !FKeyMaterial.IsSecret )
			{
				throw new EElBuiltInCryptoProviderError( 88070, "Bad key material" );
			}
			
			// The spool is emptied so that input from an earlier operation is not carried into
			// this one.
			SBUtils.__Global.SetLength( ref FSpool, 0 );
			
			if ( !FInputIsHash )
			{
				// A fresh hash object is created for each operation, and SignFinal finishes and
				// frees it.
				FHashFunction = new TElBuiltInHashFunction( GetUsedHashFunction(), (TElCPParameters)null, (TElCustomCryptoKey)null );
			}
		}

		public override void SignUpdate( byte[] Buffer, int Index, int Size )
		{
			if ( FInputIsHash )
			{
				// In hash-input mode the bytes are appended. With 20 bytes already spooled and
				// Size 12, the spool grows to 32 bytes and the new bytes land at offset 20.
				int Offset = ( FSpool == null ? 0 : (FSpool).Length );
				SBUtils.__Global.SetLength( ref FSpool, Offset + Size );
				SBUtils.__Global.SBMove( Buffer , Index, FSpool, Offset, Size );
			}
			else
			{
				FHashFunction.Update( Buffer, Index, Size );
			}

		}

		public override void SignFinal( ref byte[] Buffer, int StartIndex, ref int Size )
		{
			byte[] HashRes = null;
			byte[] R = null;
			byte[] S = null;
			byte[] Sig = null;
			byte[] P = null;
			byte[] Q = null;
			byte[] G = null;
			byte[] X = null;
			
			
			try
			{
				// The signature is computed only once. After FFinished is set, later calls skip
				// straight to copying FOutput, which lets a caller query the size first and then
				// fetch the bytes.
				if ( !FFinished )
				{
					if ( FInputIsHash )
					{
						SBUtils.__Global.SetLength( ref HashRes, (FSpool == null ? 0 : (FSpool).Length) );
						SBUtils.__Global.SBMove( FSpool, 0, HashRes, 0, (HashRes == null ? 0 : (HashRes).Length) );
					}
					else
					{
						// The hash object is freed right after it finishes, so another Init is
						// needed before more data can be signed.
						HashRes = FHashFunction.Finish();
						{
							TElBuiltInHashFunction temp5 = FHashFunction;
							object temp = temp5;
							SBUtils.__Global.FreeAndNil( ref temp );
							FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction) temp;
						}
					}

					
					// Without an asynchronous computation token, the signature is computed here
					// from the key's P, Q, G and X properties.
					if ( !(FKeyMaterial is TElBuiltInDSACryptoKey) ||
					   (FKeyMaterial as TElBuiltInDSACryptoKey).FToken == null )
					{
						var DLen = 0;
						var SLen = 0;
						P = FKeyMaterial.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null );
						Q = FKeyMaterial.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null );
						G = FKeyMaterial.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null );
						X = FKeyMaterial.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_DSA_X, null );
						
						// SignEx is called twice. The first call, with null R and S and zero
						// lengths, sets DLen and SLen; the buffers are then sized to those
						// lengths, and a false result from the second call raises an error.
						SBDSA.__Global.SignEx( HashRes, (HashRes == null ? 0 : (HashRes).Length), P, (P == null ? 0 : (P).Length), Q, (Q == null ? 0 : (Q).Length), G, (G == null ? 0 : (G).Length), X, (X == null ? 0 : (X).Length), 
							ref R, ref DLen, ref S, ref SLen );
						SBUtils.__Global.SetLength( ref R, DLen );
						SBUtils.__Global.SetLength( ref S, SLen );
						
						if ( !SBDSA.__Global.SignEx( HashRes, (HashRes == null ? 0 : (HashRes).Length), P, (P == null ? 0 : (P).Length), Q, (Q == null ? 0 : (Q).Length), G, (G == null ? 0 : (G).Length), X, (X == null ? 0 : (X).Length), ref R, ref DLen, ref S, ref SLen ) )
						{
							throw new EElBuiltInCryptoProviderError( "Signing failed" );
						}
					}
					else
					{
						// With a token, the global asynchronous calculator completes the signing,
						// using the private value X converted to a big integer.
						SBMath.TLInt LX = default(SBMath.TLInt);
						SBMath.TLInt LR = default(SBMath.TLInt);
						SBMath.TLInt LS = default(SBMath.TLInt);
						
						try
						{
							SBMath.__Global.LCreate(out LX); SBMath.__Global.LCreate(out LR); SBMath.__Global.LCreate(out LS);
							try
							{
								X = FKeyMaterial.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_DSA_X, null );
								SBUtils.__Global.PointerToLInt(ref LX, X, 0, (X == null ? 0 : (X).Length));
								SBPKIAsync.TElPublicKeyAsyncCalculator AsyncCalculator = SBPKIAsync.__Global.GetGlobalAsyncCalculator();
								SBPKIAsync.TElPublicKeyComputationToken WorkToken = ((FKeyMaterial as TElBuiltInDSACryptoKey).FToken);
								AsyncCalculator.EndDSASigning( WorkToken, LX, HashRes, 0, (HashRes == null ? 0 : (HashRes).Length), LR, LS );
								// R and S are sized at four bytes per unit of the big integers'
								// Length, and LIntToPointer then receives DLen1 and SLen1 by
								// reference.
								var DLen1 = ( int )(((LR).Length * 4));
								var SLen1 = ( int )(((LS).Length * 4));
								SBUtils.__Global.SetLength(ref R, DLen1);
								SBUtils.__Global.SetLength(ref S, SLen1);
								SBUtils.__Global.LIntToPointer(LR, ref R, 0, ref DLen1);
								SBUtils.__Global.LIntToPointer(LS, ref S, 0, ref SLen1);
							}
							finally
							{
								SBMath.__Global.LDestroy(ref LX); SBMath.__Global.LDestroy(ref LR); SBMath.__Global.LDestroy(ref LS);
							}
						}
						finally
						{
							// This runs even when signing throws. If the key's FReleaseToken flag
							// is set, the token is freed and the key's field takes the value
							// FreeAndNil left.
							TElBuiltInDSACryptoKey TempKeyMaterial = (FKeyMaterial as TElBuiltInDSACryptoKey);
							
							if ( TempKeyMaterial.FReleaseToken )
							{
								{
									SBPKIAsync.TElPublicKeyComputationToken temp6 = TempKeyMaterial.FToken;
									object temp = temp6;
									SBUtils.__Global.FreeAndNil( ref temp );
									TempKeyMaterial.FToken = (SBPKIAsync.TElPublicKeyComputationToken) temp;
								}
							}
						}
					}
					// EncodeSignature uses the same two-pass pattern as SignEx: the first call
					// sets SigSize, Sig is sized to it, and the second call fills it.
					int SigSize = 0;
					SBDSA.__Global.EncodeSignature( R, S, ref Sig, ref SigSize );
					SBUtils.__Global.SetLength( ref Sig, SigSize );
					
					if ( !SBDSA.__Global.EncodeSignature( R, S, ref Sig, ref SigSize ) )
					{
						throw new EElBuiltInCryptoProviderError( "Signing failed" );
					}
					
					// The encoded signature goes through the base class output path, and FFinished
					// is set only after that call returns.
					WriteToOutput( Sig, 0, SigSize );
					
					FFinished = true;
				}
				
				if ( !FOutputIsStream )
				{
					// A null Buffer is a size query: Size is set to the output length and nothing
					// is copied.
					if ( Buffer == null )
					{
						Size = (FOutput == null ? 0 : (FOutput).Length);
					}
					else
					{
						// Copying needs Size to be at least the output length. On success Size
						// becomes the number of bytes written; otherwise error 88080 is raised and
						// Size is left as it was.
						if ( Size >= ( FOutput == null ? 0 : (FOutput).Length ) )
						{
							Size = (FOutput == null ? 0 : (FOutput).Length);
							SBUtils.__Global.SBMove( FOutput, 0, Buffer, StartIndex, Size );
						}
						else
						{
							throw new EElBuiltInCryptoProviderError( 88080, "Buffer too small" );
						}
					}
				}
			}
			finally
			{
				// Every temporary, including the private value X, is released whether signing
				// succeeds or throws.
				SBUtils.__Global.ReleaseArray(ref HashRes);
				SBUtils.__Global.ReleaseArray(ref R);
				SBUtils.__Global.ReleaseArray(ref S);
				SBUtils.__Global.ReleaseArray(ref Sig);
				SBUtils.__Global.ReleaseArray(ref P);
				SBUtils.__Global.ReleaseArray(ref Q);
				SBUtils.__Global.ReleaseArray(ref G);
				SBUtils.__Global.ReleaseArray(ref X);
			}
		}

		

		public override void VerifyInit( bool Detached, byte[] Signature, int Index, int SigSize )
		{
			byte[] Temp = null;
			
			// Verification needs the public part of the key, and this check happens before FSpool
			// or FSignature is touched.
			if ( !FKeyMaterial.IsPublic )
			{
				throw new EElBuiltInCryptoProviderError( 88070, "Bad key material" );
			}
			
			try
			{
				SBUtils.__Global.SetLength( ref FSpool, 0 );
				// The signature is copied out of the caller's buffer into FSignature, which
				// VerifyFinal later decodes.
				SBUtils.__Global.SetLength( ref Temp, SigSize );
				SBUtils.__Global.SBMove( Signature, Index, Temp, 0, SigSize );
				var SigSize1 = SigSize;
				SBUtils.__Global.SetLength(ref FSignature, SigSize1);
				SBUtils.__Global.SBMove(Temp, 0, FSignature, 0, SigSize1);
				
				if ( !FInputIsHash )
				{
					FHashFunction = new TElBuiltInHashFunction( GetUsedHashFunction(), (TElCPParameters)null, (TElCustomCryptoKey)null );
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Temp);
			}
		}

		public override void VerifyUpdate( byte[] Buffer, int Index, int Size )
		{
			if ( FInputIsHash )
			{
				int Offset = ( FSpool == null ? 0 : (FSpool).Length );
				SBUtils.__Global.SetLength( ref FSpool, Offset + Size );
				SBUtils.__Global.SBMove( Buffer , Index, FSpool, Offset, Size );
			}
			else
			{
				FHashFunction.Update( Buffer, Index, Size );
			}
		}

		public override int VerifyFinal()
		{
			int Result = 0;
			byte[] P = default(byte[]);
			byte[] Q = default(byte[]);
			byte[] G = default(byte[]);
			byte[] Y = default(byte[]);
			byte[] R = null;
			byte[] S = null;
			byte[] H = null;
			
			if ( !FKeyMaterial.IsPublic )
			{
				throw new EElBuiltInCryptoProviderError( 88070, "Bad key material" );
			}
			
			
			try
			{
				if ( !FInputIsHash )
				{
					// In hashing mode the digest is finished and the hash object freed. In
					// hash-input mode the spooled bytes become the digest and the spool is
					// emptied.
					H = FHashFunction.Finish();
					{
						TElBuiltInHashFunction temp7 = FHashFunction;
						object temp = temp7;
						SBUtils.__Global.FreeAndNil( ref temp );
						FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction) temp;
					}
				}
				else
				{
					SBUtils.__Global.SetLength( ref H, (FSpool == null ? 0 : (FSpool).Length) );
					SBUtils.__Global.SBMove( FSpool, 0, H, 0, (FSpool == null ? 0 : (FSpool).Length) );
					SBUtils.__Global.SetLength( ref FSpool, 0 );
				}
				
				// A result of 0 means the signature is valid. Every failure path, including an
				// empty stored signature, returns 1 instead of throwing.
				if ( (FSignature == null ? 0 : (FSignature).Length) <= 0 )
				{
					Result = 1;
					return Result;
				}
				
				var RLen = 0;
				var SLen = 0;
				// The first decode, with null buffers, reports the lengths of r and s; a zero or
				// negative length ends verification with result 1.
				SBDSA.__Global.DecodeSignature( FSignature, ref R, ref RLen, ref S, ref SLen );
				
				if ( RLen <= 0 || SLen <= 0 )
				{
					Result = 1;
					return Result;
				}
				
				SBUtils.__Global.SetLength( ref R, RLen );
				SBUtils.__Global.SetLength( ref S, SLen );
				
				if ( !SBDSA.__Global.DecodeSignature( FSignature, ref R, ref RLen,
 					ref S, ref SLen ) )
				{
					Result = 1;
					return Result;
				}
				// R and S are resized again to the lengths the second decode reported, so the
				// arrays match exactly what was decoded.
				SBUtils.__Global.SetLength( ref R, RLen );
				SBUtils.__Global.SetLength( ref S, SLen );
				P = FKeyMaterial.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null );
				Q = FKeyMaterial.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null );
				G = FKeyMaterial.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null );
				Y = FKeyMaterial.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, null );
				
				// ValidateSignature checks r and s against the digest and the public values P, Q,
				// G and Y.
				if ( SBDSA.__Global.ValidateSignature( H, P, Q, G, Y, R, S ) )
				{
					Result = 0;
				}
				else
				{
					Result = 1;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref R);
				SBUtils.__Global.ReleaseArray(ref S);
				SBUtils.__Global.ReleaseArray(ref H);
				SBUtils.__Global.ReleaseArray(ref P);
				SBUtils.__Global.ReleaseArray(ref Q);
				SBUtils.__Global.ReleaseArray(ref G);
				SBUtils.__Global.ReleaseArray(ref Y);
			}
			return Result;
		}

		

		/// <summary>
		/// Upper bound of the output for a DSA signature (the key size bounds Q).
		/// </summary>
		public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
		{
		    // Missing key material is reported with the same error code used for unsuitable keys.
		    if (KeyMaterial == null)
		        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
		    // Len is the key size in bytes plus one: for 1024 bits, (1024 + 7) >> 3 gives 128, so
		    // Len is 129.
		    long Len = ((KeyMaterial.Bits + 7) >> 3) + 1;
		    // For signing, the bound is ((Len + 3) << 1) + 4, which is 268 bytes when Len is 129.
		    // Every other operation, including verification, reports 0.
		    switch (Operation)
		    {
		        case TSBBuiltInPublicKeyOperation.pkoSign:
		        case TSBBuiltInPublicKeyOperation.pkoSignDetached:
		            // r and s as a DER SEQUENCE of two INTEGERs (or plain, which is shorter).
		            return ((Len + 3) << 1) + 4;
		        default:
		            return 0;
		    }
		}

		/// <summary>
		/// Returns the shared singleton, which the constructors cast and query to validate their
		/// algorithm argument.
		/// </summary>
		public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
		{
		    return TElBuiltInDSAPublicKeyCrypto.MetaClass.fInstance;
		}
	}
}

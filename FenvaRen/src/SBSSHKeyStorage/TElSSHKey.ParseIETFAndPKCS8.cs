/*
 * Reads SSH public and private keys out of a marker-delimited text envelope and out of PKCS#8
 * data, filling the key's per-algorithm fields, and rebuilds an SSH key blob from those fields.
 * ParseIETFEnvelopedKey strips the begin and end markers, collects header lines and the base64
 * body, and decodes the body. It then passes the bytes to ParsePublicKeyRSA, ParsePublicKeyDSS or
 * ParsePublicKeyECDSA by matching the leading prefix, or for private keys to ParsePrivateKeySSHCOM
 * and then ParsePrivateKeyPKCS8. The ECDSA parser depends on FCurveID being chosen by its caller
 * first. GetKeyBlob reads FAlgorithm and the fields these parsers fill, so its output follows
 * whatever parse last succeeded.
 */
using System;
using SBASN1Tree;
using SBPKCS8;
using SBPublicKeyCrypto;

namespace SBSSHKeyStorage
{
	public partial class TElSSHKey : SBUtils.TSBDisposableBase
	{
        /// <summary>
        /// Codes stored in FAlgorithm to select the key family. GetKeyBlob switches on the first
        /// three, and SSHKeyAlgorithmNone records that a decoded public key had an unrecognised
        /// prefix or curve.
        /// </summary>
        private const int SSHKeyAlgorithmRSA = 0;
        private const int SSHKeyAlgorithmDSS = 1;
        private const int SSHKeyAlgorithmECDSA = 2;
        private const int SSHKeyAlgorithmNone = 0xFFFF;
        /// <summary>
        /// Index into SSH2CurveIdentifierStrings for which GetKeyBlob emits
        /// SSHKEY_PREFIX_ECDSA_CURVE25519 instead of SSHKEY_PREFIX_ECDSA. It is also the last index
        /// the curve search in ParseIETFEnvelopedKey tries.
        /// </summary>
        private const int SSHCurveIDCurve25519 = 12;

        /// <summary>
        /// Parses a marker-delimited key from the first Size bytes of Buffer. It returns true only
        /// when the matching end marker is found, the body decodes as base64 and the chosen
        /// algorithm parser accepts it. The begin marker alone decides whether the key is treated
        /// as public or private.
        /// </summary>
        protected internal bool ParseIETFEnvelopedKey(byte[] Buffer, int Size, bool IsPublicKey = true, string PassPhrase = "")
		{
			bool Result = false;
			byte[] Buf = null;
			byte[] TmpBuf = null;
			byte[] Decoded = null;
            byte[] TmpIdentifier = null;
            bool IsPrivate = false;
            // Input shorter than the private begin marker is rejected before any marker
            // comparison.
            if (Size < SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PRIVATE_BEGIN_MARKER)) return Result;
			int CurPos = 0;
			bool IsContinued = false;
			// Public markers are tried first. CurPos moves past the marker and Size becomes the
			// count of bytes left from CurPos, an invariant the loop keeps by always adjusting
			// both together.
			if (SBUtils.__Global.CompareMem((byte[])SBSSHConstants.__Global.SSHKEY_BEGIN_MARKER, 0, Buffer, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_BEGIN_MARKER))) 
			{
				CurPos = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_BEGIN_MARKER);
				Size -= SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_BEGIN_MARKER);
				IsPrivate = false;
			}
			else if (SBUtils.__Global.CompareMem((byte[])SBSSHConstants.__Global.SSHKEY_PRIVATE_BEGIN_MARKER, 0, Buffer, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PRIVATE_BEGIN_MARKER)))
			{
				CurPos = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PRIVATE_BEGIN_MARKER);
				Size -= SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PRIVATE_BEGIN_MARKER);
				IsPrivate = true;
			}
			else return Result;

			// State 0 expects a new header or the first data line, 1 means the current header
			// continues on the next line, and 2 means every further line is base64 body.
			int State = 0;
			bool FoundTermination = false;
			int LineLength;
			try
			{
				// Each pass skips line breaks, measures one line, and then either stops at the end
				// marker or consumes the line. A public envelope ends only at the public end
				// marker, and a private one only at the private end marker.
				while (Size > 0)
				{
                    __Global.SkipEOL(Buffer, ref CurPos, ref Size);
					LineLength = __Global.GetLine(Buffer, CurPos, Size, ref IsContinued);
					if ((!IsPrivate && (LineLength >= SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_END_MARKER)) && (SBUtils.__Global.CompareMem(Buffer, CurPos, (byte[])SBSSHConstants.__Global.SSHKEY_END_MARKER, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_END_MARKER)))) || (IsPrivate && (LineLength >= SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PRIVATE_END_MARKER)) && (SBUtils.__Global.CompareMem(Buffer, CurPos, (byte[])SBSSHConstants.__Global.SSHKEY_PRIVATE_END_MARKER, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PRIVATE_END_MARKER)))))
					{
						FoundTermination = true;
						break;
					}
					else
					{
						switch (State)
						{
							case 0:	// a head
							case 1:	// a head continued
							{
								// A new header starts with an empty Buf. If GetLine reports the
								// line is not continued, it is taken as the first body line and
								// state moves to 2. The explicit advance plus continue skips the
								// shared advance at the bottom, so the line is not consumed twice.
								if (State == 0) {
									SBUtils.__Global.SetLength(ref Buf, 0);
									if (!IsContinued) {
										State = 2;
										SBUtils.__Global.SetLength(ref TmpBuf, LineLength);
										SBUtils.__Global.SBMove(Buffer, CurPos, TmpBuf, 0, LineLength);
										Buf = SBUtils.__Global.SBConcatArrays(Buf, TmpBuf);
										CurPos += LineLength;
										Size -= LineLength;
										continue;
									}
								}
								// An empty header line changes nothing. A line ending in byte 92
								// has that byte dropped and is joined to the next line (state 1).
								// Otherwise the joined text is stored as one UTF-8 header and
								// state returns to 0. Example: lines 'Comment: a' plus byte 92,
								// then 'b', give the header 'Comment: ab'.
								if (LineLength > 0)
								{
									if (Buffer[CurPos + LineLength - 1] == 92)
									{
										State = 1;
										SBUtils.__Global.SetLength(ref TmpBuf, LineLength - 1);
										SBUtils.__Global.SBMove(Buffer, CurPos, TmpBuf, 0, LineLength - 1);
										Buf = SBUtils.__Global.SBConcatArrays(Buf, TmpBuf);
									}
									else
									{
										SBUtils.__Global.SetLength(ref TmpBuf, LineLength);
										SBUtils.__Global.SBMove(Buffer, CurPos, TmpBuf, 0, LineLength);
										Buf = SBUtils.__Global.SBConcatArrays(Buf, TmpBuf);
										FHeaders.Add(SBStrUtils.__Global.UTF8ToStr(Buf));
										State = 0;
									}
								}
								break;
							}
							// Body lines are concatenated with nothing between them; line breaks
							// are left out because SkipEOL consumes them before each GetLine.
							case 2:	// the data
							{
								SBUtils.__Global.SetLength(ref TmpBuf, LineLength);
								SBUtils.__Global.SBMove(Buffer, CurPos, TmpBuf, 0, LineLength);
								Buf = SBUtils.__Global.SBConcatArrays(Buf, TmpBuf);
								break;
							}
						}
						CurPos += LineLength;
						Size -= LineLength;
					}
				} // while
				// Running out of input without reaching the end marker fails the whole parse.
				if (!FoundTermination) return Result;

				// The decode buffer is sized to the base64 text length, which is never smaller
				// than the decoded length. Afterwards it is trimmed to DecodedLength, the real
				// size. For example, 8 base64 characters decode to at most 6 bytes. A nonzero
				// Base64Decode status fails the parse.
				int DecodedLength = (Buf != null ? Buf.Length : 0);
				SBUtils.__Global.SetLength(ref Decoded, DecodedLength);
                if (SBEncoding.__Global.Base64Decode(Buf, ref Decoded, ref DecodedLength) != 0) return Result;
				SBUtils.__Global.SetLength(ref Decoded, DecodedLength);
				
				if (!IsPrivate)
				{
                    // Decoded must be at least as long as the RSA prefix before any prefix
                    // comparison. The first matching prefix picks the parser, which receives the
                    // whole decoded blob, prefix included.
                    if ((Decoded != null ? Decoded.Length : 0) < SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_RSA)) return Result;
                    if (SBUtils.__Global.CompareMem(Decoded, 0, (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_RSA, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_RSA)))
					{
						FAlgorithm = SSHKeyAlgorithmRSA;
						Result = ParsePublicKeyRSA(Decoded, DecodedLength);
					}
                    else if (SBUtils.__Global.CompareMem(Decoded, 0, (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_DSS, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_DSS)))
					{
						FAlgorithm = SSHKeyAlgorithmDSS;
						Result = ParsePublicKeyDSS(Decoded, DecodedLength);
                    }
                    else if (SBUtils.__Global.CompareMem(Decoded, 0, (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA)) || SBUtils.__Global.CompareMem(Decoded, 0, (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519)))
					{
						try
						{
							// FCurveID is chosen by comparing entries 0 to 12 of
							// SSH2CurveIdentifierStrings against the bytes right after either
							// ECDSA prefix. The first matching entry wins.
							FCurveID = -1;
							for (CurPos = 0; CurPos <= 12; CurPos++) 
							{
                                TmpIdentifier = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[CurPos]);
                                if (SBUtils.__Global.CompareMem(Decoded, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA), TmpIdentifier, 0, TmpIdentifier != null ? TmpIdentifier.Length : 0) || SBUtils.__Global.CompareMem(Decoded, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519), TmpIdentifier, 0, TmpIdentifier != null ? TmpIdentifier.Length : 0))
								{
									FCurveID = CurPos;
									break;
								}
							}
							// No curve matched, so the key is rejected and FAlgorithm records that
							// no algorithm was recognised. ParsePublicKeyECDSA reads FCurveID,
							// which is why it is called only after a match.
							if (FCurveID == -1) 
							{
								FAlgorithm = SSHKeyAlgorithmNone;
							    Result = false;
							}
							else
							{
                                FAlgorithm = SSHKeyAlgorithmECDSA;
                                Result = ParsePublicKeyECDSA(Decoded, DecodedLength);
                            }
                        }
                        finally
						{
							SBUtils.__Global.ReleaseArray(ref TmpIdentifier);
						}
					}
					else 
					{
						FAlgorithm = SSHKeyAlgorithmNone;
						Result = false;
					}
				}
				else
				{
					// Private bodies are tried in the SSHCOM layout first and, if that fails, as
					// PKCS#8, both with the same passphrase.
					Result = ParsePrivateKeySSHCOM(Decoded, DecodedLength, PassPhrase);
					if (!Result) Result = ParsePrivateKeyPKCS8(Decoded, DecodedLength, PassPhrase);
				}
			}
			finally
			{
				// Runs on every exit from the try, including the early returns, so the temporary
				// buffers are released whatever the outcome.
				SBUtils.__Global.ReleaseArray(ref Decoded);
				SBUtils.__Global.ReleaseArray(ref Buf);
				SBUtils.__Global.ReleaseArray(ref TmpBuf);
			}

			// Key state and header values are applied only on success. Substring(9) drops exactly
			// the nine characters of 'Subject: ' or 'Comment: ', so 'Comment: work key' yields
			// 'work key'. Every FHeaders entry is scanned, so a later matching header overwrites
			// an earlier one.
			if (Result) 
			{
				FIsPrivate = IsPrivate;
				FKeyFormat = TSBSSHKeyFormat.kfIETF;
				for (CurPos = 0; CurPos <= FHeaders.Count - 1; CurPos++) 
				{
					if (SBStrUtils.__Global.StringStartsWith(FHeaders[CurPos], "Subject: "))
					{
						FSubject = SBStrUtils.__Global.StrToUTF8(FHeaders[CurPos].Substring(9));
					}
					else if (SBStrUtils.__Global.StringStartsWith(FHeaders[CurPos], "Comment: "))
					{
						FComment = SBStrUtils.__Global.StrToUTF8(FHeaders[CurPos].Substring(9));
					}
				}
			}
			return Result;
        }

		/// <summary>
		/// Reads the exponent and then the modulus, each preceded by a 4-byte length read by
		/// ReadLength, which is given the bytes remaining after its offset. Example: the length
		/// field at 11 reads 3, so the exponent occupies bytes 15 to 17, the modulus length sits at
		/// 18 and the modulus data starts at 22.
		/// </summary>
		protected internal bool ParsePublicKeyRSA(byte[] Buffer, int Size)
		{
			bool Result = false;
			try
			{
				// Both fields are emptied first so that a failed parse leaves no stale values from
				// an earlier key.
				SBUtils.__Global.SetLength(ref FRSAPublicModulus, 0);
                SBUtils.__Global.SetLength(ref FRSAPublicExponent, 0);
                if (!SBUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_RSA, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_RSA)))
					return Result;
				if (Size < 11)
					return Result;
				int Len = ReadLength(Buffer, Size - 11, 11);
                // A negative length, or one longer than the bytes after the 4-byte field, rejects
                // the blob. Offset 15 is where the exponent data starts.
                if ((Len < 0) || (Size - 15 < Len))
                    return Result;
				SBUtils.__Global.SetLength(ref FRSAPublicExponent, Len);
				SBUtils.__Global.SBMove(Buffer, 15, FRSAPublicExponent, 0, Len);
				Len = ReadLength(Buffer, Size - 15 - Len, 15 + Len);
                // The modulus length field follows the exponent at 15 plus its length, so the
                // modulus data starts 4 bytes later, at 19 plus the exponent length.
                if ((Len < 0) || (Size - 19 - (FRSAPublicExponent!=null ? FRSAPublicExponent.Length : 0) < Len))
                    return Result;
				SBUtils.__Global.SetLength(ref FRSAPublicModulus, Len);
				SBUtils.__Global.SBMove(Buffer, 19 + (FRSAPublicExponent != null ? FRSAPublicExponent.Length : 0), FRSAPublicModulus, 0, Len);
				// TrimParams runs only after both values are copied. Any exception goes to
				// DefaultExceptionHandler, which decides whether it is rethrown or the method
				// returns false.
				TrimParams();
				Result = true;
			}
			catch (Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E)) throw;
			}
			return Result;
        }

        /// <summary>
        /// Reads the four DSS public values P, Q, G and Y, in that order, as length-prefixed fields
        /// starting at offset 11. Pos always points at the next 4-byte length field. After
        /// ReadLength it moves 4 bytes on to the data, is checked against Size, and then moves past
        /// the data.
        /// </summary>
        protected internal bool ParsePublicKeyDSS(byte[] Buffer, int Size)
		{
            // Cleared before parsing so that a rejected blob leaves no values from an earlier key.
            SBUtils.__Global.SetLength(ref FDSSP, 0);
            SBUtils.__Global.SetLength(ref FDSSQ, 0);
            SBUtils.__Global.SetLength(ref FDSSG, 0);
            SBUtils.__Global.SetLength(ref FDSSY, 0);
            bool Result = false;
			try
			{
                if (!SBUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_DSS, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_DSS)))
                    return Result;
                int Pos = 11;
                if (Size - Pos < 0)
                    return Result;
                int Len = ReadLength(Buffer, Size - Pos, Pos);
                Pos += 4;
                if ((Len < 0) || (Size - Pos < Len))
                    return Result;
                // Example: if P's length field at 11 reads 129, P occupies bytes 15 to 143 and Q's
                // length field is read at 144.
                SBUtils.__Global.SetLength(ref FDSSP, Len);
                SBUtils.__Global.SBMove(Buffer, Pos, FDSSP, 0, Len);
                Pos += Len;
                Len = ReadLength(Buffer, Size - Pos, Pos);
                Pos += 4;
                if ((Len < 0) || (Size - Pos < Len))
                    return Result;
                SBUtils.__Global.SetLength(ref FDSSQ, Len);
                SBUtils.__Global.SBMove(Buffer, Pos, FDSSQ, 0, Len);
                Pos += Len;
                if (Size - Pos < 0)
                    return Result;
                Len = ReadLength(Buffer, Size - Pos, Pos);
                Pos += 4;
                if ((Len < 0) || (Size - Pos < Len))
                    return Result;
                SBUtils.__Global.SetLength(ref FDSSG, Len);
                SBUtils.__Global.SBMove(Buffer, Pos, FDSSG, 0, Len);
                Pos += Len;
                if (Size - Pos < 0)
                    return Result;
                Len = ReadLength(Buffer, Size - Pos, Pos);
                Pos += 4;
                if ((Len < 0) || (Size - Pos < Len))
                    return Result;
                SBUtils.__Global.SetLength(ref FDSSY, Len);
                SBUtils.__Global.SBMove(Buffer, Pos, FDSSY, 0, Len);
                // Success requires all four values; TrimParams then runs on the filled fields.
                TrimParams();
                Result = true;
            }
            catch (Exception FF)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(FF)) throw;
            }
            return Result;
        }

		/// <summary>
		/// Parses an ECDSA public blob for the curve already stored in FCurveID, so the caller must
		/// set FCurveID to a valid index first. The blob holds three length-prefixed fields: the
		/// key type, the curve identifier alone, and the encoded point. The key type must equal
		/// SSH_ECDSA_ID followed by the curve identifier.
		/// </summary>
		protected internal bool ParsePublicKeyECDSA(byte[] Buffer, int Size)
		{
            byte[] Identifier = null;
            SBUtils.__Global.SetLength(ref FECCQX, 0);
            SBUtils.__Global.SetLength(ref FECCQY, 0);
            bool Result = false;
			try
			{
				int Pos = 0;
				int Length;
				int IdentifierLength;
				try
				{
					Identifier = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[FCurveID]);
					IdentifierLength = (SBSSHConstants.__Global.SSH_ECDSA_ID != null ? SBSSHConstants.__Global.SSH_ECDSA_ID.Length : 0) + (Identifier != null ? Identifier.Length : 0);
					// check key type string
					Length = ReadLength(Buffer, Size - Pos, Pos);
					Pos += 4;
					if ((Length < 0) || (Size - Pos < Length))
						return Result;
					// The key type length must equal the combined length of its two parts exactly,
					// and both parts must match. A different curve's name is therefore rejected
					// even when the prefix is the same.
					if (Length != IdentifierLength)
						return Result;
					if (!SBUtils.__Global.CompareMem(Buffer, Pos, SBSSHConstants.__Global.SSH_ECDSA_ID, 0, SBSSHConstants.__Global.SSH_ECDSA_ID != null ? SBSSHConstants.__Global.SSH_ECDSA_ID.Length : 0))
						return Result;
					if (!SBUtils.__Global.CompareMem(Buffer, Pos + (SBSSHConstants.__Global.SSH_ECDSA_ID != null ? SBSSHConstants.__Global.SSH_ECDSA_ID.Length : 0), Identifier, 0, Identifier != null ? Identifier.Length : 0))
						return Result;
					Pos += Length;
					
					// check input string
					Length = ReadLength(Buffer, Size - Pos, Pos);
					Pos += 4;
					if ((Length < 0) || (Size - Pos < Length))
						return Result;
					if (Length != (Identifier != null ? Identifier.Length : 0))
						return Result;
					if (!SBUtils.__Global.CompareMem(Buffer, Pos, Identifier, 0, Identifier != null ? Identifier.Length : 0))
						return Result;
					Pos += Length;
				}
				finally
				{
					// The identifier bytes are released here, after both checks and before the
					// point is read.
					SBUtils.__Global.ReleaseArray(ref Identifier);
				}

				// check for point encoding
				Length = ReadLength(Buffer, Size - Pos, Pos);
				Pos += 4;
				if ((Length < 0) || (Size - Pos < Length))
					return Result;
                // The point must start with byte 4, followed by X and Y of equal size, so each
                // takes half of the remaining length. For a 65-byte field, (65 - 1) >> 1 gives 32
                // bytes for X at Pos and 32 bytes for Y at Pos + 32.
                if (Buffer[Pos] != 4)
					return Result;
				Pos++;
				// read point here
				Length = (Length - 1) >> 1;
				SBUtils.__Global.SetLength(ref FECCQX, Length);
				SBUtils.__Global.SetLength(ref FECCQY, Length);
				SBUtils.__Global.SBMove(Buffer, Pos, FECCQX, 0, Length);
				SBUtils.__Global.SBMove(Buffer, Pos + Length, FECCQY, 0, Length);

				// FPrivKeyOffset records the first byte after Y, where any data following the
				// point in the buffer begins.
				FPrivKeyOffset = Pos + Length * 2;
				TrimParams();
				Result = true;
			}
			catch (Exception FF)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(FF)) throw;
			}
			return Result;
        }

        /// <summary>
        /// Rebuilds the SSH key blob for the current FAlgorithm from the parsed fields and returns
        /// it. As a side effect it refreshes FPublicKeyBlob in an algorithm-specific form. Any
        /// other FAlgorithm value returns an empty array and leaves FPublicKeyBlob untouched.
        /// </summary>
        protected internal byte[] GetKeyBlob()
        {
            byte[] TmpBuf = null;
            object Obj;
            SBUtils.__Global.SetLength(ref TmpBuf, 0);
            switch (FAlgorithm)
            {
                case SSHKeyAlgorithmRSA:
                    {
                        // The returned blob is the RSA prefix followed by the exponent and then
                        // the modulus, each passed through WriteInt, in the order
                        // ParsePublicKeyRSA reads them. FPublicKeyBlob is filled by two
                        // EncodePublicKey calls. The first, made with a zero length, sets
                        // BufOutputLen, which sizes the array for the second call that writes the
                        // encoding.
                        TmpBuf = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_RSA, __Global.WriteInt(FRSAPublicExponent), __Global.WriteInt(FRSAPublicModulus) });
                        int BufOutputLen = 0;
                        SBPublicKeyCrypto.TElRSAKeyMaterial RSAKeyMaterial;
                        RSAKeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial();
                        try
                        {
                            RSAKeyMaterial.EncodePublicKey(FRSAPublicModulus, FRSAPublicExponent, SBUtils.__Global.EmptyArray(), ref FPublicKeyBlob, ref BufOutputLen, true);
                            SBUtils.__Global.SetLength(ref FPublicKeyBlob, BufOutputLen);
                            RSAKeyMaterial.EncodePublicKey(FRSAPublicModulus, FRSAPublicExponent, SBUtils.__Global.EmptyArray(), ref FPublicKeyBlob, ref BufOutputLen, true);
                            SBUtils.__Global.SetLength(ref FPublicKeyBlob, BufOutputLen);
                        }
                        finally
                        {
                            // The key material object is freed in finally so that it does not
                            // outlive a failed encode.
                            Obj = RSAKeyMaterial;
                            SBUtils.__Global.FreeAndNil(ref Obj);
                            RSAKeyMaterial = null;
                        }
                        break;
                    }
                case SSHKeyAlgorithmDSS:
                    {
                        // Here FPublicKeyBlob is an ASN.1 INTEGER holding only Y, produced with
                        // the same two-call size-then-write pattern as the RSA branch. The
                        // returned blob carries P, Q, G and Y in parse order.
                        TmpBuf = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_DSS, __Global.WriteInt(FDSSP), __Global.WriteInt(FDSSQ), __Global.WriteInt(FDSSG), __Global.WriteInt(FDSSY) });
                        TElASN1SimpleTag t = TElASN1SimpleTag.CreateInstance();
                        t.TagId = SBASN1.__Global.SB_ASN1_INTEGER;
                        t.Content = FDSSY;
                        int BufOutputLen = 0;
                        t.SaveToBuffer(ref FPublicKeyBlob, ref BufOutputLen);
                        SBUtils.__Global.SetLength(ref FPublicKeyBlob, BufOutputLen);
                        t.SaveToBuffer(ref FPublicKeyBlob, ref BufOutputLen);
                        Obj = t;
                        SBUtils.__Global.FreeAndNil(ref Obj);
                        t = null;
                        break;
                    }
                case SSHKeyAlgorithmECDSA:
                    {
                        // Curve index 12 selects the curve25519 prefix. Otherwise both branches
                        // build the same layout: prefix, raw curve identifier, the identifier
                        // again through WriteInt, then byte 4 plus X plus Y through WriteInt.
                        if (FCurveID == SSHCurveIDCurve25519)
                        {
                            TmpBuf = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[FCurveID]), __Global.WriteInt(SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[FCurveID])), __Global.WriteInt(SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { SBUtils.__Global.GetByteArrayFromByte(4), FECCQX, FECCQY })) });
                        }
                        else
                        {
                            TmpBuf = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[FCurveID]), __Global.WriteInt(SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[FCurveID])), __Global.WriteInt(SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { SBUtils.__Global.GetByteArrayFromByte(4), FECCQX, FECCQY })) });
                        }
                        // FPublicKeyBlob becomes the bare point, byte 4 followed by X and Y, with
                        // no length field.
                        FPublicKeyBlob = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { SBUtils.__Global.GetByteArrayFromByte(4), FECCQX, FECCQY });
                        break;
                    }
            }
            return TmpBuf;
        }

        /// <summary>
        /// Loads Buffer as a PKCS#8 private key with the passphrase and, for RSA or DSA key
        /// algorithm identifiers, copies the decoded values into the key's fields. Any other
        /// algorithm, a load status other than 0, or an RSA key with a zero size returns false.
        /// </summary>
        protected internal bool ParsePrivateKeyPKCS8(byte[] Buffer, int Size, string Passphrase)
		{
            byte[] KeyMaterial = null;
			byte[] NullBuf = null;
            object Obj;
            SBUtils.__Global.SetLength(ref KeyMaterial, 0);
            SBPKCS8.TElPKCS8PrivateKey PrivateKey = new SBPKCS8.TElPKCS8PrivateKey();
            bool Result;
			int TmpSize;
			int RSAPublicExponentSize, RSAPrivateExponentSize, DSAXSize, DSAYSize, KeySize;
			SBPublicKeyCrypto.TElRSAKeyMaterial RSAMaterial;			
            try
            {
                Result = PrivateKey.LoadFromBuffer(Buffer, 0, Size, Passphrase) == 0;
                if (Result)
                {
                    KeyMaterial = PrivateKey.KeyMaterial;
                    TmpSize = KeyMaterial != null ? KeyMaterial.Length : 0;
                    // Decoding is done twice. The first DecodePrivateKey call passes empty
                    // buffers, so it only reports the modulus, public exponent and private
                    // exponent sizes. The fields are then sized, and the second call fills them.
                    if (SBUtils.__Global.CompareContent(PrivateKey.KeyAlgorithm, SBConstants.__Global.SB_OID_RSAENCRYPTION))
                    {
                        FAlgorithm = SSHKeyAlgorithmRSA;
                        RSAPublicExponentSize = 0;
                        RSAPrivateExponentSize = 0;            
                        KeySize = 0;
                        RSAMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial();
                        try
                        {
                            NullBuf = null;
                            RSAMaterial.DecodePrivateKey(KeyMaterial, 0, TmpSize, ref NullBuf, 0, ref KeySize, ref NullBuf, 0, ref RSAPublicExponentSize, ref NullBuf, 0, ref RSAPrivateExponentSize);
                            // All three sizes must be positive; otherwise the key is rejected
                            // before any field is resized.
                            if ((RSAPrivateExponentSize > 0) && (RSAPublicExponentSize > 0) && (KeySize > 0))
                            {
                                SBUtils.__Global.SetLength(ref FRSAPublicModulus, KeySize);
                                SBUtils.__Global.SetLength(ref FRSAPublicExponent, RSAPublicExponentSize);
                                SBUtils.__Global.SetLength(ref FRSAPrivateExponent, RSAPrivateExponentSize);
                                if (!RSAMaterial.DecodePrivateKey(KeyMaterial, 0, TmpSize, ref FRSAPublicModulus, 0, ref KeySize, ref FRSAPublicExponent, 0, ref RSAPublicExponentSize, ref FRSAPrivateExponent, 0, ref RSAPrivateExponentSize))
                                {
                                    Result = false;
                                    return Result;
                                }
                            }
                            else
                            {
                                Result = false;
                                return Result;
                            }
                        }
                        finally
                        {
                            Obj = RSAMaterial;
                            SBUtils.__Global.FreeAndNil(ref Obj);
                            RSAMaterial = null;
                        }
                        // On success FKeyBlob holds a copy of the raw PKCS#8 key material.
                        TrimParams();
                        SBUtils.__Global.SetLength(ref FKeyBlob, TmpSize);
                        SBUtils.__Global.SBMove(KeyMaterial, 0, FKeyBlob, 0, TmpSize);
                    }
                    else if (SBUtils.__Global.CompareContent(PrivateKey.KeyAlgorithm, SBConstants.__Global.SB_OID_DSA))
                    {
                        FAlgorithm = SSHKeyAlgorithmDSS;
                        KeySize = 0;
                        int DSAQLength = 0;
                        int DSAGLength = 0;
                        DSAYSize = 0;
                        DSAXSize = 0;                        
                        SBPublicKeyCrypto.TElDSAKeyMaterial DSAMaterial;
                        DSAMaterial = new SBPublicKeyCrypto.TElDSAKeyMaterial();
                        try
                        {
                            NullBuf = null;
                            // The same size-query-then-fill pattern is used for P, Q, G, Y and X;
                            // here KeySize carries the length of P.
                            DSAMaterial.DecodePrivateKey(KeyMaterial, 0, TmpSize, ref NullBuf, 0, ref KeySize, ref NullBuf, 0, ref DSAQLength, ref NullBuf, 0, ref DSAGLength, ref NullBuf, 0, ref DSAYSize, ref NullBuf, 0, ref DSAXSize);
                            if ((DSAXSize > 0) && (DSAYSize > 0) && (KeySize > 0) && (DSAQLength > 0) && (DSAGLength > 0))
                            {
                                SBUtils.__Global.SetLength(ref FDSSP, KeySize);
                                SBUtils.__Global.SetLength(ref FDSSQ, DSAQLength);
                                SBUtils.__Global.SetLength(ref FDSSG, DSAGLength);
                                SBUtils.__Global.SetLength(ref FDSSY, DSAYSize);
                                SBUtils.__Global.SetLength(ref FDSSX, DSAXSize);
                                // If the first pass reports a zero size or the second pass fails,
                                // ExtractDSAParamsFromPKCS8 decides the result instead, and this
                                // method then does not set FKeyBlob.
                                if (!DSAMaterial.DecodePrivateKey(KeyMaterial, 0, TmpSize, ref FDSSP, 0, ref KeySize, ref FDSSQ, 0, ref DSAQLength, ref FDSSG, 0, ref DSAGLength, ref FDSSY, 0, ref DSAYSize, ref FDSSX, 0, ref DSAXSize))
                                {
                                    Result = ExtractDSAParamsFromPKCS8(PrivateKey);
                                    return Result;
                                }
                            }
                            else
                            {
                                Result = ExtractDSAParamsFromPKCS8(PrivateKey);
                                return Result;
                            }
                            SBUtils.__Global.SetLength(ref FKeyBlob, TmpSize);
                            SBUtils.__Global.SBMove(KeyMaterial, 0, FKeyBlob, 0, TmpSize);
                        }
                        finally
                        {
                            Obj = DSAMaterial;
                            SBUtils.__Global.FreeAndNil(ref Obj);
                            DSAMaterial = null;
                        }
                    }
                    else Result = false;
                }
            }
            finally
            {
                // PrivateKey and both scratch arrays are released on every path, including the
                // early returns inside the algorithm branches.
                Obj = PrivateKey;
                SBUtils.__Global.FreeAndNil(ref Obj);
                PrivateKey = null;
                SBUtils.__Global.ReleaseArray(ref KeyMaterial);
                SBUtils.__Global.ReleaseArray(ref NullBuf);
            }
			return Result;            
        }
    }
}

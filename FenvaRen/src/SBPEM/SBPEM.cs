/*
 * Converts between binary data and PEM text. EncodeEx wraps data in BEGIN and END lines named by a
 * caller-supplied header. It can also encrypt the data under a passphrase, recording the cipher
 * and IV in Proc-Type and DEK-Info header lines. Decode reverses this and reports most failures as
 * status codes. In both directions DeriveKey turns the passphrase into a cipher key salted with
 * the IV, and ciphers come from a factory that is freed right after use. Encode and the shorter
 * EncodeEx overload only pick defaults and forward; the remaining helpers test input shape or turn
 * a status into an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using SBConstants;
using SBSymmetricCrypto;
using SBRandom;
using SBStrUtils;
using SBUtils;
using SBEncoding;
using SBHashFunction;
namespace SBPEM
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class __Global
	{
		/// <summary>
		/// Decodes the hexadecimal text of a DEK-Info IV (ASCII bytes) into binary. Characters
		/// that are not hex digits, such as a trailing line break, are skipped; an odd digit left
		/// over at the end is dropped.
		/// </summary>
		internal static byte[] HexBufferToBuffer(byte[] Buffer)
		{
			int Len = (Buffer != null) ? Buffer.Length : 0;
			// Two hex digits make one byte, so Len / 2 is the most bytes the input can yield;
			// skipped characters only lower the count.
			byte[] Result = new byte[Len / 2];
			int Count = 0;
			int High = -1;
			for (int I = 0; I < Len; I++)
			{
				int C = Buffer[I];
				int V;
				if (C >= '0' && C <= '9')
					V = C - '0';
				else if (C >= 'A' && C <= 'F')
					V = C - 'A' + 10;
				else if (C >= 'a' && C <= 'f')
					V = C - 'a' + 10;
				else
					continue;
				// High holds a pending high nibble, or -1 when none is pending. For "0A1B\r\n",
				// Len is 6 and the buffer has 3 slots; 0 and A form 0x0A, 1 and B form 0x1B, and
				// the CR and LF are skipped.
				if (High < 0)
					High = V;
				else
				{
					Result[Count++] = (byte)((High << 4) | V);
					High = -1;
				}
			}
			// Trims the buffer to the bytes actually written, so the example above returns 2
			// bytes, not 3.
			SBUtils.__Global.SetLength(ref Result, Count);
			return Result;
		}

		/// <summary>
		/// Status codes returned by Decode. RaisePEMError turns each non-zero one into an exception
		/// with its message.
		/// </summary>
		public const int PEM_DECODE_RESULT_OK = 0;

		public const int PEM_DECODE_RESULT_INVALID_FORMAT = 7425;

		public const int PEM_DECODE_RESULT_INVALID_PASSPHRASE = 7426;

		public const int PEM_DECODE_RESULT_NOT_ENOUGH_SPACE = 7427;

		public const int PEM_DECODE_RESULT_UNKNOWN_CIPHER = 7428;

		public static readonly SBConstants.TByteArrayConst PEM_BEGIN_CERTIFICATE_LINE = "-----BEGIN CERTIFICATE-----";

		public static readonly SBConstants.TByteArrayConst PEM_END_CERTIFICATE_LINE = "-----END CERTIFICATE-----";

		/// <summary>
		/// Marker searched for in the header block of an encrypted PEM to find the line naming the
		/// cipher and IV.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst PEM_BUFFER_DEK_INFO = "DEK-Info:";

		internal const string sInvalidPEMFormat = @"Invalid file format (possibly not a PEM?)";

		internal const string sIncorrectPassphrase = @"Incorrect password";

		internal const string sNotEnoughBufferSpace = @"Not enough buffer space";

		internal const string sUnknownCipher = @"Unsupported data encryption method";

		public static bool Encode
		(byte[] InBuffer, 
			ref byte[] OutBuffer, 
			ref int OutSize, 
			string Header, 
			bool Encrypt, 
			string PassPhrase)
		{
			bool result = false;
			int Algorithm;
			// With encryption, picks the code that EncodeEx labels DES-EDE3-CBC. Without it, picks
			// the code EncodeEx treats as "copy unencrypted".
			if (Encrypt)
			{
				Algorithm = 28675;
			}
			else
			{
				Algorithm = 28682;
			}
			result = EncodeEx(InBuffer, ref OutBuffer, ref OutSize, Header, Algorithm, PassPhrase);
			return result;
		}

		public static bool EncodeEx
		(byte[] InBuffer, 
			ref byte[] OutBuffer, 
			ref int OutSize, 
			string Header, 
			int EncryptionAlgorithm, 
			string PassPhrase)
		{
			bool result = false;
			// Fills in CBC mode, so this overload offers only the CBC ciphers listed in the full
			// EncodeEx.
			result = EncodeEx(InBuffer, ref OutBuffer, ref OutSize, Header, EncryptionAlgorithm, TSBSymmetricCryptoMode.cmCBC
				, PassPhrase);
			return result;
		}

		public static bool EncodeEx
		(byte[] InBuffer, 
			ref byte[] OutBuffer, 
			ref int OutSize, 
			string Header, 
			int EncryptionAlgorithm, 
			TSBSymmetricCryptoMode EncryptionMode, 
			string PassPhrase)
		{
			bool result = false;
			byte[] Out = null;
            byte[] B64Out = null;
			byte[] IV = null;
			string dekInfoStr = null;
			byte[] resultOut = null;
			byte[] AnsiPassPhrase = SBUtils.__Global.EmptyArray();
			byte[] outPart = SBUtils.__Global.EmptyArray();
			byte[] out2_ = SBUtils.__Global.EmptyArray();
			
			try
			{
                result = false;
                // Every algorithm code other than 28682 takes the encrypted path. 28682 takes the
                // else branch, which copies the input as is and adds no Proc-Type header.
                if (EncryptionAlgorithm != 28682)
                {
                    // Only these algorithm/mode pairs have a DEK-Info label. Any other pair sets
                    // OutSize to 0 and returns false before a cipher is created.
                    if (EncryptionMode == TSBSymmetricCryptoMode.cmCBC)
                    {
                        if (EncryptionAlgorithm == 28674)
                        {
                            dekInfoStr = "DEK-Info: DES-CBC,";
                        }
                        else if (EncryptionAlgorithm == 28675)
                        {
                            dekInfoStr = "DEK-Info: DES-EDE3-CBC,";
                        }
                        else if (EncryptionAlgorithm == 28677)
                        {
                            dekInfoStr = "DEK-Info: AES-128-CBC,";
                        }
                        else if (EncryptionAlgorithm == 28678)
                        {
                            dekInfoStr = "DEK-Info: AES-192-CBC,";
                        }
                        else if (EncryptionAlgorithm == 28679)
                        {
                            dekInfoStr = "DEK-Info: AES-256-CBC,";
                        }
                        else
                        {
                            OutSize = 0;
                            return result;
                        }
                    }
                    else if (EncryptionMode == TSBSymmetricCryptoMode.cmCFB8)
                    {
                        if (EncryptionAlgorithm == 28675)
                        {
                            dekInfoStr = "DEK-Info: DES-EDE3-CFB,";
                        }
                        else
                        {
                            OutSize = 0;
                            return result;
                        }
                    }
                    else
                    {
                        OutSize = 0;
                        return result;
                    }
                    SBSymmetricCrypto.TElSymmetricCryptoFactory Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
                    SBSymmetricCrypto.TElSymmetricCrypto C;
                    try
                    {
                        // If creation fails and the default handler does not ask for a rethrow,
                        // the call ends with OutSize 0 and false. The factory is freed on every
                        // path either way.
                        C = Factory.CreateInstance(EncryptionAlgorithm, EncryptionMode);
                    }
                    catch (Exception E)
                    {
                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                        {
                            throw;
                        }
                        OutSize = 0;
                        return result;
                    }
                    finally
                    {
                        object TempObj = Factory;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        Factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)TempObj;
                    }
                    // The IV is random and one cipher block long. It also serves as the salt for
                    // DeriveKey, so the same passphrase gives a different key on each call.
                    SBUtils.__Global.SetLength(ref IV, C.BlockSize);
                    SBRandom.__Global.SBRndGenerate(IV, 0, IV != null ? ((System.Array)IV).Length : (int)0);
                    AnsiPassPhrase = DeriveKey(SBUtils.__Global.BytesOfString(PassPhrase), IV, C.KeySize);
                    SBSymmetricCrypto.TElSymmetricKeyMaterial Mat = new SBSymmetricCrypto.TElSymmetricKeyMaterial(
                        (SBCryptoProv.TElCustomCryptoProvider)null);
                    Mat.Key = AnsiPassPhrase;
                    Mat.IV = IV;
                    C.KeyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)Mat;
                    // CBC output gets PKCS5 padding, which Decode later strips by reading the last
                    // byte. CFB8 works on single bytes and needs no padding.
                    if (EncryptionMode == TSBSymmetricCryptoMode.cmCBC)
                    {
                        C.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
                    }
                    else
                    {
                        C.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
                    }
                    try
                    {
                        int OutLen = 0;
                        // The first call is made with an unsized buffer to obtain OutLen. The
                        // buffer is then sized from it, and the second call writes the ciphertext.
                        C.Encrypt(InBuffer, 0, InBuffer != null ? ((System.Array)InBuffer).Length : (int)0
                            , ref Out, 0, ref OutLen);
                        SBUtils.__Global.SetLength(ref Out, OutLen);
                        C.Encrypt(InBuffer, 0, InBuffer != null ? ((System.Array)InBuffer).Length : (int)0
                            , ref Out, 0, ref OutLen);
                        SBUtils.__Global.SetLength(ref Out, OutLen);
                    }
                    finally
                    {
                        object TempObj = C;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        C = (SBSymmetricCrypto.TElSymmetricCrypto)TempObj;
                        TempObj = Mat;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        Mat = (SBSymmetricCrypto.TElSymmetricKeyMaterial)TempObj;
                    }
                	byte[] _out1 = SBUtils.__Global.BytesOfString("Proc-Type: 4,ENCRYPTED\r\n");
                    byte[] _out2 = SBUtils.__Global.BytesOfString(dekInfoStr);
                    resultOut = SBUtils.__Global.SBConcatArrays(_out1, _out2);
					SBUtils.__Global.ReleaseArray(ref _out1);
					SBUtils.__Global.ReleaseArray(ref _out2);
					int index = 0;
                    // Appends each IV byte as two uppercase hex digits after the DEK-Info label,
                    // so byte 0x0A becomes "0A". HexBufferToBuffer reads this back in Decode.
                    int last = Convert.ToInt32(IV != null ? ((System.Array)IV).Length : (int)0) - 1;
					if (index <= last)
					{
						last++;
						do
						{
                            _out1 = resultOut;
                            _out2 = SBUtils.__Global.BytesOfString(IV[index].ToString("X2"));
                            resultOut = SBUtils.__Global.SBConcatArrays(_out1, _out2);
							SBUtils.__Global.ReleaseArray(ref _out1);
							SBUtils.__Global.ReleaseArray(ref _out2);
							index++;							
						}
						while (index != last);
					}
                    byte[] _out3 = resultOut;
                    // The header block ends with a blank line, which separates it from the Base64
                    // body.
                    resultOut = SBUtils.__Global.SBConcatArrays(resultOut, (byte[])
						SBConstants.__Global.CRLFCRLFByteArray);
					SBUtils.__Global.ReleaseArray(ref _out3);
				}
				else
				{
					// Unencrypted path: the body is the input itself and there is no header block.
					SBUtils.__Global.SetLength(ref Out, InBuffer != null ? ((System.Array)InBuffer).Length : (int)0);
					SBUtils.__Global.SBMove(InBuffer, 0, Out, 0, Out != null ? ((System.Array)Out).Length : (int)0);
					resultOut = SBUtils.__Global.EmptyArray();
				}
				int B64Size = 0;
				// Same two-pass sizing as the encryption: the first call learns B64Size, the
				// second fills the sized buffer, and only its result is checked.
				SBEncoding.__Global.Base64Encode(Out, ref B64Out, ref B64Size, true);
				SBUtils.__Global.SetLength(ref B64Out, B64Size);
				if (!SBEncoding.__Global.Base64Encode(Out, ref B64Out, ref B64Size, true))
				{
					return result;
				}
				SBUtils.__Global.SetLength(ref B64Out, B64Size);
                byte[] _null = SBUtils.__Global.BytesOfString(Header);
				// The opening part is the begin marker, the caller's header, the closing dashes, a
				// line break and the optional Proc-Type/DEK-Info block.
				outPart = SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{(byte[])SBConstants.__Global.BeginLineByteArray, _null, (byte[])SBConstants.__Global.FiveDashesByteArray, (byte[])SBConstants.__Global.CRLFByteArray, resultOut});
				SBUtils.__Global.ReleaseArray(ref _null);
				_null = SBUtils.__Global.BytesOfString(Header);
				// The closing part places the end marker on its own line after the Base64 text and
				// repeats the same header name.
				out2_ = SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{(byte[])SBConstants.__Global.CRByteArray, (byte[])
					SBConstants.__Global.LFEndLineByteArray, _null, (byte[])SBConstants.__Global.FiveDashesByteArray, (byte[])
					SBConstants.__Global.CRLFByteArray});
				SBUtils.__Global.ReleaseArray(ref _null);
				int outPartLen = outPart != null ? ((System.Array)outPart).Length : (int)0;
				int out2_Len = out2_ != null ? ((System.Array)out2_).Length : (int)0;
				// Size rules: OutSize -1 means the buffer is allocated here. Any smaller value is
				// rejected with the needed size written back and false returned. Example: 60 + 30
				// + 100 gives needed 190; OutSize 150 becomes 190.
				int needed = outPartLen + out2_Len + B64Size;
				if (OutSize < needed && OutSize != -1)
				{
					OutSize = needed;
					return result;
				}
				if (OutSize == -1)
				{
					SBUtils.__Global.SetLength(ref OutBuffer, needed);
				}
				// Writes the parts in order: opening part at 0, Base64 after it, closing part
				// after both. OutSize reports the total.
				SBUtils.__Global.SBMove(outPart, 0, OutBuffer, 0, outPart != null ? ((System.Array)outPart).Length
					 : (int)0);
				SBUtils.__Global.SBMove(B64Out, 0, OutBuffer, outPart != null ? ((System.Array)outPart).Length
					 : (int)0, B64Out != null ? ((System.Array)B64Out).Length : (int)0);
				SBUtils.__Global.SBMove(out2_, 0, OutBuffer, (outPart != null ? ((System.Array)outPart).Length : 
					(int)0) + (B64Out != null ? ((System.Array)B64Out).Length : (int)0), out2_ != null ? ((System.Array
					)out2_).Length : (int)0);
				OutSize = needed;
				result = true;
			}
			finally
			{
				// Releases the ciphertext, Base64 text, derived key and IV on every exit,
				// including early returns.
				SBUtils.__Global.ReleaseArray(ref Out);
                SBUtils.__Global.ReleaseArray(ref B64Out);
				SBUtils.__Global.ReleaseArray(ref AnsiPassPhrase);
				SBUtils.__Global.ReleaseArray(ref IV);
			}
            return result;
		}

		public static int Decode
		(byte[] InBuffer, 
			ref byte[] OutBuffer, 
			string PassPhrase, 
			ref int OutSize, 
			ref string Header)
		{
			int result = 0;
			byte[] IV = null;
			byte[] AnsiPassPhrase = null;
			byte[] Processed = null;
			byte[] p1Header = null;
			byte[] dekInfo = null;
			byte[] tmp = null;
			byte[] res = null;
			
			try
			{
				result = 0;
				// Works on a copy of the input, so the caller's buffer is never changed.
				int InSize = InBuffer != null ? ((System.Array)InBuffer).Length : (int)0;
				SBUtils.__Global.SetLength(ref Processed, InSize);
				SBUtils.__Global.SBMove(InBuffer, 0, Processed, 0, InSize);
				int pos = SBStrUtils.__Global.SBPos(SBConstants.__Global.BeginLineByteArray, Processed, 0);
				if (pos < 0)
				{
					result = PEM_DECODE_RESULT_INVALID_FORMAT;
					return result;
				}
                // The closing dashes are searched for only after the begin marker. The text
                // between the two becomes Header, for example the label that EncodeEx received.
                int pos2 = SBStrUtils.__Global.SBPos(SBConstants.__Global.FiveDashesByteArray, Processed, pos + SBUtils.__Global.ConstLength(SBConstants.__Global.BeginLineByteArray));
				if (pos2 < 0)
				{
					result = PEM_DECODE_RESULT_INVALID_FORMAT;
					return result;
				}
				int count = 0;
				int headerLength = Processed != null ? ((System.Array)Processed).Length : (int)0;
				// Counts the spaces, tabs, CRs and LFs after the closing dashes, so the remaining
				// data starts at the first byte of content.
				for (int index = pos2 + SBUtils.__Global.ConstLength(SBConstants.__Global.FiveDashesByteArray); index < headerLength;index++)
				{
					byte ch = Processed[index];
					if (ch != System.Convert.ToByte(' ') && ch != System.Convert.ToByte('\t') && ch !=
						 System.Convert.ToByte('\r') && ch != System.Convert.ToByte('\n'))
					{
						break;
					}
					count++;
				}
				Header = SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBCopy(Processed, pos + SBUtils.__Global.ConstLength
					(SBConstants.__Global.BeginLineByteArray), pos2 - pos - SBUtils.__Global.ConstLength(SBConstants.__Global
					.BeginLineByteArray)));
				Processed = SBStrUtils.__Global.SBCopy(Processed, pos2 + SBUtils.__Global.ConstLength(SBConstants.__Global
					.FiveDashesByteArray) + count, Processed != null ? ((System.Array)Processed).Length : (int)0
					);
				// Data that starts with "Proc-Type" right after the begin line is treated as
				// encrypted. Anything else goes to the plain Base64 branch below.
				if (SBStrUtils.__Global.SBPos(SBUtils.__Global.BytesOfString("Proc-Type"), Processed, 0) == 0)
				{
					// The header block ends at the first blank line. Three line-ending forms are
					// tried in turn, and eoi marks where that blank line starts.
					int eoi = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRCRLFCRCRLFByteArray, Processed, 0);
					if (eoi < 0)
					{
						eoi = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFLFByteArray, Processed, 0);
						if (eoi < 0)
						{
							eoi = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFCRLFByteArray, Processed, 0
								);
						}
					}
					p1Header = SBStrUtils.__Global.Copy(Processed, 0, eoi);
					// Drops leading lines from the header block until the DEK-Info marker starts
					// the block or is no longer found.
					while (true)
					{
						if (SBStrUtils.__Global.SBPos(PEM_BUFFER_DEK_INFO, p1Header, 0) <= 0)
						{
							break;
						}
						pos2 = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFByteArray, p1Header, 0);
						tmp = p1Header;
						p1Header = SBStrUtils.__Global.Copy(p1Header, pos2 + 1, p1Header != null 
							? ((System.Array)p1Header).Length : (int)0);
						SBUtils.__Global.ReleaseArray(ref tmp);
					}
					// Expects "DEK-Info: NAME,HEX". It cuts the line at its LF, drops everything
					// up to the first space, and takes the text before the comma as the cipher
					// name.
					if (SBStrUtils.__Global.SBPos(PEM_BUFFER_DEK_INFO, p1Header, 0) == 0)
					{
						pos2 = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFByteArray, p1Header, 0);
						if (pos2 >= 0)
						{
							tmp = p1Header;
							p1Header = SBStrUtils.__Global.Copy(p1Header, 0, pos2 - 0);
							SBUtils.__Global.ReleaseArray(ref tmp);
						}
						pos2 = SBStrUtils.__Global.SBPos(SBConstants.__Global.SpaceByteArray, p1Header, 0);
						tmp = p1Header;
						p1Header = SBStrUtils.__Global.Copy(p1Header, pos2 + 1, p1Header != null ? ((System.Array
							)p1Header).Length : (int)0);
						SBUtils.__Global.ReleaseArray(ref tmp);
						pos2 = SBStrUtils.__Global.SBPos(SBConstants.__Global.CommaByteArray, p1Header, 0);
						dekInfo = SBStrUtils.__Global.Copy(p1Header, 0, pos2 - 0);
						TSBSymmetricCryptoMode Mode;
						int SBAlgorithm;
						// Every name maps to CBC except DES-EDE3-CFB, which uses CFB8. This
						// matches the labels EncodeEx writes. An unknown name returns
						// PEM_DECODE_RESULT_UNKNOWN_CIPHER.
						Mode = TSBSymmetricCryptoMode.cmCBC;
						if (SBUtils.__Global.CompareContent(SBUtils.__Global.BytesOfString("DES-CBC"), dekInfo))
						{
                            SBAlgorithm = 28674;
						}
						else if (SBUtils.__Global.CompareContent(SBUtils.__Global.BytesOfString("DES-EDE3-CBC"), dekInfo))
						{
                            SBAlgorithm = 28675;
						}
						else if (SBUtils.__Global.CompareContent(SBUtils.__Global.BytesOfString("DES-EDE3-CFB"), dekInfo))
						{
                            SBAlgorithm = 28675;
							Mode = TSBSymmetricCryptoMode.cmCFB8;
						}
						else if (SBUtils.__Global.CompareContent(SBUtils.__Global.BytesOfString("AES-128-CBC"), dekInfo))
						{
                            SBAlgorithm = 28677;
						}
						else if (SBUtils.__Global.CompareContent(SBUtils.__Global.BytesOfString("AES-192-CBC"), dekInfo))
						{
                            SBAlgorithm = 28678;
						}
						else if (SBUtils.__Global.CompareContent(SBUtils.__Global.BytesOfString("AES-256-CBC"), dekInfo))
						{
                            SBAlgorithm = 28679;
						}
						else
						{
							result = PEM_DECODE_RESULT_UNKNOWN_CIPHER;
							return result;
						}
						tmp = SBStrUtils.__Global.SBCopy(p1Header, pos2 + 1, p1Header != null ? ((System.Array
							)p1Header).Length : (int)0);
						// The hex after the comma becomes the IV. A trailing line break is skipped
						// by HexBufferToBuffer.
						IV = HexBufferToBuffer(tmp);
						SBUtils.__Global.ReleaseArray(ref tmp);
						// The caller's OutSize on entry sets the size of the buffer that receives
						// the decoded Base64.
						SBUtils.__Global.SetLength(ref tmp, OutSize);
						// The Base64 body runs from two bytes past the header end up to the end
						// line, found in its LF form or else its CR form.
						pos2 = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFEndLineByteArray, Processed, 0);
						if (pos2 < 0)
						{
							pos2 = SBStrUtils.__Global.SBPos(SBConstants.__Global.CREndLineByteArray, Processed, 0);
						}
						if (pos2 >= 0)
						{
							SBUtils.__Global.SetLength(ref res, pos2 - eoi - 2);
							SBUtils.__Global.SBMove(Processed, eoi + 2, res, 0, pos2 - eoi - 2);
						}
						// Status 0 means success. Status 3 maps to NOT_ENOUGH_SPACE and status 1
						// to INVALID_FORMAT.
						int _base64decode = SBEncoding.__Global.Base64Decode(res, ref tmp, ref OutSize);
						if (_base64decode == 0)
						{
							SBUtils.__Global.SetLength(ref OutBuffer, OutSize);
							int outLen = OutSize;
							SBSymmetricCrypto.TElSymmetricCryptoFactory Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
							SBSymmetricCrypto.TElSymmetricCrypto C;
							TElSymmetricKeyMaterial Mat;
							int BlockSize;
							try
							{
								C = Factory.CreateInstance(SBAlgorithm, Mode);
							}
							catch (Exception E)
							{
								if (SBUtils.__Global.DefaultExceptionHandler(E))
								{
									throw;
								}
								result = PEM_DECODE_RESULT_UNKNOWN_CIPHER;
								return result;
							}
							finally
							{
								object TempObj = Factory;
								SBUtils.__Global.FreeAndNil(ref TempObj);
								Factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)TempObj;
							}
							Mat = new TElSymmetricKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
							try
							{
								// The key is derived exactly as in EncodeEx: passphrase bytes
								// salted with the IV, sized to the cipher's key length. An IV
								// whose length differs from the block size is rejected as
								// INVALID_FORMAT.
								AnsiPassPhrase = DeriveKey(SBUtils.__Global.BytesOfString(PassPhrase), IV, C.KeySize);
								BlockSize = C.BlockSize;
								if ((IV != null ? ((System.Array)IV).Length : (int)0) != BlockSize)
								{
									result = PEM_DECODE_RESULT_INVALID_FORMAT;
									return result;
								}
								Mat.Key = AnsiPassPhrase;
								Mat.IV = IV;
								C.KeyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)Mat;
								// Padding is turned off here and removed by hand below, so a wrong
								// passphrase shows up as a bad padding byte, not a cipher error.
								C.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
								C.Decrypt(tmp, 0, OutSize, ref OutBuffer, 0, ref outLen);
							}
							finally
							{
								object TempObj = C;
								SBUtils.__Global.FreeAndNil(ref TempObj);
								C = (SBSymmetricCrypto.TElSymmetricCrypto)TempObj;
								TempObj = Mat;
								SBUtils.__Global.FreeAndNil(ref TempObj);
								Mat = (TElSymmetricKeyMaterial)TempObj;
							}
							// In CBC the last plaintext byte gives the padding length. Example:
							// outLen 32 with last byte 4 gives OutSize 28. A byte larger than the
							// block size is reported as a wrong passphrase.
							if (Mode == TSBSymmetricCryptoMode.cmCBC)
							{
								byte c = OutBuffer[outLen - 1];
								if (BlockSize < 0 || c > (uint)(BlockSize))
								{
									result = PEM_DECODE_RESULT_INVALID_PASSPHRASE;
									return result;
								}
								OutSize = outLen - OutBuffer[outLen - 1];
								SBUtils.__Global.SetLength(ref OutBuffer, OutSize);
							}
							else
							{
								OutSize = outLen;
							}
							if (OutSize < 0)
							{
								result = PEM_DECODE_RESULT_INVALID_PASSPHRASE;
								return result;
							}
							result = 0;
						}
						else if (_base64decode == 3)
						{
							result = PEM_DECODE_RESULT_NOT_ENOUGH_SPACE;
							return result;
						}
						else if (_base64decode == 1)
						{
							result = PEM_DECODE_RESULT_INVALID_FORMAT;
							return result;
						}
					}
					else
					{
						result = PEM_DECODE_RESULT_INVALID_FORMAT;
						return result;
					}
				}
				else
				{
					// Plain path: the Base64 body runs from the start of the remaining data up to
					// the end line.
					pos2 = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFEndLineByteArray, Processed, 0);
					if (pos2 < 0)
					{
						pos2 = SBStrUtils.__Global.SBPos(SBConstants.__Global.CREndLineByteArray, Processed, 0);
					}
					if (pos2 >= 0)
					{
						SBUtils.__Global.SetLength(ref res, pos2);
						SBUtils.__Global.SBMove(Processed, 0, res, 0, pos2);
					}
					// The Base64 decoder's status is mapped onto the PEM codes: 0 stays success, 3
					// becomes NOT_ENOUGH_SPACE, and any other value becomes INVALID_FORMAT.
					result = SBEncoding.__Global.Base64Decode(res, ref OutBuffer, ref OutSize, true);
					SBUtils.__Global.SetLength(ref OutBuffer, OutSize);
					if (result == 0)
					{
						result = 0;
					}
					else if (result == 3)
					{
						result = PEM_DECODE_RESULT_NOT_ENOUGH_SPACE;
					}
					else
					{
						result = PEM_DECODE_RESULT_INVALID_FORMAT;
					}
				}
			}
			finally
			{
				// Releases all working buffers on every exit, early returns included.
				SBUtils.__Global.ReleaseArray(ref IV);
				SBUtils.__Global.ReleaseArray(ref AnsiPassPhrase);
				SBUtils.__Global.ReleaseArray(ref Processed);
				SBUtils.__Global.ReleaseArray(ref p1Header);
				SBUtils.__Global.ReleaseArray(ref dekInfo);
				SBUtils.__Global.ReleaseArray(ref tmp);
				SBUtils.__Global.ReleaseArray(ref res);
			}
            return result;
        }

		/// <summary>
		/// Checks Size bytes from StartIndex as two-byte characters whose second byte is zero. The
		/// first byte must be a Base64 letter, digit, '+', '/', CR, LF, at most two '=' or, after
		/// padding, a zero. Size 0 returns true.
		/// </summary>
		public static bool IsBase64UnicodeSequence
		(byte[] Buffer, 
			int StartIndex, 
			int Size)
		{
			bool result = false;
			result = true;
			int currPos = 0;
			int nPadding = 0;
			while (true)
			{
				if (currPos >= Size)
				{
					break;
				}
				// Any non-zero second byte rejects the whole sequence at once.
				byte b = Buffer[StartIndex + currPos + 1];
				if (b != 0)
				{
					result = false;
					return result;
				}
				char cc = System.Convert.ToChar(Buffer[StartIndex + currPos]);
				if ((cc >= System.Convert.ToChar('A') && cc <= System.Convert.ToChar('Z')) || (cc >= 
					System.Convert.ToChar('a') && cc <= System.Convert.ToChar('z')) || (cc >= System.Convert.ToChar(
					'0') && cc <= System.Convert.ToChar('9')) || cc == System.Convert.ToChar('+') ||
					 cc == System.Convert.ToChar('/'))
				{
					// A data character after '=' means the padding was not at the end, so the
					// sequence is rejected.
					if (nPadding != 0)
					{
						result = false;
						break;
					}
					else
					{
						currPos = currPos + 2;
						continue;
					}
				}
				// A zero character is accepted only after padding has started, for example as
				// trailing fill after "==".
				if (cc == System.Convert.ToChar('\0'))
				{
					if (nPadding <= 0)
					{
						result = false;
						break;
					}
					else
					{
						currPos = currPos + 2;
						continue;
					}
				}
				if (cc == System.Convert.ToChar('\r') || cc == System.Convert.ToChar('\n'))
				{
					currPos = currPos + 2;
					continue;
				}
				// Up to two '=' are allowed. A third returns false.
				if (cc == '=')
				{
					if (nPadding < 2)
					{
						nPadding = nPadding + 1;
						currPos = currPos + 2;
						continue;
					}
					result = false;
					break;
				}
				result = false;
				return result;
			}
			return result;
		}

		/// <summary>
		/// Single-byte form of IsBase64UnicodeSequence with the same rules. Each of the Size bytes
		/// from StartIndex is one character, and Size 0 returns true.
		/// </summary>
		public static bool IsBase64Sequence
		(byte[] Buffer, 
			int StartIndex, 
			int Size)
		{
			bool result = false;
			result = true;
			int nPadding = 0;
			int lastIndex = Size - 1;
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex++;
				do
				{
					char cc = System.Convert.ToChar(Buffer[StartIndex + index]);
					if ((cc >= System.Convert.ToChar('A') && cc <= System.Convert.ToChar('Z')) || (cc >= 
						System.Convert.ToChar('a') && cc <= System.Convert.ToChar('z')) || (cc >= System.Convert.ToChar(
						'0') && cc <= System.Convert.ToChar('9')) || cc == System.Convert.ToChar('+') ||
						 cc == System.Convert.ToChar('/'))
					{
						if (nPadding != 0)
						{
							result = false;
							break;
						}
					}
					else if (cc == System.Convert.ToChar('\0'))
					{
						if (nPadding <= 0)
						{
							result = false;
							break;
						}
					}
					else if (cc != System.Convert.ToChar('\r') && cc != System.Convert.ToChar('\n'))
					{
						// Any byte that is not alphabet, zero or a line break must be '=' while
						// fewer than two have been seen. Otherwise the check fails at once.
						if (cc == '=' && nPadding < 2)
						{
							nPadding++;
						}
						else
						{
							result = false;
							return result;
						}
					}
					index++;
				}
				while (index != lastIndex);
			}
			return result;
		}

		public static bool IsPEMSequence(byte[] Buffer)
		{
			bool result = false;
			byte[] header = SBUtils.__Global.EmptyArray();
			try
			{
				result = false;
				// Input shorter than the 11-byte "-----BEGIN " prefix is rejected before
				// comparing. Only the prefix is checked, not the END line.
				if ((Buffer != null ? ((System.Array)Buffer).Length : (int)0) < 11)
				{
					return result;
				}
				header = SBUtils.__Global.BytesOfString("-----BEGIN ");
				result = SBUtils.__Global.CompareMem(header, 0, Buffer, 0, 11);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref header);
			}
			return result;
		}

		/// <summary>
		/// Throws EElPEMError with the matching message for the four non-zero Decode codes. Any
		/// other value, including PEM_DECODE_RESULT_OK, returns without throwing.
		/// </summary>
		public static void RaisePEMError(int ErrorCode)
		{
			int _case = System.Convert.ToInt32(ErrorCode);
			switch (_case)
			{
				case 7425:
					throw new EElPEMError(ErrorCode, sInvalidPEMFormat);
				case 7426:
					throw new EElPEMError(ErrorCode, sIncorrectPassphrase);
				case 7427:
					throw new EElPEMError(ErrorCode, sNotEnoughBufferSpace);
				case 7428:
					throw new EElPEMError(ErrorCode, sUnknownCipher);
			}
		}

		/// <summary>
		/// Builds a Needed-byte key by chaining digests. Each round hashes the previous digest
		/// (skipped in the first round), the passphrase and the first 8 salt bytes. Digest bytes
		/// are appended until Needed is reached. For example, if each digest is 16 bytes, Needed 24
		/// takes two rounds, 16 + 8 bytes.
		/// </summary>
		internal static byte[] DeriveKey
		(byte[] Passphrase, 
			byte[] Salt, 
			int Needed)
		{
            SBHashFunction.TElHashFunction _MD5;
            byte[] _result = null;
            byte[] _concat1 = null;
			byte[] _result1 = null;
            _MD5 = new SBHashFunction.TElHashFunction(28930, (SBCryptoProv.TElCustomCryptoProvider)null);
			SBUtils.__Global.SetLength(ref _result, Needed);
			SBUtils.__Global.SetLength(ref _concat1, 0);
			int I = 0;
			try
			{
				while (I < Needed)
				{
					if ((_concat1 != null ? ((System.Array)_concat1).Length : (int)0) > 0)
					{
                        _MD5.Update(_concat1, 0, _concat1 != null ? ((System.Array)_concat1).Length : (int)0);
					}
                    _MD5.Update(Passphrase, 0, Passphrase != null ? ((System.Array)Passphrase).Length : (int)0);
					if ((Salt != null ? ((System.Array)Salt).Length : (int)0) > 0)
					{
                        _MD5.Update(Salt, 0, 8);
					}
                    _concat1 = _MD5.Finish();
                    // Reset clears the hash object so the next round starts fresh, with only the
                    // copied digest carried over.
                    _MD5.Reset();
					int __in = 0;
					// Copies only as many digest bytes as are still needed, so the last round may
					// be cut short. Needed 0 skips all rounds and returns an empty array.
					while (I < Needed && __in < (_concat1 != null ? ((System.Array)_concat1).Length : (int)0))
					{
						_result[I] = _concat1[__in];
						I++;
						__in++;
					}
				}
				_result1 = _result;
				object TempObj = _MD5;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				_MD5 = (SBHashFunction.TElHashFunction)TempObj;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref _concat1);
			}
            return _result1;
        }
    }
}
namespace SBPEM
{
	/// <summary>
	/// Exposes the same static PEM members under the name Unit by inheriting from __Global, adding
	/// nothing of its own.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
	}
}

/*
 * Wraps one OpenPGP signature entity and exposes its header fields and typed subpackets as
 * properties. A read-only flag splits the object's life into two stages. While it is false,
 * setters create and fill hashed subpackets. Once loading, copying with signature material, or
 * AssignFromX509 sets it, hashed subpackets can no longer change, and SignerKeyID, Save,
 * SaveToStream and IsTextSignature begin to answer. Reading and writing go either through a stream
 * or through the OnRead and OnWrite callbacks, which are passed to the entity just before its own
 * Load or Save. Most getters choose a result by signature version: version 4 reads a subpacket,
 * versions 2 and 3 return a fixed default, and any other version throws.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using SBUtils;
using SBX509;
using SBPGPEntities;
using SBPGPUtils;
using SBPGPExceptions;
namespace SBPGPKeys
{
	/// <summary>
	/// Owns two objects, the signature entity and the trust object, and frees both in Destroy.
	/// Every property reads or writes the entity directly, so a copy made with Assign shares no
	/// state with its source.
	/// </summary>
	[ComVisible(true), SBTypes.PopulateAsyncMethods(true)]
	public class TElPGPSignature : SBUtils.TSBDisposableBase
	{
		
		#region Private instance fields
		/// <summary>
		/// Cached copy of FSignature.OldPacket. It is kept in step only by SetUseOldPackets; Assign
		/// and the constructors leave it at its default.
		/// </summary>
		internal bool FUseOldPackets;

		/// <summary>
		/// False while the signature is being built and true after a load, an entity copy, a copy
		/// with signature material, or AssignFromX509. When true, property setters throw,
		/// AddExtension rejects hashed subpackets, and RemoveExtension rejects removing a hashed
		/// one. Unhashed subpackets can still be added or removed.
		/// </summary>
		internal bool FReadOnly;

		/// <summary>
		/// Trust data owned by this object. Assign replaces its contents unconditionally; Update
		/// replaces them only when the source's flags are non-zero.
		/// </summary>
		internal TElPGPTrust FTrust;

		/// <summary>
		/// Holds the version, class, algorithms, key ID, signature material and the ordered
		/// subpacket list. The subpacket list is the single store behind every extension-backed
		/// property.
		/// </summary>
		internal TElPGPSignatureEntity FSignature;

		/// <summary>
		/// Set on the entity right before entity.Load, so the entity pulls its bytes through this
		/// callback. When it is null, Load does nothing.
		/// </summary>
		internal SBPGPEntities.TSBPGPReadEvent FOnRead;
		
		/// <summary>
		/// Set on the entity or one-pass entity right before Save. SaveOnePassToStream swaps it out
		/// for a stream writer for the length of one call.
		/// </summary>
		internal SBPGPEntities.TSBPGPWriteEvent FOnWrite;

        /// <summary>
        /// This class never computes these two flags; they are set only through the Validated and
        /// StrictlyValid properties or copied by Assign.
        /// </summary>
        internal bool FValidated;

        internal bool FStrictlyValid;
        #endregion

        #region Property access methods

		// Property "IsX509Certificate" of type Boolean
		internal bool GetIsX509Certificate()
		{
            TElPGPSignature thSelf = this;
			bool Result = false;
			// The algorithm check comes first, so signatures with any other public-key algorithm
			// return false without searching the subpackets. Both conditions must hold: algorithm
			// 100 and at least one seX509Certificate subpacket.
			if (FSignature.PublicKeyAlgorithm != 100)
			{
				return Result;
			}
			SBPGPEntities.TElPGPSignatureSubpacket tmp = thSelf.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seX509Certificate, 0);
			if (tmp != null)
			{
				Result = true;
			}
			tmp = null;
			return Result;
		}

		// Property "X509Certificate" of type TElX509Certificate
		internal TElX509Certificate GetX509Certificate()
		{
            TElPGPSignature thSelf = this;
			TElX509Certificate Result = null;
			// Returns null unless IsX509Certificate is true. It also returns null if the first
			// subpacket of that type is not a TElPGPX509SignatureSubpacket.
			if (!thSelf.IsX509Certificate)
			{
				return Result;
			}
			TElPGPSignatureSubpacket tmp = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seX509Certificate, 0);
			TElPGPX509SignatureSubpacket aSubpkt = tmp as TElPGPX509SignatureSubpacket;
			if (aSubpkt != null)
			{
				Result = aSubpkt.Certificate;
			}
			tmp = null;
			return Result;
		}

		// Property "CreationTime" of type DateTime
		internal System.DateTime GetCreationTime()
		{
            TElPGPSignature thSelf = this;
			System.DateTime Result;
			// The branch depends on FReadOnly before version. A writable signature reads the first
			// creation-time subpacket whatever its version, and returns new DateTime(0), i.e. zero
			// ticks, when none exists. A read-only one reads the entity's field for versions 2 and
			// 3, requires the subpacket for version 4 and throws without it, and throws for any
			// other version.
			if (!FReadOnly)
			{
				if (thSelf.GetExtensionCount(TSBPGPSignatureExtension.seCreationTime) > 0)
				{
					TElPGPCreationTimeSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seCreationTime, 0) as TElPGPCreationTimeSignatureSubpacket;
					Result = aSubpkt.CreationTime;
					aSubpkt = null;
				}
				else
				{
					Result = new System.DateTime(0);
				}
			}
			else
			{
				if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
				{
					Result = FSignature.CreationTime;
				}
				else if (FSignature.Version == (byte)4)
				{
					TElPGPSignatureSubpacket tmp = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seCreationTime, 0);
					TElPGPCreationTimeSignatureSubpacket aSubpkt = tmp as TElPGPCreationTimeSignatureSubpacket;
					if (aSubpkt != null)
					{
						Result = aSubpkt.CreationTime;
						aSubpkt = null;
					}
					else
					{
						throw new SBPGPExceptions.EElPGPInvalidSignatureException("Invalid signature subpackets");
					}
				}
				else
				{
					throw new SBPGPExceptions.EElPGPInvalidSignatureException("Unknown PGP signature version");
				}
			}
			return Result;
		}

		// Property "ExpirationTime" of type Integer
		internal int GetExpirationTime()
		{
            TElPGPSignature thSelf = this;
			int Result = 0;
			// Follows the pattern used by most getters below. For version 4 it returns the first
			// subpacket's value, or 0 if there is none. For versions 2 and 3 it returns 0 without
			// looking at subpackets. Any other version throws, even when the subpacket is present.
			if (FSignature.Version == (byte)4)
			{
				TElPGPExpirationTimeSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seExpirationTime, 0) as TElPGPExpirationTimeSignatureSubpacket;
				if (aSubpkt != null)
				{
					Result = aSubpkt.ExpirationTime;
					aSubpkt = null;
				}
				else
				{
					Result = 0;
				}
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
			{
				Result = 0;
			}
			else
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Unknown PGP signature version");
			}
			return Result;
		}

		// Property "HashAlgorithm" of type Integer
		internal int GetHashAlgorithm()
		{
			// Passed through unvalidated; the constructor seeds it with 2 and AssignFromX509 sets
			// it to 2.
			return FSignature.HashAlgorithm;
		}

		// Property "KeyExpirationTime" of type Integer
		internal int GetKeyExpirationTime()
		{
            TElPGPSignature thSelf = this;
			int Result = 0;
			if (FSignature.Version == (byte)4)
			{
				// Reads the Expires member of the first key-expiration subpacket. An absent
				// subpacket and versions 2 or 3 both give 0, so callers cannot tell an explicit 0
				// from a missing value.
				TElPGPKeyExpirationTimeSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seKeyExpirationTime, 0) as TElPGPKeyExpirationTimeSignatureSubpacket;
				if (aSubpkt != null)
				{
					Result = aSubpkt.Expires;
					aSubpkt = null;
				}
				else
				{
					Result = 0;
				}
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
			{
				Result = 0;
			}
			else
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Unknown PGP signature version");
			}
			return Result;
		}

		// Setting property "CreationTime" of type DateTime
		internal void SetCreationTime(System.DateTime Value)
		{
            TElPGPSignature thSelf = this;
			// Create-on-demand: if no creation-time subpacket exists, a hashed, non-critical one
			// is added, and then the first one is written. Extra subpackets of the same type
			// beyond index 0 are never touched.
			if (!FReadOnly)
			{
				if (thSelf.GetExtensionCount(TSBPGPSignatureExtension.seCreationTime) == 0)
				{
					thSelf.AddExtension(TSBPGPSignatureExtension.seCreationTime, true, false);
				}
				TElPGPCreationTimeSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seCreationTime, 0) as TElPGPCreationTimeSignatureSubpacket;
				aSubpkt.CreationTime = Value;
				aSubpkt = null;
			}
			else
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Signature is in read-only state");
			}
		}

		// Setting property "ExpirationTime" of type Integer
		internal void SetExpirationTime(int Value)
		{
            TElPGPSignature thSelf = this;
			if (!FReadOnly)
			{
				if (thSelf.GetExtensionCount(TSBPGPSignatureExtension.seExpirationTime) == 0)
				{
					// Unlike the other setters, this adds the expiration subpacket with Critical
					// set to true. This applies only when it is first created; an existing
					// subpacket keeps its own flag.
					thSelf.AddExtension(TSBPGPSignatureExtension.seExpirationTime, true, true);
				}
				TElPGPExpirationTimeSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seExpirationTime, 0) as TElPGPExpirationTimeSignatureSubpacket;
				aSubpkt.ExpirationTime = Value;
				aSubpkt = null;
			}
			else
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Signature is in read-only state");
			}
		}

		// Setting property "HashAlgorithm" of type Integer
		internal void SetHashAlgorithm(int Value)
		{
			if (!FReadOnly)
			{
				// No range check on Value; any integer reaches the entity.
				FSignature.HashAlgorithm = Value;
			}
			else
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Signature is in read-only state");
			}
		}

		// Setting property "KeyExpirationTime" of type Integer
		internal void SetKeyExpirationTime(int Value)
		{
            TElPGPSignature thSelf = this;
			if (!FReadOnly)
			{
				if (thSelf.GetExtensionCount(TSBPGPSignatureExtension.seKeyExpirationTime) == 0)
				{
					thSelf.AddExtension(TSBPGPSignatureExtension.seKeyExpirationTime, true, false);
				}
				TElPGPKeyExpirationTimeSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seKeyExpirationTime, 0) as TElPGPKeyExpirationTimeSignatureSubpacket;
				aSubpkt.Expires = Value;
				aSubpkt = null;
			}
			else
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Signature is in read-only state");
			}
		}

		// Property "Version" of type Byte
		internal byte GetVersion()
		{
			return FSignature.Version;
		}

		// Setting property "Version" of type Byte
		internal void SetVersion(byte Value)
		{
			// Accepts only 3 or 4, although getters elsewhere also read version 2. FReadOnly is
			// not checked, so the version of a loaded signature can still be changed.
			if ((Value == (byte)3) || (Value == (byte)4))
			{
				FSignature.Version = Value;
			}
			else
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Unknown PGP signature version");
			}
		}

		// Property "Exportable" of type Boolean
		internal bool GetExportable()
		{
            TElPGPSignature thSelf = this;
			bool Result = false;
			if (FSignature.Version == (byte)4)
			{
				// Defaults to true both when the subpacket is absent and for versions 2 and 3.
				TElPGPExportableCertificationSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seExportable, 0) as TElPGPExportableCertificationSignatureSubpacket;
				if (aSubpkt != null)
				{
					Result = aSubpkt.Exportable;
					aSubpkt = null;
				}
				else
				{
					Result = true;
				}
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
			{
				Result = true;
			}
			else
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Unknown PGP signature version");
			}
			return Result;
		}

		// Setting property "Exportable" of type Boolean
		internal void SetExportable(bool Value)
		{
            TElPGPSignature thSelf = this;
			// The read-only check comes before any subpacket is added, so a read-only signature is
			// never left with a half-created subpacket.
			if (FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			if (thSelf.GetExtensionCount(TSBPGPSignatureExtension.seExportable) == 0)
			{
				thSelf.AddExtension(TSBPGPSignatureExtension.seExportable, true, false);
			}
			TElPGPExportableCertificationSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seExportable, 0) as TElPGPExportableCertificationSignatureSubpacket;
			aSubpkt.Exportable = Value;
			aSubpkt = null;
		}

		// Property "Revocable" of type Boolean
		internal bool GetRevocable()
		{
            TElPGPSignature thSelf = this;
			bool Result = false;
			if (FSignature.Version == (byte)4)
			{
				// Like Exportable, missing information means true.
				TElPGPRevocableSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seRevocable, 0) as TElPGPRevocableSignatureSubpacket;
				if (aSubpkt != null)
				{
					Result = aSubpkt.Revocable;
					aSubpkt = null;
				}
				else
				{
					Result = true;
				}
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
			{
				Result = true;
			}
			else
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Unknown PGP signature version");
			}
			return Result;
		}

		// Setting property "Revocable" of type Boolean
		internal void SetRevocable(bool Value)
		{
            TElPGPSignature thSelf = this;
			if (FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			if (thSelf.GetExtensionCount(TSBPGPSignatureExtension.seRevocable) == 0)
			{
				thSelf.AddExtension(TSBPGPSignatureExtension.seRevocable, true, false);
			}
			TElPGPRevocableSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seRevocable, 0) as TElPGPRevocableSignatureSubpacket;
			aSubpkt.Revocable = Value;
			aSubpkt = null;
		}

		// Property "TrustLevel" of type Byte
		internal byte GetTrustLevel()
		{
            TElPGPSignature thSelf = this;
			byte Result = 0;
			if (FSignature.Version == (byte)4)
			{
				// Level and Amount share the same seTrust subpacket; this getter reads only Level
				// and returns 0 when the subpacket is missing.
				TElPGPTrustSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seTrust, 0) as TElPGPTrustSignatureSubpacket;
				if (aSubpkt != null)
				{
					Result = aSubpkt.Level;
					aSubpkt = null;
				}
				else
				{
					Result = 0;
				}
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
			{
				Result = 0;
			}
			else
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Unknown PGP signature version");
			}
			return Result;
		}

		// Setting property "TrustLevel" of type Byte
		internal void SetTrustLevel(byte Value)
		{
            TElPGPSignature thSelf = this;
			if (FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			if (thSelf.GetExtensionCount(TSBPGPSignatureExtension.seTrust) == 0)
			{
				// SetTrustAmount may already have created the shared trust subpacket; in that case
				// this only overwrites Level and leaves Amount as it was.
				thSelf.AddExtension(TSBPGPSignatureExtension.seTrust, true, false);
			}
			TElPGPTrustSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seTrust, 0) as TElPGPTrustSignatureSubpacket;
			aSubpkt.Level = Value;
			aSubpkt = null;
		}

		// Property "TrustAmount" of type Byte
		internal byte GetTrustAmount()
		{
            TElPGPSignature thSelf = this;
			byte Result = 0;
			if (FSignature.Version == (byte)4)
			{
				TElPGPTrustSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seTrust, 0) as TElPGPTrustSignatureSubpacket;
				if (aSubpkt != null)
				{
					Result = aSubpkt.Amount;
					aSubpkt = null;
				}
				else
				{
					Result = 0;
				}
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
			{
				Result = 0;
			}
			else
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Unknown PGP signature version");
			}
			return Result;
		}

		// Setting property "TrustAmount" of type Byte
		internal void SetTrustAmount(byte Value)
		{
            TElPGPSignature thSelf = this;
			if (FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			if (thSelf.GetExtensionCount(TSBPGPSignatureExtension.seTrust) == 0)
			{
				// If the subpacket is created here, Level keeps whatever value a new
				// TElPGPTrustSignatureSubpacket starts with.
				thSelf.AddExtension(TSBPGPSignatureExtension.seTrust, true, false);
			}
			TElPGPTrustSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seTrust, 0) as TElPGPTrustSignatureSubpacket;
			aSubpkt.Amount = Value;
			aSubpkt = null;
		}

		// Property "PrimaryUserID" of type Boolean
		internal bool GetPrimaryUserID()
		{
            TElPGPSignature thSelf = this;
			bool Result = false;
			if (FSignature.Version == (byte)4)
			{
				// Defaults to false, unlike Exportable and Revocable.
				TElPGPPrimaryUserIDSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.sePrimaryUserID, 0) as TElPGPPrimaryUserIDSignatureSubpacket;
				if (aSubpkt != null)
				{
					Result = aSubpkt.Primary;
					aSubpkt = null;
				}
				else
				{
					Result = false;
				}
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
			{
				Result = false;
			}
			else
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Unknown PGP signature version");
			}
			return Result;
		}

		// Setting property "PrimaryUserID" of type Boolean
		internal void SetPrimaryUserID(bool Value)
		{
            TElPGPSignature thSelf = this;
			if (FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			if (thSelf.GetExtensionCount(TSBPGPSignatureExtension.sePrimaryUserID) == 0)
			{
				thSelf.AddExtension(TSBPGPSignatureExtension.sePrimaryUserID, true, false);
			}
			TElPGPPrimaryUserIDSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.sePrimaryUserID, 0) as TElPGPPrimaryUserIDSignatureSubpacket;
			aSubpkt.Primary = Value;
			aSubpkt = null;
		}

		// Property "PolicyURL" of type String
		internal string GetPolicyURL()
		{
            TElPGPSignature thSelf = this;
			string Result = "";
			if (FSignature.Version == (byte)4)
			{
				// Returns the empty string when the subpacket is missing and for versions 2 and 3.
				TElPGPPolicyURLSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.sePolicyURL, 0) as TElPGPPolicyURLSignatureSubpacket;
				if (aSubpkt != null)
				{
					Result = aSubpkt.URL;
					aSubpkt = null;
				}
				else
				{
					Result = "";
				}
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
			{
				Result = "";
			}
			else
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Unknown PGP signature version");
			}
			return Result;
		}

		// Setting property "PolicyURL" of type String
		internal void SetPolicyURL(string Value)
		{
            TElPGPSignature thSelf = this;
			if (FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			if (thSelf.GetExtensionCount(TSBPGPSignatureExtension.sePolicyURL) == 0)
			{
				thSelf.AddExtension(TSBPGPSignatureExtension.sePolicyURL, true, false);
			}
			TElPGPPolicyURLSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.sePolicyURL, 0) as TElPGPPolicyURLSignatureSubpacket;
			aSubpkt.URL = Value;
			aSubpkt = null;
		}

		// Property "SignerUserID" of type String
		internal string GetSignerUserID()
		{
            TElPGPSignature thSelf = this;
			string Result = "";
			if (FSignature.Version == (byte)4)
			{
				// Reads the UserID member of the first signer-user-ID subpacket.
				TElPGPSignersUserIDSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seSignerUserID, 0) as TElPGPSignersUserIDSignatureSubpacket;
				if (aSubpkt != null)
				{
					Result = aSubpkt.UserID;
					aSubpkt = null;
				}
				else
				{
					Result = "";
				}
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
			{
				Result = "";
			}
			else
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Unknown PGP signature version");
			}
			return Result;
		}

		// Setting property "SignerUserID" of type String
		internal void SetSignerUserID(string Value)
		{
            TElPGPSignature thSelf = this;
			if (FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			if (thSelf.GetExtensionCount(TSBPGPSignatureExtension.seSignerUserID) == 0)
			{
				thSelf.AddExtension(TSBPGPSignatureExtension.seSignerUserID, true, false);
			}
			TElPGPSignersUserIDSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seSignerUserID, 0) as TElPGPSignersUserIDSignatureSubpacket;
			aSubpkt.UserID = Value;
			aSubpkt = null;
		}

		// Property "ReasonForRevocation" of type String
		internal string GetReasonForRevocation()
		{
            TElPGPSignature thSelf = this;
			string Result = "";
			if (FSignature.Version == (byte)4)
			{
				// Returns only the Comment member of the subpacket; no other member of it is
				// reached through this class.
				TElPGPReasonForRevocationSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seReasonForRevocation, 0) as TElPGPReasonForRevocationSignatureSubpacket;
				if (aSubpkt != null)
				{
					Result = aSubpkt.Comment;
					aSubpkt = null;
				}
				else
				{
					Result = "";
				}
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
			{
				Result = "";
			}
			else
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Unknown PGP signature version");
			}
			return Result;
		}

		// Setting property "ReasonForRevocation" of type String
		internal void SetReasonForRevocation(string Value)
		{
            TElPGPSignature thSelf = this;
			if (FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			if (thSelf.GetExtensionCount(TSBPGPSignatureExtension.seReasonForRevocation) == 0)
			{
				thSelf.AddExtension(TSBPGPSignatureExtension.seReasonForRevocation, true, false);
			}
			TElPGPReasonForRevocationSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seReasonForRevocation, 0) as TElPGPReasonForRevocationSignatureSubpacket;
			aSubpkt.Comment = Value;
			aSubpkt = null;
		}

		// Property "RegularExpressionCount" of type Integer
		internal int GetRegularExpressionCount()
		{
            TElPGPSignature thSelf = this;
			// Counts every regular-expression subpacket, hashed or not, whatever the signature
			// version.
			return thSelf.GetExtensionCount(TSBPGPSignatureExtension.seRegExp);
		}

		// Setting property "RegularExpressionCount" of type Integer
		internal void SetRegularExpressionCount(int Value)
		{
            TElPGPSignature thSelf = this;
			if (FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			// Grows by appending hashed, non-critical subpackets. For example, with 1 present and
			// Value 3, two are added. A Value of 0 or less adds none.
			while (thSelf.GetExtensionCount(TSBPGPSignatureExtension.seRegExp) < Value)
			{
				thSelf.AddExtension(TSBPGPSignatureExtension.seRegExp, true, false);
			}
			// Shrinks from the end, recounting after each removal. With 3 present and Value 1,
			// indexes 2 and then 1 are removed. A failed removal would not lower the count, so
			// this loop relies on RemoveExtension succeeding.
			int I = thSelf.GetExtensionCount(TSBPGPSignatureExtension.seRegExp);
			while (I > Value)
			{
				thSelf.RemoveExtension(TSBPGPSignatureExtension.seRegExp, I - 1);
				I = thSelf.GetExtensionCount(TSBPGPSignatureExtension.seRegExp);
			}
		}

		// Property "SignatureClass" of type Integer
		internal int GetSignatureClass()
		{
			return FSignature.SignatureClass;
		}

		// Property "CertificationType" of type Integer
		internal int GetCertificationType()
		{
			int Result = 0;
			// Maps class 16 to 0, 17 to 1, 18 to 2 and 19 to 3. Any other class, including
			// non-certification classes, also returns 0, so a result of 0 alone does not prove a
			// class-16 signature.
			if (FSignature.SignatureClass == 16)
			{
				return Result;
			}
			if (FSignature.SignatureClass == 17)
			{
				Result = 1;
			}
			else if (FSignature.SignatureClass == 18)
			{
				Result = 2;
			}
			else if (FSignature.SignatureClass == 19)
			{
				Result = 3;
			}
			else
			{
				Result = 0;
			}
			return Result;
		}

		// Setting property "CertificationType" of type Integer
		internal void SetCertificationType(int Value)
		{
			// Allowed only when the current class is 0 or 16 to 19; any other class throws. Value
			// 0 to 3 maps back to 16 to 19, and values outside 0 to 3 leave the class unchanged
			// without error. FReadOnly is not checked.
			if (
				(FSignature.SignatureClass == 0) 
				|| (FSignature.SignatureClass == 16) 
				|| (FSignature.SignatureClass == 17) 
				|| (FSignature.SignatureClass == 18) 
				|| (FSignature.SignatureClass == 19)
				)
			{
				if (Value == 0)
				{
					FSignature.SignatureClass = 16;
				}
				else if (Value == 1)
				{
					FSignature.SignatureClass = 17;
				}
				else if (Value == 2)
				{
					FSignature.SignatureClass = 18;
				}
				else if (Value == 3)
				{
					FSignature.SignatureClass = 19;
				}
			}
			else
			{
				throw new SBPGPExceptions.EElPGPException("Invalid signature type");
			}
		}

		// Property "Revocation" of type Boolean
		protected internal bool GetRevocation()
		{
            TElPGPSignature thSelf = this;
			// True when the class is 32, 40 or 48, matching the three Is...Revocation tests below.
			bool Result = thSelf.IsKeyRevocation() || thSelf.IsSubkeyRevocation() || thSelf.IsUserRevocation();
			
			return Result;
		}

		// Property "IsTextSignature" of type Boolean
		protected internal bool GetTextSignature()
		{
			// Requires FReadOnly as well as class 1, so a writable signature whose class is 1
			// still reports false. A null entity gives false instead of throwing.
			bool Result =
				(FSignature != null)
				&& (FReadOnly)
				&& (FSignature.SignatureClass == 1);
			
			return Result;
		}

		// Setting property "UseOldPackets" of type Boolean
		internal void SetUseOldPackets(bool Value)
		{
			// Writes the cached field and the entity flag together, so the UseOldPackets getter,
			// which reads the field, agrees with what the entity writes.
			FUseOldPackets = Value;
			FSignature.OldPacket = Value;
		}

		// Read-only property "Extensions" of type TElPGPSignatureSubpacket
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public TElPGPSignatureSubpacket GetExtensions(int Index)
		{
			TElPGPSignatureSubpacket Result;
			// Indexes the whole subpacket list in stored order, across all types. Out-of-range
			// indexes, including negative ones, return null instead of throwing.
			if ((Index < 0) || (Index >= FSignature.Subpackets.Count))
			{
				Result = null;
			}
			else
			{
				TElPGPSignatureSubpacket tmp = FSignature.Subpackets[Index] as TElPGPSignatureSubpacket;
				Result = tmp as TElPGPSignatureSubpacket;
			}
			return Result;
		}

		// Read-only property "RegularExpression" of type String
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string GetRegularExpression(int Index)
		{
            TElPGPSignature thSelf = this;
			string Result = "";
			if (FSignature.Version == (byte)4)
			{
				// Index counts only regular-expression subpackets. For example, Index 1 is the
				// second of them, wherever it sits in the full list. A missing index returns the
				// empty string for version 4.
				TElPGPRegularExpressionSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seRegExp, Index) as TElPGPRegularExpressionSignatureSubpacket;
				if (aSubpkt != null)
				{
					Result = aSubpkt.Expression;
					aSubpkt = null;
				}
				else
				{
					Result = "";
				}
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
			{
				Result = "";
			}
			else
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Unknown PGP signature version");
			}
			return Result;
		}

		// Setting property "RegularExpression" of type String
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void SetRegularExpression(int Index, string Value)
		{
            TElPGPSignature thSelf = this;
			if (FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			// Pads the list until index Index exists. For example, with 1 present and Index 2, two
			// are added and only the last is written; the padded one keeps its default expression.
			while (thSelf.GetExtensionCount(TSBPGPSignatureExtension.seRegExp) <= Index)
			{
				thSelf.AddExtension(TSBPGPSignatureExtension.seRegExp, true, false);
			}
			TElPGPRegularExpressionSignatureSubpacket aSubpkt = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seRegExp, Index) as TElPGPRegularExpressionSignatureSubpacket;
			aSubpkt.Expression = Value;
			aSubpkt = null;
		}
        #endregion

        #region Protected instance methods

		protected internal bool Compare(SBPGPKeys.TElPGPSignature Source)
		{
            TElPGPSignature thSelf = this;
			byte[] MPI1 = null;
			byte[] MPI2 = null;
			byte[] K1 = new byte[8];
			byte[] K2 = new byte[8];
			SBUtils.__Global.SetLength(ref MPI1, 0);
			SBUtils.__Global.SetLength(ref MPI2, 0);
			bool Result = false;
			// Equality depends only on the algorithm, the signer key ID and the signature material
			// values. Subpackets, class, hash algorithm and times are not compared. It returns
			// false at the first mismatch.
			if (FSignature.PublicKeyAlgorithm != Source.FSignature.PublicKeyAlgorithm)
			{
				return Result;
			}
			// SignerKeyID gives zeroed arrays for writable signatures, so two writable signatures
			// with the same algorithm always pass this step and are told apart only by their
			// material.
			K1 = thSelf.SignerKeyID();
			K2 = Source.SignerKeyID();
			if (!SBPGPUtils.__Global.CompareKeyID(K1, K2))
			{
				return Result;
			}
			int I = 0;
			int C = 0;
			// C is how many material values are compared. It is 1 (Value0) for algorithms 1, 3 and
			// 100, and 2 (Value0 and Value1) for 17, 19 and 20. Any other algorithm gives 0, so
			// the loop is skipped and algorithm plus key ID decide.
			switch (FSignature.PublicKeyAlgorithm)
			{
				case 1:
				case 3:
				case 100:
					C = 1;
					break;
				case 17:
				case 19:
				case 20:
					C = 2;
					break;
				default:
					C = 0;
					break;
			}
			
			for (I = 0; I <= C - 1; I++)
			{
				if (I == 0)
				{
					MPI1 = FSignature.SignatureMaterial.Value0;
					MPI2 = Source.FSignature.SignatureMaterial.Value0;
				}
				else
				{
					MPI1 = FSignature.SignatureMaterial.Value1;
					MPI2 = Source.FSignature.SignatureMaterial.Value1;
				}
				// A null array counts as length 0. Two null or empty values therefore compare
				// equal, and CompareMem is called only when L > 0. For example, lengths 128 and
				// 127 fail here before any bytes are read.
				int IntTmp = (MPI1 != null) ? MPI1.Length : 0;
				int L = IntTmp;
				if (L != ((MPI2 != null) ? MPI2.Length : 0))
				{
					return Result;
				}
				if ((L > 0) && (!SBUtils.__Global.CompareMem(MPI1, 0, MPI2, 0, L)))
				{
					return Result;
				}
			}
			
			Result = true;
			return Result;
		}
		
		protected internal void Update(SBPGPKeys.TElPGPSignature Source)
		{
			// A source whose trust flags are 0 leaves this signature's trust unchanged. Otherwise
			// the whole trust object is copied.
			if (Source.FTrust.FTrust.Flags != (byte)0)
			{
				FTrust.Assign(Source.FTrust);
			}
		}
		
		protected internal void AssignFromX509(SBX509.TElX509Certificate Certificate)
		{
            TElPGPSignature thSelf = this;
			TSBPGPSignatureMaterial Value = new TSBPGPSignatureMaterial();
			// Builds a version-4 signature describing an X.509 certificate. It must start
			// writable: the CreationTime and ExpirationTime setters throw in read-only state. It
			// ends read-only, so it then behaves like a loaded signature for SignerKeyID and Save.
			FSignature.SignatureClass = 16;
			thSelf.Version = (byte)4;
			thSelf.CreationTime = Certificate.ValidFrom;
			TElPGPSignature thSelfLocalTmp = thSelf;
			// ToOADate values are in days, so the difference times 86400 gives seconds. For
			// example, a certificate valid for exactly 365 days gives 31,536,000, and a span of
			// 1.5 days gives 129,600. Rounding absorbs fractional seconds.
			double localTmp = (((Certificate.ValidTo.ToOADate() - Certificate.ValidFrom.ToOADate()) * 24d) * 60d) * 60d;
			thSelfLocalTmp.ExpirationTime = (int) System.Math.Round(localTmp);
			// Key flags are added or reused only when the bit with value 4 is set in
			// Extensions.Included. Only two key-usage bits are carried over: KeyCertSign to
			// CertifyOtherKeys and DataEncipherment to EncryptData.
			if ((4 & Certificate.Extensions.Included) == 4)
			{
				if (thSelf.GetExtensionCount(TSBPGPSignatureExtension.seKeyFlags) == 0)
				{
					thSelf.AddExtension(TSBPGPSignatureExtension.seKeyFlags, true, false);
				}
				TElPGPKeyFlagsSignatureSubpacket KeyFlags = thSelf.GetExtensionByType(TSBPGPSignatureExtension.seKeyFlags, 0) as TElPGPKeyFlagsSignatureSubpacket;
				KeyFlags.CertifyOtherKeys = Certificate.Extensions.KeyUsage.KeyCertSign;
				KeyFlags.EncryptData = Certificate.Extensions.KeyUsage.DataEncipherment;
			}
			// AddExtension returns the position in the full subpacket list, which is what the
			// indexer thSelf[I] expects. Looking the subpacket up by type would not give this
			// position.
			int I = thSelf.AddExtension(TSBPGPSignatureExtension.seX509Certificate, true, false);
			{
				TElPGPX509SignatureSubpacket Subpacket = thSelf[I] as TElPGPX509SignatureSubpacket;
				Certificate.Clone(Subpacket.Certificate, true);
				// Algorithm 100 is what GetIsX509Certificate checks for, so setting it here makes
				// IsX509Certificate and X509Certificate report this certificate. FReadOnly is set
				// only after every hashed subpacket has been added, because AddExtension rejects
				// hashed subpackets afterwards.
				FSignature.HashAlgorithm = 2;
				FSignature.PublicKeyAlgorithm = 100;
				FSignature.LeftBits = 0;
				SBUtils.__Global.SetLength(ref Value.Value0, 3);
				Value.Value0[0] = 0;
				Value.Value0[1] = 1;
				Value.Value0[2] = 1;
				FSignature.SignatureMaterial = Value;
				FReadOnly = true;
			}
		}

		protected internal void Save()
		{
			// Writes only when a write callback is set and the signature is read-only; otherwise
			// it returns silently with no output.
			if ((FOnWrite != null) && FReadOnly)
			{
				FSignature.FOnWrite = FOnWrite;
				FSignature.Save(null, null);
			}
		}
		
		protected internal void Load()
		{
			if (FOnRead != null)
			{
				// Clears old subpackets first so loaded ones are not mixed with earlier ones.
				// FReadOnly is dropped during the entity load and set again afterwards. If the
				// entity's Load throws, FReadOnly stays false and the subpackets may be partly
				// filled.
				FReadOnly = false;
				FSignature.Subpackets.Clear();
				FSignature.FOnRead = FOnRead;
				FSignature.Load(null, null);
				FReadOnly = true;
			}
		}

		protected internal SBPGPEntities.TSBPGPReadEvent OnRead
		{
			get { return FOnRead; }
			set { FOnRead = value; }
		}

		protected internal SBPGPEntities.TSBPGPWriteEvent OnWrite
		{
			get { return FOnWrite; }
			set { FOnWrite = value; }
		}

		/// <summary>
		/// Computed on each read from the algorithm and subpackets; nothing is cached.
		/// </summary>
		public bool IsX509Certificate
		{
			get 
			{
				TElPGPSignature thSelf = this;
				return thSelf.GetIsX509Certificate();
			}
		}
        #endregion
        #region Constructor/destructor
        public TElPGPSignature()
		{
			// A new signature starts writable, with hash algorithm 2 and fresh entity and trust
			// objects. The other constructors chain here first and then overwrite these.
			FSignature = new TElPGPSignatureEntity();
			FTrust = new TElPGPTrust();
			FSignature.HashAlgorithm = 2;
			FReadOnly = false;
            FValidated = false;
            FStrictlyValid = false;
		}

		public TElPGPSignature(SBPGPEntities.TElPGPSignatureEntity Entity) : this()
		{
			// Copies the entity's contents and marks the result read-only, the same state a load
			// ends in.
			FSignature.Assign(Entity);
			FReadOnly = true;
		}
		
		public TElPGPSignature(SBPGPKeys.TElPGPSignature Source, bool CopySigMaterial) : this()
		{
			// With CopySigMaterial true, the copy keeps the source's material and becomes
			// read-only. With false, Value0 and Value1 are emptied and the copy stays writable, so
			// its properties can be edited. Trust is not copied in either case.
			TSBPGPSignatureMaterial TmpMaterial = new TSBPGPSignatureMaterial();
			FSignature.Assign(Source.FSignature);
			if (CopySigMaterial)
			{
				FReadOnly = true;
			}
			else
			{
				FReadOnly = false;
				SBUtils.__Global.SetLength(ref TmpMaterial.Value0, 0);
				SBUtils.__Global.SetLength(ref TmpMaterial.Value1, 0);
				FSignature.SignatureMaterial = TmpMaterial;
			}
		}

        public override void Destroy()
        {
			{
				// FreeAndNil takes an object by ref, so each field goes through an object local
				// and is cast back, which leaves the field null. Owned objects are freed before
				// base.Destroy runs.
				object Local_FSignature = FSignature;
				SBUtils.__Global.FreeAndNil(ref Local_FSignature);
				FSignature = (TElPGPSignatureEntity)Local_FSignature;
			}
			{
				object Local_FTrust = FTrust;
				SBUtils.__Global.FreeAndNil(ref Local_FTrust);
				FTrust = (TElPGPTrust)Local_FTrust;
			}
			base.Destroy();
        }
        #endregion

        #region Public instance methods

        public void Assign(TElPGPSignature Source)
		{
			// The is test fails only for null, so a null Source throws
			// EElPGPInvalidTypeCastException. Callbacks and UseOldPackets are not copied; the
			// read-only and validation flags are.
			if (!((object)Source is TElPGPSignature))
			{
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}
			FSignature.Assign(Source.FSignature);
			FTrust.Assign(Source.FTrust);
			FReadOnly = Source.FReadOnly;
			FValidated = Source.FValidated;
			FStrictlyValid = Source.FStrictlyValid;
		}
		
		public void AssignTo(TElPGPSignature Dest)
		{
			// A null Dest throws here, before Dest.Assign is reached.
			if (!((object)Dest is TElPGPSignature))
			{
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}
			Dest.Assign(this);
		}
		
		public void LoadFromStream(System.IO.Stream Stream)
		{
			// Same sequence as Load, but the entity reads from Stream. If that read throws, the
			// signature is left writable.
			FReadOnly = false;
			FSignature.Subpackets.Clear();
			FSignature.LoadFromStream(Stream);
			FReadOnly = true;
		}
		
		public void SaveToStream(System.IO.Stream Stream)
		{
			// A writable signature writes nothing and raises no error.
			if (FReadOnly)
			{
				FSignature.SaveToStream(Stream);
			}
		}
		
		public void SaveOnePass(bool Nested = false)
		{
            TElPGPSignature thSelf = this;
			// Needs the same conditions as Save: a write callback and read-only state. The
			// one-pass header is version 3 and copies class, hash algorithm, public-key algorithm
			// and signer key ID. Nested true stores 0 and false stores 1. The temporary entity is
			// freed in finally, even if Save throws.
			if ((FOnWrite != null) && FReadOnly)
			{
				TElPGPOnePassSignatureEntity Tag = new TElPGPOnePassSignatureEntity();
				try
				{
					Tag.Version = (byte)3;
					Tag.SignatureClass = FSignature.SignatureClass;
					Tag.HashAlgorithm = FSignature.HashAlgorithm;
					Tag.PublicKeyAlgorithm = FSignature.PublicKeyAlgorithm;
					Tag.KeyID = thSelf.SignerKeyID();
					if (Nested)
					{
						Tag.Nested = 0;
					}
					else
					{
						Tag.Nested = 1;
					}
					Tag.FOnWrite = FOnWrite;
					Tag.Save(null, null);
				}
				finally
				{
					{
						object Local_Tag = Tag;
						SBUtils.__Global.FreeAndNil(ref Local_Tag);
						Tag = (TElPGPOnePassSignatureEntity)Local_Tag;
					}
				}
			}
		}

		public void SaveOnePassToStream(System.IO.Stream Stream, bool Nested = false)
		{
            TElPGPSignature thSelf = this;
			// The previous callback is restored in finally, so later Save calls still go to it
			// even if writing fails. Because SaveOnePass requires read-only state, a writable
			// signature writes nothing to Stream.
			SBPGPEntities.TSBPGPWriteEvent OldCallback = FOnWrite;
			TElPGPStreamIO Sio = new TElPGPStreamIO(Stream);
			try
			{
				FOnWrite = Sio.Write;
				thSelf.SaveOnePass(Nested);
			}
			finally
			{
				FOnWrite = OldCallback;
				{
					object Local_Sio = Sio;
					SBUtils.__Global.FreeAndNil(ref Local_Sio);
					Sio = (TElPGPStreamIO)Local_Sio;
				}
			}
		}

		public bool IsKeyRevocation()
		{
			// Each classification test below looks only at the class value, never at version or
			// subpackets, so any number of them can be false at once.
			bool Result = FSignature.SignatureClass == 32;
			
			return Result;
		}
		
		public bool IsSubkeyRevocation()
		{
			bool Result = FSignature.SignatureClass == 40;
			
			return Result;
		}
		
		public bool IsUserRevocation()
		{
			bool Result = FSignature.SignatureClass == 48;
			
			return Result;
		}
		
		public bool IsDocumentSignature()
		{
			// Classes 0 and 1 both count as document signatures; only class 1 can make
			// IsTextSignature true.
			bool Result = (FSignature.SignatureClass == 0) || (FSignature.SignatureClass == 1);
			
			return Result;
		}
		
		public bool IsStandalone()
		{
			bool Result = FSignature.SignatureClass == 2;
			
			return Result;
		}

		public bool IsUserCertification()
		{
			// The four classes accepted here are the same four that CertificationType maps to 0 to
			// 3.
			bool Result = 
				(FSignature.SignatureClass == 16) ||
				(FSignature.SignatureClass == 17) ||
				(FSignature.SignatureClass == 18) ||
				(FSignature.SignatureClass == 19);
			
			return Result;
		}

		public bool IsSubkeyBinding()
		{
			bool Result = FSignature.SignatureClass == 24;
			
			return Result;
		}
		
		public bool IsDirectKeySignature()
		{
			bool Result = FSignature.SignatureClass == 31;
			
			return Result;
		}
		
		public bool IsTimestampSignature()
		{
			bool Result = FSignature.SignatureClass == 64;
			
			return Result;
		}
		
		public byte[] SignerKeyID()
		{
            TElPGPSignature thSelf = this;
			byte[] Result = new byte[8];
			// Writable signatures always get 8 zero bytes. Read-only versions 2 and 3 return the
			// entity's KeyID. Version 4 returns the first issuer-key-ID subpacket's KeyID, or
			// zeros if there is none. Other versions throw. The zeroing in the writable case is
			// not strictly needed, because new byte[8] is already zeroed.
			if (!FReadOnly)
			{
				SBUtils.__Global.ZeroMemory(Result);
			}
			else
			{
				if (((FSignature.Version == (byte)3)) ||
					((FSignature.Version == (byte)2))
					)
				{
					Result = FSignature.KeyID;
				}
				else if (FSignature.Version == (byte)4)
				{
					SBPGPEntities.TElPGPSignatureSubpacket tmp =  thSelf.GetExtensionByType(TSBPGPSignatureExtension.seIssuerKeyID, 0);
					TElPGPIssuerKeyIDSignatureSubpacket aSubpkt = tmp as TElPGPIssuerKeyIDSignatureSubpacket;
					if (aSubpkt != null)
					{
						Result = aSubpkt.KeyID;
						aSubpkt = null;
					}
					else
					{
						SBUtils.__Global.ZeroMemory(Result);
					}
				}
				else
				{
					throw new SBPGPExceptions.EElPGPInvalidSignatureException("Unknown PGP signature version");
				}
			}
			return Result;
		}

		public int AddExtension(TSBPGPSignatureExtension ExtType, bool Hashed = true, bool Critical = false)
		{
			// Read-only signatures may still gain unhashed subpackets. The result is the new
			// subpacket's index in the full list. It is -1 when ExtType has no case below, for
			// example seUndefined, and then nothing is added.
			if (FReadOnly && Hashed)
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			int Result = -1;
			TElPGPSignatureSubpacket ElSubpkt = null;
			switch (ExtType)
			{
				case TSBPGPSignatureExtension.seCreationTime:
					ElSubpkt = new TElPGPCreationTimeSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.seExpirationTime:
					ElSubpkt = new TElPGPExpirationTimeSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.seExportable:
					ElSubpkt = new TElPGPExportableCertificationSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.seTrust:
					ElSubpkt = new TElPGPTrustSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.seRegExp:
					ElSubpkt = new TElPGPRegularExpressionSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.seRevocable:
					ElSubpkt = new TElPGPRevocableSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.seKeyExpirationTime:
					ElSubpkt = new TElPGPKeyExpirationTimeSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.sePreferredSymAlg:
					ElSubpkt = new TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.seRevocationKey:
					ElSubpkt = new TElPGPRevocationKeySignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.seIssuerKeyID:
					ElSubpkt = new TElPGPIssuerKeyIDSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.seNotationData:
					ElSubpkt = new TElPGPNotationDataSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.sePreferredHashAlg:
					ElSubpkt = new TElPGPPreferredHashAlgorithmsSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.sePreferredComprAlg:
					ElSubpkt = new TElPGPPreferredCompressionAlgorithmsSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.seKeyServerPreferences:
					ElSubpkt = new TElPGPKeyServerPreferencesSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.sePreferredKeyServer:
					ElSubpkt = new TElPGPPreferredKeyServerSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.sePrimaryUserID:
					ElSubpkt = new TElPGPPrimaryUserIDSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.sePolicyURL:
					ElSubpkt = new TElPGPPolicyURLSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.seKeyFlags:
					ElSubpkt = new TElPGPKeyFlagsSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.seSignerUserID:
					ElSubpkt = new TElPGPSignersUserIDSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.seReasonForRevocation:
					ElSubpkt = new TElPGPReasonForRevocationSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.seFeatures:
					ElSubpkt = new TElPGPFeaturesSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.seTarget:
					ElSubpkt = new TElPGPTargetSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.seEmbeddedSig:
					ElSubpkt = new TElPGPEmbeddedSignatureSignatureSubpacket();
					break;
				case TSBPGPSignatureExtension.seX509Certificate:
					ElSubpkt = new TElPGPX509SignatureSubpacket();
					break;
			}
			if (ElSubpkt != null)
			{
				// Flags are set before the subpacket joins the list, so it is never stored with
				// default flags.
				ElSubpkt.Hashed = Hashed;
				ElSubpkt.Critical = Critical;
				Result = FSignature.Subpackets.Add(ElSubpkt);
				ElSubpkt = null;
			}
			return Result;
		}

		public bool RemoveExtension(TSBPGPSignatureExtension ExtType, int Index = 0)
		{
			TElPGPSignature thSelf = this;
			TElPGPSignatureSubpacket ExtSubpacket = thSelf.GetExtensionByType(ExtType, Index);
			// The read-only check applies only when a subpacket is found and it is hashed; a
			// missing one passes through. A type byte of 0 makes the result false without
			// attempting removal. Index counts only subpackets of this type.
			if (ExtSubpacket != null && (FReadOnly && ExtSubpacket.Hashed))
			{
				throw new SBPGPExceptions.EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			byte Tp = SBPGPUtils.__Global.GetSigSubpktTypeByExtension(ExtType);
			bool Result = (Tp > 0) && FSignature.Subpackets.RemoveSubpacket(Tp, Index);
			
			return Result;
		}

		public bool RemoveExtension(int Index)
		{
			TElPGPSignature thSelf = this;
			// An out-of-range index gives null from the indexer, so no exception is raised here.
			// The result then comes from RemoveSubpacketByIndex.
			TElPGPSignatureSubpacket ExtSubpacket = thSelf[Index];
			if (ExtSubpacket != null && (FReadOnly && ExtSubpacket.Hashed))
			{
			  throw new SBPGPExceptions.EElPGPInvalidSignatureException("Signature is in read-only state");
			}
			return FSignature.Subpackets.RemoveSubpacketByIndex(Index);
		}

		public TElPGPSignatureSubpacket GetExtensionByType(TSBPGPSignatureExtension ExtType, int Index = 0)
		{
			// Index selects the nth subpacket of this type, not a position in the full list. For
			// example, index 0 is the first creation-time subpacket wherever it is stored.
			byte Tp = SBPGPUtils.__Global.GetSigSubpktTypeByExtension(ExtType);
			return FSignature.Subpackets.GetSubpacket(Tp, Index);
		}

		public int GetExtensionCount(TSBPGPSignatureExtension ExtType = TSBPGPSignatureExtension.seUndefined)
		{
			int Result;
			// seUndefined counts every subpacket, null entries included. A specific type counts
			// only non-null entries whose SubpacketType matches.
			if (ExtType == TSBPGPSignatureExtension.seUndefined)
			{
				Result = FSignature.Subpackets.Count;
			}
			else
			{
				byte Tp = SBPGPUtils.__Global.GetSigSubpktTypeByExtension(ExtType);
				Result = 0;
				
				int tmpHigh___ = FSignature.Subpackets.Count - 1;
				int I = 0;
				// The guard skips the loop for an empty list. The post-increment compares the old
				// I, so indexes 0 through Count-1 are each visited once.
				if (I <= tmpHigh___)
					do
					{
						if ((FSignature.Subpackets[I] != null) && ((FSignature.Subpackets[I] as TElPGPSignatureSubpacket).SubpacketType == Tp))
						{
							Result++;
						}
					} while (!(I++ == tmpHigh___));
			}
			return Result;
		}

		public void ClearExtensions()
		{
			// Ignores FReadOnly and removes hashed subpackets too. After this, version-4 getters
			// fall back to their defaults, and the read-only CreationTime getter throws.
			FSignature.Subpackets.Clear();
		}
        #endregion

        #region Indexed properties

		/// <summary>
		/// Exposed as "Extensions" to other languages; out-of-range indexes return null.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Extensions")]
		public TElPGPSignatureSubpacket this[int Index]
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetExtensions(Index);
			}
		}

		/// <summary>
		/// Method form of GetRegularExpression and SetRegularExpression, with the same padding and
		/// read-only rules.
		/// </summary>
		public string get_RegularExpression(int Index) 
		{
            TElPGPSignature thSelf = this;
			return thSelf.GetRegularExpression(Index);
		}

		public void set_RegularExpression(int Index, string value) 
		{
            TElPGPSignature thSelf = this;
			thSelf.SetRegularExpression(Index, value);
		}
        #endregion

        #region Public properties

        public byte Version
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetVersion();
			}
			set 
			{
                TElPGPSignature thSelf = this;
				thSelf.SetVersion(value);
			}
		}

		public int HashAlgorithm
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetHashAlgorithm();
			}
			set 
			{
                TElPGPSignature thSelf = this;
				thSelf.SetHashAlgorithm(value);
			}
		}

		public bool UseOldPackets
		{
			// Returns the cached field, not FSignature.OldPacket.
			get { return FUseOldPackets; }
			set 
			{
                TElPGPSignature thSelf = this;
				thSelf.SetUseOldPackets(value);
			}
		}

		public SBX509.TElX509Certificate X509Certificate
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetX509Certificate();
			}
		}

        public bool Validated
        {
            // Plain storage; nothing in this class reads these flags apart from Assign.
            get { return FValidated; }
            set { FValidated = value; }
        }

        public bool StrictlyValid
        {
            get { return FStrictlyValid; }
            set { FStrictlyValid = value; }
        }

        public System.DateTime CreationTime
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetCreationTime();
			}
			set 
			{
                TElPGPSignature thSelf = this;
				thSelf.SetCreationTime(value);
			}
		}

		public int KeyExpirationTime
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetKeyExpirationTime();
			}
			set 
			{
                TElPGPSignature thSelf = this;
				thSelf.SetKeyExpirationTime(value);
			}
		}

		public int ExpirationTime
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetExpirationTime();
			}
			set 
			{
                TElPGPSignature thSelf = this;
                thSelf.SetExpirationTime(value);
			}
		}

		public bool Exportable
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetExportable();
			}
			set 
			{
                TElPGPSignature thSelf = this;
                thSelf.SetExportable(value);
			}
		}

		public bool Revocable
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetRevocable();
			}
			set 
			{
                TElPGPSignature thSelf = this;
                thSelf.SetRevocable(value);
			}
		}

		public byte TrustLevel
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetTrustLevel();
			}
			set 
			{
                TElPGPSignature thSelf = this;
				thSelf.SetTrustLevel(value);
			}
		}

		public byte TrustAmount
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetTrustAmount();
			}
			set 
			{
                TElPGPSignature thSelf = this;
				thSelf.SetTrustAmount(value);
			}
		}

		public TElPGPTrust Trust
		{
			// Returns the owned trust object itself; it is freed when this signature is destroyed.
			get { return FTrust; }
		}

		public int RegularExpressionCount
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetRegularExpressionCount();
			}
			set 
			{
                TElPGPSignature thSelf = this;
				thSelf.SetRegularExpressionCount(value);
			}
		}

		public bool PrimaryUserID
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetPrimaryUserID();
			}
			set 
			{
                TElPGPSignature thSelf = this;
				thSelf.SetPrimaryUserID(value);
			}
		}

		public string PolicyURL
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetPolicyURL();
			}
			set 
			{
                TElPGPSignature thSelf = this;
				thSelf.SetPolicyURL(value);
			}
		}

		public string SignerUserID
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetSignerUserID();
			}
			set 
			{
                TElPGPSignature thSelf = this;
				thSelf.SetSignerUserID(value);
			}
		}

		public string ReasonForRevocation
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetReasonForRevocation();
			}
			set 
			{
                TElPGPSignature thSelf = this;
				thSelf.SetReasonForRevocation(value);
			}
		}

		/// <summary>
		/// Read-only here; the class changes only through CertificationType or AssignFromX509.
		/// </summary>
		public int SignatureClass
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetSignatureClass();
			}
		}

		public int CertificationType
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetCertificationType();
			}
			set 
			{
                TElPGPSignature thSelf = this;
				thSelf.SetCertificationType(value);
			}
		}

		public bool Revocation
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetRevocation();
			}
		}

		public bool IsTextSignature
		{
			get 
			{
                TElPGPSignature thSelf = this;
				return thSelf.GetTextSignature();
			}
		}
        #endregion
    }
}

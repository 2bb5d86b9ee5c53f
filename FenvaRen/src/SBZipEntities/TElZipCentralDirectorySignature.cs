/*
 * Reads a length-prefixed signature record from a streaming input spool. Load asks for the 2-byte
 * prefix, and DataAvailable widens the request to the prefix plus the body length once those bytes
 * arrive. BodyLoaded then parses the body with TElZipEntitySignatureExtension and keeps its
 * version, hash algorithm, issuer name, serial number and signature. The constructor, Assign and
 * the properties fill the same fields for records built or copied in code.
 */
using System;
using SBZipEntities;
using SBUtils;
using SBZipUtils;

namespace SBZipEntities
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElZipCentralDirectorySignature : TElZipEntity
	{
		protected uint FVersion;
		protected uint FHashAlgorithm;
		protected byte[] FIssuerName;
		protected byte[] FSerialNumber;
		protected byte[] FSignature;
		
		protected override uint GetBodySize()
		{
			return 0;
		}
	
		protected override void BodyLoaded()
		{
			TElZipEntitySignatureExtension Extension = new TElZipEntitySignatureExtension();
			try
			{
				// The body starts after the 2-byte length prefix, so parsing begins at offset 2
				// and covers FBytesNeeded minus 2 bytes; with a prefix of 16, that is 16 bytes at
				// offsets 2 through 17.
				Extension.LoadFromBuffer(FInputSpool, 2, (int)(FBytesNeeded - 2));
				
				FVersion = Extension.Version;
				FHashAlgorithm = Extension.HashAlgorithm;
				FIssuerName = SBUtils.__Global.CloneArray(Extension.IssuerName);
				FSerialNumber = SBUtils.__Global.CloneArray(Extension.SerialNumber);
				FSignature = SBUtils.__Global.CloneArray(Extension.Signature);
			}
			
			finally
			{
			    // The parser is released in finally, so it is freed even when LoadFromBuffer
			    // throws; the round trip through an object variable is needed because FreeAndNil
			    // takes an object by reference.
			    object TempObject = Extension;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				Extension = (TElZipEntitySignatureExtension)(TempObject);
			}
			
			// Reached only when parsing did not throw, so the base step runs with the parsed
			// fields already set.
			base.BodyLoaded();
		}
		
		
		protected byte[] GetCentralSignature()
		{
			return FSignature;
		}
	
		
		protected void SetCentralSignature(byte[] Value)
		{
			FSignature = Value;
		}
	
		public  TElZipCentralDirectorySignature() : base()
		{
			// These defaults hold until a body is parsed or Assign copies them from another
			// record.
			FVersion = 1;
			FHashAlgorithm = 32772;
			
			FIssuerName = SBUtils.__Global.EmptyArray();
			FSerialNumber = SBUtils.__Global.EmptyArray();
			FSignature = SBUtils.__Global.EmptyArray();
		}
		
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FIssuerName);
			SBUtils.__Global.ReleaseArray(ref FSerialNumber);
			SBUtils.__Global.ReleaseArray(ref FSignature);
			base.Destroy();
		}
	
		public override void Assign(TElZipEntity Source)
		{
			// base.Assign runs before the type check, so a source of another type raises
			// EElZipError after base.Assign has already run.
			base.Assign(Source);
			if (!(Source is TElZipCentralDirectorySignature))
			{
				throw new EElZipError("Invalid type cast");
			}
			FVersion = (Source as TElZipCentralDirectorySignature).FVersion;
			FHashAlgorithm = (Source as TElZipCentralDirectorySignature).FHashAlgorithm;
			
			FIssuerName = SBUtils.__Global.CloneArray((Source as TElZipCentralDirectorySignature).FIssuerName);
			FSerialNumber = SBUtils.__Global.CloneArray((Source as TElZipCentralDirectorySignature).FSerialNumber);
			FSignature = SBUtils.__Global.CloneArray((Source as TElZipCentralDirectorySignature).FSignature);
		}
	
		public override void AssignTo(TElZipEntity Dest)
		{
			if (!(Dest is TElZipCentralDirectorySignature))
			{
				throw new EElZipError("Invalid type cast");
			}
			(Dest as TElZipCentralDirectorySignature).Assign(this);
		}
	
		public override void Load(object UserData)
		{
			base.Load(UserData);
			// Only the 2-byte length prefix is requested at first; DataAvailable extends the
			// request once it has arrived.
			FBytesNeeded = 2;
		}
	
		public override void Save(object UserData)
		{
			throw new EElZipError("Not implemented");
		}
	
		public override void DataAvailable()
		{
			base.DataAvailable();
			// Nothing happens until the spool holds exactly the requested number of bytes.
			if (FDataInSpool == FBytesNeeded)
			{
				// FBytesNeeded equals 2 only before the prefix is read, so the length is added
				// once: a prefix of 16 makes it 18. A prefix of 0 leaves it at 2, which already
				// matches the spool and loads an empty body at once.
				if (FBytesNeeded == 2)
				{
					FBytesNeeded += SBZipUtils.__Global.BufferToUINT16(FInputSpool, 0);
				}
				if (FBytesNeeded == FDataInSpool)
				{
					BodyLoaded();
				}
			}
		}
		
		public uint Version
		{
			get
			{
				return FVersion;
			}
		}
	
		public uint HashAlgorithm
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
	
		/// <summary>
		/// The setters here store the given array as is, while Assign and BodyLoaded pass arrays
		/// through CloneArray.
		/// </summary>
		public byte[] IssuerName
		{
			get
			{
				return FIssuerName;
			}
			set
			{
				FIssuerName = value;
			}
		}
	
		public byte[] SerialNumber
		{
			get
			{
				return FSerialNumber;
			}
			set
			{
				FSerialNumber = value;
			}
		}
	
		public byte[] CentralSignature
		{
			get
			{
				return GetCentralSignature();
			}
			set
			{
				SetCentralSignature(value);
			}
		}
	}
}

/*
 * Holds the ordered list of extra-field records attached to a zip entity and converts it to and
 * from a byte layout of consecutive records, each a 16-bit type, a length and a body.
 * LoadFromBuffer splits a buffer into records and hands each body to an object made by
 * TElZipEntityExtension.CreateByType. SaveToBuffer and Save write the records back, using BodySize
 * to size the output. AddExtension never adds a second record of a type already present, and the
 * typed properties find records by type number through ExtensionByType. Record objects are freed
 * by RemoveExtension, ClearExtensions and Destroy.
 */
using System;
using SBZipEntities;
using SBUtils;
using SBZipUtils;

namespace SBZipEntities
{
	using System.Collections;
	
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElZipEntityExtensions : TSBDisposableBase
	{
	    /// <summary>
	    /// Records in buffer order; each entry is a TElZipEntityExtension whose Owner is set to
	    /// this collection and which this collection frees.
	    /// </summary>
	    protected ArrayList FExtensions;
	    /// <summary>
	    /// When true, LoadFromBuffer expects 6-byte record headers with a 32-bit length instead of
	    /// 4-byte headers with a 16-bit length.
	    /// </summary>
	    protected bool FSize32Bit;
	    protected TElZipEntity FOwner;
	    
	    protected int GetBodySize()
	    {
	        int result = 0;
	        
	        for (int i = 0; i <= ExtensionCount - 1; i++)
	        {
	            // Each record adds its body plus a 4-byte header: bodies of 8 and 12 bytes give 8
	            // + 4 + 12 + 4 = 28.
	            result += this[i].BodySize + 4;
	        }
	        
	        return result;
	    }
	    
	    
	    protected int GetExtensionCount()
	    {
	        return FExtensions.Count;
	    }
	    
	    protected TElZipEntityExtension GetExtensions(int Index)
	    {
	        // An out-of-range index gives null instead of an exception, so callers of the indexer
	        // must check for null.
	        if (Index >= 0 && Index < FExtensions.Count)
	        {
	            return FExtensions[Index] as TElZipEntityExtension;
	        }
	        
	        else
	        {
	            return null;
	        }
	    }
	    
	    protected TElZipEntityZip64InfoExtension GetZip64Info()
	    {
	        // Each typed getter returns the first record with its type number, or null when there
	        // is none or the stored object is of another class.
	        return ExtensionByType(1, 0) as TElZipEntityZip64InfoExtension;
	    }
	    
	    
	    protected TElZipEntityStrongEncryptionExtension GetStrongEncryptionHeader()
	    {
	        return ExtensionByType(23, 0) as TElZipEntityStrongEncryptionExtension;
	    }
	    
	    
	    protected TElZipEntityWinZipAESExtension GetWinZipAesInfo()
	    {
	        return ExtensionByType(39169, 0) as TElZipEntityWinZipAESExtension;
	    }
	    
	    
	    protected TElZipEntityCertificateStoreExtension GetCertificateStore()
	    {
	        return ExtensionByType(20, 0) as TElZipEntityCertificateStoreExtension;
	    }
	    
	    
	    protected TElZipEntityCentralDirSignatureExtension GetCentralDirectorySignature()
	    {
	        return ExtensionByType(22, 0) as TElZipEntityCentralDirSignatureExtension;
	    }
	    
	    
	    protected TElZipEntityExtendedTimestampExtension GetExtendedTimestamp()
	    {
	        return ExtensionByType(21589, 0) as TElZipEntityExtendedTimestampExtension;
	    }
	    
	    
	    protected TElZipEntityUIDAndGIDExtension GetUIDAndGID()
	    {
	        return ExtensionByType(30837, 0) as TElZipEntityUIDAndGIDExtension;
	    }
	    
	    
	    protected TElZipEntityUnix1Extension GetUnix1()
	    {
	        return ExtensionByType(22613, 0) as TElZipEntityUnix1Extension;
	    }
	    
	    
	    protected TElZipEntityUnix2Extension GetUnix2()
	    {
	        return ExtensionByType(30805, 0) as TElZipEntityUnix2Extension;
	    }
	    
	    
	    protected TElZipEntityNTFSExtension GetNTFS()
	    {
	        return ExtensionByType(10, 0) as TElZipEntityNTFSExtension;
	    }
	    
	    protected int GetSignatureCount()
	    {
	        int result = 0;
	        
	        for (int i = 0; i <= FExtensions.Count - 1; i++)
	        {
	            // Counts records of type 21, the same type that GetSignatures looks up by ordinal.
	            if (this[i].ExtensionType == 21)
	            {
	                result++;
	            }
	        }
	        
	        return result;
	    }

	    protected TElZipEntitySignatureExtension GetSignatures(int Index)
	    {
	        // Index is the ordinal among type-21 records, not a position in the whole list.
	        return ExtensionByType(21, Index) as TElZipEntitySignatureExtension;
	    }
	    
	    
		public  TElZipEntityExtensions() : base()
		{
			FOwner = null;
			FExtensions = new ArrayList();
			FSize32Bit = false;
		}
		
		public override void Destroy()
		{
			// Record objects are freed before the list itself is released.
			this.ClearExtensions();
			object TempObject = FExtensions;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			FExtensions = (ArrayList)(TempObject);
			FOwner = null;
			base.Destroy();
		}
	
		public virtual void Assign(TElZipEntityExtensions Source)
		{
			if (Source == null)
			{
				throw new EElZipError("Invalid type cast");
			}
			// Existing records are freed first; each source record is then recreated by type and
			// filled through its own Assign, so a type that repeats in the source is assigned into
			// the same target slot.
			this.ClearExtensions();
			for (int i = 0; i <= Source.ExtensionCount - 1; i++)
			{
				int j = AddExtension(Source[i].ExtensionType);
				this[j].Assign(Source[i]);
			}
			FSize32Bit = Source.Size32Bit;
		}
	
		public virtual void AssignTo(TElZipEntityExtensions Dest)
		{
			Dest.Assign(this);
		}
		
		public void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			this.ClearExtensions();
			// In the 16-bit layout, the type is at Index, the length at Index+2 and the body at
			// Index+4.
			if (!FSize32Bit)
			{
				while (true)
				{
					// The loop ends when fewer than 4 bytes remain or a record claims more body
					// than remains, and any trailing bytes are ignored. With Size 10 and a length
					// of 6, the record consumes all 10 bytes and the next pass stops.
					if (Size < 4)
					{
						break;
					}
					uint type = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
					uint length = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 2);
					if (length > Size - 4)
					{
						break;
					}
					// When the type is already present, AddExtension returns the existing slot, so
					// this body is loaded again into that object.
					int i = this.AddExtension(type);
					this[i].LoadFromBuffer(Buffer, Index + 4, (int)(length));
					Index += (int)(4 + length);
					Size -= (int)(4 + length);
				}
			}
			else
			{
				while (true)
				{
					// In the 32-bit layout, the type is at Index, a 32-bit length at Index+2 and
					// the body at Index+6; the same stopping rules apply with a 6-byte header.
					if (Size < 6)
					{
						break;
					}
					uint type = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
					uint length = SBZipUtils.__Global.BufferToUINT32(Buffer, Index + 2);
					if (length > Size - 6)
					{
						break;
					}
					int i = this.AddExtension(type);
					this[i].LoadFromBuffer(Buffer, Index + 6, (int)(length));
					Index += (int)(6 + length);
					Size -= (int)(6 + length);
				}
			}
		}
		
		public bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			bool result;
			int HSize = this.BodySize;
			
			// A Size that is too small returns false and reports the needed byte count in Size, so
			// a caller can grow the buffer and call again; Buffer is not written.
			if (Size < HSize)
			{
				result = false;
				Size = HSize;
				return result;
			}
			
			for (int i = 0; i <= ExtensionCount - 1; i++)
			{
				int HSize1 = this[i].BodySize;
				// Each header is a 16-bit type at Index and a 16-bit length at Index+2, and the
				// body follows at Index+4.
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, this[i].ExtensionType);
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 2, (uint)(HSize1));
				// The record's body size was already counted in BodySize, so a record that does
				// not fit means the sizes disagree, and it is reported as an internal error.
				if (!this[i].SaveToBuffer(ref Buffer, Index + 4, ref HSize1))
				{
					throw new EElZipError("Internal error");
				}
				Index += 4 + HSize1;
			}
			
			// On success, Size reports the bytes written, which equals BodySize.
			Size = HSize;
			result = true;
			return result;
		}
		
		public byte[] Save()
		{
			int Size = this.BodySize;
			byte[] result = default(byte[]);
			SBUtils.__Global.SetLength(ref result, Size);
			// The buffer is sized to BodySize beforehand, so a failure here raises
			// EElZipFatalError instead of returning false.
			if (!SaveToBuffer(ref result, 0, ref Size))
			{
				throw new EElZipFatalError("Internal error");
			}
			return result;
		}
		
		public int AddExtension(uint ExtensionType)
		{
			// Returns the index of an existing record of this type without creating one; otherwise
			// it creates the record by type, sets its Owner and returns the new index from
			// ArrayList.Add.
			for (int i = 0; i <= this.ExtensionCount - 1; i++)
			{
				if (this[i].ExtensionType == ExtensionType)
				{
					return i;
				}
			}
			TElZipEntityExtension Obj = TElZipEntityExtension.CreateByType(ExtensionType);
			Obj.Owner = this;
			return FExtensions.Add(Obj);
		}
		
		public TElZipEntityExtension ExtensionByType(uint ExtensionType, int Index)
		{
			// Index counts matches only: type 21 with Index 1 returns the second type-21 record,
			// and null comes back when there are fewer matches.
			for (int i = 0; i <= this.ExtensionCount - 1; i++)
			{
				if (this[i].ExtensionType == ExtensionType)
				{
					if (Index == 0)
					{
						return this[i];
					}
					Index--;
				}
			}
			return null;
		}
		
		public void RemoveExtension(int Index)
		{
			// The record is freed before it is removed from the list; an out-of-range Index makes
			// the ArrayList access throw.
			TElZipEntityExtension Obj = FExtensions[Index] as TElZipEntityExtension;
			object TempObject = Obj;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			Obj = (TElZipEntityExtension)(TempObject);
			FExtensions.RemoveAt(Index);
		}
		
		public void RemoveExtensionByType(uint ExtensionType, int Index)
		{
			for (int i = 0; i <= this.ExtensionCount - 1; i++)
			{
				if (this[i].ExtensionType == ExtensionType)
				{
					// Index 0 removes the next match and stops, -1 removes every match, and a
					// positive Index skips that many matches first. After a removal, i steps back
					// because later records shift down one slot.
					if ((Index == 0) || (Index == -1))
					{
						this.RemoveExtension(i);
						if (Index == 0)
						{
							return;
						}
						i--;
					}
					
					else
					{
						Index--;
					}
				}
			}
		}
		
		public void ClearExtensions()
		{
			for (int i = 0; i <= this.ExtensionCount - 1; i++)
			{
				(FExtensions[i] as TElZipEntityExtension).Free();
			}
			FExtensions.Clear();
		}
		
		
		public bool Size32Bit
		{
			get
			{
				return FSize32Bit;
			}
			set
			{
				FSize32Bit = value;
			}
		}
		
		public TElZipEntity Owner
		{
			get
			{
				return FOwner;
			}
			set
			{
				FOwner = value;
			}
		}
		
		public int ExtensionCount
		{
			get
			{
				return GetExtensionCount();
			}
		}
		
		/// <summary>
		/// Exposed under the name Extensions; an out-of-range index returns null.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Extensions")]
		public TElZipEntityExtension this[int Index]
		{
			get
			{
				return GetExtensions(Index);
			}
		}
		
		public int BodySize
		{
			get
			{
				return GetBodySize();
			}
		}

		public TElZipEntityZip64InfoExtension Zip64Info
		{
			get
			{
				return GetZip64Info();
			}
		}

		public TElZipEntityStrongEncryptionExtension StrongEncryptionHeader
		{
			get
			{
				return GetStrongEncryptionHeader();
			}
		}
		
		public TElZipEntityWinZipAESExtension WinZipAesInfo
		{
			get
			{
				return GetWinZipAesInfo();
			}
		}
		
		public TElZipEntityCertificateStoreExtension CertificateStore
		{
			get
			{
				return GetCertificateStore();
			}
		}
		
		public TElZipEntityCentralDirSignatureExtension CentralDirectorySignature
		{
			get
			{
				return GetCentralDirectorySignature();
			}
		}
		
		public TElZipEntityExtendedTimestampExtension ExtendedTimestamp
		{
			get
			{
				return GetExtendedTimestamp();
			}
		}
		
		public TElZipEntityUIDAndGIDExtension UIDAndGID
		{
			get
			{
				return GetUIDAndGID();
			}
		}
		
		public TElZipEntityUnix1Extension Unix1
		{
			get
			{
				return GetUnix1();
			}
		}
		
		public TElZipEntityUnix2Extension Unix2
		{
			get
			{
				return GetUnix2();
			}
		}
		
		public TElZipEntityNTFSExtension NTFS
		{
			get
			{
				return GetNTFS();
			}
		}
		
		public int SignatureCount
		{
			get
			{
				return GetSignatureCount();
			}
		}
	
		/// <summary>
		/// Same ordinal lookup among type-21 records as GetSignatures, exposed as a method because
		/// it takes an index.
		/// </summary>
		public TElZipEntitySignatureExtension get_Signatures(int Index)
		{
			return GetSignatures(Index);
		}
	}
}

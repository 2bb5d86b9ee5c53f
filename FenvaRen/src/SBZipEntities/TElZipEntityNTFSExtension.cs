/*
 * Models an extra-field record of type 10 whose body is 4 leading bytes followed by a list of
 * tags, each a 16-bit tag type, a 16-bit length and a body. LoadFromBuffer skips the leading bytes
 * and builds tag objects with TElZipNTFSTag.CreateByType. SaveToBuffer writes the tag headers and
 * bodies after those bytes, and GetBodySize counts the same layout. Tags are kept in FTags, with
 * AddTag never adding a second tag of a type already present, and are freed by RemoveTag,
 * ClearTags and Destroy.
 */
using System;
using SBZipEntities;
using SBUtils;
using SBZipUtils;

namespace SBZipEntities
{
	
	using System.Collections;
	
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElZipEntityNTFSExtension : TElZipEntityExtension
	{
	    protected ArrayList FTags;
	    
	    protected override int GetBodySize()
	    {
	        // The size starts at 4 for the leading bytes, then adds each tag body plus its 4-byte
	        // header: one tag with a 32-byte body gives 4 + 32 + 4 = 40.
	        int result = 4;
	        
	        for (int i = 0; i <= TagCount - 1; i++)
	        {
	            result += this[i].BodySize + 4;
	        }
	        
	        return result;
	    }
	    
	    
	    protected int GetTagCount()
	    {
	        return FTags.Count;
	    }
	    
	    protected TElZipNTFSTag GetTags(int Index)
	    {
	        if (Index >= 0 && Index < FTags.Count)
	        {
	            return FTags[Index] as TElZipNTFSTag;
	        }
	        else
	        {
	            return null;
	        }
	    }
	    
	    protected TElZipNTFSTag1 GetTag1()
	    {
	        return TagByType(1, 0) as TElZipNTFSTag1;
	    }
        
		public  TElZipEntityNTFSExtension() : base()
		{
			FExtensionType = 10;
			FTags = new ArrayList();
		}
		
		public override void Destroy()
		{
			this.ClearTags();
			object TempObject = FTags;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			FTags = (ArrayList)(TempObject);
			FOwner = null;
			base.Destroy();
		}
	
		public override void Assign(TElZipEntityExtension Source)
		{
			// A source of another extension class raises EElZipError before any tags are cleared.
			if (!(Source is TElZipEntityNTFSExtension))
			{
				throw new EElZipError("Invalid type cast");
			}
			// Tags are rebuilt by type and filled through each tag's own Assign.
			this.ClearTags();
			for (int i = 0; i <= (Source as TElZipEntityNTFSExtension).TagCount - 1; i++)
			{
				int j = AddTag((Source as TElZipEntityNTFSExtension)[i].TagType);
				this[j].Assign((Source as TElZipEntityNTFSExtension)[i]);
			}
		}
		
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			this.ClearTags();
			// The 4 leading bytes are skipped and not stored; a Size under 8 leaves no room for a
			// tag header, so nothing is loaded.
			Index += 4;
			Size -= 4;
			while (true)
			{
				if (Size < 4)
				{
					break;
				}
				uint type = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
				uint length = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 2);
				// Parsing stops at a tag whose length exceeds the remaining bytes, keeping the
				// tags read so far.
				if (length > Size - 4)
				{
					break;
				}
				// A repeated tag type reloads the existing tag object, since AddTag returns its
				// slot.
				int i = this.AddTag(type);
				this[i].LoadFromBuffer(Buffer, Index + 4, (int)(length));
				Index += (int)(4 + length);
				Size -= (int)(4 + length);
			}
		}
		
		public override  bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			bool result;
			int HSize = this.BodySize;
			// A Size that is too small returns false with the required size written back into
			// Size.
			if (Size < HSize)
			{
				result = false;
				Size = HSize;
				return result;
			}
			
			// The 4 leading bytes are skipped, not written, so they keep whatever the buffer
			// already held there.
			Index += 4;
			
			for (int i = 0; i <= TagCount - 1; i++)
			{
				int HSize1 = this[i].BodySize;
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, this[i].TagType);
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 2, (uint)(HSize1));
				if (!this[i].SaveToBuffer(ref Buffer, Index + 4, ref HSize1))
				{
					throw new EElZipError("Internal error");
				}
				Index += 4 + HSize1;
			}
			Size = HSize;
			result = true;
			return result;
		}
		
		public int AddTag(uint TagType)
		{
			for (int i = 0; i <= this.TagCount - 1; i++)
			{
				if (this[i].TagType == TagType)
				{
					return i;
				}
			}
			TElZipNTFSTag Obj = TElZipNTFSTag.CreateByType(TagType);
			Obj.Owner = this;
			return FTags.Add(Obj);
		}
		
		public TElZipNTFSTag TagByType(uint TagType, int Index)
		{
			for (int i = 0; i <= this.TagCount - 1; i++)
			{
				if (this[i].TagType == TagType)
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
		
		public void RemoveTag(int Index)
		{
			TElZipNTFSTag Obj = FTags[Index] as TElZipNTFSTag;
			object TempObject = Obj;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			Obj = (TElZipNTFSTag)(TempObject);
			FTags.RemoveAt(Index);
		}
		
		public void RemoveTagByType(uint TagType, int Index)
		{
			for (int i = 0; i <= this.TagCount - 1; i++)
			{
				if (this[i].TagType == TagType)
				{
					// Index 0 removes the next match and stops, -1 removes all matches, and a
					// positive Index skips that many matches first; i steps back after each
					// removal because later tags shift down.
					if ((Index == 0) || (Index == -1))
					{
						this.RemoveTag(i);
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
		
		public void ClearTags()
		{
			for (int i = 0; i <= this.TagCount - 1; i++)
			{
				this[i].Free();
			}
			FTags.Clear();
		}
		
	    public int TagCount
	    {
	    	get
	    	{
	    		return GetTagCount();
	    	}
	    }
	
		/// <summary>
		/// Exposed under the name Tags; an out-of-range index returns null.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Tags")]
		public TElZipNTFSTag this[int Index]
		{
			get
			{
				return GetTags(Index);
			}
		}
		
	    public int BodySize
	    {
	    	get
	    	{
	    		return GetBodySize();
	    	}
	    }
	    
	    /// <summary>
	    /// Returns the first tag of type 1, or null when there is none or it is of another class.
	    /// </summary>
	    public TElZipNTFSTag1 Tag1
	    {
	    	get
	    	{
	    		return GetTag1();
	    	}
	    }
	}
}

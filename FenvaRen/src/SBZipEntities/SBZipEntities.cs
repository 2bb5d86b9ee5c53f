/*
 * Models typed tags that belong to an NTFS extension of a ZIP entry: a base tag with a type number
 * and an owner, a custom tag that keeps any body as raw bytes, and tag type 1, which holds three
 * 64-bit FILETIME stamps for modification, access and creation. CreateByType picks the class from
 * a type number; LoadFromBuffer then parses a body, and SaveToBuffer writes one back. SaveToBuffer
 * works by size negotiation: the caller passes its capacity in Size and gets back either the bytes
 * written with true, or the size needed with false. Assign copies state only between tags of the
 * same class and throws across classes.
 */
namespace SBZipEntities
{
    using System;
    using System.Runtime.InteropServices;

    using SBUtils;
    using SBZipUtils;

    //
    // Base class for all zip-specific platform tags
    //
    /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag"]/*'/>
    [ComVisible(true)]
    public class TElZipNTFSTag : TSBDisposableBase
    {
        // Local variables
        protected uint FTagType;
        /// <summary>
        /// The extension this tag belongs to; it is only stored and handed back here, and Destroy
        /// clears the reference without destroying the extension.
        /// </summary>
        protected TElZipEntityNTFSExtension FOwner;

        // protected methods
        //
        //  GetBodySize - default implementation returns 0, override this method
        //  if your tag sound not be empty
        //
        protected virtual int GetBodySize()
        {
            // A tag that stores no body reports 0; subclasses with a body override this.
            return 0;
        }
        protected virtual uint GetTagType()
        {
            return FTagType;
        }
        /// <summary>
        /// Ignores the value in this class, so setting TagType on a base tag or a TElZipNTFSTag1
        /// leaves the type unchanged; only TElZipNTFSCustomTag stores a new type.
        /// </summary>
        protected virtual void SetTagType(uint Value)
        {
        }

        // public methods
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag"]/method[@name="Create"]/*'/>
        public TElZipNTFSTag()
        {
            FTagType = 0;
            FOwner = null;
        }
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag"]/method[@name="Destroy"]/*'/>
        public override void Destroy()
        {
            FOwner = null;
            base.Destroy();
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag"]/method[@name="CreateByType"]/*'/>
        public static TElZipNTFSTag CreateByType(uint TagType)
        {
            TElZipNTFSTag Result = default(TElZipNTFSTag);

            // Type 1 gets the class that reads its three time stamps; any other number, 0
            // included, becomes a custom tag that keeps the body as raw bytes. CreateByType(5)
            // returns a custom tag whose TagType is 5; CreateByType(1) returns a TElZipNTFSTag1
            // whose TagType is fixed at 1.
            switch (TagType)
            {
                case 1:
                    Result = new TElZipNTFSTag1();
                    break;
                default:
                    Result = new TElZipNTFSCustomTag();
                    (Result as TElZipNTFSCustomTag).TagType = TagType;
                    break;
            }
            return Result;
        }


        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag"]/method[@name="Assign"]/*'/>
        public virtual void Assign(TElZipNTFSTag Source)
        {
            // is yields false for null, so a null Source throws here just like a wrong type;
            // subclasses call this first and then check their own type.
            if (!(Source is TElZipNTFSTag))
            {
                throw new EElZipError("Invalid type cast");
            }
        }


        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag"]/method[@name="AssignTo"]/*'/>
        public virtual void AssignTo(TElZipNTFSTag Dest)
        {
            // Runs the destination's Assign, so the destination's class decides which type checks
            // apply: assigning a custom tag to a TElZipNTFSTag1 throws.
            Dest.Assign(this);
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag"]/method[@name="LoadFromBuffer"]/*'/>
        public virtual void LoadFromBuffer(byte[] Buffer, int Index, int Size)
        {
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag"]/method[@name="SaveToBuffer"]/*'/>
        public virtual bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
        {
            // The base has no body, so it reports zero bytes written and false.
            Size = 0;
            return false;
        }

        // published properties
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag"]/property[@name="BodySize"]/*'/>
        public int BodySize { get { return GetBodySize(); } }
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag"]/property[@name="TagType"]/*'/>
        public uint TagType { get { return GetTagType(); } set { SetTagType(value); } }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag"]/property[@name="Owner"]/*'/>
        public TElZipEntityNTFSExtension Owner { get { return FOwner; } set { FOwner = value; } }
    }

    //
    // platform tag (platform = NTFS)
    //
    /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSCustomTag"]/*'/>
    [ComVisible(true)]
    public class TElZipNTFSCustomTag : TElZipNTFSTag
    {
        // Local variables
        protected byte[] FTagData;

        protected override int GetBodySize()
        {
            // A missing body and an empty one both count as size 0.
            return ((FTagData != null ? FTagData.Length : 0));
        }

        protected override void SetTagType(uint Value)
        {
            // Unlike the base, this stores the type, which is how CreateByType labels custom tags.
            FTagType = Value;
        }

        // public methods
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSCustomTag"]/method[@name="Create"]/*'/>
        public TElZipNTFSCustomTag() : base()
        {
            FTagType = 0;
            // The body starts at length 0, so a new custom tag saves zero bytes.
            SBUtils.__Global.SetLength(ref FTagData, (0));
        }
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSCustomTag"]/method[@name="Destroy"]/*'/>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FTagData);
            base.Destroy();
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSCustomTag"]/method[@name="Assign"]/*'/>
        public override void Assign(TElZipNTFSTag Source)
        {
            base.Assign(Source);

            // Both tags must be custom tags; a TElZipNTFSTag1 source passes the base check but
            // fails here.
            if (!(Source is TElZipNTFSCustomTag))
            {
                throw new EElZipError("Invalid type cast");
            }

            FTagType = (Source as TElZipNTFSCustomTag).TagType;
            // The body goes through CloneArray rather than a plain assignment, whereas the TagData
            // setter stores the caller's array as given.
            FTagData = SBUtils.__Global.CloneArray((Source as TElZipNTFSCustomTag).TagData);
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSCustomTag"]/method[@name="LoadFromBuffer"]/*'/>
        public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
        {
            // Takes exactly Size bytes starting at Buffer[Index], with any Size accepted; the
            // caller must keep Index + Size within Buffer.
            SBUtils.__Global.SetLength(ref FTagData, (Size));
            SBUtils.__Global.SBMove(Buffer, (Index), FTagData, (0), (Size));
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSCustomTag"]/method[@name="SaveToBuffer"]/*'/>
        public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
        {
            int RS = ((FTagData != null ? FTagData.Length : 0));
            bool Result = false;
            // Capacity is checked first: with a 10-byte body and Size 4, the method returns false,
            // sets Size to 10 and writes nothing. Called again with Size 10 or more, it copies the
            // 10 bytes and sets Size to 10.
            if (Size < RS)
            {
                Result = false;
                Size = RS;
                return Result;
            }
            Size = RS;
            Result = true;

            // Size describes only the caller's stated room from Index onward; the array's real
            // length is not checked here.
            SBUtils.__Global.SBMove(FTagData, 0, Buffer, (Index), (RS));
            return Result;
        }

        // published properties
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSCustomTag"]/property[@name="TagData"]/*'/>
        public byte[] TagData { get { return FTagData; } set { FTagData = value; } }
    }

    //
    // tag1
    //
    /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag1"]/*'/>
    [ComVisible(true)]
    public class TElZipNTFSTag1 : TElZipNTFSTag
    {
        // Local variables
        protected bool FModifyTimeAvailable;
        /// <summary>
        /// Each flag records whether its time was set or loaded; SaveToBuffer uses the flags to
        /// fill missing times, but the getters ignore them.
        /// </summary>
        protected bool FAccessTimeAvailable;
        protected bool FCreateTimeAvailable;
        protected ulong FModifyTime;
        protected ulong FAccessTime;
        protected ulong FCreateTime;

        protected override int GetBodySize()
        {
            // Always three 8-byte values back to back: modification at offset 0, access at 8,
            // creation at 16, whatever the flags say.
            return 24;
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag1"]/method[@name="GetModifyTime"]/*'/>
        protected DateTime GetModifyTime()
        {
            // The stored ulong is cast to long, so a value above long.MaxValue turns negative and
            // DateTime.FromFileTimeUtc throws; a never-set time reads as the FILETIME zero point.
            return DateTime.FromFileTimeUtc((long)(FModifyTime));
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag1"]/method[@name="GetAccessTime"]/*'/>
        protected DateTime GetAccessTime()
        {
            return DateTime.FromFileTimeUtc((long)(FAccessTime));
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag1"]/method[@name="GetCreateTime"]/*'/>
        protected DateTime GetCreateTime()
        {
            return DateTime.FromFileTimeUtc((long)(FCreateTime));
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag1"]/method[@name="SetModifyTime"]/*'/>
        protected void SetModifyTime(DateTime Value)
        {
            // ToFileTimeUtc converts a local-kind value to UTC first and throws for values before
            // the FILETIME range; setting a time also marks it available for SaveToBuffer.
            FModifyTime = (ulong)(Value.ToFileTimeUtc());
            FModifyTimeAvailable = true;
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag1"]/method[@name="SetAccessTime"]/*'/>
        protected void SetAccessTime(DateTime Value)
        {
            FAccessTime = (ulong)(Value.ToFileTimeUtc());
            FAccessTimeAvailable = true;
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag1"]/method[@name="SetCreateTime"]/*'/>
        protected void SetCreateTime(DateTime Value)
        {
            FCreateTime = (ulong)(Value.ToFileTimeUtc());
            FCreateTimeAvailable = true;
        }

        // public methods
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag1"]/method[@name="Create"]/*'/>
        public TElZipNTFSTag1() : base()
        {
            // All three times start at 0 and are marked unavailable.
            FTagType = 1;
            FModifyTimeAvailable = false;
            FAccessTimeAvailable = false;
            FCreateTimeAvailable = false;
            FModifyTime = 0;
            FAccessTime = 0;
            FCreateTime = 0;
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag1"]/method[@name="Assign"]/*'/>
        public override void Assign(TElZipNTFSTag Source)
        {
            base.Assign(Source);

            // Only another TElZipNTFSTag1 is accepted; the flags are copied as well as the values,
            // so unavailable times stay unavailable.
            if (!(Source is TElZipNTFSTag1))
            {
                throw new EElZipError("Invalid type cast");
            }

            FModifyTimeAvailable = (Source as TElZipNTFSTag1).FModifyTimeAvailable;
            FAccessTimeAvailable = (Source as TElZipNTFSTag1).FAccessTimeAvailable;
            FCreateTimeAvailable = (Source as TElZipNTFSTag1).FCreateTimeAvailable;
            FModifyTime = (Source as TElZipNTFSTag1).FModifyTime;
            FAccessTime = (Source as TElZipNTFSTag1).FAccessTime;
            FCreateTime = (Source as TElZipNTFSTag1).FCreateTime;
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag1"]/method[@name="LoadFromBuffer"]/*'/>
        public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
        {
            // The body must be exactly 24 bytes; a shorter or longer body throws rather than being
            // partly read.
            if (Size != 24)
            {
                throw new EElZipError("Extensions parsing error");
            }
            FModifyTime = SBZipUtils.__Global.BufferToUINT64(Buffer, (Index));
            FAccessTime = SBZipUtils.__Global.BufferToUINT64(Buffer, (Index + 8));
            FCreateTime = SBZipUtils.__Global.BufferToUINT64(Buffer, (Index + 16));
            // A loaded body marks all three times available, even if its writer had filled some of
            // them from the others.
            FModifyTimeAvailable = true;
            FAccessTimeAvailable = true;
            FCreateTimeAvailable = true;
        }

        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag1"]/method[@name="SaveToBuffer"]/*'/>
        public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
        {
            TElZipNTFSTag1 @this = this;
            bool Result = false;
            // If the capacity is too small, the method returns false with Size set to 24 and
            // writes nothing.
            if (Size < @this.BodySize)
            {
                Result = false;
                Size = @this.BodySize;
                return Result;
            }

            if (FModifyTimeAvailable)
            {
                SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, (Index), (FModifyTime));
                if (FAccessTimeAvailable)
                {
                    SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, (Index + 8), (FAccessTime));
                }
                else
                {
                    SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, (Index + 8), (FModifyTime));
                }

                if (FCreateTimeAvailable)
                {
                    SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, (Index + 16), (FCreateTime));
                }
                else
                {
                    SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, (Index + 16), (FModifyTime));
                }
            }
            else
            {
                if (FAccessTimeAvailable)
                {
                    SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, (Index), (FAccessTime));
                    SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, (Index + 8), (FAccessTime));
                    if (FCreateTimeAvailable)
                    {
                        SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, (Index + 16), (FCreateTime));
                    }
                    else
                    {
                        SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, (Index + 16), (FAccessTime));
                    }
                }
                else
                {
                    if (FCreateTimeAvailable)
                    {
                        SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, (Index), (FCreateTime));
                        SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, (Index + 8), (FCreateTime));
                        SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, (Index + 16), (FCreateTime));
                    }
                    else
                    {
                        // With no time available, the stored raw values go out, and these are 0
                        // for a new tag.
                        SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, (Index), (FModifyTime));
                        SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, (Index + 8), (FAccessTime));
                        SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, (Index + 16), (FCreateTime));
                    }
                }
            }
            Result = true;
            // Reports 24 bytes written whatever mix of times was available.
            Size = @this.BodySize;
            return Result;
        }

        // published properties
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag1"]/property[@name="ModifyTime"]/*'/>
        public DateTime ModifyTime { get { TElZipNTFSTag1 @this = this; return @this.GetModifyTime(); } set { TElZipNTFSTag1 @this = this; @this.SetModifyTime(value); } }
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag1"]/property[@name="AccessTime"]/*'/>
        public DateTime AccessTime { get { TElZipNTFSTag1 @this = this; return @this.GetAccessTime(); } set { TElZipNTFSTag1 @this = this; @this.SetAccessTime(value); } }
        /// <include file='GlobalDocTags.xml' path='GlobalDocTags/class[@name="TElZipNTFSTag1"]/property[@name="CreateTime"]/*'/>
        public DateTime CreateTime { get { TElZipNTFSTag1 @this = this; return @this.GetCreateTime(); } set { TElZipNTFSTag1 @this = this; @this.SetCreateTime(value); } }
    }
}

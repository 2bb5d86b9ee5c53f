/*
 * Models the users attached to a PGP key. A shared base holds an owned list of signature copies
 * and a trust object. One subclass adds a user-ID packet with a name, and the other adds a
 * user-attribute packet whose image subpackets are mirrored as a list of JPEG wrappers. Signatures
 * enter through AddSignature, which either merges a signature into an equal one already held or
 * stores a deep copy. Assign replaces everything with copies from a source of the same class. Each
 * class frees what it owns in Destroy before calling the base, and the attribute class keeps its
 * image list and its packet's subpackets in step.
 */
namespace SBPGPKeys {
///<summary>
///<para>Represents a custom PGP user object.</para>
///</summary>
///<remarks>
///<para>The TElPGPCustomUser class provides a base class for the user IDs and user attributes.</para>
///</remarks>
[System.Runtime.InteropServices.ComVisible(true)]
public partial class TElPGPCustomUser : SBUtils.TSBDisposableBase 
{
	
	/// <summary>
	/// Trust data for this user. Assign copies it wholesale, while Update copies it only when the
	/// source's trust flags are nonzero.
	/// </summary>
	protected internal TElPGPTrust FTrust;
	
	/// <summary>
	/// When set, SetName ignores new names. Assign copies this flag from the source.
	/// </summary>
	protected internal bool FReadOnly;
	
	/// <summary>
	/// Hook that AddSignature consults before storing a signature. The base and both subclasses
	/// accept every signature.
	/// </summary>
	protected internal virtual bool IsValidSignature(TElPGPSignature Signature)
	{
		return true;
	}
	
	/// <summary>
	/// Called by Destroy so that every signature is freed while the list still exists.
	/// </summary>
	protected internal void ClearLists()
	{
		ClearSignatures();
	}
	
	/// <summary>
	/// The base never reports a match. The subclasses decide equality by name or by attribute
	/// subpackets.
	/// </summary>
	protected internal virtual bool Compare(TElPGPCustomUser Source)
	{
		return false;
	}
	
	/// <summary>
	/// Merges rather than replaces. Each source signature goes through AddSignature, so one that
	/// equals a held signature updates it in place and the rest are appended as copies. Nothing
	/// already held is removed.
	/// </summary>
	protected internal virtual void Update(TElPGPCustomUser Source)
	{
		int i = 0;
		{
			int stop_ = Source.FSignatures.Count - 1;
			if (i <= stop_)
			{
				do 
				{
					AddSignature(Source[i]);
					i = i + 1;
				}
				while (i != (stop_ + 1));
			}
		}
		// A source whose trust flags are all zero leaves this user's trust untouched.
		if (Source.FTrust.FTrust.Flags != 0)
		{
			FTrust.Assign(Source.FTrust);
		}
	}
	
	/// <summary>
	/// True as soon as any signature reports a user revocation. With no signatures the loop body
	/// never runs and the result is false.
	/// </summary>
	protected internal bool GetRevoked()
	{
		bool result;
		int i = 0;
		result = false;
		{
			int stop = SignatureCount - 1;
			if (0 <= stop)
			{
				do 
				{
					if (this[i].IsUserRevocation())
					{
						result = true;
						break;
					}
					i = i + 1;
				}
				while (i != (stop + 1));
			}
		}
		return result;
	}
	
	protected internal int GetSignatureCount()
	{
		return FSignatures.Count;
	}
	
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public TElPGPSignature GetSignatures(int Index)
	{
		TElPGPSignature result;
		// Out-of-range indexes, such as -1 or Count, yield null instead of throwing.
		if (Index >= 0 && Index < FSignatures.Count)
		{
			result = FSignatures[Index] as TElPGPSignature;
		}
		else
		{
			result = null;
		}
		return result;
	}
	
	public TElPGPCustomUser()
	{
		FSignatures = new SBUtils.TSBDisposableObjectList();
		FTrust = new TElPGPTrust();
		FReadOnly = false;
	}
	
	public override void Destroy()
	{
		// ClearLists needs the list, so it must run before the list itself is freed.
		ClearLists();
		{
			var tempObj_ = (object)(FSignatures);
			SBUtils.__Global.FreeAndNil(ref tempObj_);
			FSignatures = (SBUtils.TSBDisposableObjectList)(tempObj_);
		}
		{
			var tempObj_ = (object)(FTrust);
			SBUtils.__Global.FreeAndNil(ref tempObj_);
			FTrust = (TElPGPTrust)(tempObj_);
		}
		base.Destroy();
	}
	
	public virtual void Assign(TElPGPCustomUser Source)
	{
		if (!(Source is TElPGPCustomUser))
		{
			throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
		}
		// Signatures already held are released first; the source's are then deep-copied and
		// appended without the duplicate check that AddSignature performs.
		ClearSignatures();
		int i = 0;
		{
			int stop_ = Source.FSignatures.Count - 1;
			if (i <= stop_)
			{
				do 
				{
					TElPGPSignature s = new TElPGPSignature();
					s.Assign(Source.FSignatures[i] as TElPGPSignature);
					FSignatures.Add(s);
					i = i + 1;
				}
				while (i != (stop_ + 1));
			}
		}
		FTrust.Assign(Source.FTrust);
		FReadOnly = Source.FReadOnly;
	}
	
	public virtual void AssignTo(TElPGPCustomUser Dest)
	{
		if (!(Dest is TElPGPCustomUser))
		{
			throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
		}
		// Dest.Assign is virtual, so the destination's own override decides what is copied.
		Dest.Assign(this);
	}
	
	public int AddSignature(TElPGPSignature Signature)
	{
		int result;
		int i = 0;
		// Stays -1 when IsValidSignature rejects the signature.
		result = -1;
		if (IsValidSignature(Signature))
		{
			{
				int stop = FSignatures.Count - 1;
				if (0 <= stop)
				{
					do 
					{
						// A held signature that compares equal absorbs the new one through Update,
						// and its existing index is returned. No copy is added.
						if (Signature.Compare(this[i]))
						{
							this[i].Update(Signature);
							result = i;
							return result;
						}
						i = i + 1;
					}
					while (i != (stop + 1));
				}
			}
			// The caller keeps its object. A fresh copy is stored and owned by this list, and the
			// returned index is the copy's position.
			TElPGPSignature s = new TElPGPSignature();
			s.Assign(Signature);
			result = FSignatures.Add(s);
		}
		return result;
	}
	
	public void ClearSignatures()
	{
		// Frees each stored signature, then empties the list. Afterwards SignatureCount is 0, and
		// signature references returned earlier refer to freed objects.
		int i = 0;
		{
			int stop_ = FSignatures.Count - 1;
			if (i <= stop_)
			{
				do 
				{
					(FSignatures[i] as TElPGPSignature).Free();
					i = i + 1;
				}
				while (i != (stop_ + 1));
			}
		}
		FSignatures.Clear();
	}
	
	public bool RemoveSignature(int Index)
	{
		bool result;
		// An index outside 0..Count-1 returns false and changes nothing.
		result = Index >= 0 && Index < FSignatures.Count;
		if (result)
		{
			if (FSignatures[Index] != null)
			{
				(FSignatures[Index] as TElPGPSignature).Free();
			}
			FSignatures.RemoveAt(Index);
		}
		return result;
	}
	
	public bool RemoveSignature(TElPGPSignature Signature)
	{
		int idx;
		// A signature not in the list gives -1, which the index overload turns into false.
		idx = FSignatures.IndexOf(Signature);
		return RemoveSignature(idx);
	}
	
	[System.Runtime.CompilerServices.IndexerName("Signatures")]
	public TElPGPSignature this[int Index]
	{
		get {
			return GetSignatures(Index);
		}
	}
	
	public int SignatureCount
	{
		get {
			return GetSignatureCount();
		}
	}
	
	public bool Revoked
	{
		get {
			return GetRevoked();
		}
	}
}

}

namespace SBPGPKeys {
///<summary>
///<para>Represents a PGP user ID object.</para>
///</summary>
///<remarks>
///<para>The TElPGPUserID class represents a single user ID.</para>
///
///<para> User ID is usually used in the form "Name &lt;Email&gt;".</para>
///</remarks>
[System.Runtime.InteropServices.ComVisible(true)]
public class TElPGPUserID : TElPGPCustomUser 
{
	
	///<summary>
	///<para>Specifies the user ID packet.</para>
	///</summary>
	protected internal SBPGPEntities.TElPGPUserIDEntity FPacket;
	
	protected internal override bool IsValidSignature(TElPGPSignature Signature)
	{
		return true;
	}
	
	protected internal override bool Compare(TElPGPCustomUser Source)
	{
		bool result;
		result = false;
		// Users of different classes never match. Two user IDs match when their names are equal
		// strings, whatever signatures they carry.
		if (!(Source is TElPGPUserID))
		{
			return result;
		}
		if ((Source as TElPGPUserID).Name == Name)
		{
			result = true;
		}
		return result;
	}
	
	protected internal string GetName()
	{
		return FPacket.Name;
	}
	
	protected internal void SetName(string Name)
	{
		// On a read-only user the new name is dropped without any error.
		if (!FReadOnly)
		{
			FPacket.Name = Name;
		}
	}
	
	public TElPGPUserID()
	{
		FPacket = new SBPGPEntities.TElPGPUserIDEntity();
	}
	
	public override void Destroy()
	{
		{
			// The packet is released before the base Destroy frees the signatures and trust.
			var tempObj_ = (object)(FPacket);
			SBUtils.__Global.FreeAndNil(ref tempObj_);
			FPacket = (SBPGPEntities.TElPGPUserIDEntity)(tempObj_);
		}
		base.Destroy();
	}
	
	public override void Assign(TElPGPCustomUser Source)
	{
		// The base copy replaces the signatures already held with the source's, and it runs before
		// the type check, so a wrong source type still changes the signatures before the
		// exception.
		base.Assign(Source);
		if (!(Source is TElPGPUserID))
		{
			throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
		}
		FPacket.Assign((Source as TElPGPUserID).FPacket);
	}
	
	public override void AssignTo(TElPGPCustomUser Dest)
	{
		// Base AssignTo already calls Dest.Assign(this), which dispatches to the destination's own
		// override before this type check runs.
		base.AssignTo(Dest);
		if (!(Dest is TElPGPUserID))
		{
			throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
		}
		(Dest as TElPGPUserID).Assign(this);
	}
	
	///<summary>
	///<para>Returns the name of the user ID.</para>
	///</summary>
	public string Name
	{
		get {
			return GetName();
		}
		set {
			SetName(value);
		}
	}
	
	public TElPGPTrust Trust
	{
		get {
			// Returns the owned trust object itself, so changes made through it change this user.
			return FTrust;
		}
	}
}

}

namespace SBPGPKeys {
///<summary>
///<para>Represents a PGP user attribute object.</para>
///</summary>
///<remarks>
///<para>The TElPGPUserAttr class represents a single user attribute packet.</para>
///</remarks>
[System.Runtime.InteropServices.ComVisible(true)]
public partial class TElPGPUserAttr : TElPGPCustomUser 
{
	
	///<summary>
	///<para>Specifies the user attribute packet.</para>
	///</summary>
	protected internal SBPGPEntities.TElPGPUserAttrEntity FPacket;
	
	protected internal override bool IsValidSignature(TElPGPSignature Signature)
	{
		return true;
	}
	
	protected internal override bool Compare(TElPGPCustomUser Source)
	{
		int i = 0;
		int j;
		bool found;
		bool result;
		result = false;
		// Two attributes match when they hold the same number of subpackets and every subpacket
		// here compares equal to some subpacket of the source, in any order. For example, [A, B]
		// matches [B, A].
		if (!(Source is TElPGPUserAttr))
		{
			return result;
		}
		if ((FPacket.Subpackets.Count != (Source as TElPGPUserAttr).FPacket.Subpackets.Count))
		{
			return result;
		}
		{
			int stop = FPacket.Subpackets.Count - 1;
			if (0 <= stop)
			{
				do 
				{
					found = false;
					j = 0;
					{
						int stop_ = (Source as TElPGPUserAttr).FPacket.Subpackets.Count - 1;
						if (0 <= stop_)
						{
							do 
							{
								if ((FPacket.Subpackets[i] as SBPGPEntities.TElPGPUserAttrSubpacket).Compare((Source as TElPGPUserAttr).FPacket.Subpackets[j] as SBPGPEntities.TElPGPUserAttrSubpacket))
								{
									found = true;
									break;
								}
								j = j + 1;
							}
							while (j != (stop_ + 1));
						}
					}
					// One subpacket with no counterpart in the source ends the check with false.
					if (!found)
					{
						return result;
					}
					i = i + 1;
				}
				while (i != (stop + 1));
			}
		}
		return true;
	}
	
	protected internal void ClearJpegImages()
	{
		// Frees each wrapper and nulls its slot, then empties the list. The packet's subpackets
		// are not touched here.
		int i = 0;
		{
			int stop_ = FJpegImages.Count - 1;
			if (i <= stop_)
			{
				do 
				{
					if (FJpegImages[i] != null)
					{
						(FJpegImages[i] as TElPGPJpegImage).Free();
						FJpegImages[i] = null;
					}
					i = i + 1;
				}
				while (i != (stop_ + 1));
			}
		}
		FJpegImages.Clear();
	}
	
	protected internal void SynchronizeImages()
	{
		int i = 0;
		TElPGPJpegImage jpeg;
		// Rebuilds the image list from the packet. Old wrappers are dropped, then a wrapper is
		// made for each subpacket whose type and image format are both 1, the values AddImage
		// writes.
		ClearJpegImages();
		{
			int stop_ = FPacket.Subpackets.Count - 1;
			if (i <= stop_)
			{
				do 
				{
					if ((FPacket.Subpackets[i] as SBPGPEntities.TElPGPUserAttrImageSubpacket).SubpacketType == 1 && (FPacket.Subpackets[i] as SBPGPEntities.TElPGPUserAttrImageSubpacket).ImageFormat == 1)
					{
						jpeg = new TElPGPJpegImage(FPacket.Subpackets[i] as SBPGPEntities.TElPGPUserAttrImageSubpacket);
						FJpegImages.Add(jpeg);
					}
					i = i + 1;
				}
				while (i != (stop_ + 1));
			}
		}
	}
	
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public TElPGPJpegImage GetImages(int Index)
	{
		TElPGPJpegImage result;
		if ((Index < 0) || (Index >= FJpegImages.Count))
		{
			result = null;
		}
		else
		{
			result = FJpegImages[Index] as TElPGPJpegImage;
		}
		return result;
	}
	
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void SetImages(int Index, TElPGPJpegImage Value)
	{
		// Out-of-range indexes are ignored. Otherwise Value's content is copied into the existing
		// wrapper rather than replacing the object in the list.
		if ((Index < 0) || (Index >= FJpegImages.Count))
		{
			return;
		}
		(FJpegImages[Index] as TElPGPJpegImage).Assign(Value);
	}
	
	public TElPGPUserAttr()
	{
		FPacket = new SBPGPEntities.TElPGPUserAttrEntity();
		FJpegImages = new SBUtils.TSBDisposableObjectList();
	}
	
	public override void Destroy()
	{
		// Wrappers are freed first, then the packet they point into, then the list.
		ClearJpegImages();
		{
			var tempObj_ = (object)(FPacket);
			SBUtils.__Global.FreeAndNil(ref tempObj_);
			FPacket = (SBPGPEntities.TElPGPUserAttrEntity)(tempObj_);
		}
		{
			var tempObj_ = (object)(FJpegImages);
			SBUtils.__Global.FreeAndNil(ref tempObj_);
			FJpegImages = (SBUtils.TSBDisposableObjectList)(tempObj_);
		}
		base.Destroy();
	}
	
	public override void Assign(TElPGPCustomUser Source)
	{
		// From the source, only the signatures, trust and packet are copied. The image wrappers
		// are then rebuilt from the copied subpackets by SynchronizeImages.
		base.Assign(Source);
		if (!(Source is TElPGPUserAttr))
		{
			throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
		}
		FPacket.Assign((Source as TElPGPUserAttr).FPacket);
		SynchronizeImages();
	}
	
	public override void AssignTo(TElPGPCustomUser Dest)
	{
		base.AssignTo(Dest);
		if (!(Dest is TElPGPUserAttr))
		{
			throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
		}
		(Dest as TElPGPUserAttr).Assign(this);
	}
	
	public int AddImage(TElPGPJpegImage Image)
	{
		int result;
		TElPGPJpegImage jpeg;
		SBPGPEntities.TElPGPUserAttrImageSubpacket subpacket;
		// The caller's image is copied, so the caller keeps ownership of its own object.
		jpeg = new TElPGPJpegImage();
		jpeg.Assign(Image);
		subpacket = new SBPGPEntities.TElPGPUserAttrImageSubpacket();
		subpacket.HeaderVersion = 1;
		subpacket.SubpacketType = 1;
		subpacket.ImageFormat = 1;
		// The subpacket and the wrapper share one image data value, and the wrapper keeps a link
		// to its subpacket that RemoveImage follows.
		subpacket.ImageData = jpeg.FJpegData;
		jpeg.FUserAttrSubpacket = subpacket;
		// The returned index is the image's position in the image list. It can differ from the
		// subpacket's position when the packet holds other subpackets.
		result = FJpegImages.Add(jpeg);
		FPacket.Subpackets.Add(subpacket);
		// Both lists now own the new objects, so the locals are simply released.
		jpeg = null;
		subpacket = null;
		return result;
	}
	
	public bool RemoveImage(int Index)
	{
		bool result;
		int idx;
		result = false;
		if ((Index < 0) || (Index >= FJpegImages.Count))
		{
			return result;
		}
		// The subpacket is found through the wrapper's link. If it is no longer in the packet,
		// nothing is removed and false is returned.
		idx = FPacket.Subpackets.IndexOf((this)[Index].FUserAttrSubpacket);
		if (idx >= 0)
		{
			(FPacket.Subpackets[idx] as SBPGPEntities.TElPGPUserAttrSubpacket).Free();
			FPacket.Subpackets.RemoveAt(idx);
			(this)[Index].Free();
			FJpegImages.RemoveAt(Index);
			result = true;
		}
		return result;
	}
	
	public void ClearImages()
	{
		// Always removing index 0 works because each successful removal shifts the remaining
		// images down.
		while (ImageCount() > 0)
		{
			RemoveImage(0);
		}
	}
	
	public int ImageCount()
	{
		// Counts wrappers, not the packet's subpackets, which may also include non-image entries.
		return FJpegImages.Count;
	}
	
	public TElPGPTrust Trust
	{
		get {
			return FTrust;
		}
	}
	
	///<summary>
	///<para>Provides access to the images stored in the user attribute.</para>
	///</summary>
	[System.Runtime.CompilerServices.IndexerName("Images")]
	public TElPGPJpegImage this[int Index]
	{
		get {
			return GetImages(Index);
		}
		set {
			SetImages(Index, value);
		}
	}
}

}

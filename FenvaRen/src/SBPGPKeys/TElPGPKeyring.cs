/*
 * Holds a collection of OpenPGP public and secret keys, loads them from binary or ASCII-armored
 * input, writes them out again, and searches them by key ID, fingerprint, e-mail and user ID
 * templates. Loading pushes bytes through a packet processor whose OnPacket callback builds one
 * key object per key packet and copies each finished key into the lists. Armored input first
 * passes through a dearmoring stream, with FMiddleSpool carrying bytes between the two stages.
 * Saving lets each key serialise itself through a write callback, optionally through an armoring
 * stream fed from the same spool. The public index lists public-only keys first and then the
 * public parts of secret keys, and most members run under the shared resource's read or write
 * lock.
 */
using System;

using System.Collections;

using System.IO;

using SBPGPStreams;

using SBPGPEntities;

using SBPGPExceptions;

using SBTypes;

using SBPGPUtils;

using SBUtils;

using SBRandom;

using SBStrUtils;

using SBX509;

using SBStringList;

using SBEncoding;

using System.Runtime.InteropServices;


namespace SBPGPKeys
{
	//<summary>
	// This class is a container for the PGP key material. 
	//</summary>
	[SBTypes.PopulateAsyncMethods(true)]
	[System.ComponentModel.ToolboxItem(true), ComVisible(true)]
	public partial class TElPGPKeyring : SBUtils.TSBControlBase
	{
	/// <summary>
	/// Reader/writer lock: members that change the lists call WaitToWrite, readers call WaitToRead,
	/// and each call is paired with Done in a finally block.
	/// </summary>
	private SBSharedResource.TElSharedResource FSharedResource;
	private bool FSaveSecretKeySignatures;
	/// <summary>
	/// Stream that OnSelfRead and OnSelfWrite use; it is set only while a stream-based Load or Save
	/// runs and is reset to null in their finally blocks.
	/// </summary>
	private System.IO.Stream FActiveStream;
	private SBPGPEntities.TElPGPStreamProcessor FProcessor;
	/// <summary>
	/// Held as object and cast to the dearmoring stream at each use; FArmoringStream is handled the
	/// same way and is used only by armored saves.
	/// </summary>
	private object FStream;
	private object FArmoringStream;
	/// <summary>
	/// Set by OnStreamFinish while loading, and by SavePublic/SaveSecret after the last key is
	/// written; it decides when the readers of FMiddleSpool report Last.
	/// </summary>
	private bool FStreamFinished;
	private SBPGPEntities.TSBPGPWriteEvent FOnWrite;
	private SBPGPEntities.TSBPGPReadEvent FOnRead;
	/// <summary>
	/// Key being assembled from packets, together with FLastSecret; OnPacket and Load pass it to
	/// AddPublicKey or AddSecretKey, which store a copy, and then free it.
	/// </summary>
	private TElPGPPublicKey FLastPublic;
	private TElPGPSecretKey FLastSecret;
	/// <summary>
	/// Bytes already taken from the input to decide its format; OnSelfRead returns them before any
	/// new data, so the parser still sees them.
	/// </summary>
	private byte[] FSpool;
	/// <summary>
	/// Hand-off buffer between two stream stages: dearmored bytes waiting for the packet processor
	/// when loading, serialised key bytes waiting for the armoring stream when saving.
	/// </summary>
	private byte[] FMiddleSpool;
	/// <summary>
	/// Bit flags; the value 4 holds the WriteTrust setting.
	/// </summary>
	private uint FWriteFlags;
	/// <summary>
	/// An empty boundary, or an empty ArmorHeaders list, makes armored saves fall back to a default
	/// boundary text or a single version header.
	/// </summary>
	private string FArmorBoundary;
	private SBStringList.TElStringList FArmorHeaders;

	/// <summary>
	/// A null array counts as length zero, so the spool fields can stay null until first use.
	/// </summary>
	private static int GetLength(byte[] Data)
	{
		return Data == null ? 0 : Data.Length;
	}
	
	/// <summary>
	/// Packet callback that splits a keyring stream into keys. It is installed as the processor's
	/// packet callback before processing and is also stored in each new key's FOnLastPacket. Each
	/// call first commits any key still pending. Type 6 then starts a public key and type 5 a
	/// secret key, type 10 is skipped, and any other type raises
	/// EElPGPInvalidPGPKeyringPacketSequence.
	/// </summary>
	private void OnPacket(object Sender, byte PacketType, ref SBPGPEntities.TElPGPEntity Entity, ref bool Stop)
	{
		TElPGPKeyring k = this;
		try
		{
			// Write lock, because committing a pending key changes the key lists.
			FSharedResource.WaitToWrite();
			object tempObject;
			// The previous key is committed before the next one starts; since AddPublicKey keeps a
			// copy, the working object is freed and the field ends up null.
			if (FLastPublic != null)
			{
				k.AddPublicKey(FLastPublic);
				tempObject = FLastPublic;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FLastPublic = (TElPGPPublicKey)tempObject;
			}
			if (FLastSecret != null)
			{
				k.AddSecretKey(FLastSecret);
				tempObject = FLastSecret;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FLastSecret = (TElPGPSecretKey)tempObject;
			}
			// After the redirect, the processor sends later packets to the key's OnKeyPacket
			// instead of here. The current packet was already delivered to this method, so it is
			// passed on by hand.
			if (PacketType == 6)
			{
				FLastPublic = new TElPGPPublicKey();
				FLastPublic.FOnLastPacket = new SBPGPEntities.TSBPGPPacketEvent(OnPacket);
				(Sender as SBPGPEntities.TElPGPStreamProcessor).FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(FLastPublic.OnKeyPacket);
				FLastPublic.OnKeyPacket(Sender, PacketType, ref Entity, ref Stop);
			}
			else
			{
				if (PacketType == 5)
				{
					FLastSecret = new TElPGPSecretKey();
					FLastSecret.FOnLastPacket = new SBPGPEntities.TSBPGPPacketEvent(OnPacket);
					(Sender as SBPGPEntities.TElPGPStreamProcessor).FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(FLastSecret.OnKeyPacket);
					FLastSecret.OnKeyPacket(Sender, PacketType, ref Entity, ref Stop);
				}
				else
				{
					// Type 10 is accepted and dropped without starting a key.
					if (PacketType == 10)
					{
					}
					else
					{
						throw new SBPGPExceptions.EElPGPInvalidPGPKeyringPacketSequence("Invalid keyring packet sequence");
					}
				}
			}
		}
		finally
		{
			FSharedResource.Done();
		}
	}

	/// <summary>
	/// Read callback used by the stream-based Load. Spooled bytes come first and are never mixed
	/// with stream data in one call. Example: FSpool holds one byte and MaxSize is 4096, so Written
	/// is 1, the spool shrinks to zero and Last stays false; the next call reads from
	/// FActiveStream. Last becomes true once Position reaches Length, which requires a seekable
	/// stream.
	/// </summary>
	private void OnSelfRead(System.Object Sender, System.Object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
	{
		if (GetLength(FSpool) > 0)
		{
			Written = (int)SBUtils.__Global.Min((long)MaxSize, (long)GetLength(FSpool));
			SBUtils.__Global.SBMove(FSpool, 0, Buffer, 0, Written);
			// Remaining bytes move to the front before truncation, so the spool stays first-in,
			// first-out.
			SBUtils.__Global.SBMove(FSpool, Written, FSpool, 0, GetLength(FSpool) - Written);
			SBUtils.__Global.SetLength(ref FSpool, GetLength(FSpool) - Written);
			Last = false;
		}
		else
		{
			// Without a stream there is nothing to read, so the callback reports the end at once.
			if (FActiveStream == null)
			{
				Last = true;
				Written = 0;
			}
			else
			{
				Written = (int)FActiveStream.Read(Buffer, 0, MaxSize);
				Last = FActiveStream.Position >= FActiveStream.Length;
			}
		}
	}

	/// <summary>
	/// Write callback used by the stream-based Save; output is dropped while no FActiveStream is
	/// set.
	/// </summary>
	private void OnSelfWrite(System.Object Sender, System.Object UserData, byte[] Buffer, int Index, int Size)
	{
		if (FActiveStream != null)
		{
			FActiveStream.Write(Buffer, Index, Size);
		}
	}

	/// <summary>
	/// Receives dearmored bytes during an armored Load, appends them to FMiddleSpool and pumps the
	/// packet processor until it has drained them through OnProcessorRead. The loop relies on each
	/// DataAvailable call consuming spool bytes.
	/// </summary>
	private void OnStreamWrite(System.Object Sender, System.Object UserData, byte[] Buffer, int Index, int Size)
	{
		int L = GetLength(FMiddleSpool);
		SBUtils.__Global.SetLength(ref FMiddleSpool, L + Size);
		SBUtils.__Global.SBMove(Buffer, Index, FMiddleSpool, L, Size);
		while (GetLength(FMiddleSpool) > 0)
		{
			FProcessor.DataAvailable();
		}
	}

	/// <summary>
	/// Marks the end of one armored block; Load's pump loop and OnProcessorRead check this flag.
	/// </summary>
	private void OnStreamFinish(System.Object Sender)
	{
		FStreamFinished = true;
	}

	/// <summary>
	/// Read callback of the packet processor in armored mode: it moves up to MaxSize bytes from the
	/// front of FMiddleSpool. Example: 10 bytes spooled and MaxSize 4096 give Written 10 and an
	/// empty spool, and Last simply copies FStreamFinished.
	/// </summary>
	private void OnProcessorRead(System.Object Sender, System.Object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
	{
		int L = GetLength(FMiddleSpool);
		Written = (int)SBUtils.__Global.Min((long)MaxSize, (long)L);
		SBUtils.__Global.SBMove(FMiddleSpool, 0, Buffer, 0, Written);
		SBUtils.__Global.SBMove(FMiddleSpool, Written, FMiddleSpool, 0, L - Written);
		SBUtils.__Global.SetLength(ref FMiddleSpool, L - Written);
		Last = FStreamFinished;
	}

	/// <summary>
	/// Write callback given to each key during an armored save: it puts the key's bytes in
	/// FMiddleSpool and pumps the armoring stream, which pulls them through OnStreamRead, until the
	/// spool is empty.
	/// </summary>
	private void OnKeyWrite(System.Object Sender, System.Object UserData, byte[] Buffer, int Index, int Size)
	{
		int L = GetLength(FMiddleSpool);
		SBUtils.__Global.SetLength(ref FMiddleSpool, Size);
		SBUtils.__Global.SBMove(Buffer, Index, FMiddleSpool, L, Size);
		while (GetLength(FMiddleSpool) > 0)
		{
			(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).DataAvailable();
		}
	}

	/// <summary>
	/// Read callback of the armoring stream. It copies from the front of FMiddleSpool like
	/// OnProcessorRead, but Last needs both the finished flag and an empty spool. Example: 3 bytes
	/// left, MaxSize 2 and finished set give Written 2 and Last false, then Written 1 and Last
	/// true.
	/// </summary>
	private void OnStreamRead(System.Object Sender, System.Object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
	{
		int L = GetLength(FMiddleSpool);
		Written = (int)SBUtils.__Global.Min((long)MaxSize, (long)L);
		SBUtils.__Global.SBMove(FMiddleSpool, 0, Buffer, 0, Written);
		SBUtils.__Global.SBMove(FMiddleSpool, Written, FMiddleSpool, 0, L - Written);
		SBUtils.__Global.SetLength(ref FMiddleSpool, L - Written);
		Last = FStreamFinished && GetLength(FMiddleSpool) == 0;
	}

	/// <summary>
	/// Reads a whole keyring from FOnRead into the lists without clearing them first. It checks the
	/// license, returns at once when no read handler is set, and lets DetectArmoredInput choose the
	/// armored or the binary path. Both paths end by committing the key OnPacket left pending,
	/// since OnPacket commits a key only when it is called again.
	/// </summary>
	protected void Load()
	{
		TElPGPKeyring k = this;
		bool Last = false;
		byte[] B = null;
		int Written = 0;
		SBUtils.__Global.CheckLicenseKey(11);
		if (!SBUtils.__Global.SwSPackageIncluded(2))
			throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
		if (FOnRead == null)
		return;
		SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
		try
		{
			FSharedResource.WaitToWrite();
			if (k.DetectArmoredInput(ref Last, ref B, ref Written))
			{
				(FStream as SBPGPStreams.TElPGPStream).FOnRead = FOnRead;
				(FStream as SBPGPStreams.TElPGPStream).FOnWrite = new SBPGPEntities.TSBPGPWriteEvent(OnStreamWrite);
				(FStream as SBPGPStreams.TElPGPStream).FOnFinish = new SBUtils.TNotifyEvent(OnStreamFinish);
				(FStream as SBPGPStreams.TElPGPDearmoringStream).MultiPart = true;
				// Each pass handles one armored block: the dearmoring stream reads FOnRead and
				// writes through OnStreamWrite into FMiddleSpool, which feeds the processor in
				// async mode through OnProcessorRead.
				do
				{
					// Per-block reset: the finished flag, the middle spool and the pending key
					// fields all start empty.
					FStreamFinished = false;
					SBUtils.__Global.SetLength(ref FMiddleSpool, 0);
					FProcessor.FOnRead = new SBPGPEntities.TSBPGPReadEvent(OnProcessorRead);
					FProcessor.AsyncMode = true;
					FLastPublic = null;
					FLastSecret = null;
					FProcessor.FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnPacket);
					FProcessor.Process(null, null);
					(FStream as SBPGPStreams.TElPGPStream).Process(null, null);
					// Both Process calls come before this loop; the loop then drives the
					// dearmoring stream until OnStreamFinish sets the flag.
					while (!FStreamFinished)
					{
						(FStream as SBPGPStreams.TElPGPStream).DataAvailable();
					}
					if (FLastPublic != null)
					{
						k.AddPublicKey(FLastPublic);
						object tempObject = FLastPublic;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						FLastPublic = (TElPGPPublicKey)tempObject;
					}
					if (FLastSecret != null)
					{
						k.AddSecretKey(FLastSecret);
						object tempObject2 = FLastSecret;
						SBUtils.__Global.FreeAndNil(ref tempObject2);
						FLastSecret = (TElPGPSecretKey)tempObject2;
					}
					// Scans forward to the next '-' (byte 45), which may open another armored
					// block, stopping there or at end of input. A zero-byte read is forced to 0 so
					// it cannot match. The found byte is spooled so that OnSelfRead returns it
					// first in the next pass.
					SBUtils.__Global.SetLength(ref FSpool, 0);
					Last = false;
					do
					{
						FOnRead(this, null, ref B, 1, ref Written, ref Last);
						if (Written == 0)
							B[0] = 0;
					}
					while (!(B[0] == 45 || Last));
					if (Written > 0)
					{
						SBUtils.__Global.SetLength(ref FSpool, 1);
						FSpool[0] = B[0];
					}
				}
				while (!(Last));
			}
			else
			{
				// Binary path: the processor reads FOnRead directly in synchronous mode, and one
				// Process call handles the input.
				FProcessor.FOnRead = FOnRead;
				FLastPublic = null;
				FLastSecret = null;
				FProcessor.AsyncMode = false;
				FProcessor.FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnPacket);
				FProcessor.Process(null, null);
				if (FLastPublic != null)
				{
					k.AddPublicKey(FLastPublic);
					object tempObject3 = FLastPublic;
					SBUtils.__Global.FreeAndNil(ref tempObject3);
					FLastPublic = (TElPGPPublicKey)tempObject3;
				}
				if (FLastSecret != null)
				{
					k.AddSecretKey(FLastSecret);
					object tempObject4 = FLastSecret;
					SBUtils.__Global.FreeAndNil(ref tempObject4);
					FLastSecret = (TElPGPSecretKey)tempObject4;
				}
			}
		}
		finally
		{
			FSharedResource.Done();
			SBUtils.__Global.ReleaseArray(ref B);
		}
	}

	/// <summary>
	/// Loads keys from two optional streams; a null stream, or one already at its end, is skipped.
	/// FOnRead is swapped for OnSelfRead and FActiveStream points at each stream in turn. Both are
	/// restored in the finally block, so a caller's OnRead handler is left untouched. Keys from
	/// both streams go through the merging done by AddPublicKey and AddSecretKey.
	/// </summary>
	public void Load(System.IO.Stream APublic, System.IO.Stream ASecret, bool Clear = true)
	{
		TElPGPKeyring k = this;
		SBUtils.__Global.CheckLicenseKey(11);
		if (!SBUtils.__Global.SwSPackageIncluded(2))
			throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
		try
		{
			FSharedResource.WaitToWrite();
			// The only clearing step; Load itself never clears.
			if (Clear)
				k.Clear();
			if (APublic != null && APublic.Position >= APublic.Length)
				APublic = null;
			if (ASecret != null && ASecret.Position >= ASecret.Length)
				ASecret = null;
			SBPGPEntities.TSBPGPReadEvent SaveOnRead = FOnRead;
			FOnRead = new SBPGPEntities.TSBPGPReadEvent(OnSelfRead);
			try
			{
				if (APublic != null)
				{
					FActiveStream = APublic;
					k.Load();
				}
				if (ASecret != null)
				{
					FActiveStream = ASecret;
					k.Load();
				}
			}
			finally
			{
				FOnRead = SaveOnRead;
				FActiveStream = null;
			}
		}
		finally
		{
			FSharedResource.Done();
		}
	}

	/// <summary>
	/// Opens each named file read-only with read sharing and passes it to the stream overload with
	/// Clear false. Clearing therefore happens at most once, here, and the secret file does not
	/// wipe keys from the public one. A null or empty name skips that file, and the file stream is
	/// freed even if loading fails.
	/// </summary>
	public void Load(string PublicKeysFile, string SecretKeysFile, bool Clear = true)
	{
		TElPGPKeyring k = this;
		System.IO.FileStream F;
		try
		{
			FSharedResource.WaitToWrite();
			if (Clear)
				k.Clear();
			if (!string.IsNullOrEmpty(PublicKeysFile))
			{
				F = new System.IO.FileStream(PublicKeysFile, FileMode.Open, FileAccess.Read, System.IO.FileShare.Read);
				try
				{
					k.Load(F, null, false);
				}
				finally
				{
					object tempObject = F;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					F = (System.IO.FileStream)tempObject;
				}
			}
			if (!SBStrUtils.__Global.StringIsEmpty(SecretKeysFile))
			{
				F = new System.IO.FileStream(SecretKeysFile, FileMode.Open, FileAccess.Read, System.IO.FileShare.Read);
				try
				{
					k.Load(null, F, false);
				}
				finally
				{
					object tempObject2 = F;
					SBUtils.__Global.FreeAndNil(ref tempObject2);
					F = (System.IO.FileStream)tempObject2;
				}
			}
		}
		finally
		{
			FSharedResource.Done();
		}
	}

	/// <summary>
	/// Writes every entry of the public index, public parts of secret keys included, through
	/// FOnWrite; without a handler nothing happens. For each key, trust bit 4 in its write flags is
	/// set or cleared to match WriteTrust, the key saves itself, and its old flags come back.
	/// Example: flags 0x05 with WriteTrust false become 0x01 for the save, then 0x05 again.
	/// </summary>
	protected void SavePublic(bool Armor = false)
	{
		TElPGPKeyring k = this;
		if (FOnWrite == null)
		return;
		try
		{
			FSharedResource.WaitToRead();
			if (!(Armor))
			{
				for (int __tmp = 0; __tmp <= k.PublicCount - 1; __tmp++)
				{
					int i = __tmp;
					k[i].FOnWrite = FOnWrite;
					byte OldFlags = k[i].FWriteFlags;
					if (k.WriteTrust)
						k[i].FWriteFlags |= 4;
					else
						k[i].FWriteFlags &= 0xFB;
					k[i].Save();
					k[i].FWriteFlags = OldFlags;
				}
			}
			else
			{
				(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).FOnRead = new SBPGPEntities.TSBPGPReadEvent(OnStreamRead);
				(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).FOnWrite = FOnWrite;
				// An empty boundary falls back to the public key block text; a caller-set
				// ArmorBoundary is used for both public and secret output.
				if (FArmorBoundary == null || FArmorBoundary.Length == 0)
					(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).Boundary = "PGP PUBLIC KEY BLOCK";
				else
					(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).Boundary = FArmorBoundary;
				(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).Headers.Clear();
				// Headers are rebuilt on every save: the caller's list is copied when it is not
				// empty, otherwise a single version line is written.
				if (FArmorHeaders.Count == 0)
					(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).Headers.Add("Version: SecureBlackbox 16");
				else
					(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).Headers.Assign(FArmorHeaders);
				// Reset before Process so that OnStreamRead does not report end of input while
				// keys are still being written.
				FStreamFinished = false;
				SBUtils.__Global.SetLength(ref FMiddleSpool, 0);
				(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).Process(null, null);
				// Same flag handling as the plain branch, but the key bytes go through OnKeyWrite
				// into the armoring stream.
				for (int __tmp = 0; __tmp <= k.PublicCount - 1; __tmp++)
				{
					int i = __tmp;
					k[i].FOnWrite = new SBPGPEntities.TSBPGPWriteEvent(OnKeyWrite);
					byte OldFlags2 = k[i].FWriteFlags;
					if (k.WriteTrust)
						k[i].FWriteFlags |= 4;
					else
						k[i].FWriteFlags &= 0xFB;
					k[i].Save();
					k[i].FWriteFlags = OldFlags2;
				}
				// OnKeyWrite has already drained the spool, so the do-while calls DataAvailable at
				// least once with an empty spool; that call is where OnStreamRead reports Last to
				// the armoring stream.
				FStreamFinished = true;
				do
				{
					(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).DataAvailable();
				}
				while (!(GetLength(FMiddleSpool) == 0));
			}
		}
		finally
		{
			FSharedResource.Done();
		}
	}

	/// <summary>
	/// Same flow as SavePublic over the secret list, with the private key block text as the default
	/// boundary. Besides the trust bit, bit 1 of each key's write flags is set while
	/// SaveSecretKeySignatures is false, and the old flags are restored after each key.
	/// </summary>
	protected void SaveSecret(bool Armor = false)
	{
		TElPGPKeyring k = this;
		if (FOnWrite == null)
		return;
		try
		{
			FSharedResource.WaitToRead();
			if (!(Armor))
			{
				for (int __tmp = 0; __tmp <= k.SecretCount - 1; __tmp++)
				{
					int i = __tmp;
					byte OldFlags = k.get_SecretKeys(i).WriteFlags;
					if (k.WriteTrust)
						k.get_SecretKeys(i).WriteFlags |= 4;
					else
						k.get_SecretKeys(i).WriteFlags &= 0xFB;
					// Bit 1 is only ever set here, never cleared, so a key whose flags already
					// hold it keeps it even when SaveSecretKeySignatures is true.
					if (!(FSaveSecretKeySignatures))
						k.get_SecretKeys(i).WriteFlags |= 1;
					k.get_SecretKeys(i).FOnWrite = FOnWrite;
					k.get_SecretKeys(i).Save();
					k.get_SecretKeys(i).WriteFlags = OldFlags;
				}
			}
			else
			{
				(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).FOnRead = new SBPGPEntities.TSBPGPReadEvent(OnStreamRead);
				(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).FOnWrite = FOnWrite;
				if (FArmorBoundary == null || FArmorBoundary.Length == 0)
					(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).Boundary = "PGP PRIVATE KEY BLOCK";
				else
					(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).Boundary = FArmorBoundary;
				(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).Headers.Clear();
				if (FArmorHeaders.Count == 0)
					(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).Headers.Add("Version: SecureBlackbox 16");
				else
					(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).Headers.Assign(FArmorHeaders);
				FStreamFinished = false;
				SBUtils.__Global.SetLength(ref FMiddleSpool, 0);
				(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).Process(null, null);
				// FSecretList.Count is the same value SecretCount returns.
				for (int __tmp = 0; __tmp <= FSecretList.Count - 1; __tmp++)
				{
					int i = __tmp;
					byte OldFlags2 = k.get_SecretKeys(i).WriteFlags;
					if (k.WriteTrust)
						k.get_SecretKeys(i).WriteFlags |= 4;
					else
						k.get_SecretKeys(i).WriteFlags &= 0xFB;
					if (!(FSaveSecretKeySignatures))
						k.get_SecretKeys(i).WriteFlags |= 1;
					k.get_SecretKeys(i).FOnWrite = new SBPGPEntities.TSBPGPWriteEvent(OnKeyWrite);
					k.get_SecretKeys(i).Save();
					k.get_SecretKeys(i).WriteFlags = OldFlags2;
				}
				FStreamFinished = true;
				do
				{
					(FArmoringStream as SBPGPStreams.TElPGPArmoringStream).DataAvailable();
				}
				while (!(GetLength(FMiddleSpool) == 0));
			}
		}
		finally
		{
			FSharedResource.Done();
		}
	}

	/// <summary>
	/// Counts public-only keys plus secret keys, because the public index also shows each secret
	/// key's public part. Example: 3 public-only and 2 secret keys give 5, with indexes 3 and 4
	/// being the secrets' public parts.
	/// </summary>
	protected int GetPublicCount()
	{
		try
		{
			FSharedResource.WaitToRead();
			return FPublicList.Count + FSecretList.Count;
		}
		finally
		{
			FSharedResource.Done();
		}
	}

	protected int GetSecretCount()
	{
		try
		{
			FSharedResource.WaitToRead();
			return FSecretList.Count;
		}
		finally
		{
			FSharedResource.Done();
		}
	}

	protected bool GetWriteTrust()
	{
		return (FWriteFlags & 4) != 0;
	}

	/// <summary>
	/// 0xFFFBu clears only the bit with value 4 and keeps the others.
	/// </summary>
	protected void SetWriteTrust(bool Value)
	{
		if (Value)
			FWriteFlags |= 4;
		else
			FWriteFlags &= 0xFFFBu;
	}

	//<summary>
	// Returns the public key / public subkey by its index. For secret keys
	// the public part is returned.
	//</summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public TElPGPPublicKey GetPublicKeys(int Index)
	{
		try
		{
			FSharedResource.WaitToRead();
			// Example with 3 public-only and 2 secret keys: index 1 returns FPublicList[1], index
			// 4 returns FSecretList[1].PublicKey, and 5 or -1 return null.
			if (Index >= 0 && Index < FPublicList.Count)
				return FPublicList[Index] as TElPGPPublicKey;
			else if (Index >= FPublicList.Count && Index < FPublicList.Count + FSecretList.Count)
				return (FSecretList[Index - FPublicList.Count] as TElPGPSecretKey).PublicKey;
			else
				return null;
		}
		finally
		{
			FSharedResource.Done();
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public TElPGPSecretKey GetSecretKeys(int Index)
	{
		try
		{
			FSharedResource.WaitToRead();
			// The index counts within the secret list; out of range gives null rather than an
			// exception.
			if (Index >= 0 && Index < FSecretList.Count)
				return FSecretList[Index] as TElPGPSecretKey;
			else
				return null;
		}
		finally
		{
			FSharedResource.Done();
		}
	}

	/// <summary>
	/// Creates the key lists, the packet processor, both armor streams and the lock. The armor
	/// boundary and header list start empty, so saves use the defaults, and WriteTrust starts true.
	/// </summary>
	public TElPGPKeyring(System.ComponentModel.Component Owner)
	{
		TElPGPKeyring k = this;
		FPublicList = new SBUtils.TSBDisposableObjectList();
		FSecretList = new SBUtils.TSBDisposableObjectList();
		FProcessor = new SBPGPEntities.TElPGPStreamProcessor();
		FSaveSecretKeySignatures = false;
		FStream = new SBPGPStreams.TElPGPDearmoringStream();
		FArmoringStream = new SBPGPStreams.TElPGPArmoringStream();
		FSharedResource = new SBSharedResource.TElSharedResource();
		FArmorBoundary = "";
		FArmorHeaders = new SBStringList.TElStringList();
		k.WriteTrust = true;
		FDisposed = false;
	}

	public TElPGPKeyring() : this(null)
	{
	}

	/// <summary>
	/// Frees every stored key before freeing the lists, then the processor, both streams, the
	/// header list and the lock, and releases the buffers.
	/// </summary>
	public override void Destroy()
	{
		for (int __tmp = 0; __tmp <= FPublicList.Count - 1; __tmp++)
		{
			int i = __tmp;
			(FPublicList[i] as TElPGPPublicKey).Free();
		}
		for (int __tmp = 0; __tmp <= FSecretList.Count - 1; __tmp++)
		{
			int i = __tmp;
			(FSecretList[i] as TElPGPSecretKey).Free();
		}
		object tempObject = FPublicList;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FPublicList = (SBUtils.TSBDisposableObjectList)tempObject;
		tempObject = FSecretList;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FSecretList = (SBUtils.TSBDisposableObjectList)tempObject;
		tempObject = FProcessor;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FProcessor = (SBPGPEntities.TElPGPStreamProcessor)tempObject;
		tempObject = FStream;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FStream = (System.Object)tempObject;
		tempObject = FArmoringStream;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FArmoringStream = (System.Object)tempObject;
		tempObject = FArmorHeaders;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FArmorHeaders = (SBStringList.TElStringList)tempObject;
		tempObject = FSharedResource;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FSharedResource = (SBSharedResource.TElSharedResource)tempObject;
		FActiveStream = null;
		FLastPublic = null;
		FLastSecret = null;
		SBUtils.__Global.ReleaseArray(ref FSpool);
		SBUtils.__Global.ReleaseArray(ref FMiddleSpool);
		SBUtils.__Global.ReleaseString(ref FArmorBoundary);
		base.Destroy();
	}

	/// <summary>
	/// Converts the certificate into a temporary key, a secret key when a private key is present
	/// and a public key otherwise, adds it and frees the temporary. Freeing it works because both
	/// Add methods keep a copy. The result comes from AddSecretKey or AddPublicKey, so it is a
	/// secret list index or a public index depending on the branch.
	/// </summary>
	public int AddX509Certificate(SBX509.TElX509Certificate Certificate)
	{
		TElPGPKeyring k = this;
		FSharedResource.WaitToWrite();
		int Result;
		try
		{
			if (Certificate.PrivateKeyExists)
			{
				TElPGPSecretKey Key = new TElPGPSecretKey();
				try
				{
					Key.AssignFromX509(Certificate);
					Result = k.AddSecretKey(Key);
				}
				finally
				{
					object tempObject = Key;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					Key = (TElPGPSecretKey)tempObject;
				}
			}
			else
			{
				TElPGPPublicKey Key = new TElPGPPublicKey();
				try
				{
					Key.AssignFromX509(Certificate);
					Result = k.AddPublicKey(Key);
				}
				finally
				{
					object tempObject2 = Key;
					SBUtils.__Global.FreeAndNil(ref tempObject2);
					Key = (TElPGPPublicKey)tempObject2;
				}
			}
		}
		finally
		{
			FSharedResource.Done();
		}
		return Result;
	}

	/// <summary>
	/// Merges or appends a copy of Key; the caller keeps its own object. The search covers the
	/// whole public index, so a key matching a secret key's public part updates that part in place
	/// and returns its index, at or past the public-only count. Otherwise a new key gets Key's
	/// contents through AssignTo and is appended to FPublicList. That list position is also its
	/// public index, since public-only keys come first.
	/// </summary>
	public int AddPublicKey(TElPGPPublicKey Key)
	{
		TElPGPKeyring k = this;
		int Result;
		try
		{
			FSharedResource.WaitToWrite();
			for (int __tmp = 0; __tmp <= k.PublicCount - 1; __tmp++)
			{
				int i = __tmp;
				if (Key.Compare(k[i]))
				{
					k[i].Update(Key);
					Result = i;
					
					return Result;
				}
			}
			TElPGPPublicKey NewKey = new TElPGPPublicKey();
			Key.AssignTo(NewKey);
			Result = FPublicList.Add(NewKey);
			NewKey = null;
		}
		finally
		{
			FSharedResource.Done();
		}
		return Result;
	}

	/// <summary>
	/// Merges or appends a copy of Key and returns its secret list index. A new secret key also
	/// takes in the first public-only key that Compare matches with its public part: that key's
	/// data is merged into NewKey.PublicKey and its entry leaves FPublicList. Example: with
	/// public-only A and B and a new secret for B, FPublicList keeps only A and PublicCount stays
	/// 2.
	/// </summary>
	public int AddSecretKey(TElPGPSecretKey Key)
	{
		TElPGPKeyring k = this;
		int Result;
		TElPGPSecretKey NewKey = null;
		try
		{
			FSharedResource.WaitToWrite();
			for (int __tmp = 0; __tmp <= k.SecretCount - 1; __tmp++)
			{
				int i = __tmp;
				if (Key.Compare(k.get_SecretKeys(i)))
				{
					k.get_SecretKeys(i).Update(Key);
					Result = i;
				return Result;
				}
			}
			NewKey = new TElPGPSecretKey();
			Key.AssignTo(NewKey);
			Result = FSecretList.Add(NewKey);
			for (int __tmp = 0; __tmp <= FPublicList.Count - 1; __tmp++)
			{
				int i = __tmp;
				if ((FPublicList[i] as TElPGPPublicKey).Compare(NewKey.PublicKey))
				{
					NewKey.PublicKey.Update(FPublicList[i] as TElPGPPublicKey);
					FPublicList.RemoveAt(i);
					break;
				}
			}
		}
		finally
		{
			NewKey = null;
			FSharedResource.Done();
		}
		return Result;
	}

	/// <summary>
	/// Removes the first public index entry that Compare matches, through the index overload;
	/// returns false when nothing matches.
	/// </summary>
	public bool RemovePublicKey(TElPGPPublicKey Key, bool RemoveSecretKeyIfExists = false)
	{
		TElPGPKeyring k = this;
		bool Result;
		try
		{
			FSharedResource.WaitToWrite();
			Result = false;
			for (int __tmp = 0; __tmp <= k.PublicCount - 1; __tmp++)
			{
				int i = __tmp;
				if (Key.Compare(k[i]))
				{
					Result = k.RemovePublicKey(i, RemoveSecretKeyIfExists);
				return Result;
				}
			}
		}
		finally
		{
			FSharedResource.Done();
		}
		return Result;
	}

	/// <summary>
	/// A public-only index is freed and removed. An index in the secret range removes the owning
	/// secret key only when RemoveSecretKeyIfExists is set; otherwise the lists stay unchanged.
	/// </summary>
	public bool RemovePublicKey(int Index, bool RemoveSecretKeyIfExists = false)
	{
		bool Result;
		try
		{
			FSharedResource.WaitToWrite();
			Result = Index >= 0 && Index < FPublicList.Count;
			if (Result)
			{
				(FPublicList[Index] as TElPGPPublicKey).Free();
				FPublicList.RemoveAt(Index);
			return Result;
			}
			Result = Index >= FPublicList.Count && Index < FPublicList.Count + FSecretList.Count;
			if (Result && RemoveSecretKeyIfExists)
			{
				(FSecretList[Index - FPublicList.Count] as TElPGPSecretKey).Free();
				FSecretList.RemoveAt(Index - FPublicList.Count);
			}
		}
		finally
		{
			FSharedResource.Done();
		}
		return Result;
	}

	/// <summary>
	/// Removes the first secret key that Compare matches, through the index overload; returns false
	/// when nothing matches.
	/// </summary>
	public bool RemoveSecretKey(TElPGPSecretKey Key)
	{
		TElPGPKeyring k = this;
		bool Result;
		try
		{
			FSharedResource.WaitToWrite();
			Result = false;
			for (int __tmp = 0; __tmp <= FSecretList.Count - 1; __tmp++)
			{
				int i = __tmp;
				if (Key.Compare(k.get_SecretKeys(i)))
				{
					Result = k.RemoveSecretKey(i);
					
				return Result;
				}
			}
		}
		finally
		{
			FSharedResource.Done();
		}
		return Result;
	}

	/// <summary>
	/// The index counts within the secret list, not the public index.
	/// </summary>
	public bool RemoveSecretKey(int Index)
	{
		bool Result;
		try
		{
			FSharedResource.WaitToWrite();
			Result = Index >= 0 && Index < FSecretList.Count;
			if (Result)
				FSecretList.RemoveAt(Index);
		}
		finally
		{
			FSharedResource.Done();
		}
		return Result;
	}

	/// <summary>
	/// Frees every key object before emptying each list.
	/// </summary>
	public void Clear()
	{
		try
		{
			FSharedResource.WaitToWrite();
			for (int __tmp = 0; __tmp <= FPublicList.Count - 1; __tmp++)
			{
				int i = __tmp;
				(FPublicList[i] as TElPGPPublicKey).Free();
			}
			FPublicList.Clear();
			for (int __tmp = 0; __tmp <= FSecretList.Count - 1; __tmp++)
			{
				int i = __tmp;
				(FSecretList[i] as TElPGPSecretKey).Free();
			}
			FSecretList.Clear();
		}
		finally
		{
			FSharedResource.Done();
		}
	}

	/// <summary>
	/// Writes public keys to APublic and secret keys to ASecret, skipping a null stream; Armor
	/// applies to both. FOnWrite is swapped for OnSelfWrite and FActiveStream set to each stream,
	/// and both are restored afterwards. The streams are neither rewound nor closed.
	/// </summary>
	public void Save(System.IO.Stream APublic, System.IO.Stream ASecret, bool Armor = false)
	{
		TElPGPKeyring k = this;
		SBUtils.__Global.CheckLicenseKey(11);
		if (!SBUtils.__Global.SwSPackageIncluded(2))
			throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
		SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
		try
		{
			FSharedResource.WaitToRead();
			SBPGPEntities.TSBPGPWriteEvent SaveOnWrite = FOnWrite;
			FOnWrite = new SBPGPEntities.TSBPGPWriteEvent(OnSelfWrite);
			try
			{
				if (APublic != null)
				{
					FActiveStream = APublic;
					k.SavePublic(Armor);
				}
				if (ASecret != null)
				{
					FActiveStream = ASecret;
					k.SaveSecret(Armor);
				}
			}
			finally
			{
				FOnWrite = SaveOnWrite;
				FActiveStream = null;
			}
		}
		finally
		{
			FSharedResource.Done();
		}
	}

	/// <summary>
	/// Creates or truncates PublicKeysFile, which must therefore name a file. SecretKeysFile is
	/// created only when named. Both files are freed in reverse order after the stream overload
	/// runs.
	/// </summary>
	public void Save(string PublicKeysFile, string SecretKeysFile, bool Armor = false)
	{
		TElPGPKeyring k = this;
		System.IO.FileStream FPublic;
		System.IO.FileStream FSecret;
		try
		{
			FSharedResource.WaitToRead();
			FPublic = new System.IO.FileStream(PublicKeysFile, FileMode.Create);
			try
			{
				if (string.IsNullOrEmpty(SecretKeysFile))
					FSecret = null;
				else
					FSecret = new System.IO.FileStream(SecretKeysFile, FileMode.Create);
				try
				{
					k.Save(FPublic, FSecret, Armor);
				}
				finally
				{
					if (FSecret != null)
					{
						object tempObject = FSecret;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						FSecret = (System.IO.FileStream)tempObject;
					}
				}
			}
			finally
			{
				object tempObject2 = FPublic;
				SBUtils.__Global.FreeAndNil(ref tempObject2);
				FPublic = (System.IO.FileStream)tempObject2;
			}
		}
		finally
		{
			FSharedResource.Done();
		}
	}

	/// <summary>
	/// Adds copies of all keys to Dest through its Add methods, so keys that match in Dest are
	/// updated rather than duplicated. The public loop stops at FPublicList.Count, so it covers
	/// public-only keys; secret keys bring their public parts with them.
	/// </summary>
	public void ExportTo(TElPGPKeyring Dest)
	{
		TElPGPKeyring k = this;
		try
		{
			FSharedResource.WaitToRead();
			for (int __tmp = 0; __tmp <= FSecretList.Count - 1; __tmp++)
			{
				int i = __tmp;
				Dest.AddSecretKey(k.get_SecretKeys(i));
			}
			for (int __tmp = 0; __tmp <= FPublicList.Count - 1; __tmp++)
			{
				int i = __tmp;
				Dest.AddPublicKey(k[i]);
			}
		}
		finally
		{
			FSharedResource.Done();
		}
	}

	public int FindPublicKeyByID(byte[] KeyID, ref TElPGPCustomPublicKey Res, int StartIndex = 0)
	{
		TElPGPKeyring k = this;
		return k.InternalFindPublicKeyByID(KeyID, ref Res, StartIndex);
	}

	/// <summary>
	/// Strips a leading "0x", decodes the rest as hex and searches like the byte overload.
	/// </summary>
	public int FindPublicKeyByID(string KeyID, ref TElPGPCustomPublicKey Res, int StartIndex = 0)
	{
		TElPGPKeyring k = this;
		byte[] B;
		string S;
		if (SBStrUtils.__Global.StringStartsWith(KeyID, "0x"))
			S = SBStrUtils.__Global.StringSubstring(KeyID, 2);
		else
			S = KeyID;
		B = SBEncoding.__Global.Base16DecodeString(S);
		int R = k.InternalFindPublicKeyByID(B, ref Res, StartIndex);
		SBUtils.__Global.ReleaseArray(ref B);
		SBUtils.__Global.ReleaseString(ref S);
		return R;
	}

	public int FindSecretKeyByID(byte[] KeyID, ref TElPGPCustomSecretKey Res, int StartIndex = 0)
	{
		TElPGPKeyring k = this;
		return k.InternalFindSecretKeyByID(KeyID, ref Res, StartIndex);
	}

	public int FindSecretKeyByID(string KeyID, ref TElPGPCustomSecretKey Res, int StartIndex = 0)
	{
		TElPGPKeyring k = this;
		byte[] B;
		string S;
		if (SBStrUtils.__Global.StringStartsWith(KeyID, "0x"))
			S = SBStrUtils.__Global.StringSubstring(KeyID, 2);
		else
			S = KeyID;
		B = SBEncoding.__Global.Base16DecodeString(S);
		int R = k.InternalFindSecretKeyByID(B, ref Res, StartIndex);
		SBUtils.__Global.ReleaseArray(ref B);
		SBUtils.__Global.ReleaseString(ref S);
		return R;
	}

	/// <summary>
	/// Counts every primary key and subkey in the public index whose key ID matches, and returns
	/// that count. Res gets the match with zero-based number StartIndex, in index order with each
	/// primary key before its subkeys, or null. Example: StartIndex 1, with matches on key 0 and on
	/// a subkey of key 2, gives 2 and sets Res to that subkey.
	/// </summary>
	public int InternalFindPublicKeyByID(byte[] KeyID, ref TElPGPCustomPublicKey Res, int StartIndex = 0)
	{
		TElPGPKeyring k = this;
		byte[] A = new byte[8];
		byte[] B = SBUtils.__Global.EmptyArray();
		int Result;
		try
		{
			FSharedResource.WaitToRead();
			Result = 0;
			Res = null;
			for (int __tmp = 0; __tmp <= k.PublicCount - 1; __tmp++)
			{
				int i = __tmp;
				A = k[i].KeyID();
				B = SBUtils.__Global.CloneArray(A);
				if (SBPGPUtils.__Global.CompareKeyIDArrays(B, KeyID))
				{
					Result++;
					if (StartIndex == 0 && Res == null)
						Res = k[i];
					else
						StartIndex--;
				}
				for (int __tmp2 = 0; __tmp2 <= k[i].SubkeyCount - 1; __tmp2++)
				{
					int j = __tmp2;
					A = k[i][j].KeyID();
					B = SBUtils.__Global.CloneArray(A);
					if (SBPGPUtils.__Global.CompareKeyIDArrays(B, KeyID))
					{
						Result++;
						if (StartIndex == 0 && Res == null)
							Res = k[i][j];
						else
							StartIndex--;
					}
				}
			}
		}
		finally
		{
			FSharedResource.Done();
		}
		return Result;
	}

	/// <summary>
	/// Same counting and StartIndex selection as the public search, over secret keys and their
	/// subkeys.
	/// </summary>
	public int InternalFindSecretKeyByID(byte[] KeyID, ref TElPGPCustomSecretKey Res, int StartIndex = 0)
	{
		TElPGPKeyring k = this;
		byte[] A = new byte[8];
		byte[] B = SBUtils.__Global.EmptyArray();
		int Result;		
		try
		{
			FSharedResource.WaitToRead();
			Result = 0;
			Res = null;
			for (int __tmp = 0; __tmp <= FSecretList.Count - 1; __tmp++)
			{
				int i = __tmp;
				A = k.get_SecretKeys(i).KeyID();
				B = SBUtils.__Global.CloneArray(A);
				if (SBPGPUtils.__Global.CompareKeyIDArrays(B, KeyID))
				{
					Result++;
					if (StartIndex == 0 && Res == null)
						Res = k.get_SecretKeys(i);
					else
						StartIndex--;
				}
				for (int __tmp2 = 0; __tmp2 <= k.get_SecretKeys(i).SubkeyCount - 1; __tmp2++)
				{
					int j = __tmp2;
					A = k.get_SecretKeys(i)[j].KeyID();
					B = SBUtils.__Global.CloneArray(A);
					if (SBPGPUtils.__Global.CompareKeyIDArrays(B, KeyID))
					{
						Result++;
						if (StartIndex == 0 && Res == null)
							Res = k.get_SecretKeys(i)[j];
						else
							StartIndex--;
					}
				}
			}
		}
		finally
		{
			FSharedResource.Done();
		}
		return Result;
	}

	/// <summary>
	/// Returns the first primary key or subkey in the public index whose fingerprint equals FP, or
	/// null. It takes no lock of its own; each indexer call locks separately.
	/// </summary>
	public TElPGPCustomPublicKey FindPublicKeyByFP(byte[] FP)
	{
		TElPGPKeyring k = this;
		TElPGPCustomPublicKey Result = null;
		for (int __tmp = 0; __tmp <= k.PublicCount - 1; __tmp++)
		{
			int i = __tmp;
			if (SBPGPUtils.__Global.CompareKeyFP(FP, k[i].KeyFP()))
			{
				Result = k[i];
				return Result;
			}
			for (int __tmp2 = 0; __tmp2 <= k[i].SubkeyCount - 1; __tmp2++)
			{
				int j = __tmp2;
				if (SBPGPUtils.__Global.CompareKeyFP(FP, k[i][j].KeyFP()))
				{
					Result = k[i][j];
					return Result;
				}
			}
		}
		return Result;
	}

	/// <summary>
	/// Same first-match search over secret keys and their subkeys.
	/// </summary>
	public TElPGPCustomSecretKey FindSecretKeyByFP(byte[] FP)
	{
		TElPGPKeyring k = this;
		TElPGPCustomSecretKey Result = null;
		for (int __tmp = 0; __tmp <= k.SecretCount - 1; __tmp++)
		{
			int i = __tmp;
			if (SBPGPUtils.__Global.CompareKeyFP(FP, k.get_SecretKeys(i).KeyFP()))
			{
				Result = k.get_SecretKeys(i);
				return Result;
			}
			for (int __tmp2 = 0; __tmp2 <= k.get_SecretKeys(i).SubkeyCount - 1; __tmp2++)
			{
				int j = __tmp2;
				if (SBPGPUtils.__Global.CompareKeyFP(FP, k.get_SecretKeys(i)[j].KeyFP()))
				{
					Result = k.get_SecretKeys(i)[j];
					return Result;
				}
			}
		}
		return Result;
	}

	/// <summary>
	/// Returns the public index of the first key, at or after StartIndex, that has a user ID
	/// UserIDCorrespondsToEmail accepts for Address, or -1. Passing the previous result plus one
	/// finds the next key.
	/// </summary>
	public int FindPublicKeyByEmailAddress(string Address, int StartIndex = 0)
	{
		TElPGPKeyring k = this;
		int Result;
		try
		{
			FSharedResource.WaitToRead();
			Result = -1;
			for (int __tmp = StartIndex; __tmp <= k.PublicCount - 1; __tmp++)
			{
				int i = __tmp;
				for (int __tmp2 = 0; __tmp2 <= k[i].UserIDCount - 1; __tmp2++)
				{
					int j = __tmp2;
					if (SBPGPUtils.__Global.UserIDCorrespondsToEmail(k[i].get_UserIDs(j).Name, Address))
					{
						Result = i;
						
						return Result;
					}
				}
			}
		}
		finally
		{
			FSharedResource.Done();
		}
		return Result;
	}

	/// <summary>
	/// Same search over secret keys' user IDs; the result is a secret list index.
	/// </summary>
	public int FindSecretKeyByEmailAddress(string Address, int StartIndex = 0)
	{
		TElPGPKeyring k = this;
		int Result;
		try
		{
			FSharedResource.WaitToRead();
			Result = -1;
			for (int __tmp = StartIndex; __tmp <= k.SecretCount - 1; __tmp++)
			{
				int i = __tmp;
				for (int __tmp2 = 0; __tmp2 <= k.get_SecretKeys(i).PublicKey.UserIDCount - 1; __tmp2++)
				{
					int j = __tmp2;
					if (SBPGPUtils.__Global.UserIDCorrespondsToEmail(k.get_SecretKeys(i).PublicKey.get_UserIDs(j).Name, Address))
					{
						Result = i;
						
						return Result;
					}
				}
			}
		}
		finally
		{
			FSharedResource.Done();
		}
		return Result;
	}

	public void ListKeys(bool PublicOnly, string Template, ref System.Collections.ArrayList ListOfKeys)
	{
		TElPGPKeyring k = this;
		k.ListKeys(PublicOnly, Template, false, ref ListOfKeys);
	}

	/// <summary>
	/// Clears ListOfKeys and fills it with keys matching one template. When StringSplitPV splits
	/// the template, its type picks one search ("userid", "fp" or "fingerprint", "keyid"), any
	/// other type finds nothing, and an empty value returns at once. Otherwise the whole template
	/// feeds all three searches.
	/// </summary>
	public void ListKeys(bool PublicOnly, string Template, bool IncludeSubkeysMatchingUserIDTemplateInResult, ref System.Collections.ArrayList ListOfKeys)
	{
		TElPGPKeyring k = this;
		ListOfKeys.Clear();
		string TemplateType;
		string Template2;
		if (!SBStrUtils.__Global.StringSplitPV(Template, out TemplateType, out Template2))
			Template2 = Template;
		else
			if (SBStrUtils.__Global.StringIsEmpty(Template2))
				return;
		bool Is4;
		// A value over 8 characters starting with "0x" or "0X" loses the prefix and sets Is4. The
		// user ID and fingerprint searches take Is4 as KeyOnly and return at once, so such
		// templates match key IDs only. Example: "0x1234ABCD" becomes "1234ABCD".
		if (Template2 != null && Template2.Length > 8 && Template2[0] == '0' && SBStrUtils.__Global.LowerCase(new string(Template2[1], 1)) == "x")
		{
			Template2 = SBStrUtils.__Global.StringSubstring(Template2, 2);
			Is4 = true;
		}
		else
			Is4 = false;
		FSharedResource.WaitToRead();
		try
		{
			if (SBStrUtils.__Global.StringIsEmpty(TemplateType))
			{
				k.ListKeysByKeyID(Template2, PublicOnly, ListOfKeys);
				k.ListKeysByFingerprint(Is4, PublicOnly, Template2, ListOfKeys);
				k.ListKeysByUserID(Is4, PublicOnly, Template2, IncludeSubkeysMatchingUserIDTemplateInResult, ListOfKeys);
			}
			else if (TemplateType == "userid")
				k.ListKeysByUserID(Is4, PublicOnly, Template2, IncludeSubkeysMatchingUserIDTemplateInResult, ListOfKeys);
			else if (TemplateType == "fp" || TemplateType == "fingerprint")
				k.ListKeysByFingerprint(Is4, PublicOnly, Template2, ListOfKeys);
			else if (TemplateType == "keyid")
				k.ListKeysByKeyID(Template2, PublicOnly, ListOfKeys);
		}
		finally
		{
			SBUtils.__Global.ReleaseString(ref TemplateType);
			SBUtils.__Global.ReleaseString(ref Template2);
			FSharedResource.Done();
		}
	}

	public void ListKeys(bool PublicOnly, string[] Templates, bool IsAndCondition, ref System.Collections.ArrayList ListOfKeys)
	{
		TElPGPKeyring k = this;
		k.ListKeys(PublicOnly, Templates, IsAndCondition, false, ref ListOfKeys);
	}

	/// <summary>
	/// The first template's matches seed the list; later ones intersect it when IsAndCondition is
	/// set, or add missing entries otherwise. With AND the loop stops once the list is empty.
	/// Example: matches {A,B} and {B,C} give {B} with AND and {A,B,C} with OR. A null or empty
	/// array leaves the list empty.
	/// </summary>
	public void ListKeys(bool PublicOnly, string[] Templates, bool IsAndCondition, bool IncludeSubkeysMatchingUserIDTemplateInResult, ref System.Collections.ArrayList ListOfKeys)
	{
		TElPGPKeyring k = this;
		ListOfKeys.Clear();
		System.Collections.ArrayList TempList = new System.Collections.ArrayList();
		try
		{
			for (int __tmp = 0; __tmp <= (Templates == null ? 0 : Templates.Length) - 1; __tmp++)
			{
				int i = __tmp;
				k.ListKeys(PublicOnly, Templates[i], IncludeSubkeysMatchingUserIDTemplateInResult, ref TempList);
				if (i == 0)
				{
					for (int __tmp2 = 0; __tmp2 <= TempList.Count - 1; __tmp2++)
					{
						int j = __tmp2;
						ListOfKeys.Add(TempList[j]);
					}
				}
				else if (IsAndCondition)
				{
					for (int j = ListOfKeys.Count - 1; j >= 0; j--)
						if (TempList.IndexOf(ListOfKeys[j]) < 0)
							ListOfKeys.RemoveAt(j);
				}
				else
				{
					for (int __tmp2 = 0; __tmp2 <= TempList.Count - 1; __tmp2++)
					{
						int j = __tmp2;
						if (ListOfKeys.IndexOf(TempList[j]) < 0)
							ListOfKeys.Add(TempList[j]);
					}
				}
				if (IsAndCondition && ListOfKeys.Count == 0)
					break;
			}
		}
		finally
		{
			object tempObject = TempList;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			TempList = (System.Collections.ArrayList)tempObject;
		}
	}

	/// <summary>
	/// Passes MultiUse to every public index entry, secret keys' public parts included.
	/// </summary>
	public void PrepareForEncryption(bool MultiUse = false)
	{
		TElPGPKeyring k = this;
		FSharedResource.WaitToRead();
		try
		{
			for (int __tmp = 0; __tmp <= k.PublicCount - 1; __tmp++)
			{
				int i = __tmp;
				k[i].PrepareForEncryption(MultiUse);
			}
		}
		finally
		{
			FSharedResource.Done();
		}
	}

	public void PrepareForSigning(bool MultiUse = false)
	{
		TElPGPKeyring k = this;
		FSharedResource.WaitToRead();
		try
		{
			for (int __tmp = 0; __tmp <= k.SecretCount - 1; __tmp++)
			{
				int i = __tmp;
				k.get_SecretKeys(i).PrepareForSigning(MultiUse);
			}
		}
		finally
		{
			FSharedResource.Done();
		}
	}

	/// <summary>
	/// Cancels on secret keys first, then on every public index entry, which again includes the
	/// secret keys' public parts.
	/// </summary>
	public void CancelPreparation()
	{
		TElPGPKeyring k = this;
		FSharedResource.WaitToRead();
		try
		{
			for (int __tmp = 0; __tmp <= k.SecretCount - 1; __tmp++)
			{
				int i = __tmp;
				k.get_SecretKeys(i).CancelPreparation();
			}
			for (int __tmp = 0; __tmp <= k.PublicCount - 1; __tmp++)
			{
				int i = __tmp;
				k[i].CancelPreparation();
			}
		}
		finally
		{
			FSharedResource.Done();
		}
	}

	/// <summary>
	/// Returns true only if every key reports its operation finished. Because &amp;&amp;
	/// short-circuits, keys after the first unfinished one are not asked. An empty keyring gives
	/// true.
	/// </summary>
	public bool AsyncOperationFinished()
	{
		TElPGPKeyring k = this;
		bool Result = true;
		FSharedResource.WaitToRead();
		try
		{
			for (int __tmp = 0; __tmp <= k.SecretCount - 1; __tmp++)
			{
				int i = __tmp;
				Result = Result && k.get_SecretKeys(i).AsyncOperationFinished();
			}
			for (int __tmp = 0; __tmp <= k.PublicCount - 1; __tmp++)
			{
				int i = __tmp;
				Result = Result && k[i].AsyncOperationFinished();
			}
		}
		finally
		{
			FSharedResource.Done();
		}
		return Result;
	}

	/// <summary>
	/// Read handler for the parameterless Load; the stream overloads replace it with OnSelfRead
	/// while they run and then restore it.
	/// </summary>
	protected event SBPGPEntities.TSBPGPReadEvent OnRead
	{
		add { FOnRead = System.Delegate.Combine(FOnRead, value) as SBPGPEntities.TSBPGPReadEvent; }
		remove { FOnRead = System.Delegate.Remove(FOnRead, value) as SBPGPEntities.TSBPGPReadEvent; }
	}

	/// <summary>
	/// Write handler for SavePublic and SaveSecret; the stream Save swaps in OnSelfWrite while it
	/// runs and then restores it.
	/// </summary>
	protected event SBPGPEntities.TSBPGPWriteEvent OnWrite
	{
		add { FOnWrite = System.Delegate.Combine(FOnWrite, value) as SBPGPEntities.TSBPGPWriteEvent; }
		remove { FOnWrite = System.Delegate.Remove(FOnWrite, value) as SBPGPEntities.TSBPGPWriteEvent; }
	}

	public string ArmorBoundary
	{
		get { return FArmorBoundary; }
		set { FArmorBoundary = value; }
	}

	/// <summary>
	/// The live header list; edits change the headers of later armored saves, and an empty list
	/// gives the default version header.
	/// </summary>
	public SBStringList.TElStringList ArmorHeaders
	{
		get { return FArmorHeaders; }
	}

	//<summary>
	// This property contains the public keys that are stored in
	// the keyring. For private keys, the public part is returned.
	//</summary>
	[System.Runtime.CompilerServices.IndexerName("PublicKeys")]
	public TElPGPPublicKey this[int Index]
	{
		get
		{
			TElPGPKeyring k = this;return k.GetPublicKeys(Index);
		}
	}

	/// <summary>
	/// The index counts within the secret list; out of range gives null.
	/// </summary>
	public TElPGPSecretKey get_SecretKeys(int Index)
	{
		TElPGPKeyring k = this;return k.GetSecretKeys(Index);
	}

	public int PublicCount
	{
		get
		{
			TElPGPKeyring k = this;return k.GetPublicCount();
		}
	}

	public int SecretCount
	{
		get
		{
			TElPGPKeyring k = this;return k.GetSecretCount();
		}
	}

	/// <summary>
	/// When false, SaveSecret sets bit 1 in each secret key's write flags for the duration of the
	/// save.
	/// </summary>
	public bool SaveSecretKeySignatures
	{
		get { return FSaveSecretKeySignatures; }
		set { FSaveSecretKeySignatures = value; }
	}

	public bool WriteTrust
	{
		get
		{
			TElPGPKeyring k = this;return k.GetWriteTrust();
		}
		set
		{
			TElPGPKeyring k = this;k.SetWriteTrust(value);
		}
	}

	/// <summary>
	/// Reads the input one byte at a time to tell binary data from armored data. Bytes are skipped
	/// until one has bit 7 set, as every OpenPGP packet header byte does, or is '-' (45), or input
	/// ends. The deciding byte goes into FSpool for OnSelfRead to return first. The result is true
	/// only for '-'. Skipped bytes are lost, and a missing FOnRead or empty input gives false.
	/// </summary>
	private bool DetectArmoredInput(ref bool Last, ref byte[] B, ref int Written)
	{
		bool Result = false;
		if (FOnRead == null)
		return Result;
		SBUtils.__Global.SetLength(ref FSpool, 0);
		Last = false;
		SBUtils.__Global.SetLength(ref B, 1);
		do
		{
			FOnRead(this, null, ref B, 1, ref Written, ref Last);
			// A zero-byte read clears B[0] so that an old value cannot end the loop.
			if (Written == 0)
				B[0] = 0;
		}
		while (!((B[0] & 128) == 128 || B[0] == 45 || Last));
		if (Written > 0)
		{
			SBUtils.__Global.SetLength(ref FSpool, 1);
			FSpool[0] = B[0];
			Result = B[0] == 45;
		}
		return Result;
	}

	/// <summary>
	/// Compares while ignoring case; used for fingerprint and key ID text.
	/// </summary>
	private bool SameText(string S1, string S2)
	{
		return string.Compare(S1, S2, true) == 0;
	}

	/// <summary>
	/// A linear IndexOf keeps the result free of duplicates when several searches find the same
	/// key.
	/// </summary>
	private void AddUnique(object Obj, System.Collections.ArrayList ListOfKeys)
	{
		if (ListOfKeys.IndexOf(Obj) < 0)
			ListOfKeys.Add(Obj);
	}

	/// <summary>
	/// Adds each key that has a user ID UserIDCorrespondsToEmail accepts for Value; the first such
	/// user ID is enough. With the subkey option set, all of that key's subkeys follow it.
	/// PublicOnly searches the public index and adds public key objects; otherwise secret key
	/// objects are added. KeyOnly returns at once.
	/// </summary>
	private void ListKeysByUserID(bool KeyOnly, bool PublicOnly, string Value, bool IncludeSubkeysMatchingUserIDTemplateInResult, System.Collections.ArrayList ListOfKeys)
	{
		TElPGPKeyring k = this;
		if (KeyOnly)
			return;
		if (PublicOnly)
		{
			for (int __tmp = 0; __tmp <= k.PublicCount - 1; __tmp++)
			{
				int i = __tmp;
				for (int __tmp2 = 0; __tmp2 <= k[i].UserIDCount - 1; __tmp2++)
				{
					int j = __tmp2;
					if (SBPGPUtils.__Global.UserIDCorrespondsToEmail(k[i].get_UserIDs(j).Name, Value))
					{
						k.AddUnique(k[i], ListOfKeys);
						if (IncludeSubkeysMatchingUserIDTemplateInResult)
						{
							for (int __tmp3 = 0; __tmp3 <= k[i].SubkeyCount - 1; __tmp3++)
							{
								int l = __tmp3;
								k.AddUnique(k[i][l], ListOfKeys);
							}
						}
						break;
					}
				}
			}
		}
		else
		{
			for (int __tmp = 0; __tmp <= k.SecretCount - 1; __tmp++)
			{
				int i = __tmp;
				for (int __tmp2 = 0; __tmp2 <= k.get_SecretKeys(i).PublicKey.UserIDCount - 1; __tmp2++)
				{
					int j = __tmp2;
					if (SBPGPUtils.__Global.UserIDCorrespondsToEmail(k.get_SecretKeys(i).PublicKey.get_UserIDs(j).Name, Value))
					{
						k.AddUnique(k.get_SecretKeys(i), ListOfKeys);
						if (IncludeSubkeysMatchingUserIDTemplateInResult)
						{
							for (int __tmp3 = 0; __tmp3 <= k.get_SecretKeys(i).SubkeyCount - 1; __tmp3++)
							{
								int l = __tmp3;
								k.AddUnique(k.get_SecretKeys(i)[l], ListOfKeys);
							}
						}
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Compares Value with the KeyFP2Str text of each primary key and subkey, ignoring case, and
	/// adds every match; a subkey can match without its primary key.
	/// </summary>
	private void ListKeysByFingerprint(bool KeyOnly, bool PublicOnly, string Value, System.Collections.ArrayList ListOfKeys)
	{
		TElPGPKeyring k = this;
		if (KeyOnly)
			return;
		if (PublicOnly)
		{
			for (int __tmp = 0; __tmp <= k.PublicCount - 1; __tmp++)
			{
				int i = __tmp;
				if (k.SameText(Value, SBPGPUtils.__Global.KeyFP2Str(k[i].KeyFP())))
					k.AddUnique(k[i], ListOfKeys);
				for (int __tmp2 = 0; __tmp2 <= k[i].SubkeyCount - 1; __tmp2++)
				{
					int j = __tmp2;
					if (k.SameText(Value, SBPGPUtils.__Global.KeyFP2Str(k[i][j].KeyFP())))
						k.AddUnique(k[i][j], ListOfKeys);
				}
			}
		}
		else
		{
			for (int __tmp = 0; __tmp <= k.SecretCount - 1; __tmp++)
			{
				int i = __tmp;
				if (k.SameText(Value, SBPGPUtils.__Global.KeyFP2Str(k.get_SecretKeys(i).KeyFP())))
					k.AddUnique(k.get_SecretKeys(i), ListOfKeys);
				for (int __tmp2 = 0; __tmp2 <= k.get_SecretKeys(i).SubkeyCount - 1; __tmp2++)
				{
					int j = __tmp2;
					if (k.SameText(Value, SBPGPUtils.__Global.KeyFP2Str(k.get_SecretKeys(i)[j].KeyFP())))
						k.AddUnique(k.get_SecretKeys(i)[j], ListOfKeys);
				}
			}
		}
	}

	/// <summary>
	/// The length of Value picks the key ID form: 8 characters passes Is4 true to KeyID2Str, 16
	/// passes false, and any other length returns with no matches. Each primary key and subkey is
	/// checked on its own.
	/// </summary>
	private void ListKeysByKeyID(string Value, bool PublicOnly, System.Collections.ArrayList ListOfKeys)
	{
		TElPGPKeyring k = this;
		bool Is4;
		if (Value != null && Value.Length == 8)
			Is4 = true;
		else if (Value != null && Value.Length == 16)
			Is4 = false;
		else
			return;
		if (PublicOnly)
		{
			for (int __tmp = 0; __tmp <= k.PublicCount - 1; __tmp++)
			{
				int i = __tmp;
				byte[] KeyID = k[i].KeyID();
				if (k.KeyIDMatches(KeyID, Value, Is4))
					k.AddUnique(k[i], ListOfKeys);
				for (int __tmp2 = 0; __tmp2 <= k[i].SubkeyCount - 1; __tmp2++)
				{
					int j = __tmp2;
					KeyID = k[i][j].KeyID();
					if (k.KeyIDMatches(KeyID, Value, Is4))
						k.AddUnique(k[i][j], ListOfKeys);
				}
			}
		}
		else
		{
			for (int __tmp = 0; __tmp <= k.SecretCount - 1; __tmp++)
			{
				int i = __tmp;
				byte[] KeyID = k.get_SecretKeys(i).KeyID();
				if (k.KeyIDMatches(KeyID, Value, Is4))
					k.AddUnique(k.get_SecretKeys(i), ListOfKeys);
				for (int __tmp2 = 0; __tmp2 <= k.get_SecretKeys(i).SubkeyCount - 1; __tmp2++)
				{
					int j = __tmp2;
					KeyID = k.get_SecretKeys(i)[j].KeyID();
					if (k.KeyIDMatches(KeyID, Value, Is4))
						k.AddUnique(k.get_SecretKeys(i)[j], ListOfKeys);
				}
			}
		}
	}

	private bool KeyIDMatches(byte[] Key, string Value, bool Is4)
	{
		TElPGPKeyring k = this;
		return k.SameText(Value, SBPGPUtils.__Global.KeyID2Str(Key, Is4));
	}
}
}

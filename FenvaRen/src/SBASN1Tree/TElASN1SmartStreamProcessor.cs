/*
 * Checks each tag of an ASN.1 buffer or stream against a list of registered tag paths and lets
 * callbacks decide what happens to it. Every ProcessBuffer or ProcessStream call builds a new
 * TElASN1StreamProcessor and hooks its tag-begin event to HandleASN1SPTagBegin. That handler finds
 * the first path that matches the tag and raises the known or unknown path callbacks. It then
 * turns the resulting action into continue, skip or an exception. Paths are registered with
 * AddKnownPath before processing, and an ownership flag on each path decides whether removing it
 * also frees it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using SBUtils;
using System.Collections;
using SBASN1;
using SBASN1Tree;

namespace SBASN1Tree
{
[System.Runtime.InteropServices.ComVisible(true)]
public class TElASN1SmartStreamProcessor: TSBDisposableBase
{
	/// <summary>
	/// Holds TElASN1TagPath entries in the order they were added; that order matters because the
	/// first matching path wins.
	/// </summary>
	protected System.Collections.ArrayList FPaths;
	protected bool FTolerateUnknownPaths;
	protected System.Object FUserData;
	protected TSBASN1TagPathHandler FOnKnownPath;
	protected TSBASN1TagPathHandler FOnUnknownPath;
	[System.Runtime.CompilerServices.IndexerName("Paths")]
	public TElASN1TagPath this[int Index]
	{
		get
		{
			return GetPath(Index);
		}
	}

	protected TElASN1TagPath GetPath(int Index)
	{
		return FPaths[Index] as TElASN1TagPath;
	}

	protected int GetPathCount()
	{
		return FPaths.Count;
	}

	public int PathCount
	{
		get
		{
			return GetPathCount();
		}
	}

	public bool TolerateUnknownPaths
	{
		get
		{
			return FTolerateUnknownPaths;
		}
		set
		{
			FTolerateUnknownPaths = value;
		}
	}

	public System.Object UserData
	{
		get
		{
			return FUserData;
		}
		set
		{
			FUserData = value;
		}
	}

	protected void HandleASN1SPTagBegin(System.Object Sender, TElASN1TagInfo TagInfo, ref bool Skip)
	{
		TElASN1TagPath p;
		TSBASN1TagPathAction Action;
		p = null;
		// Linear scan that stops at the first match, so a later path that matches the same tag is
		// never used for it.
		for (int lastIndex = FPaths.Count - 1, i = 0; i <= lastIndex; i++)
		{
			if ((FPaths[i] as TElASN1TagPath).TagMatches(TagInfo))
			{
				p = FPaths[i] as TElASN1TagPath;
				break;
			}
		}
		// Starts as Continue, so a tag that no callback changes is processed normally (Skip =
		// false).
		Action = TSBASN1TagPathAction.tpaContinue;
		if (p == null)
		{
			// The unknown-path event fires before the tolerance check, so it still sees the tag
			// when the exception below follows; in that case any action it sets is never applied.
			if (FOnUnknownPath != null)
			{
				FOnUnknownPath(this, null, TagInfo, ref Action);
			}
			if (!FTolerateUnknownPaths)
			{
				throw new EElASN1PathError(522, "Unknown/disallowed ASN.1 path");
			}
		}
		else
		{
			// The known-path event runs before the path's own handler, and both get the same ref
			// Action, so the per-path handler can override what the event chose.
			if (FOnKnownPath != null)
			{
				FOnKnownPath(this, p, TagInfo, ref Action);
			}
			if (p.FHandler != null)
			{
				p.FHandler(this, p, TagInfo, ref Action);
			}
		}
		if (Action == TSBASN1TagPathAction.tpaSkip)
		{
			Skip = true;
		}
		else if (Action == TSBASN1TagPathAction.tpaTerminate)
		{
			// The exception leaves through the calling ProcessBuffer or ProcessStream, whose
			// finally block still frees the inner processor.
			throw new EElASN1Error(523, "Processing terminated");
		}
		else
		{
			Skip = false;
		}
	}

	/// <summary>
	/// Does nothing; only tag beginnings drive this class.
	/// </summary>
	protected void HandleASN1SPTagEnd(System.Object Sender, TElASN1TagInfo TagInfo)
	{
	}

	protected void HandleASN1SPTagData(System.Object Sender, TElASN1TagInfo TagInfo, byte[] Buffer, int StartIndex,
		int Count, ref bool SkipRest)
	{
	}

	public event TSBASN1TagPathHandler OnKnownPath
	{
		add
		{
			FOnKnownPath = (System.Delegate.Combine(FOnKnownPath,
				value)  as TSBASN1TagPathHandler);
		}
		remove
		{
			FOnKnownPath = (System.Delegate.Remove(FOnKnownPath,
				value)  as TSBASN1TagPathHandler);
		}
	}

	public event TSBASN1TagPathHandler OnUnknownPath
	{
		add
		{
			FOnUnknownPath = (System.Delegate.Combine(FOnUnknownPath,
				value)  as TSBASN1TagPathHandler);
		}
		remove
		{
			FOnUnknownPath = (System.Delegate.Remove(FOnUnknownPath,
				value)  as TSBASN1TagPathHandler);
		}
	}

	/// <summary>
	/// A fresh processor per call means no parser state carries over from one call to the next.
	/// </summary>
	protected TElASN1StreamProcessor CreateAndSetupStreamProcessor()
	{
		TElASN1StreamProcessor Result;
		Result = new TElASN1StreamProcessor();
		Result.OnTagBegin += HandleASN1SPTagBegin;
		Result.OnTagEnd += HandleASN1SPTagEnd;
		Result.OnTagData += HandleASN1SPTagData;
		return Result;
	}

	public TElASN1SmartStreamProcessor()
		: base()
	{
		FPaths = new System.Collections.ArrayList();
		FTolerateUnknownPaths = false;
		FUserData = null;
	}

	public override void Destroy()
	{
		// Reset runs first so owned paths are freed while the list still exists.
		Reset();
		object PathsObj = FPaths;
		SBUtils.__Global.FreeAndNil(ref PathsObj);
		FPaths = (System.Collections.ArrayList)PathsObj;
		base.Destroy();
	}

	public void Reset()
	{
		ClearKnownPaths();
		// Reset also turns tolerance back off, so unknown tags raise errors again until the flag
		// is set anew.
		FTolerateUnknownPaths = false;
	}

	public int ProcessBuffer(byte[] Buffer, int StartIndex, int Count)
	{
		int Result;
		TElASN1StreamProcessor ASN1Processor;

		ASN1Processor = CreateAndSetupStreamProcessor();
		try
		{
			// This overload passes true for SingleTag, unlike the two-argument ProcessStream,
			// which passes false.
			Result = ASN1Processor.ProcessBuffer(Buffer, StartIndex, Count, true);
		}
		finally
		{
			ASN1Processor.Free();
		}
		return Result;
	}

	public int ProcessBuffer(byte[] Buffer, int StartIndex, int Count, bool SingleTag)
	{
		int Result;
		TElASN1StreamProcessor ASN1Processor;

		ASN1Processor = CreateAndSetupStreamProcessor();
		try
		{
			Result = ASN1Processor.ProcessBuffer(Buffer, StartIndex, Count, SingleTag);
		}
		finally
		{
			ASN1Processor.Free();
		}
		return Result;
	}

	public long ProcessStream(System.IO.Stream Stream, long Count)
	{
		return ProcessStream(Stream, Count, false);
	}

	public long ProcessStream(System.IO.Stream Stream, long Count, bool SingleTag)
	{
		long Result;
		TElASN1StreamProcessor ASN1Processor;

		ASN1Processor = CreateAndSetupStreamProcessor();
		try
		{
			Result = ASN1Processor.ProcessStream(Stream, Count, true, SingleTag);
		}
		finally
		{
			ASN1Processor.Free();
		}
		return Result;
	}

	public int AddKnownPath(TElASN1TagPath Path, TSBASN1TagPathHandler Handler,
		bool TransferOwnership, bool CreateCopy)
	{
		int Result;
		TElASN1TagPath NewPath;
		// With CreateCopy the stored copy is always owned and TransferOwnership has no effect;
		// without it the caller's object is stored, and unless ownership is transferred the caller
		// must keep it alive and free it after removal.
		if (CreateCopy)
		{
			NewPath = new TElASN1TagPath();
			NewPath.Assign(Path);
			NewPath.FOwned = true;
		}
		else
		{
			NewPath = Path;
			NewPath.FOwned = TransferOwnership;
		}
		
		// Without a copy, this sets the handler on the caller's own path object.
		NewPath.FHandler = Handler;
		Result = FPaths.Add(NewPath);
		return Result;
	}

	public int AddKnownPath(String Path, TSBASN1TagPathHandler Handler)
	{
		TElASN1TagPath NewPath;
		NewPath = new TElASN1TagPath();
		// Paths given as strings are parsed into a new object that is always owned and freed on
		// removal.
		NewPath.InitFromString(Path);
		NewPath.FHandler = Handler;
		NewPath.FOwned = true;
		return FPaths.Add(NewPath);
	}

	public int AddKnownPath(String Path)
	{
		TElASN1TagPath NewPath;
		NewPath = new TElASN1TagPath();
		NewPath.InitFromString(Path);
		NewPath.FHandler = null;
		NewPath.FOwned = true;
		return FPaths.Add(NewPath);
	}

	public void RemoveKnownPath(int Index)
	{
		TElASN1TagPath FPath;
		FPath = FPaths[Index] as TElASN1TagPath;
		// Later entries shift down one index; only owned paths are freed.
		FPaths.RemoveAt(Index);
		if (FPath.FOwned)
		{
			object PathObj = FPath;
			SBUtils.__Global.FreeAndNil(ref PathObj);
			FPath = (TElASN1TagPath)PathObj;
		}

	}

	public void ClearKnownPaths()
	{
		TElASN1TagPath FPath;
		for (int lastIndex = FPaths.Count - 1, i = 0; i <= lastIndex; i++)
		{
			FPath = FPaths[i] as TElASN1TagPath;
			if (FPath.FOwned)
			{
				object PathObj = FPath;
				SBUtils.__Global.FreeAndNil(ref PathObj);
				FPath = (TElASN1TagPath)PathObj;
			}

		}
		// Non-owned paths are only dropped from the list and stay the caller's to free.
		FPaths.Clear();
	}



}

}

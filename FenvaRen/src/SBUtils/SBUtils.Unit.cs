/*
 * Provides a queued global logger, a pool of reusable byte arrays, a bounds-checked bool array, a
 * growable int list, a license data holder and a base processing unit with a class-reference
 * object. A logger does nothing until Enabled is set. The standard logger then queues timestamped
 * entries in a list guarded by a TElSharedResource write lock, and starts a background thread
 * object on enable and stops it on disable or destroy. The byte array manager keeps its arrays in
 * the same kind of lock-guarded list, matching vacant entries by exact length and zeroing them
 * before reuse. Most types here derive from TSBDisposableBase and are torn down through Destroy,
 * which frees owned members through FreeAndNil.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SBSharedResource;
namespace SBUtils
{
 /// <summary>
 /// Captures one log record along with the calling thread's ID, a tick count and the UTC time, all
 /// taken in the constructor. The stamps therefore reflect when the entry was created inside
 /// LogEntry, not when it is later taken from the queue.
 /// </summary>
 class TElStandardGlobalLoggerEntry : TSBDisposableBase
 {
  protected internal TSBGlobalLoggerLevel FLevel;
  protected internal string FSource;
  protected internal string FLine;
  protected internal long FThreadID;
  protected internal System.DateTime FTime;
  protected internal uint FTick;
  public TElStandardGlobalLoggerEntry(TSBGlobalLoggerLevel Level, string Source, string Line) : base()
  {
   FLevel = Level;
   FSource = Source;
   FLine = Line;
   FThreadID = (long) __Global.GetCurrentThreadID();
   FTick = __Global.GetTickCount();
   FTime = __Global.UTCNow();
  }
  
  public override void Destroy()
  {
   FSource = "";
   FLine = "";
   base.Destroy();
  }
 }
 
 /// <summary>
 /// Base logger that passes LogEntry on to InternalLogEntry only while FEnabled is true, and
 /// otherwise does nothing. Subclasses override InternalLogEntry to store records and SetEnabled to
 /// react when logging is switched on or off.
 /// </summary>
 [ComVisible(true)]
 public class TElCustomGlobalLogger : TSBDisposableBase
 {
  protected internal bool FEnabled;
  protected internal TSBGlobalLoggerLevel FLogLevel;
  
  /// <summary>
  /// Empty here; it is reached only through LogEntry, and only while the logger is enabled.
  /// </summary>
  protected internal virtual void InternalLogEntry(TSBGlobalLoggerLevel Level, string Source, string Line)
  {
  }
  
  protected internal virtual void SetEnabled(bool Value)
  {
   FEnabled = Value;
  }
  
  public TElCustomGlobalLogger() : base()
  {
   // Starts disabled with level glmNone, so nothing is recorded until Enabled is set to true.
   FEnabled = false;
   FLogLevel = TSBGlobalLoggerLevel.glmNone;
  }
  
  public override void Destroy()
  {
   base.Destroy();
  }
  
  /// <summary>
  /// While disabled the call is dropped with no side effects, so callers need no check of their
  /// own.
  /// </summary>
  public void LogEntry(TSBGlobalLoggerLevel Level, string Source, string Line)
  {
   if (FEnabled)
   {
    InternalLogEntry(Level, Source, Line);
   }
  }
  
  public bool Enabled
  {
   get
   {
    return FEnabled;
   }

   set
   {
    // Routed through SetEnabled so a subclass can start or stop its work before the flag changes.
    SetEnabled(value);
   }

  }
  
  public TSBGlobalLoggerLevel LogLevel
  {
   get
   {
    return FLogLevel;
   }

   set
   {
    FLogLevel = value;
   }

  }
 }
 
 /// <summary>
 /// Queues entries in FList and runs a TElStandardGlobalLoggerThread while enabled. The thread is
 /// handed this logger when it is created.
 /// </summary>
 [ComVisible(true)]
 public class TElStandardGlobalLogger : TElCustomGlobalLogger
 {
  /// <summary>
  /// Pending TElStandardGlobalLoggerEntry objects in arrival order; every method here reads or
  /// writes the list only while holding FListLock.
  /// </summary>
  protected internal ArrayList FList;
  protected internal object FListLock;
  /// <summary>
  /// Worker thread object, or null while logging is off; it is typed as object and cast at each
  /// use.
  /// </summary>
  protected internal object FThread;
  /// <summary>
  /// Set to 5000 by the constructor; no method of this class reads it.
  /// </summary>
  protected internal int FUpdateTime;
  protected internal TSBTraceDestination FDestination;
  protected internal string FFilename;
  
  /// <summary>
  /// The entry, with its time stamps, is built before the lock is taken, so the locked section
  /// covers only the append.
  /// </summary>
  protected internal override void InternalLogEntry(TSBGlobalLoggerLevel Level, string Source, string Line)
  {
   TElStandardGlobalLoggerEntry LE;
   LE = new TElStandardGlobalLoggerEntry(Level, Source, Line);
   ((TElSharedResource) FListLock).WaitToWrite();
   try
   {
    FList.Add((object) LE);
   }
   finally
   {
    ((TElSharedResource) FListLock).Done();
   }
  }
  
  /// <summary>
  /// Acts only on a real change, so setting true twice does not start a second thread. The thread
  /// is started or stopped before FEnabled changes, and disabling does not wait for the thread to
  /// finish.
  /// </summary>
  protected internal override void SetEnabled(bool Value)
  {
   if (Value != FEnabled)
   {
    if (Value)
    {
     StartThread();
    }
    else
    {
     StopThread(false);
    }
    FEnabled = Value;
   }
  }
  
  /// <summary>
  /// Frees every queued entry and empties the list under the write lock; Destroy calls this once
  /// the thread has been stopped.
  /// </summary>
  protected internal void ClearList()
  {
   ((TElSharedResource) FListLock).WaitToWrite();
   try
   {
    int loopEnd = FList.Count - 1;
    int i = 0;
    if (i <= loopEnd)
    {
     loopEnd += 1;
     do
     {
      ((TElStandardGlobalLoggerEntry) FList[i]).Free();
      i += 1;
     }
     while (i != loopEnd);
    }
    FList.Clear();
   }
   finally
   {
    ((TElSharedResource) FListLock).Done();
   }
  }
  
  /// <summary>
  /// Moves all queued entries into List and empties the queue in one locked step, so entries logged
  /// meanwhile wait for the next call. The entries are not freed; the caller's list now holds them.
  /// Example: with three entries queued, List gains three and FList ends empty.
  /// </summary>
  protected internal void SafelyPickLastEntries(ArrayList List)
  {
   ((TElSharedResource) FListLock).WaitToWrite();
   try
   {
    int loopEnd = FList.Count - 1;
    int i = 0;
    if (i <= loopEnd)
    {
     loopEnd += 1;
     do
     {
      List.Add(FList[i]);
      i += 1;
     }
     while (i != loopEnd);
    }
    FList.Clear();
   }
   finally
   {
    ((TElSharedResource) FListLock).Done();
   }
  }
  
  /// <summary>
  /// An existing thread is stopped, without waiting, before a new one is made. FreeOnTerminate is
  /// set before Resume so the setting is in place before the thread runs.
  /// </summary>
  protected internal void StartThread()
  {
   if (FThread != null)
   {
    StopThread(false);
   }
   FThread = new TElStandardGlobalLoggerThread(this);
   ((TElStandardGlobalLoggerThread) FThread).FreeOnTerminate = true;
   ((TElStandardGlobalLoggerThread) FThread).Resume();
  }
  
  /// <summary>
  /// FThread is cleared in a finally block, so the reference is dropped even if stopping or waiting
  /// throws. With Wait false the call returns without waiting for the thread to end.
  /// </summary>
  protected internal void StopThread(bool Wait)
  {
   if (FThread != null)
   {
    try
    {
     ((TElStandardGlobalLoggerThread) FThread).StopAndTerminate();
     if (Wait)
     {
      ((TElStandardGlobalLoggerThread) FThread).WaitFor();
     }
    }
    finally
    {
     FThread = null;
    }
   }
  }
  
  public TElStandardGlobalLogger() : base()
  {
   FList = new ArrayList();
   FListLock = new TElSharedResource();
   // UpdateTime starts at 5000 and Destination at tdDefault; FFilename stays null until it is set.
   FUpdateTime = 5000;
   FDestination = TSBTraceDestination.tdDefault;
  }
  
  /// <summary>
  /// Stops the thread with Wait true first, so the thread that was given this logger has ended
  /// before its list and lock are freed. ClearList then frees the queued entries while the lock
  /// object still exists.
  /// </summary>
  public override void Destroy()
  {
   StopThread(true);
   ClearList();
   object __tmpFList = FList;
   __Global.FreeAndNil(ref __tmpFList);
   FList = (ArrayList) __tmpFList;
   object __tmpFListLock = FListLock;
   __Global.FreeAndNil(ref __tmpFListLock);
   FListLock = __tmpFListLock;
   base.Destroy();
  }
  
  public int UpdateTime
  {
   get
   {
    return FUpdateTime;
   }

   set
   {
    FUpdateTime = value;
   }

  }
  
  public TSBTraceDestination Destination
  {
   get
   {
    return FDestination;
   }

   set
   {
    FDestination = value;
   }

  }
  
  public string Filename
  {
   get
   {
    return FFilename;
   }

   set
   {
    FFilename = value;
   }

  }
 }
 
/// <summary>
/// Pool of byte arrays tracked as TElByteArrayInfo entries, each holding an array, its length and a
/// vacant flag. Every pool operation runs under the TElSharedResource write lock. When Enabled is
/// false, each call falls back to plain allocation and nothing is tracked.
/// </summary>
[ComVisible(true)]
public class TElByteArrayManager: TSBDisposableBase
{
  protected ArrayList FAllocatedArrays;

  protected object FSharedResource;

  protected bool FEnabled;

  /// <summary>
  /// Limit applied in ReleaseArray: once the pool holds more than this many entries, a released
  /// array is dropped instead of kept. Defaults to 100.
  /// </summary>
  protected int FMaxCount;

  /// <summary>
  /// Each pool operation pairs LockArrays with UnlockArrays in try/finally, so the lock is released
  /// even when an exception is thrown.
  /// </summary>
  protected void LockArrays()
  {
    TElSharedResource ctmp_1 = ((TElSharedResource) FSharedResource);
    ctmp_1.WaitToWrite();
  }


  protected void UnlockArrays()
  {
    TElSharedResource ctmp_1 = ((TElSharedResource) FSharedResource);
    ctmp_1.Done();
  }

  public TElByteArrayManager()
  {
    FAllocatedArrays = new ArrayList();
    FSharedResource = new TElSharedResource();
    FEnabled = true;
    FMaxCount = 100;
    return;
  }

  /// <summary>
  /// Frees each info entry under the lock, then frees the list and the lock object itself. Arrays
  /// still held by callers stay usable but are no longer tracked.
  /// </summary>
  public override void Destroy()
  {
    object Arr;
    int tmp_1;
    int i;
    LockArrays();
    try
    {
      tmp_1 = FAllocatedArrays.Count - 1;
      i = 0;
      if (i <= tmp_1)
      {
        tmp_1++;
        do
        {
          ((TElByteArrayInfo) FAllocatedArrays[i]).Free();
          i++;
        }
        while (i != tmp_1);
      }
      FAllocatedArrays.Clear();
    }
    finally
    {
      UnlockArrays();
    }
    Arr = FAllocatedArrays;
    __Global.FreeAndNil(ref Arr);
    FAllocatedArrays = ((ArrayList) Arr);
    Arr = FSharedResource;
    __Global.FreeAndNil(ref Arr);
    FSharedResource = Arr;
    base.Destroy();
    return;
  }

  /// <summary>
  /// Returns the first vacant pooled array whose length equals Len, zeroed so earlier contents do
  /// not reach the new user. Otherwise it allocates a new array, records it as in use and returns
  /// it. Example: with vacant arrays of 16 and 32 bytes, GetArray(32) reuses the 32-byte array,
  /// while GetArray(24) adds a third entry.
  /// </summary>
  public byte[] GetArray(int Len)
  {
    byte[] result = null;
    TElByteArrayInfo Item;
    int tmp_2;
    int i;
    if (FEnabled)
    {
      LockArrays();
      try
      {
        Item = null;
        tmp_2 = FAllocatedArrays.Count - 1;
        i = 0;
        if (i <= tmp_2)
        {
          tmp_2++;
          do
          {
            // Only exact lengths match; a larger vacant array is never used for a smaller request.
            if (((TElByteArrayInfo)FAllocatedArrays[i]).FVacant && ((TElByteArrayInfo)FAllocatedArrays[i]).FLength == Len)
            {
              Item = (TElByteArrayInfo) FAllocatedArrays[i];
              break;
            }
            i++;
          }
          while (i != tmp_2);
        }
        if (Item != null)
        {
          Item.FVacant = false;
          result = Item.FArray;
          {
              tmp_2 = (result != null ? result.Length : 0) - 1;
              i = 0;
              if (i <= tmp_2)
              {
                  tmp_2++;
                  do
                  {
                          result[i] = (byte)0;
                      i++;
                  }
                  while (i != tmp_2);
              }
          }
          // Returning from inside try still runs the finally, so the lock is released on this path
          // too.
          return result;
        }
        // New entries are added already in use. The pool grows here without limit; MaxCount is
        // checked only on release.
        Item = new TElByteArrayInfo();
        Item.FOwner = this;
        __Global.SetLength(ref Item.FArray, Len);
        Item.FLength = Len;
        Item.FVacant = false;
        result = Item.FArray;
        FAllocatedArrays.Add(Item);
        return result;
      }
      finally
      {
        UnlockArrays();
      }
    }
    else
    {
      // Disabled: returns a fresh array that the pool does not track.
      __Global.SetLength(ref result, Len);
    }
    return result;
  }

  /// <summary>
  /// Finds the pooled entry by reference and marks it vacant, or removes it if the pool already
  /// holds more than MaxCount entries. Example: with MaxCount 100 and 101 entries, the released
  /// entry is removed, leaving 100. The caller's reference is set to null in every case, even when
  /// the array did not come from this pool.
  /// </summary>
  public void ReleaseArray(ref byte[] Arr)
  {
    TElByteArrayInfo Item;
    int tmp_3;
    int i;
    if (FEnabled)
    {
      LockArrays();
      try
      {
        tmp_3 = FAllocatedArrays.Count - 1;
        i = 0;
        if (i <= tmp_3)
        {
          tmp_3++;
          do
          {
            // Compares references, so a different array holding the same bytes does not match.
            if (((TElByteArrayInfo)FAllocatedArrays[i]).FArray == Arr)
            {
              Item = (TElByteArrayInfo) FAllocatedArrays[i];
              Item.FVacant = true;
              if (FAllocatedArrays.Count > FMaxCount)
              {
                Item.FArray = null;
                Item.FLength = 0;
                FAllocatedArrays[i] = null;
                FAllocatedArrays.RemoveAt(i);
              }
              break;
            }
            i++;
          }
          while (i != tmp_3);
        }
      }
      finally
      {
        UnlockArrays();
      }
      Arr = null;
    }
    else
    {
      __Global.SetLength(ref Arr, 0);
      Arr = null;
    }
  }
  /// <summary>
  /// Resizes by moving to another array. The entry holding Arr is marked vacant, then a vacant
  /// entry of exactly NewSize is reused and zeroed, or a new one is allocated. The first
  /// min(NewSize, old length) bytes are then copied across. Example: resizing a 10-byte array to 4
  /// copies 4 bytes; resizing it to 20 copies 10.
  /// </summary>
  public void ResizeArray(ref byte[] Arr, int NewSize)
  {
    TElByteArrayInfo Item;
    TElByteArrayInfo New;
    byte[] old;
    int Count;
    int tmp_5;
    int i;
    if (FEnabled)
    {
      LockArrays();
      try
      {
        Item = null;
        New = null;
        tmp_5 = FAllocatedArrays.Count - 1;
        i = 0;
        if (i <= tmp_5)
        {
          tmp_5++;
          do
          {
            if (((TElByteArrayInfo)FAllocatedArrays[i]).FArray == Arr)
            {
              Item = (TElByteArrayInfo) FAllocatedArrays[i];
            }
            else
            {
              if (((TElByteArrayInfo)FAllocatedArrays[i]).FVacant && ((TElByteArrayInfo)FAllocatedArrays[i]).FLength == NewSize)
              {
                New = (TElByteArrayInfo) FAllocatedArrays[i];
              }
            }
            // Stops scanning once both the caller's entry and a reusable vacant entry have been
            // found.
            if (Item != null && New != null)
            {
              break;
            }
            i++;
          }
          while (i != tmp_5);
        }
        // The old array is kept in a local because Arr is overwritten below. Its entry is marked
        // vacant before the copy, but the lock is still held, so no other call can claim it first.
        old = Arr;
        if (Item != null)
        {
          Item.FVacant = true;
        }
        if (New != null)
        {
          Arr = New.FArray;
          New.FVacant = false;
          {
              tmp_5 = (Arr != null ? Arr.Length : 0) - 1;
              i = 0;
              if (i <= tmp_5)
              {
                  tmp_5++;
                  do
                  {
                      Arr[i] = (byte)0;
                      i++;
                  }
                  while (i != tmp_5);
              }
          }
        }
        else
        {
          New = new TElByteArrayInfo();
          New.FOwner = this;
          __Global.SetLength(ref New.FArray, NewSize);
          New.FLength = NewSize;
          New.FVacant = false;
          Arr = New.FArray;
          FAllocatedArrays.Add(New);
        }
        // The copy length is the smaller of NewSize and the old length, and is zero when old is
        // null.
        Count = (int) __Global.Min((long) NewSize, (long) ((old != null ? old.Length : 0)));
        __Global.SBMove(old, 0, Arr, 0, Count);
      }
      finally
      {
        UnlockArrays();
      }
    }
    else
    {
      // Disabled: SetLength performs the resize with no pool bookkeeping.
      __Global.SetLength(ref Arr, NewSize);
    }
  }

  /// <summary>
  /// Drops every pooled entry without freeing the info objects, clearing their fields and then the
  /// list. Arrays already handed out stay usable by their holders but are no longer tracked.
  /// </summary>
  public void ReleaseAll()
  {
    int tmp_6;
    int i;
    LockArrays();
    try
    {
      tmp_6 = FAllocatedArrays.Count - 1;
      i = 0;
      if (i <= tmp_6)
      {
        tmp_6++;
        do
        {
          ((TElByteArrayInfo) FAllocatedArrays[i]).FVacant = false;
          ((TElByteArrayInfo) FAllocatedArrays[i]).FLength = 0;
          ((TElByteArrayInfo) FAllocatedArrays[i]).FArray = null;
          FAllocatedArrays[i] = null;
          i++;
        }
        while (i != tmp_6);
      }
      FAllocatedArrays.Clear();
    }
    finally
    {
      UnlockArrays();
    }
  }

  public bool Enabled 
  { 
      get 
      { 
          return FEnabled; 
      } 
      set
      {
          FEnabled = value;
      }

   }

  public int MaxCount 
  {
      get
      {
          return FMaxCount;
      }
      set
      {
          FMaxCount = value;
      }
  }
}
/// <summary>
/// Bool array that changes size only through Size. Reads and writes outside 0..Size-1 throw
/// ArgumentOutOfRangeException.
/// </summary>
[ComVisible(true)]
public class TElBits
{
  private bool[] FValues;
  private bool GetBits(int Index)
  {
    bool result;
    int tmp_1;
    // A negative index fails at once, and a null array counts as size zero, so every index fails
    // until Size is set.
    if (Index >= 0)
    {
      tmp_1 = Index;
      result = tmp_1 < ((FValues != null ? FValues.Length : 0));
    }
    else
    {
      result = false;
    }
    if (result)
    {
      return FValues[Index];
    }
    throw new System.ArgumentOutOfRangeException("Index out of range");
  }
  private void SetBits(int Index, bool Value)
  {
    bool inRange;
    int tmp_1;
    if (Index >= 0)
    {
      tmp_1 = Index;
      inRange = tmp_1 < ((FValues != null ? FValues.Length : 0));
    }
    else
    {
      inRange = false;
    }
    if (inRange)
    {
      FValues[Index] = Value;
      return;
    }
    throw new System.ArgumentOutOfRangeException("Index out of range");
  }
  private int GetSize()
  {
    return (FValues != null ? FValues.Length : 0);
  }
  private void SetSize(int Value)
  {
    __Global.SetLength(ref FValues, Value);
  }
  public TElBits() : base()
  {
    __Global.SetLength(ref FValues, 0);
  }
  
  [System.Runtime.CompilerServices.IndexerName("Bits")]
  public bool this[int Index]
  {
   get
   {
    return GetBits(Index);
   }

   set
   {
    SetBits(Index, value);
   }

  }
  
  public int Size
  {
   get
   {
    return GetSize();
   }

   set
   {
    SetSize(value);
   }

  }
}

/// <summary>
/// Growable list of ints whose capacity starts at 64 and grows by 32 when full, while FCount tracks
/// the used prefix. Access outside 0..Count-1 throws ESecureBlackboxError even when the slot lies
/// within capacity.
/// </summary>
[ComVisible(true)]
public class TElIntegerArray: TSBDisposableBase
{
  protected internal int[] FArray;
  /// <summary>
  /// Number of used slots; Add, RemoveAt and Clear keep the slots from FCount up to the capacity at
  /// zero.
  /// </summary>
  protected internal int FCount;

  protected internal int GetItem(int Index)
  {
    if (Index >= FCount || Index < 0)
    {
      throw new ESecureBlackboxError("Index out of bounds");
    }
    return FArray[Index];
  }
  protected internal void SetItem(int Index, int Value)
  {
    if (Index >= FCount || Index < 0)
    {
      throw new ESecureBlackboxError("Index out of bounds");
    }
    FArray[Index] = Value;
  }
  protected internal int GetCount()
  {
    return FCount;
  }
  public TElIntegerArray() : base()
  {
    FCount = 0;
    __Global.SetLength(ref FArray, 64);
    {
        int loopEnd = (FArray != null ? FArray.Length : 0) - 1;
        int i = 0;
        if (i <= loopEnd)
        {
            loopEnd += 1;
            do
            {
                FArray[i] = 0;
                i += 1;
            }
            while (i != loopEnd);
        }
    }
  }
  
  public override void Destroy()
  {
   __Global.SetLength(ref FArray, 0);
   FCount = 0;
   base.Destroy();
  }
  
  /// <summary>
  /// Clears this list, then appends Source's values in order; capacity is never reduced and grows
  /// only as needed.
  /// </summary>
  public void Assign(TElIntegerArray Source)
  {
   int loopEnd;
   int i;
   Clear();
   loopEnd = Source.Count - 1;
   i = 0;
   if (i <= loopEnd)
   {
    loopEnd++;
    do
    {
     Add(Source[i]);
     i++;
    }
    while (i != loopEnd);
   }
  }
  
  /// <summary>
  /// Grows by 32 slots when full and zeroes the new slots, then stores the value and returns its
  /// index. Example: the 65th Add on a fresh list raises capacity from 64 to 96 and returns 64.
  /// </summary>
  public int Add(int Value)
  {
   if (FCount + 1 > (FArray != null ? FArray.Length : 0))
   {
       int loopEnd;
       int i;
       __Global.SetLength(ref FArray, (FArray != null ? FArray.Length : 0) + 32);
    loopEnd = (FArray != null ? FArray.Length : 0) - 1;
    i = FCount;
    if (i <= loopEnd)
    {
     loopEnd++;
     do
     {
      FArray[i] = 0;
      i++;
     }
     while (i != loopEnd);
    }
   }
   FArray[FCount] = Value;
   int addedIndex = FCount;
   FCount++;
   return addedIndex;
  }
  
  /// <summary>
  /// Shifts later items one slot left, then zeroes the vacated last slot. Example: [5,6,7] becomes
  /// [6,7] after RemoveAt(0). Removing the last item skips the shift loop, since loopEnd is then
  /// below Index.
  /// </summary>
  public void RemoveAt(int Index)
  {
   int loopEnd;
   int i;
   if (Index >= FCount || Index < 0)
   {
    throw new ESecureBlackboxError("Index out of bounds");
   }
   loopEnd = FCount - 2;
   i = Index;
   if (i <= loopEnd)
   {
    loopEnd++;
    do
    {
     FArray[i] = FArray[i + 1];
     i++;
    }
    while (i != loopEnd);
   }
   FArray[FCount - 1] = 0;
   FCount--;
  }
  
  /// <summary>
  /// Zeroes only the used slots and resets the count; capacity is not reduced.
  /// </summary>
  public void Clear()
  {
   {
       int loopEnd = FCount - 1;
       int i = 0;
       if (i <= loopEnd)
       {
           loopEnd += 1;
           do
           {
               FArray[i] = 0;
               i += 1;
           }
           while (i != loopEnd);
       }
   }
   FCount = 0;
  }
  
  /// <summary>
  /// Linear scan from the start that returns the first matching index, or -1 when the value is
  /// absent or the list is empty.
  /// </summary>
  public int FirstIndexOf(int Value)
  {
   int result;
   result = 0;
   while (result < Count && this[result] != Value)
   {
    result++;
   }
   if (result >= Count)
   {
    result = -1;
   }
   return result;
  }
  
  private void CheckCondition(bool Cond, string Msg)
  {
   if (!Cond)
   {
    throw new System.Exception("Assertion failed: " + Msg);
   }
  }
  
  /// <summary>
  /// Builds a throwaway list and checks adding, indexing, removal and growth. It throws with a
  /// message at the first failed check and returns true otherwise; the list is freed in finally
  /// either way.
  /// </summary>
  public bool SelfTest()
  {
   bool result;
   try
   {
    TElIntegerArray l;
    l = new TElIntegerArray();
    try
    {
     int loopEnd;
     int i;
     CheckCondition(l.Count == 0, "Initial count non-zero");
     int v;
     v = l.Add(7731);
     CheckCondition(v == 0, "First object add result bad");
     CheckCondition(l.Count == 1, "Count bad after first object added");
     v = l.Add(9);
     CheckCondition(v == 1, "Second object add result bad");
     CheckCondition(l.Count == 2, "Count bad after second object added");
     CheckCondition(l[0] == 7731, "First object bad");
     CheckCondition(l[1] == 9, "Second object bad");
     l.RemoveAt(0);
     CheckCondition(l.Count == 1, "Count bad after first object removed");
     CheckCondition(l[0] == 9, "Remaining object bad after first object removed");
     l.RemoveAt(0);
     CheckCondition(l.Count == 0, "Count bad after second object removed");
     loopEnd = 135;
     i = 0;
     if (i <= loopEnd)
     {
      loopEnd++;
      do
      {
       l.Add(i + 1000);
       i++;
      }
      while (i != loopEnd);
     }
     // The 136 adds grow capacity from 64 to 96, 128 and then 160, one step each time FCount
     // reaches the capacity.
     CheckCondition((l.FArray != null ? l.FArray.Length : 0) == 160, "Bad array capacity after adding a big number of ints");
     CheckCondition(l.Count == 136, "Bad object count");
     loopEnd = 135;
     i = 0;
     if (i <= loopEnd)
     {
      loopEnd++;
      do
      {
       CheckCondition(l[i] == i + 1000, "Bad object value");
       i++;
      }
      while (i != loopEnd);
     }
     loopEnd = 11;
     i = 0;
     if (i <= loopEnd)
     {
      loopEnd++;
      do
      {
       l.RemoveAt(l.Count - 1);
       i++;
      }
      while (i != loopEnd);
     }
     loopEnd = 32;
     i = 0;
     if (i <= loopEnd)
     {
      loopEnd++;
      do
      {
       l.RemoveAt(0);
       i++;
      }
      while (i != loopEnd);
     }
     // 136 items minus 12 removed from the end and 33 from the front leaves 91. The front removals
     // shift the values, so index i now holds i + 1033.
     CheckCondition(l.Count == 91, "Count bad after batch removal");
     loopEnd = 90;
     i = 0;
     if (i <= loopEnd)
     {
      loopEnd++;
      do
      {
       CheckCondition(l[i] == i + 1000 + 33, "Bad object value");
       i++;
      }
      while (i != loopEnd);
     }
     result = true;
    }
    finally
    {
      object __tmpL = l;
     __Global.FreeAndNil(ref __tmpL);
      l = (TElIntegerArray) __tmpL;
    }
   }
   catch (System.Exception)
   {
    throw;
   }
   return result;
  }

  [System.Runtime.CompilerServices.IndexerName("Items")]
  public int this[int Index]
  {
      get
      {
          return GetItem(Index);
      }

      set
      {
          SetItem(Index, value);
      }

  }

  public int Count 
  { 
      get 
      { 
          return FCount; 
      } 
   }
}

/// <summary>
/// Holds no state of its own beyond TSBDisposableBase.
/// </summary>
[ComVisible(true)]
public class TElSwSBaseLicenseInformation: TSBDisposableBase
{
  public TElSwSBaseLicenseInformation() : base()
  {
  }

}

/// <summary>
/// Holds license fields that the constructor sets to empty values. It owns six integer lists and
/// one byte array list, all freed by Destroy.
/// </summary>
[ComVisible(true)]
public class TElSwSLicenseInformation: TElSwSBaseLicenseInformation
{
  internal int FKeyVersion;
  internal byte[] FMagic;
  internal System.DateTime FCreated;
  internal string FLicensee;
  internal byte[] FSerialNumber;
  internal TElIntegerArray FIncludedVersions;
  internal TElIntegerArray FExcludedVersions;
  internal System.DateTime FUseFromTime;
  internal System.DateTime FUseToTime;
  internal System.DateTime FBuiltFromTime;
  internal System.DateTime FBuiltToTime;
  internal TElIntegerArray FIncludedEditions;
  internal TElIntegerArray FExcludedEditions;
  internal TElIntegerArray FIncludedPackages;
  internal TElIntegerArray FExcludedPackages;
  internal TElByteArrayList FExecutables;
  internal long FT1;
  internal long FT2;
  internal long FValidationFailures;
  internal System.DateTime FCachedBuiltTime;
  
  public TElSwSLicenseInformation() : base()
  {
   FKeyVersion = 0;
   FMagic = __Global.EmptyArray();
   FCreated = __Global.EmptyDateTime();
   FLicensee = "";
   FSerialNumber = __Global.EmptyArray();
   FIncludedVersions = new TElIntegerArray();
   FExcludedVersions = new TElIntegerArray();
   FUseFromTime = __Global.EmptyDateTime();
   FUseToTime = __Global.EmptyDateTime();
   FBuiltFromTime = __Global.EmptyDateTime();
   FBuiltToTime = __Global.EmptyDateTime();
   FIncludedEditions = new TElIntegerArray();
   FExcludedEditions = new TElIntegerArray();
   FIncludedPackages = new TElIntegerArray();
   FExcludedPackages = new TElIntegerArray();
   FExecutables = new TElByteArrayList();
   FValidationFailures = 0;
  }
  
  /// <summary>
  /// Each owned list goes through a temporary object variable because FreeAndNil takes a ref
  /// object; the result is then copied back to the typed field.
  /// </summary>
  public override void Destroy()
  {
   object __tmpFIncludedVersions = FIncludedVersions;
   __Global.FreeAndNil(ref __tmpFIncludedVersions);
   FIncludedVersions = (TElIntegerArray) __tmpFIncludedVersions;
   object __tmpFExcludedVersions = FExcludedVersions;
   __Global.FreeAndNil(ref __tmpFExcludedVersions);
   FExcludedVersions = (TElIntegerArray) __tmpFExcludedVersions;
   object __tmpFIncludedEditions = FIncludedEditions;
   __Global.FreeAndNil(ref __tmpFIncludedEditions);
   FIncludedEditions = (TElIntegerArray) __tmpFIncludedEditions;
   object __tmpFExcludedEditions = FExcludedEditions;
   __Global.FreeAndNil(ref __tmpFExcludedEditions);
   FExcludedEditions = (TElIntegerArray) __tmpFExcludedEditions;
   object __tmpFIncludedPackages = FIncludedPackages;
   __Global.FreeAndNil(ref __tmpFIncludedPackages);
   FIncludedPackages = (TElIntegerArray) __tmpFIncludedPackages;
   object __tmpFExcludedPackages = FExcludedPackages;
   __Global.FreeAndNil(ref __tmpFExcludedPackages);
   FExcludedPackages = (TElIntegerArray) __tmpFExcludedPackages;
   object __tmpFExecutables = FExecutables;
   __Global.FreeAndNil(ref __tmpFExecutables);
   FExecutables = (TElByteArrayList) __tmpFExecutables;
   base.Destroy();
  }
}

/// <summary>
/// Process is virtual and here returns 0 without touching Stack.
/// </summary>
class TElSwSBaseProcessingUnit
{
  public TElSwSBaseProcessingUnit() : base()
  {
  }
  
  public virtual int Process(ArrayList Stack)
  {
   return 0;
  }

  public virtual MetaClass GetMetaClass()
  {
      return TElSwSBaseProcessingUnit.MetaClass.fInstance;
  }
  public class MetaClass
  {

      internal static readonly MetaClass fInstance;

      public MetaClass() : base()
      {
      }

      public static MetaClass Instance
      {
          get
          {
              return fInstance;
          }

      }
      public virtual System.Type ActualType
      {
          get
          {
              return typeof(TElSwSBaseProcessingUnit);
          }

      }
      /// <summary>
      /// The static constructor creates the shared instance before Instance or fInstance is first
      /// read.
      /// </summary>
      static MetaClass()
      {

          fInstance = new MetaClass();
      }

      public virtual object @new()
      {
          return new TElSwSBaseProcessingUnit();
      }
  }
}
}

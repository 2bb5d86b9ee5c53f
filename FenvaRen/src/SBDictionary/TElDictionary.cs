/*
 * Implements a chained hash table whose keys are either strings or byte arrays and whose values
 * are objects. FEntries holds the slots, and each FBuckets cell holds the index of the first slot
 * in its chain, with slots linked through Next. Removed slots go onto a free list and are reused
 * before the table grows. Insert, FindEntry and Remove each have a string form and a byte-array
 * form that share these arrays; string entries also keep a byte form of the key, and byte entries
 * keep an empty string key. Storage is allocated on the first insert unless a capacity is given,
 * positional access skips freed slots, and OnDeleteValue subscribers receive values as Remove and
 * Destroy drop them.
 */
using System;
using System.Collections.Generic;

namespace SBDictionary
{
  using SBStrUtils;
  using SBUtils;

  [System.Runtime.InteropServices.ComVisible(true)]
  public class TElDictionary : TSBDisposableBase
  {
    /// <summary>
    /// Number of live entries: slots ever used minus slots now on the free list.
    /// </summary>
    public int Count
    {
      get
      {
        return GetCount();
      }
    }

    public int FreeCount
    {
      get
      {
        return FFreeCount;
      }
    }

    /// <summary>
    /// Positional access in slot order over live entries only; freed slots are skipped by
    /// GetEntries, so positions shift after a Remove.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Values")]
    public object this[int Index]
    {
      get
      {
        return GetValues(Index);
      }
    }

    public string get_StringKeys(int Index)
    {
      return GetStringKeys(Index);
    }

    public byte[] get_ByteKeys(int Index)
    {
      return GetByteKeys(Index);
    }

    /// <summary>
    /// Handlers are combined into one multicast delegate and invoked by Remove and Destroy, but not
    /// by Clear.
    /// </summary>
    public event TSBDictionaryDeleteValueEvent OnDeleteValue
    {
      add
      {
        FOnDeleteValue = Delegate.Combine(FOnDeleteValue, value) as TSBDictionaryDeleteValueEvent;
      }

      remove
      {
        FOnDeleteValue = Delegate.Remove(FOnDeleteValue, value) as TSBDictionaryDeleteValueEvent;
      }
    }

    /// <summary>
    /// For each bucket, the index into FEntries of the head of its chain, or -1 when the chain is
    /// empty.
    /// </summary>
    private int[] FBuckets;
    /// <summary>
    /// Slot storage; always the same length as FBuckets, so one modulus serves both.
    /// </summary>
    private TElDictionaryEntry[] FEntries;
    /// <summary>
    /// Head of the list of freed slots, linked through their Next fields; -1 when the list is
    /// empty.
    /// </summary>
    private int FFreeList;
    /// <summary>
    /// Incremented on every successful change to the table.
    /// </summary>
    private int FVersion;
    /// <summary>
    /// High-water mark: slots below this index have been used at least once, including slots now
    /// freed.
    /// </summary>
    private int FCount;
    private int FFreeCount;

    private TSBDictionaryDeleteValueEvent FOnDeleteValue;


    /// <summary>
    /// Returns the first entry in the SmallPrimes table that is at least Minimum; past the table's
    /// reach it searches odd numbers by trial division.
    /// </summary>
    private int GetPrime(int Minimum)
    {
      for (int i = 0; i < 72; i++)
      {
        if (__Global.SmallPrimes[i] >= Minimum)
          return __Global.SmallPrimes[i];
      }
      for (int i = Minimum | 1; i < Int32.MaxValue; i += 2)
      {
        int sqr = (int) Math.Round(Math.Sqrt(i));
        bool notFound = true;
        for (int j = 3; j <= sqr; j++)
        {
          if (i % j == 0)
          {
            notFound = false;
            break;
          }
        }
        if (notFound && (i - 1) % 101 == 0)
          return i;
      }
      return Minimum;
    } // GetPrime

    /// <summary>
    /// Normally doubles the size and rounds up through GetPrime; inside the given range it returns
    /// the fixed cap instead.
    /// </summary>
    private int ExpandPrime(int OldPrime)
    {
      if (OldPrime >= 1073217535 && OldPrime < 2146435069)
        return 2146435069;
      else
        return GetPrime(OldPrime * 2);
    }

    /// <summary>
    /// Both arrays get the same prime length; every bucket starts empty (-1) and every slot
    /// unallocated (null).
    /// </summary>
    private void Initialize(int Capacity)
    {
      int size = GetPrime(Capacity);
      SBUtils.__Global.SetLength(ref FBuckets, size);
      for (int i = 0; i < size; i++)
        FBuckets[i] = -1;

      SBUtils.__Global.SetLength(ref FEntries, size);
      for (int i = 0; i < size; i++)
        FEntries[i] = null;

      FFreeList = -1;
    } // Initialize

    /// <summary>
    /// FNV-1a over each UTF-16 character, low byte first and then high byte. For "A" it mixes in
    /// 0x41 and then 0x00, so its hash differs from the byte-array key {0x41}, which mixes in only
    /// 0x41. A null key returns the offset basis, the same hash as "".
    /// </summary>
    private uint GetHash(string Key)
    {
      uint fnv32PrimeVal = 16777619;
      uint hval = 2166136261;

      if (Key == null)
        return hval;

      for (int i = 0; i < Key.Length; i++)
      {
        uint chr = Key[i];
        // uint multiplication wraps silently in C#'s default unchecked context, which the FNV
        // arithmetic relies on.
        hval = (hval ^ (chr & 0xFF)) * fnv32PrimeVal;
        hval = (hval ^ (chr >> 8)) * fnv32PrimeVal;
      }

      return hval;
    } // GetHash<string>

    /// <summary>
    /// FNV-1a over the raw bytes. A null key hashes like an empty array.
    /// </summary>
    private uint GetHash(byte[] Key)
    {
      uint fnv32PrimeVal = 16777619;
      uint hval = 2166136261;

      if (Key == null)
        return hval;

      for (int i = 0; i < Key.Length; i++)
      {
        hval = (hval ^ Key[i]) * fnv32PrimeVal;
      }

      return hval;
    } // GetHash<byte>

    /// <summary>
    /// Only reached from Insert when the free list is empty, so every non-null slot below FCount is
    /// live and belongs in a chain.
    /// </summary>
    private void Resize(int NewSize)
    {
      int OldSize = FBuckets == null ? 0 : FBuckets.Length;
      SBUtils.__Global.SetLength(ref FBuckets, NewSize);
      SBUtils.__Global.SetLength(ref FEntries, NewSize);
      // The bucket index of every entry depends on the table length, so all chains are dropped and
      // rebuilt. For example, hash 10 falls in bucket 1 of 3 but bucket 3 of 7.
      for (int i = 0; i < NewSize; i++)
        FBuckets[i] = -1;

      for (int i = OldSize; i < NewSize; i++)
        FEntries[i] = null;

      for (int i = 0; i < FCount; i++)
      {
        if (FEntries[i] != null)
        {
          int bucket = (int) (FEntries[i].HashCode % (uint) NewSize);
          // Each entry is pushed onto the head of its new chain, so order within a chain can
          // change.
          FEntries[i].Next = FBuckets[bucket];
          FBuckets[bucket] = i;
        }
      }
    } // Resize

    /// <summary>
    /// For example, 5 slots used with 2 of them removed gives a Count of 3.
    /// </summary>
    private int GetCount()
    {
      return FCount - FFreeCount;
    } // GetCount

    private int FindEntry(byte[] Key)
    {
      if (FBuckets != null && FBuckets.Length > 0)
      {
        uint hashCode = GetHash(Key);
        // Walks the chain from the bucket's head until -1 or an empty slot. The stored hash is
        // compared first, so the full key comparison runs only when the hashes match.
        for (int i = FBuckets[hashCode % (uint) FBuckets.Length]; i >= 0 && FEntries[i] != null; i = FEntries[i].Next)
        {
          if (FEntries[i].HashCode == hashCode && SBUtils.__Global.CompareArrays(FEntries[i].ByteKey, Key) == 0)
            return i;
        }
      }
      return -1;
    }

    private int FindEntry(string Key)
    {
      if (FBuckets != null && FBuckets.Length > 0)
      {
        uint hashCode = GetHash(Key);
        for (int i = FBuckets[hashCode % (uint) FBuckets.Length]; i >= 0 && FEntries[i] != null; i = FEntries[i].Next)
        {
          if (FEntries[i].HashCode == hashCode && SBUtils.__Global.CompareStr(FEntries[i].StrKey, Key) == 0)
            return i;
        }
      }
      return -1;
    } // FindEntry

    /// <summary>
    /// With Add set, an existing key is left untouched and false is returned. With Add clear, the
    /// existing value is overwritten and true is returned. A new key always returns true.
    /// </summary>
    private bool Insert(byte[] Key, object Value, bool Add)
    {
      // Allocates the first table lazily, so a dictionary built with capacity 0 costs nothing
      // until it is used.
      if (((FBuckets == null) ? 0 : FBuckets.Length) == 0)
        Initialize(0);

      uint hashCode = GetHash(Key);
      int targetBucket = (int) (hashCode % (uint) ((FBuckets == null) ? 0 : FBuckets.Length));
      for (int i = FBuckets[targetBucket]; i >= 0 && FEntries[i] != null; i = FEntries[i].Next)
      {
        if (FEntries[i].HashCode == hashCode && SBUtils.__Global.CompareArrays(FEntries[i].ByteKey, Key) == 0)
        {
          if (!Add)
          {
            FEntries[i].Value = Value;
            FVersion++;
          }
          return !Add;
        }
      }

      int index;

      // A freed slot is reused before the table grows: the slot is taken from the head of the free
      // list and the list advances to that slot's Next.
      if (FFreeCount > 0)
      {
        index = FFreeList;
        FFreeList = FEntries[index].Next;
        FFreeCount--;
      }
      else
      {
        // All slots have been used: grow the table, then recompute the target bucket, because the
        // modulus has changed.
        if (FCount == ((FEntries == null) ? 0 : FEntries.Length))
        {
          Resize(ExpandPrime(FCount));
          targetBucket = (int) (hashCode % (uint) ((FEntries == null) ? 0 : FEntries.Length));
        }
        index = FCount;
        FCount++;
      }

      // Slots reused from the free list keep their entry object; only fresh slots and slots
      // cleared by Clear need a new one.
      if (FEntries[index] == null)
        FEntries[index] = new TElDictionaryEntry();

      FEntries[index].HashCode = hashCode;
      FEntries[index].Next = FBuckets[targetBucket];
      // An empty StrKey marks this as a byte-keyed entry; Remove(object) relies on this to pick
      // which Remove to call.
      FEntries[index].StrKey = String.Empty;
      FEntries[index].ByteKey = SBUtils.__Global.CloneArray(Key);
      FEntries[index].Value = Value;
      FBuckets[targetBucket] = index;
      FVersion++;
      return true;
    } // Insert<byte>

    /// <summary>
    /// Same steps as the byte-array Insert, matching keys with CompareStr instead of CompareArrays.
    /// </summary>
    private bool Insert(string Key, object Value, bool Add)
    {
      if (((FBuckets == null) ? 0 : FBuckets.Length) == 0)
        Initialize(0);

      uint hashCode = GetHash(Key);
      int targetBucket = (int) (hashCode % (uint) ((FBuckets == null) ? 0 : FBuckets.Length));
      for (int i = FBuckets[targetBucket]; i >= 0 && FEntries[i] != null; i = FEntries[i].Next)
      {
        if (FEntries[i].HashCode == hashCode && SBUtils.__Global.CompareStr(FEntries[i].StrKey, Key) == 0)
        {
          if (!Add)
          {
            FEntries[i].Value = Value;
            FVersion++;
          }
          return !Add;
        }
      }

      int index;

      if (FFreeCount > 0)
      {
        index = FFreeList;
        FFreeList = FEntries[index].Next;
        FFreeCount--;
      }
      else
      {
        if (FCount == ((FEntries == null) ? 0 : FEntries.Length))
        {
          Resize(ExpandPrime(FCount));
          targetBucket = (int) (hashCode % (uint) ((FEntries == null) ? 0 : FEntries.Length));
        }
        index = FCount;
        FCount++;
      }

      if (FEntries[index] == null)
        FEntries[index] = new TElDictionaryEntry();

      FEntries[index].HashCode = hashCode;
      FEntries[index].Next = FBuckets[targetBucket];
      FEntries[index].StrKey = Key;
      // String entries also keep a byte form of the key from StrToUTF8, which GetByteKeys returns.
      FEntries[index].ByteKey = SBStrUtils.__Global.StrToUTF8(Key);
      FEntries[index].Value = Value;
      FBuckets[targetBucket] = index;
      FVersion++;
      return true;
    } // Insert<string>

    /// <summary>
    /// A missing key and a stored null both return null; TryGetValue tells the two apart.
    /// </summary>
    public object GetItem(byte[] Key)
    {
      int index = FindEntry(Key);
      if (index >= 0)
        return FEntries[index].Value;
      else
        return null;
    } // getItem<byte>

    public object GetItem(string Key)
    {
      int index = FindEntry(Key);
      if (index >= 0)
        return FEntries[index].Value;
      else
        return null;
    } // GetItem<string>

    /// <summary>
    /// Adds the key or overwrites its value; the result of Insert is discarded.
    /// </summary>
    public void SetItem(byte[] Key, object Value)
    {
      Insert(Key, Value, false);
    }

    public void SetItem(string Key, object Value)
    {
      Insert(Key, Value, false);
    }

    /// <summary>
    /// Maps a position among live entries to a slot. Every freed slot passed (HashCode 0 and Value
    /// null) bumps the target k by one. With slots [A, freed, B] and Index 1: i=0 gives A; i=1
    /// gives the freed slot, so k becomes 2; i=2 gives B and the loop ends, returning B.
    /// </summary>
    private TElDictionaryEntry GetEntries(int Index)
    {
      if (Index < 0 || Index > Count)
        return null;

      int i = 0, k = Index;
      TElDictionaryEntry Result = null;

      while (i < FCount && i <= k)
      {
        Result = FEntries[i];
        if (Result.HashCode == 0 && Result.Value == null)
          k++;

        i++;
      }
      return Result;
    }

    private object GetValues(int Index)
    {
      TElDictionaryEntry entry = GetEntries(Index);
      if (entry != null)
        return entry.Value;
      else
        return null;
    }

    /// <summary>
    /// Byte-keyed entries return their empty StrKey; an index that finds no entry returns "".
    /// </summary>
    private string GetStringKeys(int Index)
    {
      TElDictionaryEntry entry = GetEntries(Index);
      if (entry != null)
        return entry.StrKey;
      else
        return "";
    }

    private byte[] GetByteKeys(int Index)
    {
      TElDictionaryEntry entry = GetEntries(Index);
      if (entry != null)
        return entry.ByteKey;
      else
        return SBUtils.__Global.EmptyArray();
    }

    public TElDictionary() : this(0)
    {
    }

    /// <summary>
    /// A negative capacity throws. Capacity 0 leaves both arrays empty and defers allocation to the
    /// first Insert.
    /// </summary>
    public TElDictionary(int Capacity)
    {
      if (Capacity < 0)
        throw new EElDictionaryError("Invalid parameter");

      FVersion = 0;
      FCount = 0;
      FFreeCount = 0;
      FEntries = __Global.EmptyDictionaryEntriesArray();
      if (Capacity > 0)
        Initialize(Capacity);
      else
      {
        SBUtils.__Global.SetLength(ref FBuckets, 0);
        SBUtils.__Global.SetLength(ref FEntries, 0);
      }
    } // Create

    /// <summary>
    /// Every non-null slot below FCount is reported to OnDeleteValue and freed. Freed slots are
    /// included, and their Value was set to null by Remove.
    /// </summary>
    public override void Destroy()
    {
      for (int i = 0; i < FCount; i++)
      {
        if (FEntries[i] != null)
        {
          if (FOnDeleteValue != null)
            FOnDeleteValue(this, FEntries[i].Value);

          FEntries[i].Free();
        }
      }

      SBUtils.__Global.SetLength(ref FBuckets, 0);
      SBUtils.__Global.SetLength(ref FEntries, 0);
      FCount = 0;
      base.Destroy();
    } // Destroy

    /// <summary>
    /// Frees and nulls every slot without raising OnDeleteValue. The bucket array keeps its length,
    /// so the capacity is retained. Nothing happens when no slot was ever used.
    /// </summary>
    public void Clear()
    {
      if (FCount > 0)
      {
        for (int i = 0; i < ((FBuckets == null) ? 0 : FBuckets.Length); i++)
          FBuckets[i] = -1;

        for (int i = 0; i < FCount; i++)
        {
          if (FEntries[i] != null)
          {
            FEntries[i].Free();
            FEntries[i] = null;
          }
        }
        FFreeList = -1;
        FCount = 0;
        FFreeCount = 0;
        FVersion++;
      }
    } // Clear

    /// <summary>
    /// Returns false and keeps the old value when the key already exists.
    /// </summary>
    public bool Add(string Key, object Value)
    {
      return Insert(Key, Value, true);
    }

    public bool Add(byte[] Key, object Value)
    {
      return Insert(Key, Value, true);
    }

    public bool ContainsKey(string Key)
    {
      return FindEntry(Key) >= 0;
    }

    public bool ContainsKey(byte[] Key)
    {
      return FindEntry(Key) >= 0;
    }

    /// <summary>
    /// Linear scan using object ==, which compares references. Two separately boxed 5s do not
    /// match.
    /// </summary>
    public bool ContainsValue(object Value)
    {
      for (int i = 0; i < FCount; i++)
      {
        if (FEntries[i] != null && FEntries[i].Value == Value)
          return true;
      } 
      return false;
    }

    /// <summary>
    /// Unlinks the entry from its chain, resets it and pushes its slot onto the free list. FCount
    /// does not change, so the slot stays below the high-water mark.
    /// </summary>
    public bool Remove(string Key)
    {
      if (FBuckets != null && FBuckets.Length > 0)
      {
        uint hashCode = GetHash(Key);
        int bucket = (int) (hashCode % (uint)((FBuckets == null) ? 0 : FBuckets.Length));
        int i = FBuckets[bucket];
        int last = -1;
        while (i >= 0 && FEntries[i] != null)
        {
          if (FEntries[i].HashCode == hashCode && SBUtils.__Global.CompareStr(Key, FEntries[i].StrKey) == 0)
          {
            // The match is the chain's head, so the bucket must point past it; otherwise its
            // predecessor is relinked.
            if (last < 0)
            {
              FBuckets[bucket] = FEntries[i].Next;
            }
            else
            {
              FEntries[last].Next = FEntries[i].Next;
            }
            FEntries[i].HashCode = 0;
            // Next now links the slot into the free list rather than a bucket chain.
            FEntries[i].Next = FFreeList;
            FEntries[i].StrKey = String.Empty;
            FEntries[i].ByteKey = SBUtils.__Global.EmptyArray();
            // The handler runs before Value is cleared, so it receives the value being removed.
            if (FOnDeleteValue != null)
              FOnDeleteValue(this, FEntries[i].Value);
            FEntries[i].Value = null;
            FFreeList = i;
            FFreeCount++;
            FVersion++;
            return true;
          }
          last = i;
          i = FEntries[i].Next;
        }
      }
      return false;
    }

    /// <summary>
    /// Same steps as the string Remove, matching keys with CompareArrays.
    /// </summary>
    public bool Remove(byte[] Key)
    {
      if (FBuckets != null && FBuckets.Length > 0)
      {
        uint hashCode = GetHash(Key);
        int bucket = (int) (hashCode % (uint)((FBuckets == null) ? 0 : FBuckets.Length));
        int i = FBuckets[bucket];
        int last = -1;
        while (i >= 0 && FEntries[i] != null)
        {
          if (FEntries[i].HashCode == hashCode && SBUtils.__Global.CompareArrays(Key, FEntries[i].ByteKey) == 0)
          {
            if (last < 0)
            {
              FBuckets[bucket] = FEntries[i].Next;
            }
            else
            {
              FEntries[last].Next = FEntries[i].Next;
            }
            FEntries[i].HashCode = 0;
            FEntries[i].Next = FFreeList;
            FEntries[i].StrKey = String.Empty;
            FEntries[i].ByteKey = SBUtils.__Global.EmptyArray();
            if (FOnDeleteValue != null)
              FOnDeleteValue(this, FEntries[i].Value);
            FEntries[i].Value = null;
            FFreeList = i;
            FFreeCount++;
            FVersion++;
            return true;
          }
          last = i;
          i = FEntries[i].Next;
        }
      }
      return false;
    }

    /// <summary>
    /// Removes only the first slot, in slot order, whose value is the same reference, doing so
    /// through that entry's key. An empty StrKey sends the removal down the byte-array path.
    /// </summary>
    public bool Remove(object Value)
    {
      bool Result = false;
      for (int i = 0; i < FCount; i++)
      {
        if (FEntries[i] != null && FEntries[i].Value == Value)
        {
          if (FEntries[i].StrKey != null && FEntries[i].StrKey.Length > 0)
            Result = Remove(FEntries[i].StrKey);
          else
            Result = Remove(FEntries[i].ByteKey);
          break;
        }
      }
      return Result;
    }

    /// <summary>
    /// On a miss Value is left as the caller passed it and false is returned.
    /// </summary>
    public bool TryGetValue(string Key, ref object Value)
    {
      int index = FindEntry(Key);
      if (index >= 0)
      {
        Value = FEntries[index].Value;
        return true;
      }
      else
      {
        return false;
      }
    }

    public bool TryGetValue(byte[] Key, ref object Value)
    {
      int index = FindEntry(Key);
      if (index >= 0)
      {
        Value = FEntries[index].Value;
        return true;
      }
      else
      {
        return false;
      }
    }
  }

  /// <summary>
  /// Exception raised by TElDictionary, for example when the constructor gets a negative capacity.
  /// Every constructor forwards its arguments unchanged to ESecureBlackboxError.
  /// </summary>
  class EElDictionaryError : ESecureBlackboxError
  {
    public EElDictionaryError(string AMessage)
      : base(AMessage)
    {
    }

    public EElDictionaryError(int AErrorCode, string AMessage)
      : base(AErrorCode, AMessage)
    {
    }

    public EElDictionaryError(int AErrorCode, int ASupplErrorCode, string AMessage)
      : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    public EElDictionaryError(int AErrorCode, string AMessage, Exception InnerException)
      : base(AErrorCode, AMessage, InnerException)
    {
    }

    public EElDictionaryError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
      : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    public EElDictionaryError(int AErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElDictionaryError(int AErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElDictionaryError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElDictionaryError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElDictionaryError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElDictionaryError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElDictionaryError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElDictionaryError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElDictionaryError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    public EElDictionaryError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElDictionaryError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElDictionaryError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElDictionaryError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElDictionaryError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
  }
}

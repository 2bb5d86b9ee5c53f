using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using SBUtils;
using SBStrUtils;

namespace SBStringList
{
	public enum TSBTokenizerMode {tAll, tNext, tRest};

	internal class EElStringListError : ESecureBlackboxError
	{
		public EElStringListError(string AMessage) : base(AMessage) {}
		public EElStringListError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		public EElStringListError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		public EElStringListError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		public EElStringListError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		public EElStringListError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElStringListError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElStringListError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElStringListError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElStringListError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElStringListError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElStringListError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElStringListError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElStringListError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		public EElStringListError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElStringListError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElStringListError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElStringListError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElStringListError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public class TElStringList : ArrayList
	{
		protected ArrayList fObjects;
		protected bool fCaseSensitive;
		protected bool fUnicode;
		protected TNotifyEvent fOnChange;
		protected bool fChanged;
		protected int FUpdating;
		protected char FDelimiter;
		protected char FQuoteChar;
		protected bool fSorted;

		protected int DoCompare(object obj1, object obj2, IComparer comparer)
		{
			int res;

			if (comparer != null)
			{
				res = comparer.Compare(obj1, obj2);
			}
			else
			{
				res = string.Compare(obj1 as string, obj2 as string, !fCaseSensitive);
			}

			return res;
		}

		/// <summary>
		/// In-place quicksort over the inclusive range L..R. Each swap of strings is mirrored in
		/// fObjects, so every attached object stays at the same index as its string. The loop
		/// recurses on the left part and iterates on the right to limit stack depth.
		/// </summary>
		protected void QuickSort(int L, int R, IComparer comparer)
		{
			TElStringList self = this;

			int I;
			do 
			{
				I = L;
				int J = R;
				// The pivot value is copied out before any swap, so moving elements around cannot
				// change it during partitioning.
				int P = (L + R) >> 1;
				object obj = base[P];
				do
				{
					while (self.DoCompare(base[I], obj, comparer) < 0)
						I ++;

					while (self.DoCompare(base[J], obj, comparer) > 0)
						J --;

					if (I <= J)
					{
						if (I != J)
						{
							object tmp = base[I];
							base[I] = base[J];
							base[J] = tmp;
							tmp = fObjects[I];
							fObjects[I] = fObjects[J];
							fObjects[J] = tmp;
						}
						I ++;
						J --;
					}
				}
				while (!(I > J));

				if (L < J)
					self.QuickSort(L, J, comparer);
				L = I;
			}
			while (I < R);
		}

		/// <summary>
		/// While an update is open, a change is only recorded; EndUpdate fires the event once the
		/// outermost level closes.
		/// </summary>
		protected virtual void TriggerChange()
		{
			if (FUpdating > 0)
				fChanged = true;
			else if (fOnChange != null)
				fOnChange(this);
		}

		public event TNotifyEvent OnChange
		{
			add	{fOnChange = (TNotifyEvent)Delegate.Combine(fOnChange, value);}
			remove {fOnChange = (TNotifyEvent)Delegate.Remove(fOnChange, value);}
		}

		[System.Runtime.CompilerServices.IndexerName("Strings")]
		public string this[int index]
		{
			get
			{
				TElStringList self = this;
				return self.GetString(index);
			}
			set
			{
				TElStringList self = this;
				self.SetString(index, value);
			}
		}

		/// <summary>
		/// Every line gets a newline appended, including the last one, so the text read back ends
		/// with a line break.
		/// </summary>
		protected string GetText()
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < this.Count; i++)
			{
				sb.AppendLine(base[i] as string);
			}

			return sb.ToString();
		}

		public string Text
		{
			get
			{
				TElStringList self = this;
				return self.GetText();
			}
			set
			{
				TElStringList self = this;
				self.SetText(value);
			}
		}

		/// <summary>
		/// Lines end at "\r\n", a lone '\r' or a lone '\n'; "\r\n" counts as a single break. Text
		/// after the last break becomes its own line, but a trailing break does not add an empty
		/// line. For example, "a\r\nb\n" gives ["a","b"].
		/// </summary>
		protected void SetText(string Value)
		{
			TElStringList self = this;
			self.BeginUpdate();
			try
			{
				Clear();
				if (!SBStrUtils.__Global.StringIsEmpty(Value))
				{
					int start = 0,
						end = start;

					while (start < Value.Length)
					{
						char nc = Value[start];
						if ((nc == '\r') || (nc == '\n'))
						{
							string s = SBStrUtils.__Global.StringSubstring(Value, end, start - end);

							self.Add(s);
							SBUtils.__Global.ReleaseString(ref s);

							start ++;
							if ((nc == '\r') && (start < Value.Length) && (Value[start] == '\n'))
								start ++;

							end = start;
						}
						else
							start ++;
					}
					if (start > end)
					{
						string s = SBStrUtils.__Global.StringSubstring(Value, end, start - end);
						self.Add(s);
						SBUtils.__Global.ReleaseString(ref s);
					}
				}
				self.TriggerChange();
			}
			finally
			{
				self.EndUpdate();
			}
		}

        protected bool GetCaseSensitive()
        {
            return fCaseSensitive;
        }

		protected void SetCaseSensitive(bool Value)
		{
			fCaseSensitive = Value;
		}

		public bool CaseSensitive
		{
			get
			{
				TElStringList self = this;
				return self.GetCaseSensitive();
			}
			set
			{
				TElStringList self = this;
				self.SetCaseSensitive(value);
			}
		}

		protected bool GetSorted()
		{
			return fSorted;
		}

		/// <summary>
		/// Turning Sorted on sorts the existing contents first. Turning it off leaves the current
		/// order as it is.
		/// </summary>
		protected void SetSorted(bool bSorted)
		{
			if (fSorted != bSorted)
			{
				if (bSorted && this.Count > 0)
				{
					this.Sort();
				}

				fSorted = bSorted;
			}
		}

		protected string GetString(int index)
		{
			return base[index] as string;
		}

		protected void SetString(int index, string Value)
		{
			base[index] = Value;
			this.TriggerChange();
		}

		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public object GetObject(int index)
		{
			return fObjects[index];
		}

		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public void SetObject(int index, object Value)
		{
			fObjects[index] = Value;
		}

		public object get_Objects(int index)
		{
			TElStringList self = this;
			return self.GetObject(index);
		}

		public void set_Objects(int index, object value)
		{
			TElStringList self = this;
			self.SetObject(index, value);
		}

		public bool Sorted
		{
			get
			{
				TElStringList self = this;
				return self.GetSorted();
			}
			set
			{
				TElStringList self = this;
				self.SetSorted(value);
			}
		}

		public TElStringList()
		{
			fObjects = new ArrayList();
		}

		public TElStringList(string Source) : this()
		{
			TElStringList self = this;
			self.Text = Source;
		}

		/// <summary>
		/// Only the strings are copied, through Text; the attached objects are lost and the list is
		/// cleared before the copy.
		/// </summary>
		public void Assign(TElStringList Source)
		{
			TElStringList self = this;
			if (Source != null)
				self.Text = Source.Text;
			else
				self.Text = "";
		}

		/// <summary>
		/// Entries are appended to what is already in the list, not swapped in. Sorted is switched
		/// off while copying so that entries keep the source order; the source's settings,
		/// including Sorted, are then copied over.
		/// </summary>
		public void AssignDeep(TElStringList Source)
		{
			TElStringList self = this;
			if (Source != null)
			{
				fSorted = false;
				for (int i = 0; i < Source.Count; i ++)
				{
					self.AddObject(Source[i], Source.get_Objects(i));
				}
			}
			else
				self.Text = "";

			if (Source != null)
			{
				fCaseSensitive = Source.fCaseSensitive;
				fUnicode = Source.fUnicode;
				FDelimiter = Source.FDelimiter;
				FQuoteChar = Source.FQuoteChar;
				fSorted = Source.fSorted;
			}
		}

		public void BeginUpdate()
		{
			FUpdating ++;
		}

		/// <summary>
		/// The flag is cleared before TriggerChange runs, so the notification fires once and is not
		/// deferred again. Calls must be balanced with BeginUpdate.
		/// </summary>
		public void EndUpdate()
		{
			FUpdating --;
			if (FUpdating == 0 && fChanged) 
			{
				fChanged = false;
				TriggerChange();
			}
		}

		public int Add(string value)
		{
			TElStringList self = this;
			return self.AddObject(value, null);
		}

		public int Add(byte[] Value)
		{
			TElStringList self = this;
			return self.Add(SBUtils.__Global.StringOfBytes(Value));
		}

		public int Add(string name, string value)
		{
			TElStringList self = this;
			return self.AddObject(name + "=" + value, null);
		}

		/// <summary>
		/// On a sorted list the new entry goes at Find's insertion point, so duplicates land before
		/// any equal entries that are already there. The string and its object are always inserted
		/// at the same index.
		/// </summary>
		public int AddObject(string Value, object obj)
		{
			TElStringList self = this;
			self.BeginUpdate();
			int res;
			try
			{
				int insertPos = 0;
				if (!self.Sorted)
				{
					insertPos = this.Count;
				}
				else
				{
					self.Find(Value, ref insertPos);
				}

				base.Insert(insertPos, Value);
				fObjects.Insert(insertPos, obj);

				res = insertPos;

				self.TriggerChange();
			}
			finally
			{
				self.EndUpdate();
			}

			return res;
		}

		public override void Clear()
		{
			base.Clear();
			fObjects.Clear();
			TriggerChange();
		}

		/// <summary>
		/// The copy is built through AssignDeep, so it gets its own string and object lists.
		/// The attached objects themselves are still shared.
		/// </summary>
		public override object Clone()
		{
			TElStringList result = new TElStringList();
			result.AssignDeep(this);
			return result;
		}

		public virtual bool ContainsObject(object item)
		{
			return fObjects.Contains(item);
		}

		public virtual void Exchange(int index1, int index2)
		{
			object tmp = base[index1];
			base[index1] = base[index2];
			base[index2] = tmp;
			tmp = fObjects[index1];
			fObjects[index1] = fObjects[index2];
			fObjects[index2] = tmp;

			TriggerChange();
		}

		/// <summary>
		/// On an unsorted list this is a linear IndexOf. On a sorted list it is a binary search
		/// that keeps going left after a match, so Index ends at the first equal entry. When
		/// nothing matches, Index is where S would be inserted to keep the order, for example 1 for
		/// "b" in ["a","c"].
		/// </summary>
		public virtual bool Find(string S, ref int Index)
		{
			TElStringList self = this;
			bool result;
			if (!self.Sorted)
			{
				Index = self.IndexOf(S);
				result = Index >= 0;
				return result;
			}

			result = false;
			int L = 0;
			int R = this.Count - 1;

			while (L <= R)
			{
				int P = (L + R) >> 1;
				int res = string.Compare(self[P], S, !fCaseSensitive);
				if (res < 0)
					L = P + 1;
				else
				{
					R = P - 1;
					if (res == 0)
					{
						result = true;
						L = P;
					}
				}
			}
			Index = L;
			return result;
		}

		public virtual ArrayList GetObjectsRange(int index, int Count)
		{
			return fObjects.GetRange(index, Count);
		}

		public int IndexOf(string Value)
		{
			TElStringList self = this;
			int res = 0;
			if (self.Sorted)
			{
				if (!self.Find(Value, ref res))
				{
					res = -1;
				}
			}
			else
			{
				res = self.IndexOf(Value, 0, this.Count);
			}
			return res;
		}

		public int IndexOf(string Value, int StartIndex)
		{
			TElStringList self = this;
			return self.IndexOf(Value, StartIndex, this.Count - StartIndex);
		}

		/// <summary>
		/// Without case sensitivity, both sides are lowercased with the invariant culture, which
		/// can give different results from the culture-aware string.Compare used when sorting.
		/// </summary>
		public int IndexOf(string Value, int StartIndex, int Count)
		{
			TElStringList self = this;
			if (fCaseSensitive)
			{
				for (int i = StartIndex; i <= StartIndex + Count - 1; i++)
				{
					if (self[i].Equals(Value))
						return i;
				}
				return -1;
			}

			string cmpVal = Value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			for (int i = StartIndex; i <= StartIndex + Count - 1; i++)
			{
				if (self[i].ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals(cmpVal))
					return i;
			}
			return -1;
		}

		public int IndexOfObject(object obj)
		{
			return fObjects.IndexOf(obj);
		}

		public int IndexOfObject(object obj, int StartIndex)
		{
			return fObjects.IndexOf(obj, StartIndex);
		}

		public int IndexOfObject(object obj, int StartIndex, int Count)
		{
			return fObjects.IndexOf(obj, StartIndex, Count);
		}

		/// <summary>
		/// Only entries containing '=' count as name=value pairs. The name is the text before the
		/// first '='.
		/// </summary>
		public int IndexOfName(string name) 
		{
			TElStringList self = this;
			string sName = SBStrUtils.__Global.StringToLower(name);

			for (int i = 0; i < this.Count; i ++)
			{
				string s = self[i];
				int p = SBStrUtils.__Global.StringIndexOf(s, '=');
				if (p >= 0)
				{
					if (!self.CaseSensitive? SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringSubstring(s, 0, p - 0)) == sName :
								SBStrUtils.__Global.StringSubstring(s, 0, p - 0) == name)
						return i;
				}
			}

			return -1;
		}

		public string Name(int Index)
		{
			TElStringList self = this;
			string s = self[Index];
			int p = SBStrUtils.__Global.StringIndexOf(s, '=');
			if (p < 0)
				return "";
			else
				return SBStrUtils.__Global.StringSubstring(s, 0, p - 0);
		}

		public string Value(int Index)
		{
			TElStringList self = this;
			string s = self[Index];
			int p = SBStrUtils.__Global.StringIndexOf(s, '=');
			if (p < 0)
				return "";
			else
				return SBStrUtils.__Global.StringSubstring(s, p + 1);
		}

		public string Value(string Name)
		{
			TElStringList self = this;
			int i = self.IndexOfName(Name);
			if (i == -1)
				return "";

			string s = self[i];
			int p = SBStrUtils.__Global.StringIndexOf(s, '=');
			if (p < 0)
				return "";
			else
				return SBStrUtils.__Global.StringSubstring(s, p + 1);
		}

		/// <summary>
		/// An empty value removes an existing entry, and no new entry is added for an empty value.
		/// </summary>
		public void SetValue(string Name, string Value)
		{
			TElStringList self = this;
			int i = self.IndexOfName(Name);
			if (i < 0)
			{
				if (!SBStrUtils.__Global.StringIsEmpty(Value))
					self.Add(Name, Value);
			}
			else if (SBStrUtils.__Global.StringIsEmpty(Value))
				this.RemoveAt(i);
			else
				self.SetString(i, Name + "=" + Value);
		}

		/// <summary>
		/// Each inserted string gets a null object, so the two lists keep the same length.
		/// </summary>
		public override void InsertRange(int Index, ICollection C)
		{
			TElStringList self = this;
			if (self.Sorted)
				throw new EElStringListError("Insertion not allowed on sorted list. Use Add instead.");

			base.InsertRange(Index, C);
			for (int i = 0; i < C.Count; i ++)
				fObjects.Insert(Index + i, null);

			TriggerChange();
		}

		public int LastIndexOf(string Value)
		{
			TElStringList self = this;
			return self.LastIndexOf(Value, 0, this.Count);
		}

		public int LastIndexOf(string Value, int StartIndex)
		{
			TElStringList self = this;
			return self.LastIndexOf(Value, StartIndex, this.Count - StartIndex);
		}

		public int LastIndexOf(string Value, int StartIndex, int Count)
		{
			TElStringList self = this;
			if (fCaseSensitive)
			{
				for (int i = StartIndex + Count - 1; i >= StartIndex; i--)
				{
					if (self[i].Equals(Value))
						return i;
				}
				return -1;
			}

			string cmpVal = Value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			for (int i = StartIndex + Count - 1; i >= StartIndex; i--)
			{
				if (self[i].ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals(cmpVal))
					return i;
			}
			return -1;
		}

		public int LastIndexOfObject(object obj)
		{
			return fObjects.LastIndexOf(obj);
		}

		public int LastIndexOfObject(object obj, int StartIndex)
		{
			return fObjects.LastIndexOf(obj, StartIndex);
		}

		public int LastIndexOfObject(object obj, int StartIndex, int Count)
		{
			return fObjects.LastIndexOf(obj, StartIndex, Count);
		}

		/// <summary>
		/// Reads everything from the current position to the end, decodes it and replaces the
		/// contents through Text.
		/// </summary>
		public void LoadFromStream(System.IO.Stream Stream, Encoding Encoding)
		{
			byte[] s = null;
			SBUtils.__Global.SetLength(ref s, (int)(Stream.Length - Stream.Position));
			Stream.Read(s, 0, (int)(Stream.Length - Stream.Position));
			TElStringList self = this;
			self.Text = Encoding.GetString(s, 0, s == null ? 0 : s.Length);
			SBUtils.__Global.ReleaseArray(ref s);
		}

		public void SaveToStream(System.IO.Stream Stream, Encoding Encoding)
		{
			TElStringList self = this;

			byte[] s = Encoding.GetBytes(self.Text);

			try
			{
				Stream.Write(s, 0, s == null ? 0 : s.Length);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref s);
			}
		}

		public virtual void Remove(string s)
		{
			TElStringList self = this;
			int pos = self.IndexOf(s);
			this.RemoveAt(pos);
		}

		/// <summary>
		/// An index of -1 is ignored, so Remove does nothing when the string is not found.
		/// </summary>
		public override void RemoveAt(int Index)
		{
			if (Index != -1) 
			{
				base.RemoveAt(Index);
				fObjects.RemoveAt(Index);
				TriggerChange();
			}
		}

		public override void RemoveRange(int Index, int Count)
		{
			base.RemoveRange(Index, Count);
			fObjects.RemoveRange(Index, Count);
			TriggerChange();
		}

		public override void Reverse()
		{
			base.Reverse();
			fObjects.Reverse();
			TriggerChange();
		}

		public override void Reverse(int Index, int Count)
		{
			base.Reverse(Index, Count);
			fObjects.Reverse(Index, Count);
			TriggerChange();
		}

		public override void Sort()
		{
			Sort(0, this.Count, null);
		}

		public override void Sort(IComparer Comparer)
		{
			Sort(0, this.Count, Comparer);
		}

		/// <summary>
		/// The range is clamped to the end of the list, so a Count that runs past the end sorts up
		/// to the last item.
		/// </summary>
		public override void Sort(int Index, int Count, IComparer Comparer)
		{
			TElStringList self = this;
			if (Count > 0)
			{
				if (Index + Count < this.Count)
					self.QuickSort(Index, Index + Count - 1, Comparer);
				else
					self.QuickSort(Index, this.Count - 1, Comparer);
				TriggerChange();
			}
		}

		public int Insert(int Index, string value)
		{
			TElStringList self = this;
			if (self.Sorted)
				throw new EElStringListError("Insertion not allowed on sorted list. Use Add instead.");

			base.Insert(Index, value);
			fObjects.Insert(Index, null);
			int res = Index;
			TriggerChange();
			return res;
		}

		public int InsertObject(int Index, string value, object obj)
		{
			TElStringList self = this;
			if (self.Sorted)
				throw new EElStringListError("Insertion not allowed on sorted list. Use Add instead.");

			base.Insert(Index, value);
			fObjects.Insert(Index, obj);
			int res = Index;
			TriggerChange();
			return res;
		}
	}

	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	public class TElStringTokenizer
	{
		protected int FPosition;
		protected bool FInQuote;
		protected bool FReturnEmptyTokens;
		protected string FDelimiters;
		protected char FEscapeChar;
		protected char FOpeningQuote;
		protected char FClosingQuote;
		protected string FSourceString;
		protected bool FTrimQuotes;
		protected bool FTrimSpaces;

		public TElStringTokenizer()
		{
			FDelimiters = "";
			FSourceString = "";
		}

		public TElStringTokenizer(string Source) : this()
		{
			FSourceString = Source;
		}

		/// <summary>
		/// Core scanner behind GetAll, GetNext and GetRest. It resumes at FPosition and appends
		/// tokens to ResultList; it returns true only if at least one token was added.
		/// </summary>
		protected bool DoGetNext(TSBTokenizerMode Mode, TElStringList ResultList)
		{
			TElStringTokenizer self = this;

			char[] tmp = null;
			bool result = false;
			FInQuote = false;
			int arraySize = 0;
			SBUtils.__Global.SetLength(ref tmp, arraySize);
			// A position past the last character means the source is used up; an empty or null
			// source returns false at once and adds nothing.
			if (FPosition > (FSourceString == null ? 0 : FSourceString.Length) - 1)
				return result;
			if (Mode == TSBTokenizerMode.tRest)
			{
				for (int i = FPosition; i <= (FSourceString == null ? 0 : FSourceString.Length) - 1; i ++)
				{
					arraySize ++;
					SBUtils.__Global.SetLength(ref tmp, arraySize);
					tmp[arraySize - 1] = FSourceString[i];
				}
				StringBuilder sb = new StringBuilder(arraySize);
				for (int i = 0; i <= arraySize - 1; i ++)
				{
					sb.Append(tmp[i]);
				}
				string s = sb.ToString();
				ResultList.Add(s);

				this.FPosition = (FSourceString == null ? 0 : FSourceString.Length) - 1 + 1;

				result = true;
				// Hands the tail over in one piece: quote, escape and delimiter handling do not
				// apply, and the position moves to the end so the next call returns false.
				return result;
			}

			while (true)
			{
				bool Delim = false;

				// Running off the end of the source counts as a delimiter, so the last token is
				// flushed without a trailing delimiter. An open quote that is never closed also
				// ends here.
				if (FPosition > (FSourceString == null ? 0 : FSourceString.Length) - 1)
				{
					Delim = true;
				}
				else
				{
					// Delimiters inside a quoted run are kept as ordinary characters. For example,
					// with ',' and '"' as delimiter and quote, a,"b,c",d gives three tokens.
					if (!FInQuote)
					{
						for (int i = 0; i <= (FDelimiters == null ? 0 : FDelimiters.Length) - 1; i ++)
						{
							if (FSourceString[FPosition] == FDelimiters[i])
							{
								Delim = true;
								break;
							}
						}
					}
				}

				if (Delim)
				{
					StringBuilder sb = new StringBuilder(arraySize);
					for (int i = 0; i <= arraySize - 1; i ++)
						sb.Append(tmp[i]);

					string s = sb.ToString();
					// Trimming is done only on non-empty text; spaces are trimmed before the
					// quotes, so a token like ' "x" ' loses its spaces and then its quotes.
					if (s != "")
					{
						if (self.TrimSpaces)
							s = SBStrUtils.__Global.StringTrim(s);

						if (self.TrimQuotes && (s == null ? 0 : s.Length) >= 1)
						{
							// The closing quote is cut only when at least two characters are left,
							// so a lone quote character is never removed twice. The opening quote
							// is checked on what remains.
							if ((s == null ? 0 : s.Length) >= 2)
							{
								if (s[(s == null ? 0 : s.Length) - 1] == FClosingQuote)
									s = SBStrUtils.__Global.StringSubstring(s, 0, (s == null ? 0 : s.Length) - 1);
							}

							if (s[0] == FOpeningQuote)
								s = SBStrUtils.__Global.StringSubstring(s, 1, (s == null ? 0 : s.Length) - 1);
						}
					}

					arraySize = 0;
					SBUtils.__Global.SetLength(ref tmp, arraySize);

					FPosition ++;
					// With ReturnEmptyTokens off, empty tokens (two delimiters in a row, or a
					// token trimmed to nothing) are dropped and, in tNext mode, the scan goes on
					// to the next real token.
					if (self.ReturnEmptyTokens || s != "")
					{
						ResultList.Add(s);
						result = true;
						if (Mode == TSBTokenizerMode.tNext)
							break;
					}
					// A delimiter at the very end ends the scan here, so no trailing empty token
					// is produced after it.
					if (FPosition > (FSourceString == null ? 0 : FSourceString.Length) - 1)
						break;
				}
				else
				{
					if (FInQuote)
					{
						// An escape character followed by the closing quote skips over that quote,
						// so the quote does not end the run and only the quote itself lands in the
						// token; the escape character is dropped. An escape before any other
						// character is kept.
						if (FSourceString[FPosition] == FEscapeChar)
						{
							if (FPosition + 1 <= (FSourceString == null ? 0 : FSourceString.Length) - 1 && FSourceString[FPosition + 1] == FClosingQuote)
								FPosition ++;
						}
						else if (FSourceString[FPosition] == FClosingQuote)
							FInQuote = false;
					}
					else if (FSourceString[FPosition] == FOpeningQuote && FClosingQuote != '\0' && FOpeningQuote != '\0')
						FInQuote = true;

					arraySize ++;
					SBUtils.__Global.SetLength(ref tmp, arraySize);
					tmp[arraySize - 1] = FSourceString[FPosition];
					FPosition ++;
				}
			}

			return result;
		}

		public TElStringList GetAll()
		{
			TElStringTokenizer self = this;
			TElStringList ResultList = new TElStringList();
			self.DoGetNext(TSBTokenizerMode.tAll, ResultList);
			return ResultList;
		}

		public void GetAll(TElStringList ResultList)
		{
			TElStringTokenizer self = this;
			self.DoGetNext(TSBTokenizerMode.tAll, ResultList);
		}

		public bool GetNext(ref string Value)
		{
			TElStringTokenizer self = this;
			TElStringList resultList = new TElStringList();
			bool result;
			try
			{
				result = self.DoGetNext(TSBTokenizerMode.tNext, resultList);
				if (result)
					Value = resultList[0];
			}
			finally
			{
				object __tmpresultList = resultList; SBUtils.__Global.FreeAndNil(ref __tmpresultList); resultList = (TElStringList)__tmpresultList;
			}
			return result;
		}

		public bool GetRest(ref string Value)
		{
			TElStringTokenizer self = this;
			TElStringList resultList = new TElStringList();
			bool result;
			try
			{
				result = self.DoGetNext(TSBTokenizerMode.tRest, resultList);
				if (result)
					Value = resultList[0];
			}
			finally
			{
				object __tmpresultList = resultList; SBUtils.__Global.FreeAndNil(ref __tmpresultList); resultList = (TElStringList)__tmpresultList;
			}
			return result;
		}

		public void Reset()
		{
			FPosition = 0;
			FInQuote = false;
		}

		protected void SetClosingQuote(char Value)
		{
			TElStringTokenizer self = this;
			FClosingQuote = Value;
			self.Reset();
		}

		public char ClosingQuote
		{
			get
			{
				return FClosingQuote;
			}
			set
			{
				TElStringTokenizer self = this;
				self.SetClosingQuote(value);
			}
		}

		protected void SetReturnEmptyTokens(bool Value)
		{
			TElStringTokenizer self = this;
			FReturnEmptyTokens = Value;
			self.Reset();
		}

		public bool ReturnEmptyTokens
		{
			get
			{
				return FReturnEmptyTokens;
			}
			set
			{
				TElStringTokenizer self = this;
				self.SetReturnEmptyTokens(value);
			}
		}

		protected void SetDelimiters(string Value)
		{
			TElStringTokenizer self = this;
			FDelimiters = Value;
			self.Reset();
		}

		public string Delimiters
		{
			get
			{
				return FDelimiters;
			}
			set
			{
				TElStringTokenizer self = this;
				self.SetDelimiters(value);
			}
		}

		protected void SetEscapeChar(char Value)
		{
			TElStringTokenizer self = this;
			FEscapeChar = Value;
			self.Reset();
		}

		public char EscapeChar
		{
			get
			{
				return FEscapeChar;
			}
			set
			{
				TElStringTokenizer self = this;
				self.SetEscapeChar(value);
			}
		}

		protected void SetOpeningQuote(char Value)
		{
			TElStringTokenizer self = this;
			FOpeningQuote = Value;
			self.Reset();
		}

		public char OpeningQuote
		{
			get
			{
				return FOpeningQuote;
			}
			set
			{
				TElStringTokenizer self = this;
				self.SetOpeningQuote(value);
			}
		}

		/// <summary>
		/// Every setter resets the position and quote state, so changing a setting partway through
		/// starts the scan over from the beginning.
		/// </summary>
		protected void SetSourceString(string Value)
		{
			TElStringTokenizer self = this;
			FSourceString = Value;
			self.Reset();
		}

		public string SourceString
		{
			get
			{
				return FSourceString;
			}
			set
			{
				TElStringTokenizer self = this;
				self.SetSourceString(value);
			}
		}

		protected void SetTrimQuotes(bool Value)
		{
			TElStringTokenizer self = this;
			FTrimQuotes = Value;
			self.Reset();
		}

		public bool TrimQuotes
		{
			get
			{
				return FTrimQuotes;
			}
			set
			{
				TElStringTokenizer self = this;
				self.SetTrimQuotes(value);
			}
		}

		protected void SetTrimSpaces(bool Value)
		{
			TElStringTokenizer self = this;
			FTrimSpaces = Value;
			self.Reset();
		}

		public bool TrimSpaces
		{
			get
			{
				return FTrimSpaces;
			}
			set
			{
				TElStringTokenizer self = this;
				self.SetTrimSpaces(value);
			}
		}
	}
}

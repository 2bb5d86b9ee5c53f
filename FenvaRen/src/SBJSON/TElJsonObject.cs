/*
 * Holds a JSON object as an ordered list of names, with each name's entity attached as that list
 * item's object. Read consumes name/value pairs from the shared cursor and creates a child array,
 * object or value from the value's first character. Write walks the list in order and recurses
 * into each child. Typed getters and setters find entries by name through FValues.IndexOf; when
 * the name is missing or the stored kind does not match, they either throw or fall back to a
 * default. Assign, Clone, Append and SetText fill the list from other objects.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBStringList;

namespace SBJSON
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElJsonObject : TElJsonEntity
	{
		/// <summary>
		/// Names in list order, each carrying its TElJsonEntity as the item's object; insertion
		/// order is kept unless Sorted is switched on through SortValues.
		/// </summary>
		protected internal SBStringList.TElStringList FValues;
		protected internal int GetCount()
		{
			return FValues.Count;
		}

		protected internal bool GetSortValues()
		{
			return FValues.Sorted;
		}

		protected internal void SetSortValues(bool Value)
		{
			this.FValues.Sorted = Value;
		}

		protected internal override void Read(string Text, ref int Index, int LastIndex)
		{
			// When SkipWhitespaces reports false, Read returns without consuming anything or
			// changing the object.
			if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
			{
				return;
			}

			if (Text[Index] != '{')
			{
				throw new EElJsonError(string.Format("\"{0}\" expected but \"{1}\" found at position {2}", '{', Text[Index], Index));
			}

			Index++;
			if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
			{
				throw new EElJsonError("Invalid JSON object format at position {0}");
			}
			// "{}" and "{ }" end here with no entries and the cursor just past the brace.
			if (Text[Index] == '}')
			{
				Index++;
				return;
			}

			while (true)
			{
				// We're extracting a quoted value name, so it can contain whitespaces, commas etc.
				string Name = __Global.ExtractQuotedString(Text, ref Index, LastIndex);
				// A missing or empty name such as "":1 is rejected, so every stored entry has a
				// non-empty name.
				if (Name == null || (Name.Length == 0))
				{
					throw new EElJsonError("Empty value name not allowed");
				}

				if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
				{
					throw new EElJsonError("Invalid JSON object format at position {0}");
				}

				if (Text[Index] != ':')
				{
					throw new EElJsonError(string.Format("\"{0}\" expected but \"{1}\" found at position {2}",
						':', Text[Index], Index));
				}
				Index = Index + 1;

				if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
				{
					throw new EElJsonError("Invalid JSON object format at position {0}");
				}

				// allocate value
				TElJsonEntity Value;
				// The value's first character decides its kind; strings, numbers, literals and
				// anything else go to TElJsonValue, whose Read does the validation.
				switch (Text[Index])
				{
					case '[':
						Value = new TElJsonArray();
						break;
					case '{':
						Value = new TElJsonObject();
						break;
					default: // Value, might throw an exception in case of invalid format
						Value = new TElJsonValue();
						break;
				}

				// The child is added only after it parsed successfully; on failure it is freed
				// here and the exception propagates, while entries added earlier stay in FValues.
				try
				{
					Value.Read(Text, ref Index, LastIndex);
					FValues.AddObject(Name, Value);
				}
				catch (System.Exception)
				{
					object tempObj = Value;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					Value = (TElJsonEntity)tempObj;
					throw;
				}

				if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
				{
					throw new EElJsonError("Invalid JSON object format at position {0}");
				}

				// After each value only a comma, which must be followed by another pair, or a
				// closing brace is accepted; e.g. {"a":1 "b":2} fails at the quote before b.
				switch (Text[Index])
				{
					case ',':
						Index = Index + 1;
						if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
						{
							throw new EElJsonError("Invalid JSON object format at position {0}");
						}
						break;
					case '}':
						Index = Index + 1;
						return;
					default:
						throw new EElJsonError(string.Format("\"{0}\" expected but \"{1}\" found at position {2}",
							",}", Text[Index], Index));
				}
				// still loop
			}
		}

		/// <summary>
		/// Wrapped layout for {"a":{}} with IndentChar ' ', CharsPerIndentLevel 2 and IndentLevel
		/// 0: "{" and CRLF, then two spaces, "a": and CRLF, then the child at level 2 as four
		/// spaces, "{", CRLF, four spaces and "}", then CRLF and the final "}".
		/// </summary>
		protected internal override string Write(bool WrapLines, char IndentChar, byte CharsPerIndentLevel, ushort IndentLevel)
		{
			string Indent = null;
			string Result;
			if (WrapLines)
			{
				Indent = __Global.StringOfChar(IndentChar, IndentLevel * CharsPerIndentLevel);
				Result = Indent + "{" + "\r\n";
				// Member lines are indented one level deeper than the braces.
				Indent = Indent + __Global.StringOfChar(IndentChar, CharsPerIndentLevel);
			}
			else
			{
				Result = "{";
			}

			int LastIndex = this.FValues.Count - 1;
			int ForVar0 = LastIndex;
			for (int i = 0; i <= ForVar0; i++)
			{
				TElJsonEntity Item = this.FValues.get_Objects(i) as TElJsonEntity;
				if (WrapLines)
				{
					Result = Result + Indent + __Global.QuoteString(FValues[i]) + ":";
					// Objects and arrays start on their own line because their Write emits its own
					// leading indent; simple values follow the colon after one space.
					if (!(Item is TElJsonValue))
					{
						Result = Result + "\r\n";
					}
					else
					{
						Result = Result + " ";
					}
					// Children get IndentLevel + 2, so a nested container's braces sit one level
					// deeper than its member name.
					Result = Result + Item.Write(true, IndentChar, CharsPerIndentLevel, (ushort)(IndentLevel + 2));
					// Each member line ends with CRLF, preceded by a comma on all but the last, so
					// the closing brace starts its own line.
					if (i < LastIndex)
					{
						Result = Result + "," + "\r\n";
					}
					else
					{
						Result = Result + "\r\n";
					}
				}
				else
				{
					// Compact form joins members with commas and adds no spaces or line breaks.
					Result = Result + __Global.QuoteString(FValues[i]) + ":" + Item.Write(false, '\0', (byte)0, (ushort)0);
					if (i < LastIndex)
					{
						Result = Result + ",";
					}
				}
			}

			if (WrapLines)
			{
				// The closing brace uses the object's own indent, recomputed because Indent now
				// holds the deeper member indent.
				Result = Result + __Global.StringOfChar(IndentChar, IndentLevel * CharsPerIndentLevel) + "}";
			}
			else
			{
				Result = Result + "}";
			}

			return Result;
		}

		public TElJsonObject() : base()
		{
			this.FValues = new SBStringList.TElStringList();
			// Entries keep insertion order unless SortValues is set later.
			this.FValues.Sorted = false;
		}

		/// <summary>
		/// Copies Original through Assign into the freshly created empty list.
		/// </summary>
		public TElJsonObject(TElJsonObject Original) : this()
		{
			Assign(Original);
		}

		/// <summary>
		/// Entries are cleared before the list itself is freed, then the base cleanup runs.
		/// </summary>
		public override void Destroy()
		{
			this.Clear();
			{
				object tempObj = this.FValues;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				this.FValues = (SBStringList.TElStringList)tempObj;
			}
			base.Destroy();
		}

		/// <summary>
		/// Only an object source is taken, and any other entity kind leaves this object unchanged;
		/// existing entries are cleared and replaced through AssignDeep of the source list.
		/// </summary>
		public override void Assign(TElJsonEntity Source)
		{
			if (Source is TElJsonObject)
			{
				Clear();
				this.FValues.AssignDeep((Source as TElJsonObject).FValues);
			}
		}

		public override TElJsonEntity Clone()
		{
			return new TElJsonObject(this);
		}

		/// <summary>
		/// Merges every entry of Source, with no filter.
		/// </summary>
		public void Append(TElJsonObject Source)
		{
			AppendWithFilter(Source, null);
		}

		/// <summary>
		/// Copies entries of Source as clones, so Source keeps its own entities, and a non-null
		/// Filter limits the copy to names it contains. A name already present is deleted and
		/// re-inserted at the same index, so it keeps its position but takes Source's value: {a, b}
		/// merged with {b, c} gives {a, b from Source, c}, with new names added at the end.
		/// </summary>
		public void AppendWithFilter(TElJsonObject Source, SBStringList.TElStringList Filter)
		{
			int LastIndex = Source.FValues.Count - 1;
			int ForVar0 = LastIndex;
			for (int i = 0; i <= ForVar0; i++)
			{
				if (Filter != null && Filter.IndexOf((Source.FValues[i])) < 0)
				{
					continue;
				}

				int OriginalIndex = this.FValues.IndexOf(((string)(Source.FValues[i])));
				if (OriginalIndex >= 0)
				{
					Delete(OriginalIndex);
				}

				if (OriginalIndex >= 0)
				{
					this.FValues.InsertObject(OriginalIndex, ((string)(Source.FValues[i])),
						((TElJsonEntity)(Source.FValues.get_Objects(i))).Clone());
				}
				else
				{
					this.FValues.AddObject(((string)(Source.FValues[i])), ((TElJsonEntity)(Source.FValues.get_Objects(i))).Clone());
				}
			}
		}

		public void Clear()
		{
			this.FValues.Clear();
		}

		public void Delete(int Index)
		{
			// Throws EElJsonError rather than the list's own error when Index is outside 0 to
			// Count - 1.
			if (Index < 0 || Index >= this.FValues.Count)
			{
				throw new EElJsonError(string.Format("Value index out of bounds: {0}", Index));
			}
			this.FValues.RemoveAt(Index);
		}

		/// <summary>
		/// Unlike Remove, a missing name is ignored.
		/// </summary>
		public void DeleteValue(string Name)
		{
			int OriginalIndex = IndexOf(Name);
			if (OriginalIndex >= 0)
			{
				Delete(OriginalIndex);
			}
		}

		/// <summary>
		/// Throws when the name is missing (through GetValue) or holds anything but an array.
		/// </summary>
		public TElJsonArray GetArray(string Name)
		{
			TElJsonEntity Value = GetValue(Name);
			if (!(Value is TElJsonArray))
			{
				throw new EElJsonError("Not expected type of the value");
			}
			return Value as TElJsonArray;
		}

		/// <summary>
		/// Returns null both for a missing name and for another kind, so null does not tell the two
		/// apart; empty names are not rejected here.
		/// </summary>
		public TElJsonArray GetArrayIfExists(string Name)
		{
			TElJsonArray Result = null;
			int Index = this.FValues.IndexOf(Name);
			if (Index >= 0)
			{
				object vl = this.FValues.get_Objects(Index);
				if (vl is TElJsonArray)
				{
					Result = vl as TElJsonArray;
				}
			}
			return Result;
		}

		/// <summary>
		/// Strict getter: empty names, missing names and container entries all throw, and the
		/// conversion to bool is left to TElJsonValue.AsBoolean.
		/// </summary>
		public bool GetBooleanValue(string Name)
		{
			if (SBStrUtils.__Global.StringIsEmpty(Name))
			{
				throw new EElJsonError("Empty value name not allowed");
			}

			TElJsonEntity Value = GetValue(Name);
			if (!(Value is TElJsonValue))
			{
				throw new EElJsonError("Not expected type of the value");
			}

			return (Value as TElJsonValue).AsBoolean;
		}

		public bool GetBooleanValue(string Name, bool Default)
		{
			if (SBStrUtils.__Global.StringIsEmpty(Name))
			{
				throw new EElJsonError("Empty value name not allowed");
			}

			TElJsonEntity Value = GetValueIfExists(Name);
			bool Result;
			// Missing names and object or array entries fall back to Default.
			if (Value == null || !(Value is TElJsonValue))
			{
				Result = Default;
			}
			else if ((Value as TElJsonValue).IsBoolean)
			{
				// A stored boolean is read directly from FBoolean, skipping the conversion.
				Result = (Value as TElJsonValue).FBoolean;
			}
			else
			{
				try
				{
					Result = (Value as TElJsonValue).AsBoolean;
				}
				catch (System.Exception E)
				{
					// A failed conversion yields Default unless DefaultExceptionHandler returns
					// true, in which case the original exception is rethrown.
					if (SBUtils.__Global.DefaultExceptionHandler(E))
					{
						throw;
					}
					Result = Default;
				}
			}

			return Result;
		}

		/// <summary>
		/// Same checks as GetBooleanValue(Name), converting through AsNumber.
		/// </summary>
		public double GetDoubleValue(string Name)
		{
			if (SBStrUtils.__Global.StringIsEmpty(Name))
			{
				throw new EElJsonError("Empty value name not allowed");
			}

			TElJsonEntity Value = GetValue(Name);
			if (!(Value is TElJsonValue))
			{
				throw new EElJsonError("Not expected type of the value");
			}

			return (Value as TElJsonValue).AsNumber;
		}

		public double GetDoubleValue(string Name, double Default)
		{
			if (SBStrUtils.__Global.StringIsEmpty(Name))
			{
				throw new EElJsonError("Empty value name not allowed");
			}

			TElJsonEntity Value = GetValueIfExists(Name);
			double Result;
			if (Value == null || !(Value is TElJsonValue))
			{
				Result = Default;
			}
			else if ((Value as TElJsonValue).IsNumber)
			{
				Result = (Value as TElJsonValue).AsNumber;
			}
			else
			{
				try
				{
					Result = (Value as TElJsonValue).AsNumber;
				}
				catch (System.Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
					{
						throw;
					}
					Result = Default;
				}
			}

			return Result;
		}

		public long GetIntegerValue(string Name)
		{
			if (SBStrUtils.__Global.StringIsEmpty(Name))
			{
				throw new EElJsonError("Empty value name not allowed");
			}

			TElJsonEntity Value = GetValue(Name);
			if (!(Value is TElJsonValue))
			{
				throw new EElJsonError("Not expected type of the value");
			}

			return (Value as TElJsonValue).AsInteger;
		}

		/// <summary>
		/// Same fallback rules as GetDoubleValue, converting through AsInteger.
		/// </summary>
		public long GetIntegerValue(string Name, long Default)
		{
			if (SBStrUtils.__Global.StringIsEmpty(Name))
			{
				throw new EElJsonError("Empty value name not allowed");
			}

			TElJsonEntity Value = GetValueIfExists(Name);
			long Result;
			if (Value == null || !(Value is TElJsonValue))
			{
				Result = Default;
			}
			else if ((Value as TElJsonValue).IsNumber)
			{
				Result = (Value as TElJsonValue).AsInteger;
			}
			else
			{
				try
				{
					Result = (Value as TElJsonValue).AsInteger;
				}
				catch (System.Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
					{
						throw;
					}
					Result = Default;
				}
			}

			return Result;
		}

		public TElJsonObject GetObject(string Name)
		{
			TElJsonEntity Value = GetValue(Name);
			if (!(Value is TElJsonObject))
			{
				throw new EElJsonError("Not expected type of the value");
			}
			return Value as TElJsonObject;
		}

		public TElJsonObject GetObjectIfExists(string Name)
		{
			// Unlike GetArrayIfExists, an empty name is rejected before the lookup.
			if (SBStrUtils.__Global.StringIsEmpty(Name))
			{
				throw new EElJsonError("Empty value name not allowed");
			}

			TElJsonObject Result = null;
			int Index = this.FValues.IndexOf(Name);
			if (Index >= 0)
			{
				object vl = this.FValues.get_Objects(Index);
				if (vl is TElJsonObject)
				{
					Result = vl as TElJsonObject;
				}
			}
			return Result;
		}

		/// <summary>
		/// Reads the entry as an integer Unix time and converts it with UnixTimeToDateTime.
		/// </summary>
		public DateTime GetNumericDateValue(string Name)
		{
			return SBUtils.__Global.UnixTimeToDateTime(GetIntegerValue(Name));
		}

		public DateTime GetNumericDateValue(string Name, DateTime Default)
		{
			// Default goes through DateTimeToUnixTime and back, so a missing entry returns Default
			// after the same integer conversion a stored value gets.
			return SBUtils.__Global.UnixTimeToDateTime(GetIntegerValue(Name, SBUtils.__Global.DateTimeToUnixTime(Default)));
		}

		public string GetStringValue(string Name)
		{
			if (SBStrUtils.__Global.StringIsEmpty(Name))
			{
				throw new EElJsonError("Empty value name not allowed");
			}

			TElJsonEntity Value = GetValue(Name);
			if (!(Value is TElJsonValue))
			{
				throw new EElJsonError("Not expected type of the value");
			}

			return (Value as TElJsonValue).AsString;
		}

		/// <summary>
		/// No empty-name check here; a JSON null is treated like a missing entry and returns
		/// Default.
		/// </summary>
		public string GetStringValue(string Name, string Default)
		{
			TElJsonEntity Value = GetValueIfExists(Name);
			string Result;
			if (Value == null || !(Value is TElJsonValue))
			{
				Result = Default;
			}
			else if ((Value as TElJsonValue).IsNull)
			{
				Result = Default;
			}
			else
			{
				Result = (Value as TElJsonValue).AsString;
			}
			return Result;
		}

		/// <summary>
		/// Returns null for an absent name instead of throwing.
		/// </summary>
		public TElJsonEntity GetValueIfExists(string Name)
		{
			int Index = this.FValues.IndexOf(Name);
			TElJsonEntity Result;
			if (Index >= 0)
			{
				Result = this.FValues.get_Objects(Index) as TElJsonEntity;
			}
			else
			{
				Result = null;
			}

			return Result;
		}

		public int IndexOf(string Name)
		{
			return FValues.IndexOf(Name);
		}

		/// <summary>
		/// False when the name is missing or holds an object or array.
		/// </summary>
		public bool IsNullValue(string Name)
		{
			TElJsonEntity Value = GetValueIfExists(Name);
			return Value is TElJsonValue && (Value as TElJsonValue).IsNull;
		}

		/// <summary>
		/// Returns the index the entry held before removal; a missing name throws.
		/// </summary>
		public int Remove(string Name)
		{
			int Result = FValues.IndexOf(Name);
			if (Result < 0)
			{
				throw new EElJsonError(string.Format("Name \"{0}\" was not found", Name));
			}

			this.FValues.RemoveAt(Result);
			return Result;
		}

		public string NameAtIndex(int Index)
		{
			if (Index < 0 || Index >= this.FValues.Count)
			{
				throw new EElJsonError(string.Format("Value index out of bounds: {0}", Index));
			}

			return FValues[Index];
		}

		public TElJsonEntity ValueAtIndex(int Index)
		{
			if (Index < 0 || Index >= FValues.Count)
			{
				throw new EElJsonError(string.Format("Value index out of bounds: {0}", Index));
			}
			return this.FValues.get_Objects(Index) as TElJsonEntity;
		}

		public bool ValueExists(string Name)
		{
			return FValues.IndexOf(Name) >= 0;
		}

		/// <summary>
		/// A missing name gets a new TElJsonArray constructed from Value, so Value itself is not
		/// stored; an existing array is overwritten through Assign, and any other kind throws.
		/// </summary>
		public void SetArray(string Name, TElJsonArray Value)
		{
			TElJsonEntity Item = GetValueIfExists(Name);
			if (Item == null)
			{
				TElJsonArray Val = new TElJsonArray(Value);
				this.FValues.AddObject(Name, Val);
			}
			else if (Item is TElJsonArray)
			{
				(Item as TElJsonArray).Assign(Value);
			}
			else
			{
				throw new EElJsonError("Not expected type of the value");
			}
		}

		/// <summary>
		/// Same rules, with the array filled from the string list by its constructor or by
		/// AssignStringList.
		/// </summary>
		public void SetArray(string Name, SBStringList.TElStringList Value)
		{
			TElJsonEntity Item = GetValueIfExists(Name);
			if (Item == null)
			{
				TElJsonArray Val = new TElJsonArray(Value);
				this.FValues.AddObject(Name, Val);
			}
			else if (Item is TElJsonArray)
			{
				(Item as TElJsonArray).AssignStringList(Value);
			}
			else
			{
				throw new EElJsonError("Not expected type of the value");
			}
		}

		/// <summary>
		/// A missing name gets a new value appended at the end; an existing simple value is
		/// overwritten in place through AsBoolean and keeps its position, while an object or array
		/// under the name throws.
		/// </summary>
		public void SetBooleanValue(string Name, bool Value)
		{
			TElJsonEntity Item = GetValueIfExists(Name);
			if (Item == null)
			{
				Item = new TElJsonValue(Value);
				this.FValues.AddObject(Name, Item);
			}
			else if (Item is TElJsonValue)
			{
				(Item as TElJsonValue).AsBoolean = Value;
			}
			else
			{
				throw new EElJsonError("Not expected type of the value");
			}
		}

		/// <summary>
		/// Same add-or-overwrite rules as SetBooleanValue.
		/// </summary>
		public void SetDoubleValue(string Name, double Value)
		{
			TElJsonEntity Item = GetValueIfExists(Name);
			if (Item == null)
			{
				Item = new TElJsonValue(Value);
				this.FValues.AddObject(Name, Item);
			}
			else if (Item is TElJsonValue)
			{
				(Item as TElJsonValue).AsNumber = Value;
			}
			else
			{
				throw new EElJsonError("Not expected type of the value");
			}
		}

		/// <summary>
		/// Unlike the other setters, an object or array under this name is replaced in its slot by
		/// a fresh TElJsonValue instead of throwing, and the entry is then marked null.
		/// </summary>
		public void SetNullValue(string Name)
		{
			int Index = this.FValues.IndexOf(Name);
			TElJsonEntity Item;
			if (Index >= 0)
			{
				Item = this.FValues.get_Objects(Index) as TElJsonEntity;
				if (!(Item is TElJsonValue))
				{
					Item = new TElJsonValue();
					this.FValues.set_Objects(Index, Item);
				}
			}
			else
			{
				Item = new TElJsonValue();
				this.FValues.AddObject(Name, Item);
			}

			(Item as TElJsonValue).IsNull = true;
		}

		/// <summary>
		/// Same add-or-overwrite rules as SetBooleanValue.
		/// </summary>
		public void SetIntegerValue(string Name, long Value)
		{
			TElJsonEntity Item = GetValueIfExists(Name);
			if (Item == null)
			{
				Item = new TElJsonValue(Value);
				this.FValues.AddObject(Name, Item);
			}
			else if (Item is TElJsonValue)
			{
				(Item as TElJsonValue).AsInteger = Value;
			}
			else
			{
				throw new EElJsonError("Not expected type of the value");
			}
		}

		/// <summary>
		/// Stores the date as Unix time through SetIntegerValue, the form GetNumericDateValue reads
		/// back.
		/// </summary>
		public void SetNumericDateValue(string Name, DateTime Value)
		{
			SetIntegerValue(Name, SBUtils.__Global.DateTimeToUnixTime(Value));
		}

		/// <summary>
		/// Same rules as SetArray: a new object built from Value through the copy constructor, or
		/// Assign into an existing object.
		/// </summary>
		public void SetObject(string Name, TElJsonObject Value)
		{
			TElJsonEntity Item = GetValueIfExists(Name);
			if (Item == null)
			{
				TElJsonObject Val = new TElJsonObject(Value);
				this.FValues.AddObject(Name, Val);
			}
			else if (Item is TElJsonObject)
			{
				(Item as TElJsonObject).Assign(Value);
			}
			else
			{
				throw new EElJsonError("Not expected type of the value");
			}
		}

		/// <summary>
		/// Same add-or-overwrite rules as SetBooleanValue.
		/// </summary>
		public void SetStringValue(string Name, string Value)
		{
			TElJsonEntity Item = GetValueIfExists(Name);
			if (Item == null)
			{
				Item = new TElJsonValue(Value);
				this.FValues.AddObject(Name, Item);
			}
			else if (Item is TElJsonValue)
			{
				(Item as TElJsonValue).AsString = Value;
			}
			else
			{
				throw new EElJsonError("Not expected type of the value");
			}
		}

		/// <summary>
		/// Compact text, the same as Text.
		/// </summary>
		public override string ToString()
		{
			return Write();
		}

		/// <summary>
		/// Throws EElJsonError for a missing name; the returned entity is the stored instance, so
		/// changes to it change this object.
		/// </summary>
		public TElJsonEntity GetValue(string Name)
		{
			int Index = this.FValues.IndexOf(Name);
			if (Index < 0)
			{
				throw new EElJsonError(string.Format("Name \"{0}\" was not found", Name));
			}
			return FValues.get_Objects(Index) as TElJsonEntity;
		}

		/// <summary>
		/// Unlike the typed setters, the given entity itself is stored rather than a copy, and it
		/// replaces whatever entity the name held, whatever its kind.
		/// </summary>
		public void SetValue(string Name, TElJsonEntity AValue)
		{
			if (Name == null || Name.Length == 0)
			{
				throw new EElJsonError("Empty value name not allowed");
			}
			if (AValue == null)
			{
				throw new EElJsonError("Nil values not allowed");
			}
			int Index = FValues.IndexOf(Name);
			if (Index < 0)
			{
				FValues.AddObject(Name, AValue);
			}
			else
			{
				this.FValues.set_Objects(Index, AValue);
			}
		}

		public string GetText()
		{
			return Write();
		}

		/// <summary>
		/// Parses Value as a full document and copies it into this object through Assign; a
		/// document whose root is an array is rejected, and the parsed tree is freed afterwards in
		/// both cases.
		/// </summary>
		public void SetText(string Value)
		{
			TElJsonEntity Items = TElJsonEntity.Read(Value);
			try
			{
				if (Items is TElJsonObject)
				{
					Assign(Items as TElJsonObject);
				}
				else
				{
					throw new EElJsonError("Not expected type of the value");
				}
			}
			finally
			{
				object tempObj = Items;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				Items = (TElJsonEntity)tempObj;
			}
		}

		public int Count
		{
			get
			{
				return GetCount();
			}
		}

		public bool SortValues
		{
			get
			{
				return GetSortValues();
			}
			set
			{
				SetSortValues(value);
			}
		}

		public string Text
		{
			get
			{
				return GetText();
			}
			set
			{
				SetText(value);
			}
		}

		/// <summary>
		/// Reading a missing name throws through GetValue; assigning stores the entity itself
		/// through SetValue.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Value")]
		public TElJsonEntity this[string Name]
		{
			get
			{
				return GetValue(Name);
			}
			set
			{
				SetValue(Name, value);
			}
		}
	}
}

/*
 * Models JSON scalars and arrays for a reader and writer built on TElJsonEntity. TElJsonValue
 * holds one scalar whose FType chooses whether FBoolean, FNumber or the text in FValue is read,
 * and its setters keep FValue as the text form that Write emits. TElJsonArray keeps its elements
 * in a plain FItems array that is reallocated on each Append, Insert, Delete or Length change. Its
 * typed getters and setters cast the entry to TElJsonValue and then go through that value's
 * properties. Read in both types advances a shared Index through Text up to LastIndex, so nested
 * elements are read one after another on a single cursor, and failures raise EElJsonError.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBStringList;

namespace SBJSON
{
	/// <summary>
	/// Raised by parsing and by array access; every constructor passes its arguments to
	/// ESecureBlackboxError unchanged, so message formatting follows that base class.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElJsonError : ESecureBlackboxError
	{
		
		public EElJsonError(String AMessage) : base(AMessage)
		{
		}
		
		public EElJsonError(Int32 AErrorCode, String AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		public EElJsonError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElJsonError(Int32 AErrorCode, String AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElJsonError(Int32 AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElJsonError(Int32 AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElJsonError(Int32 AErrorCode, String AMessageFormat, Int32 Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElJsonError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElJsonError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElJsonError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElJsonError(Int32 AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElJsonError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElJsonError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElJsonError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElJsonError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElJsonError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElJsonError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElJsonError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElJsonError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElJsonValue : TElJsonEntity
	{
		/// <summary>
		/// Meaningful only while FType is jsonBoolean; SetAsString and SetIsNull leave it
		/// untouched, so it can hold an older value under another type.
		/// </summary>
		protected internal Boolean FBoolean;
		
		/// <summary>
		/// Meaningful only while FType is jsonNumber; Read fills it directly through
		/// TryStrToNumber.
		/// </summary>
		protected internal Double FNumber;
		
		/// <summary>
		/// Tag that decides how the getters read the value and whether Write quotes FValue.
		/// </summary>
		protected internal TSBJsonType FType;
		
		/// <summary>
		/// Text form kept in step by every setter: true or false, null, NumberToStr output, the raw
		/// number token from Read, or the unquoted string.
		/// </summary>
		protected internal String FValue;
		
		/// <summary>
		/// A real boolean returns FBoolean; any other type is accepted only when its text is
		/// exactly true or false. So the string "true" yields true, while the number 1 (text "1")
		/// or a null raises InvalidCastException rather than EElJsonError.
		/// </summary>
		protected internal Boolean GetAsBoolean()
		{
			Boolean result;
            if (FType == TSBJsonType.jsonBoolean)
			{
				result = FBoolean;
			}
			else if (FValue == "false")
			{
				result = false;
			}
			else if (FValue == "true")
			{
				result = true;
			}
			else
			{
				throw new System.InvalidCastException(String.Format("Invalid boolean value [{0}]", FValue));
			}
			return result;
		}
		
		/// <summary>
		/// Goes through AsNumber and Convert.ToInt64, which rounds to the nearest integer with ties
		/// to even: 2.5 becomes 2, 3.5 becomes 4, and values outside the Int64 range raise
		/// OverflowException.
		/// </summary>
		protected internal System.Int64 GetAsInteger()
		{
			return Convert.ToInt64(this.AsNumber);
		}
		
		/// <summary>
		/// Numbers return the stored double; every other type has its FValue text parsed by
		/// StrToNumber, so a string "42" reads as 42.
		/// </summary>
		protected internal Double GetAsNumber()
		{
			Double result;
			if (FType == TSBJsonType.jsonNumber)
			{
				result = FNumber;
			}
			else
			{
				result = __Global.StrToNumber(FValue);
			}
			return result;
		}
		
		protected internal Boolean GetIsBoolean()
		{
			return FType == TSBJsonType.jsonBoolean;
		}
		
		protected internal Boolean GetIsNull()
		{
			return FType == TSBJsonType.jsonNull;
		}
		
		protected internal Boolean GetIsNumber()
		{
			return FType == TSBJsonType.jsonNumber;
		}
		
		protected internal Boolean GetIsString()
		{
			return FType == TSBJsonType.jsonString;
		}
		
		/// <summary>
		/// Treats the integer as Unix time, so the rounding done by GetAsInteger applies to a
		/// fractional number before the conversion.
		/// </summary>
		protected internal System.DateTime GetAsNumericDate()
		{
			return SBUtils.__Global.UnixTimeToDateTime(this.AsInteger);
		}
		
		/// <summary>
		/// Sets the text alongside the flag so Write and ToString can emit the literal without
		/// looking at FBoolean.
		/// </summary>
		protected internal void SetAsBoolean(Boolean AValue)
		{
			FType = TSBJsonType.jsonBoolean;
			FBoolean = AValue;
			if (FBoolean)
			{
				FValue = "true";
			}
			else
			{
				FValue = "false";
			}
		}
		
		/// <summary>
		/// Stores the integer as a double through AsNumber, so the value becomes a jsonNumber and
		/// integers beyond 2^53 in magnitude can lose precision.
		/// </summary>
		protected internal void SetAsInteger(System.Int64 AValue)
		{
			this.AsNumber = AValue;
		}
		
		/// <summary>
		/// True makes a JSON null; false does not restore any earlier value but turns the entry
		/// into an empty string.
		/// </summary>
		protected internal void SetIsNull(Boolean AValue)
		{
			if (AValue)
			{
				FType = TSBJsonType.jsonNull;
				FValue = "null";
			}
			else
			{
				FType = TSBJsonType.jsonString;
				FValue = SBStrUtils.__Global.EmptyString;
			}
		}
		
		/// <summary>
		/// The text comes from NumberToStr rather than from any parsed input, so a number read as
		/// 1.50 and then reassigned is written in NumberToStr's form.
		/// </summary>
		protected internal void SetAsNumber(Double AValue)
		{
			FType = TSBJsonType.jsonNumber;
			FNumber = AValue;
			FValue = __Global.NumberToStr(AValue);
		}
		
		/// <summary>
		/// The path goes from DateTime to a Unix time integer to a double, so the stored value is a
		/// jsonNumber.
		/// </summary>
		protected internal void SetAsNumericDate(System.DateTime AValue)
		{
			this.SetAsInteger(SBUtils.__Global.DateTimeToUnixTime(AValue));
		}
		
		/// <summary>
		/// Only the tag and the text change; FBoolean and FNumber keep whatever they held.
		/// </summary>
		protected internal void SetAsString(String AValue)
		{
			FType = TSBJsonType.jsonString;
			FValue = AValue;
		}
		
		/// <summary>
		/// Parses one scalar starting at the first non-whitespace character at or after Index and
		/// leaves Index at its end. The leading character picks the branch, so only a quote, a
		/// minus sign or digit, or f, n or t can start a value.
		/// </summary>
		protected internal override void Read(String Text, ref Int32 Index, Int32 LastIndex)
		{
			Char TempC;
			Int32 TempIndex;
			String TempValue;
			// When SkipWhitespaces returns false no value can be read, so this raises EElJsonError
			// with the position reached.
			if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
			{
				throw new EElJsonError(String.Format("Unexpected end of quoted string at position {0}", Index));
			}
			TempC = Text[Index];
			switch (TempC)
			{
				case '"':
					// ExtractQuotedString advances Index itself through the ref parameter; FValue
					// receives the string it returns, which Write later quotes again.
					FValue = __Global.ExtractQuotedString(Text, ref Index, LastIndex);
					FType = TSBJsonType.jsonString;
					break;
				
				case '-':
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
					// Scans forward until IsEndChar accepts a character or LastIndex is passed.
					// For the text -12.5 followed by an end char at offset 5, TempIndex stops at 5
					// and the token is the five characters -12.5.
					TempIndex = Index + 1;
					while (true)
					{
						if (!((TempIndex <= LastIndex) && !(__Global.IsEndChar(Text[TempIndex]))))
							break;
						TempIndex = TempIndex + 1;
					}
					TempValue = SBStrUtils.__Global.StringSubstring(Text, Index, TempIndex - Index);
					// TryStrToNumber fills FNumber directly, and the original token stays in
					// FValue, so Write reproduces the input spelling, such as 1e3, instead of
					// NumberToStr output.
					if (!__Global.TryStrToNumber(TempValue, out FNumber))
					{
						throw new EElJsonError(String.Format("\"{0}\" is not a valid number at position {1}", TempValue, Index));
					}
					FType = TSBJsonType.jsonNumber;
					FValue = TempValue;
					// Index moves to the character that stopped the scan, not past it, so the
					// enclosing reader sees the delimiter.
					Index = TempIndex;
					break;
				
				case 'f':
				case 'n':
				case 't':
					// Same token scan as for numbers; the token must then match a literal exactly,
					// so nul, trueish or a token starting with a capital letter is rejected with
					// its position.
					TempIndex = Index + 1;
					while (true)
					{
						if (!((TempIndex <= LastIndex) && !(__Global.IsEndChar(Text[TempIndex]))))
							break;
						TempIndex = TempIndex + 1;
					}
					TempValue = SBStrUtils.__Global.StringSubstring(Text, Index, TempIndex - Index);
					if (TempValue == "null")
					{
						// Going through the properties sets FValue to the literal text as well as
						// setting the tag.
						this.IsNull = true;
					}
					else if (TempValue == "false")
					{
						this.AsBoolean = false;
					}
					else if (TempValue == "true")
					{
						this.AsBoolean = true;
					}
					else
					{
						throw new EElJsonError(String.Format("String \"{0}\" is not a valid literal name at position {1}", TempValue, Index));
					}
					// As in the number branch, Index ends on the character that stopped the scan.
					Index = TempIndex;
					break;
				
				default:
					// Covers any other start, including [ and {, which TElJsonArray.Read hands to
					// container types before it would call here.
					throw new EElJsonError(String.Format("Invalid JSON value format at position {0}", Index));
				
			}
		}
		
		/// <summary>
		/// Ignores every layout argument: strings pass through QuoteString and all other types emit
		/// FValue raw, which is why the array writer indents scalar items itself.
		/// </summary>
		protected internal override String Write(Boolean WrapLines, Char IndentChar, Byte CharsPerIndentLevel, UInt16 IndentLevel)
		{
			String result;
			if (FType == TSBJsonType.jsonString)
			{
				result = __Global.QuoteString(FValue);
			}
			else
			{
				result = FValue;
			}
			return result;
		}
		
		/// <summary>
		/// Starts as a JSON null, because the IsNull setter sets both the tag and the text.
		/// </summary>
		public TElJsonValue() : base()
		{
			FBoolean = false;
			FNumber = 0.0;
			this.IsNull = true;
		}
		
		/// <summary>
		/// Copies through Assign after the default null state is set, so a null Original leaves a
		/// null JSON value.
		/// </summary>
		public TElJsonValue(TElJsonValue Original) : this()
		{
			this.Assign(Original);
		}
		
		public TElJsonValue(Boolean Value) : this()
		{
			this.AsBoolean = Value;
		}
		
		public TElJsonValue(Double Value) : this()
		{
			this.AsNumber = Value;
		}
		
		/// <summary>
		/// The Int64 overload still stores a double, by way of AsInteger and AsNumber.
		/// </summary>
		public TElJsonValue(System.Int64 Value) : this()
		{
			this.AsInteger = Value;
		}
		
		public TElJsonValue(String Value) : this()
		{
			this.AsString = Value;
		}
		
		/// <summary>
		/// Copies all four fields from another value; a source of any other entity type, or null,
		/// leaves this value unchanged without error.
		/// </summary>
		public override void Assign(TElJsonEntity Source)
		{
			TElJsonValue TempSource;
			TempSource = Source as TElJsonValue;
			if (TempSource != null)
			{
				FBoolean = TempSource.FBoolean;
				FNumber = TempSource.FNumber;
				FType = TempSource.FType;
				FValue = TempSource.FValue;
			}
		}
		
		public override TElJsonEntity Clone()
		{
			return new TElJsonValue(this);
		}
		
		/// <summary>
		/// Returns FValue without quoting, unlike Write, so strings come back raw and a null value
		/// gives the text null.
		/// </summary>
		public override String ToString()
		{
			return FValue;
		}
		
		public Boolean AsBoolean
		{
			get
			{
				return this.GetAsBoolean();
			}
			set
			{
				this.SetAsBoolean(value);
			}
			
		}
		
		public System.Int64 AsInteger
		{
			get
			{
				return this.GetAsInteger();
			}
			set
			{
				this.SetAsInteger(value);
			}
			
		}
		
		public Double AsNumber
		{
			get
			{
				return this.GetAsNumber();
			}
			set
			{
				this.SetAsNumber(value);
			}
			
		}
		
		/// <summary>
		/// The getter returns FValue for every type, not only strings: a number gives its text and
		/// a null gives "null".
		/// </summary>
		public String AsString
		{
			get
			{
				return FValue;
			}
			set
			{
				this.SetAsString(value);
			}
			
		}

        public System.DateTime AsNumericDate
		{
			get
			{
				return this.GetAsNumericDate();
			}
			set
			{
				this.SetAsNumericDate(value);
			}
			
		}
		
		public Boolean IsBoolean
		{
			get
			{
				return this.GetIsBoolean();
			}
		}
		
		public Boolean IsNull
		{
			get
			{
				return this.GetIsNull();
			}
			set
			{
				this.SetIsNull(value);
			}
			
		}
		
		public Boolean IsNumber
		{
			get
			{
				return this.GetIsNumber();
			}
		}
		
		public Boolean IsString
		{
			get
			{
				return this.GetIsString();
			}
		}
		
		public String Value
		{
			get
			{
				return FValue;
			}
		}
		
		public TSBJsonType ValueType
		{
			get
			{
				return FType;
			}
		}
	}
	
	/// <summary>
	/// Ordered list of entities whose slots can be null after Length grows or a null is stored. The
	/// writer prints such holes as null, while the typed accessors treat them as the wrong type.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElJsonArray : TElJsonEntity
	{
		/// <summary>
		/// Never null: the constructor and Clear both install an empty array, and every resize
		/// replaces it with a new array of the exact size.
		/// </summary>
		protected internal TElJsonEntity[] FItems;
		
		/// <summary>
		/// Returns the stored reference, which can be null; an index out of range raises
		/// EElJsonError rather than IndexOutOfRangeException.
		/// </summary>
		protected internal TElJsonEntity GetItem(Int32 Index)
		{
			this.CheckIndex(Index);
            return FItems[Index];
		}

        /// <summary>
        /// Only replaces an existing slot; to add at the end, use Append or Insert with Index equal
        /// to Length.
        /// </summary>
        protected internal void SetItem(Int32 Index, TElJsonEntity Value)
        {
            this.CheckIndex(Index);
            FItems[Index] = Value;
        }

        protected internal Int32 GetLength()
        {
            return FItems.Length;
        }

        /// <summary>
        /// Growing copies the old references and leaves the new slots null, while shrinking keeps
        /// the first Value entries. For length 2 set to 4, slots 2 and 3 are null; set to 1, only
        /// slot 0 survives. A negative Value makes the allocation raise OverflowException.
        /// </summary>
        protected internal void SetLength(Int32 Value)
        {
            if (Value == FItems.Length)
                return;
            // Clear only resets FItems; the code below then builds the empty array again.
            if (Value == 0)
                this.Clear();

            TElJsonEntity[] TempItems = new TElJsonEntity[Value];
            if (Value < FItems.Length)
                Array.Copy(FItems, 0, TempItems, 0, Value);
            else
                Array.Copy(FItems, 0, TempItems, 0, FItems.Length);

            FItems = TempItems;
        }

        protected internal void CheckIndex(Int32 Index)
        {
            if (!this.IsIndexValid(Index))
                throw new EElJsonError(String.Format("Array index out of bounds: {0}", Index));
        }

        /// <summary>
        /// The valid range is 0 through Length - 1, so every index is invalid on an empty array.
        /// </summary>
        protected internal Boolean IsIndexValid(Int32 Index)
        {
            return (Index >= 0) && (Index < this.Length);
        }

        /// <summary>
        /// Reads a bracketed list starting at the next non-whitespace character and leaves Index
        /// just past the closing bracket. If only whitespace remains, it returns without reading.
        /// Nothing is cleared first, so elements are appended after any already present.
        /// </summary>
        protected internal override void Read(String Text, ref Int32 Index, Int32 LastIndex)
        {
            Char C;
            TElJsonEntity Value;
            if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
                return;
            if (Text[Index] != '[')
                throw new EElJsonError(String.Format("\"{0}\" expected but \"{1}\" found at position {2}", '[', Text[Index], Index));
            Index++;
            if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
                throw new EElJsonError("Invalid JSON object format at position {0}");
            // An empty list must close right after optional whitespace.
            if (Text[Index] == ']')
            {
                Index++;
                return;
            }
            // Each pass reads one element and then expects a comma or a closing bracket. Tracing
            // [1, 2]: the 1 is read and appended, the comma step skips the space to reach 2, the 2
            // is appended, and the closing bracket returns with Index after it.
            while (true)
            {
                C = Text[Index];
                // Dispatches on the first character: nested brackets and braces get container
                // types, and everything else is left to TElJsonValue.Read to accept or reject.
                switch (C)
                {
                    case '[':
                        Value = new TElJsonArray();
                        break;

                    case '{':
                        Value = new TElJsonObject();
                        break;
                    
                    default:
                        Value = new TElJsonValue();
                        break;
                }
                // The element is appended only after a complete read. On failure the new element
                // is passed to FreeAndNil and the exception is rethrown, while elements appended
                // earlier stay in the list.
                try
                {
                    Value.Read(Text, ref Index, LastIndex);
                    this.Append(Value);
                }
                catch (Exception)
                {
                    Object tmpObject = Value;
                    SBUtils.__Global.FreeAndNil(ref tmpObject);
                    Value = (TElJsonEntity)tmpObject;
                    throw;
                }
                if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
                    throw new EElJsonError("Invalid JSON object format at position {0}");
                C = Text[Index];
                switch (C)
                {
                    // After a comma another element must follow; with a trailing comma, as in
                    // [1,], the closing bracket reaches the default dispatch and TElJsonValue.Read
                    // rejects it.
                    case ',':
                        Index++;
                        if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
                            throw new EElJsonError("Invalid JSON object format at position {0}");
                        break;
                    
                    case ']':
                        Index++;
                        return;
                    
                    default:
                        throw new EElJsonError(String.Format("\"{0}\" expected but \"{1}\" found at position {2}", ",}", Text[Index], Index));
                }
            }
        }

        /// <summary>
        /// Builds the text by concatenation. With WrapLines, each line ends in CRLF and the
        /// indentation is IndentLevel * CharsPerIndentLevel copies of IndentChar. For [1,[2]] at
        /// level 0 with two spaces, the lines are [, two spaces then 1 and a comma, two spaces then
        /// [, four spaces then 2, two spaces then ], and a final ]. Without wrapping the result is
        /// [1,[2]] with no spaces.
        /// </summary>
        protected internal override String Write(Boolean WrapLines, Char IndentChar, Byte CharsPerIndentLevel, UInt16 IndentLevel)
        {
            String result;
            TElJsonEntity Item;
            TElJsonValue EmptyValue;
            Int32 LastIndex;

            if (WrapLines)
                result = __Global.StringOfChar(IndentChar, (Int32)(IndentLevel * CharsPerIndentLevel)) + "[" + "\r\n";
            else
                result = "[";
            // Used in place of null slots: a new TElJsonValue is a JSON null, so a hole is written
            // as null.
            EmptyValue = new TElJsonValue();
            try
            {
                LastIndex = this.Length - 1;
                for (Int32 I = 0, J_ = LastIndex; I <= J_; I++)
                {
                    Item = FItems[I];
                    if (Item == null)
                        Item = EmptyValue;
                    if (WrapLines)
                    {
                        // Scalars do not indent themselves, so their indentation is added here;
                        // nested containers receive IndentLevel + 1 and indent their own opening
                        // bracket.
                        if (Item is TElJsonValue)
                            result += __Global.StringOfChar(IndentChar, (Int32)((IndentLevel + 1) * CharsPerIndentLevel));
                        result = result + Item.Write(true, IndentChar, CharsPerIndentLevel, (UInt16)(IndentLevel + 1));
                        if (I < LastIndex)
                            result = result + "," + "\r\n";
                        else
                            result += "\r\n";
                    }
                    else
                    {
                        // Non-wrapping output passes zero layout values down, so nested containers
                        // also stay on one line.
                        result += Item.Write(false, '\x0', 0, 0);
                        if (I < LastIndex)
                            result += ",";
                    }
                }
            }
            finally
            {
                // EmptyValue is passed to FreeAndNil even when the Write of an item throws.
                Object tmpObject = EmptyValue;
                SBUtils.__Global.FreeAndNil(ref tmpObject);
                EmptyValue = (TElJsonValue)tmpObject;
            }
            // The closing bracket uses the same indentation as the opening one and follows the
            // CRLF of the last item, so a wrapped empty array is [ then CRLF then ].
            if (WrapLines)
                result = result + __Global.StringOfChar(IndentChar, (Int32)(IndentLevel * CharsPerIndentLevel)) + "]";
            else
                result += "]";
            return result;
        }

        public TElJsonArray() : base()
        {
            FItems = new TElJsonEntity[0];
        }

        public TElJsonArray(TElJsonArray Original) : this()
        {
            this.Assign(Original);
        }

        public TElJsonArray(TElStringList Values) : this()
        {
            this.AssignStringList(Values);
        }

        /// <summary>
        /// Clear only drops the references to the items before the base teardown runs.
        /// </summary>
        public override void Destroy()
        {
            this.Clear();
            base.Destroy();
        }

        /// <summary>
        /// Copies references, not items: after Assign or Clone both arrays hold the same element
        /// objects, so SetStringValue on one is visible through the other. Non-array sources,
        /// including null, change nothing.
        /// </summary>
        public override void Assign(TElJsonEntity Source)
        {
            TElJsonArray TempSource = Source as TElJsonArray;
            if (TempSource != null)
            {
                this.Clear();
                this.Length = TempSource.Length;
                // Length was just set from the source, so this copies exactly TempSource.Length
                // references into the newly sized FItems.
                Array.Copy(TempSource.FItems, 0, FItems, 0, this.Length);
            }
        }

        public override TElJsonEntity Clone()
        {
            return new TElJsonArray(this);
        }

        /// <summary>
        /// Replaces all content with one string value per list entry, in list order; an empty list
        /// leaves an empty array.
        /// </summary>
        public void AssignStringList(TElStringList Values)
        {
            Int32 LastIndex;
            TElJsonValue TempValue;

            this.Clear();
            this.Length = Values.Count;
            LastIndex = this.Length - 1;
            for (Int32 I = 0, J_ = LastIndex; I <= J_; I++)
            {
                TempValue = new TElJsonValue();
                TempValue.AsString = Values[I];
                FItems[I] = TempValue;
            }
        }

        /// <summary>
        /// Each call allocates a new array one slot longer and copies the old references, so
        /// building n items by Append copies on the order of n squared references. It returns the
        /// new item's index, which equals the old Length, and a null Value is stored as a hole.
        /// </summary>
        public Int32 Append(TElJsonEntity Value)
        {
            Int32 Index;
            TElJsonEntity[] TempItems;

            Index = FItems.Length;
            TempItems = new TElJsonEntity[Index + 1];
            Array.Copy(FItems, 0, TempItems, 0, Index);
            FItems = TempItems;
            FItems[Index] = Value;
            return Index;
        }
		
		/// <summary>
		/// Int32 binds to the Int64 constructor, so the item is stored as a number.
		/// </summary>
		public Int32 Append(Int32 Value)
		{
			TElJsonValue TempValue;
			TempValue = new TElJsonValue(Value);
			return this.Append(TempValue);
		}
		
		public Int32 Append(Double Value)
		{
			TElJsonValue TempValue;
			TempValue = new TElJsonValue(Value);
			return this.Append(TempValue);
		}
		
		public Int32 Append(Boolean Value)
		{
			TElJsonValue TempValue;
			TempValue = new TElJsonValue(Value);
			return this.Append(TempValue);
		}
		
		public Int32 Append(String Value)
		{
			TElJsonValue TempValue;
			TempValue = new TElJsonValue(Value);
			return this.Append(TempValue);
		}
		
		/// <summary>
		/// Appends a JSON null value.
		/// </summary>
		public Int32 Append()
		{
			TElJsonValue TempValue;
			TempValue = new TElJsonValue();
			TempValue.IsNull = true;
			return this.Append(TempValue);
		}
		
		/// <summary>
		/// Drops all references at once; nothing is called on the removed items.
		/// </summary>
		public void Clear()
		{
			FItems = new TElJsonEntity[0];
		}
		
		/// <summary>
		/// Rebuilds the array without the slot. For Length 4 and Index 1, slot 0 is copied, then
		/// slots 2 and 3 move to 1 and 2; deleting the last index skips the second copy.
		/// </summary>
		public void Delete(Int32 Index)
		{
			this.CheckIndex(Index);
			
			Int32 NewLength = FItems.Length - 1;
			TElJsonEntity[] TempItems;

			TempItems = new TElJsonEntity[NewLength];
			Array.Copy(FItems, 0, TempItems, 0, Index);
			if (Index < NewLength)
				Array.Copy(FItems, Index + 1, TempItems, Index, NewLength - Index);
			
			FItems = TempItems;
		}
		
		/// <summary>
		/// Throws EElJsonError both for an index out of range and for an entry that is not an
		/// array, including a null slot.
		/// </summary>
		public TElJsonArray GetArray(Int32 Index)
		{
			TElJsonEntity Item;
			TElJsonArray result;
			Item = this.GetItem(Index);
			if (!(Item is TElJsonArray))
			{
				throw new EElJsonError("Not expected type of the value");
			}
			result = Item as TElJsonArray;
			
			return result;
		}

        /// <summary>
        /// Lenient form: returns null for a bad index, a null slot or an entry of another type, and
        /// does not throw.
        /// </summary>
        public TElJsonArray GetArrayIfExists(Int32 Index)
        {
            TElJsonArray result = null;
            if (!this.IsIndexValid(Index))
                return result;
            if (FItems[Index] is TElJsonArray)
                result = FItems[Index] as TElJsonArray;
            return result;
        }
        
        public Boolean GetBooleanValue(Int32 Index)
		{
			TElJsonEntity Item;
			Boolean result;
			Item = this.GetItem(Index);
			if (!(Item is TElJsonValue))
			{
				throw new EElJsonError("Not expected type of the value");
			}
			result = ((TElJsonValue) Item).AsBoolean;
			return result;
		}
        
        /// <summary>
        /// Returns Default for a bad index or a non-scalar entry. A boolean gives FBoolean, and
        /// other scalars are read through AsBoolean, so the string "false" yields false while a
        /// number or a null falls back to Default.
        /// </summary>
        public Boolean GetBooleanValue(Int32 Index, Boolean Default)
		{
			Boolean result;
            TElJsonEntity Item;

            if (!this.IsIndexValid(Index))
            {
                result = Default;
            }
            else
            {
                Item = this.GetItem(Index);
                if (!(Item is TElJsonValue))
                {
                    result = Default;
                }
                else if (((TElJsonValue) Item).IsBoolean)
                {
                    result = ((TElJsonValue) Item).FBoolean;
                }
                else
                {
                    try
                    {
                        result = ((TElJsonValue) Item).AsBoolean;
                    }
                    catch (Exception)
                    {
                        result = Default;
                    }
                }
            }
			return result;
		}
        
        public Double GetDoubleValue(Int32 Index)
		{
			TElJsonEntity Item;
			Double result;
			Item = this.GetItem(Index);
			if (!(Item is TElJsonValue))
			{
				throw new EElJsonError("Not expected type of the value");
			}
			result = ((TElJsonValue) Item).AsNumber;
			return result;
		}
        
        /// <summary>
        /// Numbers return FNumber directly; strings and other scalars are parsed through AsNumber,
        /// and any exception from that parse yields Default.
        /// </summary>
        public Double GetDoubleValue(Int32 Index, Double Default)
		{
			Double result;
            TElJsonEntity Item;

            if (!this.IsIndexValid(Index))
            {
                result = Default;
            }
            else
            {
                Item = this.GetItem(Index);
                if (!(Item is TElJsonValue))
                {
                    result = Default;
                }
                else if (((TElJsonValue) Item).IsNumber)
                {
                    result = ((TElJsonValue) Item).FNumber;
                }
                else
                {
                    try
                    {
                        result = ((TElJsonValue) Item).AsNumber;
                    }
                    catch (Exception)
                    {
                        result = Default;
                    }
                }
            }
			return result;
		}
        
        public System.Int64 GetIntegerValue(Int32 Index)
		{
			TElJsonEntity Item;
			System.Int64 result;
			Item = this.GetItem(Index);
			if (!(Item is TElJsonValue))
			{
				throw new EElJsonError("Not expected type of the value");
			}
			result = ((TElJsonValue) Item).AsInteger;
			return result;
		}
        
        /// <summary>
        /// No type shortcut here: every scalar goes through AsInteger, so 2.5 returns 2, a numeric
        /// string is parsed, and an overflow or parse failure gives Default.
        /// </summary>
        public System.Int64 GetIntegerValue(Int32 Index, System.Int64 Default)
		{
			System.Int64 result;
            TElJsonEntity Item;

            if (!this.IsIndexValid(Index))
            {
                result = Default;
            }
            else
            {
                Item = this.GetItem(Index);
                if (!(Item is TElJsonValue))
                {
                    result = Default;
                }
                else
                {
                    try
                    {
                        result = ((TElJsonValue) Item).AsInteger;
                    }
                    catch (Exception)
                    {
                        result = Default;
                    }
                }
            }
			return result;
		}
        
        /// <summary>
        /// Same checks as GetArray, applied to objects.
        /// </summary>
        public TElJsonObject GetObject(Int32 Index)
		{
			TElJsonEntity Item;
			TElJsonObject result;
			Item = this.GetItem(Index);
			if (!(Item is TElJsonObject))
			{
				throw new EElJsonError("Not expected type of the value");
			}
			result = Item as TElJsonObject;
			
			return result;
		}

        public TElJsonObject GetObjectIfExists(Int32 Index)
        {
            TElJsonObject result = null;
            if (!this.IsIndexValid(Index))
                return result;
            if (FItems[Index] is TElJsonObject)
                result = FItems[Index] as TElJsonObject;
            return result;
        }
        
        public String GetStringValue(Int32 Index)
		{
			TElJsonEntity Item;
			String result;
			Item = this.GetItem(Index);
			if (!(Item is TElJsonValue))
			{
				throw new EElJsonError("Not expected type of the value");
			}
			result = ((TElJsonValue) Item).AsString;
			return result;
		}
        
        /// <summary>
        /// Only a bad index or a non-scalar entry gives Default. AsString never throws, so a number
        /// returns its text and a null value returns "null" instead of Default.
        /// </summary>
        public String GetStringValue(Int32 Index, String Default)
		{
			String result;
            TElJsonEntity Item;

            if (!this.IsIndexValid(Index))
            {
                result = Default;
            }
            else
            {
                Item = this.GetItem(Index);
                if (!(Item is TElJsonValue))
                {
                    result = Default;
                }
                else if (((TElJsonValue) Item).IsString)
                {
                    result = ((TElJsonValue) Item).FValue;
                }
                else
                {
                    try
                    {
                        result = ((TElJsonValue) Item).AsString;
                    }
                    catch (Exception)
                    {
                        result = Default;
                    }
                }
            }
			return result;
		}
		
		/// <summary>
		/// Index may equal Length to add at the end; otherwise it must be a valid index. For Length
		/// 3 and Index 1, slot 0 is copied, slots 1 and 2 shift to 2 and 3, and Value fills slot 1.
		/// </summary>
		public void Insert(Int32 Index, TElJsonEntity Value)
        {
            Int32 NewLength;
            TElJsonEntity[] TempItems;

            NewLength = this.Length;
            if (Index != NewLength)
                this.CheckIndex(Index);
            TempItems = new TElJsonEntity[NewLength + 1];
            Array.Copy(FItems, 0, TempItems, 0, Index);
            if (Index < NewLength)
                Array.Copy(FItems, Index, TempItems, Index + 1, NewLength - Index);
            FItems = TempItems;
            FItems[Index] = Value;
        }

        /// <summary>
        /// The typed overloads wrap the value first; if the index check throws, the new value is
        /// passed to FreeAndNil before the exception is rethrown.
        /// </summary>
        public void Insert(Int32 Index, Int32 Value)
        {
            TElJsonEntity TempValue;

            TempValue = new TElJsonValue(Value);
            try
            {
                this.Insert(Index, TempValue);
            }
            catch (Exception)
            {
                Object tmpObject = TempValue;
                SBUtils.__Global.FreeAndNil(ref tmpObject);
                TempValue = (TElJsonEntity)tmpObject;
                throw;
            }
        }

        public void Insert(Int32 Index, Double Value)
        {
            TElJsonEntity TempValue;

            TempValue = new TElJsonValue(Value);
            try
            {
                this.Insert(Index, TempValue);
            }
            catch (Exception)
            {
                Object tmpObject = TempValue;
                SBUtils.__Global.FreeAndNil(ref tmpObject);
                TempValue = (TElJsonEntity)tmpObject;
                throw;
            }
        }

        public void Insert(Int32 Index, Boolean Value)
        {
            TElJsonEntity TempValue;

            TempValue = new TElJsonValue(Value);
            try
            {
                this.Insert(Index, TempValue);
            }
            catch (Exception)
            {
                Object tmpObject = TempValue;
                SBUtils.__Global.FreeAndNil(ref tmpObject);
                TempValue = (TElJsonEntity)tmpObject;
                throw;
            }
        }

        public void Insert(Int32 Index, String Value)
        {
            TElJsonEntity TempValue;

            TempValue = new TElJsonValue(Value);
            try
            {
                this.Insert(Index, TempValue);
            }
            catch (Exception)
            {
                Object tmpObject = TempValue;
                SBUtils.__Global.FreeAndNil(ref tmpObject);
                TempValue = (TElJsonEntity)tmpObject;
                throw;
            }
        }
		
		/// <summary>
		/// Inserts a JSON null, since a new TElJsonValue starts as null.
		/// </summary>
		public void Insert(Int32 Index)
		{
			TElJsonEntity TempValue;
			TempValue = new TElJsonValue();
			try
			{
				this.Insert(Index, TempValue);
			}
			catch (System.Exception)
			{
				Object tmpObject = TempValue;
				SBUtils.__Global.FreeAndNil(ref tmpObject);
				TempValue = (TElJsonEntity) tmpObject;
				throw ;
			}
		}
        
        /// <summary>
        /// False for a bad index and for a null slot, because a missing reference is not a
        /// TElJsonValue; true only for a stored JSON null value.
        /// </summary>
        public Boolean IsNullValue(Int32 Index)
		{
			Boolean result;
		    TElJsonEntity Item;

            if (!this.IsIndexValid(Index))
            {
                result = false;
            }
            else
            {
                Item = FItems[Index];
                result = (Item is TElJsonValue) && ((TElJsonValue)Item).IsNull;
            }
			return result;
		}
		
		/// <summary>
		/// Retypes the existing scalar in place. A container entry or a null slot raises
		/// EElJsonError, so these setters cannot turn a nested array into a scalar; the indexer
		/// replaces an entry instead.
		/// </summary>
		public void SetBooleanValue(Int32 Index, Boolean Value)
		{
			TElJsonEntity Item;
			Item = this.GetItem(Index);
			if (!(Item is TElJsonValue))
			{
				throw new EElJsonError("Not expected type of the value");
			}
			((TElJsonValue) Item).AsBoolean = Value;
		}
		
		public void SetDoubleValue(Int32 Index, Double Value)
		{
			TElJsonEntity Item;
			Item = this.GetItem(Index);
			if (!(Item is TElJsonValue))
			{
				throw new EElJsonError("Not expected type of the value");
			}
			((TElJsonValue) Item).AsNumber = Value;
		}
		
		public void SetIntegerValue(Int32 Index, System.Int64 Value)
		{
			TElJsonEntity Item;
			Item = this.GetItem(Index);
			if (!(Item is TElJsonValue))
			{
				throw new EElJsonError("Not expected type of the value");
			}
			((TElJsonValue) Item).AsInteger = Value;
		}
		
		/// <summary>
		/// Marks the existing scalar as null through IsNull; the slot keeps its TElJsonValue
		/// instance.
		/// </summary>
		public void SetNullValue(Int32 Index)
		{
			TElJsonEntity Item;
			Item = this.GetItem(Index);
			if (!(Item is TElJsonValue))
			{
				throw new EElJsonError("Not expected type of the value");
			}
			((TElJsonValue) Item).IsNull = true;
		}
		
		public void SetStringValue(Int32 Index, String Value)
		{
			TElJsonEntity Item;
			Item = this.GetItem(Index);
			if (!(Item is TElJsonValue))
			{
				throw new EElJsonError("Not expected type of the value");
			}
			((TElJsonValue) Item).AsString = Value;
		}
		
		/// <summary>
		/// The getter and the setter both require a valid index; the setter stores any entity by
		/// reference, including null.
		/// </summary>
		public TElJsonEntity this[Int32 Index]
		{
			get
			{
				return this.GetItem(Index);
			}
			set
			{
				this.SetItem(Index, value);
			}
			
		}
		
		/// <summary>
		/// Setting Length resizes through SetLength, which pads with null slots when growing.
		/// </summary>
		public Int32 Length
		{
			get
			{
				return this.GetLength();
			}
			set
			{
				this.SetLength(value);
			}
		}
	}
}

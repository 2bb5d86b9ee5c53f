/*
 * Evaluates the unary and binary operators of an expression tree. GetValue evaluates the left
 * operand, and the right one except for and/or, then dispatches on FOperation. Comparisons go
 * through CompareValues; subtract, multiply, divide and mod go through DoNumericOper; the
 * remaining operators are handled inline. A null operand gives a null result for arithmetic,
 * concatenation and comparisons without a boolean side. The numeric and boolean helpers call
 * GetValue on the child node again, so an operand subtree, including any function call in it, can
 * be evaluated twice.
 */
using System;
using SBExprEval;
using SBUtils;
using SBStrUtils;


namespace SBExprEval
{
	class TElOperationExpNode : TElCustomExpNode
	{
		TElExprOperation FOperation;
		TElCustomExpNode FLeft;
		TElCustomExpNode FRight;
		public TElOperationExpNode(TElCustomExpressionEvaluator aEvaluator, int BegPos, int EndPos, TElExprOperation aOperation, TElCustomExpNode aLeft, TElCustomExpNode aRight) : base(aEvaluator, BegPos, EndPos)
		{
			FOperation = aOperation;
			FLeft = aLeft;
			FRight = aRight;
		}
		
		/// <summary>
		/// Owns both operands and frees them along with itself.
		/// </summary>
		public override void Destroy()
		{
			object __obj = FLeft;
			SBUtils.__Global.FreeAndNil(ref __obj);
			FLeft = (TElCustomExpNode)__obj;
			__obj = FRight;
			SBUtils.__Global.FreeAndNil(ref __obj);
			FRight = (TElCustomExpNode)__obj;
			base.Destroy();
		}
		
		public override object GetValue()
		{
			TElOperationExpNode __self = this;
			object ___Result = default(object);
			object L = FLeft.GetValue();
			object R = null;
			// For and/or the right side is not evaluated up front, so those cases can skip it
			// entirely.
			if (FRight != null && (FOperation != TElExprOperation.opAnd && FOperation != TElExprOperation.opOr))
			{
				R = FRight.GetValue();
			}

			try
			{
			    switch(FOperation)
				{
					case TElExprOperation.opEqual:
					case TElExprOperation.opNotEqual:
					case TElExprOperation.opGreater:
					case TElExprOperation.opLess:
					case TElExprOperation.opGreaterEqual:
					case TElExprOperation.opLessEqual:
					{
						___Result = __self.CompareValues(ref L, ref R);
						break;
					}
					case TElExprOperation.opNot:
					{
						// Not converts its operand through GetNextNodeValue. With
						// TreatEmptyAsFalse on, an empty or null operand gives true. With it off,
						// a null operand stays null, Convert.ToBoolean turns it into false, and
						// the result is again true.
						___Result = __self.ConvertValueToBool(!__self.ConvBool(__self.GetNextNodeValue(FLeft)));
						break;
					}
					case TElExprOperation.opAnd:
					{
						// Short-circuits: a false left side returns false without touching FRight.
						// Otherwise the result is the right side's boolean value, which can be
						// null when TreatEmptyAsFalse is off.
						if (!__self.ConvBool(__self.GetNextNodeValue(FLeft)))
						{
							___Result = __self.ConvertValueToBool(false);
						}
						else if (FRight != null)
						{
							___Result = __self.GetNextNodeValue(FRight);
						}

						break;
					}
					case TElExprOperation.opOr:
					{
						// Mirror of and: a true left side returns true at once. Otherwise the
						// result is the right side's boolean value.
						if (__self.ConvBool(__self.GetNextNodeValue(FLeft)))
						{
							___Result = __self.ConvertValueToBool(true);
						}
						else if (FRight != null)
						{
							___Result = __self.GetNextNodeValue(FRight);
						}

						break;
					}
					case TElExprOperation.opUnaryMinus:
					{
						// Booleans are negated as numbers, so -true gives -1.0 through ConvNum.
						if (__self.IsNull(L))
						{
							___Result = null;
						}
						else
						{
							___Result = __self.ConvertValueToNumeric(-__self.ConvNum(FLeft));
						}

						break;
					}
					case TElExprOperation.opSubtract:
					case TElExprOperation.opMultiply:
					case TElExprOperation.opDivide:
					case TElExprOperation.opDiv:
					{
						___Result = __self.DoNumericOper(L, R);
						break;
					}
					case TElExprOperation.opPlus:
					{
						// Plus concatenates only when both values are strings, so "a" + "b" gives
						// "ab". Any other mix is added numerically: "2" + 3 gives 5.0, while "a" +
						// 1 fails inside ConvNum.
						if (__self.IsNull(L) || __self.IsNull(R))
						{
							___Result = null;
						}
						else if (__self.IsString(L) && __self.IsString(R))
						{
							___Result = __self.ConvertValueToString(__self.ConvStr(L) + __self.ConvStr(R));
						}
						else
						{
							___Result = __self.ConvertValueToNumeric(__self.ConvNum(FLeft) + __self.ConvNum(FRight));
						}

						break;
					}
					case TElExprOperation.opStrCat:
					{
						// Unlike plus, any two non-null values are joined as strings, so 1 and 2
						// give "12".
						if (__self.IsNull(L) || __self.IsNull(R))
						{
							___Result = null;
						}
						else
						{
							___Result = __self.ConvertValueToString(__self.ConvStr(L) + __self.ConvStr(R));
						}

						break;
					}
					default:
					{
						break;
					}
				}
			}
			catch (System.Exception E)
			{
				// Calculation errors pass through unchanged. Any other exception, such as a
				// division by zero in mod, is wrapped together with the expression text.
				if (E is EElExprCalcError)
				{
					throw;
				}

				throw new EElExprCalcError(null, "Errror during evaluation of \"%s\" expression: %s", __self.Expression, E.Message);
			}

			return ___Result;
		}

		/// <summary>
		/// <para>Specifies the operation.</para>
		/// </summary>
		public TElExprOperation Operation
		{
			get
			{
				return FOperation;
			}

			set
			{
				FOperation = value;
			}
			
		}

		/// <summary>
		/// <para>Specifies the left operand.</para>
		/// </summary>
		public TElCustomExpNode Left
		{
			get
			{
				return FLeft;
			}

			set
			{
				FLeft = value;
			}
			
		}

		/// <summary>
		/// <para>Specifies the right operand.</para>
		/// </summary>
		public TElCustomExpNode Right
		{
			get
			{
				return FRight;
			}

			set
			{
				FRight = value;
			}
			
		}

		private bool IsNull(object Value)
		{
			return (Value == null);
		}

		/// <summary>
		/// True for null and for an empty string. Every other value, including 0 and false, is not
		/// empty.
		/// </summary>
		private bool IsEmpty(object Value)
		{
			TElOperationExpNode __self = this;
			return !(__self.IsNull(Value)) ? Value.GetType() == typeof(string) && SBStrUtils.__Global.StringIsEmpty(Convert.ToString(Value)) : true;
		}

		private bool IsBool(object Value)
		{
			return Value != null && Value.GetType() == typeof(bool);
		}

		private bool ConvBool(object Value)
		{
			return Convert.ToBoolean(Value);
		}

		private object ConvertValueToBool(bool Value)
		{
			return Value;
		}

		/// <summary>
		/// Converts a node's value to a boolean for not, and, or, and comparisons with a boolean
		/// side. With TreatEmptyAsFalse on, null and "" become false; with it off, null stays null
		/// and "" fails Convert.ToBoolean. A string converts only when it reads true or false, so
		/// "abc" raises an error wrapped with the node's expression. A number becomes true unless
		/// it is zero.
		/// </summary>
		private object GetNextNodeValue(TElCustomExpNode Node)
		{
			TElOperationExpNode __self = this;
			object ___Result = default(object);
			try
			{
				object V = Node.GetValue();
				___Result = V;
				if (FEvaluator.FTreatEmptyAsFalse && __self.IsEmpty(V))
				{
					___Result = false;
				}

				if (!(__self.IsNull(___Result)))
				{
					___Result = __self.ConvertValueToBool(__self.ConvBool(___Result));
				}

			}
			catch (System.Exception E)
			{
				throw new EElExprCalcError(null, "Error during convertion of the result of evaluating the \"%s\" expression to boolean: %s", Node.Expression, E.Message);
			}

			return ___Result;
		}

		private bool IsString(object Value)
		{
			return Value != null && Value.GetType() == typeof(string);
		}

		private string ConvStr(object Value)
		{
			TElOperationExpNode __self = this;
			if (__self.IsNull(Value))
			{
				return "";
			}
			else
			{
				return Convert.ToString(Value);
			}

		}

		private object ConvertValueToString(string Value)
		{
			return Value;
		}

		private double ConvNum(TElCustomExpNode Node)
		{
			TElOperationExpNode __self = this;
			try
			{
				object V = Node.GetValue();
				if (!(__self.IsNull(V)))
				{
					if (__self.IsBool(V))
					{
						if (__self.ConvBool(V))
						{
							return 1;
						}
						else
						{
							return 0;
						}

					}
					else
					{
						return Convert.ToDouble(V);
					}

				}
				else
				{
					return 0;
				}

			}
			catch (System.Exception E)
			{
				throw new EElExprCalcError(null, "During conversion result of expression \"%s\" to numberic value occurred an error: %s", Node.Expression, E.Message);
			}

		}

		private object ConvertValueToNumeric(double Value)
		{
			return Value;
		}

		/// <summary>
		/// If either side is boolean, both sides are re-read through GetNextNodeValue, so the
		/// comparison runs on booleans; otherwise a null on either side returns null. Equality
		/// compares string forms, so 1 = "1" is true and true = "True" is true.
		/// </summary>
		private object CompareValues(ref object Left, ref object Right)
		{
			object ___Result = default(object);
			TElOperationExpNode __self = this;
			bool HaveException = false;
			try
			{
				if (__self.IsBool(Left) || __self.IsBool(Right))
				{
					Left = __self.GetNextNodeValue(FLeft);
					Right = __self.GetNextNodeValue(FRight);
				}
				else if (__self.IsNull(Left) || __self.IsNull(Right))		{
			___Result = null;
					return ___Result;
				}

				switch(FOperation)
				{
					case TElExprOperation.opEqual:
					{
						___Result = __self.ConvertValueToBool(__self.ConvStr(Left) == __self.ConvStr(Right));
						break;
					}
					case TElExprOperation.opNotEqual:
					{
						// Set before the comparison runs. If the handler below declines to
						// rethrow, a failed not-equal comparison therefore yields true, while
						// every other failed comparison yields false.
						HaveException = true;
						___Result = __self.ConvertValueToBool(__self.ConvStr(Left) != __self.ConvStr(Right));
						break;
					}
					case TElExprOperation.opGreater:
					{
						// Two strings compare ordinally by character code, so "B" < "a" holds. An
						// empty string or null against a non-string gives false, and other mixes
						// compare as numbers, so "10" > 9 is true. The same rule holds for <, >=
						// and <=.
						if (__self.IsString(Left) && __self.IsString(Right))
						{
							___Result = __self.ConvertValueToBool(string.CompareOrdinal(__self.ConvStr(Left), __self.ConvStr(Right)) > 0);
						}
						else if (__self.IsEmpty(Left) || __self.IsEmpty(Right))
						{
							___Result = __self.ConvertValueToBool(false);
						}
						else
						{
							___Result = __self.ConvertValueToBool(__self.ConvNum(FLeft) > __self.ConvNum(FRight));
						}

						break;
					}
					case TElExprOperation.opLess:
					{
						if (__self.IsString(Left) && __self.IsString(Right))
						{
							___Result = __self.ConvertValueToBool(string.CompareOrdinal(__self.ConvStr(Left), __self.ConvStr(Right)) < 0);
						}
						else if (__self.IsEmpty(Left) || __self.IsEmpty(Right))
						{
							___Result = __self.ConvertValueToBool(false);
						}
						else
						{
							___Result = __self.ConvertValueToBool(__self.ConvNum(FLeft) < __self.ConvNum(FRight));
						}

						break;
					}
					case TElExprOperation.opGreaterEqual:
					{
						if (__self.IsString(Left) && __self.IsString(Right))
						{
							___Result = __self.ConvertValueToBool(string.CompareOrdinal(__self.ConvStr(Left), __self.ConvStr(Right)) >= 0);
						}
						else if (__self.IsEmpty(Left) || __self.IsEmpty(Right))
						{
							___Result = __self.ConvertValueToBool(false);
						}
						else
						{
							___Result = __self.ConvertValueToBool(__self.ConvNum(FLeft) >= __self.ConvNum(FRight));
						}

						break;
					}
					case TElExprOperation.opLessEqual:
					{
						if (__self.IsString(Left) && __self.IsString(Right))
						{
							___Result = __self.ConvertValueToBool(string.CompareOrdinal(__self.ConvStr(Left), __self.ConvStr(Right)) <= 0);
						}
						else if (__self.IsEmpty(Left) || __self.IsEmpty(Right))
						{
							___Result = __self.ConvertValueToBool(false);
						}
						else
						{
							___Result = __self.ConvertValueToBool(__self.ConvNum(FLeft) <= __self.ConvNum(FRight));
						}

						break;
					}
				}
			}
			catch (System.Exception E)
			{
				// DefaultExceptionHandler decides whether the error propagates. If it returns
				// false, the result falls back to HaveException.
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				else
				{
					___Result = __self.ConvertValueToBool(HaveException);
				}

			}
			return ___Result;
		}

		private long Trunc(double Value)
		{
			// The fractional part is dropped toward zero, so 2.5 gives 2 and 3.5 gives 3; a value
			// outside the Int64 range (or NaN) still raises an overflow error.
			return Convert.ToInt64(Math.Truncate(Value));
		}

		/// <summary>
		/// A null on either side gives null. Division by zero follows double arithmetic, so 1 / 0
		/// gives infinity. A zero right operand for mod raises DivideByZeroException from the long
		/// remainder, and GetValue wraps that exception.
		/// </summary>
		private object DoNumericOper(object Left, object Right)
		{
			object ___Result = default(object);
			TElOperationExpNode __self = this;
			if (Left == null || Right == null)
			{
				___Result = null;
			}
			else
			{
				switch(FOperation)
				{
					case TElExprOperation.opSubtract:
					{
						___Result = __self.ConvertValueToNumeric(__self.ConvNum(FLeft) - __self.ConvNum(FRight));
						break;
					}
					case TElExprOperation.opMultiply:
					{
						___Result = __self.ConvertValueToNumeric(__self.ConvNum(FLeft) * __self.ConvNum(FRight));
						break;
					}
					case TElExprOperation.opDivide:
					{
						___Result = __self.ConvertValueToNumeric(__self.ConvNum(FLeft) / __self.ConvNum(FRight));
						break;
					}
					case TElExprOperation.opDiv:
					{
						// opDiv is the "mod" / "%" operator: both operands are truncated to integers and
						// the remainder is returned, so 7.6 mod 3 gives 7 % 3 = 1.
						___Result = __self.ConvertValueToNumeric(__self.Trunc(__self.ConvNum(FLeft)) % __self.Trunc(__self.ConvNum(FRight)));
						break;
					}
					default:
					{
						break;
					}
				}
			}

			return ___Result;
		}
	}
}

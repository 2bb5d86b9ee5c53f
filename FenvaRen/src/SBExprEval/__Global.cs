/*
 * Shared helpers and tables for expression evaluation: a culture that fixes "." as the decimal
 * separator for number parsing, a check that turns a date function's first two arguments into
 * DateTime values, parallel operator tables, and error codes with %s message templates.
 */
using System;

namespace SBExprEval
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public static class __Global
    {
        internal static  System.Globalization.CultureInfo InitExprCulture()
        {
            // InvariantCulture is read-only, so it is cloned before its number format is changed;
            // editing it directly would throw.
            System.Globalization.CultureInfo Result = System.Globalization.CultureInfo.InvariantCulture.Clone() as System.Globalization.CultureInfo;
            Result.NumberFormat.NumberDecimalSeparator = @".";

            return Result;
        }

        /// <summary>
        /// Parses with ExprCulture rather than the thread culture, so "2.5" yields 2.5 on any
        /// machine; malformed text makes double.Parse throw.
        /// </summary>
        internal static double StrToNumber(string S)
        {
            return double.Parse(S, ExprCulture);
        }

        /// <summary>
        /// Fewer than two arguments raise a parameter-count error, and a null array counts as zero.
        /// Each of the first two must be a DateTime or a string DateStrToDate accepts, otherwise a
        /// wrong-parameters error is raised; any further arguments are ignored.
        /// </summary>
        internal static void ExtractDateParams(object[] Arguments, string FunctionName,
          ref DateTime D1, ref DateTime D2)
        {
            if ((Arguments == null ? 0 : Arguments.Length) < 2)
                throw new EElExprCalcError(null, SWrongParamCount, FunctionName);
            if (Arguments[0] is string)
            {
                if (!SBUtils.__Global.DateStrToDate(Arguments[0] as string, ref D1))
                    throw new EElExprCalcError(null, SWrongParams, FunctionName);
            }
            else if (Arguments[0] is DateTime)
                D1 = (DateTime)Arguments[0];
            else
                throw new EElExprCalcError(null, SWrongParams, FunctionName);

            if (Arguments[1] is string)
            {
                if (!SBUtils.__Global.DateStrToDate(Arguments[1] as string, ref D2))
                    throw new EElExprCalcError(null, SWrongParams, FunctionName);
            }
            else if (Arguments[1] is DateTime)
                D2 = (DateTime)Arguments[1];
            else
                throw new EElExprCalcError(null, SWrongParams, FunctionName);
        }


        public const int MaxPrecedence = 100;

        /// <summary>
        /// Operators1, Operators2, Precedences and Operands are parallel, 17 entries each. For
        /// example, entry 7 is "and", also written "&amp;&amp;", with level 5 and two operands.
        /// Operators2 holds alternative spellings and is empty where there is none.
        /// </summary>
        public static readonly string[] Operators1 = new string[] {
		      // 0
		      "==", "<>", ">=", "<=", ">", "<", "not", "and", "or", "-",
		      // 10
		      "+", "-", "*", "/", "mod", ".", ""
	      };

        public static readonly string[] Operators2 = new string[] {
		      // 0
		      "=", "!=", "", "", "", "", "!", "&&", "||", "",
		      // 10
		      "", "", "", "", "%", "", "" };
        
        /// <summary>
        /// Values rise from "*", "/", "mod" and "." (1) through "+" (2) and comparisons (3) to
        /// "and" (5) and "or" (6). "not" and the first "-" are 0 and take one operand.
        /// </summary>
        public static readonly sbyte[] Precedences = new sbyte[] {
		      // 1
		      3,3,3,3,3,3,0,5,6,0,
		      // 11
		      2,2,1,1,1,1,-1 };

        public static readonly byte[] Operands = new byte[] {
		      // 1
		      2,2,2,2,2,2,1,2,2,1,
		      // 11
		      2,2,2,2,2,2,0 };

/// <summary>
/// Codes OR the facility with a small index, so the parsing error is 0x21000 | 0x01 = 0x21001.
/// </summary>
public const int ERROR_FACILITY_EXPREVAL = 0x21000;

public const int SB_DC_ERROR_PARSING_ERROR = (ERROR_FACILITY_EXPREVAL | 0x01);
public const int SB_DC_ERROR_EXEC_ERROR = (ERROR_FACILITY_EXPREVAL | 0x02);

public const string SUnexpectedEndOfExpression = @"Unexpected end of expression";
public const string SIncompatibleTypes  = @"Incompatible types";
public const string SAssignment = @"Assignment";
public const string SExpression = @"Expression";
public const string SVariableOrFunction = @"Variable or function";
public const string SSemicolon = @"Semicolon";
public const string SInvalidOperation = @"Invalid operation: %s";
public const string SUnknownError = @"Unknown error: %s";
public const string SExpected = @"%s expected but ""%s"" found";
public const string SWrongParamCount  = @"Wrong number of parameters, passed to %s";
public const string SWrongParams = @"Some of parameters, passed to %s, are not valid";
public const string SCalcError = @"Errror during evaluation of ""%s"" expression: %s";
public const string SConvertToBoolError = @"Error during convertion of the result of evaluating the ""%s"" expression to boolean: %s";
public const string SConvertToNumbericError = @"During conversion result of expression ""%s"" to numberic value occurred an error: %s";

    	/// <summary>
    	/// Static initializers run in textual order, so this is set after the tables and is read by
    	/// StrToNumber.
    	/// </summary>
    	internal static System.Globalization.CultureInfo ExprCulture = InitExprCulture();
    }
}

using System;
using System.Collections;
using SBStrUtils;
using SBUtils;
#pragma warning disable 1587
namespace SBExprEval
{
	using System.Collections; 
	using System.ComponentModel;
	/// <summary>
	///  Forward declaration for internal use.
	/// </summary>
	#if !CLR2
		#if !METROATTR
			[System.Runtime.InteropServices.ComVisible(true)]
		#endif // METROATTR
	#endif // CLR2
    public class TElExprEvalObject : System.Object
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public TElExprEvalObject()
        {
                        
        }
    }

    /// <summary>
    /// An expression evaluator exception class.
    /// </summary>
    #if !CLR2
		#if !METROATTR
				[System.Runtime.InteropServices.ComVisible(true)]
		#endif // METROATTR
    #endif // CLR2
    public class EElExprEvalError : ESecureBlackboxError
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="Dummy">An object of the <see cref="TElExprEvalObject"/> type.</param>
        /// <param name="AErrorCode">An error code.</param>
        /// <param name="Msg">An exception message.</param>
        /// <param name="Args">Arguments for the exception message.</param>
        public EElExprEvalError(TElExprEvalObject Dummy, int AErrorCode, string Msg, string Args) : base(AErrorCode, 0, Msg, Args)
        {
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="Dummy">An object of the <see cref="TElExprEvalObject"/> type.</param>
        /// <param name="AErrorCode">An error code.</param>
        /// <param name="Msg">An exception message.</param>
        /// <param name="Arg1">The first argument for the exception message.</param>
        /// <param name="Arg2">The second argument for the exception message.</param>
        public EElExprEvalError(TElExprEvalObject Dummy, int AErrorCode, string Msg, string Arg1, string Arg2) : base(AErrorCode, 0, Msg, Arg1, Arg2)
        {
        }

    }

    /// <summary>
    /// Expression parsing exceptions.
    /// </summary>
    internal class EElExprParsingError : EElExprEvalError
    {
        protected uint FPosition;

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="Dummy">An object of the <see cref="TElExprEvalObject"/> type.</param>
        /// <param name="Msg">An exception message.</param>
        /// <param name="Args">Arguments for the exception message.</param>
        public EElExprParsingError(TElExprEvalObject Dummy, string Msg, string Args, int aPosition) : base(Dummy, 0x21001, Msg, Args)
        {
            FPosition = (uint)aPosition;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="Dummy">An object of the <see cref="TElExprEvalObject"/> type.</param>
        /// <param name="Msg">An exception message.</param>
        /// <param name="Arg1">The first argument for the exception message.</param>
        /// <param name="Arg2">The second argument for the exception message.</param>
        public EElExprParsingError(TElExprEvalObject Dummy, string Msg, string Arg1, string Arg2, int aPosition) : base(Dummy, 0x21001, Msg, Arg1, Arg2)
        {
            FPosition = (uint)aPosition;
        }

        public uint Position
        {
            get
            {
                return FPosition;
            }

            set
            {
                FPosition = value;
            }
        }
    }

    /// <summary>
    /// Calculation error exception.
    /// </summary>
    internal class EElExprCalcError : EElExprEvalError
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="Dummy">An object of the <see cref="TElExprEvalObject"/> type.</param>
        /// <param name="Msg">An exception message.</param>
        /// <param name="Args">Arguments for the exception message.</param>
        public EElExprCalcError(TElExprEvalObject Dummy, string Msg, string Args) : base(Dummy, 0x21002, Msg, Args)
        {
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="Dummy">An object of the <see cref="TElExprEvalObject"/> type.</param>
        /// <param name="Msg">An exception message.</param>
        /// <param name="Arg1">The first argument for the exception message.</param>
        /// <param name="Arg2">The second argument for the exception message.</param>
        public EElExprCalcError(TElExprEvalObject Dummy, string Msg, string Arg1, string Arg2) : base(Dummy, 0x21002, Msg, Arg1, Arg2)
        {
        }
    }

    /// <summary>
    /// <para>Provides the expression evaluation capabilities and serves as the foundation for the <see cref="TElExpressionEvaluator"/> class.</para>
    /// </summary>
    #if !CLR2
        #if !METROATTR
            [System.Runtime.InteropServices.ComVisible(true)]
        #endif // METROATTR
    #endif // CLR2
    [ToolboxItem(false)]
    public class TElCustomExpressionEvaluator : TSBComponentBase
    {
        /// <summary>
        /// The root node of the object model.
        /// </summary>
        protected internal TElCustomExpNode FRoot = null;

        /// <summary>
        /// The expression to parse.
        /// </summary>
        protected internal string FExpression = "";

        /// <summary>
        /// Controls the mode of converting of boolean false values to empty strings.
        /// </summary>
        protected internal bool FTreatEmptyAsFalse = true;

        protected internal virtual void SetExpression(string Value)
        {
            if (FExpression != Value)
            {
                FExpression = Value;
                Prepare(); //parse it here to check for errors asap
            }
        }

        /// <summary>
        /// Prepares the object to evaluate. This method creates the object model for the expression. Usually, this method does not need to be called directly.
        /// </summary>
        protected internal virtual void Prepare()
        {
            TElCustomExpressionEvaluator _this = this;
            try
            {
                int CurrPos = 0;
                FRoot = _this.Parse(FExpression, ref CurrPos, "", 100);
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Skips all spaces in the string beginning from the given position.
        /// </summary>
        protected internal static void SkipSpace(string Str, ref int CurrPos)
        {
            while (true)
            {
                if (CurrPos <= ((Str == null) ? 0 : Str.Length) - 1)
                {
                    char Ch = Str[CurrPos];
                    if (Ch >= 1 && Ch <= 32)
                        ++CurrPos;
                    else
                        break;
                }
                else
                    break;
            }
        }

        protected internal static bool EOL(string Str, int CurrPos, string Terms)
        {
            int Len = (Str == null) ? 0 : Str.Length;
            bool Result = (CurrPos > Len - 1) && (SBStrUtils.__Global.StringIsEmpty(Terms) ? true : Terms[0] == ' ');

            if (CurrPos <= Len - 1)
            {
                for (int i = 0; !Result && (i <= Terms.Length - 1); i++)
                {
                    if (Terms[i] != ' ')
                        Result = Str[CurrPos] == Terms[i];
                }
            }

            if (!Result && (CurrPos > Len - 1))
                throw new EElExprParsingError(null, "Unexpected end of expression", SBStrUtils.__Global.EmptyString, CurrPos);

            return Result;
        }

        protected internal static TElExprOperation GetOperator(string Str, ref int CurrPos, int aOperands)
        {
            TElExprOperation Result = TElExprOperation.opEQ;

            while (Result < TElExprOperation.Unknown)
            {
                if (__Global.Operands[(int)Result] == aOperands)
                {
                    if (SBStrUtils.__Global.StringEquals(Str, CurrPos, __Global.Operators1[(int)Result], 0, __Global.Operators1[(int)Result].Length))
                    {
                        CurrPos += __Global.Operators1[(int)Result].Length;
                        break;
                    }
                    if ((__Global.Operators2[(int)Result] != "") && SBStrUtils.__Global.StringEquals(Str, CurrPos, __Global.Operators2[(int)Result], 0, __Global.Operators2[(int)Result].Length))
                    {
                        CurrPos += __Global.Operators2[(int)Result].Length;
                        break;
                    }
                }
                Result = (TElExprOperation)((int)Result + 1);
            }

            return Result;
        }

        protected internal static string ExtractNumber(string Str, ref int CurrPos)
        {
            int StartPos = CurrPos;
            char Ch;

            while (StartPos <= Str.Length - 1)
            {
                Ch = Str[StartPos];
                if ((Ch == '.') || (Ch == 'E') || (Ch == 'e') || ((Ch >= '0') && (Ch <= '9')))
                {
                    if ((StartPos < Str.Length - 1) && ((Ch == 'e') || (Ch == 'E')))
                    {
                        Ch = Str[StartPos + 1];
                        if ((Ch == '-') || (Ch == '+'))
                            ++StartPos;
                    }
                    ++StartPos;
                }
                else
                    break;
            }
            string Result = SBStrUtils.__Global.StringSubstring(Str, CurrPos, StartPos - CurrPos);
            CurrPos = StartPos;
            return Result;
        }

        protected internal static string ExtractLiteral(string Str, ref int CurrPos)
        {
            string Result;

            if (!((Str[CurrPos] >= '0') && (Str[CurrPos] <= '9')) && (Str[CurrPos] != '.'))
            {
                int StartPos = CurrPos;
                char Ch = '\0';

                while (StartPos <= Str.Length - 1)
                {
                    Ch = Str[StartPos];
                    if ((Ch != '-') && (Ch != ',') && (Ch != '+') && (Ch != '/') && (Ch != ':') && (Ch != ';') && (Ch != '<') && (Ch != '=') && (Ch != '>') && (Ch != '[') && (Ch != ']') && (Ch != '|') && (Ch != '!') && (Ch != '*') && (Ch != '%') && (Ch != '&') && (Ch != '(') && (Ch != ')') && !((Ch >= '\0') && (Ch <= ' ')))
                        ++StartPos;
                    else
                        break;
                }
                Result = SBStrUtils.__Global.StringSubstring(Str, CurrPos, StartPos - CurrPos);
                CurrPos = StartPos;
            }
            else
                Result = SBStrUtils.__Global.EmptyString;

            return Result;
        }

        protected internal static string ExtractLiteralOrOperation(string Str, ref int CurrPos)
        {
            int StartPos = CurrPos;
            while (StartPos <= Str.Length - 1)
            {
                if (Str[StartPos] > 32)
                    ++StartPos;
                else
                    break;
            }
            string Result = SBStrUtils.__Global.StringSubstring(Str, CurrPos, StartPos - CurrPos);
            CurrPos = StartPos;
            return Result;
        }

        protected internal static string ExtractQuotedStr(string Str, ref int CurrPos, char Quote)
        {
            int StartPos;

            if (Str[CurrPos] == Quote)
                StartPos = CurrPos + 1;
            else
                return SBStrUtils.__Global.EmptyString;

            while (StartPos <= Str.Length - 1)
            {
                if (Str[StartPos] == Quote)
                    break;
                else
                    ++StartPos;
            }
            string Result = SBStrUtils.__Global.StringSubstring(Str, CurrPos + 1, StartPos - CurrPos - 1);
            CurrPos = StartPos + 1;
            return Result;
        }

        protected internal void ExtractParameters(string Str, ref int CurrPos, char ClosingBracket, TElParametrizedExpNode Node)
        {
            TElCustomExpressionEvaluator _this = this;
            ++CurrPos;
            SkipSpace(Str, ref CurrPos);
            if (Str[CurrPos] == ClosingBracket)
                ++CurrPos;
            else
                while (true)
                {
                    Node.AddParameter(_this.Parse(Str, ref CurrPos, "," + new string(ClosingBracket, 1), 100));
                    int tmp = CurrPos;
                    CurrPos = CurrPos + 1;
                    if (Str[tmp] == ClosingBracket)
                    {
                        break;
                    }
                    SkipSpace(Str, ref CurrPos);
                }
            Node.EndPos = CurrPos;
        }

        protected internal TElCustomExpNode ExtractNamedNode(string Str, ref int CurrPos)
        {
            TElCustomExpressionEvaluator _this = this;
            int Beg = CurrPos;
            string Name = SBStrUtils.__Global.StringTrim(ExtractLiteral(Str, ref CurrPos));

            TElCustomExpNode Result;

            if (SBStrUtils.__Global.StringIsEmpty(Name))
                Result = null;
            else if (SBStrUtils.__Global.StringToUpper(Name) == "NULL")
                Result = new TElConstantExpNode(this, Beg, CurrPos, null);
            else if (SBStrUtils.__Global.StringToUpper(Name) == "TRUE")
                Result = new TElConstantExpNode(this, Beg, CurrPos, true);
            else if (SBStrUtils.__Global.StringToUpper(Name) == "FALSE")
                Result = new TElConstantExpNode(this, Beg, CurrPos, false);
            else
            {
                TElParametrizedExpNode Node;

                SkipSpace(Str, ref CurrPos);
                if (CurrPos <= Str.Length - 1)
                {
                    if (Str[CurrPos] == '(')
                    {
                        Node = new TElFunctionExpNode(this, Beg, CurrPos, Name);
                        _this.ExtractParameters(Str, ref CurrPos, ')', Node);
                    }
                    else
                    {
                        Node = new TElVariableExpNode(this, Beg, CurrPos, Name);
                        if (Str[CurrPos] == '[')
                            _this.ExtractParameters(Str, ref CurrPos, ']', Node);
                    }
                }
                else
                    Node = new TElVariableExpNode(this, Beg, CurrPos, Name);

                Result = Node;
            }

            return Result;
        }

        protected internal TElCustomExpNode Parse(string Str, ref int CurrPos, string Terms, sbyte Precedence)
        {
            TElCustomExpressionEvaluator _this = this;
            TElCustomExpNode Result = null;

            SkipSpace(Str, ref CurrPos);
            if (EOL(Str, CurrPos, Terms))
                return Result;

            int Beg = CurrPos;
            TElExprOperation Operation = GetOperator(Str, ref CurrPos, 1);
            int tmpPos;
            TElCustomExpNode tmpResult;

            if (Operation == TElExprOperation.Unknown)
            // Literal, number or expression
            {
                if (Str[CurrPos] == '(')
                // Expression in brackets
                {
                    ++CurrPos;
                    Result = _this.Parse(Str, ref CurrPos, ")", 100);
                    ++CurrPos;
                }
                else if (((Str[CurrPos] >= '0') && (Str[CurrPos] <= '9')) || (Str[CurrPos] == '\'') || (Str[CurrPos] == '"'))
                {
                    if (Str[CurrPos] == '\'')
                        Result = new TElConstantExpNode(this, Beg, CurrPos, ExtractQuotedStr(Str, ref CurrPos, '\''));
                    else if (Str[CurrPos] == '"')
                        Result = new TElConstantExpNode(this, Beg, CurrPos, ExtractQuotedStr(Str, ref CurrPos, '"'));
                    else
                        Result = new TElConstantExpNode(this, Beg, CurrPos, __Global.StrToNumber(ExtractNumber(Str, ref CurrPos)));

                    Result.EndPos = CurrPos;
                }
                else
                    Result = _this.ExtractNamedNode(Str, ref CurrPos);
            }
            else
            // Unary operator
            {
                tmpPos = Beg;
                Beg = CurrPos;
                tmpResult = _this.Parse(Str, ref CurrPos, Terms, __Global.Precedences[(int)Operation]);
                if (tmpResult == null)
                    throw new EElExprParsingError(null, "%s expected but \"%s\" found", "Expression", SBStrUtils.__Global.StringSubstring(Str, Beg, CurrPos - Beg), Beg);

                Result = new TElOperationExpNode(this, tmpPos, CurrPos, Operation, tmpResult, null);
            }
            SkipSpace(Str, ref CurrPos);
            while (true)
            {
                if (EOL(Str, CurrPos, Terms))
                    break;

                tmpPos = CurrPos;
                SkipSpace(Str, ref CurrPos);
                Operation = GetOperator(Str, ref CurrPos, 2);

                if (Operation == TElExprOperation.Unknown)
                    throw new EElExprParsingError(null, "Invalid operation: %s", ExtractLiteralOrOperation(Str, ref CurrPos), CurrPos);

                if (__Global.Precedences[(int)Operation] <= Precedence)
                // Infix operator
                {
                    Beg = CurrPos;
                    tmpResult = _this.Parse(Str, ref CurrPos, Terms, (sbyte)(__Global.Precedences[(int)Operation] - 1));
                    if (tmpResult == null)
                        throw new EElExprParsingError(null, "%s expected but \"%s\" found", "Expression", SBStrUtils.__Global.StringSubstring(Str, Beg, CurrPos - Beg), Beg);

                    Result = new TElOperationExpNode(this, Result.BegPos, CurrPos, Operation, Result, tmpResult);

                }
                else
                // Some unparsed character
                {
                    CurrPos = tmpPos;
                    break;
                }
            }

            return Result;
        }

        protected internal object GetResult()
        {
            if (FRoot == null)
                Prepare();
            object Result;

            if (FRoot == null)
                Result = null;
            else
                Result = FRoot.GetValue();

            return Result;
        }

        protected internal virtual object GetFunctionResult(string ObjectName, string Name,
            object[] Arguments)
        {
            return null;
        }

        protected internal virtual object GetVariableValue(string ObjectName, string Name,
            object[] Index)
        {
            return null;
        }

        protected internal virtual void SetVariableValue(string ObjectName, string Name, object[] Index, object Value)
        { }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public TElCustomExpressionEvaluator(TSBComponentBase Owner) : base()
        {
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public TElCustomExpressionEvaluator() : this(null)
        {
        }

        /// <summary>
        /// The destructor for the class.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// Provides access to the root of the expression tree.
        /// </summary>
        protected internal TElCustomExpNode Root
        {
            get
            {
                return FRoot;
            }
        }

        /// <summary>
        /// The expression to evaluate.
        /// </summary>
        public string Expression
        {
            get
            {
                return FExpression;
            }

            set
            {
                SetExpression(value);
            }
        }

        /// <summary>
        /// Returns the value of the expression evaluation.
        /// </summary>
        public object ResultValue
        {
            get
            {
                TElCustomExpressionEvaluator _this = this;
                return _this.GetResult();
            }
        }

        /// <summary>
        /// <para>Determines whether boolean false values are converted to empty strings.</para>
        /// </summary>
        public bool TreatEmptyAsFalse
        {
            get
            {
                return FTreatEmptyAsFalse;
            }
            set
            {
                FTreatEmptyAsFalse = value;
            }
        }

    }

    /// <summary>
    /// The TElCustomExpNode class is the base for all nodes of the Expression Evaluator's object model.
    /// </summary>
    #if !CLR2
        #if !METROATTR
            [System.Runtime.InteropServices.ComVisible(true)]
        #endif // METROATTR
    #endif // CLR2
    public class TElCustomExpNode : TSBDisposableBase
    {
        /// <summary>
        /// The character at which the node begins.
        /// </summary>
        protected int FBegPos;

        /// <summary>
        /// The character at which the node ends.
        /// </summary>
        protected int FEndPos;

        /// <summary>
        /// The pointer to the parent <see cref="TElCustomExpressionEvaluator"/> object.
        /// </summary>
        protected TElCustomExpressionEvaluator FEvaluator;

        protected string GetExpression()
        {
            return SBStrUtils.__Global.StringSubstring(FEvaluator.FExpression, FBegPos, FEndPos - FBegPos);
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public TElCustomExpNode(TElCustomExpressionEvaluator aEvaluator, int BegPos, int EndPos)
        {
            FEvaluator = aEvaluator;
            FBegPos = BegPos;
            FEndPos = EndPos;
        }

        /// <summary>
        /// Returns the value of the expression.
        /// </summary>
        virtual public object GetValue()
        {
            return null;
        }

        /// <summary>
        /// <para>Contains the character number at which the expression's subpart begins.</para>
        /// </summary>
        public int BegPos
        {
            get
            {
                return FBegPos;
            }
            set
            {
                FBegPos = value;
            }
        }

        /// <summary>
        /// <para>Contains the character number at which the expression's subpart ends.</para>
        /// </summary>
        public int EndPos
        {
            get
            {
                return FEndPos;
            }
            set
            {
                FEndPos = value;
            }
        }

        /// <summary>
        /// <para>A subpart of the original expression.</para>
        /// </summary>
        public string Expression
        {
            get
            {
                TElCustomExpNode _this = this;
                return _this.GetExpression();
            }
        }
    }

    /// <summary>
    /// A node that provides parameter functionality to function calls and variables indices.
    /// </summary>
    #if !CLR2
        #if !METROATTR
            [System.Runtime.InteropServices.ComVisible(true)]
        #endif // METROATTR
    #endif // CLR2
    public class TElParametrizedExpNode : TElCustomExpNode
    {
        protected internal string FObjectName;

        protected internal string FName;

        protected internal ArrayList FParameters;

        protected internal void AddParameter(TElCustomExpNode Parameter)
        {
            FParameters.Add (Parameter);
        }

        protected internal object[] GetParameters()
        {
            object[] Result = default(object[]);
            SBUtils.__Global.SetLength(ref Result, FParameters.Count);
            for (int i = 0; i <= FParameters.Count - 1; i++)
                Result[i] = (FParameters[i] as TElCustomExpNode).GetValue();
            return Result;
        }

        public TElParametrizedExpNode(TElCustomExpressionEvaluator aEvaluator, int BegPos, int EndPos, string FullName) : base(aEvaluator, BegPos, EndPos)
        {       
            FParameters = new ArrayList();
            int LI = SBStrUtils.__Global.StringLastIndexOf(FullName, '.');
            if (LI < 0)
            {
                FObjectName = SBStrUtils.__Global.EmptyString;
                FName = FullName;
            }
            else
            {
                FObjectName = SBStrUtils.__Global.StringSubstring(FullName, 0, LI - 0);
                TElParametrizedExpNode _this = this;
                _this.FName = SBStrUtils.__Global.StringSubstring(FullName, LI + 1, FullName.Length - LI + 1);
            }
        }

        /// <summary>
        /// The destructor for the class.
        /// </summary>
        public override void Destroy()
        {
            for (int i = FParameters.Count - 1; i >= 0; i--)
                (FParameters[i] as TElCustomExpNode).Free();

            object __tmp0 = FParameters;
            SBUtils.__Global.FreeAndNil(ref __tmp0);
            FParameters = (ArrayList)__tmp0;
            base.Destroy();
        }

        public string ObjectName
        {
            get
            {
                return FObjectName;
            }
        }

        public string Name
        {
            get
            {
                return FName;
            }
        }
    }

    /// <summary>
    /// The node that corresponds to the meta variable (an object's property or an array item).
    /// </summary>
    internal class TElVariableExpNode : TElParametrizedExpNode
    {
        override public object GetValue()
        {
            TElVariableExpNode _this = this;
            return FEvaluator.GetVariableValue(_this.ObjectName, _this.Name, _this.GetParameters());
        }

        virtual public void SetValue(object Value)
        {
            TElVariableExpNode _this = this;
            FEvaluator.SetVariableValue(_this.ObjectName, _this.Name, _this.GetParameters(), Value);
        }

        public TElVariableExpNode(TElCustomExpressionEvaluator aEvaluator, int BegPos, int EndPos, string FullName) : base(aEvaluator, BegPos, EndPos, FullName)
        {        
        }
    }

    /// <summary>
    /// <para>Implements the generally-used expression evaluation functionality.</para>
    /// </summary>
    #if !CLR2
        #if !METROATTR
            [System.Runtime.InteropServices.ComVisible(true)]
        #endif // METROATTR
    #endif // CLR2
    [ToolboxItem(true)]
    public class TElExpressionEvaluator : TElCustomExpressionEvaluator
    {
        /// <summary>
        /// <para>Occurs when the Expression Evaluator's component parses a variable.</para>
        /// </summary>
        protected TElExprGetVariableEvent FOnGetVariable;

        /// <summary>
        /// <para>Occurs when the Expression Evaluator's component parses a function.</para>
        /// </summary>
        protected TElExprFunctionCallEvent FOnFunctionCall;

        protected internal override object GetFunctionResult(string ObjectName, string Name,
            object[] Arguments)
        {
            object Result;

            if (FOnFunctionCall != null)
                Result = FOnFunctionCall(this, ObjectName, Name, Arguments);
            else
                Result = null;

            return Result;
        }

        protected internal override object GetVariableValue(string ObjectName, string Name, object[] Index)
        {
            object Result;

            if (FOnGetVariable != null)
                Result = FOnGetVariable(this, ObjectName, Name, Index);
            else
                Result = null;

            return Result;
        }

        /// <summary>
        /// <para>Occurs when the Expression Evaluator's component parses a variable within the expression.</para>
        /// </summary>
        public event TElExprGetVariableEvent OnGetVariable
        {
            add
            {
                FOnGetVariable = System.Delegate.Combine(FOnGetVariable, value) as TElExprGetVariableEvent;
            }

            remove
            {
                FOnGetVariable = System.Delegate.Remove(FOnGetVariable, value) as TElExprGetVariableEvent;
            }
        }

        /// <summary>
        /// <para>Occurs when the Expression Evaluator's component parses a method within the expression.</para>
        /// </summary>
        public event TElExprFunctionCallEvent OnFunctionCall
        {
            add
            {
                FOnFunctionCall = System.Delegate.Combine(FOnFunctionCall, value) as TElExprFunctionCallEvent;
            }

            remove
            {
                FOnFunctionCall = System.Delegate.Remove(FOnFunctionCall, value) as TElExprFunctionCallEvent;
            }
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public TElExpressionEvaluator(TSBComponentBase Owner) : base(Owner)
        {
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public TElExpressionEvaluator() : base (null)
        {
        }
    }
}

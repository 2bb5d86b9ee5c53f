/*
 * Defines DOM nodes for notations, entities, entity references and processing instructions, plus
 * the character-level parser they read and write through. Each node's ParseFromStream works on the
 * shared parser from Parser(): it records fPosInStream, reads its syntax and stores the span
 * length in fLenInStream; with aReload it seeks back to that position first. The parser keeps one
 * lookahead character in fLast, reads it from stacked pushed strings before the document codec,
 * and backtracks by setting sPos to a saved LastPos and calling NextChar. Saving goes through the
 * parser's Write, which targets OEnc when set and the document codec otherwise.
 */
using System;
using System.Collections;
using SBUtils;
using SBStrUtils;
using SBXMLDefs;
using System.Runtime.InteropServices;
using SBXMLCharsets;
namespace SBXMLCore
{
/// <summary>
/// A notation keeps only its name, public ID and system ID; other code fills these fields, and
/// CloneNode copies them.
/// </summary>
[ComVisible(true)]
public class TElXMLDOMNotation : TElXMLDOMNode
{
	protected internal string fNodeName;
	protected internal string fPublicID;
	protected internal string fSystemID;
	/// <summary>
	/// Returns 12, the DOM node type for a notation.
	/// </summary>
	protected internal override int GetNodeType()
	{
		int result = 0;
		result = 12;
		return result;
	}
	
	protected internal override string GetLocalName()
	{
		string result = "";
		result = fNodeName;
		return result;
	}
	
	protected internal TElXMLDOMNotation(TElXMLDOMDocument aOwner) : base(aOwner)
	{
		fNodeName = SBXMLDefs.__Global.EmptyXMLString;
		fPublicID = SBXMLDefs.__Global.EmptyXMLString;
		fSystemID = SBXMLDefs.__Global.EmptyXMLString;
	}
	
	protected internal override bool ParseFromStream(short Mode, bool aReload)
	{
		bool result = false;
		result = false;
		return result;
	}
	
	protected internal override void InternalSaveToStream(short aMethod)
	{
	}
	
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref fNodeName);
		SBUtils.__Global.ReleaseString(ref fPublicID);
		SBUtils.__Global.ReleaseString(ref fSystemID);
		base.Destroy();
	}
	
	/// <summary>
	/// Deep is ignored because a notation has no children; the copy is created under aCloneOwner.
	/// </summary>
	public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
	{
		TElXMLDOMNode result = null;
		result = new TElXMLDOMNotation(aCloneOwner);
		(result as TElXMLDOMNotation).fNodeName = fNodeName;
		(result as TElXMLDOMNotation).fPublicID = fPublicID;
		(result as TElXMLDOMNotation).fSystemID = fSystemID;
		return result;
	}
	
	public string PublicID
	{
		get
		{
			string result = "";
			result = fPublicID;
			return result;
		}
	}
	
	public string SystemID
	{
		get
		{
			string result = "";
			result = fSystemID;
			return result;
		}
	}
}
[ComVisible(true)]
public class TElXMLDOMEntity : TElXMLDOMNode
{
	protected internal string fNodeName;
	protected internal string fPublicID;
	protected internal string fSystemID;
	protected internal string fNotationName;
	/// <summary>
	/// Returns 6, the DOM node type for an entity.
	/// </summary>
	protected internal override int GetNodeType()
	{
		int result = 0;
		result = 6;
		return result;
	}
	
	protected internal override string GetLocalName()
	{
		string result = "";
		result = fNodeName;
		return result;
	}
	
	protected internal TElXMLDOMEntity(TElXMLDOMDocument aOwner) : base(aOwner)
	{
		fNodeName = SBXMLDefs.__Global.EmptyXMLString;
		fPublicID = SBXMLDefs.__Global.EmptyXMLString;
		fSystemID = SBXMLDefs.__Global.EmptyXMLString;
		fNotationName = SBXMLDefs.__Global.EmptyXMLString;
	}
	
	protected internal override bool ParseFromStream(short Mode, bool aReload)
	{
		bool result = false;
		result = false;
		return result;
	}
	
	protected internal override void InternalSaveToStream(short aMethod)
	{
	}
	
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref fNodeName);
		SBUtils.__Global.ReleaseString(ref fPublicID);
		SBUtils.__Global.ReleaseString(ref fSystemID);
		SBUtils.__Global.ReleaseString(ref fNotationName);
		base.Destroy();
	}
	
	/// <summary>
	/// Copies the four strings into a new entity owned by aCloneOwner; Deep has no effect.
	/// </summary>
	public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
	{
		TElXMLDOMNode result = null;
		result = new TElXMLDOMEntity(aCloneOwner);
		(result as TElXMLDOMEntity).fNodeName = fNodeName;
		(result as TElXMLDOMEntity).fPublicID = fPublicID;
		(result as TElXMLDOMEntity).fSystemID = fSystemID;
		(result as TElXMLDOMEntity).fNotationName = fNotationName;
		return result;
	}
	
	public string PublicID
	{
		get
		{
			string result = "";
			result = fPublicID;
			return result;
		}
	}
	
	public string SystemID
	{
		get
		{
			string result = "";
			result = fSystemID;
			return result;
		}
	}
	
	public string NotationName
	{
		get
		{
			string result = "";
			result = fNotationName;
			return result;
		}
	}
}
[ComVisible(true)]
public class TElXMLDOMEntityReference : TElXMLDOMNode
{
	protected internal string fNodeName;
	protected internal string fNodeValue;
	/// <summary>
	/// Returns 5, the DOM node type for an entity reference.
	/// </summary>
	protected internal override int GetNodeType()
	{
		int result = 0;
		result = 5;
		return result;
	}
	
	protected internal override string GetLocalName()
	{
		string result = "";
		result = fNodeName;
		return result;
	}
	
	protected internal override string GetNodeValue()
	{
		string result = "";
		result = fNodeValue;
		return result;
	}
	
	protected internal override void  SetNodeValue(string aValue)
	{
		fNodeValue = aValue;
	}
	
	protected internal TElXMLDOMEntityReference(TElXMLDOMDocument aOwner) : base(aOwner)
	{
		fNodeName = SBXMLDefs.__Global.EmptyXMLString;
		fNodeValue = SBXMLDefs.__Global.EmptyXMLString;
	}
	
	/// <summary>
	/// Reads "&amp;name;", "&amp;#digits;" or "&amp;#xhex;"; fNodeValue gets the name, the decimal
	/// digits, or the hex digits with a '$' in front.
	/// </summary>
	protected internal override bool ParseFromStream(short Mode, bool aReload)
	{
		TElXMLDOMEntityReference thisInternal = this;
		bool result = false;
		if (aReload)
		{
			// On reload the parser seeks to the stored start, and NextChar loads that character
			// into the lookahead.
			thisInternal.Parser().sPos = fPosInStream;
			thisInternal.Parser().NextChar();
		}
		else
		{
			fPosInStream = (int) thisInternal.Parser().LastPos;
		}
		// CheckFor without recall rewinds on a mismatch, so input that doesn't start with '&'
		// returns false with the position unchanged.
		if (thisInternal.Parser().CheckFor("&", false))
		{
			if (thisInternal.Parser().CheckFor("#", false))
			{
				if (thisInternal.Parser().CheckFor("x", false))
				{
					// A hexadecimal character reference is stored with a leading '$' so that
					// saving can tell it from a decimal one; "&#x41;" is stored as "$41".
					fNodeValue = "$" + thisInternal.Parser().GetWhile(8192);
				}
				else
				{
					fNodeValue = thisInternal.Parser().GetWhile(4096);
				}
				if ((fNodeValue == null ? 0 : fNodeValue.Length) < 1)
				{
					thisInternal.Parser().RaiseExc("TElXMLDOMEntityReference: entity is empty");
				}
			}
			else
			{
				// A named reference must start with a name-start character; GetNMtok then takes
				// the rest.
				if (!thisInternal.Parser().GetNMtok(ref fNodeValue))
				{
					thisInternal.Parser().RaiseExc("TElXMLDOMEntityReference: entity name expected");
				}
			}
			// A missing ';' raises a syntax error rather than returning false.
			thisInternal.Parser().ExpectString(";");
			result = true;
		}
		// The span runs from the '&' to the start of the lookahead character, i.e. just past the
		// ';'.
		fLenInStream = (int) (thisInternal.Parser().LastPos - fPosInStream);
		return result;
	}
	
	protected internal override void InternalSaveToStream(short aMethod)
	{
		TElXMLDOMEntityReference thisInternal = this;
		string c = "";
		try
		{
			// Methods 0 and 5 write the reference back in reference form; every other method
			// writes its expanded text.
			if (aMethod == 0 || aMethod == 5)
			{
				// A value that StrToIntDef reads as a non-negative number is a character
				// reference; a '$' prefix becomes "#x" again, so "65" is written as "&#65;".
				// Anything else, such as "amp", is written as the name.
				if (!(SBStrUtils.__Global.StrToIntDef(fNodeValue, -1) < 0))
				{
					if (fNodeValue[0 + 0]== '$')
					{
						c = "#x" + SBStrUtils.__Global.StringSubstring(fNodeValue, 1, (fNodeValue == null ? 0 : fNodeValue.Length) - 1);
					}
					else
					{
						c = "#" + fNodeValue;
					}
				}
				else
				{
					c = fNodeValue;
				}
				thisInternal.Parser().Write('&');
				thisInternal.Parser().Write(c);
				thisInternal.Parser().Write(';');
			}
			else
			{
				// Expansion: a holds the code point, or -1 for a named reference.
				int a = (int) (SBStrUtils.__Global.StrToIntDef(fNodeValue, -1));
				if (!(a < 0))
				{
					if (a == 10)
					{
						// Inside an attribute, line feed and tab stay as references, because XML
						// attribute-value normalization would turn literal ones into spaces.
						if (fParentNode != null && fParentNode is TElXMLDOMAttr)
						{
							c = "&#xA;";
						}
						else
						{
							c = "\n";
						}
					}
					else if (a == 9)
					{
						if (fParentNode != null && fParentNode is TElXMLDOMAttr)
						{
							c = "&#x9;";
						}
						else
						{
							c = "\t";
						}
					}
					else if (a < 32)
					{
						// Other control characters are written as uppercase hex references, e.g.
						// 27 becomes "&#x1B;".
						c = "&#x" + SBUtils.__Global.IntToHex(a, 0).ToUpper(System.Globalization.CultureInfo.InvariantCulture) + ";";
					}
					else if (a == 38)
					{
						// '&' and '<' are always escaped, since written raw they would start
						// markup.
						c = "&amp;";
					}
					else if (a == 60)
					{
						c = "&lt;";
					}
					else if (a == 34)
					{
						// A double quote is escaped only inside an attribute; elsewhere it is
						// written raw.
						if (fParentNode != null && fParentNode is TElXMLDOMAttr)
						{
							c = "&quot;";
						}
						else
						{
							c = "\"";
						}
					}
					else if (a == 62)
					{
						// '>' is the reverse: raw inside an attribute, "&gt;" in text.
						if (fParentNode != null && fParentNode is TElXMLDOMAttr)
						{
							c = ">";
						}
						else
						{
							c = "&gt;";
						}
					}
					else
					{
						// Code points from 0x10000 to 0x10FFFF become a surrogate pair, e.g.
						// 0x1F600 gives two UTF-16 chars; smaller values become one char.
						c = (a > 0xFFFF && a <= 0x10FFFF) ? char.ConvertFromUtf32(a) : new string((char) ((short) a), 1);
					}
				}
				else if (fNodeValue == "apos")
				{
					c = "'";
				}
				else if (fNodeValue == "amp" || fNodeValue == "lt")
				{
					c = "&" + fNodeValue + ";";
				}
				else if (fNodeValue == "quot")
				{
					if (fParentNode != null && fParentNode is TElXMLDOMAttr)
					{
						c = "&quot;";
					}
					else
					{
						c = "\"";
					}
				}
				else if (fNodeValue == "gt")
				{
					if (fParentNode != null && fParentNode is TElXMLDOMAttr)
					{
						c = ">";
					}
					else
					{
						c = "&gt;";
					}
				}
				else
				{
					// Any other name is resolved by the owner document, and its returned text is
					// written as is.
					c = fOwnerDocument.LookupEntityByRef(fNodeValue);
				}
				thisInternal.Parser().Write(c);
			}
		} finally { SBUtils.__Global.ReleaseString(ref c); }
	}
	
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref fNodeName);
		SBUtils.__Global.ReleaseString(ref fNodeValue);
		base.Destroy();
	}
	
	public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
	{
		TElXMLDOMNode result = null;
		result = new TElXMLDOMEntityReference(aCloneOwner);
		(result as TElXMLDOMEntityReference).fNodeValue = fNodeValue;
		return result;
	}
}
[ComVisible(true)]
public class TElXMLDOMProcessingInstruction : TElXMLDOMNode
{
	protected internal string fNodeName;
	protected internal string fNodeValue;
	/// <summary>
	/// Returns 7, the DOM node type for a processing instruction.
	/// </summary>
	protected internal override int GetNodeType()
	{
		int result = 0;
		result = 7;
		return result;
	}
	
	protected internal override string GetLocalName()
	{
		string result = "";
		result = fNodeName;
		return result;
	}
	
	protected internal override string GetNodeValue()
	{
		string result = "";
		result = fNodeValue;
		return result;
	}
	
	protected internal override void  SetNodeValue(string aValue)
	{
		fNodeValue = aValue;
	}
	
	protected internal TElXMLDOMProcessingInstruction(TElXMLDOMDocument aOwner) : base(aOwner)
	{
		fNodeName = SBXMLDefs.__Global.EmptyXMLString;
		fNodeValue = SBXMLDefs.__Global.EmptyXMLString;
	}
	
	/// <summary>
	/// Requires "&lt;?" at the current position, and stores everything up to "?&gt;" (target and
	/// data together) in fNodeValue.
	/// </summary>
	protected internal override bool ParseFromStream(short Mode, bool aReload)
	{
		TElXMLDOMProcessingInstruction thisInternal = this;
		bool result = false;
		if (aReload)
		{
			thisInternal.Parser().sPos = fPosInStream;
			thisInternal.Parser().NextChar();
		}
		else
		{
			fPosInStream = (int) thisInternal.Parser().LastPos;
		}
		if (thisInternal.Parser().CheckFor("<?", false))
		{
			fNodeValue = thisInternal.Parser().UntilString("?>", false);
			// A value starting with exactly "xml " is refused here.
			if (SBStrUtils.__Global.StringSubstring(fNodeValue, 0, 4) == "xml ")
			{
				thisInternal.Parser().RaiseExc("you can't use \"<?xml\" here");
			}
			result = true;
		}
		else
		{
			// Unlike an entity reference, a missing "<?" raises an error instead of returning
			// false.
			thisInternal.Parser().RaiseExc("TElXMLDOMProcessingInstruction: invalid PI signature");
		}
		fLenInStream = (int) (thisInternal.Parser().LastPos - fPosInStream);
		return result;
	}
	
	protected internal override void InternalSaveToStream(short aMethod)
	{
		TElXMLDOMProcessingInstruction thisInternal = this;
		 TElXMLDOMElement dc = null;
		// dc is the document element only when this instruction sits directly under the document.
		if (thisInternal.ParentNode is TElXMLDOMDocument)
		{
			dc = (thisInternal.ParentNode as TElXMLDOMDocument).DocumentElement;
		}
		else
		{
			dc = null;
		}
		// For non-zero methods, an instruction after the root element gets a newline before it,
		// and one before the root gets a newline after it. So a PI ahead of the root saves as
		// "<?...?>" followed by '\n' and then the root.
		if ((aMethod != 0) && dc != null && dc.RelativeIndex < thisInternal.RelativeIndex)
		{
			thisInternal.Parser().Write('\n');
		}
		thisInternal.Parser().Write("<?");
		thisInternal.Parser().Write(fNodeValue);
		thisInternal.Parser().Write("?>");
		if ((aMethod != 0) && dc != null && dc.RelativeIndex > thisInternal.RelativeIndex)
		{
			thisInternal.Parser().Write('\n');
		}
	}
	
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref fNodeValue);
		SBUtils.__Global.ReleaseString(ref fNodeName);
		base.Destroy();
	}
	
	public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
	{
		TElXMLDOMNode result = null;
		result = new TElXMLDOMProcessingInstruction(aCloneOwner);
		(result as TElXMLDOMProcessingInstruction).fNodeName = fNodeName;
		(result as TElXMLDOMProcessingInstruction).fNodeValue = fNodeValue;
		return result;
	}
	
	public string Target
	{
		get
		{
			string result = "";
			result = GetLocalName();
			return result;
		}
	}
	
	public string Data
	{
		get
		{
			string result = "";
			result = GetNodeValue();
			return result;
		}
	}
}
/// <summary>
/// Reads characters from the document codec with one character of lookahead, supports rewinding,
/// and reads injected text through a stack of pushed strings.
/// </summary>
[ComVisible(true)]
public class TElXMLParser : TSBDisposableBase
{
	protected internal TElXMLDOMDocument fDoc;
	/// <summary>
	/// The current lookahead character: already read but not yet consumed by any scanning method.
	/// </summary>
	protected internal char fLast;
	protected internal char[] fBuf;
	protected internal int fBufPtr;
	/// <summary>
	/// The stream position where fLast was read. Setting sPos to it and calling NextChar reads the
	/// same character again, which is how every rewind here works.
	/// </summary>
	protected internal long fLastPos;
	/// <summary>
	/// A stack of TPushedData entries that NextChar reads before the stream. It is created on the
	/// first PushData and stays null until then.
	/// </summary>
	protected internal ArrayList FPushedList;
	protected internal bool FNormalizeNEL;
	/// <summary>
	/// Set when a scanning method consumed the final character at end of stream, where no further
	/// character can replace it in fLast.
	/// </summary>
	protected internal bool FLastCharUsed;
	/// <summary>
	/// An optional output codec; when it is non-null, Write sends output to it instead of the
	/// document codec.
	/// </summary>
	protected internal TElXMLCodec fOEnc;
	protected internal TElXMLCodec fDocEnc;
	protected internal virtual long getSPos()
	{
		long result = 0;
		result = fDocEnc.sPos;
		return result;
	}
	
	protected internal virtual void  setSPos(long aPos)
	{
		fDocEnc.sPos = aPos;
	}
	
	/// <summary>
	/// Frees every pushed entry and empties the list; the list must already exist.
	/// </summary>
	protected internal void  ClearPushedList()
	{
		for (int i = 0, stopVar_i = FPushedList.Count - 1; i <= stopVar_i; i++)
		{
			(FPushedList[i] as TPushedData).Free();
			FPushedList[i] = null;
		}
		FPushedList.Clear();
	}
	
	/// <summary>
	/// fDocEnc is taken from the document's codec. With DoInitStream false, InitStream must be
	/// called before any read, because it loads the first character into fLast.
	/// </summary>
	public TElXMLParser(TElXMLDOMDocument aDoc, bool DoInitStream = true, string DefaultEncoding = "", bool NormNEL = true)
	{
		TElXMLParser thisInternal = this;
		if (!__Global.XMLCharPropsInitialized)
		{
			__Global.InitializeXMLCharProps();
		}
		SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
		fDoc = aDoc;
		fOEnc = null;
		fDocEnc = aDoc.fEnc;
		FNormalizeNEL = NormNEL;
		SBUtils.__Global.SetLength(ref fBuf, 0);
		fBufPtr = 0;
		fLastPos = 0;
		FLastCharUsed = false;
		FPushedList = null;
		if (DoInitStream)
		{
			thisInternal.InitStream(DefaultEncoding);
		}
	}
	
	public override void Destroy()
	{
		TElXMLParser thisInternal = this;
		if (FPushedList != null)
		{
			thisInternal.ClearPushedList();
			object pushedList = FPushedList;
			SBUtils.__Global.FreeAndNil(ref pushedList);
			FPushedList = (ArrayList) pushedList;
		}
		SBUtils.__Global.ReleaseArray(ref fBuf);
		fDoc = null;
		fOEnc = null;
		fDocEnc = null;
		base.Destroy();
	}
	
	public void RaiseExc(string aMsg)
	{
		// The message shows the codec position in decimal and hex, e.g. "at position 26 (0x1A)".
		// That position is already past the lookahead character.
		throw new EXMLDOMSyntax(725042, (int) fDocEnc.sPos, "XML parse error at position " + SBStrUtils.__Global.IntToStr(fDocEnc.sPos) + " (0x" + SBUtils.__Global.IntToHex((int) fDocEnc.sPos, 0) + "): " + aMsg);
	}
	
	/// <summary>
	/// The old codec detects the encoding and the result d replaces it. fDocEnc is cleared before
	/// the old codec is freed, the document and the parser are then both pointed at d, and NextChar
	/// loads the first character.
	/// </summary>
	public void InitStream(string DefaultEncoding = "")
	{
		TElXMLParser thisInternal = this;
		TElXMLCodec d = fDocEnc.Detect(DefaultEncoding);
		d.Stream = null;
		fDocEnc.MigrateTo(d);
		fDocEnc = null;
		object oldEnc = fDoc.fEnc;
		SBUtils.__Global.FreeAndNil(ref oldEnc);
		fDoc.fEnc = (TElXMLCodec) oldEnc;
		fDocEnc = d;
		fDoc.fEnc = d;
		thisInternal.NextChar();
	}
	
	/// <summary>
	/// bufInit, repeated bufAddChar and a final bufFlush build one result string through a
	/// 10240-char scratch buffer. Without the final flush the last chunk is lost, and bufAddChar
	/// needs bufInit to have run first.
	/// </summary>
	public void bufInit(ref string aArg)
	{
		SBUtils.__Global.SetLength(ref fBuf, 10240);
		fBufPtr = 0;
		aArg = "";
	}
	
	public void bufAddChar(ref string aArg, char c)
	{
		TElXMLParser thisInternal = this;
		// A full buffer is appended to aArg and reused from index 0.
		if (fBufPtr >= (fBuf == null ? 0 : fBuf.Length))
		{
			thisInternal.bufFlush(ref aArg);
		}
		fBuf[fBufPtr] = c;
		fBufPtr++;
	}
	
	public void bufFlush(ref string aArg)
	{
		aArg = aArg+ new string(fBuf, 0, fBufPtr);
		fBufPtr = 0;
	}
	
	public void bufFree()
	{
		SBUtils.__Global.SetLength(ref fBuf, 0);
		fBufPtr = 0;
	}
	
	public bool sEOF()
	{
		bool result = false;
		result = fDocEnc.sEOF;
		return result;
	}
	
	/// <summary>
	/// Pushed strings are searched from the top of the stack down, and the first with characters
	/// left supplies fLast. In that case neither fLastPos nor FLastCharUsed changes.
	/// </summary>
	public void NextChar()
	{
		TElXMLParser thisInternal = this;
		if (FPushedList != null)
		{
			for (int i = FPushedList.Count - 1; i >= 0; i--)
			{
				TPushedData d = FPushedList[i] as TPushedData;
				d.LastPos = d.Pos;
				if (d.Pos < (d.Data == null ? 0 : d.Data.Length))
				{
					fLast = d.Data[d.Pos + 0];
					d.Pos = d.Pos + 1;
					return;
				}
			}
		}
		fLastPos = fDocEnc.sPos;
		fLast = fDocEnc.NextChar();
		FLastCharUsed = false;
		// CR LF collapses to one LF, and a lone CR becomes LF. For a lone CR the stream is moved
		// back so the following character isn't lost, e.g. "a\r\nb" and "a\rb" both read as a,
		// '\n', b.
		if (FNormalizeNEL)
		{
			if (fLast == '\r')
			{
				if (!thisInternal.sEOF())
				{
					long nextpos = thisInternal.sPos;
					fLast = fDocEnc.NextChar();
					if (fLast != '\n')
					{
						thisInternal.sPos = nextpos;
					}
				}
				fLast = '\n';
			}
		}
	}
	
	public void PushData(string Data)
	{
		TElXMLParser thisInternal = this;
		thisInternal.PushData(Data, "");
	}
	
	/// <summary>
	/// Returns false, without pushing, when Marker is non-empty and a pushed entry that still has
	/// characters left already carries it.
	/// </summary>
	public bool PushData(string Data, string Marker)
	{
		TElXMLParser thisInternal = this;
		bool result = false;
		if (FPushedList == null)
		{
			FPushedList = new ArrayList();
		}
		// empty ends up as the count of entries below the run of exhausted entries at the top of
		// the stack.
		int empty = FPushedList.Count;
		while (empty > 0 && (FPushedList[empty - 1] as TPushedData).Pos >= ((FPushedList[empty - 1] as TPushedData).Data == null ? 0 : (FPushedList[empty - 1] as TPushedData).Data.Length))
		{
			empty--;
		}
		if ((Marker == null ? 0 : Marker.Length) > 0)
		{
			for (int i = 0, stopVar_i = empty - 1; i <= stopVar_i; i++)
			{
				if ((FPushedList[i] as TPushedData).Marker == Marker)
				{
					result = false;
					return result;
				}
			}
		}
		TPushedData aData = null;
		// If the top entry still has data, a new entry is stacked. Otherwise the first exhausted
		// entry is reused and any above it are freed: for [A live, B done, C done], C is freed and
		// B takes the new data.
		if (empty == FPushedList.Count)
		{
			aData = new TPushedData();
			aData.Data = Data;
			aData.Marker = Marker;
			aData.Pos = 0;
			FPushedList.Add(aData);
		}
		else
		{
			for (int i = empty, stopVar_i = FPushedList.Count - 2; i <= stopVar_i; i++)
			{
				(FPushedList[FPushedList.Count - 1] as TPushedData).Free();
				FPushedList.RemoveAt(FPushedList.Count - 1);
			}
			aData = FPushedList[FPushedList.Count - 1] as TPushedData;
			aData.Data = Data;
			aData.Marker = Marker;
			aData.Pos = 0;
			aData.LastPos = 0;
			aData.StoredPos = 0;
		}
		// Re-reading from LastPos makes the pushed string's first character the lookahead. The
		// character that was there is read again from the stream once the pushed data runs out.
		thisInternal.sPos = thisInternal.LastPos;
		thisInternal.NextChar();
		result = true;
		return result;
	}
	
	public void Write(string aArg)
	{
		TElXMLParser thisInternal = this;
		for (int i = 0, stopVar_i = (aArg == null ? 0 : aArg.Length) - 1; i <= stopVar_i; i++)
		{
			if (fOEnc != null)
			{
				fOEnc.WriteChar(aArg[i + 0]);
			}
			else
			{
				fDocEnc.WriteChar(aArg[i + 0]);
			}
		}
	}
	
	public void Write(char c)
	{
		TElXMLParser thisInternal = this;
		if (fOEnc != null)
		{
			fOEnc.WriteChar(c);
		}
		else
		{
			fDocEnc.WriteChar(c);
		}
	}
	
	/// <summary>
	/// Returns true if at least one blank was consumed. At end of stream the last blank stays in
	/// fLast instead of being consumed.
	/// </summary>
	public bool SkipBlank()
	{
		TElXMLParser thisInternal = this;
		bool result = false;
		while (__Global.isXMLblank(fLast))
		{
			if (thisInternal.sEOF())
			{
				break;
			}
			thisInternal.NextChar();
			result = true;
		}
		return result;
	}
	
	public void ExpectBlank()
	{
		TElXMLParser thisInternal = this;
		if (!thisInternal.SkipBlank())
		{
			thisInternal.RaiseExc("blanks expected");
		}
	}
	
	public void ExpectString(string aArg)
	{
		TElXMLParser thisInternal = this;
		if (!thisInternal.CheckFor(aArg, false))
		{
			thisInternal.RaiseExc("got unexpected string instead of '" + aArg + "'");
		}
	}
	
	/// <summary>
	/// The length of the longest proper prefix of aArg's first p characters that is also their
	/// suffix: where a partial match of p characters falls back to on a mismatch.
	/// </summary>
	private static int MatchFallback(string aArg, int p)
	{
		int k = p - 1;
		while (k > 0 && String.CompareOrdinal(aArg, p - k, aArg, 0, k) != 0)
		{
			k--;
		}
		return k;
	}
	
	/// <summary>
	/// Returns the text before the first occurrence of aArg, which must be non-empty because the
	/// first pass indexes aArg[0]. If aArg never occurs, the text read up to the end is returned,
	/// but the position goes back to where scanning began.
	/// </summary>
	public string UntilString(string aArg, bool LeaveString = false)
	{
		TElXMLParser thisInternal = this;
		string result = "";
		thisInternal.bufInit(ref result);
		int bsp = (int) thisInternal.LastPos;
		int fpos = - 1;
		int p = 0;
		// mpos[j] is the stream position of the j-th character of the current partial match. On a
		// fallback the tail is shifted to the front, so fpos always marks where the surviving
		// match began.
		int[] mpos = new int[(aArg == null ? 0 : aArg.Length)];
		do
		{
			// On a mismatch the partial match falls back to its longest prefix that is also a
			// suffix, and the current character is tried again; fpos holds the start of the latest
			// partial match.
			while (p > 0 && fLast != aArg[p + 0])
			{
				int k = MatchFallback(aArg, p);
				fpos = mpos[p - k];
				Array.Copy(mpos, p - k, mpos, 0, k);
				p = k;
			}
			if (fLast == aArg[p + 0])
			{
				if (p == 0)
				{
					fpos = (int) thisInternal.LastPos;
				}
				mpos[p] = (int) thisInternal.LastPos;
				p++;
			}
			thisInternal.bufAddChar(ref result, fLast);
			if (thisInternal.sEOF())
			{
				FLastCharUsed = true;
				break;
			}
			thisInternal.NextChar();
		}
		while (!(p >= (aArg == null ? 0 : aArg.Length)));
		thisInternal.bufFlush(ref result);
		if (p < (aArg == null ? 0 : aArg.Length))
		{
			thisInternal.sPos = bsp;
			thisInternal.NextChar();
		}
		else
		{
			// The terminator's characters were buffered too, so they are cut off: "abc?>" with
			// aArg "?>" returns "abc".
			SBUtils.__Global.SetLength(ref result, ((result == null ? 0 : result.Length)) - ((aArg == null ? 0 : aArg.Length)));
			// With LeaveString, the position returns to the start of the terminator so that the
			// next read sees it.
			if (LeaveString && fpos > - 1)
			{
				thisInternal.sPos = fpos;
				thisInternal.NextChar();
			}
		}
		return result;
	}
	
	/// <summary>
	/// Skips past the first occurrence of aArg without collecting text; if aArg never occurs, the
	/// position returns to the start.
	/// </summary>
	public void UntilStringSkip(string aArg)
	{
		TElXMLParser thisInternal = this;
		int bsp = (int) thisInternal.LastPos;
		int p = 0;
		do
		{
			// On a mismatch the partial match falls back to its longest prefix that is also a
			// suffix, and the same character is tried again.
			while (p > 0 && fLast != aArg[p + 0])
			{
				p = MatchFallback(aArg, p);
			}
			if (fLast == aArg[p + 0])
			{
				p++;
			}
			if (thisInternal.sEOF())
			{
				FLastCharUsed = true;
				break;
			}
			thisInternal.NextChar();
		}
		while (p < (aArg == null ? 0 : aArg.Length));
		if (p < (aArg == null ? 0 : aArg.Length))
		{
			thisInternal.sPos = bsp;
			thisInternal.NextChar();
		}
	}
	
	/// <summary>
	/// Each Expect entry indexes the global expectation tables, and all candidates are matched
	/// together one character at a time. Returns the index of the longest full match, or -1 if none
	/// matches.
	/// </summary>
	public int CheckForMulti(int[] Expect, bool Recall)
	{
		TElXMLParser thisInternal = this;
		int result = 0;
		int lim = (Expect == null ? 0 : Expect.Length);
		// lives has one bit per candidate; a bit is cleared when its candidate mismatches or
		// matches completely.
		int lives = (int) (Math.Pow(2, lim) - 1);
		long bsp = thisInternal.LastPos;
		long trulypos = 0;
		if (FPushedList != null)
		{
			// Each pushed entry's current read index is saved so that a rewind can also restore
			// the pushed data.
			for (int i = 0, stopVar_i = FPushedList.Count - 1; i <= stopVar_i; i++)
			{
				(FPushedList[i] as TPushedData).StoredPos = (FPushedList[i] as TPushedData).LastPos;
			}
		}
		int maxsuccesses = - 1;
		int p = 0;
		while (lives > 0)
		{
			bool hassomelife = false;
			for (int i = 0, stopVar_i = lim - 1; i <= stopVar_i; i++)
			{
				if ((lives & Convert.ToInt32(Math.Pow(2, i))) > 0)
				{
					if ((unchecked((uint) p) > (uint) (__Global.ExpectationLengthArray[Expect[i + 0]] - 1)) || __Global.ExpectationsArray[Expect[i + 0]][p + 0] != fLast)
					{
						lives &= ~((int) (Math.Pow(2, i)));
					}
					else
					{
						hassomelife = true;
						// A later, longer full match overwrites an earlier one. With candidates of
						// lengths 2 and 4 both matching, the result is the 4-long one.
						if (p == __Global.ExpectationLengthArray[Expect[i + 0]] - 1)
						{
							lives &= ~((int) (Math.Pow(2, i)));
							maxsuccesses = Expect[i + 0];
							// sPos is already past the last matched character, so seeking there
							// and calling NextChar loads the character after the match.
							trulypos = thisInternal.sPos;
						}
					}
				}
			}
			if (hassomelife == false || thisInternal.sEOF())
			{
				break;
			}
			p++;
			thisInternal.NextChar();
		}
		// Without Recall, or with no match, everything is rewound. With Recall, the position is
		// moved back from any longer partial match to the end of the longest full match.
		if (!Recall || maxsuccesses == - 1)
		{
			thisInternal.sPos = bsp;
			if (FPushedList != null)
			{
				for (int i = 0, stopVar_i = FPushedList.Count - 1; i <= stopVar_i; i++)
				{
					(FPushedList[i] as TPushedData).Pos = (FPushedList[i] as TPushedData).StoredPos;
				}
			}
			thisInternal.NextChar();
		}
		else
		{
			if (maxsuccesses >= 0 && trulypos < thisInternal.LastPos)
			{
				thisInternal.sPos = trulypos;
				thisInternal.NextChar();
			}
		}
		result = maxsuccesses;
		return result;
	}
	
	/// <summary>
	/// On success the lookahead is the character after aArg. On failure without Recall, the stream
	/// and pushed data go back to the start; with Recall they stay at the mismatch. An empty aArg
	/// returns false.
	/// </summary>
	public bool CheckFor(string aArg, bool Recall = false)
	{
		TElXMLParser thisInternal = this;
		bool result = false;
		long bsp = thisInternal.LastPos;
		if (FPushedList != null)
		{
			for (int i = 0, stopVar_i = FPushedList.Count - 1; i <= stopVar_i; i++)
			{
				(FPushedList[i] as TPushedData).StoredPos = (FPushedList[i] as TPushedData).LastPos;
			}
		}
		result = false;
		for (int i = 0, stopVar_i = (aArg == null ? 0 : aArg.Length) - 1; i <= stopVar_i; i++)
		{
			result = false;
			if (fLast != aArg[i + 0])
			{
				break;
			}
			// At end of stream the current character can still complete the match if it is aArg's
			// last one; FLastCharUsed records that it was consumed.
			if (thisInternal.sEOF())
			{
				if (i == ((aArg == null ? 0 : aArg.Length)) - 1)
				{
					FLastCharUsed = true;
					result = true;
				}
				break;
			}
			result = true;
			thisInternal.NextChar();
		}
		if (!Recall && !result)
		{
			thisInternal.sPos = bsp;
			if (FPushedList != null)
			{
				for (int i = 0, stopVar_i = FPushedList.Count - 1; i <= stopVar_i; i++)
				{
					(FPushedList[i] as TPushedData).Pos = (FPushedList[i] as TPushedData).StoredPos;
				}
			}
			thisInternal.NextChar();
		}
		return result;
	}
	
	/// <summary>
	/// Collects characters while aFunc accepts them; the first rejected character stays as the
	/// lookahead.
	/// </summary>
	public string GetWhile(TElXMLValidationFunc aFunc)
	{
		TElXMLParser thisInternal = this;
		string result = "";
		thisInternal.bufInit(ref result);
		while (aFunc.Invoke(fLast))
		{
			thisInternal.bufAddChar(ref result, fLast);
			if (thisInternal.sEOF())
			{
				FLastCharUsed = true;
				break;
			}
			thisInternal.NextChar();
		}
		thisInternal.bufFlush(ref result);
		return result;
	}
	
	public string GetWhile(int aCharKind)
	{
		TElXMLParser thisInternal = this;
		string result = "";
		thisInternal.bufInit(ref result);
		// XMLCharProps maps a character code to class bits; a character is accepted if it shares
		// any bit with aCharKind.
		while ((__Global.XMLCharProps[(int) fLast] & aCharKind) > 0)
		{
			thisInternal.bufAddChar(ref result, fLast);
			if (thisInternal.sEOF())
			{
				FLastCharUsed = true;
				break;
			}
			thisInternal.NextChar();
		}
		thisInternal.bufFlush(ref result);
		return result;
	}
	
	/// <summary>
	/// Collects characters until aFunc accepts one, which is left as the lookahead and not
	/// included.
	/// </summary>
	public string GetUntil(TElXMLValidationFunc aFunc)
	{
		TElXMLParser thisInternal = this;
		string result = "";
		thisInternal.bufInit(ref result);
		while (!aFunc.Invoke(fLast))
		{
			thisInternal.bufAddChar(ref result, fLast);
			if (thisInternal.sEOF())
			{
				FLastCharUsed = true;
				break;
			}
			thisInternal.NextChar();
		}
		thisInternal.bufFlush(ref result);
		return result;
	}
	
	public string GetUntil(int aCharKind)
	{
		TElXMLParser thisInternal = this;
		string result = "";
		thisInternal.bufInit(ref result);
		while ((__Global.XMLCharProps[(int) fLast] & aCharKind) == 0)
		{
			thisInternal.bufAddChar(ref result, fLast);
			if (thisInternal.sEOF())
			{
				FLastCharUsed = true;
				break;
			}
			thisInternal.NextChar();
		}
		thisInternal.bufFlush(ref result);
		return result;
	}
	
	/// <summary>
	/// Like GetUntil, but discards the characters.
	/// </summary>
	public void GetUntilSkip(TElXMLValidationFunc aFunc)
	{
		TElXMLParser thisInternal = this;
		while (!aFunc.Invoke(fLast))
		{
			if (thisInternal.sEOF())
			{
				FLastCharUsed = true;
				break;
			}
			thisInternal.NextChar();
		}
	}
	
	public void GetUntilSkip(int aCharKind)
	{
		TElXMLParser thisInternal = this;
		while ((__Global.XMLCharProps[(int) fLast] & aCharKind) == 0)
		{
			if (thisInternal.sEOF())
			{
				FLastCharUsed = true;
				break;
			}
			thisInternal.NextChar();
		}
	}
	
	/// <summary>
	/// Returns false without consuming anything and leaves aArg unchanged when the lookahead can't
	/// start a name. Otherwise it returns that character plus the following run of class-128
	/// characters.
	/// </summary>
	public bool GetNMtok(ref string aArg)
	{
		TElXMLParser thisInternal = this;
		bool result = false;
		if (!__Global.isXMLnmtok1(fLast))
		{
			return result;
		}
		aArg = new string(fLast, 1);
		thisInternal.NextChar();
		aArg = aArg+ thisInternal.GetWhile(128);
		return true;
	}
	
	/// <summary>
	/// The codec's read position, which is just past the lookahead character. Setting it and then
	/// calling NextChar is the seek idiom used throughout.
	/// </summary>
	public long sPos
	{
		get
		{
			long result = 0;
			result = getSPos();
			return result;
		}
		
		set
		{
			setSPos(value);
		}
	}
	
	/// <summary>
	/// Where the current lookahead character starts in the stream; rewinds use it as their target.
	/// </summary>
	public long LastPos
	{
		get
		{
			long result = 0;
			result = fLastPos;
			return result;
		}
	}
	
	public char Last
	{
		get
		{
			char result = (char) 0;
			result = fLast;
			return result;
		}
	}
	
	public bool NormalizeNEL
	{
		get
		{
			bool result = false;
			result = FNormalizeNEL;
			return result;
		}
		
		set
		{
			FNormalizeNEL = value;
		}
	}
	
	public TElXMLCodec OEnc
	{
		get
		{
			TElXMLCodec result = null;
			result = fOEnc;
			return result;
		}
		
		set
		{
			fOEnc = value;
		}
	}
}
}

/*
 * Holds a whole XML document as a node tree and moves it to and from streams, files and strings.
 * Loading frees the old children, builds a UTF-8 decoder and a parser over the input, and calls
 * ParseFromStream. That call reads the optional XML declaration in ParseStartUp, which may swap
 * the decoder for the declared charset, and then ParseInnerXMLFromStream appends the top-level
 * nodes one by one. Saving points the parser's output codec at the target and has
 * InternalSaveToStream write an optional declaration before the children. The fEnc and fParser
 * fields are shared state that these paths create, swap and free, so their order matters.
 */
using System;
using System.IO;

using SBUtils;
using SBStrUtils;
using SBXMLDefs;
using SBXMLCharsets;

namespace SBXMLCore
{
	/// <summary>
	///Represents an entire XML document. Conceptually, it is the root of the document tree, and provides the primary access to the document's data.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElXMLDOMDocument : TElXMLDOMNode
	{
		/// <summary>
		/// Class-reference style factory: a single shared instance that creates new documents and
		/// reports the concrete type, so callers can build documents without naming the class.
		/// </summary>
		public class MetaClass
		{
			internal static readonly MetaClass fInstance;

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public virtual object @new()
			{ return new TElXMLDOMDocument(); }

			public virtual Type ActualType
			{
				get
				{
					return typeof(TElXMLDOMDocument);
				}
			}
		}

		/// <summary>
		/// Returned by Impl and copied by Clone; nothing in this class assigns it otherwise.
		/// </summary>
		protected internal TElXMLDOMImplementation fImplementation;
		
		/// <summary>
		/// Version from the XML declaration; an empty value means none was read, and
		/// InternalSaveToStream then decides whether to write a declaration at all.
		/// </summary>
		protected internal string FXMLVersion;
		
		/// <summary>
		/// Encoding name as written in the loaded declaration, or empty when absent; compared
		/// case-insensitively with the output encoding when saving.
		/// </summary>
		protected internal string FOriginalEncoding;

		/// <summary>
		/// Standalone flag: -1 when absent, 0 for "no" and 1 for "yes", as set by ParseStartUp.
		/// </summary>
		protected internal int FStandAlone;

		/// <summary>
		/// Input codec the parser reads from; ParseStartUp may replace it with the declared
		/// charset, and SetInnerXML swaps it temporarily.
		/// </summary>
		protected internal TElXMLCodec fEnc;

		/// <summary>
		/// Created on demand by loading, saving and inner-XML access; some paths free it afterwards
		/// and others leave it in place.
		/// </summary>
		protected internal TElXMLParser fParser;
		
		protected internal bool FWriteBOM;
		
		protected internal TElXMLNamespaceMap FDefaultNSMap;

		/// <summary>
		/// Predefined attribute binding the xml prefix to the W3C XML namespace URI, created once
		/// per document and freed in Destroy.
		/// </summary>
		protected internal TElXMLDOMAttr FXmlNS;
		protected internal TElXMLDOMNode fFirstChild;
		protected internal TElXMLDOMNode fLastChild;
		protected internal TElXMLDOMNodeList fChildNodes;

		/// <summary>
		/// Boxes the reference so the library FreeAndNil, which takes a ref object, can be reused
		/// for any class type; whatever the call leaves in the variable is cast back into the typed
		/// field.
		/// </summary>
		private static void FreeAndNil<T>(ref T obj) where T : class
		{
			object o = obj;
			SBUtils.__Global.FreeAndNil(ref o);
			obj = (T)o;
		}

		protected internal override int GetNodeType()
		{
			return (int)TNodeType.ntDocumentNode;
		}

		protected internal override string GetLocalName()
		{
			return "#document";
		}

		protected internal override TElXMLDOMNode GetFirstChild()
		{
			return fFirstChild;
		}

		protected internal override TElXMLDOMNode GetLastChild()
		{
			return fLastChild;
		}

		protected internal override void SetFirstChild(TElXMLDOMNode Node)
		{
			fFirstChild = Node;
		}

		protected internal override void SetLastChild(TElXMLDOMNode Node)
		{
			fLastChild = Node;	
		}

		/// <summary>
		/// Resets both list ends after the base clears the children, so GetFirstChild and
		/// GetLastChild do not return stale nodes.
		/// </summary>
		protected internal override void ClearChilds()
		{
			base.ClearChilds();
			fFirstChild = null;
			fLastChild = null;
		}

		/// <summary>
		/// Built lazily with the "*" filter and cached, so every call returns the same list object;
		/// Destroy frees it.
		/// </summary>
		protected internal override TElXMLDOMNodeList GetChildNodes()
		{
			if (fChildNodes == null)
			{
				fChildNodes = new TElXMLDOMNodeList(this, "*", false);
			}

			return fChildNodes;
		}

		/// <summary>
		/// Reads top-level nodes until the parser reports end of input. Each pass asks
		/// CheckForMulti which of four openers comes next (DOCTYPE, processing instruction,
		/// comment, tag), creates an empty node of that kind, lets the node parse itself, then
		/// appends it. Anything else is taken as a run of text and appended as a text node.
		/// </summary>
		protected internal void ParseInnerXMLFromStream(short Mode)
		{
			string tagName = null;
            TElXMLDOMNode child = null;
            bool dtdAdded = false;
			try
			{
				while(!Parser().sEOF())
				{
					int state = Parser().CheckForMulti(new int[4]{(int)ilByte.ilDOCTYPEOpen,(int)ilByte.ilPIOpen,(int)ilByte.ilComBegin,(int)ilByte.ilTagBegin},true);
					
					// Only one DOCTYPE is allowed; a second one raises instead of being parsed.
					if (state == (int)ilByte.ilDOCTYPEOpen)
					{
						if (dtdAdded)
						{
							Parser().RaiseExc("TElXMLDOMDocument: duplicate DTD");
						}

						child = new TElXMLDOMDocumentType(this);

						// A failed DTD parse frees the node before raising, so it is never
						// attached to the tree.
						if (!child.ParseFromStream(Mode, false))
						{
                            FreeAndNil(ref child);

							Parser().RaiseExc("TElXMLDOMDocument: DTD parsing error");
						}

						dtdAdded = true;

						this.AppendChild(child);
						
						continue;
					}

					if (state == (int)ilByte.ilPIOpen)
					{
						// The placeholder target " " is non-empty because
						// CreateProcessingInstruction rejects an empty target; ParseFromStream
						// then replaces it with the real one.
						child = this.CreateProcessingInstruction(" ", ""); 
					}
					else
					{
						if (state == (int)ilByte.ilComBegin)
						{
							child = this.CreateComment("");
						}
						else
						{
							if (state == (int)ilByte.ilTagBegin)
							{
								// Same idea: a non-empty placeholder name gets past the empty-name
								// check in CreateElementNS and is overwritten when the element
								// parses its tag.
								child = this.CreateElementNS("", " ");
							}
							else
							{
								// No known opener matched, so the characters are collected as
								// text; an empty run means the parser is stuck on something it
								// cannot read, and that is reported as a missing element.
								tagName = Parser().GetWhile(1);

								try
								{
									if (string.IsNullOrEmpty(tagName))
									{
										Parser().RaiseExc("TElXMLDOMDocument: element expected");
									}
									
									this.AppendChild(fOwnerDocument.CreateTextNode(tagName));
								}
								finally
								{
									tagName = null;
								}

								continue;
							}
						}
					}

					// Shared by the PI, comment and element branches: on failure the new node is
					// freed and never appended.
					if (!child.ParseFromStream(Mode, false))
					{
                        FreeAndNil(ref child);
						Parser().RaiseExc("TElXMLDOMDocument: parsing error");
					}

					this.AppendChild(child);
				}

				// When the loop ends with the parser's last character still unused, it belongs to
				// trailing text; a text node is appended first and then parses that leftover
				// input.
				if (!Parser().FLastCharUsed)
				{
					child = fOwnerDocument.CreateTextNode("");
					this.AppendChild(child);
					if (!child.ParseFromStream(Mode, false))
					{
						Parser().RaiseExc("TElXMLDOMDocument: parsing error");
					}
				}
			}
			finally
			{
				tagName = null;
			}
		}

		/// <summary>
		/// With aReload the existing children re-read their content from the stream; otherwise the
		/// declaration is parsed first and then the body, and the order matters because
		/// ParseStartUp may change the decoder that the body is read with.
		/// </summary>
		protected internal override bool ParseFromStream(short Mode, bool aReload)
		{
			if (aReload)
			{
				ReloadChildrenFromStream(Mode);
			}
			else
			{
				ParseStartUp();
				ParseInnerXMLFromStream(Mode);
			}
			return true;
		}

		/// <summary>
		/// Writes through the parser's output codec when one is set and falls back to fEnc
		/// otherwise; the same codec supplies the encoding name used in the header checks.
		/// </summary>
		protected internal override void InternalSaveToStream(short aMethod)
		{
			string encodingName = null;
			string tmpStr = null;
			try
			{
				if (Parser().fOEnc != null)
				{
					Parser().fOEnc.WriteStartup();
				}
				else
				{
					fEnc.WriteStartup();
				}

                if (Parser().fOEnc != null)
                {
                    encodingName = Parser().fOEnc.Name;
                }
                else
                {
                    encodingName = fEnc.Name;
                }

                // Both canonical methods accept only UTF-8 or UTF-16 output, compared
                // case-insensitively, even though the message mentions UTF-8 alone.
                if ((((aMethod == (short)TXMLDOMSaveMethod.xmlmCanonical) || (aMethod == (short)TXMLDOMSaveMethod.xmlmCanonicalWOComments)) && (SBStrUtils.__Global.StringToLowerInvariant(encodingName) != "utf-8")) && (SBStrUtils.__Global.StringToLowerInvariant(encodingName) != "utf-16"))
				{
					throw new EElXMLEncodingError(725055, "Canonical form must be encoded in UTF-8");
				}

				tmpStr = FXMLVersion;

				// Without a stored version, a "1.0" declaration is still written when the output
				// encoding differs from the loaded one, unless nothing was declared and the output
				// is UTF-8. Example: declaration-less input saved as "utf-16" gets a header; the
				// same input saved as "utf-8" gets none.
				if (string.IsNullOrEmpty(tmpStr))
				{
					if ((SBStrUtils.__Global.StringToLowerInvariant(FOriginalEncoding) != SBStrUtils.__Global.StringToLowerInvariant(encodingName)) && (!string.IsNullOrEmpty(FOriginalEncoding) || SBStrUtils.__Global.StringToLowerInvariant(encodingName) != "utf-8"))
					{
						tmpStr = "1.0";
					}
				}

				// Canonical output never carries an XML declaration, whatever the version.
				if (!string.IsNullOrEmpty(tmpStr) && aMethod != (short)TXMLDOMSaveMethod.xmlmCanonical && aMethod != (short)TXMLDOMSaveMethod.xmlmCanonicalWOComments)
				{
					Parser().Write("<?xml version=\"" + tmpStr + "\"");

					if (!string.IsNullOrEmpty(encodingName))
					{
						Parser().Write(" encoding=\"" + encodingName + "\"");
					}

					// The standalone pseudo-attribute is written only when the loaded declaration
					// had one, or when FStandAlone was set elsewhere.
					if (FStandAlone > -1)
					{
						Parser().Write(" standalone=\"" + GetStandAloneString() + "\"");
					}

					Parser().Write("?>");
					// Traditional and ClassicGUI output keep the declaration and the first child
					// on one line; every other method adds a line feed.
					if (aMethod != (short)TXMLDOMSaveMethod.xmlmTraditional && aMethod != (short)TXMLDOMSaveMethod.xmlmClassicGUI)
					{
						Parser().Write('\n');
					}
				}

				SaveChildrenToStream(aMethod);
			}
			finally
			{
				encodingName = null;
				tmpStr = null;
			}
		}

		/// <summary>
		/// First element among the top-level children, skipping DTD, comments and PIs; null when
		/// the document has no element yet.
		/// </summary>
		protected internal TElXMLDOMElement GetDocumentElement()
		{
			TElXMLDOMDocument Doc = this;
			TElXMLDOMElement Result = null;
			TElXMLDOMNode Child = Doc.FirstChild;
			while (Child != null)
			{
				if(Child.NodeType == (int)TNodeType.ntElementNode)
				{
					Result = Child as TElXMLDOMElement;
					return Result;
				}
				Child = Child.NextSibling;
			}

			return Result;
		}

		/// <summary>
		/// Same linear scan as GetDocumentElement, for the first DTD node.
		/// </summary>
		protected internal TElXMLDOMDocumentType GetDocumentType()
		{
			TElXMLDOMDocument Doc = this;
			TElXMLDOMDocumentType Result = null;
			TElXMLDOMNode Child = Doc.FirstChild;
			while (Child != null)
			{
				if (Child.NodeType == (int)TNodeType.ntDTDNode)
				{
					Result = Child as TElXMLDOMDocumentType;
					return Result;
				}
				Child = Child.NextSibling;
			}

			return Result;
		}

		/// <summary>
		/// Serializes each top-level child in traditional mode into a string codec and returns the
		/// collected text. A missing parser is created here and kept afterwards.
		/// </summary>
		protected internal string GetInnerXML()
		{
			string result;

			if (!HasChildNodes())
			{
				result = "";
				return result;
			}

			if (fParser == null)
			{
                fParser = new TElXMLParser(OwnerDocument, false, "", true);
			}

			TElXMLStringCodec outputCodec = new TElXMLStringCodec();
			try
			{
				fParser.fOEnc = outputCodec;

				TElXMLDOMNode child = fFirstChild;
				while (child != null)
				{
					child.InternalSaveToStream((short) TXMLDOMSaveMethod.xmlmTraditional);

					child = child.NextSibling;
				}

				result = outputCodec.Data;
			}
			finally
			{
				// The output codec is detached before it is freed, so a later save cannot write
				// through a freed codec.
				fParser.fOEnc = null;
				FreeAndNil(ref outputCodec);
			}

			return result;
		}

		/// <summary>
		/// Replaces all children with nodes parsed from Value. Input is switched to a string codec
		/// for the parse, and the previous codec and read position are restored afterwards, so a
		/// document still attached to a stream can keep reading it.
		/// </summary>
		protected internal void SetInnerXML(string Value)
		{
			TElXMLDOMDocument Doc = this;

			// Old children are freed outright rather than detached, so references held elsewhere
			// become invalid.
			if (HasChildNodes())
			{
				TElXMLDOMNode child = fFirstChild, next;
				while (child != null)
				{
					next = child.NextSibling;
					FreeAndNil(ref child);
					child = next;
				}
				fFirstChild = null;
				fLastChild = null;
			}

			// Null or empty input leaves the document with no children.
			if (string.IsNullOrEmpty(Value))
			{
				return;
			}

			bool needFreeParser;
			if (fParser == null)
			{
		        fParser = new TElXMLParser(Doc.OwnerDocument, false, "", true);
                needFreeParser = true;
			}
			else
			{
				needFreeParser = false;
			}
			TElXMLCodec oldEnc = fEnc;
			TElXMLStringCodec e = new TElXMLStringCodec();

			long position = 0;
			try
			{
				e.Data = Value;
				// The current read position is saved so the stream-backed parser can be moved back
				// to it in the finally block.
				position = fParser.LastPos;
				fEnc = e;
				fParser.fDocEnc = e;
				// The parser starts at the beginning of the string, and NextChar primes the first
				// character before parsing. ParseStartUp is not called, so an XML declaration in
				// Value is not read as a declaration.
				fParser.sPos = 0;
				fParser.NextChar();
				Doc.ParseInnerXMLFromStream((short)ilByte.ilASCII7);
			}
			finally
			{
				fOwnerDocument.fEnc = oldEnc;
				fParser.fDocEnc = oldEnc;
				FreeAndNil(ref e);
				// The position is restored only when a previous codec existed; with none, there is
				// no stream to return to.
				if (oldEnc != null)
				{
					fParser.sPos = position;
					fParser.NextChar();
				}
				// A parser created just for this call is freed; an existing one is left to its
				// owner.
				if (needFreeParser) 
				{
					FreeAndNil(ref fParser);
				}
			}
		}

		/// <summary>
		/// A new document starts with version "1.0", so saving one that was built in code writes a
		/// declaration; ParseStartUp clears the version when loading.
		/// </summary>
		public TElXMLDOMDocument()
			:base(null)
		{
			fOwnerDocument = this;
			FOriginalEncoding = SBXMLDefs.__Global.EmptyXMLString;
			FXMLVersion = "1.0";
			FStandAlone = -1;
			fFirstChild = null;
			fLastChild = null;
			fChildNodes = null;
			FXmlNS = new TElXMLDOMAttr(this);
			FXmlNS.fPrefix = "xmlns";
			FXmlNS.fNodeName = "xml";
			FXmlNS.NodeValue = "http://www.w3.org/XML/1998/namespace";

			fEnc = null;
			fParser = null;
			FDefaultNSMap = null;
			fImplementation = null;
			FWriteBOM = true;
		}

		/// <summary>
		/// Frees every helper object the document owns before the base class tears down the node
		/// tree.
		/// </summary>
		public override void Destroy()
		{
			if (fChildNodes != null)
			{
				FreeAndNil(ref fChildNodes);
			}
			FreeAndNil(ref fEnc);
			FreeAndNil(ref fParser);
			FreeAndNil(ref FDefaultNSMap);
			FreeAndNil(ref FXmlNS);
			FOriginalEncoding = null;
            FXMLVersion = null;
			base.Destroy();
		}

		public void LoadFromStream(System.IO.Stream aStream)
		{
			TElXMLDOMDocument Doc = this;
			Doc.LoadFromStream(aStream, "", true);
		}

		/// <summary>
		/// Frees any previous codec and parser and removes the children from last to first. Reading
		/// starts as UTF-8, and the parser is given DefaultEncoding, or "utf-8" when it is empty.
		/// Codec and parser are freed after parsing, which leaves the document detached from the
		/// stream.
		/// </summary>
		public void LoadFromStream(System.IO.Stream aStream, string DefaultEncoding, bool NormalizeNEL = true)
		{
			TElXMLDOMDocument Doc = this;
			FreeAndNil(ref fEnc);
			FreeAndNil(ref fParser);
			while (fLastChild != null)
			{
				RemoveChild(fLastChild);
			}

			// The initial decoder is always UTF-8; a different declared encoding makes
			// ParseStartUp migrate to the matching codec.
			fEnc = new TElXMLUTF8Codec();
			fEnc.Stream = aStream;
			if (!string.IsNullOrEmpty(DefaultEncoding))
			{
				fParser = new TElXMLParser(this, true, DefaultEncoding, NormalizeNEL);
			}
			else
			{
				fParser = new TElXMLParser(this, true, "utf-8", NormalizeNEL);
			}

			Doc.SafeParseFromStream((short)ilByte.ilASCII7, false);

			FreeAndNil(ref fEnc);
			FreeAndNil(ref fParser);
		}

		public void LoadFromStream(System.IO.Stream aStream, bool OwnStream, short DataToLoad)
		{
			TElXMLDOMDocument Doc = this;
			Doc.LoadFromStream(aStream, OwnStream, DataToLoad, "", true);
		}

		/// <summary>
		/// Same reset and setup as the other overload, but the caller chooses what to load and
		/// whether the codec takes the stream via its constructor. Codec and parser are left in
		/// place after parsing, so the document stays attached to the stream.
		/// </summary>
		public void LoadFromStream(System.IO.Stream aStream, bool OwnStream, short DataToLoad, string DefaultEncoding, bool NormalizeNEL = true)
		{
			TElXMLDOMDocument Doc = this;
			FreeAndNil(ref fEnc);
			FreeAndNil(ref fParser);
			while (fLastChild != null)
			{
				RemoveChild(fLastChild);
			}
			if( OwnStream )
			{
				fEnc = new TElXMLUTF8Codec(aStream);
			}
			else
			{
				fEnc = new TElXMLUTF8Codec();
				fEnc.Stream = aStream;
			}

			if (!string.IsNullOrEmpty(DefaultEncoding))
			{
				fParser = new TElXMLParser(this, true, DefaultEncoding, NormalizeNEL);
			}
			else
			{
                fParser = new TElXMLParser(this, true, "utf-8", NormalizeNEL);
			}


			Doc.SafeParseFromStream(DataToLoad, false);
		}

		public void SaveToStream(System.IO.Stream aStream)
		{
			TElXMLDOMDocument Doc = this;
			Doc.SaveToStream(aStream, (short)TXMLDOMSaveMethod.xmlmTraditional, "");
		}
		
		public void SaveToStream(System.IO.Stream aStream, short aMethod)
		{
			TElXMLDOMDocument Doc = this;
			Doc.SaveToStream(aStream, aMethod, "");
		}

		/// <summary>
		/// A null aEncoding means a private UTF-8 codec that honours WriteBOM and is freed
		/// afterwards. A caller's codec is flushed and detached but not freed, since the caller
		/// owns it.
		/// </summary>
		public void SaveToStream(System.IO.Stream aStream, short aMethod, TElXMLCodec aEncoding)
		{
			TElXMLDOMDocument Doc = this;

			// A parser created here for writing is not freed afterwards and stays in fParser.
			if (fParser == null)
			{
                fParser = new TElXMLParser(this, false, "", true);
			}

			if (aEncoding == null)
			{
				fParser.fOEnc = new TElXMLUTF8Codec();
				((TElXMLUTF8Codec)fParser.fOEnc).WriteBOM = FWriteBOM;
			}
			else
			{
				fParser.fOEnc = aEncoding;
			}
			
			fParser.fOEnc.Stream = aStream;

			try
			{
				Doc.SafeSaveToStream(aMethod);
			}
			finally
			{
				if (aEncoding == null)
				{
					FreeAndNil(ref fParser.fOEnc);
				}
				else
				{
					aEncoding.Flush();
					fParser.fOEnc = null;
				}
			}
		}
		
		/// <summary>
		/// Looks up the output codec by charset name, or uses UTF-8 when the name is empty; the
		/// WriteBOM setting applies either way, and the codec is always freed after the save.
		/// </summary>
		public void SaveToStream(System.IO.Stream aStream, short aMethod, string aCharset)
		{
			TElXMLDOMDocument Doc = this;

            if (fParser == null)
			{
                fParser = new TElXMLParser(this, false, "", true);
			}

			if (!string.IsNullOrEmpty(aCharset))
			{
				fParser.fOEnc = TElXMLCodec.MetaClass.Instance.GetCodec(aCharset);
			}
			else
			{
				fParser.fOEnc = new TElXMLUTF8Codec();
			}
			fParser.fOEnc.WriteBOM = FWriteBOM;
			fParser.fOEnc.Stream = aStream;

			try
			{
				Doc.SafeSaveToStream((aMethod));
			}
			finally
			{
				FreeAndNil(ref fParser.fOEnc);
			}
		}

		public void LoadFromFile(string aFileName)
		{
			TElXMLDOMDocument Doc = this;
			Doc.LoadFromFile(aFileName, "", true);
		}

		public void LoadFromFile(string aFileName, string DefaultEncoding, bool NormalizeNEL = true)
		{
			TElXMLDOMDocument Doc = this;
			System.IO.Stream stream = new FileStream(aFileName, FileMode.Open, FileAccess.Read);

			try
			{
				Doc.LoadFromStream(stream, DefaultEncoding, NormalizeNEL);
			}
			finally
			{
				FreeAndNil(ref stream);
			}
		}

		public void LoadFromFile(string aFileName, short DataToLoad)
		{
			TElXMLDOMDocument Doc = this;
			Doc.LoadFromFile(aFileName, DataToLoad, "", true);
		}

		/// <summary>
		/// The file stream is handed over with OwnStream set and is not freed here, since the
		/// document keeps using it after the load.
		/// </summary>
		public void LoadFromFile(string aFileName, short DataToLoad, string DefaultEncoding, bool NormalizeNEL = true)
		{
			TElXMLDOMDocument Doc = this;
			System.IO.Stream stream = new FileStream(aFileName, FileMode.Open, FileAccess.Read);
			Doc.LoadFromStream(stream, true, DataToLoad, DefaultEncoding, NormalizeNEL);
		}

		public void SaveToFile(string aFileName)
		{
			TElXMLDOMDocument Doc = this;
			Doc.SaveToFile(aFileName, (short)TXMLDOMSaveMethod.xmlmTraditional, "");
		}
		
		public void SaveToFile(string aFileName, short aMethod)
		{
			TElXMLDOMDocument Doc = this;
			Doc.SaveToFile(aFileName, aMethod, "");
		}
		
		public void SaveToFile(string aFileName, short aMethod, TElXMLCodec aEncoding)
		{
			TElXMLDOMDocument Doc = this;
			// FileMode.Create replaces any existing file, and the stream is freed even when the
			// save throws.
			System.IO.Stream stream = new FileStream(aFileName, FileMode.Create, FileAccess.ReadWrite);

			try
			{
				Doc.SaveToStream(stream, aMethod, aEncoding);
			}
			finally
			{
				FreeAndNil(ref stream);
			}
		}

		public void SaveToFile(string aFileName, short aMethod, string aCharset)
		{
			TElXMLDOMDocument Doc = this;
			System.IO.Stream stream = new FileStream(aFileName, FileMode.Create, FileAccess.ReadWrite);

			try
			{
				Doc.SaveToStream(stream, aMethod, aCharset);
			}
			finally
			{
				FreeAndNil(ref stream);
			}
		}

		/// <summary>
		/// Asks every top-level node to re-read its content from the stream; this depends on the
		/// codec and parser still being attached, as the DataToLoad load overloads leave them.
		/// </summary>
		public void ReloadAll()
		{
			TElXMLDOMDocument Doc = this;

			TElXMLDOMNode Node = Doc.FirstChild;
			while (Node != null)
			{
				Node.ParseFromStream((short)ilByte.ilASCII7, true);
				Node = Node.NextSibling;
			}
		}

		/// <summary>
		/// Expands the reference through the document's DTD; without a DTD it returns the empty XML
		/// string.
		/// </summary>
		public string LookupEntityByRef(string aRef)
		{
			TElXMLDOMDocument Doc = this;
			string result = SBXMLDefs.__Global.EmptyXMLString;

			TElXMLDOMDocumentType DT = Doc.DocumentType;
			if(DT != null)
			{
				result = DT.ExpandEntityByRef(aRef);
			}
			return result;
		}

		/// <summary>
		/// Splits a qualified name into prefix and local name; an empty local part throws, and no
		/// namespace URI is set.
		/// </summary>
		public virtual TElXMLDOMElement CreateElement(string TagName)
		{
			TElXMLDOMElement Result = new TElXMLDOMElement(this);
			Result.fPrefix = SBXMLCore.__Global.XMLGetPrefix(TagName);
			Result.fNodeName = SBXMLCore.__Global.XMLGetLocalName(TagName);
			if (string.IsNullOrEmpty(Result.fNodeName))
			{
				throw new EXMLDOMSyntax(725044, "CreateElement w/ empty tag name");
			}
			return Result;
		}

		public TElXMLDOMDocumentFragment CreateDocumentFragment()
		{
			return new TElXMLDOMDocumentFragment(this);
		}

		public TElXMLDOMText CreateTextNode(string Data)
		{
			TElXMLDOMText Result = new TElXMLDOMText(this);
			Result.fNodeValue = Data;
			return Result;
		}

		public TElXMLDOMComment CreateComment(string Data)
		{
			TElXMLDOMComment Result = new TElXMLDOMComment(this);
			Result.fNodeValue = Data;
			return Result;
		}

		public virtual TElXMLDOMAttr CreateAttribute(string Name)
		{
			TElXMLDOMAttr Result = new TElXMLDOMAttr(this);
			Result.fPrefix = SBXMLCore.__Global.XMLGetPrefix(Name);
			Result.fNodeName = SBXMLCore.__Global.XMLGetLocalName(Name);
			if (string.IsNullOrEmpty(Result.fNodeName))
			{
				throw new EXMLDOMSyntax(725045, "CreateAttributeNS w/ empty name");
			}
			return Result;
		}

		public TElXMLDOMNodeList GetElementsByTagName(string TagName)
		{
			return new TElXMLDOMNodeList(this, TagName, false, false, false);
		}

		public TElXMLDOMNodeList GetElementsByTagName(string TagName, bool Deep)
		{
			return new TElXMLDOMNodeList(this, TagName, false, Deep, false);
		}

		/// <summary>
		/// A clone made with this document as its owner; the source node and its own document are
		/// left unchanged.
		/// </summary>
		public TElXMLDOMNode ImportNode(TElXMLDOMNode aNode, bool Deep)
		{
			return aNode.CloneNode(Deep, this);
		}

		/// <summary>
		/// Stores the namespace URI as given, with no check that it matches the prefix, then
		/// applies the same empty-name rule as CreateElement.
		/// </summary>
		public virtual TElXMLDOMElement CreateElementNS(string aNSURI, string aName)
		{
			TElXMLDOMElement Result = new TElXMLDOMElement(this);
			Result.fNamespaceURI = aNSURI;
			Result.fPrefix = SBXMLCore.__Global.XMLGetPrefix(aName);
			Result.fNodeName = SBXMLCore.__Global.XMLGetLocalName(aName);
			if (string.IsNullOrEmpty(Result.fNodeName))
			{
				throw new EXMLDOMSyntax(725044, "CreateElementNS w/ empty tag name");
			}
			return Result;
		}

		public virtual TElXMLDOMAttr CreateAttributeNS(string aNSURi, string aName)
		{
			TElXMLDOMAttr Result = new TElXMLDOMAttr(this);
			Result.fNamespaceURI = aNSURi;
			Result.fPrefix = SBXMLCore.__Global.XMLGetPrefix(aName);
			Result.fNodeName = SBXMLCore.__Global.XMLGetLocalName(aName);
			if (string.IsNullOrEmpty(Result.fNodeName))
			{
				throw new EXMLDOMSyntax(725045, "CreateAttributeNS w/ empty name");
			}
			return Result;
		}

		public TElXMLDOMNodeList GetElementsByTagNameNS(string aNSURi, string aName)
		{
			return new TElXMLDOMNodeList(this, aNSURi, aName, false, false, false);
		}

		public TElXMLDOMNodeList GetElementsByTagNameNS(string aNSURi, string aName, bool Deep)
		{
			return new TElXMLDOMNodeList(this, aNSURi, aName, false, Deep, false);
		}

		/// <summary>
		/// Null when there is no root element; otherwise a depth-first search below the root.
		/// </summary>
		public TElXMLDOMElement GetElementByID(string aElementID)
		{
			TElXMLDOMDocument Doc = this;

			var result = Doc.DocumentElement != null ? FindElementById(Doc.DocumentElement, aElementID) as TElXMLDOMElement : null;
			return result;
		}

		/// <summary>
		/// Entity names are stored whole, with no prefix split.
		/// </summary>
		public TElXMLDOMEntity CreateEntity(string Data)
		{
			TElXMLDOMEntity Result = new TElXMLDOMEntity(this);
			Result.fNodeName = Data;
			if (string.IsNullOrEmpty(Result.fNodeName))
			{
				throw new EXMLDOMSyntax(725045, "CreateEntity w/ empty name");
			}
			return Result;
		}

		public virtual TElXMLDOMCDATASection CreateCDATASection(string Data)
		{
			TElXMLDOMCDATASection Result = new TElXMLDOMCDATASection(this);
			Result.fNodeValue = Data;
			return Result;
		}

		public virtual TElXMLDOMProcessingInstruction CreateProcessingInstruction(string Target, string Data)
		{
			TElXMLDOMProcessingInstruction Result = new TElXMLDOMProcessingInstruction(this);
			Result.fNodeName = Target;
			Result.fNodeValue = Data;
			if (string.IsNullOrEmpty(Result.fNodeName))
			{
				throw new EXMLDOMSyntax(725045, "CreateProcessingInstruction w/ empty target");
			}
			return Result;
		}

		public virtual TElXMLDOMEntityReference CreateEntityReference(string Name)
		{
			TElXMLDOMEntityReference Result = new TElXMLDOMEntityReference(this);
			Result.fNodeName = Name;
			if (string.IsNullOrEmpty(Result.fNodeName))
			{
				throw new EXMLDOMSyntax(725045, "CreateEntityReference w/ empty name");
			}
			return Result;
		}

		/// <summary>
		/// Copies the declaration settings, the BOM flag and the implementation, and deep-clones
		/// every top-level child into the new document. Parser, codecs and the default namespace
		/// map are not copied.
		/// </summary>
		public TElXMLDOMDocument Clone()
		{
			TElXMLDOMDocument Doc = this;
			TElXMLDOMDocument Result = new TElXMLDOMDocument();
			Result.fImplementation = fImplementation;
			Result.FXMLVersion = FXMLVersion;
			Result.FOriginalEncoding = FOriginalEncoding;
			Result.FStandAlone = FStandAlone;
			Result.FWriteBOM = FWriteBOM;

			TElXMLDOMNode Node = Doc.FirstChild;
			while (Node != null)
			{
				Result.AppendChild(Node.CloneNode(true, Result));
				Node = Node.NextSibling;
			}

			return Result;
		}

		public TElXMLDOMDocumentType DocumentType 
		{
			get
			{
				TElXMLDOMDocument Doc = this;
				return Doc.GetDocumentType();
			}
		}
		
		public TElXMLDOMImplementation Impl 
		{
			get
			{
				return fImplementation;
			}
		}

		public TElXMLDOMElement DocumentElement 
		{
			get
			{
				TElXMLDOMDocument Doc = this;
				return Doc.GetDocumentElement();   
			}
		}

		public TElXMLDOMAttr XmlNS 
		{
			get
			{
				return FXmlNS;
			}
		}

		public string InnerXML
		{
			get
			{
				TElXMLDOMDocument Doc = this;
				return Doc.GetInnerXML();
			}
			set
			{
				TElXMLDOMDocument Doc = this;
				Doc.SetInnerXML(value);
			}
		}

		public string OriginalEncoding
		{
			get
			{
				return FOriginalEncoding;
			}
		}

		public string Version
		{
			get
			{
				return FXMLVersion;
			}
			set
			{
				FXMLVersion = value;
			}
		}

		public bool WriteBOM
		{
			get
			{
				return FWriteBOM;
			}
			set
			{
				FWriteBOM = value;
			}
		}

        public virtual MetaClass GetMetaClass()
        { 
			return MetaClass.fInstance;
        }
        
        #region Methods

		/// <summary>
		/// Pre-order depth-first search that tests the "Id", "id" and "ID" attributes of each
		/// element, in that order. It descends only into elements and starts at Element's children,
		/// so the root passed by GetElementByID is never matched itself.
		/// </summary>
		private TElXMLDOMNode FindElementById(TElXMLDOMNode Element, string aElementID)
		{
			TElXMLDOMDocument Doc = this;
			TElXMLDOMNode result = null;
			TElXMLDOMNode child = Element.FirstChild;

			while (child != null)
			{
				if (child.NodeType == (int)TNodeType.ntElementNode)
				{
					if ((child as TElXMLDOMElement)["Id"] == aElementID || (child as TElXMLDOMElement)["id"] == aElementID || (child as TElXMLDOMElement)["ID"] == aElementID)
					{
						result = child;
						return result;
					}
					result = Doc.FindElementById(child, aElementID);
					if (result != null)
					{
						return result;
					}
				}

				child = child.NextSibling;
			}

			return result;
		}

		/// <summary>
		/// Parses an optional XML declaration at the current position and records version, encoding
		/// and standalone. Starting with the fields cleared means input without a declaration keeps
		/// empty values.
		/// </summary>
		private void ParseStartUp()
		{
			TElXMLDOMDocument Doc = this;
			FXMLVersion = "";
			FOriginalEncoding = "";
			FStandAlone = -1;
			long savePos = Parser().LastPos;
			if (Parser().CheckFor("<?xml", false))
			{
				// "<?xml" not followed by whitespace, as in a PI whose target merely begins with
				// xml, is not a declaration; the parser rewinds and the body loop reads it as a
				// PI.
				if (!SBXMLCore.__Global.isXMLblank(Parser().Last))
				{
					Parser().sPos = savePos;
					Parser().NextChar();
					return;
				}

				Parser().SkipBlank();
				Parser().ExpectString("version");
				Parser().SkipBlank();
				if (!Parser().CheckFor("=", false))
				{
					Parser().RaiseExc("ParseStartUp: \"=\" expected");
				}

				Parser().SkipBlank();
				char quote = Parser().Last;
				if (quote == '\'' || quote == '"')
				{
					Parser().NextChar();
					FXMLVersion = Parser().GetWhile((int)ilNameChars.ilCdigit);
					Parser().ExpectString(new string(quote, 1));
				}
				else
				{
					Parser().RaiseExc("ParseStartUp: quote expected");
				}

				Parser().SkipBlank();
				if (Parser().CheckFor("encoding", false))
				{
					Parser().SkipBlank();
					if (!Parser().CheckFor("=", false))
					{
						Parser().RaiseExc("ParseStartUp: \"=\" expected");
					}

					Parser().SkipBlank();
					quote = Parser().Last;
					if (quote == '\'' || quote == '"')
					{
						Parser().NextChar();
						if (!SBXMLCore.__Global.isletter(Parser().Last))
						{
							Parser().RaiseExc("ParseStartUp: expected letter (A-Z,a-z)");
						}

						FOriginalEncoding = Parser().GetWhile((int)ilNameChars.ilBaseChar);
						Parser().ExpectString(new string(quote, 1));

						// The codec is switched only when the declared name differs from the
						// current one. A Unicode codec is discarded while decoding is 8-bit or
						// UTF-8, since the bytes already read could not be in that form. Otherwise
						// the old codec migrates its state to the new one, which also becomes the
						// parser's document codec.
						if (SBStrUtils.__Global.StringToLowerInvariant(fEnc.Name) != SBStrUtils.__Global.StringToLowerInvariant(FOriginalEncoding))
						{
							TElXMLCodec codec = TElXMLCodec.MetaClass.Instance.GetCodec(FOriginalEncoding);
							if (codec == null)
							{
								Doc.Parser().RaiseExc("ParseStartUp: invalid encoding name");
							}
							if (codec is TElXMLUnicodeCodec && (fEnc is TElXML8BitCodec || fEnc is TElXMLUTF8Codec))
							{
								FreeAndNil(ref codec);
							}
							else
							{
								fEnc.MigrateTo(codec);
								FreeAndNil(ref fEnc);
								fEnc = codec;
								Doc.Parser().fDocEnc = codec;
							}							
						}
					}
					else
					{
						Parser().RaiseExc("ParseStartUp: quote expected");
					}
				}

				Parser().SkipBlank();
				if (Parser().CheckFor("standalone", false))
				{
					Parser().SkipBlank();
					if (!Parser().CheckFor("=", false))
					{
						Parser().RaiseExc("ParseStartUp: \"=\" expected");
					}

					Parser().SkipBlank();
					quote = Parser().Last;
					if (quote == '\'' || quote == '"')
					{
						Parser().NextChar();
						// The closing quote is matched together with the value, so "yes" and "no"
						// must be followed by the quote that opened them.
						if (Parser().CheckFor("yes" + new string(quote, 1), false))
						{
							FStandAlone = 1;
						}
						else
						{
							if (Parser().CheckFor("no" + new string(quote, 1), false))
							{
								FStandAlone = 0;
							}
							else
							{
								Parser().RaiseExc(new string(quote, 1) + "yes" + new string(quote, 1) + " or " + new string(quote, 1) + "no" + new string(quote, 1) + " expected");
							}
						}
					}
					Parser().SkipBlank();
				}
				Parser().ExpectString("?>");
			}
		}

		/// <summary>
		/// Callers write the flag only when FStandAlone is above -1, so 0 maps to "no" and 1 to
		/// "yes".
		/// </summary>
		private string GetStandAloneString()
		{
			string result;
			if (FStandAlone <= 0)
			{
				result = "no";
			}
			else
			{
				result = "yes";
			}
			return result;
		}

		#endregion
	}
}

using System;
using System.Collections;
using SBUtils;
using SBStrUtils;
using SBXMLDefs;
using SBXMLCharsets;
using SBXMLUtils;

namespace SBXMLCore
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElXMLDOMElement : TElXMLDOMNode
	{
		private const int NodeElement = 1;
		private const int NodeText = 3;
		private const int NodeCDATA = 4;
		private const int NodeEntityReference = 5;
		private const int NodeProcessingInstruction = 7;
		private const int NodeComment = 8;
		private const int NodeDocument = 9;

		private const int TokenEntityRef = 3;
		private const int TokenOpenTag = 4;
		private const int TokenCloseTag = 7;
		private const int TokenOpenPI = 8;
		private const int TokenOpenCDATA = 9;
		private const int TokenOpenComment = 10;

		private const short InnerXMLParseMode = 7;
		private const int CDataReloadMode = 4;

		private const short SaveText = 0;
		private const short SaveOutXML = 5;
		private const short CanonC14N = 1;
		private const short CanonC14NWithComments = 2;
		private const short CanonExclusive = 3;
		private const short CanonExclusiveWithComments = 4;

		protected internal string fNamespaceURI;
		protected internal string fNodeName;
		protected internal string fPrefix;
		protected internal TElXMLDOMNode fFirstChild;
		protected internal TElXMLDOMNode fLastChild;
		protected internal TElXMLDOMNodeList fChildNodes;
		protected internal TElXMLDOMNamedNodeMap fAttributes;
		protected internal bool fDisablePrefixUpdate;
		protected internal bool fExclCanon;
		
		//--------------------------------------------------------------------------
		protected internal override int GetNodeType()
		{
			return NodeElement;
		}
		
		protected internal override string GetLocalName()
		{
			return fNodeName;
		}
		
		protected internal override string GetNodeName()
		{
			string Result = default;
			if (SBStrUtils.__Global.StringIsEmpty(fPrefix))
				Result = fNodeName;
			else
				Result = fPrefix + ":" + fNodeName;
			return Result;
		}
		
		protected internal override string GetPrefix()
		{
			return fPrefix;
		}
		
		protected internal override string GetNamespaceURI()
		{
			return fNamespaceURI;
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
		
		protected internal override void ClearChilds()
		{
			base.ClearChilds();
			fFirstChild = null;
			fLastChild = null;
		}
		
		protected internal override TElXMLDOMNodeList GetChildNodes()
		{
			if (fChildNodes == null)
				fChildNodes = new TElXMLDOMNodeList(this, "*", false);
			return fChildNodes;
		}
		
		protected internal TElXMLDOMElement(TElXMLDOMDocument aOwner) : base(aOwner)
		{
			fNodeName = SBXMLDefs.__Global.EmptyXMLString;
			fPrefix = SBXMLDefs.__Global.EmptyXMLString;
			fNamespaceURI = SBXMLDefs.__Global.EmptyXMLString;
			fAttributes = new TElXMLDOMNamedNodeMap(aOwner, this);
			fDisablePrefixUpdate = false;
			fExclCanon = false;
			fFirstChild = null;
			fLastChild = null;
			fChildNodes = null;
		}
		
		protected internal void ParseInnerXMLFromStream(short Mode)
		{
			string CloseName = null;
			try
			{
				TElXMLDOMNode S = null;
				while (true)
				{
					if (Parser().sEOF() == true)
						break;
					int Pos = unchecked((int) Parser().LastPos);
					// Token order matters: the close-tag marker must be tested before the open-tag
					// marker, since both begin with "<".
					int fAMB = Parser().CheckForMulti(new int[] { TokenCloseTag, TokenOpenPI, TokenOpenCDATA, TokenOpenComment, TokenEntityRef, TokenOpenTag }, false);
					if (fAMB == TokenCloseTag)
					{
						// check real tag name
						if (Parser().GetNMtok(ref CloseName) == false)
						{
							// A close tag without a readable name ends parsing of this element
							// without raising.
							return;
						}
						// Close-tag names are compared against the unsplit qualified name, because
						// the prefix is split off only after the children are parsed.
						if (fNodeName != CloseName)
							Parser().RaiseExc("TElXMLDOMElement: closing tag name mismatch: [" + fNodeName + "] vs [" + CloseName + "]");
						Parser().SkipBlank();
						if (Parser().CheckFor(">", false) == false)
							Parser().RaiseExc("TElXMLDOMElement: \">\" expected");
						return;
					}
					else if (fAMB == TokenOpenPI)
					{
						S = fOwnerDocument.CreateProcessingInstruction(" ", "");
					}
					else if (fAMB == TokenOpenCDATA)
					{
						S = fOwnerDocument.CreateCDATASection("");
					}
					else if (fAMB == TokenOpenComment)
					{
						S = fOwnerDocument.CreateComment("");
					}
					else if (fAMB == TokenEntityRef)
					{
						S = fOwnerDocument.CreateEntityReference(" ");
					}
					else if (fAMB == TokenOpenTag)
					{
						S = fOwnerDocument.CreateElementNS("", " ");
					}
					else
					{
						// Anything that is not markup is taken as character data; the text node
						// parses up to the next markup token.
						S = fOwnerDocument.CreateTextNode("");
					}
					AppendChild(S);
					// Rewind to the position saved before token detection so the new child parses
					// its own opening token; without this the child would start after the
					// already-consumed marker.
					Parser().sPos = Pos;
					Parser().NextChar();
					if (S.SafeParseFromStream(Mode, false) == false)
						break;
				}
				// A trailing run of text at end of stream that the loop did not consume gets its
				// own text node here; failing to parse it raises rather than silently dropping it.
				if (Parser().sEOF() && ! Parser().FLastCharUsed)
				{
					S = fOwnerDocument.CreateTextNode("");
					AppendChild(S);
					if (S.SafeParseFromStream(Mode, false) == false)
						Parser().RaiseExc("TElXMLDOMElement: parsing error");
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref CloseName);
			}
		}
		
		protected internal override bool ParseFromStream(short Mode, bool aReload)
		{
			bool Result = default;
			string aName = null;
			bool IsEmptyElementTag = false;
			// On reload the element re-reads from its stored stream offset and reuses the existing
			// attribute and child nodes instead of creating new ones.
			if (aReload)
			{
				Parser().sPos = fPosInStream;
				Parser().NextChar();
			}
			else
			{
				fPosInStream = unchecked((int) Parser().LastPos);
			}
			try
			{
				if (Parser().CheckFor("<", false))
				{
					if (Parser().GetNMtok(ref aName) == false)
						return Result;
					fNodeName = aName;
					// check for '/' for empty element tag
					// get attributes: NMtok then '=' then value, if fail -> go to close tag
					if (aReload == false)
					{
						while (true)
						{
							Parser().SkipBlank();
							if (Parser().sEOF())
							{
								// An element tag must close before end of stream; a missing ">" or
								// "/>" is an error rather than an implicit close.
								Parser().RaiseExc("TElXMLDOMElement: premature end of stream");
							}
							if (Parser().CheckFor("/>", false))
							{
								IsEmptyElementTag = true;
								break;
							}
							else if (Parser().CheckFor(">", false))
							{
								break;
							}
							else if (SBXMLCore.__Global.isXMLnmtok1(Parser().Last) == false)
							{
								Parser().RaiseExc("TElXMLDOMElement: name expected");
							}
							// Attribute nodes start with a placeholder name that
							// SafeParseFromStream replaces from the stream.
							var attr = fOwnerDocument.CreateAttributeNS("", " ");
							if (attr.SafeParseFromStream(Mode, false) == false)
								break;
							Attributes.SetNamedItemNS(attr);
						}
						// Attribute prefixes are resolved only after all attributes are read, so a
						// declaration that appears later in the same tag still applies to an
						// earlier attribute.
						var cnt = Attributes.Count - 1;
						for (int i = 0; i <= cnt; i++)
						{
							var attr = fAttributes[i] as TElXMLDOMAttr;
							// xmlns-prefixed attributes are declarations, not namespaced
							// attributes, so their namespace URI is left as parsed.
							if (! SBStrUtils.__Global.StringIsEmpty(attr.Prefix) && attr.Prefix != "xmlns")
								attr.fNamespaceURI = GetCurrentNSURI(attr.Prefix);
						}
						if (IsEmptyElementTag == false)
						{
							ParseInnerXMLFromStream(Mode);
						}
					}
					else
					{
						if (ReloadChildrenFromStream(Mode) == false)
						{
							Parser().RaiseExc("Can't reload children of \"" + fNodeName + "\"");
						}
						var cnt = fAttributes.Count - 1;
						for (int i = 0; i <= cnt; i++)
						{
							var attr = fAttributes[i] as TElXMLDOMAttr;
							attr.ParseFromStream(Mode, true);
						}
					}
					// The prefix split and namespace lookup run after attributes and children, so
					// xmlns declarations on this same element are already present when
					// GetCurrentNSURI resolves the prefix.
					fPrefix = SBXMLDefs.__Global.XMLGetPrefix(fNodeName);
					fNodeName = SBXMLDefs.__Global.XMLGetLocalName(fNodeName);
					fNamespaceURI = GetCurrentNSURI(fPrefix);
					// Stored length is the span from the tag start to the current parser position,
					// used with fPosInStream for later reloads.
					fLenInStream = unchecked((int) (Parser().LastPos - fPosInStream));
					Result = true;
				}
				else Result = false;
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref aName);
			}
			return Result;
		}
		
		protected internal override void InternalSaveToStream(short aMethod)
		{
			string SavedPrefix = null;
			int cnt, i;
			TElXMLDOMAttr Attribute;
			// In non-exclusive output, any prefix whose in-scope URI differs from the node's URI
			// gets an xmlns declaration added first, so the written XML resolves to the same
			// namespaces. Note this mutates the element's attribute list.
			if (fExclCanon == false)
			{
				if (GetCurrentNSURI(fPrefix) != fNamespaceURI)
					SetAttributeNS("", "xmlns:" + fPrefix, fNamespaceURI);
				try
				{
					cnt = fAttributes.Count - 1;
					i = 0;
					if (i <= cnt)
					{
						cnt++;
						do
						{
							Attribute = fAttributes[i] as TElXMLDOMAttr;
							SavedPrefix = Attribute.Prefix;
							// A declaration is added only if none with that prefix is already on
							// this element, so an existing local declaration is never overwritten
							// here.
							if (SBStrUtils.__Global.StringIsEmpty(SavedPrefix) == false && SavedPrefix != "xmlns" && GetCurrentNSURI(SavedPrefix) != Attribute.NamespaceURI && HasAttribute("xmlns:" + SavedPrefix) == false)
								SetAttributeNS("", "xmlns:" + SavedPrefix, Attribute.NamespaceURI);
							i++;
						} while (i != cnt);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseString(ref SavedPrefix);
				}
			}
			if (aMethod == SaveText || aMethod == SaveOutXML)
			{
				// Method = smText || Method = smOutXML
				Parser().Write('<');
				Parser().Write(GetNodeName());
				cnt = fAttributes.Count - 1;
				i = 0;
				if (i <= cnt)
				{
					cnt++;
					do
					{
						Parser().Write(' ');
						var at = fAttributes[i] as TElXMLDOMAttr;
						at.SafeSaveToStream(aMethod);
						i++;
					} while (i != cnt);
				}
				// Plain output uses the self-closing form when there are no children, whereas
				// canonical output below always writes an explicit end tag as canonical XML
				// requires.
				if (HasChildNodes())
				{
					Parser().Write('>');
					var CurNode = fFirstChild;
					while (true)
					{
						if (CurNode == null)
							break;
						CurNode.SafeSaveToStream(aMethod);
						CurNode = CurNode.NextSibling;
					}
					Parser().Write("</");
					Parser().Write(GetNodeName());
					Parser().Write('>');
				}
				else
				{
					Parser().Write("/>");
				}
			}
			else
			{
				// Method = smTextC14N || Method = smTextC14NEx
				Parser().Write('<');
				Parser().Write(GetNodeName());
				// before anything, output all inherited default attributes
				System.Collections.ArrayList InheritedAttributes = new System.Collections.ArrayList();
				System.Collections.ArrayList DynamicAttributes = new System.Collections.ArrayList();
				try
				{
					// get the local attributes
					cnt = fAttributes.Count - 1;
					i = 0;
					if (i <= cnt)
					{
						cnt++;
						do
						{
							InheritedAttributes.Add(fAttributes[i]);
							i++;
						} while (i != cnt);
					}
					if (fOwnerDocument.DocumentType != null)
					{
						var DAttrs = fOwnerDocument.DocumentType.fDefAttrs;
						cnt = DAttrs.Count - 1;
						i = 0;
						if (i <= cnt)
						{
							cnt++;
							do
							{
								// A DTD default is added only when the element lacks that
								// attribute, so explicit values always win. Example: defaults
								// {(item, kind, a)} and an item element without kind emits
								// kind="a".
								if (GetNodeName() == (DAttrs[i] as SBXMLDefs.tRandomData2).s1 && HasAttribute((DAttrs[i] as SBXMLDefs.tRandomData2).s2) == false)
								{
									Attribute = fOwnerDocument.CreateAttribute((DAttrs[i] as SBXMLDefs.tRandomData2).s2);
									Attribute.Value = (DAttrs[i] as SBXMLDefs.tRandomData2).s3;
									InheritedAttributes.Add(Attribute);
									DynamicAttributes.Add(Attribute);
								}
								i++;
							} while (i != cnt);
						}
					}
					InheritedAttributes.Sort(new TAttCmp());
					cnt = InheritedAttributes.Count;
					i = 1;
					if (i <= cnt)
					{
						cnt++;
						do
						{
							Attribute = InheritedAttributes[i - 1] as TElXMLDOMAttr;
							// skip namespace declarations already made by an ancestor
							if (Attribute.Prefix == "xmlns" && IsInheritedNamespaceDeclaration(Attribute.GetNodeName(), Attribute.NodeValue))
							{
								
							}
							else
							{
								Parser().Write(' ');
								Attribute.SafeSaveToStream(aMethod);
							}
							i++;
						} while (i != cnt);
					}
					cnt = DynamicAttributes.Count - 1;
					i = 0;
					if (i <= cnt)
					{
						cnt++;
						do
						{
							(DynamicAttributes[i] as TElXMLDOMAttr).Free();
							DynamicAttributes[i] = null;
							i++;
						} while (i != cnt);
					}
				}
				finally
				{
					object TempObj = DynamicAttributes;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					DynamicAttributes = (System.Collections.ArrayList) TempObj;
					TempObj = InheritedAttributes;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					InheritedAttributes = (System.Collections.ArrayList) TempObj;
				}
				Parser().Write('>');
				if (HasChildNodes())
				{
					var CurNode = fFirstChild;
					while (true)
					{
						if (CurNode == null)
							break;
						CurNode.SafeSaveToStream(aMethod);
						CurNode = CurNode.NextSibling;
					}
				}
				Parser().Write("</");
				Parser().Write(GetNodeName());
				Parser().Write('>');
			}
		}
		
		protected internal void UpdatePrefix(bool Deep)
		{
			string saved = null;
			string newpr = null;
			// Prefix updates are suppressed while canonical processing builds a clone, so
			// declarations added mid-way do not rename prefixes before the set is complete.
			if (fDisablePrefixUpdate)
				return;
			string cns = GetCurrentNSURI(fPrefix);
			try
			{
				// first for this element
				if (! SBStrUtils.__Global.StringIsEmpty(fNamespaceURI) && cns != fNamespaceURI)
				{
					if (GetCurrentNSURI("") == fNamespaceURI)
					{
						fPrefix = "";
					}
					else
					{
						TElXMLDOMElement tsd = this;
						newpr = fPrefix;
						while (true)
						{
							if (! (tsd != null && tsd.NodeType == NodeElement))
								break;
							saved = "";
							bool nBreak = false;
							var cnt = tsd.fAttributes.Count - 1;
							var i = 0;
							if (i <= cnt)
							{
								cnt++;
								do
								{
									if (tsd.fAttributes[i].Prefix == "xmlns" && tsd.fAttributes[i].NodeValue == fNamespaceURI && GetCurrentNSURI(tsd.fAttributes[i].LocalName) == fNamespaceURI)
									{
										saved = tsd.fAttributes[i].LocalName;
										nBreak = true;
										break;
									}
									i++;
								} while (i != cnt);
							}
							if (nBreak)
							{
								newpr = saved;
								break;
							}
							tsd = tsd.ParentNode as TElXMLDOMElement;
						}
						fPrefix = newpr;
					}
				}
				else
				{
					// When the prefix still resolves, or the element has no URI, the URI is
					// refreshed from the prefix instead.
					fNamespaceURI = cns;
				}
				// see if any attribs need to be changed as well
				var acnt = fAttributes.Count - 1;
				var j = 0;
				if (j <= acnt)
				{
					acnt++;
					do
					{
						var at = fAttributes[j] as TElXMLDOMAttr;
						// xmlns declarations are skipped; only ordinary attributes get their
						// prefix or URI reconciled.
						if (SBStrUtils.__Global.StringIsEmpty(at.fPrefix) || at.fPrefix != "xmlns")
						{
							newpr = at.fPrefix;
							if (! SBStrUtils.__Global.StringIsEmpty(newpr))
							{
								cns = GetCurrentNSURI(newpr);
							}
							else
							{
								// An unprefixed attribute has no namespace; default namespace
								// declarations never apply to attributes.
								cns = "";
							}
							if (! SBStrUtils.__Global.StringIsEmpty(at.fNamespaceURI) && cns != at.fNamespaceURI)
							{
								var tsd = this;
								while (true)
								{
									if (! (tsd != null && tsd.NodeType == NodeElement))
										break;
									saved = "";
									bool nBreak = false;
									var cnt = tsd.fAttributes.Count - 1;
									var i = 0;
									if (i <= cnt)
									{
										cnt++;
										do
										{
											// Unlike elements, attributes never take the default
											// declaration, so only declarations with a non-empty
											// local name are accepted.
											if (tsd.fAttributes[i].Prefix == "xmlns" && tsd.fAttributes[i].NodeValue == fAttributes[j].NamespaceURI && SBStrUtils.__Global.StringIsEmpty(tsd.fAttributes[i].LocalName) == false && GetCurrentNSURI(tsd.fAttributes[i].LocalName) == at.fNamespaceURI)
											{
												saved = tsd.fAttributes[i].LocalName;
												nBreak = true;
												break;
											}
											i++;
										} while (i != cnt);
									}
									if (nBreak)
									{
										newpr = saved;
										break;
									}
									tsd = tsd.ParentNode as TElXMLDOMElement;
								}
								at.fPrefix = newpr;
							}
							else
							{
								at.fNamespaceURI = cns;
							}
						}
						j++;
					} while (j != acnt);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref saved);
				SBUtils.__Global.ReleaseString(ref newpr);
				SBUtils.__Global.ReleaseString(ref cns);
			}
			// Deep updates recurse into element children only, so a change to declarations here
			// propagates to the whole subtree.
			if (Deep)
			{
				// now for this element's kids
				var CurChild = FirstChild;
				while (true)
				{
					if (CurChild == null)
						break;
					if (CurChild.NodeType == NodeElement)
						(CurChild as TElXMLDOMElement).UpdatePrefix(true);
					CurChild = CurChild.NextSibling;
				}
			}
		}
		
		protected internal override TElXMLDOMNamedNodeMap GetAttributes()
		{
			return fAttributes;
		}
		
		//----------------------------------------------------------
		// non-DOM INNER METHODS
		
		// grab inner XML
		protected internal string GetInnerXML()
		{
			string Result = default;
			if (!HasChildNodes())
			{
				Result = "";
				return Result;
			}
			// The document parser is reused as the writer; output is redirected into a temporary
			// string codec and restored to null afterwards.
			if (fOwnerDocument.fParser == null)
				fOwnerDocument.fParser = new TElXMLParser(OwnerDocument, false, "", true);
			SBXMLCharsets.TElXMLStringCodec a_Codec = new SBXMLCharsets.TElXMLStringCodec();
			try
			{
				fOwnerDocument.fParser.fOEnc = a_Codec;
				var CurChild = fFirstChild;
				while (true)
				{
					if (CurChild == null)
						break;
					// Children are written with the plain text method, so the result contains no
					// canonical reordering or added default attributes.
					CurChild.InternalSaveToStream(SaveText);
					CurChild = CurChild.NextSibling;
				}
				Result = a_Codec.Data;
			}
			finally
			{
				fOwnerDocument.fParser.fOEnc = null;
				object TempObj = a_Codec;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				a_Codec = (SBXMLCharsets.TElXMLStringCodec) TempObj;
			}
			return Result;
		}
		
		// set inner XML
		protected internal void SetInnerXML(string Value)
		{
			TElXMLDOMNode CurChild = null;
			TElXMLDOMNode aNewKid;
			object TempObj;
			// Existing children are freed before parsing, so setting inner XML always replaces,
			// never appends; an empty or null value leaves the element empty.
			if (HasChildNodes())
			{
				CurChild = fFirstChild;
				while (true)
				{
					if (CurChild == null)
						break;
					aNewKid = CurChild.NextSibling;
					TempObj = CurChild;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					CurChild = (TElXMLDOMNode) TempObj;
					CurChild = aNewKid;
				}
				fFirstChild = null;
				fLastChild = null;
			}
			// massage the incoming Value
			if (Value == null || SBStrUtils.__Global.StringIsEmpty(Value))
				return;
			bool Cr = false;
			if (fOwnerDocument.fParser == null)
			{
				fOwnerDocument.fParser = new TElXMLParser(OwnerDocument, false, "", true);
				Cr = true;
			}
			var ks = fOwnerDocument.fEnc;
			SBXMLCharsets.TElXMLStringCodec a_Codec = new SBXMLCharsets.TElXMLStringCodec();
			int StreamPos = default;
			try
			{
				a_Codec.Data = Value;
				StreamPos = unchecked((int) Parser().LastPos);
				// The document's input encoding is temporarily swapped for a codec over the given
				// string, so the shared parser reads the new markup from position 0.
				fOwnerDocument.fEnc = a_Codec;
				Parser().fDocEnc = a_Codec;
				Parser().sPos = 0;
				Parser().NextChar();
				ParseInnerXMLFromStream(InnerXMLParseMode);
			}
			finally
			{
				fOwnerDocument.fEnc = ks;
				Parser().fDocEnc = ks;
				TempObj = a_Codec;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				a_Codec = (SBXMLCharsets.TElXMLStringCodec) TempObj;
				// The stream position of the real document is restored only if the document had an
				// encoding; a parser created just for this call is freed instead.
				if (ks != null)
				{
					// restore the stream position of the real document
					Parser().sPos = StreamPos;
					Parser().NextChar();
				}
				
				if (Cr)
				{
					TempObj = fOwnerDocument.fParser;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					fOwnerDocument.fParser = (TElXMLParser) TempObj;
				}
			}
		}
		
		// grab the combined inner text of all children recursively
		protected internal string GetTextContent()
		{
			return InnerText("");
		}
		
		// set the combined inner text of all children recursively
		protected internal void SetTextContent(string Value)
		{
			while (true)
			{
				// Children are removed from the end until none remain, then the text is added as
				// new content.
				if (fLastChild == null)
					break;
				RemoveChild(fLastChild);
			}
			SBXMLUtils.__Global.AddTextToXMLElement(Value, this);
		}
		
		public override void Destroy()
		{
			if (fChildNodes != null)
			{
				object TempObj = fChildNodes;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				fChildNodes = (TElXMLDOMNodeList) TempObj;
			}
			object TempObj2 = fAttributes;
			SBUtils.__Global.FreeAndNil(ref TempObj2);
			fAttributes = (TElXMLDOMNamedNodeMap) TempObj2;
			SBUtils.__Global.ReleaseString(ref fNamespaceURI);
			SBUtils.__Global.ReleaseString(ref fPrefix);
			SBUtils.__Global.ReleaseString(ref fNodeName);
			base.Destroy();
		}
		
		//-----------------------------------------------------------
		// DOM TElXMLDOMNode OVERRIDES
		
		public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			TElXMLDOMNode Result = default;
			// The clone keeps prefix, namespace and name as-is and copies attributes deeply into
			// the clone owner; child nodes are copied only when Deep is set.
			var Elem = new TElXMLDOMElement(aCloneOwner);
			(Elem as TElXMLDOMElement).fPrefix = fPrefix;
			(Elem as TElXMLDOMElement).fNamespaceURI = fNamespaceURI;
			(Elem as TElXMLDOMElement).fNodeName = fNodeName;
			var cnt = fAttributes.Count - 1;
			var i = 0;
			if (i <= cnt)
			{
				cnt++;
				do
				{
					TElXMLDOMNode Atr = fAttributes[i];
					if (Atr != null)
					{
						(Elem as TElXMLDOMElement).fAttributes.Add(Atr.CloneNode(true, aCloneOwner));
					}
					i++;
				} while (i != cnt);
			}
			if (Deep)
			{
				CloneChildren(Elem, aCloneOwner);
			}
			Result = Elem;
			return Result;
		}
		
		public void RemoveAttribute(string aName)
		{
			var cnt = fAttributes.Count - 1;
			var i = 0;
			if (i <= cnt)
			{
				cnt++;
				do
				{
					if (fAttributes[i].NodeName == aName)
					{
						// The removed attribute is freed, and every later attribute's relative
						// index is decremented so indexes stay equal to list positions. Only the
						// first match is removed.
						fAttributes[i].Free();
						fAttributes.RemoveAt(i);
						int k = fAttributes.Count - 1;
						var j = i;
						if (j <= k)
						{
							k++;
							do
							{
								fAttributes[j].fRelativeIndex--;
								j++;
							} while (j != k);
						}
						break;
					}
					i++;
				} while (i != cnt);
			}
		}
		
		public TElXMLDOMAttr GetAttributeNode(string aName)
		{
			TElXMLDOMAttr Result = default;
			Result = null;
			var cnt = fAttributes.Count - 1;
			var i = 0;
			if (i <= cnt)
			{
				cnt++;
				do
				{
					if (fAttributes[i].NodeName == aName)
					{
						Result = fAttributes[i] as TElXMLDOMAttr;
						break;
					}
					i++;
				} while (i != cnt);
			}
			return Result;
		}
		
		public TElXMLDOMAttr SetAttributeNode(TElXMLDOMAttr aNewAttr)
		{
			TElXMLDOMAttr Result = default;
			var cnt = fAttributes.Count - 1;
			var i = 0;
			if (i <= cnt)
			{
				cnt++;
				do
				{
					if (fAttributes[i].NodeName == aNewAttr.NodeName)
					{
						Result = fAttributes[i] as TElXMLDOMAttr;
						// Replacing keeps the old slot position; the returned old node gets index
						// 0 because it is no longer in the list. A new name is appended with index
						// equal to the prior count.
						fAttributes[i] = aNewAttr;
						aNewAttr.fRelativeIndex = i;
						Result.fRelativeIndex = 0;
						return Result;
					}
					i++;
				} while (i != cnt);
			}
			aNewAttr.fRelativeIndex = fAttributes.Count;
			fAttributes.Add(aNewAttr);
			Result = null;
			return Result;
		}
		
		public TElXMLDOMAttr RemoveAttributeNode(TElXMLDOMAttr aOldAttr)
		{
			TElXMLDOMAttr Result = default;
			Result = null;
			var nd = default(TElXMLDOMNode);
			var cnt = fAttributes.Count - 1;
			var i = 0;
			if (i <= cnt)
			{
				cnt++;
				do
				{
					nd = fAttributes[i];
					if (nd == aOldAttr)
					{
						// Unlike RemoveAttribute, the node is not freed here; ownership passes
						// back to the caller through the return value.
						fAttributes.RemoveAt(i);
						Result = nd as TElXMLDOMAttr;
						int k = fAttributes.Count - 1;
						var j = i;
						if (j <= k)
						{
							k++;
							do
							{
								fAttributes[j].fRelativeIndex--;
								j++;
							} while (j != k);
						}
						Result.fRelativeIndex = 0;
						break;
					}
					i++;
				} while (i != cnt);
			}
			return Result;
		}
		
		public TElXMLDOMNodeList GetElementsByTagName(string aName)
		{
			TElXMLDOMNodeList Result = default;
			Result = new TElXMLDOMNodeList(this, aName, false, false, false);
			return Result;
		}
		
		public TElXMLDOMNodeList GetElementsByTagName(string aName, bool Deep)
		{
			TElXMLDOMNodeList Result = default;
			Result = new TElXMLDOMNodeList(this, aName, false, Deep, false);
			return Result;
		}
		
		//-----------------------------------------------------
		// DOM TElXMLDOMElement OVERRIDES w/ DEFAULTS PARAMETERS
		
		/// <summary>The HasAttributes method is used to determine if the specified node has any attributes.</summary>
		///
		/// <returns>
		/// Is true if the node has attributes, otherwise false.
		/// </returns>
		public override bool HasAttributes()
		{
			bool Result = default;
			Result = (fAttributes.Count > 0);
			return Result;
		}
		
		/// <summary>Returns a text representation of the Canonical XML.</summary>
		///
		/// <param name="aMethod">
		/// The desired canonicalization method. It can be one of the following:
		/// <br>
		///             cmC14N - the resulting XML will be w3c Cannonical XML 1.0 with commented out elements
		///             and nodes not part of any node-set removed.
		///             </br><br>
		///             cmC14NWC - the resulting XML will be w3c Cannonical XML 1.0 with all
		///             commented out elements and nodes not part of any node-set removed.
		///             </br><br>
		///             cmC14NExC - the resulting XML will be w3c Exclusive XML Canonicalization
		///             with commented out elements and nodes not part of any node-set removed. The namespaces in the XML document
		///             that appear outside the node-set will not be included in the output. The namespaces that are part of the node-set
		///             and are ancestors of the node-set will be included if they are visibly utilized or are not a default namespace in
		///             the ancestors (non-visibly utilized).
		///             Use <see cref="SBXMLDefs.TSBXMLCanonicalizationMethod" /> type to access these and other
		///             canonicalization methods.
		///             </br>
		/// </param>
		///
		/// <returns>
		/// The resulting Canonical XML
		/// </returns>
		public override string GetOuterXMLCanonical(short aMethod)
		{
			return GetOuterXMLCanonical(aMethod, ParentNode);
		}
		
		/// <summary>Returns a text representation of the Canonical XML.</summary>
		///
		/// <param name="aMethod">
		/// The desired canonicalization method. It can be one of the following:
		/// <br>
		///             cmC14N - the resulting XML will be w3c Cannonical XML 1.0 with commented out elements
		///             and nodes not part of any node-set removed.
		///             </br><br>
		///             cmC14NWC - the resulting XML will be w3c Cannonical XML 1.0 with all
		///             commented out elements and nodes not part of any node-set removed.
		///             </br><br>
		///             cmC14NExC - the resulting XML will be w3c Exclusive XML Canonicalization
		///             with commented out elements and nodes not part of any node-set removed. The namespaces in the XML document
		///             that appear outside the node-set will not be included in the output. The namespaces that are part of the node-set
		///             and are ancestors of the node-set will be included if they are visibly utilized or are not a default namespace in
		///             the ancestors (non-visibly utilized).
		///             Use <see cref="SBXMLDefs.TSBXMLCanonicalizationMethod" /> type to access these and other
		///             canonicalization methods.
		///             </br>
		/// </param>
		/// <param name="InclNSPrefixList">
		/// A space delimited list of the namespace prefixes that will be forcibly
		/// included in the output, regardless of the usage of the prefixes.
		/// </param>
		///
		/// <returns>
		/// The resulting Canonical XML
		/// </returns>
		public override string GetOuterXMLCanonical(short aMethod, string InclNSPrefixList)
		{
			return GetOuterXMLCanonical(aMethod, InclNSPrefixList, ParentNode);
		}
		
		/// <summary>Returns a text representation of the Canonical XML.</summary>
		///
		/// <param name="aMethod">
		/// The desired canonicalization method. It can be one of the following:
		/// <br>
		///             cmC14N - the resulting XML will be w3c Cannonical XML 1.0 with commented out elements
		///             and nodes not part of any node-set removed.
		///             </br><br>
		///             cmC14NWC - the resulting XML will be w3c Cannonical XML 1.0 with all
		///             commented out elements and nodes not part of any node-set removed.
		///             </br><br>
		///             cmC14NExC - the resulting XML will be w3c Exclusive XML Canonicalization
		///             with commented out elements and nodes not part of any node-set removed. The namespaces in the XML document
		///             that appear outside the node-set will not be included in the output. The namespaces that are part of the node-set
		///             and are ancestors of the node-set will be included if they are visibly utilized or are not a default namespace in
		///             the ancestors (non-visibly utilized).
		///             Use <see cref="SBXMLDefs.TSBXMLCanonicalizationMethod" /> type to access these and other
		///             canonicalization methods.
		///             </br>
		/// </param>
		/// <param name="ReferenceNode">
		/// The node representing the exclusive Canonicalization context (usually the immediate parent or owner document). This parameter is
		/// ignored (apart from the default value) if the cononocalization is not exclusive.
		/// </param>
		///
		/// <returns>
		/// The resulting Canonical XML
		/// </returns>
		public string GetOuterXMLCanonical(short aMethod, TElXMLDOMNode ReferenceNode)
		{
			string Result = default;
			string DefAttrName = null;
			// Exclusive methods are routed to the overload that takes a prefix list, with an empty
			// list.
			if (aMethod == CanonExclusive || aMethod == CanonExclusiveWithComments)
				return GetOuterXMLCanonical(aMethod, "");
			if (ReferenceNode == null)
				ReferenceNode = ParentNode;
			if (fOwnerDocument.fParser == null)
				fOwnerDocument.fParser = new TElXMLParser(OwnerDocument, false, "", true);
			SBXMLCharsets.TElXMLStringCodec a_Codec = new SBXMLCharsets.TElXMLStringCodec();
			TElXMLDOMNode TrackingNode;
			TElXMLDOMElement elm;
			string SavedXMLSpace, SavedXMLLang, SavedXMLBase;
			TElXMLDOMElement Elem;
			int cnt, i;
			TElXMLDOMAttr Attr;
			System.Collections.ArrayList DAttrs = default;
			object TempObj;
			try
			{
				fOwnerDocument.fParser.fOEnc = a_Codec;
				if (fExclCanon == false)
					AddNamespaceDeclarations(this, true);
				if (aMethod == SaveText || aMethod == SaveOutXML || fExclCanon)
				{
					TrackingNode = null;
					if (fExclCanon == true)
					{
						// When the reference is the document, comments and processing instructions
						// before the root element are written before it, and those after it are
						// written after it.
						if (ReferenceNode != null && ReferenceNode.NodeType == NodeDocument)
						{
							TrackingNode = ReferenceNode.FirstChild;
							while (true)
							{
								if (!(TrackingNode != null && TrackingNode.NodeType != NodeElement))
									break;
								if (TrackingNode.NodeType == NodeComment)
									TrackingNode.InternalSaveToStream(aMethod);
								else if (TrackingNode.NodeType == NodeProcessingInstruction)
									TrackingNode.InternalSaveToStream(aMethod);
								TrackingNode = TrackingNode.NextSibling;
							}
							// This relies on an element following the leading comments and
							// instructions; the root element itself is skipped so only trailing
							// siblings are written after.
							if (TrackingNode.NodeType == NodeElement)
								TrackingNode = TrackingNode.NextSibling;
						}
					}
					InternalSaveToStream(aMethod);
					if (fExclCanon == true)
					{
						while (true)
						{
							if (TrackingNode == null)
								break;
							if (TrackingNode.NodeType == NodeComment)
								TrackingNode.InternalSaveToStream(aMethod);
							else if (TrackingNode.NodeType == NodeProcessingInstruction)
								TrackingNode.InternalSaveToStream(aMethod);
							TrackingNode = TrackingNode.NextSibling;
						}
					}
				}
				else
				{
					// Inclusive canonicalization works on a clone so that inherited declarations
					// and xml:* attributes copied from ancestors never change the live tree.
					Elem = CloneNode(true) as TElXMLDOMElement;
					Elem.fDisablePrefixUpdate = true;
					SavedXMLBase = "";
					SavedXMLLang = "";
					SavedXMLSpace = "";
					try
					{
						TrackingNode = ReferenceNode;
						while (true)
						{
							if (!(TrackingNode != null && TrackingNode.NodeType == NodeElement))
								break;
							elm = TrackingNode as TElXMLDOMElement;
							AddNamespaceDeclarations(elm, false);
							cnt = elm.fAttributes.Count - 1;
							i = 0;
							if (i <= cnt)
							{
								cnt++;
								do
								{
									Attr = elm.fAttributes[i] as TElXMLDOMAttr;
									// Walking outward from the reference node, an ancestor's
									// declaration is copied only when the clone has none with that
									// name, so the nearest one wins.
									if (Attr.Prefix == "xmlns" && Elem.GetAttributeNode(Attr.GetNodeName()) == null)
										Elem.SetAttributeNS("", Attr.GetNodeName(), Attr.NodeValue);
									else if (Attr.Prefix == "xml")
									{
										// For xml:base, xml:lang and xml:space only the first,
										// nearest value found is kept.
										if (Attr.LocalName == "base" && SBStrUtils.__Global.StringIsEmpty(SavedXMLBase))
											SavedXMLBase = Attr.NodeValue;
										if (Attr.LocalName == "lang" && SBStrUtils.__Global.StringIsEmpty(SavedXMLLang))
											SavedXMLLang = Attr.NodeValue;
										if (Attr.LocalName == "space" && SBStrUtils.__Global.StringIsEmpty(SavedXMLSpace))
											SavedXMLSpace = Attr.NodeValue;
									}
									i++;
								} while (i != cnt);
							}
							if (fOwnerDocument.DocumentType != null)
							{
								DAttrs = fOwnerDocument.DocumentType.fDefAttrs;
								cnt = DAttrs.Count - 1;
								i = 0;
								if (i <= cnt)
								{
									cnt++;
									do
									{
										// DTD defaults of ancestors are treated like explicit
										// ancestor attributes, unless the ancestor or the clone
										// already has that attribute.
										if (elm.NodeName == (DAttrs[i] as SBXMLDefs.tRandomData2).s1 && elm.HasAttribute((DAttrs[i] as SBXMLDefs.tRandomData2).s2) == false && Elem.HasAttribute((DAttrs[i] as SBXMLDefs.tRandomData2).s2) == false)
										{
											DefAttrName = SBXMLDefs.__Global.XMLGetPrefix((DAttrs[i] as SBXMLDefs.tRandomData2).s2);
											if (DefAttrName == "xmlns")
												Elem.SetAttributeNS("", (DAttrs[i] as SBXMLDefs.tRandomData2).s2, (DAttrs[i] as SBXMLDefs.tRandomData2).s3);
											else if (DefAttrName == "xml")
											{
												DefAttrName = SBXMLDefs.__Global.XMLGetLocalName((DAttrs[i] as SBXMLDefs.tRandomData2).s2);
												if (DefAttrName == "base" && SBStrUtils.__Global.StringIsEmpty(SavedXMLBase))
													SavedXMLBase = (DAttrs[i] as SBXMLDefs.tRandomData2).s3;
												if (DefAttrName == "lang" && SBStrUtils.__Global.StringIsEmpty(SavedXMLLang))
													SavedXMLLang = (DAttrs[i] as SBXMLDefs.tRandomData2).s3;
												if (DefAttrName == "space" && SBStrUtils.__Global.StringIsEmpty(SavedXMLSpace))
													SavedXMLSpace = (DAttrs[i] as SBXMLDefs.tRandomData2).s3;
											}
										}
										i++;
									} while (i != cnt);
								}
							}
							TrackingNode = TrackingNode.ParentNode;
						}
						// Inherited xml:* values go only on the clone's top element, not its
						// descendants, because ProcessChilds is false.
						if (SBStrUtils.__Global.StringIsEmpty(SavedXMLBase) == false)
							SetAttributeIfMissing(Elem, false, "xml:base", SavedXMLBase);
						if (SBStrUtils.__Global.StringIsEmpty(SavedXMLLang) == false)
							SetAttributeIfMissing(Elem, false, "xml:lang", SavedXMLLang);
						if (SBStrUtils.__Global.StringIsEmpty(SavedXMLSpace) == false)
							SetAttributeIfMissing(Elem, false, "xml:space", SavedXMLSpace);
					}
					finally
					{
						SBUtils.__Global.ReleaseString(ref SavedXMLBase);
						SBUtils.__Global.ReleaseString(ref SavedXMLLang);
						SBUtils.__Global.ReleaseString(ref SavedXMLSpace);
						SBUtils.__Global.ReleaseString(ref DefAttrName);
					}
					AddNamespaceDeclarations(Elem, true);
					// Prefix updates are re-enabled only after all inherited declarations are in
					// place, then applied to the whole clone in one pass.
					Elem.fDisablePrefixUpdate = false;
					Elem.UpdatePrefix(true);
					TrackingNode = null;
					if (ReferenceNode != null && ReferenceNode.NodeType == NodeDocument)
					{
						TrackingNode = ReferenceNode.FirstChild;
						while (true)
						{
							if (!(TrackingNode != null && TrackingNode.NodeType != NodeElement))
								break;
							if (TrackingNode.NodeType == NodeComment)
								TrackingNode.InternalSaveToStream(aMethod);
							else if (TrackingNode.NodeType == NodeProcessingInstruction)
								TrackingNode.InternalSaveToStream(aMethod);
							TrackingNode = TrackingNode.NextSibling;
						}
						if (TrackingNode.NodeType == NodeElement)
							TrackingNode = TrackingNode.NextSibling;
					}
					Elem.InternalSaveToStream(aMethod);
					// The clone is freed right after writing; the trailing comment and instruction
					// nodes come from the reference document, not the clone.
					TempObj = Elem;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Elem = (TElXMLDOMElement) TempObj;
					while (true)
					{
						if (TrackingNode == null)
							break;
						if (TrackingNode.NodeType == NodeComment)
							TrackingNode.InternalSaveToStream(aMethod);
						else if (TrackingNode.NodeType == NodeProcessingInstruction)
							TrackingNode.InternalSaveToStream(aMethod);
						TrackingNode = TrackingNode.NextSibling;
					}
				}
				Result = a_Codec.Data;
			}
			finally
			{
				// The output redirection is cleared even on failure, so later writes through the
				// shared parser do not go into a freed codec.
				fOwnerDocument.fParser.fOEnc = null;
				TempObj = a_Codec;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				a_Codec = (SBXMLCharsets.TElXMLStringCodec) TempObj;
			}
			return Result;
		}
		
		/// <summary>Returns a text representation of the canonical XML.</summary>
		///
		/// <param name="aMethod">
		/// The desired canonicalization method. It can be one of the following:
		/// <br>
		/// 			cmC14N - the resulting XML will be w3c Cannonical XML 1.0 with commented out elements
		/// 			and nodes not part of any node-set removed.
		/// 			</br><br>
		/// 			cmC14NWC - the resulting XML will be w3c Cannonical XML 1.0 with all
		/// 			commented out elements and nodes not part of any node-set removed.
		/// 			</br><br>
		/// 			cmC14NExC - the resulting XML will be w3c Exclusive XML Canonicalization
		/// 			with commented out elements and nodes not part of any node-set removed. The namespaces in the XML document
		/// 			that appear outside the node-set will not be included in the output. The namespaces that are part of the node-set
		/// 			and are ancestors of the node-set will be included if they are visibly utilized or are not a default namespace in
		/// 			the ancestors (non-visibly utilized).
		/// 			Use <see cref="SBXMLDefs.TSBXMLCanonicalizationMethod" /> type to access these and other
		/// 			canonicalization methods.
		/// 			</br>
		/// </param>
		///
		/// <param name="InclNSPrefixList">
		/// A space delimited list of the namespace prefixes that will be forcibly
		/// included in the output, regardless of the usage of the prefixes.
		/// </param>
		///
		/// <param name="ReferenceNode">
		/// The node representing the exclusive Canonicalization context (usually the immediate parent or owner document). This parameter is
		/// ignored (apart from the default value) if the cononocalization is not exclusive.
		/// </param>
		///
		/// <returns>
		/// The resulting Canonical XML
		/// </returns>
		public string GetOuterXMLCanonical(short aMethod, string InclNSPrefixList, TElXMLDOMNode ReferenceNode)
		{
			string Result = default;
			string Token = null;
			// Non-exclusive methods ignore the prefix list and go to the inclusive overload.
			if (aMethod != CanonExclusive && aMethod != CanonExclusiveWithComments)
			{
				Result = GetOuterXMLCanonical(aMethod, ReferenceNode);
				return Result;
			}
			if (ReferenceNode == null)
				ReferenceNode = ParentNode;
			string InclPrefixes = default;
			int icnt, i;
			string[] Prefixes = default;
			try
			{
				if (InclNSPrefixList == null || string.IsNullOrEmpty(InclNSPrefixList))
					InclPrefixes = "";
				else
					InclPrefixes = SBStrUtils.__Global.StringTrim(InclNSPrefixList);
				// if the list is empty, inclusive is an empty list of prefixes
				// (in which case there's a problem because the reference may come
				// from another document)
				if (! String.IsNullOrEmpty(InclPrefixes))
				{
					// count the number of spaces
					icnt = 1;
					var cnt = InclPrefixes.Length - 1;
					i = 0;
					if (i <= cnt)
					{
						cnt++;
						do
						{
							if (InclPrefixes[i] == ' ')
								icnt++;
							i++;
						} while (i != cnt);
					}
				}
				else
					icnt = 0;
				Prefixes = new string[icnt];
				// take out the useless prefix "#default" to make compare clearer
				if (! SBStrUtils.__Global.StringIsEmpty(InclPrefixes))
				{
					icnt = 0;
					// Tokens are taken from the untrimmed original list; empty tokens from
					// repeated spaces are skipped.
					InclPrefixes = InclNSPrefixList;
					while (true)
					{
						if (SBStrUtils.__Global.StringIsEmpty(InclPrefixes))
							break;
						i = 0;
						while (true)
						{
							if (i > InclPrefixes.Length - 1 || InclPrefixes[i] == ' ')
								break;
							i++;
						}
						Token = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(InclPrefixes, 0, i - 0));
						InclPrefixes = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(InclPrefixes, i + 1));
						if (SBStrUtils.__Global.StringIsEmpty(Token))
							continue;
						// "#default" stands for the default namespace and is stored as the empty
						// prefix; duplicate tokens are stored once.
						if (Token == "#default")
							Token = "";
						bool found = false;
						var cnt = icnt - 1;
						var j = 0;
						if (j <= cnt)
						{
							cnt++;
							do
							{
								if (Prefixes[j] == Token)
								{
									found = true;
									break;
								}
								j++;
							} while (j != cnt);
						}
						if (found == false)
						{
							Prefixes[icnt] = Token;
							icnt++;
						}
					}
					SBUtils.__Global.SetLength(ref Prefixes, icnt);
				}
				var Elem = CloneNode(true) as TElXMLDOMElement;
				// All xmlns declarations whose prefix is not listed are removed from the clone and
				// its descendants before exclusive namespaces are rebuilt.
				RemoveUnlistedNamespaceDeclarations(Elem, Prefixes);
				if (ReferenceNode != null && ReferenceNode.NodeType == NodeElement)
				{
					var cnt = Prefixes.Length - 1;
					var j = 0;
					if (j <= cnt)
					{
						cnt++;
						do
						{
							// Listed prefixes left unbound in the clone are bound from the
							// reference element's scope, so forced prefixes keep the URI they had
							// in context.
							if (SBStrUtils.__Global.StringIsEmpty(Elem.GetCurrentNSURI(Prefixes[j])))
							{
								if (SBStrUtils.__Global.StringIsEmpty(Prefixes[j]) && !(Elem.GetAttributeNode("xmlns:" + Prefixes[j]) == null))
									Elem.RemoveAttribute("xmlns:" + Prefixes[j]);
								else
								{
									InclPrefixes = (ReferenceNode as TElXMLDOMElement).GetCurrentNSURI(Prefixes[j]);
									if (SBStrUtils.__Global.StringIsEmpty(InclPrefixes) == false)
										Elem.SetAttributeNS("", "xmlns:" + Prefixes[j], InclPrefixes);
								}
							}
							j++;
						} while (j != cnt);
					}
				}
				// The clone is then marked for exclusive output and given declarations only for
				// prefixes it actually uses, before being written with the matching inclusive
				// method.
				PrepareExclusiveNamespaces(Elem, Prefixes);
				try
				{
					if (aMethod == CanonExclusive)
						Result = Elem.GetOuterXMLCanonical(CanonC14N, ReferenceNode);
					else
						Result = Elem.GetOuterXMLCanonical(CanonC14NWithComments, ReferenceNode);
				}
				finally
				{
					object TempObj = Elem;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Elem = (TElXMLDOMElement) TempObj;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Prefixes);
				SBUtils.__Global.ReleaseString(ref InclPrefixes);
				SBUtils.__Global.ReleaseString(ref Token);
			}
			return Result;
		}
		
		/// <summary>Returns the concatenated values of all the node's text and CData descendants.</summary>
		///
		/// <param name="Separator">
		/// The string delimiter to separate the values.
		/// </param>
		///
		/// <returns>
		/// A string representation of the node descendants' values
		/// </returns>
		public string InnerText(string Separator = "")
		{
			string Result = "";
			string EntityName = null;
			string EntityText = null;
			try
			{
				var CurChild = FirstChild;
				while (true)
				{
					if (CurChild == null)
						break;
					if (CurChild.NodeType == NodeText || CurChild.NodeType == NodeCDATA)
					{
						// Character data not yet loaded is reloaded from the stream before
						// reading, so lazily parsed text is included.
						if ((CurChild as TElXMLDOMCharacterData).Loaded == false)
							(CurChild as TElXMLDOMCharacterData).ReloadData(CDataReloadMode);
						Result = Result + (CurChild as TElXMLDOMCharacterData).Data;
					}
					else if (CurChild.NodeType == NodeEntityReference)
					{
						EntityName = CurChild.NodeValue;
						if (EntityName == "apos") EntityText = "\'";
						else if (EntityName == "amp") EntityText = "&";
						else if (EntityName == "lt") EntityText = "<";
						else if (EntityName == "gt") EntityText = ">";
						else if (EntityName == "quot") EntityText = "\"";
						else if (SBStrUtils.__Global.StrToIntDef(EntityName, -1) >= 0)
							EntityText = new string((char) SBStrUtils.__Global.StrToInt(EntityName), 1);
						else
							EntityText = "&" + EntityName + ";";
						Result = Result + EntityText;
					}
					else if (CurChild.NodeType == NodeElement)
						Result = Result + Separator + (CurChild as TElXMLDOMElement).InnerText(Separator) + Separator;
					CurChild = CurChild.NextSibling;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref EntityName);
				SBUtils.__Global.ReleaseString(ref EntityText);
			}
			return Result;
		}
		
		/// <summary>Retrieves the value of an attribute named aName</summary>
		///
		/// <param name="aName">
		/// The attribute name to look for
		/// </param>
		///
		/// <returns>
		/// The selected attribute value
		/// </returns>
		/// <br/><br/><div class="Note"><b>Note:</b> This is a SecureBlackbox TElXMLDOMElement specific method.</div><br/>
		public string GetAttribute(string aName)
		{
			string Result = "";
			var cnt = fAttributes.Count - 1;
			var i = 0;
			if (i <= cnt)
			{
				cnt++;
				do
				{
					// Lookup is by qualified name and returns the first match; a missing attribute
					// yields an empty string, not null.
					if (fAttributes[i].NodeName == aName)
					{
						Result = fAttributes[i].NodeValue;
						break;
					}
					i++;
				} while (i != cnt);
			}
			return Result;
		}
		
		/// <summary>Sets the value of an attribute named aName</summary>
		///
		/// <param name="aName">
		/// The attribute name
		/// </param>
		///
		/// <param name="aValue">
		/// The new attribute value
		/// </param>
		/// <br/><br/><div class="Note"><b>Note:</b> This is a SecureBlackbox TElXMLDOMElement specific method.</div><br/>
		public void SetAttribute(string aName, string aValue)
		{
			if (aName == "xmlns")
			{
				// A bare "xmlns" is a default-namespace declaration and goes through the
				// namespace-aware setter.
				SetAttributeNS("", aName, aValue);
				return;
			}
			string pr = SBXMLDefs.__Global.XMLGetPrefix(aName);
			if (! SBStrUtils.__Global.StringIsEmpty(pr))
			{
				// A prefixed name takes the URI its prefix currently resolves to here; an unbound
				// prefix gives an empty URI.
				string cns = GetCurrentNSURI(pr);
				try
				{
					SetAttributeNS(cns, aName, aValue);
				}
				finally
				{
					SBUtils.__Global.ReleaseString(ref pr);
					SBUtils.__Global.ReleaseString(ref cns);
				}
			}
			else
			{
				var cnt = fAttributes.Count - 1;
				var i = 0;
				TElXMLDOMAttr Attr;
				if (i <= cnt)
				{
					cnt++;
					do
					{
						Attr = fAttributes[i] as TElXMLDOMAttr;
						// Only attributes with no namespace match, so a namespaced attribute with
						// the same qualified name is not overwritten but joined by a new one.
						if (Attr.NamespaceURI == "" && Attr.NodeName == aName)
						{
							Attr.NodeValue = aValue;
							return;
						}
						i++;
					} while (i != cnt);
				}
				Attr = new TElXMLDOMAttr(fOwnerDocument);
				Attr.fNodeName = aName;
				if (string.IsNullOrEmpty(Attr.fNodeName))
					throw new EXMLDOMSyntax(725045, "SetAttribute w/ empty name");
				Attr.NodeValue = aValue;
				Attr.fRelativeIndex = fAttributes.Count;
				fAttributes.Add(Attr);
			}
		}
		
		/// <summary>Retrieves the value of an attribute named aName in namespace aNSURI</summary>
		///
		/// <param name="aNSURI">
		/// Namespace URI of the attribute
		/// </param>
		///
		/// <param name="aName">
		/// The attribute name to look for
		/// </param>
		///
		/// <returns>
		/// The selected attribute value
		/// </returns>
		/// <br/><br/><div class="Note"><b>Note:</b> This is a SecureBlackbox TElXMLDOMElement specific method.</div><br/>
		public string GetAttributeNS(string aNSURI, string aName)
		{
			string Result = "";
			var cnt = fAttributes.Count - 1;
			var i = 0;
			if (i <= cnt)
			{
				cnt++;
				do
				{
					if (fAttributes[i].NamespaceURI == aNSURI && fAttributes[i].LocalName == aName)
					{
						Result = fAttributes[i].NodeValue;
						break;
					}
					i++;
				} while (i != cnt);
			}
			return Result;
		}
		
		/// <summary>Sets the value of an attribute named aName in namespace aNSURI</summary>
		///
		/// <param name="aNSURI">
		/// Namespace URI of the attribute
		/// </param>
		///
		/// <param name="aName">
		/// The attribute name
		/// </param>
		///
		/// <param name="aValue">
		/// The new attribute value
		/// </param>
		/// <br/><br/><div class="Note"><b>Note:</b> This is a SecureBlackbox TElXMLDOMElement specific method.</div><br/>
		public void SetAttributeNS(string aNSURI, string aName, string aValue)
		{
			var cnt = fAttributes.Count - 1;
			var i = 0;
			TElXMLDOMAttr Attr;
			if (i <= cnt)
			{
				cnt++;
				do
				{
					Attr = fAttributes[i] as TElXMLDOMAttr;
					if (Attr.NamespaceURI == aNSURI && Attr.NodeName == aName)
					{
						Attr.NodeValue = aValue;
						// Changing a default namespace declaration also changes this element's
						// namespace URI, and prefixes in the subtree are then re-resolved.
						if (Attr.Prefix == "xmlns" && SBStrUtils.__Global.StringIsEmpty(Attr.fNodeName))
							fNamespaceURI = aValue;
						UpdatePrefix(true);
						return;
					}
					i++;
				} while (i != cnt);
			}
			Attr = new TElXMLDOMAttr(fOwnerDocument);
			Attr.fNamespaceURI = aNSURI;
			Attr.fPrefix = SBXMLDefs.__Global.XMLGetPrefix(aName);
			Attr.fNodeName = SBXMLDefs.__Global.XMLGetLocalName(aName);
			Attr.NodeValue = aValue;
			if (string.IsNullOrEmpty(Attr.fNodeName) && Attr.fPrefix != "xmlns")
				throw new EXMLDOMSyntax(725045, "SetAttributeNS w/ empty name");
			// A name of "xmlns" without prefix is stored as prefix "xmlns" with an empty local
			// name, the same shape a parsed default declaration has.
			if (SBStrUtils.__Global.StringIsEmpty(Attr.fPrefix) && Attr.fNodeName == "xmlns")
			{
				Attr.fPrefix = Attr.fNodeName;
				Attr.fNodeName = "";
			}
			// A new default declaration sets the element's URI only if it had none; an existing
			// URI is kept.
			if (Attr.fPrefix == "xmlns" && SBStrUtils.__Global.StringIsEmpty(Attr.fNodeName) && SBStrUtils.__Global.StringIsEmpty(fNamespaceURI))
				fNamespaceURI = Attr.NodeValue;
			Attr.fRelativeIndex = fAttributes.Count;
			fAttributes.Add(Attr);
			UpdatePrefix(true);
		}
		
		/// <summary>Removes an attribute named aName in namespace aNSURI</summary>
		///
		/// <param name="aNSURI">
		/// Namespace URI of the attribute
		/// </param>
		///
		/// <param name="aName">
		/// The attribute name to be removed
		/// </param>
		/// <br/><br/><div class="Note"><b>Note:</b> This is a SecureBlackbox TElXMLDOMElement specific method.</div><br/>
		public void RemoveAttributeNS(string aNSURI, string aName)
		{
			var cnt = fAttributes.Count - 1;
			var i = 0;
			if (i <= cnt)
			{
				cnt++;
				do
				{
					var nd = fAttributes[i];
					if (nd.NamespaceURI == aNSURI && nd.LocalName == aName)
					{
						fAttributes[i].Free();
						fAttributes.RemoveAt(i);
						int k = fAttributes.Count - 1;
						var j = i;
						if (j <= k)
						{
							k++;
							do
							{
								fAttributes[j].fRelativeIndex--;
								j++;
							} while (j != k);
						}
						break;
					}
					i++;
				} while (i != cnt);
			}
		}
		
		/// <summary>Retrieves the attribute aName in namespace aNSURI</summary>
		///
		/// <param name="aNSURI">
		/// Namespace URI of the attribute
		/// </param>
		///
		/// <param name="aName">
		/// The attribute name to look for
		/// </param>
		///
		/// <returns>
		/// The selected attribute object
		/// </returns>
		/// <br/><br/><div class="Note"><b>Note:</b> This is a SecureBlackbox TElXMLDOMElement specific method.</div><br/>
		public TElXMLDOMAttr GetAttributeNodeNS(string aNSURI, string aName)
		{
			TElXMLDOMAttr Result = default;
			Result = null;
			var cnt = fAttributes.Count - 1;
			var i = 0;
			if (i <= cnt)
			{
				cnt++;
				do
				{
					if (fAttributes[i].NamespaceURI == aNSURI && fAttributes[i].LocalName == aName)
					{
						Result = fAttributes[i] as TElXMLDOMAttr;
						break;
					}
					i++;
				} while (i != cnt);
			}
			return Result;
		}
		
		/// <summary>Sets the attribute aNewAttr in namespace aNewAttr.NamespaceURI</summary>
		///
		/// <param name="aNewAttr">
		/// The attribute object to set
		/// </param>
		///
		/// <returns>
		/// Attribute object being replaced or null if none
		/// </returns>
		/// <br/><br/><div class="Note"><b>Note:</b> This is a SecureBlackbox TElXMLDOMElement specific method.</div><br/>
		public TElXMLDOMAttr SetAttributeNodeNS(TElXMLDOMAttr aNewAttr)
		{
			TElXMLDOMAttr Result = default;
			var cnt = fAttributes.Count - 1;
			var i = 0;
			if (i <= cnt)
			{
				cnt++;
				do
				{
					if (fAttributes[i].NamespaceURI == aNewAttr.NamespaceURI && fAttributes[i].LocalName == aNewAttr.LocalName)
					{
						Result = fAttributes[i] as TElXMLDOMAttr;
						fAttributes[i] = aNewAttr;
						aNewAttr.fRelativeIndex = i;
						Result.fRelativeIndex = 0;
						return Result;
					}
					i++;
				} while (i != cnt);
			}
			aNewAttr.fRelativeIndex = fAttributes.Count;
			fAttributes.Add(aNewAttr);
			Result = null;
			return Result;
		}
		
		/// <summary>Retrieves a TElXMLDOMNodeList object containing all elements in the subtree with the NamespaceURI = aNSURI and LocalName = aName</summary>
		///
		/// <param name="aNSURI">
		/// Namespace URI of the elements to look for. <see cref="SBConstants"/> contains pre-defined constants for the common values of this parameter.
		/// </param>
		///
		/// <param name="aName">
		/// The element name to look for
		/// </param>
		///
		/// <returns>
		/// A TElXMLDOMNodeList instance containing all elements in the subtree with specified NamespaceURI and LocalName
		/// </returns>
		/// <br/><br/><div class="Note"><b>Note:</b> This is a SecureBlackbox TElXMLDOMElement specific method.</div><br/>
		public TElXMLDOMNodeList GetElementsByTagNameNS(string aNSURI, string aName)
		{
			TElXMLDOMNodeList Result = default;
			Result = new TElXMLDOMNodeList(this, aNSURI, aName, false, false, false);
			return Result;
		}
		
		/// <summary>Retrieves a TElXMLDOMNodeList object containing all elements in the subtree with the NamespaceURI = aNSURI and LocalName = aName</summary>
		///
		/// <param name="aNSURI">
		/// Namespace URI of the elements to look for. <see cref="SBConstants"/> contains pre-defined constants for the common values of this parameter.
		/// </param>
		///
		/// <param name="aName">
		/// The element name to look for
		/// </param>
		///
		/// <param name="Deep">
		/// Descend searching into all subnodes, or just immediate child nodes?
		/// </param>
		///
		/// <returns>
		/// A TElXMLDOMNodeList instance containing all elements in the subtree with specified NamespaceURI and LocalName
		/// </returns>
		/// <br/><br/><div class="Note"><b>Note:</b> This is a SecureBlackbox TElXMLDOMElement specific method.</div><br/>
		public TElXMLDOMNodeList GetElementsByTagNameNS(string aNSURI, string aName, bool Deep)
		{
			TElXMLDOMNodeList Result = default;
			Result = new TElXMLDOMNodeList(this, aNSURI, aName, false, Deep, false);
			return Result;
		}
		
		/// <summary>Tests if the aName attribute exists on the element</summary>
		///
		/// <param name="aName">
		/// The attribute name
		/// </param>
		///
		/// <returns>
		/// True if the attribute exists, false otherwise
		/// </returns>
		/// <br/><br/><div class="Note"><b>Note:</b> This is a SecureBlackbox TElXMLDOMElement specific method.</div><br/>
		public bool HasAttribute(string aName)
		{
			bool Result = default;
			Result = (GetAttributeNode(aName) != null);
			return Result;
		}
		
		/// <summary>Tests if the aName attribute exists on the element</summary>
		///
		/// <param name="aNSURI">
		/// Attribute namespace URI
		/// </param>
		///
		/// <param name="aName">
		/// The attribute name
		/// </param>
		///
		/// <returns>
		/// True if the attribute exists, false otherwise
		/// </returns>
		/// <br/><br/><div class="Note"><b>Note:</b> This is a SecureBlackbox TElXMLDOMElement specific method.</div><br/>
		public bool HasAttributeNS(string aNSURI, string aName)
		{
			bool Result = default;
			Result = (GetAttributeNodeNS(aNSURI, aName) != null);
			return Result;
		}
		
		/// <summary>Retrieves the current namespace URI for the given namespace prefix</summary>
		///
		/// <param name="s">
		/// Namespace prefix
		/// </param>
		///
		/// <returns>
		/// Current namespace URI for the given namespace prefix
		/// </returns>
		/// <br/><br/><div class="Note"><b>Note:</b> This is a SecureBlackbox TElXMLDOMElement specific method.</div><br/>
		public string GetCurrentNSURI(string s)
		{
			string Result = default;
			Result = "";
			// The "xmlns" prefix itself is never bound by declarations, so it always resolves to
			// an empty string.
			if (s == "xmlns")
				return Result;
			s = "xmlns:" + s;
			var tsd = this;
			TElXMLDOMAttr attr = null;
			while (true)
			{
				// The search stops at the first element up the chain that declares the prefix,
				// giving the nearest declaration.
				if (!(tsd != null && tsd.NodeType == NodeElement && attr == null))
					break;
				attr = tsd.GetAttributeNode(s);
				tsd = tsd.ParentNode as TElXMLDOMElement;
			}
			if (attr != null)
				Result = attr.NodeValue;
			// The "xml" prefix is bound to its fixed namespace even when not declared, unless a
			// declaration says otherwise.
			if (string.IsNullOrEmpty(Result) && s == "xmlns:xml")
				Result = "http://www.w3.org/XML/1998/namespace";
			return Result;
		}
		
		public string TextContent
		{
			get
			{
				return GetTextContent();
			}
			set
			{
				SetTextContent(value);
			}
		}
		
		public string InnerXML
		{
			get
			{
				return GetInnerXML();
			}
			set
			{
				SetInnerXML(value);
			}
		}
		
		[System.Runtime.CompilerServices.IndexerName("AttribStrings")]
		public string this[string Name]
		{
			get
			{
				return GetAttribute(Name);
			}
			set
			{
				SetAttribute(Name, value);
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string get_AttribStringsDefault(string Name)
		{
			return GetAttribute(Name);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void set_AttribStringsDefault(string Name, string value)
		{
			SetAttribute(Name, value);
		}
		
		private void AddNamespaceDeclarations(TElXMLDOMElement Element, bool ProcessChilds)
		{
			string SaveAttr = null;
			// Same rule as in InternalSaveToStream: declare the element's prefix and any attribute
			// prefixes whose in-scope URI differs, without overwriting local declarations.
			if (Element.GetCurrentNSURI(Element.Prefix) != Element.NamespaceURI)
			{
				Element.SetAttributeNS("", "xmlns:" + Element.Prefix, Element.NamespaceURI);
			}
			try
			{
				var cnt = Element.fAttributes.Count - 1;
				var i = 0;
				if (i <= cnt)
				{
					cnt++;
					do
					{
						SaveAttr = Element.Attributes[i].Prefix;
						if (SBStrUtils.__Global.StringIsEmpty(SaveAttr) == false && SaveAttr != "xmlns" && Element.GetCurrentNSURI(SaveAttr) != Element.Attributes[i].NamespaceURI && Element.HasAttribute("xmlns:" + SaveAttr) == false)
							Element.SetAttributeNS("", "xmlns:" + SaveAttr, Element.Attributes[i].NamespaceURI);
						i++;
					} while (i != cnt);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref SaveAttr);
			}
			if (ProcessChilds == true)
			{
				var CurChild = Element.FirstChild;
				while (true)
				{
					if (CurChild == null)
						break;
					if (CurChild.NodeType == NodeElement)
						AddNamespaceDeclarations(CurChild as TElXMLDOMElement, ProcessChilds);
					CurChild = CurChild.NextSibling;
				}
			}
		}
		
		private void SetAttributeIfMissing(TElXMLDOMElement Element, bool ProcessChilds, string FQName, string Value)
		{
			if (Element.GetAttributeNode(FQName) == null)
				Element.SetAttributeNS("", FQName, Value);
			if (ProcessChilds == true)
			{
				var CurChild = Element.FirstChild;
				while (true)
				{
					if (CurChild == null)
						break;
					if (CurChild.NodeType == NodeElement)
						SetAttributeIfMissing(CurChild as TElXMLDOMElement, ProcessChilds, FQName, Value);
					CurChild = CurChild.NextSibling;
				}
			}
		}
		
		private void RemoveUnlistedNamespaceDeclarations(TElXMLDOMElement Element, string[] Prefixes)
		{
			string SaveAttr = null;
			int cnt, i;
			bool found;
			try
			{
				cnt = 0;
				// Attributes are walked from last to first because RemoveAttribute shifts later
				// entries down; forward iteration would skip the next one.
				i = Element.Attributes.Count - 1;
				if (i >= cnt)
				{
					cnt--;
					do
					{
						// A declaration is kept only if its local name is in the list; a default
						// declaration has an empty local name, so it survives only when "#default"
						// was listed.
						if (Element.Attributes[i].Prefix == "xmlns")
						{
							found = false;
							SaveAttr = Element.Attributes[i].LocalName;
							var cnt1 = (Prefixes != null ? Prefixes.Length : 0) - 1;
							var j = 0;
							if (j <= cnt1)
							{
								cnt1++;
								do
								{
									if (Prefixes[j] == SaveAttr)
									{
										found = true;
										break;
									}
									j++;
								} while (j != cnt1);
							}
							if (! found)
								Element.RemoveAttribute(Element.Attributes[i].GetNodeName());
						}
						i--;
					} while (i != cnt);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref SaveAttr);
			}
			var CurChild = Element.FirstChild;
			while (true)
			{
				if (CurChild == null)
					break;
				if (CurChild.NodeType == NodeElement)
					RemoveUnlistedNamespaceDeclarations(CurChild as TElXMLDOMElement, Prefixes);
				CurChild = CurChild.NextSibling;
			}
		}
		
		private void PrepareExclusiveNamespaces(TElXMLDOMElement Element, string[] Prefixes)
		{
			string SaveAttr = null;
			bool found;
			int cnt, i;
			Element.fExclCanon = true;
			Element.fDisablePrefixUpdate = true;
			try
			{
				// Listed prefixes are not redeclared here, since their declarations were set up by
				// the caller from the reference context.
				if (Element.GetCurrentNSURI(Element.Prefix) != Element.NamespaceURI)
				{
					found = false;
					SaveAttr = Element.Prefix;
					cnt = (Prefixes != null ? Prefixes.Length : 0) - 1;
					i = 0;
					if (i <= cnt)
					{
						cnt++;
						do
						{
							if (Prefixes[i] == SaveAttr)
							{
								found = true;
								break;
							}
							i++;
						} while (i != cnt);
					}
					if (! found)
						Element.SetAttributeNS("", "xmlns:" + SaveAttr, Element.NamespaceURI);
				}
				cnt = Element.Attributes.Count - 1;
				i = 0;
				if (i <= cnt)
				{
					cnt++;
					do
					{
						SaveAttr = Element.Attributes[i].Prefix;
						if (! SBStrUtils.__Global.StringIsEmpty(SaveAttr) && SaveAttr != "xmlns" && Element.GetCurrentNSURI(SaveAttr) != Element.Attributes[i].NamespaceURI)
						{
							found = false;
							var cnt1 = (Prefixes != null ? Prefixes.Length : 0) - 1;
							var j = 0;
							if (j <= cnt1)
							{
								cnt1++;
								do
								{
									if (Prefixes[j] == SaveAttr)
									{
										found = true;
										break;
									}
									j++;
								} while (j != cnt1);
							}
							if (! found)
								Element.SetAttributeNS("", "xmlns:" + SaveAttr, Element.Attributes[i].NamespaceURI);
						}
						i++;
					} while (i != cnt);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref SaveAttr);
			}
			// Prefix updates stay off for descendants too, because each recursive call sets the
			// flag again before adding declarations.
			Element.fDisablePrefixUpdate = false;
			var CurChild = Element.FirstChild;
			while (true)
			{
				if (CurChild == null)
					break;
				if (CurChild.NodeType == NodeElement)
					PrepareExclusiveNamespaces(CurChild as TElXMLDOMElement, Prefixes);
				CurChild = CurChild.NextSibling;
			}
		}
		
		private bool IsInheritedNamespaceDeclaration(string AttrName, string NSURI)
		{
			// With no ancestor declaring the name, an empty URI counts as inherited in inclusive
			// mode, so an empty default declaration is not written at the top; in exclusive mode
			// it is written.
			bool Result = SBStrUtils.__Global.StringIsEmpty(NSURI) && fExclCanon == false;
			var tsd = ParentNode as TElXMLDOMElement;
			while (true)
			{
				if (!(tsd != null && tsd.NodeType == NodeElement))
					break;
				if (tsd.HasAttribute(AttrName))
				{
					// Only the nearest ancestor declaration decides: it is inherited when its
					// value equals this one.
					Result = tsd.GetAttribute(AttrName) == NSURI;
					break;
				}
				tsd = tsd.ParentNode as TElXMLDOMElement;
			}
			return Result;
		}
	}
}

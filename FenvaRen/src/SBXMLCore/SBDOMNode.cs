/*
 * Implements the shared behaviour of XML DOM nodes and an ordered node collection. TElXMLDOMNode
 * keeps each node in a doubly linked sibling list under its parent, and it maintains a zero-based
 * sibling index as children are appended, inserted, detached or removed. Subclasses store the
 * first and last child through SetFirstChild and SetLastChild. Serialization goes through the
 * owner document's parser: SafeSaveToStream records where each node's output lands so GetRawData
 * can read it back, while GetOuterXMLCanonical sends output to a temporary string codec instead.
 * Text escaping is done by two parallel routines, one building a string and one writing to the
 * parser, and TElXMLNodeSet holds query results, freeing its nodes only when it owns them.
 */
using System;

using System.Runtime.InteropServices;
using System.Globalization;
using System.IO;

using SBUtils;
using SBConstants;
using SBXMLDefs;
using SBXMLCharsets;
using SBXMLPath;
using SBStrUtils;

namespace SBXMLCore
{
    #region TElXMLDOMNode

    /// <summary>
    /// Abstract base for every DOM node type. Subclasses supply the node type, local name, parsing,
    /// saving and any child storage; this class builds tree editing, text escaping, raw-data access
    /// and XPath selection on top of those hooks.
    /// </summary>
    [ComVisible(true)]
    public abstract class TElXMLDOMNode : TSBDisposableBase
    {
        /// <summary>
        /// Offset in the stream where this node's serialized form began. SafeSaveToStream sets it
        /// only while the parser has no output codec override, and GetRawData reads it back.
        /// </summary>
        protected internal int fPosInStream;
        /// <summary>
        /// Length of that serialized form: the parser's sPos after saving minus fPosInStream. It is
        /// the byte count GetRawData reads and RawDataLength reports.
        /// </summary>
        protected internal int fLenInStream;
        /// <summary>
        /// Parent link, null for a detached node. NormalizeText checks it to decide whether this
        /// node's text is an attribute value.
        /// </summary>
        protected internal TElXMLDOMNode fParentNode;
        /// <summary>
        /// The sibling links form a doubly linked list under the parent. The first child's previous
        /// link and the last child's next link are null.
        /// </summary>
        protected internal TElXMLDOMNode fPreviousSibling;
        protected internal TElXMLDOMNode fNextSibling;
        /// <summary>
        /// Document whose parser and codec this node uses; AppendChild and InsertBefore refuse a
        /// child whose owner differs.
        /// </summary>
        protected internal TElXMLDOMDocument fOwnerDocument;
        /// <summary>
        /// Zero-based position among siblings, kept in step by AppendChild, InsertBefore,
        /// DetachChild and RemoveChild; it is 0 for a detached node.
        /// </summary>
        protected internal int fRelativeIndex;

        /// <summary>
        /// The tree-editing code tests these values: 1 for element, 2 for attribute, 3 for text, 9
        /// for document and 11 for document fragment.
        /// </summary>
        protected internal abstract int GetNodeType();

        protected internal abstract string GetLocalName();

        /// <summary>
        /// Mode and aReload arrive from SafeParseFromStream, ReloadChildrenFromStream and
        /// ReloadData; a false result makes SafeParseFromStream rewind the parser.
        /// </summary>
        protected internal abstract bool ParseFromStream(short Mode, bool aReload);

        /// <summary>
        /// aMethod is a short holding a TSBXMLWriteCharMethod value, the same value NormalizeText
        /// and NormalizaAndSaveTextToStream test when choosing escapes.
        /// </summary>
        protected internal abstract void InternalSaveToStream(short aMethod);

        protected internal virtual string GetNodeName()
        {
            return GetLocalName();
        }

        protected internal virtual string GetPrefix()
        {
            return "";
        }

        protected internal virtual string GetNamespaceURI()
        {
            return "";
        }

        protected internal virtual bool GetLoaded()
        {
            return true;
        }

        /// <summary>
        /// Nodes that do not override these getters report no children, so child loops in this
        /// class do nothing for them.
        /// </summary>
        protected internal virtual TElXMLDOMNode GetFirstChild()
        {
            return null;
        }

        protected internal virtual TElXMLDOMNode GetLastChild()
        {
            return null;
        }

        /// <summary>
        /// A node that does not override this cannot hold children: AppendChild on it throws
        /// EXMLDOMSyntax as soon as it tries to set the first child.
        /// </summary>
        protected internal virtual void SetFirstChild(TElXMLDOMNode Node)
        {
            throw new EXMLDOMSyntax(725048, "Node can't have child elements.");
        }

        protected internal virtual void SetLastChild(TElXMLDOMNode Node)
        {
            throw new EXMLDOMSyntax(725048, "Node can't have child elements.");
        }

        /// <summary>
        /// Frees every child, from last to first. Each previous sibling is read before the node is
        /// freed, because Destroy clears a node's sibling links. When LastChild is null, nothing
        /// happens.
        /// </summary>
        protected internal virtual void ClearChilds()
        {
            TElXMLDOMNode lNode;
            TElXMLDOMNode lNextNode;
            if ((this != null))
            {
                lNode = this.LastChild;
                while ((lNode != null))
                {
                    lNextNode = lNode.PreviousSibling;
                    {
                        object t = lNode;
                        SBUtils.__Global.FreeAndNil(ref t);
                        lNode = (TElXMLDOMNode)t;
                    }
                    lNode = lNextNode;
                }
            }

        }

        protected internal virtual TElXMLDOMNodeList GetChildNodes()
        {
            return null;
        }

        /// <summary>
        /// The node starts detached, with no stream span and index 0, bound to aOwner; it joins a
        /// tree only through the child-editing methods.
        /// </summary>
        protected internal TElXMLDOMNode(TElXMLDOMDocument aOwner)
            : base()
        {
            fOwnerDocument = aOwner;
            fPosInStream = 0;
            fLenInStream = 0;
            fRelativeIndex = 0;
            fParentNode = null;
            fPreviousSibling = null;
            fNextSibling = null;
            fRelativeIndex = 0;
        }

        /// <summary>
        /// Saves the children in document order through SafeSaveToStream, so each child records its
        /// own stream span.
        /// </summary>
        protected internal void SaveChildrenToStream(short aMethod)
        {
            TElXMLDOMNode lChild;
            if ((this != null))
            {
                lChild = this.FirstChild;
                while ((lChild != null))
                {
                    lChild.SafeSaveToStream(aMethod);
                    lChild = lChild.NextSibling;
                }
            }

        }

        /// <summary>
        /// Re-parses each child in order with aReload set. It stops at the first failing child and
        /// returns false, and returns true when every child succeeds or there are none. A failing
        /// child has already been rewound by SafeParseFromStream.
        /// </summary>
        protected internal virtual bool ReloadChildrenFromStream(short Mode)
        {
            bool Result;
            TElXMLDOMNode lChild;
            Result = false;
            if ((this != null))
            {
                lChild = this.FirstChild;
                while ((lChild != null))
                {
                    if (!lChild.SafeParseFromStream(Mode, true))
                    {
                        return Result;
                    }
                    lChild = lChild.NextSibling;
                }
            }

            return true;
        }

        /// <summary>
        /// Parser and Codec read the owner document's fields on every call, so they always reflect
        /// what the document currently holds.
        /// </summary>
        protected internal TElXMLParser Parser()
        {
            return fOwnerDocument.fParser;
        }

        protected internal TElXMLCodec Codec()
        {
            return fOwnerDocument.fEnc;
        }

        /// <summary>
        /// Deep-clones each child into aCloneOwner and appends the copies to aCopy in the same
        /// order. Because AppendChild rejects nodes from another document, aCopy must belong to
        /// aCloneOwner. Element copies carry fDisablePrefixUpdate during their append, so
        /// AppendChild's UpdatePrefix call sees that flag; the flag is cleared right after.
        /// </summary>
        protected internal void CloneChildren(TElXMLDOMNode aCopy, TElXMLDOMDocument aCloneOwner)
        {
            TElXMLDOMNode lNode;
            TElXMLDOMNode lChild;
            if ((this != null))
            {
                lChild = this.FirstChild;
                while ((lChild != null))
                {
                    lNode = lChild.CloneNode(true, aCloneOwner);


                    if ((lNode is TElXMLDOMElement))
                    {
                        (lNode as TElXMLDOMElement).fDisablePrefixUpdate = true;
                        aCopy.AppendChild(lNode);
                        (lNode as TElXMLDOMElement).fDisablePrefixUpdate = false;
                    }
                    else
                    {
                        aCopy.AppendChild(lNode);
                    }
                    lChild = lChild.NextSibling;
                }
            }

        }

        /// <summary>
        /// Unlinks OldChild without freeing it and returns it, or returns null for a null argument.
        /// Throws EXMLDOMHierarchyRequest when OldChild has a different parent. AppendChild and
        /// InsertBefore use it to move a node that already has a parent.
        /// </summary>
        protected internal virtual TElXMLDOMNode DetachChild(TElXMLDOMNode OldChild)
        {
            TElXMLDOMNode Result;
            TElXMLDOMNode lChild;
            if (OldChild == null)
            {
                Result = null;
                return Result;
            }
            if (OldChild.ParentNode != this)
            {
                throw new EXMLDOMHierarchyRequest(725052, "Node.DetachChild");
            }
            // When OldChild is first, the first-child link moves to its next sibling; otherwise
            // the previous sibling skips over it. The last-child step mirrors this, so removing a
            // sole child leaves both links null.
            if (OldChild == this.FirstChild)
            {
                this.SetFirstChild(this.FirstChild.fNextSibling);
            }
            else
            {
                OldChild.fPreviousSibling.fNextSibling = OldChild.fNextSibling;
            }


            if (OldChild == this.LastChild)
            {
                this.SetLastChild(this.LastChild.fPreviousSibling);
            }
            else
            {
                OldChild.fNextSibling.fPreviousSibling = OldChild.fPreviousSibling;
            }


            // Every later sibling moves up one place: removing B from A(0), B(1), C(2) leaves
            // A(0), C(1).
            lChild = OldChild.fNextSibling;
            while ((lChild != null))
            {
                lChild.fRelativeIndex = lChild.fRelativeIndex - 1;
                lChild = lChild.fNextSibling;
            }
            // Clears OldChild's own links and index, so it can be inserted elsewhere as a detached
            // node.
            OldChild.fParentNode = null;
            OldChild.fPreviousSibling = null;
            OldChild.fNextSibling = null;
            OldChild.fRelativeIndex = 0;
            Result = OldChild;

            return Result;
        }

        /// <summary>
        /// Returns hs escaped for this node's context. &amp; and &lt; are always escaped, &gt; only
        /// outside attributes, and newline, tab and " only inside an attribute. ' is escaped only
        /// in an attribute quoted with ' under scmDefault or scmCanonicalization. Other characters
        /// below 32 become &amp;#x, their upper-case IntToHex code and a semicolon, except carriage
        /// return, which stays raw under those two methods. These rules must stay identical to
        /// NormalizaAndSaveTextToStream.
        /// </summary>
        protected internal string NormalizeText(string hs, short aMethod)
        {
            string Result;
            char[] R = null;
            int I;
            int N;
            int J;
            int L;
            int M;
            string Temp = null;


            // The buffer starts at the input length and grows only when escapes need room; N
            // counts the characters written so far.
            SBUtils.__Global.SetLength(ref R, hs != null ? hs.Length : 0);
            Result = null;
            N = 0;
            I = 0;
            L = (hs != null ? hs.Length : 0) - 1;
            while ((I <= L))
            {
                // An empty Temp means the character is copied unchanged; any other value is the
                // escape written in its place.
                Temp = "";
                if ((hs[I] == '\n'))
                {
                    if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
                    {
                        Temp = "&#xA;";
                    }
                }
                else
                {
                    if ((hs[I] == '\t'))
                    {
                        if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
                        {
                            Temp = "&#x9;";
                        }
                    }
                    else
                    {
                        if ((hs[I] < 32))
                        {
                            if (((hs[I] != '\r') || ((aMethod != (short)TSBXMLWriteCharMethod.scmDefault) && (aMethod != (short)TSBXMLWriteCharMethod.scmCanonicalization))))
                            {
                                Temp = "&#x" + SBUtils.__Global.IntToHex(hs[I], 0).ToUpper(System.Globalization.CultureInfo.InvariantCulture) + ";";
                            }
                        }
                        else
                        {
                            if (((hs[I] == '"') && (fParentNode != null) && (fParentNode is TElXMLDOMAttr)))
                            {
                                Temp = "&quot;";
                            }
                            else
                            {
                                if (((hs[I] == '\'') && ((aMethod == (short)TSBXMLWriteCharMethod.scmDefault) || (aMethod == (short)TSBXMLWriteCharMethod.scmCanonicalization)) && (fParentNode != null) && (fParentNode is TElXMLDOMAttr) && (((TElXMLDOMAttr)fParentNode).Quote == '\'')))
                                {
                                    Temp = "&apos;";
                                }
                                else
                                {
                                    if ((hs[I] == '&'))
                                    {
                                        Temp = "&amp;";
                                    }
                                    else
                                    {
                                        if ((hs[I] == '<'))
                                        {
                                            Temp = "&lt;";
                                        }
                                        else
                                        {
                                            if (((hs[I] == '>') && ((fParentNode == null) || (!(fParentNode is TElXMLDOMAttr)))))
                                            {
                                                Temp = "&gt;";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (((Temp != null ? Temp.Length : 0) == 0))
                {
                    // The buffer grows by about a quarter. For "a<b" it starts at 3, grows to 5
                    // for "a&lt;", then to 5 + 1 + 1 = 7 for the final b, ending with N = 6.
                    if ((N >= (R != null ? ((System.Array)(R)).Length : 0)))
                    {
                        SBUtils.__Global.SetLength(ref R, N + (N >> 2) + 1);
                    }
                    R[N] = hs[I];
                    N = N + 1;
                }
                else
                {
                    // Makes room for the whole escape, growing by at least a quarter of N so that
                    // runs of short escapes do not force a resize each time.
                    J = N + (Temp != null ? Temp.Length : 0);
                    if (((R != null ? ((System.Array)(R)).Length : 0) < J))
                    {
                        if ((J < N + (N >> 2)))
                        {
                            J = N + (N >> 2);
                        }
                        SBUtils.__Global.SetLength(ref R, J);
                    }
                    M = (Temp != null ? Temp.Length : 0) - 1;
                    J = 0;
                    if ((J <= M))
                    {
                        do
                        {
                            R[N] = Temp[J];
                            N = N + 1;
                            J = J + 1;
                        }
                        while (!(J == M + 1));
                    }
                }
                I = I + 1;
            }
            // Only the first N characters are used, because the buffer may be larger than the text
            // it holds.
            Result = new string(R, 0, N);

            SBUtils.__Global.ReleaseArray(ref R);
            SBUtils.__Global.ReleaseString(ref Temp);
            return Result;
        }

        /// <summary>
        /// Writes hs to the parser one character at a time, applying the same escaping rules as
        /// NormalizeText without building a string. An empty or null hs writes nothing.
        /// </summary>
        protected internal void NormalizaAndSaveTextToStream(string hs, short aMethod)
        {
            int I;
            int L;
            bool Succ;
            if ((this != null))
            {
                L = (hs != null ? hs.Length : 0) - 1;
                I = 0;
                if ((I <= L))
                {
                    do
                    {
                        // Succ records that an escape was written; when it stays false, the
                        // character itself is written.
                        Succ = false;
                        if ((hs[I] == '\n'))
                        {
                            if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
                            {
                                this.Parser().Write("&#xA;");
                                Succ = true;
                            }
                        }
                        else
                        {
                            if ((hs[I] == '\t'))
                            {
                                if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
                                {
                                    this.Parser().Write("&#x9;");
                                    Succ = true;
                                }
                            }
                            else
                            {
                                if ((hs[I] < 32))
                                {
                                    if (((hs[I] != '\r') || ((aMethod != (short)TSBXMLWriteCharMethod.scmDefault) && (aMethod != (short)TSBXMLWriteCharMethod.scmCanonicalization))))
                                    {
                                        this.Parser().Write("&#x");
                                        this.Parser().Write(SBUtils.__Global.IntToHex(hs[I], 0).ToUpper(System.Globalization.CultureInfo.InvariantCulture));
                                        this.Parser().Write(';');
                                        Succ = true;
                                    }
                                }
                                else
                                {
                                    if (((hs[I] == '"') && (fParentNode != null) && (fParentNode is TElXMLDOMAttr)))
                                    {
                                        this.Parser().Write("&quot;");
                                        Succ = true;
                                    }
                                    else
                                    {
                                        if (((hs[I] == '\'') && ((aMethod == (short)TSBXMLWriteCharMethod.scmDefault) || (aMethod == (short)TSBXMLWriteCharMethod.scmCanonicalization)) && (fParentNode != null) && (fParentNode is TElXMLDOMAttr) && (((TElXMLDOMAttr)fParentNode).Quote == '\'')))
                                        {
                                            this.Parser().Write("&apos;");
                                            Succ = true;
                                        }
                                        else
                                        {
                                            if ((hs[I] == '&'))
                                            {
                                                this.Parser().Write("&amp;");
                                                Succ = true;
                                            }
                                            else
                                            {
                                                if ((hs[I] == '<'))
                                                {
                                                    this.Parser().Write("&lt;");
                                                    Succ = true;
                                                }
                                                else
                                                {
                                                    if (((hs[I] == '>') && ((fParentNode == null) || (!(fParentNode is TElXMLDOMAttr)))))
                                                    {
                                                        this.Parser().Write("&gt;");
                                                        Succ = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (!Succ)
                        {
                            this.Parser().Write(hs[I]);
                        }
                        I = I + 1;
                    }
                    while (!(I == L + 1));
                }
            }

        }

        /// <summary>
        /// Parses this node. On failure it sets the parser's sPos back to the LastPos recorded
        /// before the attempt and calls NextChar, returning the parser to the recorded position. On
        /// success the parser stays wherever parsing stopped.
        /// </summary>
        protected internal bool SafeParseFromStream(short Mode, bool aReload)
        {
            bool Result;
            int Pos;
            Pos = (int)this.Parser().LastPos;
            Result = this.ParseFromStream(Mode, aReload);
            if (!Result)
            {
                this.Parser().sPos = Pos;
                this.Parser().NextChar();
            }
            return Result;
        }

        /// <summary>
        /// Records this node's stream span only when the parser's fOEnc is null. While
        /// GetOuterXMLCanonical has output redirected to a string codec, the span is left alone, so
        /// RawData still refers to the stream. Example: sPos 100 before and 130 after gives
        /// fPosInStream 100 and fLenInStream 30.
        /// </summary>
        protected internal void SafeSaveToStream(short aMethod)
        {
            if ((this != null) && ((this.Parser() != null) && this.Parser().fOEnc == null))
            {
                fPosInStream = (int)this.Parser().sPos;
            }
            this.InternalSaveToStream(aMethod);
            if ((this != null) && ((this.Parser() != null) && this.Parser().fOEnc == null))
            {
                fLenInStream = (int)(this.Parser().sPos - fPosInStream);
            }
        }

        /// <summary>
        /// Reads fLenInStream bytes starting at fPosInStream from the owner document's codec
        /// stream, then restores the stream's previous position so other readers continue where
        /// they were. Throws EElXMLError when the document has no codec. The span only has meaning
        /// after the node was saved through SafeSaveToStream.
        /// </summary>
        protected internal byte[] GetRawData()
        {
            byte[] Result;
            int P;
            if ((fOwnerDocument.fEnc == null))
            {
                throw new EElXMLError(725047, "Failed to load RawData.");
            }
            P = (int)fOwnerDocument.fEnc.Stream.Position;
            fOwnerDocument.fEnc.Stream.Position = fPosInStream;
            Result = null;
            SBUtils.__Global.SetLength(ref Result, fLenInStream);
            __Global.ReadArr(fOwnerDocument.fEnc.Stream, Result);
            fOwnerDocument.fEnc.Stream.Position = P;
            return Result;
        }

        /// <summary>
        /// Serializes with scmDefault escaping through GetOuterXMLCanonical.
        /// </summary>
        protected internal string GetOuterXML()
        {
            return GetOuterXMLCanonical((short)TSBXMLWriteCharMethod.scmDefault);
        }

        protected internal virtual string GetNodeValue()
        {
            return "";
        }

        protected internal virtual void SetNodeValue(string aValue)
        {
        }

        protected internal virtual TElXMLDOMNamedNodeMap GetAttributes()
        {
            return null;
        }

        /// <summary>
        /// ClearChilds frees the children, each of which frees its own children when destroyed.
        /// This node's parent and sibling links are then cleared before the base teardown.
        /// </summary>
        public override void Destroy()
        {
            ClearChilds();
            fParentNode = null;
            fPreviousSibling = null;
            fNextSibling = null;

            base.Destroy();
        }

        /// <summary>
        /// Re-parses the data selected by LoadedData, then restores the parser to the LastPos
        /// recorded beforehand whether or not parsing succeeded. SafeParseFromStream, by contrast,
        /// rewinds only on failure. Throws EElXMLError unless the owner document has both a parser
        /// and a codec.
        /// </summary>
        public bool ReloadData(short LoadedData)
        {
            bool Result;
            int Pos;
            if ((this.Parser() == null) || (this.OwnerDocument.fEnc == null))
            {
                throw new EElXMLError(725046, "Failed to reload node data.");
            }
            Pos = (int)this.Parser().LastPos;
            Result = this.ParseFromStream(LoadedData, true);
            this.Parser().sPos = Pos;
            this.Parser().NextChar();
            return Result;
        }

        /// <summary>
        /// The base version has nothing of its own to unload; it forwards DataToUnload to each
        /// child, recursing through the subtree.
        /// </summary>
        public virtual void UnloadData(short DataToUnload)
        {
            TElXMLDOMNode lChild;
            if ((this != null))
            {
                lChild = this.FirstChild;
                while ((lChild != null))
                {
                    lChild.UnloadData(DataToUnload);
                    lChild = lChild.NextSibling;
                }
            }

        }

        /// <summary>
        /// Creates the document parser on first use, points its output at a temporary string codec,
        /// saves this node and returns the collected text. The finally block clears fOEnc before
        /// freeing the codec, so later saves go back to the stream even if saving throws.
        /// InternalSaveToStream is called directly, so this node's own stream span is not changed.
        /// </summary>
        public virtual string GetOuterXMLCanonical(short aMethod)
        {
            string Result;
            TElXMLStringCodec lEncoding;
            if ((fOwnerDocument.fParser == null))
            {
                fOwnerDocument.fParser = new TElXMLParser(this.OwnerDocument, false, "", true);
            }
            lEncoding = new TElXMLStringCodec();
            try
            {
                fOwnerDocument.fParser.fOEnc = lEncoding;
                this.InternalSaveToStream(aMethod);
                Result = lEncoding.Data;
            }
            finally
            {
                fOwnerDocument.fParser.fOEnc = null;
                {
                    object t = lEncoding;
                    SBUtils.__Global.FreeAndNil(ref t);
                    lEncoding = (TElXMLStringCodec)t;
                }

            }
            return Result;
        }

        /// <summary>
        /// The base version ignores InclNSPrefixList and returns the same text as the
        /// single-argument overload.
        /// </summary>
        public virtual string GetOuterXMLCanonical(short aMethod, string InclNSPrefixList)
        {
            return GetOuterXMLCanonical(aMethod);
        }

        /// <summary>
        /// Uses the owner document's default namespace map, creating it on first use and reusing it
        /// for later queries.
        /// </summary>
        public TElXMLNodeSet SelectNodes(string XPath)
        {
            if ((this.OwnerDocument.FDefaultNSMap == null))
            {
                this.OwnerDocument.FDefaultNSMap = new TElXMLNamespaceMap();
            }
            return this.SelectNodes(XPath, this.OwnerDocument.FDefaultNSMap);
        }

        /// <summary>
        /// Runs XPath with this node as the context node and returns a new TElXMLNodeSet that does
        /// not own its nodes, so freeing the set leaves the tree intact. The XML character property
        /// table is initialized first if it has not been already.
        /// </summary>
        public TElXMLNodeSet SelectNodes(string XPath, TElXMLNamespaceMap NSMap)
        {
            TElXPath lXPath;
            TElXMLNodeSet Result;
            lXPath = new TElXPath();
            try
            {
                if ((!__Global.XMLCharPropsInitialized))
                {
                    __Global.InitializeXMLCharProps();
                }
                Result = new TElXMLNodeSet(false);

                // When the map has a non-empty namespace for the empty prefix, AddNamespace binds
                // that prefix to an empty namespace before the query. This changes the map passed
                // in, which may be the document's shared default map.
                String s = NSMap.FindNamespace("");
                Int32 l = (s != null) ? s.Length : 0;
                if (l > 0)
                {
                    NSMap.AddNamespace("", "");
                }
                lXPath.ProcessQuery(XPath, Result, this, NSMap, null);
            }
            finally
            {
                {
                    // The XPath engine is freed in finally whether or not the query throws.
                    object t = lXPath;
                    SBUtils.__Global.FreeAndNil(ref t);
                    lXPath = (TElXPath)t;
                }
            }
            return Result;
        }

        /// <summary>
        /// Inserts NewChild just before RefChild and returns NewChild. A null RefChild appends
        /// instead, and a null NewChild or one equal to RefChild does nothing. Throws for a child
        /// from another document, for document, fragment or attribute nodes, for a RefChild with a
        /// different parent, and when NewChild is this node or one of its ancestors.
        /// </summary>
        public virtual TElXMLDOMNode InsertBefore(TElXMLDOMNode NewChild, TElXMLDOMNode RefChild)
        {
            TElXMLDOMNode Result;
            TElXMLDOMNode lNode;
            Result = NewChild;
            if (RefChild == null)
            {
                AppendChild(NewChild);
                return Result;
            }
            if ((NewChild == null) || (NewChild == RefChild))
            {
                return Result;
            }
            if ((NewChild.fOwnerDocument != fOwnerDocument))
            {
                throw new EXMLDOMWrongDocument(725049, "Node.InsertBefore");
            }
            if ((NewChild.NodeType == 9))
            {
                throw new EXMLDOMNotSupported(725050, "Node.InsertBefore w/ Document");
            }
            if ((NewChild.NodeType == 11))
            {
                throw new EXMLDOMNotSupported(725050, "Node.InsertBefore w/ DocumentFragment");
            }
            if ((NewChild.NodeType == 2))
            {
                throw new EXMLDOMNotSupported(725050, "Node.InsertBefore w/ Attribute");
            }
            if ((RefChild.ParentNode != this))
            {
                throw new EXMLDOMHierarchyRequest(725052, "Node.InsertBefore");
            }
            // Walks from this node up to the root; meeting NewChild on the way means the insert
            // would make a node its own descendant.
            lNode = this;
            while ((lNode != null))
            {
                if ((lNode == NewChild))
                {
                    throw new EXMLDOMHierarchyRequest(725052, "Node.InsertBefore -> cycled appending");
                }
                lNode = lNode.ParentNode;
            }
            // A node that already has a parent is detached first, so this call moves it. If that
            // parent is this node, later siblings' indexes shift down before RefChild's index is
            // copied below.
            if ((NewChild.fParentNode != null))
            {
                NewChild.fParentNode.DetachChild(NewChild);
            }
            // Order matters: RefChild's old previous sibling is linked to NewChild and copied into
            // NewChild's previous link before RefChild's own previous link is overwritten.
            NewChild.fNextSibling = RefChild;
            if ((RefChild == this.FirstChild))
            {
                this.SetFirstChild(NewChild);
            }
            else
            {
                RefChild.fPreviousSibling.fNextSibling = NewChild;
            }

            NewChild.fPreviousSibling = RefChild.fPreviousSibling;
            RefChild.fPreviousSibling = NewChild;
            NewChild.fParentNode = this;
            // NewChild takes RefChild's index, and RefChild and every later sibling move up one:
            // inserting X before B in A(0), B(1), C(2) gives A(0), X(1), B(2), C(3).
            NewChild.fRelativeIndex = RefChild.fRelativeIndex;
            while ((RefChild != null))
            {
                RefChild.fRelativeIndex = RefChild.fRelativeIndex + 1;
                RefChild = RefChild.NextSibling;
            }
            // Element children get UpdatePrefix(true) only once they are linked into their new
            // position.
            if ((NewChild.NodeType == 1))
            {
                (NewChild as TElXMLDOMElement).UpdatePrefix(true);
            }

            return Result;
        }

        /// <summary>
        /// Inserts NewChild before OldChild, then removes and frees OldChild unless either is null
        /// or both are the same node. With a null OldChild this acts as an append. Returns
        /// NewChild.
        /// </summary>
        public virtual TElXMLDOMNode ReplaceChild(TElXMLDOMNode NewChild, TElXMLDOMNode OldChild)
        {
            TElXMLDOMNode Result;
            InsertBefore(NewChild, OldChild);
            if ((OldChild != null) && (NewChild != null) && (NewChild != OldChild))
            {
                RemoveChild(OldChild);
            }
            Result = NewChild;
            return Result;
        }

        /// <summary>
        /// Unlinks OldChild the same way DetachChild does, then frees it. Only the local variable
        /// is nulled, so callers must not use their own reference afterwards; DetachChild takes a
        /// child out without freeing it. Null is ignored, and a child of a different parent throws
        /// EXMLDOMHierarchyRequest.
        /// </summary>
        public virtual void RemoveChild(TElXMLDOMNode OldChild)
        {
            TElXMLDOMNode lChild;
            object Temp;
            if (OldChild == null)
            {
                return;
            }
            if ((OldChild.ParentNode != this))
            {
                throw new EXMLDOMHierarchyRequest(725052, "Node.RemoveChild");
            }
            if ((OldChild == this.FirstChild))
            {
                this.SetFirstChild(this.FirstChild.fNextSibling);
            }
            else
            {
                OldChild.fPreviousSibling.fNextSibling = OldChild.fNextSibling;
            }


            if ((OldChild == this.LastChild))
            {
                this.SetLastChild(this.LastChild.fPreviousSibling);
            }
            else
            {
                OldChild.fNextSibling.fPreviousSibling = OldChild.fPreviousSibling;
            }


            lChild = OldChild.fNextSibling;
            while ((lChild != null))
            {
                lChild.fRelativeIndex = lChild.fRelativeIndex - 1;
                lChild = lChild.fNextSibling;
            }
            {
                Temp = OldChild;
                SBUtils.__Global.FreeAndNil(ref Temp);
                OldChild = (TElXMLDOMNode)Temp;
            }
        }

        /// <summary>
        /// Adds NewChild as the last child and returns it; null is returned unchanged. Rejects the
        /// same cases as InsertBefore. A node that already has a parent, including this one, is
        /// detached first and so ends up last.
        /// </summary>
        public virtual TElXMLDOMNode AppendChild(TElXMLDOMNode NewChild)
        {
            TElXMLDOMNode Result;
            TElXMLDOMNode lNode;
            Result = NewChild;
            if ((NewChild == null))
            {
                return Result;
            }
            if ((NewChild.fOwnerDocument != fOwnerDocument))
            {
                throw new EXMLDOMWrongDocument(725049, "Node.AppendChild");
            }
            if ((NewChild.NodeType == 9))
            {
                throw new EXMLDOMNotSupported(725050, "Node.AppendChild w/ Document");
            }
            if ((NewChild.NodeType == 11))
            {
                throw new EXMLDOMNotSupported(725050, "Node.AppendChild w/ DocumentFragments");
            }
            if ((NewChild.NodeType == 2))
            {
                throw new EXMLDOMNotSupported(725050, "Node.InsertBefore w/ Attribute");
            }
            lNode = this;
            while ((lNode != null))
            {
                if ((lNode == NewChild))
                {
                    throw new EXMLDOMHierarchyRequest(725052, "Node.AppendChild -> cycled appending");
                }
                lNode = lNode.ParentNode;
            }
            if ((NewChild.fParentNode != null))
            {
                NewChild.fParentNode.DetachChild(NewChild);
            }
            // With existing children, the new node goes after the last one and takes its index
            // plus one, for example 3 after a last child at 2. Otherwise it becomes the first
            // child with index 0, which throws EXMLDOMSyntax on a node that cannot hold children.
            if ((this.FirstChild != null))
            {
                this.LastChild.fNextSibling = NewChild;
                NewChild.fPreviousSibling = this.LastChild;
                NewChild.fRelativeIndex = this.LastChild.fRelativeIndex + 1;
            }
            else
            {
                this.SetFirstChild(NewChild);
                NewChild.fRelativeIndex = 0;
            }

            this.SetLastChild(NewChild);
            NewChild.fParentNode = this;
            if ((NewChild.NodeType == 1))
            {
                (NewChild as TElXMLDOMElement).UpdatePrefix(true);
            }

            return Result;
        }

        /// <summary>
        /// When DisablePrefixUpdate is true and NewChild is an element, its fDisablePrefixUpdate
        /// flag is set for the duration of the append. The finally block sets the flag back to
        /// false even if the append throws.
        /// </summary>
        public TElXMLDOMNode AppendChild(TElXMLDOMNode NewChild, bool DisablePrefixUpdate)
        {
            TElXMLDOMNode Result;
            if (((DisablePrefixUpdate) && (NewChild.NodeType == 1)))
            {
                (NewChild as TElXMLDOMElement).fDisablePrefixUpdate = true;
                try
                {
                    Result = AppendChild(NewChild);
                }
                finally
                {
                    (NewChild as TElXMLDOMElement).fDisablePrefixUpdate = false;
                }

            }
            else
            {
                Result = AppendChild(NewChild);
            }

            return Result;
        }

        /// <summary>
        /// Relies on FirstChild, so nodes that do not override GetFirstChild always report false.
        /// </summary>
        public virtual bool HasChildNodes()
        {
            return this.FirstChild != null;
        }

        /// <summary>
        /// Clones into this node's own document. The base CloneNode throws EXMLDOMNotSupported, so
        /// only types that override it can be cloned.
        /// </summary>
        public TElXMLDOMNode CloneNode(bool Deep)
        {
            TElXMLDOMNode Result;
            Result = CloneNode(Deep, fOwnerDocument);
            return Result;
        }
        public virtual TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
        {
            throw new EXMLDOMNotSupported(724994, "CloneNode isn't implemented for " + this.GetType().Name);
        }

        /// <summary>
        /// Merges each run of adjacent text children into the first of the run and normalizes every
        /// other child recursively. After a merge the loop resumes from the surviving node, so "a",
        /// "b", "c" become a single "abc" in one pass.
        /// </summary>
        public void Normalize()
        {
            TElXMLDOMNode Child;
            TElXMLDOMNode Prev;


            if ((this != null))
            {
                Child = this.FirstChild;
                Prev = null;
                while ((Child != null))
                {
                    if (((Prev != null) && (Prev.NodeType == 3)) && (Child.NodeType == 3))
                    {
                        (Prev as TElXMLDOMText).AppendData((Child as TElXMLDOMText).Data);
                        // RemoveChild frees the merged node, so its data must already have been
                        // appended before this call.
                        RemoveChild(Child);
                        Child = Prev;
                    }
                    else
                    {
                        Child.Normalize();
                    }

                    Prev = Child;
                    Child = Child.NextSibling;
                }
            }

        }

        public virtual bool HasAttributes()
        {
            return false;
        }

        public virtual bool isSupported(string Feature, string Version)
        {
            return false;
        }

        /// <summary>
        /// Searches direct children only.
        /// </summary>
        public TElXMLDOMNode FindNode(string aNodeName)
        {
            TElXMLDOMNode Result;
            Result = this.FindNode(aNodeName, false);
            return Result;
        }

        /// <summary>
        /// Tests each child's name before descending into it when Deep is true, so the first match
        /// in a depth-first pre-order walk is returned. Names are compared with ordinal string
        /// equality, and null is returned when nothing matches.
        /// </summary>
        public TElXMLDOMNode FindNode(string aNodeName, bool Deep)
        {
            TElXMLDOMNode Result;
            TElXMLDOMNode lChild;
            Result = null;
            lChild = this.FirstChild;
            while ((lChild != null))
            {
                if ((lChild.NodeName == aNodeName))
                {
                    Result = lChild;
                    break;
                }
                if (Deep)
                {
                    Result = lChild.FindNode(aNodeName, Deep);
                    if ((Result != null))
                        break;
                }
                lChild = lChild.NextSibling;
            }
            return Result;
        }

        /// <summary>
        /// These properties forward to the fields and virtual getters above; RawData rereads the
        /// stream on every access.
        /// </summary>
        public int RelativeIndex { get { return fRelativeIndex; } }

        public string NodeName { get { return GetNodeName(); } }

        public string NodeValue { get { return GetNodeValue(); } set { SetNodeValue(value); } }

        public int NodeType { get { return GetNodeType(); } }

        public TElXMLDOMNode ParentNode { get { return fParentNode; } }

        public TElXMLDOMNode FirstChild { get { return GetFirstChild(); } }

        public TElXMLDOMNode LastChild { get { return GetLastChild(); } }

        public TElXMLDOMNodeList ChildNodes { get { return GetChildNodes(); } }

        public TElXMLDOMNode PreviousSibling { get { return fPreviousSibling; } }

        public TElXMLDOMNode NextSibling { get { return fNextSibling; } }

        public TElXMLDOMNamedNodeMap Attributes { get { return GetAttributes(); } }

        public TElXMLDOMDocument OwnerDocument { get { return fOwnerDocument; } }

        public byte[] RawData { get { return GetRawData(); } }

        public int RawDataLength { get { return fLenInStream; } }

        public bool Loaded { get { return GetLoaded(); } }

        public string OuterXML { get { return GetOuterXML(); } }

        public string NamespaceURI { get { return GetNamespaceURI(); } }

        public string LocalName { get { return GetLocalName(); } }

        public string Prefix { get { return GetPrefix(); } }
    }

    #endregion

    #region TElXMLNodeSet

    /// <summary>
    /// Ordered list of nodes used for query results and copies of node lists. FOwnNodes decides
    /// whether Delete, Clear and destruction free the nodes or only drop them.
    /// </summary>
    [ComVisible(true)]
    public class TElXMLNodeSet : TSBDisposableBase
    {
        protected System.Collections.ArrayList FNodes;
        protected bool FOwnNodes;

        protected int GetCount()
        {
            return FNodes.Count;
        }

        /// <summary>
        /// Throws EElXMLError carrying the index for anything outside 0 to Count - 1.
        /// </summary>
        protected TElXMLDOMNode GetNode(int Index)
        {
            TElXMLDOMNode Result;
            if ((Index >= 0) && (Index < FNodes.Count))
            {
                Result = (FNodes[Index] as TElXMLDOMNode);
            }
            else
            {
                throw new EElXMLError(724995, "Index out of bounds ({0}).", Index);
            }

            return Result;
        }

        public TElXMLNodeSet(bool AOwnNodes)
            : base()
        {
            FNodes = new System.Collections.ArrayList();
            FOwnNodes = AOwnNodes;
        }

        /// <summary>
        /// Builds an owning set of deep clones, one per entry of NodeList in order. The copies are
        /// independent of the source tree and are freed with the set.
        /// </summary>
        public TElXMLNodeSet(TElXMLDOMNodeList NodeList)
            : base()
        {
            int I;
            int L;
            FNodes = new System.Collections.ArrayList();
            FOwnNodes = true;
            if ((this != null))
            {
                L = NodeList.Length;

                L = L - 1;
                I = 0;
                if ((I <= L))
                {
                    do
                    {
                        this.Add(NodeList[I].CloneNode(true));
                        I = I + 1;
                    }
                    while (!(I == L + 1));
                }
            }

        }

        /// <summary>
        /// Clear frees owned nodes before the list itself is released.
        /// </summary>
        public override void Destroy()
        {
            object t;
            this.Clear();
            {
                t = FNodes;
                SBUtils.__Global.FreeAndNil(ref t);
                FNodes = (System.Collections.ArrayList)t;
            }
            base.Destroy();
        }

        /// <summary>
        /// A null node is not added and gives -1; otherwise the new index is returned. Duplicates
        /// are kept.
        /// </summary>
        public int Add(TElXMLDOMNode ANode)
        {
            int Result;
            if ((ANode != null))
            {
                Result = FNodes.Add(ANode);
            }
            else
            {
                Result = -1;
            }

            return Result;
        }

        /// <summary>
        /// Places ANode at Index and shifts later entries up; an Index equal to Count appends.
        /// </summary>
        public void Insert(int Index, TElXMLDOMNode ANode)
        {
            FNodes.Insert(Index, ANode);
        }

        /// <summary>
        /// Frees the node first when the set owns it, then removes the slot, so later indexes shift
        /// down by one.
        /// </summary>
        public void Delete(int Index)
        {
            if ((Index >= 0) && (Index < FNodes.Count))
            {
                if (FOwnNodes)
                {
                    (FNodes[Index] as TElXMLDOMNode).Free();
                }
                FNodes.RemoveAt(Index);
            }
            else
            {
                throw new EElXMLError(724995, "Index out of bounds ({0}).", Index);
            }

        }

        /// <summary>
        /// Each slot is nulled after its node is freed, so no freed node stays reachable through
        /// the list before it is emptied.
        /// </summary>
        public void Clear()
        {
            int L;
            int I;
            L = FNodes.Count - 1;
            I = 0;
            if ((I <= L))
            {
                do
                {
                    if (FOwnNodes)
                    {
                        (FNodes[I] as TElXMLDOMNode).Free();
                    }
                    FNodes[I] = null;
                    I = I + 1;
                }
                while (!(I == L + 1));
            }
            FNodes.Clear();
        }

        /// <summary>
        /// HasNode and IndexOf compare by reference, not by content; IndexOf returns the first
        /// matching position or -1.
        /// </summary>
        public bool HasNode(TElXMLDOMNode Node)
        {
            bool Result;
            int L;
            int I;
            Result = false;
            L = FNodes.Count - 1;
            I = 0;
            if ((I <= L))
            {
                do
                {
                    if ((FNodes[I] == Node))
                    {
                        Result = true;
                        return Result;
                    }
                    I = I + 1;
                }
                while (!(I == L + 1));
            }
            return Result;
        }

        public int IndexOf(TElXMLDOMNode Node)
        {
            int Result;
            int L;
            int I;
            Result = -1;
            L = FNodes.Count - 1;
            I = 0;
            if ((I <= L))
            {
                do
                {
                    if ((FNodes[I] == Node))
                    {
                        Result = I;
                        return Result;
                    }
                    I = I + 1;
                }
                while (!(I == L + 1));
            }
            return Result;
        }

        public int Count { get { return GetCount(); } }
        /// <summary>
        /// The indexer is exposed under the name Node, and get_NodeDefault offers the same lookup
        /// as a plain method; both throw for an out-of-range index.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Node")]
        public TElXMLDOMNode this[int Index] { get { return GetNode(Index); } }
        [System.Runtime.CompilerServices.SpecialName]
        public TElXMLDOMNode get_NodeDefault(int Index)
        {
            return GetNode(Index);
        }
        /// <summary>
        /// Changing OwnNodes affects only later Delete, Clear and destruction.
        /// </summary>
        public bool OwnNodes { get { return FOwnNodes; } set { FOwnNodes = value; } }
    }

    #endregion
}

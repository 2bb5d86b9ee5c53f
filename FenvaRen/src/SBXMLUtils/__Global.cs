/*
 * Static helpers for a DOM-based XML layer. They parse fragments into elements, convert binary
 * data to and from Base64 and decimal big-integer text, build and read mixed text and
 * entity-reference children, find elements by Id attribute or by name, map canonicalization codes
 * to URIs and back, and format and parse XML date-time strings. The class keeps no state of its
 * own beyond constant strings. Each call works on its arguments, the nodes they reach and the
 * SBXMLDefs entries. Failures surface as EElXMLError or EElXMLSecurityError with fixed numeric
 * codes, while several lookups return null or an empty string instead of throwing. Both
 * FindElementById overloads and FindElementByName test the root first, then hand off to private
 * recursive helpers at the bottom of the class.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using SBMath;
using SBUtils;
using SBStrUtils;
using SBXMLDefs;
using SBXMLCore;
using SBEncoding;

namespace SBXMLUtils
{
    /// <summary>
    /// Groups the XML helpers as static members; nothing here needs an instance.
    /// </summary>
    [ComVisible(true)]
    public class __Global
    {
        /// <summary>
        /// Sentinel passed as TimeZoneOffset to the three-argument DateTimeToXMLString to drop the
        /// zone suffix entirely, while 0 still yields "Z"; as a result, a real offset of -1000
        /// minutes can never be written.
        /// </summary>
        public const int SB_XML_DATETIME_SKIP_TIMEZONE = -1000;

        /// <summary>
        /// Message texts paired with fixed codes below: the Base64 messages go with 725249 and
        /// 725250, the Id message with 725251, the canonicalization message with 725057 and the
        /// date-time format message with 725253.
        /// </summary>
        internal const string SXMLFailedBase64Encode = "Encode to Base64 failed.";

        internal const string SXMLFailedBase64Decode = "Decode from Base64 failed.";

        internal const string SXMLFailedIdExtract = "Failed to extract Id (bad local URI).";

        internal const string SXMLBadCanonicalizationMethod = "Bad canonicalization method.";

        internal const string SXMLUnsupportedDateTimeFormat = "Unsupported date time format";

        /// <summary>
        /// Turns an XML fragment into one standalone element owned by Document. The fragment is
        /// parsed as the children of a scratch element, and a deep clone of its sole child is
        /// returned, so the scratch element can be released before returning. Input with two
        /// top-level nodes, such as "&lt;a/&gt;&lt;b/&gt;", or a lone text node yields null rather
        /// than an error.
        /// </summary>
        public static TElXMLDOMElement ParseElementFromXMLString(string Data, TElXMLDOMDocument Document)
        {
            // The scratch wrapper only gives InnerXML a parent; its name " " never reaches the
            // result because only its child is cloned.
            TElXMLDOMElement Doc = Document.CreateElement(" ");
            try
            {
                Doc.InnerXML = Data;

                // Exactly one child is accepted, and only when it is an element; any extra node
                // the parser keeps beside it, such as a comment, makes the result null.
                if ((Doc.FirstChild != null) && (Doc.FirstChild.NextSibling == null)
                    && ((Doc.FirstChild as TElXMLDOMElement) != null))
                    return Doc.FirstChild.CloneNode(true) as TElXMLDOMElement;
                else
                    return null;
            }
            finally
            {
                // FreeAndNil takes an object by reference, so the element goes through a temporary
                // of type object and is cast back; this runs on the return path and the exception
                // path, after the clone has been taken.
                object tempObject0 = Doc; SBUtils.__Global.FreeAndNil(ref tempObject0); Doc = (TElXMLDOMElement)tempObject0;
            }
        }

        /// <summary>
        /// Parses a fragment into a node list over the children of a new wrapper element. The
        /// wrapper is passed to the returned list and is released here only when the fragment
        /// produced no children, in which case null is returned.
        /// </summary>
        public static TElXMLDOMNodeList ParseNodeListFromXMLString(string Data, TElXMLDOMDocument Document)
        {
            TElXMLDOMElement DocElement = Document.CreateElement(" ");
            DocElement.InnerXML = Data;
            if (DocElement.HasChildNodes())
                return new TElXMLDOMNodeList(DocElement, true);
            else
            {
                object tempObject1 = DocElement; SBUtils.__Global.FreeAndNil(ref tempObject1); DocElement = (TElXMLDOMElement)tempObject1;
                return null;
            }
        }

        /// <summary>
        /// Encodes Buf as Base64 text. A null or empty buffer returns "" before any encoder call,
        /// so EElXMLError 725249 can arise only for non-empty input.
        /// </summary>
        public static string ConvertToBase64String(byte[] Buf)
        {
            byte[] tmp = null;

            if (((Buf != null) ? ((Array)Buf).Length : 0) == 0)
            {
                return "";
            }

            int len = 0;
            try
            {
                // This first call, on a still-null output buffer, matters only for the length it
                // writes into len; its result is ignored. SetLength then sizes tmp so the second
                // call has room to write.
                SBEncoding.__Global.Base64Encode(Buf, ref tmp, ref len, false);
            SBUtils.__Global.SetLength(ref tmp, len);
                // Only this second call's result is checked; false becomes EElXMLError 725249.
                if (!SBEncoding.__Global.Base64Encode(Buf, ref tmp, ref len, false))
                    throw new EElXMLError(725249, SXMLFailedBase64Encode);
                // Trims tmp to the length the encoder reports before StringOfBytes turns those
                // bytes into the returned string.
                SBUtils.__Global.SetLength(ref tmp, len);
                return SBUtils.__Global.StringOfBytes(tmp);
            }
            finally
            {
                // tmp is released on every path; the returned string has already been built from
                // it by the time this runs.
                SBUtils.__Global.ReleaseArray(ref tmp);
            }
        }

        /// <summary>
        /// Decodes Base64 text into bytes. Null or empty input gives an empty array rather than an
        /// error, and a decoder failure raises EElXMLError 725250.
        /// </summary>
        public static byte[] ConvertFromBase64String(string S)
        {
            byte[] Tmp = null;

            byte[] Retval = default(byte[]);

            if (((S != null) ? S.Length : 0) == 0)
            {
                SBUtils.__Global.SetLength(ref Retval, 0);
                return Retval;
            }

            // Tmp starts at the input length because filtering can only drop characters; j counts
            // the bytes kept, and Tmp is cut to j afterwards.
            SBUtils.__Global.SetLength(ref Tmp, (S != null) ? S.Length : 0);
            try
            {
                int j = 0;
                int tempForVar0 = 0;
                int tempForVar1 = ((S != null) ? S.Length : 0) - 1;
                int i = tempForVar0;
                if (tempForVar0 <= tempForVar1)
                {
                    tempForVar1++;
                    do
                    {
                        // Keeps only characters whose low byte is above 32, which drops spaces,
                        // tabs, CR, LF and other control characters found in wrapped Base64 text.
                        // Only the low byte of each character is tested and stored.
                        if ((byte)(S[i] & 0xFF) > (32 & 0xFF))
                        {
                            Tmp[j] = (byte)(S[i] & 0xFF);
                            j++;
                        }
                        i++;
                    }
                    while (i != tempForVar1);
                }

                SBUtils.__Global.SetLength(ref Tmp, j);
                int DecSize = 0;
                // Same two-call pattern as the encoder: the first call fills DecSize, Retval is
                // sized to it, and the second call does the checked decode.
                SBEncoding.__Global.Base64Decode(Tmp, ref Retval, ref DecSize);
                SBUtils.__Global.SetLength(ref Retval, DecSize);
                // A non-zero return from the second decode call is the failure signal and becomes
                // EElXMLError 725250.
                if (SBEncoding.__Global.Base64Decode(Tmp, ref Retval, ref DecSize) != 0)
                    throw new EElXMLError(725250, SXMLFailedBase64Decode);

                // Retval is trimmed again to whatever DecSize the second call reports.
                SBUtils.__Global.SetLength(ref Retval, DecSize);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Tmp);
            }

            return Retval;
        }

        /// <summary>
        /// Renders a big-endian byte buffer as decimal text. When AllowNegativeNumbers is false and
        /// the first byte has its top bit set, a zero byte is put in front before PointerToLInt
        /// reads the buffer, so {0x80} is read as {0x00, 0x80}. With AllowNegativeNumbers true, the
        /// buffer is read unchanged.
        /// </summary>
        public static string ConvertBinaryToBigInt(byte[] Buf, bool AllowNegativeNumbers)
        {
            byte[] ka = null;

            string Retval = "";
            TLInt Value;

            SBMath.__Global.LCreate(out Value);
            TLInt r;

            SBMath.__Global.LCreate(out r);
            TLInt q;

            SBMath.__Global.LCreate(out q);
            try
            {

                if (((Buf != null) ? ((Array)Buf).Length : 0) > 0)
                {
                    if (!AllowNegativeNumbers && (Buf[0] >= (uint)(128 & 0xFF)))
                    {
                        SBUtils.__Global.SetLength(ref ka, ((Buf != null) ? ((Array)Buf).Length : 0) + 1);
                        ka[0] = 0;
                        SBUtils.__Global.SBMove(Buf, 0, ka, 1, (Buf != null) ? ((Array)Buf).Length : 0);
                        SBUtils.__Global.PointerToLInt(ref Value, ka);
                        SBUtils.__Global.ReleaseArray(ref ka);
                    }
                    else
                    {
                        SBUtils.__Global.PointerToLInt(ref Value, Buf);
                    }
                }

                r.Length = 1;
                r.Digits[0] = 10;
                // Peels off base-10^9 chunks. Each LDivSh by 1000000000 leaves the next value in
                // r, which is copied back into Value, and the chunk in q. Chunks are prepended, so
                // the first one computed ends up rightmost. While value remains, a chunk is padded
                // to nine digits with D9; the last, most significant chunk is written bare. For
                // 1000000007 the first pass gives r=1, q=7 and "000000007", and the second gives
                // r=0, q=1 and "1000000007".
                while (!SBMath.__Global.LNull(Value))
                {
                    SBMath.__Global.LDivSh(Value, 1000000000, r, q);
                    SBMath.__Global.LCopy(ref Value, r);
                    if (!SBMath.__Global.LNull(Value))
                    {
                        Retval = ((q.Length == 1) ? ((int)q.Digits[0]) : 0).ToString("D9") + Retval;
                    }
                    else
                    {
                        if (q.Length == 1)
                            Retval = SBStrUtils.__Global.IntToStr((long)q.Digits[0]) + Retval;
                    }
                }

                // The minus sign comes from Value's Sign flag as it stands once the loop has
                // reduced Value to zero.
                if (!Value.Sign)
                    Retval = "-" + Retval;

                if (((Retval != null) ? Retval.Length : 0) == 0)
                    Retval = "0";
            }
            finally
            {
                // The three TLInt temporaries are destroyed in reverse order of creation on every
                // path.
                SBMath.__Global.LDestroy(ref q);
                SBMath.__Global.LDestroy(ref r);
                SBMath.__Global.LDestroy(ref Value);
            }

            return Retval;
        }

        /// <summary>
        /// Parses a decimal string, optionally starting with '-', into big-endian bytes with
        /// redundant leading zeros stripped. With AllowHexNumbers, a string starting with '0', or a
        /// decimal parse that throws, goes to LInit instead; an empty string always goes to LInit.
        /// </summary>
        public static byte[] ConvertBigIntToBinary(string Value, bool AllowHexNumbers)
        {
            byte[] Tmp = null;

            int i;

            TLInt x;

            SBMath.__Global.LCreate(out x);
            TLInt pow10;

            SBMath.__Global.LCreate(out pow10);
            TLInt DigVal;

            SBMath.__Global.LCreate(out DigVal);
            TLInt tmp;

            SBMath.__Global.LCreate(out tmp);
            try
            {
                // An empty Value is routed to LInit before Value[0] is read, which keeps that
                // index in range. The '0' test needs AllowHexNumbers, so without it "0123" is
                // parsed as decimal.
                if ((((Value != null) ? Value.Length : 0) == 0) || (AllowHexNumbers && (Value[0] == '0')))
                    SBMath.__Global.LInit(ref x, Value);
                else
                {
                    string s;
                    bool Sign;
                    try
                    {
                        // A leading '-' sets Sign false and is dropped from the digits; any other
                        // first character stays in s for the digit loop.
                        if (Value[0] == '-')
                        {
                            s = SBStrUtils.__Global.StringSubstring(Value, 1);
                            Sign = false;
                        }
                        else
                        {
                            s = Value;
                            Sign = true;
                        }
                        SBMath.__Global.LZero(ref x);
                        pow10.Length = 1;
                        pow10.Digits[0] = 10;
                        DigVal.Length = 1;
                        int tempForVar0 = 0;
                        int tempForVar1 = ((s != null) ? s.Length : 0) - 1;
                        int tempForVar2 = tempForVar0;
                        if (tempForVar0 <= tempForVar1)
                        {
                            tempForVar1++;
                            // Builds x as x * 10 + digit, one character at a time, so "345" goes
                            // 0, 3, 34, 345. Each digit passes through StrToInt on a one-character
                            // string, so a character StrToInt rejects throws into the catch below.
                            do
                            {
                                SBMath.__Global.LMult(x, pow10, ref tmp);
                                DigVal.Digits[0] = (uint)SBStrUtils.__Global.StrToInt(new string(c: s[tempForVar2 + 0], count: 1));
                                SBMath.__Global.LAdd(tmp, DigVal, ref x);
                                tempForVar2++;
                            }
                            while (tempForVar2 != tempForVar1);
                        }

                        // The sign is applied once after all digits, since the loop only adds
                        // non-negative digit values.
                        x.Sign = Sign;

                        SBUtils.__Global.ReleaseString(ref s);
                    }
                    catch (Exception e)
                    {
                        // Rethrows when hex is not allowed or when DefaultExceptionHandler returns
                        // true. Only otherwise does the whole original Value, sign included, get a
                        // second try through LInit.
                        if (!AllowHexNumbers || SBUtils.__Global.DefaultExceptionHandler(e))
                            throw;

                        SBMath.__Global.LInit(ref x, Value);
                    }
                }

                // LIntToPointer writes x's bytes into Tmp before the finally block destroys x.
                SBUtils.__Global.LIntToPointer(x, ref Tmp);
            }
            finally
            {
                SBMath.__Global.LDestroy(ref tmp);
                SBMath.__Global.LDestroy(ref DigVal);
                SBMath.__Global.LDestroy(ref pow10);
                SBMath.__Global.LDestroy(ref x);
            }

            // Strips leading zero bytes but keeps one when the following byte has its top bit set,
            // and never removes the last byte. {00,00,7F} ends with i=2 and gives {7F}; {00,80}
            // stops at i=0 and stays {00,80}; {00} stays {00}.
            i = 0;
            while (((i + 1) < ((Tmp != null) ? ((Array)Tmp).Length : 0)) && (Tmp[i] == 0) && (Tmp[i + 1] < (uint)(128 & 0xFF)))
                i++;

            byte[] Retval = default(byte[]);

            // When nothing is stripped, Tmp itself becomes the result. Otherwise the tail from
            // index i is copied into a new array of length Length - i.
            if (i > 0)
            {
                SBUtils.__Global.SetLength(ref Retval, ((Tmp != null) ? ((Array)Tmp).Length : 0) - i);
                SBUtils.__Global.SBMove(Tmp, i, Retval, 0, (Retval != null) ? ((Array)Retval).Length : 0);
            }
            else
                Retval = Tmp;

            SBUtils.__Global.ReleaseArray(ref Tmp);


            return Retval;
        }

        /// <summary>
        /// Reads Value through LInit alone, with no decimal pass and no zero stripping, so the
        /// returned bytes are exactly what LIntToPointer produces for it.
        /// </summary>
        public static byte[] ConvertHexToBinary(string Value)
        {
            TLInt x;

            SBMath.__Global.LCreate(out x);
            byte[] Retval = default(byte[]);

            try
            {
                SBMath.__Global.LInit(ref x, Value);
                SBUtils.__Global.LIntToPointer(x, ref Retval);
            }
            finally
            {
                SBMath.__Global.LDestroy(ref x);
            }

            return Retval;
        }

        /// <summary>
        /// Appends Text to Element as alternating text nodes and entity references, splitting at
        /// '\0', '&lt;' and '&amp;'. "a&lt;b&amp;c" becomes text "a", entity "lt", text "b", entity
        /// "amp", text "c". Null or empty Text adds nothing; a null Element raises EElXMLError
        /// 725003.
        /// </summary>
        public static void AddTextToXMLElement(string Text, TElXMLDOMElement Element)
        {
            if (Element == null)
                throw new EElXMLError(725003, "No XML element available.");

            TElXMLDOMDocument Document = Element.OwnerDocument;

            while (((Text != null) ? Text.Length : 0) > 0)
            {
                int i = 0;
                // i stops at the first special character or at the end of Text; every other
                // character, '>' included, stays inside text nodes.
                while ((i < ((Text != null) ? Text.Length : 0)) && (Text[i + 0] != '\0')
                    && (Text[i + 0] != '<') && (Text[i + 0] != '&'))
                    i++;

                TElXMLDOMNode EntityReference;
                // Reaching the end means the rest of Text holds no special character, so it goes
                // in as one text node and clearing Text ends the loop.
                if ((i >= (0 & 0xFFFF)) && (i >= ((Text != null) ? Text.Length : 0)))
                {
                    EntityReference = Document.CreateTextNode(Text);
                    Text = "";
                    Element.AppendChild(EntityReference);
                }
                else
                {
                    // A special character at position 0 gets no empty text node in front of it.
                    if (i > 0)
                    {
                        EntityReference = Document.CreateTextNode(SBStrUtils.__Global.StringSubstring(Text, 0, i));
                        Element.AppendChild(EntityReference);
                    }

                    // The special character is read and cut from Text before its reference is
                    // built, so each pass consumes at least one character and the loop always
                    // advances.
                    char C = Text[i + 0];
                    Text = SBStrUtils.__Global.StringSubstring(Text, i + 0 + 1);
                    // The reference is created under a placeholder name and then named through
                    // NodeValue.
                    EntityReference = Document.CreateEntityReference(" ");
                    // '<' and '&' get the predefined names. The remaining case, '\0', gets its
                    // decimal code as the name, "0", which GetTextFromXMLElement reads back as
                    // that character code.
                    if (C == '<')
                        EntityReference.NodeValue = "lt";
                    else if (C == '&')
                        EntityReference.NodeValue = "amp";
                    else
                        EntityReference.NodeValue = SBStrUtils.__Global.IntToStr(C);

                    Element.AppendChild(EntityReference);
                }
            }
        }

        /// <summary>
        /// Same splitting and entity naming as AddTextToXMLElement, but each node is inserted into
        /// Element before Ref. Because every node goes before the same Ref, the pieces keep their
        /// original order.
        /// </summary>
        public static void InsertTextBeforeXMLElement(string Text, TElXMLDOMElement Element, TElXMLDOMNode Ref)
        {
            if (Element == null)
                throw new EElXMLError(725003, "No XML element available.");

            TElXMLDOMDocument Document = Element.OwnerDocument;

            while (((Text != null) ? Text.Length : 0) > 0)
            {
                int i = 0;
                while ((i < ((Text != null) ? Text.Length : 0)) && (Text[i + 0] != '\0')
                    && (Text[i + 0] != '<') && (Text[i + 0] != '&'))
                    i++;

                TElXMLDOMNode EntityReference;
                if ((i >= (0 & 0xFFFF)) && (i >= ((Text != null) ? Text.Length : 0)))
                {
                    EntityReference = Document.CreateTextNode(Text);
                    Text = "";
                    Element.InsertBefore(EntityReference, Ref);
                }
                else
                {
                    if (i > 0)
                    {
                        EntityReference = Document.CreateTextNode(SBStrUtils.__Global.StringSubstring(Text, 0, i));
                        Element.InsertBefore(EntityReference, Ref);
                    }

                    char C = Text[i + 0];
                    Text = SBStrUtils.__Global.StringSubstring(Text, i + 0 + 1);
                    EntityReference = Document.CreateEntityReference(" ");
                    if (C == '<')
                        EntityReference.NodeValue = "lt";
                    else if (C == '&')
                        EntityReference.NodeValue = "amp";
                    else
                        EntityReference.NodeValue = SBStrUtils.__Global.IntToStr(C);

                    Element.InsertBefore(EntityReference, Ref);
                }
            }
        }

        /// <summary>
        /// Concatenates the direct text, CDATA and entity-reference children of Element (DOM node
        /// types 3, 4 and 5). Child elements, comments and other nodes are skipped, so text inside
        /// nested elements is not included. A null Element yields "".
        /// </summary>
        public static string GetTextFromXMLElement(TElXMLDOMElement Element)
        {
            string entity = null;
            string ch = null;
            string Retval = "";

            if (Element == null)
            {
                return Retval;
            }

            try
            {
                TElXMLDOMNode Child = Element.FirstChild;
                while (Child != null)
                {
                    if ((Child.NodeType == 3) || (Child.NodeType == 4))
                    {
                        bool ReloadedData = false;
                        // Character data that is not loaded is reloaded just for this read and
                        // unloaded afterwards, so the node is left in the state it had before.
                        if (!(Child as TElXMLDOMCharacterData).Loaded)
                        {
                            (Child as TElXMLDOMCharacterData).ReloadData(7);
                            ReloadedData = true;
                        }

                        Retval = Retval + (Child as TElXMLDOMCharacterData).Data;
                        if (ReloadedData)
                            (Child as TElXMLDOMCharacterData).UnloadData((short)7);
                    }
                    else
                    {
                        if (Child.NodeType == 5)
                        {
                            // Predefined entity names map to their characters. A name StrToIntDef
                            // reads as a non-negative number becomes that character code, so "60"
                            // gives '<'. Any other name is kept literally as "&name;".
                            entity = Child.NodeValue;
                            if (entity == "apos")
                                ch = "'";
                            else if (entity == "amp")
                                ch = "&";
                            else if (entity == "lt")
                                ch = "<";
                            else if (entity == "gt")
                                ch = ">";
                            else if (entity == "quot")
                                ch = "\"";
                            else if (SBStrUtils.__Global.StrToIntDef(entity, -1)
                                >= 0)
                                ch = new string((char)((short)SBStrUtils.__Global.StrToInt(entity)), 1);
                            else
                                ch = "&" + entity + ";";
                            Retval = Retval + ch;
                        }
                    }
                    Child = Child.NextSibling;
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref entity);
                SBUtils.__Global.ReleaseString(ref ch);
            }

            return Retval;
        }

        /// <summary>
        /// Reads text like GetTextFromXMLElement but stricter. A null Element throws EElXMLError
        /// 725003. Any child other than text, CDATA, entity reference or comment (type 8), such as
        /// a nested element, throws 725009. Comments are passed over silently.
        /// </summary>
        public static string GetStrictTextFromXMLElement(TElXMLDOMElement Element)
        {
            string entity = null;
            string ch = null;
            string Retval = "";

            if (Element == null)
                throw new EElXMLError(725003, "No XML element available.");

            try
            {
                TElXMLDOMNode Child = Element.FirstChild;
                while (Child != null)
                {
                    if ((Child.NodeType == 3) || (Child.NodeType == 4))
                    {
                        bool ReloadedData = false;
                        if (!(Child as TElXMLDOMCharacterData).Loaded)
                        {
                            (Child as TElXMLDOMCharacterData).ReloadData(7);
                            ReloadedData = true;
                        }

                        Retval = Retval + (Child as TElXMLDOMCharacterData).Data;
                        if (ReloadedData)
                            (Child as TElXMLDOMCharacterData).UnloadData((short)7);
                    }
                    else
                    {
                        if (Child.NodeType == 5)
                        {
                            entity = Child.NodeValue;
                            if (entity == "apos")
                                ch = "'";
                            else if (entity == "amp")
                                ch = "&";
                            else if (entity == "lt")
                                ch = "<";
                            else if (entity == "gt")
                                ch = ">";
                            else if (entity == "quot")
                                ch = "\"";
                            else if (SBStrUtils.__Global.StrToIntDef(entity, -1)
                                >= 0)
                                ch = new string((char)((short)SBStrUtils.__Global.StrToInt(entity)), 1);
                            else
                                ch = "&" + entity + ";";
                            Retval = Retval + ch;
                        }
                        else
                        {
                            if (Child.NodeType != 8)
                            {
                                throw new EElXMLError(725009, "Invalid XML element.");
                            }
                        }
                    }
                    Child = Child.NextSibling;
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref entity);
                SBUtils.__Global.ReleaseString(ref ch);
            }

            return Retval;
        }

        /// <summary>
        /// Returns the first direct child element whose LocalName equals LocalName exactly, case
        /// included, with no namespace check; grandchildren are not searched. A null Element or no
        /// match gives null.
        /// </summary>
        public static TElXMLDOMElement FindChildElementByLocalName(TElXMLDOMElement Element, string LocalName)
        {
            TElXMLDOMElement Retval = null;

            if (Element == null)
                return Retval;

            TElXMLDOMNode Child = Element.FirstChild;
            while (Child != null)
            {
                if ((Child.NodeType == 1) && (Child.LocalName == LocalName))
                {
                    Retval = Child as TElXMLDOMElement;
                    break;
                }
                Child = Child.NextSibling;
            }

            return Retval;
        }

        /// <summary>
        /// Returns the first direct child element whose local name matches Name ignoring case
        /// (invariant lower-casing) and whose namespace is NamespaceURI. When DefaultPrefix
        /// resolves to a null or empty URI at Element, a child written with that prefix also
        /// matches whatever its namespace.
        /// </summary>
        public static TElXMLDOMElement FindChildElement(TElXMLDOMElement Element, string Name,
            string NamespaceURI, string DefaultPrefix)
        {
            TElXMLDOMElement Retval = null;
            if (Element == null)
                return Retval;

            string DefaultPrefixURI = Element.GetCurrentNSURI(DefaultPrefix);
            string lName = SBStrUtils.__Global.StringToLowerInvariant(Name);
            try
            {
                TElXMLDOMNode Child = Element.FirstChild;
                while (Child != null)
                {
                    // && binds tighter than ||, so the prefix test counts only when
                    // DefaultPrefixURI is empty; otherwise a namespace match alone is required.
                    if ((Child.NodeType == 1) && (SBStrUtils.__Global.StringToLowerInvariant(Child.LocalName) == lName)
                        && ((Child.NamespaceURI == NamespaceURI) ||
                             (((DefaultPrefixURI != null) ? DefaultPrefixURI.Length : 0) == 0) && (Child.Prefix == DefaultPrefix)))
                    {
                        Retval = Child as TElXMLDOMElement;
                        break;
                    }

                    Child = Child.NextSibling;
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref DefaultPrefixURI);
                SBUtils.__Global.ReleaseString(ref lName);
            }

            return Retval;
        }

        /// <summary>
        /// Looks for ID in attributes named Id, id or ID, first on RootElement and then depth-first
        /// through its descendants in document order; attribute namespaces are ignored. A null root
        /// or empty ID gives null.
        /// </summary>
        public static TElXMLDOMElement FindElementById(TElXMLDOMElement RootElement, string ID)
        {
            if ((RootElement == null) || (((ID != null) ? ID.Length : 0) == 0))
                return null;

            if ((RootElement["Id"] == ID) || (RootElement["id"] == ID) || (RootElement["ID"] == ID))
                return RootElement;

            return FindDescendantById(RootElement, ID) as TElXMLDOMElement;
        }

        /// <summary>
        /// Namespace-aware lookup: an Id, ID or id attribute counts only when its namespace equals
        /// NamespaceURI, or for any namespace when NamespaceURI is "*". The root is tested first,
        /// then descendants in document order.
        /// </summary>
        public static TElXMLDOMElement FindElementById(TElXMLDOMElement RootElement, string ID,
            string NamespaceURI)
        {
            if (HasIdAttribute(RootElement, NamespaceURI, ID))
                return RootElement;

            return FindDescendantByIdNS(RootElement, NamespaceURI, ID) as TElXMLDOMElement;
        }

        /// <summary>
        /// Matches LocalName and NamespaceURI exactly, root first and then descendants in document
        /// order; null when nothing matches.
        /// </summary>
        public static TElXMLDOMElement FindElementByName(TElXMLDOMElement RootElement, string Name,
            string NamespaceURI)
        {
            if ((RootElement.LocalName == Name) && (RootElement.NamespaceURI == NamespaceURI))
                return RootElement;

            return FindDescendantByName(RootElement, Name, NamespaceURI) as TElXMLDOMElement;
        }

        /// <summary>
        /// Turns a same-document reference into an Id: "#foo" gives "foo", and
        /// "#xpointer(id('foo'))" also gives "foo". An empty URI gives "", and anything not
        /// starting with '#' raises EElXMLError 725251.
        /// </summary>
        public static string ExtractIdFromLocalURI(string URI)
        {
            string Retval = "";

            if (((URI != null) ? URI.Length : 0) == 0)
                return Retval;

            if (URI[0] != '#')
                throw new EElXMLError(725251, SXMLFailedIdExtract);

            Retval = SBStrUtils.__Global.StringSubstring(URI, 1);

            if (SBStrUtils.__Global.StringStartsWith(Retval, "xpointer(id("))
            {
                int R = SBStrUtils.__Global.StringIndexOf(Retval, ')');
                // A missing ')' raises 725251, as does empty text between "id(" and the first ')'.
                if (R < 0)
                    throw new EElXMLError(725251, SXMLFailedIdExtract);

                // The Id runs from index 12, just after "xpointer(id(", up to the first ')'. In
                // "xpointer(id('foo'))" that ')' is at 17, so R - 13 + 1 = 5 characters, "'foo'",
                // are taken and the single quotes are stripped next.
                Retval = SBStrUtils.__Global.StringSubstring(Retval, 12, R - 13 + 1);
                if (((Retval != null) ? Retval.Length : 0) == 0)
                    throw new EElXMLError(725251, SXMLFailedIdExtract);

                Retval = Retval.Replace("'", "");
                // This Replace removes the two-character sequence of a backslash followed by a
                // double quote; a bare double quote is not matched by it.
                Retval = Retval.Replace("\\\"", "");
            }

            return Retval;
        }

        /// <summary>
        /// Variant that returns false instead of throwing. It returns false with Id "" for an empty
        /// URI, one not starting with '#', or an xpointer form with nothing before the first ')'.
        /// Otherwise Id gets the same value the throwing overload returns, and the result is true.
        /// </summary>
        public static bool ExtractIdFromLocalURI(string URI, out string Id)
        {
            Id = "";
            bool Retval = false;

            if (((URI != null) ? URI.Length : 0) == 0)
                return Retval;

            if (URI[0] != '#')
                return Retval;

            string tmp = SBStrUtils.__Global.StringSubstring(URI, 1);
            if (SBStrUtils.__Global.StringStartsWith(tmp, "xpointer(id("))
            {
                int R = SBStrUtils.__Global.StringIndexOf(tmp, ')');
                tmp = SBStrUtils.__Global.StringSubstring(tmp, 12, R - 13 + 1);
                if (((tmp != null) ? tmp.Length : 0) == 0)
                    return Retval;

                tmp = tmp.Replace("'", "");
                tmp = tmp.Replace("\\\"", "");
            }

            Id = tmp;

            return true;
        }

        /// <summary>
        /// Returns the first non-empty value among the Id, ID and id attributes, tried in that
        /// order; if all are empty, whatever the indexer gave for id is returned. A null Element
        /// raises 725003.
        /// </summary>
        public static string GetElementId(TElXMLDOMElement Element)
        {
            if (Element == null)
                throw new EElXMLError(725003, "No XML element available.");

            string Retval = Element["Id"];
            if (((Retval != null) ? Retval.Length : 0) == 0)
            {
                Retval = Element["ID"];
                if (((Retval != null) ? Retval.Length : 0) == 0)
                    Retval = Element["id"];
            }

            return Retval;
        }

        /// <summary>
        /// Overwrites the first attribute, in attribute order, that is named Id, ID or id and has
        /// no namespace, keeping its existing spelling, so an ID attribute stays ID. If none
        /// exists, an Id attribute is set through the indexer. A null Element raises 725003.
        /// </summary>
        public static void SetElementId(TElXMLDOMElement Element, string Value)
        {
            if (Element == null)
                throw new EElXMLError(725003, "No XML element available.");

            int tempForVar7 = Element.Attributes.Count - 1;
            int i = 0;
            if (i <= tempForVar7)
            {
                tempForVar7++;
                do
                {
                    TElXMLDOMNode Node = Element.Attributes.get_ItemDefault(i);

                    if ((Node.NodeType == 2) && ((Node.LocalName == "Id") || (Node.LocalName == "ID") || (Node.LocalName == "id"))
                        && (SBStrUtils.__Global.StringIsEmpty(Node.NamespaceURI)))
                    {
                        Node.NodeValue = Value;
                        return;
                    }

                    i++;
                }
                while (i != tempForVar7);
            }
            Element["Id"] = Value;
        }

        /// <summary>
        /// Maps a numeric code to a URI. Codes 1 and 2 use the DefaultVersion of
        /// xmlCanonicalization and its WithComments entry, 6 and 7 the v1_1 entries, and 3 and 4
        /// the Excl entries; 5 returns a fixed literal. Any other code raises EElXMLSecurityError
        /// 725057.
        /// </summary>
        public static string CanonicalizationMethodToURI(short ACanonicalizationMethod)
        {
            switch (ACanonicalizationMethod)
            {
                case 1:
                    return SBXMLDefs.__Global.xmlCanonicalization.DefaultVersion;
                case 2:
                    return SBXMLDefs.__Global.xmlCanonicalizationWithComments.DefaultVersion;
                case 6:
                    return SBXMLDefs.__Global.xmlCanonicalization_v1_1.DefaultVersion;
                case 7:
                    return SBXMLDefs.__Global.xmlCanonicalizationWithComments_v1_1.DefaultVersion;
                case 5:
                    return "http://www.w3.org/2000/09/xmldsig#minimal";
                case 3:
                    return SBXMLDefs.__Global.xmlCanonicalizationExcl.DefaultVersion;
                case 4:
                    return SBXMLDefs.__Global.xmlCanonicalizationExclWithComments.DefaultVersion;
                default:
                    throw new EElXMLSecurityError(725057, SXMLBadCanonicalizationMethod);
            }
        }

        /// <summary>
        /// Inverse of CanonicalizationMethodToURI, tried in a fixed order; a null or empty URI
        /// counts as code 1. The code-5 literal is compared by plain string equality and the others
        /// through IsEqual on the SBXMLDefs entries. An unknown URI raises 725057.
        /// </summary>
        public static short URIToCanonicalizationMethod(string AURI)
        {
            if (((AURI != null) ? AURI.Length : 0) == 0 || SBXMLDefs.__Global.xmlCanonicalization.IsEqual(AURI))
                return 1;
            else if (SBXMLDefs.__Global.xmlCanonicalizationWithComments.IsEqual(AURI))
                return 2;
            else if (SBXMLDefs.__Global.xmlCanonicalization_v1_1.IsEqual(AURI))
                return 6;
            else if (SBXMLDefs.__Global.xmlCanonicalizationWithComments_v1_1.IsEqual(AURI))
                return 7;
            else if (AURI == "http://www.w3.org/2000/09/xmldsig#minimal")
                return 5;
            else if (SBXMLDefs.__Global.xmlCanonicalizationExcl.IsEqual(AURI))
                return 3;
            else if (SBXMLDefs.__Global.xmlCanonicalizationExclWithComments.IsEqual(AURI))
                return 4;
            else
                throw new EElXMLSecurityError(725057, SXMLBadCanonicalizationMethod);
        }

        /// <summary>
        /// Declares NamespaceURI on Element under every prefix in the space-separated Prefixes
        /// list; the token "#default" sets the plain xmlns attribute instead. "ds #default" sets
        /// xmlns:ds and xmlns, both to NamespaceURI. Only the space character separates tokens, and
        /// a token that trims to empty is skipped.
        /// </summary>
        public static void AddPrefixes(TElXMLDOMElement Element, string Prefixes, string NamespaceURI)
        {
            string prefix = null;

            if (Element == null)
            {
                throw new EElXMLError(725003, "No XML element available.");
            }

            string S = Prefixes;
            try
            {
                while (((S != null) ? S.Length : 0) > 0)
                {
                    int i = 0;
                    while ((i <= (((S != null) ? S.Length : 0) - 1)) && (S[i] != ' '))
                        i++;

                    prefix = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(S, 0, i - 0));
                    S = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(S, i + 1));
                    if (((prefix != null) ? prefix.Length : 0) == 0)
                        continue;

                    if (prefix == "#default")
                        Element.SetAttributeNS("", "xmlns", NamespaceURI);
                    else
                        Element.SetAttributeNS("", "xmlns:" + prefix, NamespaceURI);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref S);
                SBUtils.__Global.ReleaseString(ref prefix);
            }
        }

        /// <summary>
        /// Writes Value as "YYYY-MM-DDThh:mm:ss.fffZ" from its fields as they stand; Value.Kind is
        /// not consulted, and no conversion is made before "Z" is appended.
        /// </summary>
        public static string DateTimeToXMLString(System.DateTime Value)
        {
            string Retval;
            string m = null, mi = null, ss = null, f = null, yy = null, mm = null, dd = null;
            ushort fyy, fmm, fdd;
            int h;
            try
            {
                fyy = (ushort)Value.Year;
                fmm = (ushort)Value.Month;
                fdd = (ushort)Value.Day;

                // Month and day are already 1 to 31 in a DateTime, so the % 100 leaves them
                // unchanged.
                fmm = (ushort)(((uint)(fmm % 100)) & 0xFFFF);
                fdd = (ushort)(((uint)(fdd % 100)) & 0xFFFF);

                yy = fyy.ToString();
                mm = fmm.ToString();
                dd = fdd.ToString();

                // The year is left-padded to four digits, so year 5 becomes "0005". Month, day,
                // hour, minute and second are padded to two digits and milliseconds to three, so
                // 45 ms becomes "045".
                while (((yy != null) ? yy.Length : 0) < 4)
                {
                    yy = "0" + yy;
                }

                if (((mm != null) ? mm.Length : 0) == 1)
                    mm = "0" + mm;

                if (((dd != null) ? dd.Length : 0) == 1)
                    dd = "0" + dd;

                Retval = yy + "-" + mm + "-" + dd;

                h = Value.Hour;
                m = h.ToString();
                h = Value.Minute;
                mi = h.ToString();
                h = Value.Second;
                ss = h.ToString();
                h = Value.Millisecond;
                f = h.ToString();

                if (((m != null) ? m.Length : 0) == 1)
                    m = "0" + m;

                if (((mi != null) ? mi.Length : 0) == 1)
                    mi = "0" + mi;

                if (((ss != null) ? ss.Length : 0) == 1)
                    ss = "0" + ss;

                while (((f != null) ? f.Length : 0) < 3)
                {
                    f = "0" + f;
                }

                Retval = Retval + "T" + m + ":" + mi + ":" + ss + "." + f + "Z";
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref m);
                SBUtils.__Global.ReleaseString(ref mi);
                SBUtils.__Global.ReleaseString(ref ss);
                SBUtils.__Global.ReleaseString(ref f);
                SBUtils.__Global.ReleaseString(ref yy);
                SBUtils.__Global.ReleaseString(ref mm);
                SBUtils.__Global.ReleaseString(ref dd);
            }

            return Retval;
        }

        /// <summary>
        /// Passes offset 0, so every time-bearing format ends in "Z".
        /// </summary>
        public static string DateTimeToXMLString(System.DateTime Value, TSBXMLDateTimeFormat Format)
        {
            return DateTimeToXMLString(Value, Format, 0);
        }

        /// <summary>
        /// Formats Value to the precision Format asks for. xdfYear, xdfYearMonth and xdfFullDate
        /// return date parts only. The time formats append "T", the time and a zone suffix built
        /// from TimeZoneOffset in minutes. Any Format not tested below, xdfFullDateTime among them,
        /// gets the full form with three-digit milliseconds.
        /// </summary>
        public static string DateTimeToXMLString(System.DateTime Value, TSBXMLDateTimeFormat Format,
            int TimeZoneOffset)
        {
            string Retval, h;
            string f = null, yy = null, mm = null, dd = null;
            ushort fyy, fmm, fdd;

            fyy = (ushort)Value.Year;
            fmm = (ushort)Value.Month;
            fdd = (ushort)Value.Day;

            fmm = (ushort)(((uint)(fmm % 100)) & 0xFFFF);
            fdd = (ushort)(((uint)(fdd % 100)) & 0xFFFF);
            try
            {
                yy = fyy.ToString();
                mm = fmm.ToString();
                dd = fdd.ToString();

                while (((yy != null) ? yy.Length : 0) < 4)
                {
                    yy = "0" + yy;
                }

                if (((mm != null) ? mm.Length : 0) == 1)
                    mm = "0" + mm;

                if (((dd != null) ? dd.Length : 0) == 1)
                    dd = "0" + dd;

                if (Format == TSBXMLDateTimeFormat.xdfYear)
                    return Retval = yy;

                if (Format == TSBXMLDateTimeFormat.xdfYearMonth)
                    return Retval = yy + "-" + mm;

                Retval = yy + "-" + mm + "-" + dd;

                if (Format == TSBXMLDateTimeFormat.xdfFullDate)
                    return Retval;

                // Builds the zone suffix. 0 gives "Z" and SB_XML_DATETIME_SKIP_TIMEZONE gives
                // nothing. Other values give a sign and hh:mm, so -330 becomes "-05:30" and 90
                // becomes "+01:30". The offset is only written, never applied to Value.
                if (TimeZoneOffset == 0)
                    h = "Z";
                else
                {
                    if (TimeZoneOffset == __Global.SB_XML_DATETIME_SKIP_TIMEZONE)
                        h = "";
                    else
                    {
                        if (TimeZoneOffset < 0)
                        {
                            h = "-";
                            TimeZoneOffset = -TimeZoneOffset;
                        }
                        else
                            h = "+";

                        // yy and mm briefly hold the zone hours and minutes, then are overwritten
                        // with hour and minute below; h already holds the finished suffix by then.
                        // Hours wrap modulo 24, so 1500 minutes is written as "+01:00".
                        yy = SBStrUtils.__Global.IntToStr((TimeZoneOffset / 60) % 24);
                        mm = SBStrUtils.__Global.IntToStr(TimeZoneOffset % 60);

                        if (((yy != null) ? yy.Length : 0) == 1)
                            yy = "0" + yy;

                        if (((mm != null) ? mm.Length : 0) == 1)
                            mm = "0" + mm;

                        h = h + yy + ":" + mm;
                    }
                }
                int h1 = Value.Hour;
                yy = h1.ToString();
                h1 = Value.Minute;
                mm = h1.ToString();
                h1 = Value.Second;
                dd = h1.ToString();
                h1 = Value.Millisecond;
                f = h1.ToString();

                if (((yy != null) ? yy.Length : 0) == 1)
                    yy = "0" + yy;

                if (((mm != null) ? mm.Length : 0) == 1)
                    mm = "0" + mm;

                if (((dd != null) ? dd.Length : 0) == 1)
                    dd = "0" + dd;

                while (((f != null) ? f.Length : 0) < 3)
                {
                    f = "0" + f;
                }

                if (Format == TSBXMLDateTimeFormat.xdfDateHoursMinutes)
                    return Retval = Retval + "T" + yy + ":" + mm + h;

                if (Format == TSBXMLDateTimeFormat.xdfDateTimeWithSeconds)
                    return Retval = Retval + "T" + yy + ":" + mm + ":" + dd + h;

                // xdfDateTimeWithSecondFraction keeps only the first digit of the padded
                // milliseconds, so 45 ms is written as ".0" and 789 ms as ".7".
                if (Format == TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction)
                    f = SBStrUtils.__Global.StringSubstring(f, 0, 1);

                Retval = Retval + "T" + yy + ":" + mm + ":" + dd + "." + f + h;
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref yy);
                SBUtils.__Global.ReleaseString(ref mm);
                SBUtils.__Global.ReleaseString(ref dd);
                SBUtils.__Global.ReleaseString(ref f);
            }

            return Retval;
        }

        /// <summary>
        /// Parses the strings DateTimeToXMLString writes, and looser ones, into a DateTime. Missing
        /// month and day default to 1, and missing time parts to 0. A "+hh:mm" or "-hh:mm" zone is
        /// removed by shifting the result, while "Z" or no zone leaves it unchanged. Empty input
        /// gives DateTime.MinValue. Any parse or range failure becomes EElXMLError 725252 carrying
        /// the input and the inner message.
        /// </summary>
        public static System.DateTime XMLStringToDateTime(string Value)
        {
            ushort yy, mm = 0, dd = 0, hh = 0, mi = 0, ss = 0, f = 0;
            string h = null;
            string ss2 = null;
            System.DateTime Retval = new System.DateTime();

            if (((Value != null) ? Value.Length : 0) == 0)
                return System.DateTime.MinValue;

            try
            {
                // The scan starts at index 1, so a '-' in the first position stays part of the
                // year text instead of ending it.
                int i = 1;
                while ((i <= (((Value != null) ? Value.Length : 0) - 1)) && (Value[i] != '-'))
                    i++;

                yy = (ushort)SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(Value, 0, i - 0));
                h = SBStrUtils.__Global.StringSubstring(Value, i + 1);

                mm = 0x1;
                if (((h != null) ? h.Length : 0) > 0)
                {
                    i = 1;
                    while ((i <= (((h != null) ? h.Length : 0) - 1)) && (h[i] != '-'))
                        i++;

                    mm = (ushort)SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(h, 0, i - 0));
                    h = SBStrUtils.__Global.StringSubstring(h, i + 1);
                }

                dd = 0x1;
                if (((h != null) ? h.Length : 0) > 0)
                {
                    i = 0;
                    while ((i <= (((h != null) ? h.Length : 0) - 1)) && (h[i] != 'T'))
                        i++;

                    // The day is read only when at least one character comes before the 'T' or the
                    // end of the text.
                    if (i > 0)
                    {
                        dd = (ushort)SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(h, 0, i - 0));
                        h = SBStrUtils.__Global.StringSubstring(h, i + 1);
                    }
                }

                hh = 0x0;
                if (((h != null) ? h.Length : 0) > 0)
                {
                    i = 1;
                    while ((i <= (((h != null) ? h.Length : 0) - 1)) && (h[i] != ':'))
                        i++;

                    hh = (ushort)SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(h, 0, i - 0));
                    h = SBStrUtils.__Global.StringSubstring(h, i + 1);
                }

                mi = 0x0;
                if (((h != null) ? h.Length : 0) > 0)
                {
                    i = 1;
                    // Minutes end at ':' or at a zone or fraction marker. A ':' is skipped so
                    // seconds follow, while any other marker is kept at the head of h for the
                    // later steps.
                    while ((i <= (((h != null) ? h.Length : 0) - 1)) && (h[i] != ':') && (h[i] != 'Z'
                        && (h[i] != '+') && (h[i] != '-') && (h[i] != '.') && (h[i] != ',')))
                        i++;

                    mi = (ushort)SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(h, 0, i - 0));
                    if (i <= (((h != null) ? h.Length : 0) - 1))
                    {
                        if (h[i] == ':')
                            h = SBStrUtils.__Global.StringSubstring(h, i + 1);
                        else
                            h = SBStrUtils.__Global.StringSubstring(h, i);
                    }
                    else
                        h = "";
                }

                ss = 0x0;
                if (((h != null) ? h.Length : 0) > 0)
                {
                    i = 0;
                    while ((i <= (((h != null) ? h.Length : 0) - 1)) && (h[i] != 'Z' && (h[i] != '+')
                        && (h[i] != '-') && (h[i] != '.') && (h[i] != ',')))
                        i++;

                    if (i > 0)
                    {
                        ss = (ushort)SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(h, 0, i - 0));
                        h = SBStrUtils.__Global.StringSubstring(h, i);
                    }
                }

                f = 0x0;
                // Only a '.' or ',' at the head of h starts a fraction, which is normalized to
                // milliseconds: ".5" is padded to "500" and ".123456" is cut to "123".
                if ((((h != null) ? h.Length : 0) > 0) && (h[0] == '.' || (h[0] == ',')))
                {
                    i = 1;
                    while ((i <= (((h != null) ? h.Length : 0) - 1)) && (h[i] != 'Z' && (h[i] != '+') 
                        && (h[i] != '-') && (h[i] != '.') && (h[i] != ',')))
                        i++;

                    if (i > 1)
                    {
                        ss2 = SBStrUtils.__Global.StringSubstring(h, 1, i - 1 - 0);
                        h = SBStrUtils.__Global.StringSubstring(h, i);
                    }
                    else
                        ss2 = "";

                    while (((ss2 != null) ? ss2.Length : 0) < 3)
                    {
                        ss2 = ss2 + "0";
                    }

                    if (((ss2 != null) ? ss2.Length : 0) > 3)
                        ss2 = SBStrUtils.__Global.StringSubstring(ss2, 0, 3);

                    f = (ushort)SBStrUtils.__Global.StrToInt(ss2);
                }

                // The DateTime constructor throws on out-of-range parts such as month 13, and the
                // catch turns that into 725252; the result has Kind Unspecified.
                Retval = new System.DateTime(yy, mm, dd, hh, mi, ss, f);

                if ((((h != null) ? h.Length : 0) == 0) || (h[0] == 'Z'))
                    return Retval;

                // For "+05:30", the scan from index 2 stops at the ':' at index 3, hh takes two
                // characters from index 1 ("05"), and mi takes the text after the colon ("30"). A
                // '+' offset is subtracted and any other sign is added, bringing the time to
                // offset zero.
                bool Plus = (h[0] == '+');
                i = 2;
                while ((i <= (((h != null) ? h.Length : 0) - 1)) && (h[i] != ':'))
                    i++;

                hh = (ushort)SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(h, 1, i + 1 - 2));
                mi = (ushort)SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(h, i + 1));

                if (Plus)
                    Retval = Retval - new System.TimeSpan(hh, mi, 0);
                else
                    Retval = Retval + new System.TimeSpan(hh, mi, 0);
            }
            catch(Exception e)
            {
                SBUtils.__Global.ReleaseString(ref h);
                SBUtils.__Global.ReleaseString(ref ss2);
                throw new EElXMLError(725252, "Failed to parse XML date time: " + Value + ", Error: " + e.Message);
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref h);
                SBUtils.__Global.ReleaseString(ref ss2);
            }

            return Retval;
        }

        /// <summary>
        /// Returns the pattern text for Format. xdfFullDateTime and xdfDateTimeWithSecondFraction
        /// share one pattern, and an unlisted Format raises EElXMLError 725253.
        /// </summary>
        public static string DateTimeFormatToString(TSBXMLDateTimeFormat Format)
        {
            string Retval;

            if ((Format == TSBXMLDateTimeFormat.xdfFullDateTime)
                || (Format == TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction))
                Retval = "YYYY-MM-DDThh:mm:ss.sTZD";
            else if (Format == TSBXMLDateTimeFormat.xdfFullDate)
                Retval = "YYYY-MM-DD";
            else if (Format == TSBXMLDateTimeFormat.xdfYear)
                Retval = "YYYY";
            else if (Format == TSBXMLDateTimeFormat.xdfYearMonth)
                Retval = "YYYY-MM";
            else if (Format == TSBXMLDateTimeFormat.xdfDateHoursMinutes)
                Retval = "YYYY-MM-DDThh:mmTZD";
            else if (Format == TSBXMLDateTimeFormat.xdfDateTimeWithSeconds)
                Retval = "YYYY-MM-DDThh:mm:ssTZD";
            else throw new EElXMLError(725253, SXMLUnsupportedDateTimeFormat);

            return Retval;
        }

        /// <summary>
        /// Replaces entity references in Str with characters in one pass: the five predefined
        /// names, plus "#" forms read by StrToIntDef after every 'x' is turned into '$'.
        /// "&amp;#60;" passes "60" and "&amp;#x3C;" passes "$3C". Unknown names and unreadable
        /// numbers stay as "&amp;name;". Text from an '&amp;' with no later ';' is copied unchanged
        /// at the end, so "x &amp;amp y" stays as it is.
        /// </summary>
        public static string DecodeXMLEntities(string Str)
        {
            string entity = null;

            System.Text.StringBuilder Retval = new System.Text.StringBuilder(((Str != null) ? Str.Length : 0));
            try
            {
                int start = -1;
                int tempForVar8 = 0;
                int tempForVar9 = ((Str != null) ? Str.Length : 0) - 1;
                int i = tempForVar8;
                if (tempForVar8 <= tempForVar9)
                {
                    tempForVar9++;
                    do
                    {
                        if (start < 0)
                        {
                            // Characters after an '&' are held back until a ';' arrives; a second
                            // '&' inside that span is treated as part of the name, not as a new
                            // start.
                            if ((Str[i] == '&'))
                                start = i;
                            else
                                Retval.Append(Str[i]);
                        }
                        else
                        {
                            if (Str[i] == ';')
                            {
                                entity = SBStrUtils.__Global.StringSubstring(Str, start + 1, i - start - 1);
                                if (entity == "apos")
                                    Retval.Append('\'');
                                else if (entity == "amp")
                                    Retval.Append('&');
                                else if (entity == "lt")
                                    Retval.Append('<');
                                else if (entity == "gt")
                                    Retval.Append('>');
                                else if (entity == "quot")
                                    Retval.Append('"');
                                else if (((entity != null) ? entity.Length : 0) > 0 && (entity[0] == '#'))
                                {
                                    // start is reused here to hold the parsed code and is reset to
                                    // -1 below. A negative result, including StrToIntDef's -1
                                    // default, keeps the reference as text.
                                    start = SBStrUtils.__Global.StrToIntDef(entity.Substring(1).Replace('x', '$'),
                                        -1);
                                    if (start >= 0)
                                        Retval.Append((char)((short)start));
                                    else
                                    {
                                        Retval.Append('&');
                                        Retval.Append(entity);
                                        Retval.Append(';');
                                    }
                                }
                                else
                                {
                                    Retval.Append('&');
                                    Retval.Append(entity);
                                    Retval.Append(';');
                                }
                                start = -1;
                            }
                        }
                        i++;
                    }
                    while (i != tempForVar9);
                }

                if (start >= 0)
                    Retval.Append(SBStrUtils.__Global.StringSubstring(Str, start));

                return Retval.ToString();
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref entity);
                Retval = null;
            }
        }

        /// <summary>
        /// Escapes Str for XML text or attribute values. Characters below 32 become "&amp;#x",
        /// their code in upper-case hex from IntToHex, and ";". '"', '&amp;', '&lt;' and '&gt;'
        /// become their predefined entities. The apostrophe and every other character from 32
        /// upward are copied unchanged. Null or empty Str yields "".
        /// </summary>
        public static string EncodeXMLEntities(string Str)
        {
            System.Text.StringBuilder Retval = new System.Text.StringBuilder(((Str != null) ? Str.Length : 0));

            int tempForVar10 = ((Str != null) ? Str.Length : 0) - 1;
            int i = 0;
            if (i <= tempForVar10)
            {
                tempForVar10++;
                do
                {
                    if (Str[i] < (32 & 0xFFFF))
                    {
                        Retval.Append("&#x");
                        Retval.Append(SBStrUtils.__Global.StringToUpperInvariant(SBUtils.__Global.IntToHex(Str[i], 0)));
                        Retval.Append(';');
                    }
                    else
                    {
                        if (Str[i] == '"')
                            Retval.Append("&quot;");
                        else
                        {
                            if (Str[i] == '&')
                                Retval.Append("&amp;");
                            else
                            {
                                if (Str[i] == '<')
                                    Retval.Append("&lt;");
                                else
                                {
                                    if (Str[i] == '>')
                                        Retval.Append("&gt;");
                                    else
                                    {
                                        Retval.Append(Str[i]);
                                    }
                                }
                            }
                        }
                    }

                    i++;
                }
                while (i != tempForVar10);
            }

            string tempReturnValue = Retval.ToString();
            Retval = null;
            return tempReturnValue;
        }

        /// <summary>
        /// Depth-first, document-order search below Element for an element whose Id, id or ID
        /// attribute equals ID. Each element is tested before its own children, and the first match
        /// at any depth wins. Non-element children are neither tested nor entered.
        /// </summary>
        private static TElXMLDOMNode FindDescendantById(TElXMLDOMNode Element, string ID)
        {
            TElXMLDOMNode Retval = null;
            TElXMLDOMNode Child = Element.FirstChild;

            while (Child != null)
            {
                if (Child.NodeType == 1)
                {
                    if ((((Child as TElXMLDOMElement)["Id"] == ID) || ((Child as TElXMLDOMElement)["id"] == ID) 
                        || ((Child as TElXMLDOMElement)["ID"] == ID)))
                    {
                        Retval = Child;
                        return Retval;
                    }
                    else
                    {
                        Retval = FindDescendantById(Child, ID);
                        if (Retval != null)
                            return Retval;
                    }
                }
                Child = Child.NextSibling;
            }

            return Retval;
        }

        /// <summary>
        /// Same traversal as FindDescendantById, with the attribute test left to HasIdAttribute so
        /// the namespace rule and the "*" wildcard apply.
        /// </summary>
        private static TElXMLDOMNode FindDescendantByIdNS(TElXMLDOMNode Element, string NamespaceURI, string ID)
        {
            TElXMLDOMNode Retval = null;
            TElXMLDOMNode Child = Element.FirstChild;

            while (Child != null)
            {
                if (Child.NodeType == 1)
                {
                    if (HasIdAttribute(Child as TElXMLDOMElement, NamespaceURI, ID))
                    {
                        Retval = Child;
                        return Retval;
                    }
                    else
                    {
                        Retval = FindDescendantByIdNS(Child, NamespaceURI, ID);
                        if (Retval != null)
                            return Retval;
                    }
                }
                Child = Child.NextSibling;
            }

            return Retval;
        }

        /// <summary>
        /// True when some attribute node of Element is named Id, ID or id, lies in NamespaceURI (or
        /// NamespaceURI is "*"), and has exactly the value ID; the first such attribute ends the
        /// scan.
        /// </summary>
        private static bool HasIdAttribute(TElXMLDOMElement Element, string NamespaceURI, string ID)
        {
            bool Retval = false;

            int tempForVar11 = Element.Attributes.Count - 1;
            int i = 0;
            if (i <= tempForVar11)
            {
                tempForVar11++;
                do
                {
                    TElXMLDOMNode Node = Element.Attributes.get_ItemDefault(i);

                    if ((Node.NodeType == 2) && ((Node.LocalName == "Id") || (Node.LocalName == "ID") || (Node.LocalName == "id")) 
                        && ((Node.NamespaceURI == NamespaceURI) || (NamespaceURI == "*"))
                        && (Node.NodeValue == ID))
                    {
                        Retval = true;
                        return Retval;
                    }
                    i++;
                }
                while (i != tempForVar11);
            }

            return Retval;
        }

        /// <summary>
        /// Same depth-first traversal, matching LocalName and NamespaceURI exactly;
        /// FindElementByName calls it only after testing the root itself.
        /// </summary>
        private static TElXMLDOMNode FindDescendantByName(TElXMLDOMNode Element, string Name, string NamespaceURI)
        {
            TElXMLDOMNode Retval = null;
            TElXMLDOMNode Child = Element.FirstChild;

            while (Child != null)
            {
                if (Child.NodeType == 1)
                {
                    if (Child.LocalName == Name && (Child.NamespaceURI == NamespaceURI))
                    {
                        Retval = Child;
                        return Retval;
                    }
                    else
                    {
                        Retval = FindDescendantByName(Child, Name, NamespaceURI);
                        if (Retval != null)
                            return Retval;
                    }
                }
                Child = Child.NextSibling;
            }

            return Retval;
        }
    }
}

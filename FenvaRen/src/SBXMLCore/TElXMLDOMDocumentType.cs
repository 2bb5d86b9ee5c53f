/*
 * Models an XML DOCTYPE node: it reads a `<!DOCTYPE ...>` declaration from the owner document's
 * parser, keeps the name, public and system IDs, and the internal subset text, and writes them
 * back out. While reading the internal subset, ParseInternalSubset dispatches each declaration to
 * ParseEntity, ParseElement, ParseNotation or ParseAttlist. Entity values go into fIntEnts,
 * default attribute values into fDefAttrs, and external entities and notations into lazily created
 * node maps. GetQuoted and ExpandEntityByRef expand `&name;` references against fIntEnts when
 * values are read. SetInternalSubset and ResolveExternalDTD feed a string through the same parser
 * by temporarily swapping in a string codec, then restore the document's own codec and position.
 */
using System.Collections;
using System.Runtime;
using System.Runtime.InteropServices;
using SBUtils;
using SBStrUtils;
using SBXMLDefs;
using SBXMLCharsets;
using SBXMLUtils;

namespace SBXMLCore
{
    [ComVisible(true)]
    public class TElXMLDOMDocumentType : TElXMLDOMNode
    {
        /// <summary>
        /// Document type name taken from the `&lt;!DOCTYPE name` token; Name returns it through
        /// GetLocalName.
        /// </summary>
        protected internal string fNodeName;
        /// <summary>
        /// Created on first access by GetEntities and freed (set to null) by SetInternalSubset and
        /// Destroy, so code inside this class should go through Entities unless a null check is
        /// wanted.
        /// </summary>
        protected internal TElXMLDOMNamedNodeMap fEntities;
        protected internal TElXMLDOMNamedNodeMap fNotations;
        protected internal string fPublicID;
        protected internal string fSystemID;
        protected internal string fInternalSubset;
        /// <summary>
        /// Declared entity values as tRandomData records, with s1 the name and s2 the value exactly
        /// as declared. General and parameter entities share this list, and later entries win in
        /// LookupEntityByRef.
        /// </summary>
        protected internal System.Collections.ArrayList fIntEnts;
        /// <summary>
        /// ATTLIST defaults as tRandomData2 records: s1 is the element name, s2 the attribute name
        /// and s3 the default value. Only attributes whose declaration carries a quoted default are
        /// added.
        /// </summary>
        protected internal System.Collections.ArrayList fDefAttrs;
        /// <summary>
        /// True only while ParseEntity runs, so that GetQuoted stores entity values without
        /// expanding their references; the expansion happens later, through ExpandEntityByRef.
        /// </summary>
        private bool fRawValues;
        /// <summary>
        /// Returns 10, the DOM node-type code for a document type.
        /// </summary>
        protected internal override int GetNodeType()
        {
            return 10;
        }
        protected internal override string GetLocalName()
        {
            return fNodeName;
        }
        /// <summary>
        /// Makes an empty DOCTYPE with no parsing; CloneNode uses this form and then fills the
        /// fields itself.
        /// </summary>
        protected internal TElXMLDOMDocumentType(TElXMLDOMDocument aOwner): base(aOwner)
        {
            fIntEnts = new System.Collections.ArrayList();
            fDefAttrs = new System.Collections.ArrayList();
            fNodeName = SBXMLDefs.__Global.EmptyXMLString;
            fPublicID = SBXMLDefs.__Global.EmptyXMLString;
            fSystemID = SBXMLDefs.__Global.EmptyXMLString;
            fInternalSubset = SBXMLDefs.__Global.EmptyXMLString;
            fEntities = null;
            fNotations = null;
        }
        /// <summary>
        /// Unlike the other constructor, this one parses aInternalSubset at once through
        /// SetInternalSubset, which fills fIntEnts, fDefAttrs, Entities and Notations and needs the
        /// owner's parser (or creates one).
        /// </summary>
        protected internal TElXMLDOMDocumentType(TElXMLDOMDocument aOwner, string aName, string aPublicId, string aSystemId, string aInternalSubset): base(aOwner)
        {
            fIntEnts = new System.Collections.ArrayList();
            fDefAttrs = new System.Collections.ArrayList();
            fNodeName = aName;
            fPublicID = aPublicId;
            fSystemID = aSystemId;
            fEntities = null;
            fNotations = null;
            // Must come after the lists are created, because SetInternalSubset begins by clearing
            // them.
            SetInternalSubset(aInternalSubset);
        }
        /// <summary>
        /// Returns true only when a full DOCTYPE declaration was read. A missing name or an
        /// unquoted ID returns false, while a bad signature raises through RaiseExc. The name and
        /// IDs are stored as they are parsed, so a failure midway leaves the earlier fields already
        /// set.
        /// </summary>
        protected internal override bool ParseFromStream(short Mode, bool aReload)
        {
            string token = null;
            bool result = false;
            // On reload the parser is moved back to the start position recorded on the first
            // parse. NextChar then loads the character there, so parsing begins from the same
            // offset.
            if (aReload)
            {
                Parser().sPos = fPosInStream;
                Parser().NextChar();
            }
            else
            {
                // First parse: this remembers where the node starts, so a later reload can return
                // here and fLenInStream can be measured from it.
                fPosInStream = (int)Parser().LastPos;
            }
            try
            {
                // The keywords SYSTEM and PUBLIC are optional. When neither is present, both IDs
                // keep their earlier values, which are the empty string from the constructor.
                if (Parser().CheckFor("<!DOCTYPE", false))
                {
                    Parser().SkipBlank();
                    if (!Parser().GetNMtok(ref token))
                    {
                        return result;
                    }
                    fNodeName = token;
                    Parser().SkipBlank();
                    if (Parser().CheckFor("SYSTEM", false))
                    {
                        Parser().SkipBlank();
                        if (!GetQuoted(ref token, true))
                        {
                            return result;
                        }
                        // PUBLIC takes two quoted strings, the public ID and then the system ID,
                        // and GetQuoted expands entity references in each.
                        fSystemID = token;
                    }
                    else
                    if (Parser().CheckFor("PUBLIC", false))
                    {
                        Parser().SkipBlank();
                        if (!GetQuoted(ref token, true))
                        {
                            return result;
                        }
                        fPublicID = token;
                        Parser().SkipBlank();
                        if (!GetQuoted(ref token, true))
                        {
                            return result;
                        }
                        fSystemID = token;
                    }
                    Parser().SkipBlank();
                    // After the IDs, the declaration must end with `>` or open an internal subset
                    // with `[`. Anything else raises "[1]".
                    if (!Parser().CheckFor("[", false))
                    {
                        if (!Parser().CheckFor(">", false))
                        {
                            Parser().RaiseExc("TElXMLDOMDocumentType: invalid DTD signature [1]");
                        }
                    }
                    else
                    {
                        // Position just after `[`. The subset is parsed first so its declarations
                        // are collected, and then this position is revisited to capture the raw
                        // text.
                        long subsetStart = Parser().LastPos;
                        ParseInternalSubset(Mode);
                        // Second pass over the same input: UntilString reads everything up to `]>`
                        // as the raw internal subset text. ParseInternalSubset has already checked
                        // that this terminator exists.
                        Parser().sPos = subsetStart;
                        Parser().NextChar();
                        fInternalSubset = Parser().UntilString("]>", false);
                    }
                    result = true;
                }
                else
                {
                    Parser().RaiseExc("TElXMLDOMDocumentType: invalid DTD signature [0]");
                }
                // Length in characters of the whole declaration, from the recorded start to the
                // current position; the early returns above leave it unset.
                fLenInStream = (int)(Parser().LastPos - fPosInStream);
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref token);
            }

            return result;
        }
        /// <summary>
        /// Serialises only for method 0; any other method writes nothing.
        /// </summary>
        protected internal override void InternalSaveToStream(short aMethod)
        {
            if (aMethod != 0)
            {
                return;
            }

            Parser().Write("<!DOCTYPE " + fNodeName);
            // A public ID selects the PUBLIC form, followed by the system ID when there is one. A
            // system ID alone gives SYSTEM. For example, name "html", public ID "p" and system ID
            // "s" give `<!DOCTYPE html PUBLIC "p" "s"`, and with no IDs at all only `<!DOCTYPE
            // html` is written.
            if (!string.IsNullOrEmpty(fPublicID))
            {
                Parser().Write(' ');
                Parser().Write("PUBLIC");
                Parser().Write(" \"" + fPublicID + "\"");
                if (!string.IsNullOrEmpty(fSystemID))
                {
                    Parser().Write(" \"" + fSystemID + "\"");
                }

            }
            else
            if (!string.IsNullOrEmpty(fSystemID))
            {
                // Reached only when there is no public ID.
                Parser().Write(' ');
                Parser().Write("SYSTEM");
                Parser().Write(" \"" + fSystemID + "\"");
            }

            // The subset is written back as the captured text between `[` and `]`, not rebuilt
            // from the parsed entities and attributes.
            if (!string.IsNullOrEmpty(InternalSubset))
            {
                Parser().Write(" [");
                Parser().Write(fInternalSubset);
                Parser().Write(']');
            }

            Parser().Write('>');
        }
        /// <summary>
        /// Returns the declared value without expanding it, or "" when the name is unknown.
        /// </summary>
        protected internal string LookupEntityByRef(string aRef)
        {
            string result = "";
            // Scans from the end, so when a name is declared twice the later declaration's value
            // is returned.
            for (int i = fIntEnts.Count - 1; i >= 0; i--)
            {
                if ((fIntEnts[i] as tRandomData).s1 == aRef)
                {
                    result = (fIntEnts[i] as tRandomData).s2;
                    break;
                }
            }

            return result;
        }
        /// <summary>
        /// Values are stored as declared, so the general entity references inside a value are
        /// expanded here, when it is written. aNames lists the names being expanded, aRef first,
        /// such as "|a|b|"; a reference to one of them stays as it is, so a value that refers to itself
        /// ends. Example: b = "B" and a = "x&amp;b;y" give "xBy" for a. Once a megabyte of
        /// replacement text is used up, the remaining references stay as they are, so nested
        /// entities can't grow without limit.
        /// </summary>
        protected internal string ExpandEntityByRef(string aRef)
        {
            int Budget = 1048576;
            return ExpandEntityByRef(aRef, "|" + aRef + "|", ref Budget);
        }
        /// <summary>
        /// aNames works as the recursion guard and Budget as the shared size limit; Budget is
        /// passed by ref so every nested call draws from the same total.
        /// </summary>
        private string ExpandEntityByRef(string aRef, string aNames, ref int Budget)
        {
            string result = LookupEntityByRef(aRef);
            int semicolonPos = -1;
            // Scans right to left and remembers the nearest `;` to the right, so each `&` is
            // paired with the first `;` after it. Splicing in a replacement only changes text at
            // or after index i, so the indices still to be scanned on the left stay valid.
            for (int i = (result != null ? result.Length : 0) - 1; i >= 0; i--)
            {
                if (result[i] == ';')
                {
                    semicolonPos = i;
                }
                else
                if (result[i] == '&' && semicolonPos > 0)
                {
                    // Text between `&` and `;`; for "x&b;y" with i = 1 and semicolonPos = 3 this
                    // takes one character, "b".
                    string name = SBStrUtils.__Global.StringSubstring(result, i + 1, semicolonPos - i - 1);
                    // A name already in the chain, or an exhausted budget, yields null, so the
                    // reference is kept unexpanded.
                    string replacement = (aNames.Contains("|" + name + "|") || Budget <= 0) ? null : ExpandEntityByRef(name, aNames + name + "|", ref Budget);
                    if (!string.IsNullOrEmpty(replacement))
                    {
                        Budget -= replacement.Length;
                        result = SBStrUtils.__Global.StringSubstring(result, 0, i) + replacement + SBStrUtils.__Global.StringSubstring(result, semicolonPos + 1);
                    }

                    // Reset so that a second `&` further left without its own `;` is not paired
                    // with this one.
                    semicolonPos = -1;
                }
            }

            return result;
        }
        /// <summary>
        /// Reads a value in single or double quotes into hs and returns true. When quotes are
        /// missing it raises, unless RaiseIfNotQuoted is false; in that case it returns false and
        /// hs keeps the caller's value. When fRawValues is false, `&amp;name;` references in the
        /// value are replaced by their expansion, and unknown names are left as they are.
        /// </summary>
        protected internal bool GetQuoted(ref string hs, bool RaiseIfNotQuoted = true)
        {
            string replacement = null;
            bool result = true;
            // The matching closing quote is required; a missing one raises through RaiseExc.
            if (Parser().CheckFor("'", false))
            {
                hs = Parser().GetWhile(1024);
                if (!Parser().CheckFor("'", false))
                {
                    Parser().RaiseExc("' missed");
                }

            }
            else
            if (Parser().CheckFor("\"", false))
            {
                hs = Parser().GetWhile(2048);
                if (!Parser().CheckFor("\"", false))
                {
                    Parser().RaiseExc("\" missed");
                }

            }
            else
            if (RaiseIfNotQuoted)
            {
                Parser().RaiseExc("quotes missed");
            }
            else
            {
                result = false;
            }

            try
            {
                int semicolonPos = -1;
                // A length of 0 skips expansion completely, which is how fRawValues keeps entity
                // declarations verbatim.
                int length = hs != null && !fRawValues ? hs.Length : 0;
                for (int i = length - 1; i >= 0; i--)
                {
                    if (hs[i] == ';')
                    {
                        semicolonPos = i;
                    }
                    else
                    if (hs[i] == '&' && semicolonPos > 0)
                    {
                        string name = SBStrUtils.__Global.StringSubstring(hs, i + 1, semicolonPos - i - 1);
                        // Each reference is expanded with its own fresh budget and name chain,
                        // starting from the referenced name.
                        replacement = ExpandEntityByRef(name);
                        if (!string.IsNullOrEmpty(replacement))
                        {
                            hs = SBStrUtils.__Global.StringSubstring(hs, 0, i) + replacement + SBStrUtils.__Global.StringSubstring(hs, semicolonPos + 1);
                        }

                    }
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref replacement);
            }

            return result;
        }
        /// <summary>
        /// Handles the text after `&lt;!ENTITY`. A quoted value is stored in fIntEnts. Otherwise an
        /// external ID is expected, and a TElXMLDOMEntity is added to Entities. The declaration
        /// must end with `&gt;`.
        /// </summary>
        protected internal void ParseEntity()
        {
            string name = null;
            string value = null;
            try
            {
                // Keeps the stored value unexpanded; it is reset in finally, so an exception
                // raised while parsing does not leave later GetQuoted calls in raw mode.
                fRawValues = true;
                Parser().SkipBlank();
                tRandomData internalEntity;
                TElXMLDOMEntity entity;
                // A leading `%` marks a parameter entity. Its value goes into the same fIntEnts
                // list as general entities, which is where ParseParameterEntityReference looks it
                // up.
                if (Parser().CheckFor("%", false))
                {
                    Parser().SkipBlank();
                    if (!Parser().GetNMtok(ref name))
                    {
                        Parser().RaiseExc("TElXMLDOMDocumentType: entity name expected");
                    }

                    Parser().SkipBlank();
                    if (GetQuoted(ref value, false))
                    {
                        internalEntity = new tRandomData();
                        internalEntity.s1 = name;
                        internalEntity.s2 = value;
                        // The value is stored raw, so entities declared later can still be
                        // referenced inside it when it is expanded.
                        fIntEnts.Add(internalEntity);
                    }
                    else
                    {
                        // The entity is added to Entities before its external ID is parsed, so it
                        // stays in the map even when ParseExternalID reports failure.
                        entity = new TElXMLDOMEntity(fOwnerDocument);
                        entity.fNodeName = name;
                        Entities.Add(entity);
                        if (!ParseExternalID(entity))
                        {
                            Parser().RaiseExc("TElXMLDOMDocumentType: entity value or external ID expected");
                        }

                    }

                }
                else
                {
                    if (!Parser().GetNMtok(ref name))
                    {
                        Parser().RaiseExc("TElXMLDOMDocumentType: entity name expected");
                    }

                    Parser().SkipBlank();
                    if (GetQuoted(ref value, false))
                    {
                        internalEntity = new tRandomData();
                        internalEntity.s1 = name;
                        internalEntity.s2 = value;
                        fIntEnts.Add(internalEntity);
                    }
                    else
                    {
                        entity = new TElXMLDOMEntity(fOwnerDocument);
                        entity.fNodeName = name;
                        Entities.Add(entity);
                        if (!ParseExternalID(entity))
                        {
                            Parser().RaiseExc("TElXMLDOMDocumentType: entity value or external ID expected");
                        }

                        Parser().SkipBlank();
                        // NDATA is accepted only for general entities; it marks an unparsed entity
                        // and records the notation name on it.
                        if (Parser().CheckFor("NDATA", false))
                        {
                            Parser().SkipBlank();
                            if (!Parser().GetNMtok(ref name))
                            {
                                Parser().RaiseExc("TElXMLDOMDocumentType: NDATA value expected");
                            }

                            entity.fNotationName = name;
                        }
                    }

                }

                Parser().SkipBlank();
                Parser().ExpectString(">");
            }
            finally
            {
                fRawValues = false;
                SBUtils.__Global.ReleaseString(ref name);
                SBUtils.__Global.ReleaseString(ref value);
            }
        }
        /// <summary>
        /// Checks the syntax of an `&lt;!ELEMENT name contentspec&gt;` declaration and builds
        /// nothing from it. Valid content specs are EMPTY, ANY, mixed content starting with
        /// #PCDATA, or a content group handled by ParseContentGroup.
        /// </summary>
        protected internal void ParseElement()
        {
            string name = null;
            try
            {
                Parser().SkipBlank();
                if (!Parser().GetNMtok(ref name))
                {
                    Parser().RaiseExc("TElXMLDOMDocumentType: element name omitted");
                }

                Parser().SkipBlank();
                // Each `%name;` here is expanded into the parser input by
                // ParseParameterEntityReference before the content spec is read.
                while (Parser().CheckFor("%", false))
                {
                    ParseParameterEntityReference();
                }

                if (!Parser().CheckFor("EMPTY", false) && !Parser().CheckFor("ANY", false))
                {
                    if (Parser().CheckFor("(", false))
                    {
                        Parser().SkipBlank();
                        // Mixed content: `(#PCDATA)` alone may take an occurrence marker, while a
                        // list such as `(#PCDATA|a|b)*` must end with `)*`.
                        if (Parser().CheckFor("#PCDATA", false))
                        {
                            Parser().SkipBlank();
                            if (!Parser().CheckFor(")", false))
                            {
                                // Each pass reads `| name`. The loop ends only at `)*`, and a
                                // missing `|` raises.
                                while (true)
                                {
                                    if (Parser().CheckFor("%", false))
                                    {
                                        ParseParameterEntityReference();
                                    }
                                    else
                                    {
                                        Parser().SkipBlank();
                                        // The close is tested both here and after each name, so
                                        // the list can end right after #PCDATA or after any name.
                                        if (Parser().CheckFor(")*", false))
                                        {
                                            break;
                                        }

                                        if (!Parser().CheckFor("|", false))
                                        {
                                            Parser().RaiseExc("TElXMLDOMDocumentType: '|' expected");
                                        }

                                        Parser().SkipBlank();
                                        while (Parser().CheckFor("%", false))
                                        {
                                            ParseParameterEntityReference();
                                        }

                                        if (!Parser().GetNMtok(ref name))
                                        {
                                            Parser().RaiseExc("TElXMLDOMDocumentType: name omitted");
                                        }

                                        Parser().SkipBlank();
                                        if (Parser().CheckFor(")*", false))
                                        {
                                            break;
                                        }

                                    }

                                }

                            }
                            else
                            if (!Parser().CheckFor("?", false) && !Parser().CheckFor("*", false))
                            {
                                // The occurrence marker is optional, and at most one of `?`, `*`
                                // or `+` is consumed.
                                Parser().CheckFor("+", false);
                            }
                        }
                        else
                        {
                            // The opening `(` has already been consumed, which is what
                            // ParseContentGroup expects.
                            ParseContentGroup();
                            if (!Parser().CheckFor("?", false) && !Parser().CheckFor("*", false))
                            {
                                Parser().CheckFor("+", false);
                            }
                        }

                    }
                    else
                    {
                        Parser().RaiseExc("TElXMLDOMDocumentType: Invalid content specification");
                    }
                }

                Parser().SkipBlank();
                Parser().ExpectString(">");
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref name);
            }
        }
        /// <summary>
        /// Reads `&lt;!NOTATION name SYSTEM "s"&gt;` or `&lt;!NOTATION name PUBLIC "p" ["s"]&gt;`
        /// and adds a TElXMLDOMNotation to Notations. The IDs start as "", so an ID that is absent
        /// ends up empty rather than null.
        /// </summary>
        protected internal void ParseNotation()
        {
            string name = null;
            string publicId = null;
            string systemId = null;
            try
            {
                Parser().SkipBlank();
                if (!Parser().GetNMtok(ref name))
                {
                    Parser().RaiseExc("TElXMLDOMDocumentType: notation name expected");
                }

                publicId = "";
                systemId = "";
                Parser().SkipBlank();
                if (Parser().CheckFor("SYSTEM", false))
                {
                    Parser().SkipBlank();
                    if (!GetQuoted(ref systemId, true))
                    {
                        return;
                    }

                }
                else
                if (Parser().CheckFor("PUBLIC", false))
                {
                    Parser().SkipBlank();
                    if (!GetQuoted(ref publicId, true))
                    {
                        return;
                    }

                    Parser().SkipBlank();
                    if (!Parser().CheckFor(">", true))
                    {
                        if (!GetQuoted(ref systemId, true))
                        {
                            return;
                        }

                    }

                }
                else
                {
                    Parser().RaiseExc("TElXMLDOMDocumentType: external or public ID expected");
                }


                Parser().SkipBlank();
                Parser().ExpectString(">");
                // The notation is created only after the closing `>` is found, so a declaration
                // that fails to parse adds nothing.
                TElXMLDOMNotation notation = new TElXMLDOMNotation(OwnerDocument);
                notation.fNodeName = name;
                notation.fPublicID = publicId;
                notation.fSystemID = systemId;
                Notations.Add(notation);
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref name);
                SBUtils.__Global.ReleaseString(ref publicId);
                SBUtils.__Global.ReleaseString(ref systemId);
            }
        }
        /// <summary>
        /// Reads `&lt;!ATTLIST element (attr type default)* &gt;`. The attribute types are checked
        /// and then discarded, and only quoted default values are kept, in fDefAttrs.
        /// </summary>
        protected internal void ParseAttlist()
        {
            string elementName = null;
            string attrName = null;
            string token = null;
            Parser().SkipBlank();
            if (!Parser().GetNMtok(ref elementName))
            {
                Parser().RaiseExc("TElXMLDOMDocumentType: element name missed");
            }

            Parser().SkipBlank();
            try
            {
                while (!Parser().CheckFor(">", false))
                {
                    while (Parser().CheckFor("%", false))
                    {
                        ParseParameterEntityReference();
                    }

                    if (!Parser().GetNMtok(ref attrName))
                    {
                        Parser().RaiseExc("TElXMLDOMDocumentType: attribute name missed");
                    }

                    Parser().SkipBlank();
                    while (Parser().CheckFor("%", false))
                    {
                        ParseParameterEntityReference();
                    }

                    // IDREFS is tested before IDREF and ID, and NMTOKENS before NMTOKEN, so that a
                    // longer keyword is not taken as its shorter prefix.
                    if (!Parser().CheckFor("CDATA", false)
                        && !Parser().CheckFor("IDREFS", false)
                        && !Parser().CheckFor("IDREF", false)
                        && !Parser().CheckFor("ID", false)
                        && !Parser().CheckFor("ENTITY", false)
                        && !Parser().CheckFor("ENTITIES", false)
                        && !Parser().CheckFor("NMTOKENS", false)
                        && !Parser().CheckFor("NMTOKEN", false))
                    {
                        // NOTATION must be followed by a parenthesised list of names separated by
                        // `|`; the names are read but not stored.
                        if (Parser().CheckFor("NOTATION", false))
                        {
                            Parser().SkipBlank();
                            Parser().ExpectString("(");
                            Parser().SkipBlank();
                            if (!Parser().GetNMtok(ref token))
                            {
                                Parser().RaiseExc("TElXMLDOMDocumentType: name missed");
                            }

                            Parser().SkipBlank();
                            while (!Parser().CheckFor(")", false))
                            {
                                Parser().ExpectString("|");
                                Parser().SkipBlank();
                                if (!Parser().GetNMtok(ref token))
                                {
                                    Parser().RaiseExc("TElXMLDOMDocumentType: name missed");
                                }

                                Parser().SkipBlank();
                            }

                        }
                        else
                        if (Parser().CheckFor("(", false))
                        {
                            Parser().SkipBlank();
                            // Enumerated values in `( a | b )` are read and thrown away; only the
                            // `|` separators and the closing `)` are checked.
                            Parser().GetWhile(128);
                            Parser().SkipBlank();
                            while (!Parser().CheckFor(")", false))
                            {
                                Parser().ExpectString("|");
                                Parser().SkipBlank();
                                Parser().GetWhile(128);
                                Parser().SkipBlank();
                            }

                        }
                        else
                        {
                            Parser().RaiseExc("TElXMLDOMDocumentType: invalid tokenized type");
                        }
                    }

                    Parser().SkipBlank();
                    while (Parser().CheckFor("%", false))
                    {
                        ParseParameterEntityReference();
                    }

                    // #REQUIRED and #IMPLIED carry no value and record nothing. #FIXED is followed
                    // by a value, which is handled the same way as a plain default.
                    if (!Parser().CheckFor("#REQUIRED", false) && !Parser().CheckFor("#IMPLIED", false))
                    {
                        if (Parser().CheckFor("#FIXED", false))
                        {
                            Parser().SkipBlank();
                        }

                        // The current character decides whether a default follows. Without a
                        // quote, nothing is read here, and the loop goes on to the next attribute
                        // or the closing `>`.
                        if (Parser().Last == '\'' || Parser().Last == '"')
                        {
                            if (!GetQuoted(ref token, true))
                            {
                                Parser().RaiseExc("TElXMLDOMDocumentType: default value missed");
                            }

                            // The default goes through GetQuoted with expansion enabled, so entity
                            // references in it are stored already expanded.
                            tRandomData2 defaultAttr = new tRandomData2();
                            defaultAttr.s1 = elementName;
                            defaultAttr.s2 = attrName;
                            defaultAttr.s3 = token;
                            fDefAttrs.Add(defaultAttr);
                        }
                    }

                    Parser().SkipBlank();
                }

            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref elementName);
                SBUtils.__Global.ReleaseString(ref attrName);
                SBUtils.__Global.ReleaseString(ref token);
            }
        }
        /// <summary>
        /// Called after `%` has been consumed, to read `name;`. A known name's value is pushed into
        /// the parser's input so that later reads consume it. An unknown or empty value is skipped
        /// silently, and a name that is already being expanded raises.
        /// </summary>
        protected internal void ParseParameterEntityReference()
        {
            string name = null;
            string value = null;
            try
            {
                if (!Parser().GetNMtok(ref name))
                {
                    Parser().RaiseExc("TElXMLDOMDocumentType: parameter-entity name expected");
                }

                Parser().ExpectString(";");
                // Parameter entities are looked up in fIntEnts, the same list that holds general
                // entities.
                value = LookupEntityByRef(name);
                if (!string.IsNullOrEmpty(value))
                {
                    // PushData is tagged with the entity name, and a false return is treated as
                    // recursive use of that name.
                    if (!Parser().PushData(value, name))
                    {
                        Parser().RaiseExc("TElXMLDOMDocumentType: parameter-entity name recursive use detected");
                    }

                    Parser().SkipBlank();
                }

            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref name);
                SBUtils.__Global.ReleaseString(ref value);
            }
        }
        /// <summary>
        /// Loops over declarations until `]&gt;` and returns with the parser just past it. End of
        /// input before that terminator raises. Mode is passed on to the processing-instruction and
        /// comment nodes it parses.
        /// </summary>
        protected internal void ParseInternalSubset(short Mode)
        {
            string name = null;
            try
            {
                while (true)
                {
                    Parser().SkipBlank();
                    if (Parser().sEOF())
                    {
                        Parser().RaiseExc("TElXMLDOMDocumentType: premature end of stream");
                    }

                    // The only normal exit: the subset must end with `]>` with nothing between,
                    // apart from blanks skipped above.
                    if (Parser().CheckFor("]>", false))
                    {
                        return;
                    }

                    if (Parser().CheckFor("<!ENTITY", false))
                    {
                        ParseEntity();
                    }
                    else
                    if (Parser().CheckFor("<!ELEMENT", false))
                    {
                        ParseElement();
                    }
                    else
                    if (Parser().CheckFor("<!NOTATION", false))
                    {
                        ParseNotation();
                    }
                    else
                    if (Parser().CheckFor("<!ATTLIST", false))
                    {
                        ParseAttlist();
                    }
                    else
                    if (Parser().CheckFor("%", false))
                    {
                        // At this level a `%name;` reference is consumed and checked, but it is
                        // not expanded, unlike references inside declarations.
                        if (!Parser().GetNMtok(ref name))
                        {
                            Parser().RaiseExc("TElXMLDOMDocumentType: parameter-entity name expected");
                        }

                        // The semicolon is required, and ExpectString raises when it is missing.
                        Parser().ExpectString(";");
                    }
                    else
                    {
                        TElXMLDOMNode node;
                        object nodeObj;
                        // Processing instructions and comments are parsed into temporary nodes
                        // only to consume them, and the nodes are freed straight away, so their
                        // content is not kept.
                        if (Parser().CheckFor("<?", true))
                        {
                            node = fOwnerDocument.CreateProcessingInstruction(" ", "");
                            try
                            {
                                if (!node.ParseFromStream(Mode, false))
                                {
                                    Parser().RaiseExc("TElXMLDOMDocumentType: parsing error [0]");
                                }

                            }
                            finally
                            {
                                nodeObj = node;
                                SBUtils.__Global.FreeAndNil(ref nodeObj);
                                node = (TElXMLDOMNode)nodeObj;
                            }

                        }
                        else
                        if (Parser().CheckFor("<!--", true))
                        {
                            node = fOwnerDocument.CreateComment("");
                            try
                            {
                                if (!node.ParseFromStream(Mode, false))
                                {
                                    Parser().RaiseExc("TElXMLDOMDocumentType: parsing error [1]");
                                }

                            }
                            finally
                            {
                                nodeObj = node;
                                SBUtils.__Global.FreeAndNil(ref nodeObj);
                                node = (TElXMLDOMNode)nodeObj;
                            }

                        }
                        else
                        if (Parser().CheckFor("<![", true))
                        {
                            // Conditional sections `<![ ... ]>` are skipped whole, up to their
                            // terminator.
                            Parser().UntilStringSkip("]>");
                        }
                        else
                        {
                            Parser().RaiseExc("TElXMLDOMDocumentType: invalid DTD node");
                        }

                    }
                }

            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref name);
            }
        }
        /// <summary>
        /// Replaces all parsed subset data with what Value declares. The lists and maps are cleared
        /// first, so nothing from an earlier subset is kept. With no owner document the text is
        /// stored without being parsed.
        /// </summary>
        protected internal void SetInternalSubset(string Value)
        {
            ClearIntEntities();
            ClearDefAttributes();
            object obj = fEntities;
            SBUtils.__Global.FreeAndNil(ref obj);
            fEntities = (TElXMLDOMNamedNodeMap)obj;
            obj = fNotations;
            SBUtils.__Global.FreeAndNil(ref obj);
            fNotations = (TElXMLDOMNamedNodeMap)obj;
            // An empty or null value leaves the node with no entities, notations or defaults, and
            // with "" as its subset text.
            if (string.IsNullOrEmpty(Value))
            {
                fInternalSubset = "";
                return;
            }

            // Without an owner there is no parser to use, so the text is kept as given and nothing
            // is collected from it.
            if (fOwnerDocument == null)
            {
                fInternalSubset = Value;
                return;
            }

            bool ownParser;
            // When the document has no parser, a temporary one is made and freed in finally, so
            // the document's parser state looks the same afterwards.
            if (fOwnerDocument.fParser == null)
            {
                fOwnerDocument.fParser = new TElXMLParser(OwnerDocument, false, "", true);
                ownParser = true;
            }
            else
            {
                ownParser = false;
            }

            SBXMLCharsets.TElXMLStringCodec codec = new SBXMLCharsets.TElXMLStringCodec();
            // Appending `]>` gives ParseInternalSubset its terminator, since the given text has no
            // closing bracket of its own.
            codec.Data = Value + "]>";
            SBXMLCharsets.TElXMLCodec oldEnc = fOwnerDocument.fEnc;
            // The current position is saved before the parser switches to the string codec, so
            // reading from the document can resume at this point afterwards.
            int oldPos = (int)Parser().LastPos;
            fOwnerDocument.fEnc = codec;
            Parser().fDocEnc = codec;
            try
            {
                Parser().sPos = 0L;
                Parser().NextChar();
                // The same two-pass approach as ParseFromStream: first collect the declarations,
                // then rewind to 0 and capture the text up to the appended `]>`.
                ParseInternalSubset(7);
                // The text read back is everything before `]>`. For Value "<!ENTITY a 'x'>", the
                // codec holds "<!ENTITY a 'x'>]>" and fInternalSubset becomes "<!ENTITY a 'x'>".
                Parser().sPos = 0L;
                Parser().NextChar();
                fInternalSubset = Parser().UntilString("]>", false);
            }
            finally
            {
                fOwnerDocument.fEnc = oldEnc;
                Parser().fDocEnc = oldEnc;
                obj = codec;
                SBUtils.__Global.FreeAndNil(ref obj);
                codec = (SBXMLCharsets.TElXMLStringCodec)obj;
                // The old position is restored only when the document had its own codec; with no
                // earlier codec there is no stream to return to.
                if (oldEnc != null)
                {
                    Parser().sPos = oldPos;
                    Parser().NextChar();
                }

                // Only a parser created above is freed; a parser the document already had is left
                // in place.
                if (ownParser)
                {
                    obj = fOwnerDocument.fParser;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    fOwnerDocument.fParser = (TElXMLParser)obj;
                }

            }
        }
        /// <summary>
        /// Frees each record and then empties the list; the list object itself stays usable.
        /// </summary>
        protected internal void ClearIntEntities()
        {
            for (int i = 0; i < fIntEnts.Count; i++)
            {
                (fIntEnts[i] as tRandomData).Free();
                fIntEnts[i] = null;
            }

            fIntEnts.Clear();
        }
        protected internal void ClearDefAttributes()
        {
            for (int i = 0; i < fDefAttrs.Count; i++)
            {
                (fDefAttrs[i] as tRandomData2).Free();
                fDefAttrs[i] = null;
            }

            fDefAttrs.Clear();
        }
        /// <summary>
        /// Creates the map on first use, with this node as its owner node, so Entities never
        /// returns null.
        /// </summary>
        protected internal TElXMLDOMNamedNodeMap GetEntities()
        {
            if (fEntities == null)
            {
                fEntities = new TElXMLDOMNamedNodeMap(OwnerDocument, this);
            }

            return fEntities;
        }
        protected internal TElXMLDOMNamedNodeMap GetNotations()
        {
            if (fNotations == null)
            {
                fNotations = new TElXMLDOMNamedNodeMap(OwnerDocument, this);
            }

            return fNotations;
        }
        /// <summary>
        /// Releases the lists, the records in them, the maps and the strings, then lets the base
        /// class finish. The lists are set to null, so the node must not be used afterwards.
        /// </summary>
        public override void Destroy()
        {
            ClearIntEntities();
            object obj = fIntEnts;
            SBUtils.__Global.FreeAndNil(ref obj);
            fIntEnts = (System.Collections.ArrayList)obj;
            ClearDefAttributes();
            obj = fDefAttrs;
            SBUtils.__Global.FreeAndNil(ref obj);
            fDefAttrs = (System.Collections.ArrayList)obj;
            obj = fEntities;
            SBUtils.__Global.FreeAndNil(ref obj);
            fEntities = (TElXMLDOMNamedNodeMap)obj;
            obj = fNotations;
            SBUtils.__Global.FreeAndNil(ref obj);
            fNotations = (TElXMLDOMNamedNodeMap)obj;
            SBUtils.__Global.ReleaseString(ref fNodeName);
            SBUtils.__Global.ReleaseString(ref fPublicID);
            SBUtils.__Global.ReleaseString(ref fSystemID);
            base.Destroy();
        }
        /// <summary>
        /// Copies the entity values, default attributes, entity nodes and notation nodes one by
        /// one. It does not re-parse the subset, and the subset text is copied as a string. New
        /// records are made, so the clone and the original do not share list entries.
        /// </summary>
        public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
        {
            // The one-argument constructor avoids a parse through aCloneOwner, which may have no
            // parser.
            TElXMLDOMDocumentType clone = new TElXMLDOMDocumentType(aCloneOwner);
            clone.fNodeName = fNodeName;
            // Deep is not consulted: the entity values and defaults are copied every time.
            for (int i = 0; i < fIntEnts.Count; i++)
            {
                tRandomData internalEntity = new tRandomData();
                internalEntity.s1 = (fIntEnts[i] as tRandomData).s1;
                internalEntity.s2 = (fIntEnts[i] as tRandomData).s2;
                clone.fIntEnts.Add(internalEntity);
            }

            for (int i = 0; i < fDefAttrs.Count; i++)
            {
                tRandomData2 defaultAttr = new tRandomData2();
                defaultAttr.s1 = (fDefAttrs[i] as tRandomData2).s1;
                defaultAttr.s2 = (fDefAttrs[i] as tRandomData2).s2;
                defaultAttr.s3 = (fDefAttrs[i] as tRandomData2).s3;
                clone.fDefAttrs.Add(defaultAttr);
            }

            // Through the Entities property, the clone's map is created only when the source has
            // one, so an unused map stays null in the clone as well.
            if (fEntities != null)
            {
                for (int i = 0; i < fEntities.Count; i++)
                {
                    clone.Entities.Add(fEntities.get_ItemDefault(i).CloneNode(true, aCloneOwner));
                }

            }

            if (fNotations != null)
            {
                for (int i = 0; i < fNotations.Count; i++)
                {
                    clone.Notations.Add(fNotations.get_ItemDefault(i).CloneNode(true, aCloneOwner));
                }

            }

            clone.fPublicID = fPublicID;
            clone.fSystemID = fSystemID;
            clone.fInternalSubset = fInternalSubset;
            return clone;
        }
        /// <summary>
        /// Parses external DTD text into this node's entities, notations and defaults, reusing the
        /// codec swap from SetInternalSubset. Unlike that method, it adds to what is already there
        /// without clearing, and it leaves InternalSubset unchanged. It reads fOwnerDocument
        /// directly, so an owner document must be set.
        /// </summary>
        public void ResolveExternalDTD(string Value)
        {
            bool ownParser;
            if (fOwnerDocument.fParser == null)
            {
                fOwnerDocument.fParser = new TElXMLParser(OwnerDocument, false, "", true);
                ownParser = true;
            }
            else
            {
                ownParser = false;
            }

            SBXMLCharsets.TElXMLStringCodec codec = new SBXMLCharsets.TElXMLStringCodec();
            codec.Data = Value + "]>";
            SBXMLCharsets.TElXMLCodec oldEnc = fOwnerDocument.fEnc;
            int oldPos = (int)Parser().LastPos;
            fOwnerDocument.fEnc = codec;
            Parser().fDocEnc = codec;
            try
            {
                Parser().sPos = 0L;
                Parser().NextChar();
                // An optional leading `<?xml ... ?>` text declaration is skipped, because
                // ParseInternalSubset would treat it as a processing instruction.
                if (Parser().CheckFor("<?xml", false))
                {
                    Parser().UntilStringSkip("?>");
                }

                // Declarations are collected as in the internal subset. The `]>` appended above
                // ends the loop.
                ParseInternalSubset(7);
            }
            finally
            {
                fOwnerDocument.fEnc = oldEnc;
                Parser().fDocEnc = oldEnc;
                object obj = codec;
                SBUtils.__Global.FreeAndNil(ref obj);
                codec = (SBXMLCharsets.TElXMLStringCodec)obj;
                if (oldEnc != null)
                {
                    Parser().sPos = oldPos;
                    Parser().NextChar();
                }

                if (ownParser)
                {
                    obj = fOwnerDocument.fParser;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    fOwnerDocument.fParser = (TElXMLParser)obj;
                }

            }
        }
        /// <summary>
        /// Same value as the node's local name: the DOCTYPE name.
        /// </summary>
        public string Name
        {
            get
            {
                return GetLocalName();
            }
        }
        public TElXMLDOMNamedNodeMap Entities
        {
            get
            {
                return GetEntities();
            }
        }
        public TElXMLDOMNamedNodeMap Notations
        {
            get
            {
                return GetNotations();
            }
        }
        public string PublicID
        {
            get
            {
                return fPublicID;
            }
        }
        public string SystemID
        {
            get
            {
                return fSystemID;
            }
        }
        public string InternalSubset
        {
            get
            {
                return fInternalSubset;
            }
        }
        /// <summary>
        /// Called after `(` has been consumed; it reads particles until `)`. The first separator
        /// seen (`|` or `,`) fixes the group's kind, and every later one must match it. For
        /// example, `(a|b|c)` is accepted, while `(a|b,c)` raises at the `,` because ExpectString
        /// wants `|`.
        /// </summary>
        private void ParseContentGroup()
        {
            ParseContentParticle();
            char separator = '\0';
            while (!Parser().CheckFor(")", false))
            {
                while (Parser().CheckFor("%", false))
                {
                    ParseParameterEntityReference();
                }

                Parser().SkipBlank();
                if (Parser().CheckFor(")", false))
                {
                    break;
                }

                // The first separator is read from the current character and then consumed with
                // NextChar.
                if (separator == '\0')
                {
                    if (Parser().Last == '|' || Parser().Last == ',')
                    {
                        separator = Parser().Last;
                    }
                    else
                    {
                        Parser().RaiseExc("TElXMLDOMDocumentType: \"|\" or \",\" expected");
                    }

                    Parser().NextChar();
                }
                else
                {
                    // Later separators must match the first, which keeps choice and sequence from
                    // mixing in one group.
                    Parser().ExpectString(new string(separator, 1));
                }

                ParseContentParticle();
            }

        }
        /// <summary>
        /// Reads one item of a content model: a nested group in parentheses (through a recursive
        /// call to ParseContentGroup) or an element name. Either may be followed by one occurrence
        /// marker. The name is checked but not stored.
        /// </summary>
        private void ParseContentParticle()
        {
            string name = null;
            Parser().SkipBlank();
            while (Parser().CheckFor("%", false))
            {
                ParseParameterEntityReference();
            }

            // A nested group recurses and returns once its own `)` has been consumed, so deeper
            // nesting is handled by recursion.
            if (Parser().CheckFor("(", false))
            {
                ParseContentGroup();
            }
            else
            {
                try
                {
                    if (!Parser().GetNMtok(ref name))
                    {
                        Parser().RaiseExc("TElXMLDOMDocumentType: name omitted");
                    }

                }
                finally
                {
                    SBUtils.__Global.ReleaseString(ref name);
                }
            }

            // At most one of `?`, `*` or `+` is consumed, and none is required.
            if (!Parser().CheckFor("?", false) && !Parser().CheckFor("*", false))
            {
                Parser().CheckFor("+", false);
            }

            Parser().SkipBlank();
        }
        /// <summary>
        /// Reads an external ID into Ent: `SYSTEM "s"` sets its system ID, and `PUBLIC "p" "s"`
        /// sets both IDs. Either keyword must be present, otherwise it raises. Entity references in
        /// the IDs are not expanded, because this runs inside ParseEntity while fRawValues is true.
        /// </summary>
        private bool ParseExternalID(TElXMLDOMEntity Ent)
        {
            string value = null;
            bool result = true;
            try
            {
                Parser().SkipBlank();
                if (Parser().CheckFor("SYSTEM", false))
                {
                    Parser().SkipBlank();
                    if (!GetQuoted(ref value, true))
                    {
                        return result;
                    }

                    Ent.fSystemID = value;
                }
                else
                if (Parser().CheckFor("PUBLIC", false))
                {
                    Parser().SkipBlank();
                    if (!GetQuoted(ref value, true))
                    {
                        return result;
                    }

                    Ent.fPublicID = value;
                    Parser().SkipBlank();
                    if (!GetQuoted(ref value, true))
                    {
                        return result;
                    }

                    Ent.fSystemID = value;
                }
                else
                {
                    Parser().RaiseExc("TElXMLDOMDocumentType: external or public ID expected");
                }

            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref value);
            }

            return result;
        }
    }
}

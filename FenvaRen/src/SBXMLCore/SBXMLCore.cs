/*
 * Three character-data node kinds for an XML DOM: text, comment and CDATA section, reporting the
 * standard DOM node types 3, 8 and 4. A comment or CDATA section can be parsed lazily:
 * ParseFromStream records where the node sits in the parser's stream and its length, and reads the
 * value only when the mode holds the bit that GetDelayLoadModeType returns. An unloaded node has
 * fLoaded false. Save and clone call ReloadData(7) to fetch the value, use it, then blank it again
 * so the node stays unloaded.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace SBXMLCore
{
	[ComVisible(true)]   
	public class TElXMLDOMText : TElXMLDOMCharacterData
	{
		#region .text processing
		protected internal override int GetNodeType()
		{
			return 3;
		}

		protected internal override string GetLocalName()
		{
			return "#text";
		}
		#endregion

		#region ParseFromStream flags & fields
		/// <summary>
		/// This bit is distinct from the comment (2) and CDATA (1) bits; 7 passed to ReloadData
		/// combines all three.
		/// </summary>
		protected internal override short GetDelayLoadModeType()
		{
			return 4;
		}
		#endregion

		protected internal TElXMLDOMText(TElXMLDOMDocument aOwner): base(aOwner)
		{
		}

		/// <summary>
		/// The value is the only content, so Deep has no effect; the clone has no parent.
		/// </summary>
		public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			bool NeedUnload = false;
			if (!fLoaded)
			{
				ReloadData(7);
				NeedUnload = true;
			}
			TElXMLDOMNode Result = new TElXMLDOMText(aCloneOwner);
			((TElXMLDOMText)Result).fNodeValue = fNodeValue;

			// Returning to the unloaded state keeps a lazily parsed node from holding its text
			// after one use.
			if (NeedUnload)
			{
				fNodeValue = "";
				fLoaded = false;
			}

			return Result;
		}

		/// <summary>
		/// Throws only when ofs is past the end; ofs equal to Length leaves this node whole and
		/// gives an empty new node. The new node takes the text from ofs on, and this node keeps
		/// the first ofs characters.
		/// </summary>
		public TElXMLDOMText SplitText(int ofs)
		{
			if (ofs > Length)
				throw new EXMLDOMIndexSize(725054, "Text.SplitText");

			TElXMLDOMText Result = new TElXMLDOMText(this.fOwnerDocument);
			Result.fNodeValue = SBStrUtils.__Global.StringSubstring(fNodeValue, ofs, Length);
			fNodeValue = SBStrUtils.__Global.StringSubstring(fNodeValue, 0, ofs);

			// A parented node gets the new node placed right after it; a detached node returns it
			// detached.
			if (fParentNode != null)
				fParentNode.InsertBefore(Result, fNextSibling);

			return Result;
		}
	}


	[ComVisible(true)]   
	public class TElXMLDOMComment : TElXMLDOMCharacterData
	{
		#region .comment processing methods
		protected internal override int GetNodeType()
		{
			return 8;
		}

		protected internal override string GetLocalName()
		{
			return "#comment";
		}
		#endregion

		#region ParseFromStream flags & fields
		protected internal override short GetDelayLoadModeType()
		{
			return 2;
		}
		#endregion

		protected internal TElXMLDOMComment(TElXMLDOMDocument aOwner): base(aOwner)
		{
		}

		#region ParseFromStream, InternalSaveToStream
		/// <summary>
		/// On reload, a mode without bit 2 reports success without touching the stream. On a first
		/// parse the start position is recorded so a later reload can seek back to it.
		/// </summary>
		protected internal override bool ParseFromStream(short Mode, bool aReload)
		{
			bool Result = false;
			if (aReload)
			{
				if ((Mode & 2) != 2)
				{
					Result = true;
					return Result;
				}
				Parser().sPos = fPosInStream;
				Parser().NextChar();
			}
			else
				fPosInStream = (int)Parser().LastPos;
			if (Parser().CheckFor("<!--", false))
			{
				// Skipping leaves the node unloaded but still advances the parser past "-->".
				if (!((Mode & 2) == 2))
				{
					Parser().UntilStringSkip("-->");
					fLoaded = false;
				}
				else
				{
					fNodeValue = Parser().UntilString("-->", false);
					fLoaded = true;
				}
				Result = true;
			}
			else
				Parser().RaiseExc("TElXMLDOMComment: invalid comment signature");
			// The span from the recorded start to the parser position covers the whole comment
			// markup.
			fLenInStream = (int)(Parser().LastPos - fPosInStream);
			return Result;
		}

		protected internal override void InternalSaveToStream(short aMethod)
		{
			// Any other method writes nothing for a comment.
			if ((aMethod == 0) || (aMethod == 5) || (aMethod == 2) || 
				(aMethod == 7) || (aMethod == 4))
			{
				bool NeedUnload = false;
				if (!fLoaded)
				{
					ReloadData(7);
					NeedUnload = true;
				}

				TElXMLDOMElement Par;
				if (ParentNode is TElXMLDOMDocument)
					Par = ((TElXMLDOMDocument)ParentNode).DocumentElement;
				else
					Par = null;

				// For a comment directly under the document, a newline goes before it when it
				// follows the document element and after it when it precedes it. Method 0 writes
				// no newlines.
				if ((aMethod != 0) && (Par != null) && (Par.RelativeIndex < RelativeIndex))
					Parser().Write( '\n');
				Parser().Write( "<!--" );
				Parser().Write(fNodeValue);
				Parser().Write( "-->" );
				if ((aMethod != 0) && (Par != null) && (Par.RelativeIndex > RelativeIndex))
					Parser().Write( '\n');

				if (NeedUnload)
				{
					fNodeValue = "";
					fLoaded = false;
				}	
			}		
		}
		#endregion

		public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			bool NeedUnload = false;
			if (!fLoaded)
			{
				ReloadData(7);
				NeedUnload = true;
			}
			TElXMLDOMNode Result = new TElXMLDOMComment(aCloneOwner);

			((TElXMLDOMComment)Result).fNodeValue = fNodeValue;

			if (NeedUnload)
			{
				fNodeValue = "";
				fLoaded = false;
			}
			return Result;
		}
	}


	[ComVisible(true)]   
	public class TElXMLDOMCDATASection : TElXMLDOMText
	{
		#region .CDATA processing methods
		protected internal override int GetNodeType()
		{
			return 4;
		}

		protected internal override string GetLocalName()
		{
			return "#CDATA-section";
		}
		#endregion

		#region ParseFromStream flags & fields
		protected internal override short GetDelayLoadModeType()
		{
			return 1;
		}
		#endregion

		protected internal TElXMLDOMCDATASection(TElXMLDOMDocument aOwner): base(aOwner)
		{
		}

		#region ParseFromStream, InternalSaveToStream
		/// <summary>
		/// Same scheme as the comment parser, but keyed on bit 1 and the CDATA delimiters.
		/// </summary>
		protected internal override bool ParseFromStream(short Mode, bool aReload)
		{
			bool Result = false;
			if (aReload)
			{
				if ((Mode & 1) != 1)
				{
					Result = true;
					return Result;
				}
				Parser().sPos = fPosInStream;
				Parser().NextChar();
			}
			else
				fPosInStream = (int)Parser().LastPos;
			if (Parser().CheckFor("<![CDATA[", false))
			{
				if (!((Mode & 1) == 1))
				{
					Parser().UntilStringSkip("]]>");
					fLoaded = false;
				}
				else
				{
					fNodeValue = Parser().UntilString("]]>", false);
					fLoaded = true;
				}
				Result = true;
			}
			else
				Parser().RaiseExc("TElXMLDOMCDATASection: invalid CDATA signature");
			fLenInStream = (int)(Parser().LastPos - fPosInStream);
			return Result;
		}

		protected internal override void InternalSaveToStream(short aMethod)
		{
			bool NeedUnload = false;
			
			if (!fLoaded)
			{
				ReloadData(7);
				NeedUnload = true;
			}

			// Only methods 0 and 5 keep the CDATA wrapper; every other method writes the value as
			// normalized text.
			if ((aMethod == 0) || (aMethod == 5))
			{
				Parser().Write( "<![CDATA[" );
				Parser().Write(fNodeValue);
				Parser().Write( "]]>" );
			}
			else
				NormalizaAndSaveTextToStream(fNodeValue, aMethod);

			if (NeedUnload)
			{
				fNodeValue = "";
				fLoaded = false;
			}	
		}
		#endregion

		public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			bool NeedUnload = false;
			if (!fLoaded)
			{
				ReloadData(7);
				NeedUnload = true;
			}
			TElXMLDOMNode Result = new TElXMLDOMCDATASection(aCloneOwner);
			((TElXMLDOMCDATASection)Result).fNodeValue = fNodeValue;

			if (NeedUnload)
			{
				fNodeValue = "";
				fLoaded = false;
			}

			return Result;
		}
	}
}

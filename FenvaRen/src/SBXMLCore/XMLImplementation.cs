using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SBUtils;
using SBStrUtils;
using SBXMLDefs;

namespace SBXMLCore
{
	/// <summary>
	/// DOM implementation
	/// </summary>
	/// <remarks>
	/// It is the class that implementation of all DOM library
	/// </remarks>
	[System.Runtime.InteropServices.ComVisible(true)]
    
    
    public class TElXMLDOMImplementation
    {
		/// <summary>
		/// </summary>
		/// <remarks>
		/// Method checks implementation availability
		/// </remarks>
        public bool 
		HasFeature(string Feature, string Version)
		{
			// Feature is compared case-insensitively, but Version must match "1.0", "1.1" or "2.0"
			// exactly; a null Feature throws only when the version test passes, because &&
			// short-circuits.
			return ((((Version == "1.0") || (Version == "1.1")) || (Version == "2.0")) && Feature.ToLowerInvariant() == "xml");
		}

		/// <summary>
		/// </summary>
		/// <param name="QualifiedName, PublicID, SystemID"> defines the qualified name, PUBLIC ID, and SYSTEM ID of the document type to be created </param>
		/// <remarks>
		/// WARNING: this method does not create fully-functioned document,
		/// use CreateDocument instead.
		/// </remarks>
		public TElXMLDOMDocumentType 
		CreateDocumentType(string QualifiedName, string PublicID, string SystemID) 
        {
			// An empty internal subset is passed, so this is the same as the four-argument
			// overload with "".
			return CreateDocumentType(QualifiedName, PublicID, SystemID, "");
		}

		/// <summary>
		/// </summary>
		/// <param name="QualifiedName, PublicID, SystemID"> Defines the qualified name, PUBLIC ID, and SYSTEM ID of the document type to be created. </param>
		/// <param name="InternalSubset"> Defines the doctypedecl production defined in the XML 1.0 specification. It consists of the entire internal DTD subset and does not include the markupdecl delimiters. </param>
		/// <remarks>
		/// WARNING: this method does not create fully-functioned document,
		/// use CreateDocument instead
		/// </remarks>
		public TElXMLDOMDocumentType 
		CreateDocumentType(string QualifiedName, string PublicID, string SystemID, string InternalSubset) 
        {
			// The owner is null here; CreateDocument sets it later when the document type is
			// attached.
			return new TElXMLDOMDocumentType(null, QualifiedName, PublicID, SystemID, InternalSubset);
		}

		/// <summary>
		/// </summary>
		/// <param name="NamespaceURI"> defines the namespace URI that is assigned to the root element of the document </param>
		/// <param name="QualifiedName"> defines the qualified name of the root element to be created. </param>
		/// <param name="DocType"> defines the type of document to be created or null </param>
		/// <remarks>
		///  This method creates new instance of XML document. NamespaceURI parameter defines namespace for root element of newly created document.
		///  QualifiedName parameter can be empty string.
		/// </remarks>
		public TElXMLDOMDocument CreateDocument(string NamespaceURI, string QualifiedName, TElXMLDOMDocumentType DocType)
		{
			TElXMLDOMDocument Result = new TElXMLDOMDocument();
			// The document points back at this implementation.
			Result.fImplementation = this;

			if (DocType != null)
            {
				// The document type has to belong to the new document before it is appended,
				// because until now its owner was null.
				DocType.fOwnerDocument = Result;
				// The stored subset is applied again once the owner is set, so any processing that
				// depends on the owning document runs.
				DocType.SetInternalSubset(DocType.fInternalSubset);
				// The document type is added ahead of the root element, so it becomes the first
				// child.
				Result.AppendChild(DocType);
			}

            // The root is created and appended before its name is checked, so an empty
            // QualifiedName still builds a document that is then rejected below.
            Result.AppendChild(Result.CreateElementNS(NamespaceURI, QualifiedName));
			string RootName = Result.DocumentElement.fNodeName;
			// A null name is treated as empty, so both cases raise the error.
			if ((RootName != null ? RootName : "").Length == 0)
            {
				throw new EXMLDOMSyntax(725043, "CreateDocument w/ empty root tag name");
			}

			return Result;
		}
	}

	/// <summary>
	/// Document fragment
	/// </summary>
	/// <remarks>
	/// It is a lightweight object that is capable of hold a bit of work with xml document.
	/// It can be uses to quiqly insert in DOM huge trees of nodes.
	/// </remarks>
	[System.Runtime.InteropServices.ComVisible(true)]
    
    
	public class TElXMLDOMDocumentFragment : TElXMLDOMNode
    {
		/// <summary>
		/// Reports the fragment node type, so callers can tell a fragment apart from other nodes.
		/// </summary>
		protected internal override int GetNodeType()
        { return (int)TElXMLDOMNodeType.ntDocumentFragment; }
		/// <summary>
		/// The fixed name "#document-fragment" is returned as the local name.
		/// </summary>
		protected internal override string GetLocalName()
        { return "#document-fragment"; }

		/// <summary>
		/// The constructor is not public, so fragments are created through the owning document's
		/// code rather than by outside callers.
		/// </summary>
		protected internal
        TElXMLDOMDocumentFragment(TElXMLDOMDocument aOwner) : base(aOwner) { }

        /// <summary>
        /// Always returns false, so a fragment never loads content from a stream.
        /// </summary>
        protected internal override bool ParseFromStream(short Mode, bool aReload)
        {
			return false;
		}

		/// <summary>
		/// Writes nothing, so saving a fragment on its own adds no output.
		/// </summary>
		protected internal override void InternalSaveToStream(short aMethod)
        {
			return;
		}
	}
}

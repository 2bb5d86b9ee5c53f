// Lost unit functions and constants of SBXMLDefs (the XML unit's shared definitions): the empty XML
// string, qualified-name splitting, and the canonicalization method URIs (W3C C14N 1.0/1.1, exclusive C14N).
using System;
using System.Runtime.InteropServices;

namespace SBXMLDefs
{
	/// <summary>A transform or method URI as the XML signature units name it.</summary>
	[ComVisible(true)]
	public class TElXMLMethodURI
	{
		public readonly string DefaultVersion;

		public TElXMLMethodURI(string ADefaultVersion)
		{
			DefaultVersion = ADefaultVersion;
		}

		public bool IsEqual(string URI)
		{
			return URI == DefaultVersion;
		}
	}

	[ComVisible(true)]
	public class __Global
	{
		public const string EmptyXMLString = "";

		public static readonly TElXMLMethodURI xmlCanonicalization = new TElXMLMethodURI("http://www.w3.org/TR/2001/REC-xml-c14n-20010315");
		public static readonly TElXMLMethodURI xmlCanonicalizationWithComments = new TElXMLMethodURI("http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments");
		public static readonly TElXMLMethodURI xmlCanonicalization_v1_1 = new TElXMLMethodURI("http://www.w3.org/2006/12/xml-c14n11");
		public static readonly TElXMLMethodURI xmlCanonicalizationWithComments_v1_1 = new TElXMLMethodURI("http://www.w3.org/2006/12/xml-c14n11#WithComments");
		public static readonly TElXMLMethodURI xmlCanonicalizationExcl = new TElXMLMethodURI("http://www.w3.org/2001/10/xml-exc-c14n#");
		public static readonly TElXMLMethodURI xmlCanonicalizationExclWithComments = new TElXMLMethodURI("http://www.w3.org/2001/10/xml-exc-c14n#WithComments");

		/// <summary>The part of a qualified name before the colon ("" when it has none).</summary>
		public static string XMLGetPrefix(string QName)
		{
			int I = QName.IndexOf(':');
			return I < 0 ? EmptyXMLString : QName.Substring(0, I);
		}

		/// <summary>The part of a qualified name after the colon (the whole name when it has none).</summary>
		public static string XMLGetLocalName(string QName)
		{
			return QName.Substring(QName.IndexOf(':') + 1);
		}
	}
}

/*
 * Declares the abstract operations a formatter supplies when XML output is built: appending child
 * elements, text, or an element with text under a parent, inserting a custom element before a
 * reference node, resetting with Clear, and a Push/Pop pair that takes an element and then
 * releases it.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32;
using SBUtils;
using SBStrUtils;
namespace SBXMLCore
{
	using SBXMLDefs;

	[ComVisible(true)]
	public abstract class TElXMLCustomFormatter : TSBDisposableBase
	{
		public abstract void AppendElement(TElXMLDOMElement Parent, TElXMLDOMElement Child);

		public abstract TElXMLDOMElement AppendElement(TElXMLDOMElement Parent, TElXMLCustomElement Child, TElXMLDOMDocument Document);

		public abstract void AppendElementWithText(TElXMLDOMElement Parent, TElXMLDOMElement Child, string ChildText, short ChildTextType);

		public abstract void AppendText(TElXMLDOMElement Parent, string Text, short TextType);

		public abstract void InsertBefore(TElXMLDOMElement Parent, TElXMLDOMNode ChildRef, TElXMLCustomElement Child, TElXMLDOMDocument Document);

		public abstract void Clear();

		public abstract void Push(TElXMLDOMElement Element);

		public abstract void Pop();

		protected TElXMLCustomFormatter()
			: base()
		{
		}
	}

}

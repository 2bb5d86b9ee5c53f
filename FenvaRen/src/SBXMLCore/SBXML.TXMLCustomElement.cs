/*
 * Abstract base for objects that load themselves from an XML DOM element and save themselves into
 * a document, keeping the bound element in FXMLElement. Destroy and Clear only drop that
 * reference.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32;
using SBUtils;
using SBStrUtils;
namespace SBXMLCore
{
	using SBXMLDefs;

	[ComVisible(true)]
	public abstract class TElXMLCustomElement : TSBDisposableBase
	{
	protected TElXMLDOMElement FXMLElement;
	public TElXMLCustomElement()
		: base()
	{
		FXMLElement = null;
	}

	public override void Destroy()
	{
		FXMLElement = null;
		base.Destroy();
	}
	public abstract void LoadFromXML(TElXMLDOMElement Element);
	public virtual void Clear()
	{
		FXMLElement = null;
	}

	public abstract TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter);

	public TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document)
	{
		// Passes a null formatter to the abstract overload, so implementations must handle null.
		TElXMLDOMElement result = SaveToXML(Document, null);
		return result;
	}

	public TElXMLDOMElement XMLElement
	{
		get
		{
			return FXMLElement;
		}
		set
		{
			FXMLElement = value;
		}
	}}

}

/*
 * Wraps a System.Xml element so that callers see its tag name as value and its child elements as
 * new wrappers.
 */
using System.Collections.Generic;
using System.Xml;

// An element of an XMLParserIf document.
public class XMLElement : IXMLNode
{
	XmlElement element;

	public XMLElement(XmlElement inElement)
	{
		element = inElement;
	}

	public string value
	{
		get { return element.Name; }
	}

	// The child elements.
	public IXMLNode[] Children
	{
		get
		{
			List<IXMLNode> list = new List<IXMLNode>();
			// Text, comments and other non-element nodes are skipped, and each read builds fresh
			// wrappers.
			foreach (XmlNode node in element.ChildNodes)
				if (node is XmlElement)
					list.Add(new XMLElement((XmlElement)node));
			return list.ToArray();
		}
	}
}

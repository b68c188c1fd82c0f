using System.Collections.Generic;
using System.Xml;

// Base of XML data readers: elements are found by a slash path from the root element, e.g. "EVENT/POPUP01".
public class XMLParserIf
{
	// The XML read; empty until a subclass loads text into it.
	protected XmlDocument document = new XmlDocument();

	XmlElement Find(string inPath)
	{
		XmlElement root = document.DocumentElement;
		return (root == null) ? null : root.SelectSingleNode(inPath) as XmlElement;
	}

	public XMLElement GetElement(string inPath)
	{
		XmlElement element = Find(inPath);
		return (element == null) ? null : new XMLElement(element);
	}

	// Attribute text, or null when the element or the attribute is missing.
	public string GetAttributeSTRING(string inPath, string inAttribute)
	{
		XmlElement element = Find(inPath);
		return (element != null && element.HasAttribute(inAttribute)) ? element.GetAttribute(inAttribute) : null;
	}

	// 0 when missing or not a number.
	public int GetAttributeINT(string inPath, string inAttribute)
	{
		int result;
		int.TryParse(GetAttributeSTRING(inPath, inAttribute), out result);
		return result;
	}

	public long GetAttributeLONG(string inPath, string inAttribute)
	{
		long result;
		long.TryParse(GetAttributeSTRING(inPath, inAttribute), out result);
		return result;
	}

	public List<XMLAttribute> GetAttributeList(string inPath)
	{
		List<XMLAttribute> list = new List<XMLAttribute>();
		XmlElement element = Find(inPath);
		if (element != null)
			foreach (XmlAttribute attr in element.Attributes)
				list.Add(new XMLAttribute { name = attr.Name, value = attr.Value });
		return list;
	}
}

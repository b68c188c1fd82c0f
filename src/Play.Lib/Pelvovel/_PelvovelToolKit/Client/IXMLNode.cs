// A node of an XMLParserIf document; for an element, value is its name.
public interface IXMLNode
{
	string value { get; }
}

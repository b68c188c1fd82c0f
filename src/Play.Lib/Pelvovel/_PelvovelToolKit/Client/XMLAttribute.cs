// One attribute of an XML element.
public class XMLAttribute
{
	public string name;
	public string value;
}

/*
 * Loads settings from an XML file into static fields on Database and Util in one forward pass of a
 * streaming reader, matching element names without regard to case. For each known element,
 * ReadNodeText pulls out the text, and numeric and boolean settings are converted on the spot;
 * other elements are passed over. After the scan, MaxItemWeightAbsolute is derived from the item
 * weight bounds. Any exception stops the read but keeps the fields already set, and its message
 * and stack trace go to a Dummy form rather than to the caller.
 */
using System;
using System.Xml;
using System.Text;
using System.Globalization;
using NavisworksShipWeight;

internal sealed class XMLReader
{

	private XMLReader()
	{
	}

	/// <summary>
	/// Skips forward to the element's text node; returns "" for an empty element, self-closing or
	/// not, at end of file or for a null reader.
	/// </summary>
	private static string ReadNodeText(System.Xml.XmlReader xmlReader)
	{

		if ((xmlReader != null))
		{
			while (!xmlReader.EOF)
			{
				// Whitespace and comment nodes are neither Text nor end tags, so the loop reads
				// past them. Text inside a nested child, as in <A><B>t</B></A>, is returned for A.
				if (xmlReader.NodeType == XmlNodeType.Text)
				{
					return xmlReader.Value;
				}
				// This is tested before any Read, so <X/> returns "" instead of moving on into the
				// next element's text; <X></X> reaches its EndElement after one Read.
				if (xmlReader.IsEmptyElement || xmlReader.NodeType == XmlNodeType.EndElement)
				{
					return "";
				}
				xmlReader.Read();

			}
		}

		return "";
	}

	private static string ReadNodeValue(System.Xml.XmlReader xmlReader) 
	{
		return xmlReader.Value;
	}


	 //MAIN ROUTINE
	public static void ReadXML(String file)
	{
		String sNodeName = null;

		StringBuilder sb = new StringBuilder();
		System.Exception ex = null;
		
		XmlTextReader xmlReader = null;
		Util.ValidLogFile = false;

		try
		{
			xmlReader = new XmlTextReader(file);
			// With no resolver, external DTDs and entities referenced by the file are not fetched.
			xmlReader.XmlResolver = null;

			//Scan the XML
			while ((xmlReader != null && !xmlReader.EOF))
			{
				if (xmlReader.NodeType == XmlNodeType.Element)
				{

					// Upper-casing lets "server", "Server" and "SERVER" all match.
					sNodeName = xmlReader.Name.ToUpperInvariant();
					if (sNodeName == "SERVER")
					{
						Database.SWServer = ReadNodeText(xmlReader);
					}
					else if (sNodeName == "DATABASE")
					{
						Database.SWDatabase = ReadNodeText(xmlReader);
					}
					else if (sNodeName == "PROJECT")
					{
						Database.SWProject = ReadNodeText(xmlReader);
					}
					else if (sNodeName == "USER")
					{
						Database.SWUser = ReadNodeText(xmlReader);
					}
					else if (sNodeName == "DATABASEPREFIX") 
					{
						Database.SWDatabasePrefix = ReadNodeText(xmlReader);
					}
					else if (sNodeName == "WDBDATABASE")
					{
						Database.WDBDatabase = ReadNodeText(xmlReader);
					}
					else if (sNodeName == "CGRADIUS")
					{
						// A comma or a point is the decimal mark, whatever the culture; empty or
						// malformed text throws, ending the whole read.
						Database.CGRadius = double.Parse(Util.CommaToDot(ReadNodeText(xmlReader)), CultureInfo.InvariantCulture);
					}
					else if (sNodeName == "CGALPHA")
					{
						Database.CGAlpha = double.Parse(Util.CommaToDot(ReadNodeText(xmlReader)), CultureInfo.InvariantCulture);
					}
					else if (sNodeName == "FILTER")
					{
						Database.Filter = ReadNodeText(xmlReader);
					}
					else if (sNodeName == "PHASECODE")
					{
						Database.PhaseCode = ReadNodeText(xmlReader);
					}
					else if (sNodeName == "PHASEFILTER")
					{
						Database.PhaseFilter = ReadNodeText(xmlReader);
					}
					else if (sNodeName == "AUTOMATICCOLORINGBYWEIGHT")
					{
						// Accepts "true" or "false" in any case; "1", "yes" or an empty element
						// throw and end the read.
						Database.AutomaticColoringByWeight = System.Convert.ToBoolean(ReadNodeText(xmlReader));
					}
					else if (sNodeName == "DISPLAYEXTENSIONS")
					{
						Database.DisplayExtensions = System.Convert.ToBoolean(ReadNodeText(xmlReader));
					}
					else if (sNodeName == "CGSIZEBYWEIGHT")
					{
						Database.CGSizeByWeight = System.Convert.ToBoolean(ReadNodeText(xmlReader));
					}
					else if (sNodeName == "MINITEMWEIGHT")
					{
						// Each weight and size setting passes its own second argument to
						// ConvertToDouble: 0 here, then 16000, 30000, 100 and 0.1.
						Database.MinItemWeight = Util.ConvertToDouble(ReadNodeText(xmlReader), 0);
					}
					else if (sNodeName == "MAXITEMWEIGHT")
					{
						Database.MaxItemWeight = Util.ConvertToDouble(ReadNodeText(xmlReader), 16000);
					}
					else if (sNodeName == "WEIGHTOFSHIP")
					{
						Database.WeightOfShip = Util.ConvertToDouble(ReadNodeText(xmlReader), 30000);
					}
					else if (sNodeName == "LENGTHOFSHIP") {
						Database.LengthOfShip = Util.ConvertToDouble(ReadNodeText(xmlReader), 100);
					}
					else if (sNodeName == "MINRADIUS")
					{
						Database.MinRadius = Util.ConvertToDouble(ReadNodeText(xmlReader), 0.1);
					}
					else if (sNodeName == "FILTERBYSYSTEMID")
					{
						Database.FilterBySystemID = System.Convert.ToBoolean(ReadNodeText(xmlReader));
					}
					else if (sNodeName == "SYSTEMID")
					{
						Database.SystemID = ReadNodeText(xmlReader);
					}
					else if (sNodeName == "LOGFILE")
					{	
						Util.ValidLogFile = true;
						Util.LogFile = ReadNodeText(xmlReader);
					}
					else if (sNodeName == "NAVISWORKSFILE")
					{
						Util.NavisworksFile = ReadNodeText(xmlReader);
					}

				}
				// After ReadNodeText stops on a text node, this moves on to the closing tag. For
				// an empty element, it moves to the next node.
				xmlReader.Read();
			}
			// Example: MinItemWeight -20000 and MaxItemWeight 16000 give Max(20000, 16000) =
			// 20000. An exception during the scan skips this step.
			Database.MaxItemWeightAbsolute = Math.Max(Math.Abs(Database.MinItemWeight), Database.MaxItemWeight);
		}
		catch (System.Exception exception)
		{
			 ex = exception;
			 sb.AppendLine( ex.Message  );
			 sb.AppendLine( ex.StackTrace);

			 // The exception is not rethrown, so ReadXML returns normally after a failed read.
			 Dummy form = new Dummy(sb.ToString());
		}
		finally
		{
			if (xmlReader != null)
			{
				// Closing here frees the file whether the scan finished or threw.
				xmlReader.Close();
			}
		}
	}

}

/*
 * Writes a collection to an XML file as a root element with one child element per item, where the
 * ExtractForSave delegate fills each child from its item, then saves the result to FileName.
 * AddAttribute is a helper that creates an attribute through the document and appends it to a
 * node.
 */
namespace VisualizationDebug.WalkThrough {
	internal class WTXMLFileSave {
		private ExtractForSave _extract;
		private System.Collections.IEnumerable Items;
		public string FileName { get; protected set; }

		public string RootNodeName { get; protected set; }

		public string ChildNodeName { get; protected set; }

		public WTXMLFileSave(string fileName, string rootNodeName, string childNodeName, ExtractForSave extract, System.Collections.IEnumerable items) {
			FileName = fileName;
			_extract = extract;
			Items = items;
			RootNodeName = rootNodeName;
			ChildNodeName = childNodeName;
		}

		public void Save() {
			System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
			System.Xml.XmlNode rootNode = xmlDocument.CreateElement(RootNodeName, "");
			xmlDocument.AppendChild(rootNode);
			System.Xml.XmlNode documentElement = xmlDocument.DocumentElement;
			foreach (object item in Items) {
				System.Xml.XmlNode childNode = xmlDocument.CreateElement(ChildNodeName);
				_extract(xmlDocument, childNode, item);
				documentElement.AppendChild(childNode);
			}
			// Any exception while writing the file is caught and not reported, so Save returns
			// normally either way.
			try {
				xmlDocument.Save(FileName);
			}
			catch (System.Exception) {
			}
		}

		public static void AddAttribute(System.Xml.XmlDocument document, System.Xml.XmlNode node, string attributeName, string attributeValue) {
			System.Xml.XmlAttribute xmlAttribute = document.CreateAttribute(attributeName);
			xmlAttribute.Value = attributeValue;
			node.Attributes.Append(xmlAttribute);
		}
	}
}

namespace VisualizationDebug.WalkThrough {
	/// <summary>
	/// Writes each item of the sequence as a child element under one root element; the delegate
	/// fills in each child.
	/// </summary>
	internal class WTXMLFileSave {
		private ExtractForSave _extract;
		private System.Collections.IEnumerable Array;
		public string FileName { get; protected set; }

		public string RootNodeName { get; protected set; }

		public string ChildNodeName { get; protected set; }

		public WTXMLFileSave(string fileName, string rootNodeName, string childNodeName, ExtractForSave extract, System.Collections.IEnumerable array) {
			FileName = fileName;
			_extract = extract;
			Array = array;
			RootNodeName = rootNodeName;
			ChildNodeName = childNodeName;
		}

		public void Save() {
			System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
			System.Xml.XmlNode xmlNode = xmlDocument.CreateElement(RootNodeName, "");
			xmlDocument.AppendChild(xmlNode);
			System.Xml.XmlNode documentElement = xmlDocument.DocumentElement;
			foreach (object item in Array) {
				System.Xml.XmlNode xmlNode2 = xmlDocument.CreateElement(ChildNodeName);
				_extract(xmlDocument, xmlNode2, item);
				documentElement.AppendChild(xmlNode2);
			}
			// A failed write is swallowed, so the caller gets no sign that the file was not saved.
			try {
				xmlDocument.Save(FileName);
			}
			catch (System.Exception) {
			}
		}

		public static void AddAttribute(System.Xml.XmlDocument xDocS, System.Xml.XmlNode settingRow, string attributeName, string attributeValue) {
			System.Xml.XmlAttribute xmlAttribute = xDocS.CreateAttribute(attributeName);
			xmlAttribute.Value = attributeValue;
			_ = settingRow.Attributes.Append(xmlAttribute);
		}
	}
}

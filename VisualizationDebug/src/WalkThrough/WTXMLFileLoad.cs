using System.IO;
using System.Xml;

namespace VisualizationDebug.WalkThrough
{
    class WTXMLFileLoad
    {
        private ExtractForLoad _extract;

        public string FileName { get; protected set; }
        public WTXMLFileLoad(string fileName, ExtractForLoad extract)
        {            
            FileName = fileName;
            _extract = extract;
        }

        /// <summary>
        /// Reads nothing when the file is missing. Every child of the root element is passed to
        /// the extractor, with comments skipped.
        /// </summary>
        public void Load()
        {
            if (File.Exists(FileName))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(FileName);

                // The root element's children, whatever declaration or comment comes before it.
                for (var el = doc.DocumentElement.FirstChild; el != null; el = el.NextSibling)
                {
                    if (el.NodeType == XmlNodeType.Comment) continue;
                    _extract(el);
                }
            }
        }

        public static string GetAttributeValue(XmlNode node, string attribute)
        {
            // Returns an empty string, never null, when the node has no attributes or lacks the
            // named one.
            var res = "";
            if (node.Attributes != null)
            {
                var xmlAttribute = node.Attributes.GetNamedItem(attribute);
                if (xmlAttribute != null) res = xmlAttribute.Value;
            }
            return res;
        }
    }
}

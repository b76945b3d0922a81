using System.Xml;

namespace VisualizationDebug.WalkThrough
{
    /// <summary>
    /// Hook that writes an object's state into an XML save document under the given node.
    /// </summary>
    public delegate void ExtractForSave(XmlDocument document, XmlNode node, object obj);

    /// <summary>
    /// Hook that restores state from one element under the root of a loaded XML document.
    /// </summary>
    public delegate void ExtractForLoad(XmlNode node);
}

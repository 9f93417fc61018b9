using System.Xml;

namespace Albenor.Common.Update.Source
{
    static class XmlHelper
    {
        /// <summary>
        /// Returns null when the attribute is missing.
        /// </summary>
        public static string GetAttributeValue(XmlNode node, string name)
        {
            XmlAttribute attribute = node.Attributes[name];
            if (attribute == null)
            {
                return null;
            }
            return attribute.Value;
        }
    }
}

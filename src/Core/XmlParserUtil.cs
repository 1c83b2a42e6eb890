using System.Collections;
using System.Xml;

namespace Meltazo
{
    public static class XmlParserUtil
    {
        /// <summary>
        /// Flattens the elements under the root into AHashList: an element's key is the path of
        /// element names below the root joined by "_", its text is stored under that key and each
        /// attribute under key + "_" + attribute name. For example
        /// &lt;profile&gt;&lt;info&gt;&lt;version&gt;2.0&lt;/version&gt;&lt;/info&gt;&lt;settings&gt;&lt;surround enable="true"/&gt;&lt;/settings&gt;&lt;/profile&gt;
        /// gives "info_version" = "2.0" and "settings_surround_enable" = "true". What AHashList held
        /// before is dropped, so it holds this file alone. Returns false, AHashList untouched, when
        /// the file cannot be read as XML.
        /// </summary>
        public static bool LoadXmlFile(string AFilename, Hashtable AHashList)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load(AFilename);
            }
            catch
            {
                Util.PrintDebug("Error in loading xml file: " + AFilename);
                return false;
            }
            if (xmlDoc.DocumentElement == null)
                return false;
            AHashList.Clear();
            foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
            {
                if (node is XmlElement)
                    AddElement((XmlElement)node, node.Name, AHashList);
            }
            return true;
        }

        static void AddElement(XmlElement AElement, string AKey, Hashtable AHashList)
        {
            foreach (XmlAttribute attr in AElement.Attributes)
                AHashList[AKey + "_" + attr.Name] = attr.Value;
            bool bHasChildElement = false;
            foreach (XmlNode node in AElement.ChildNodes)
            {
                if (node is XmlElement)
                {
                    bHasChildElement = true;
                    AddElement((XmlElement)node, AKey + "_" + node.Name, AHashList);
                }
            }
            if (!bHasChildElement && (AElement.Attributes.Count == 0))
                AHashList[AKey] = AElement.InnerText;
        }
    }
}

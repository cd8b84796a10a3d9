/*
 * Reads one value from an XML settings file. GetSettings starts from the default, loads the file
 * if it exists and passes the document to LoadDictionary.
 */
using System;
using System.IO;
using System.Xml;

namespace midalia
{
    public class cxmlini
    {
        public void GetSettings(string sPath, string sSection, string sKey, string sDefault, ref string sValue)
        {
            sValue = sDefault;
            if (!File.Exists(sPath))
                return;

            XmlDocument objDoc = new XmlDocument();
            objDoc.Load(sPath);
            sValue = LoadDictionary(objDoc, sSection, sKey, sDefault);
        }

        public string LoadDictionary(XmlDocument objDoc, string sSection, string sPath, string sDefault)
        {
            if (objDoc == null || objDoc.DocumentElement == null)
                return sDefault;

            // The query is relative to the root element, so section settings and key font_name
            // select root/settings/font_name, and a key such as general/header reaches deeper.
            XmlNode objNode = objDoc.DocumentElement.SelectSingleNode(sSection + "/" + sPath);
            if (objNode == null)
                return sDefault;
            return objNode.InnerText;
        }
    }
}

/*
 * Reads and writes the system parameter file Config\JY_SystemParam.xml under the application
 * folder; both methods swallow any exception.
 */
using JYModel;
using System;
using System.Xml;

namespace GalveBex 
{
    public static class CSystemParam
    {

        private static string despass = "System32";


        public static void DefaultSet()
        {
        }

        public static void getInfo()
        {
            try
            {
                string xmlPath = AppDomain.CurrentDomain.BaseDirectory + "Config\\JY_SystemParam.xml";
                // A missing file leaves the settings untouched.
                if (!System.IO.File.Exists(xmlPath))
                {
                    return;
                }
                XmlDocument document = new XmlDocument();
                // A null resolver stops the loader from fetching external resources referenced by
                // the XML.
                document.XmlResolver = null;
                document.Load(xmlPath);
                XmlNode documentElement = document.DocumentElement;
                documentElement.Name.Trim().Equals("SystemParam");
                // DefaultSet has an empty body, so a successful read changes nothing.
                DefaultSet();
            }
            catch (Exception)
            {

            }
        }

        public static void setInfo()
        {
            try
            {
                string xmlPath = AppDomain.CurrentDomain.BaseDirectory + "Config\\JY_SystemParam.xml";
                XmlDocument document = new XmlDocument();
                // The file is declared as GBK and rewritten from scratch with an empty SystemParam
                // root, replacing any earlier content.
                XmlDeclaration xmldecl = document.CreateXmlDeclaration("1.0", "GBK", null);
                document.AppendChild(xmldecl);
                XmlElement element = document.CreateElement("", "SystemParam", "");
                document.AppendChild(element);
                document.Save(xmlPath);
            }
            catch (Exception)
            {

            }
        }
    }
}

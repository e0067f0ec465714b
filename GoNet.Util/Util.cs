using System;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace GoNet
{
    public class Util : System.IDisposable
    {
        public void Dispose()
        {
        }

        /// <summary>
        /// Wraps the JSON in an element named root; on any exception it logs to the console and
        /// returns an empty string.
        /// </summary>
        public string ToXML(string json, string root)
        {
            try
            {
                return JsonConvert.DeserializeXNode(json, root).ToString();
            }
            catch (Exception e)
            {
                Console.WriteLine("ToXML exception: "+e.ToString());
            }
            return "";
        }

        public string ToJson(string xml_obj){

            XmlDocument doc = new XmlDocument();
            // Malformed XML throws here and reaches the caller, unlike ToXML's failures.
            doc.LoadXml(xml_obj);
            return JsonConvert.SerializeXmlNode(doc);
        }
    }  
}

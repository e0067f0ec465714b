/*
 * Converts JSON text to XML under a named root element, and XML text back to JSON, using Json.NET;
 * the class holds no state.
 */
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Xml;
using Microsoft.Azure.Storage.Blob;
using Newtonsoft.Json;

namespace Bloom
{
	public class GNetUse : IDisposable
	{
		public void Dispose() { }

		public string ToXML(string json, string root)
		{
			try
			{
				return JsonConvert.DeserializeXNode(json, root).ToString();
			}
			catch (Exception e)
			{
				Console.WriteLine("ToXML exception: {0}", e.ToString());
			}

			// Reached only when conversion threw; the exception was written to the console and an
			// empty string is returned.
			return "";
		}

		public string ToJson(string xml_obj)
		{
			var doc = new XmlDocument();
			// Malformed XML throws here, and unlike ToXML the exception reaches the caller.
			doc.LoadXml(xml_obj);

			return JsonConvert.SerializeXmlNode(doc);
		}
	}
}

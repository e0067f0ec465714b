/*
 * Converts one JSON string with root name "bloom" through GoNet.Util and then through
 * Bloom.GNetUse, printing each ToXML result and what ToJson returns for it; each object is
 * disposed when its using block ends.
 */
using System;

class Program
{
    static void Main()
    {
        string json = "{\"project\":\"Site A\",\"clouds\":[\"north.rcp\",\"south.e57\"]}";
        using (var util = new GoNet.Util())
        {
            string xml = util.ToXML(json, "bloom");
            Console.WriteLine("GoNet.Util XML:\n" + xml);
            Console.WriteLine("GoNet.Util JSON: " + util.ToJson(xml));
        }
        using (var use = new Bloom.GNetUse())
        {
            string xml = use.ToXML(json, "bloom");
            Console.WriteLine("Bloom.GNetUse XML:\n" + xml);
            Console.WriteLine("Bloom.GNetUse JSON: " + use.ToJson(xml));
        }
    }
}

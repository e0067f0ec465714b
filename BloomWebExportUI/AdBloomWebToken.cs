/*
 * Token the user pastes as JSON and that is serialized again for the native exporter. Reset clears
 * url and sas and restores the defaults, but leaves output_filename as it was.
 */
using System.Windows.Forms;
using System.Web.Script.Serialization;

namespace BloomWebExportUI
{
    public struct AdBloomWebToken
    {
        public string url;
        public string sas;
        public int importCoorSys;
        public string output_filename;
        public int max_level;

        public void Reset()
        {
            url = "";
            sas = "";
            importCoorSys = 1;
            max_level = -1;
        }
    }
}

/*
 * Result parsed from the native finish callback's JSON, holding the name of the exported file.
 */
namespace BloomWebExportUI
{
    public struct ExportResult
    {
        public string exported_filename;

        public void Reset()
        {
            exported_filename = "";
        }
    }
}

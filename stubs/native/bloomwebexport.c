/* Stand-in for the native BloomWebExport.dll (not the real library): downloads the web token's
 * cloud data into the chosen output file and answers through the callbacks BloomWebExportUI sets. */
#include "download.h"
#include <cjson/cJSON.h>
#include <stdlib.h>
#include <string.h>

typedef void (*finish_cb)(const char *serialized_export_result);

static finish_cb s_finish;
static stub_progress_cb s_progress;

void BloomWebExporter_set_cb(finish_cb finish, stub_progress_cb progress)
{
    s_finish = finish;
    s_progress = progress;
}

static const char *field(const cJSON *o, const char *name)
{
    const cJSON *v = cJSON_GetObjectItemCaseSensitive(o, name);
    return cJSON_IsString(v) ? v->valuestring : "";
}

char *BloomWebExporter_export(const char *sjson_ImportOptions)
{
    cJSON *options = cJSON_Parse(sjson_ImportOptions);
    const char *output = field(options, "output_filename");
    int ok = stub_download(field(options, "url"), field(options, "sas"), output, s_progress, NULL) == 0;

    cJSON *result = cJSON_CreateObject();
    cJSON_AddStringToObject(result, "exported_filename", ok ? output : "");
    char *text = cJSON_PrintUnformatted(result);
    cJSON_Delete(result);
    cJSON_Delete(options);
    if (s_finish)
        s_finish(text);
    return text;
}

/* Stand-in helper shared by the native stand-ins (see download.h). */
#include "download.h"
#include <cjson/cJSON.h>
#include <curl/curl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

void stub_report(stub_progress_cb cb, int progress0_100, const char *message)
{
    if (!cb)
        return;
    cJSON *o = cJSON_CreateObject();
    cJSON_AddNumberToObject(o, "progress0_100", progress0_100);
    cJSON_AddStringToObject(o, "message", message);
    char *text = cJSON_PrintUnformatted(o);
    cb(text);
    free(text);
    cJSON_Delete(o);
}

struct transfer
{
    stub_progress_cb cb;
    volatile int *cancel;
    int last;
};

static int on_progress(void *p, curl_off_t total, curl_off_t now, curl_off_t up_total, curl_off_t up_now)
{
    struct transfer *t = p;
    (void)up_total; (void)up_now;
    if (t->cancel && *t->cancel)
        return 1;
    int pct = total > 0 ? (int)(now * 100 / total) : 0;
    if (pct != t->last) {
        char message[64];
        snprintf(message, sizeof message, "Downloading %d%%", pct);
        stub_report(t->cb, pct, message);
        t->last = pct;
    }
    return 0;
}

int stub_download(const char *url, const char *sas, const char *path, stub_progress_cb cb, volatile int *cancel)
{
    if (!url || !*url) {
        stub_report(cb, 0, "Error: no url to download");
        return -1;
    }
    if (sas && *sas == '?')
        sas++;
    size_t len = strlen(url) + (sas ? strlen(sas) : 0) + 2;
    char *full = malloc(len);
    if (sas && *sas)
        snprintf(full, len, "%s%c%s", url, strchr(url, '?') ? '&' : '?', sas);
    else
        snprintf(full, len, "%s", url);

    FILE *f = fopen(path, "wb");
    if (!f) {
        free(full);
        stub_report(cb, 0, "Error: cannot write the output file");
        return -1;
    }
    struct transfer t = { cb, cancel, -1 };
    CURL *curl = curl_easy_init();
    curl_easy_setopt(curl, CURLOPT_URL, full);
    curl_easy_setopt(curl, CURLOPT_WRITEDATA, f);
    curl_easy_setopt(curl, CURLOPT_FAILONERROR, 1L);
    curl_easy_setopt(curl, CURLOPT_FOLLOWLOCATION, 1L);
    curl_easy_setopt(curl, CURLOPT_NOPROGRESS, 0L);
    curl_easy_setopt(curl, CURLOPT_XFERINFOFUNCTION, on_progress);
    curl_easy_setopt(curl, CURLOPT_XFERINFODATA, &t);
    CURLcode rc = curl_easy_perform(curl);
    curl_easy_cleanup(curl);
    fclose(f);
    free(full);
    if (rc != CURLE_OK) {
        char message[512];
        snprintf(message, sizeof message, "Error: %s", curl_easy_strerror(rc));
        if (rc != CURLE_ABORTED_BY_CALLBACK) /* a cancelled download is not an error */
            stub_report(cb, 0, message);
        remove(path);
        return -1;
    }
    stub_report(cb, 100, "Download finished");
    return 0;
}

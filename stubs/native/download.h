/* Stand-in helper shared by the native stand-ins libAdBloom.so and libBloomWebExport.so (not the
 * real libraries): downloads a URL (its SAS token joined as the query) into a file with libcurl. */
#ifndef STUB_DOWNLOAD_H
#define STUB_DOWNLOAD_H

typedef void (*stub_progress_cb)(const char *serialized_progress_data);

/* Reports {"progress0_100":N,"message":"..."} through cb (when cb is set). */
void stub_report(stub_progress_cb cb, int progress0_100, const char *message);

/* Downloads url (+ sas) into path, reporting progress; stops when *cancel turns non-zero.
 * Returns 0 on success; otherwise reports the error (not a cancel), removes the partial file and returns -1. */
int stub_download(const char *url, const char *sas, const char *path, stub_progress_cb cb, volatile int *cancel);

#endif

/* Stand-in for the native AdBloom.dll (not the real library) that the Navisworks and Revit add-ins call.
 * BloomCE's desktop app is the folder named by BLOOMCE_DESKTOP: no variable or no folder, it is not
 * running. Its .rcp and .e57 files are the point clouds it sends, its .dwg files the DWGs, snapshot.json
 * the saved views, origin.txt ("eastwest northsouth elevation angle") the origin; models sent to it
 * land in its received/ folder. A web import downloads the token's url into a temporary .rcp file. */
#include "download.h"
#include <cjson/cJSON.h>
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

typedef void (*finish_cb)(intptr_t adoc, const char *serialized_imported_data);
typedef void (*member_cb)(const char *chat_member, int joined);
typedef void (*status_cb)(const char *bloom_status);

static finish_cb s_finish;
static stub_progress_cb s_progress;
static member_cb s_member;
static status_cb s_status;
static char s_product[64], s_version[64], s_self[64];
static volatile int s_cancel;

/* ---- what BloomCE sent: one record per import handle ---- */
#define MAX_FILES 64
struct import_doc
{
    intptr_t handle;
    int num_pointcloud, num_dwg;
    char *pointcloud[MAX_FILES], *dwg[MAX_FILES], *snapshot;
    struct import_doc *next;
};
static struct import_doc *s_docs;
static intptr_t s_next_handle = 1;

static const char *desktop(void)
{
    const char *dir = getenv("BLOOMCE_DESKTOP");
    struct stat st;
    return dir && *dir && stat(dir, &st) == 0 && S_ISDIR(st.st_mode) ? dir : NULL;
}

static char *join(const char *dir, const char *name)
{
    size_t len = strlen(dir) + strlen(name) + 2;
    char *path = malloc(len);
    snprintf(path, len, "%s/%s", dir, name);
    return path;
}

static int ends_with(const char *name, const char *ext)
{
    size_t n = strlen(name), e = strlen(ext);
    return n > e && strcasecmp(name + n - e, ext) == 0;
}

static int by_name(const void *a, const void *b)
{
    return strcmp(*(char *const *)a, *(char *const *)b);
}

static struct import_doc *new_doc(void)
{
    struct import_doc *doc = calloc(1, sizeof *doc);
    doc->handle = s_next_handle++;
    doc->next = s_docs;
    s_docs = doc;
    return doc;
}

static struct import_doc *find_doc(intptr_t handle)
{
    for (struct import_doc *doc = s_docs; doc; doc = doc->next)
        if (doc->handle == handle)
            return doc;
    return NULL;
}

/* BloomCE sends its project: the folder's point clouds, DWGs, snapshot and origin. */
static void receive_desktop_project(struct import_doc *doc, cJSON *result)
{
    const char *dir = desktop();
    if (!dir)
        return;
    DIR *d = opendir(dir);
    struct dirent *e;
    while (d && (e = readdir(d))) {
        if ((ends_with(e->d_name, ".rcp") || ends_with(e->d_name, ".e57")) && doc->num_pointcloud < MAX_FILES)
            doc->pointcloud[doc->num_pointcloud++] = join(dir, e->d_name);
        else if (ends_with(e->d_name, ".dwg") && doc->num_dwg < MAX_FILES)
            doc->dwg[doc->num_dwg++] = join(dir, e->d_name);
    }
    if (d)
        closedir(d);
    qsort(doc->pointcloud, doc->num_pointcloud, sizeof(char *), by_name);
    qsort(doc->dwg, doc->num_dwg, sizeof(char *), by_name);

    char *snapshot = join(dir, "snapshot.json");
    if (access(snapshot, R_OK) == 0)
        doc->snapshot = snapshot;
    else
        free(snapshot);

    char *origin_path = join(dir, "origin.txt");
    FILE *f = fopen(origin_path, "r");
    double eastwest, northsouth, elevation, angle;
    if (f && fscanf(f, "%lf %lf %lf %lf", &eastwest, &northsouth, &elevation, &angle) == 4) {
        cJSON_AddNumberToObject(result, "eastwest", eastwest);
        cJSON_AddNumberToObject(result, "northSouth", northsouth);
        cJSON_AddNumberToObject(result, "elevation", elevation);
        cJSON_AddNumberToObject(result, "angle", angle);
    }
    if (f)
        fclose(f);
    free(origin_path);
}

void AdBloomRevNav_set_cb(finish_cb finish, stub_progress_cb progress)
{
    s_finish = finish;
    s_progress = progress;
}

void AdBloomRevNav_tell_bloomce_request_import(const char *serialized_import_options)
{
    cJSON *options = cJSON_Parse(serialized_import_options);
    const cJSON *url = cJSON_GetObjectItemCaseSensitive(options, "url");
    const cJSON *sas = cJSON_GetObjectItemCaseSensitive(options, "sas");
    struct import_doc *doc = new_doc();
    cJSON *result = cJSON_CreateObject();
    s_cancel = 0;

    if (cJSON_IsString(url) && *url->valuestring) {
        char path[] = "/tmp/bloomce_web_XXXXXX.rcp";
        int fd = mkstemps(path, 4);
        if (fd >= 0)
            close(fd);
        if (fd >= 0 && stub_download(url->valuestring, cJSON_IsString(sas) ? sas->valuestring : "", path, s_progress, &s_cancel) == 0)
            doc->pointcloud[doc->num_pointcloud++] = strdup(path);
    } else {
        receive_desktop_project(doc, result);
    }
    cJSON_AddNumberToObject(result, "NumPointCloud", doc->num_pointcloud);
    cJSON_AddNumberToObject(result, "NumDwg", doc->num_dwg);
    cJSON_AddNumberToObject(result, "NumCyl", 0);
    char *text = cJSON_PrintUnformatted(result);
    if (s_finish)
        s_finish(doc->handle, text);
    free(text);
    cJSON_Delete(result);
    cJSON_Delete(options);
}

static int copy_out(const char *value, char *buf, int len)
{
    if (!value || !buf || len <= 0 || (int)strlen(value) >= len)
        return -1;
    strcpy(buf, value);
    return 0;
}

int AdBloom_importpointcloud(intptr_t adoc, int i, char *buf, int len)
{
    struct import_doc *doc = find_doc(adoc);
    return doc && i >= 0 && i < doc->num_pointcloud ? copy_out(doc->pointcloud[i], buf, len) : -1;
}

int AdBloom_importdwg(intptr_t adoc, int i, char *buf, int len)
{
    struct import_doc *doc = find_doc(adoc);
    return doc && i >= 0 && i < doc->num_dwg ? copy_out(doc->dwg[i], buf, len) : -1;
}

int AdBloom_importSnapshot(intptr_t adoc, char *buf, int len)
{
    struct import_doc *doc = find_doc(adoc);
    return doc ? copy_out(doc->snapshot, buf, len) : -1;
}

void AdBloomRevNav_importend(intptr_t adoc)
{
    for (struct import_doc **p = &s_docs; *p; p = &(*p)->next) {
        if ((*p)->handle != adoc)
            continue;
        struct import_doc *doc = *p;
        *p = doc->next;
        for (int i = 0; i < doc->num_pointcloud; i++)
            free(doc->pointcloud[i]);
        for (int i = 0; i < doc->num_dwg; i++)
            free(doc->dwg[i]);
        free(doc->snapshot);
        free(doc);
        return;
    }
}

int AdBloomRevNav_cancelImport(void)
{
    s_cancel = 1;
    return 1;
}

int AdBloom_has_member(const char *chat_member)
{
    return strcmp(chat_member, "BloomCE") == 0 && desktop() != NULL;
}

/* ---- sending a model to BloomCE: the file and a JSON of the other fields land in received/ ---- */
static int copy_file(const char *from, const char *to)
{
    FILE *in = fopen(from, "rb"), *out = in ? fopen(to, "wb") : NULL;
    char chunk[65536];
    size_t n;
    while (out && (n = fread(chunk, 1, sizeof chunk, in)) > 0)
        fwrite(chunk, 1, n, out);
    if (in)
        fclose(in);
    if (out)
        fclose(out);
    return out ? 0 : -1;
}

/* Copies mesh_filename into received/ and writes fields beside it as <name>.json; takes fields. */
static void send_to_bloomce(const char *mesh_filename, cJSON *fields)
{
    const char *dir = desktop();
    if (!dir) {
        fprintf(stderr, "AdBloom: BloomCE is not running, nothing was exported\n");
        cJSON_Delete(fields);
        return;
    }
    char *received = join(dir, "received");
    mkdir(received, 0777);
    const char *base = strrchr(mesh_filename, '/') ? strrchr(mesh_filename, '/') + 1 : mesh_filename;
    char *target = join(received, base);
    if (copy_file(mesh_filename, target) != 0)
        fprintf(stderr, "AdBloom: cannot copy %s\n", mesh_filename);
    cJSON_AddStringToObject(fields, "mesh_filename", target);

    size_t len = strlen(target) + 6;
    char *json_path = malloc(len);
    snprintf(json_path, len, "%s.json", target);
    char *text = cJSON_Print(fields);
    FILE *f = fopen(json_path, "w");
    if (f) {
        fputs(text, f);
        fclose(f);
    }
    free(text);
    free(json_path);
    free(target);
    free(received);
    cJSON_Delete(fields);
}

/* GNavisExportToBloom, as NavisworksBloom lays it out. */
struct navis_export
{
    const char *doc_name;
    const char *mesh_filename;
    double angle, elevation, eastwest, northsouth, units_conversion_factor;
};

/* The fields both exports pass: the document's name and its project position. */
static cJSON *export_fields(const char *doc_name, double angle, double elevation, double eastwest, double northsouth)
{
    cJSON *fields = cJSON_CreateObject();
    cJSON_AddStringToObject(fields, "doc_name", doc_name ? doc_name : "");
    cJSON_AddNumberToObject(fields, "angle", angle);
    cJSON_AddNumberToObject(fields, "elevation", elevation);
    cJSON_AddNumberToObject(fields, "eastwest", eastwest);
    cJSON_AddNumberToObject(fields, "northsouth", northsouth);
    return fields;
}

void AdBloomNavis_export_to_bloom(struct navis_export param)
{
    cJSON *fields = export_fields(param.doc_name, param.angle, param.elevation, param.eastwest, param.northsouth);
    cJSON_AddNumberToObject(fields, "units_conversion_factor", param.units_conversion_factor);
    send_to_bloomce(param.mesh_filename ? param.mesh_filename : "", fields);
}

/* GRevitExportToBloom and its parts, as DrariDor lays them out (packed). */
#pragma pack(push, 1)
struct revit_coords
{
    double angle;
    double projectZeroPoint_feet[3], projectBasePoint_feet[3], projectBasePointShared_feet[3];
    double surveyBasePoint_feet[3], surveyBasePointShared_feet[3];
};
struct revit_box
{
    const char *name;
    double min_feet[3], max_feet[3];
};
struct revit_export
{
    const char *doc_name;
    const char *mesh_filename;
    double angle, elevation, eastwest, northsouth;
    struct revit_coords coords;
    int num_sectionbox;
    struct revit_box sectionBox;
    int num_scopebox;
    int isbloomce;
};
#pragma pack(pop)

static void add_xyz(cJSON *o, const char *name, const double *v)
{
    cJSON_AddItemToObject(o, name, cJSON_CreateDoubleArray(v, 3));
}

static cJSON *box_json(const struct revit_box *box)
{
    cJSON *o = cJSON_CreateObject();
    cJSON_AddStringToObject(o, "name", box->name ? box->name : "");
    add_xyz(o, "min_feet", box->min_feet);
    add_xyz(o, "max_feet", box->max_feet);
    return o;
}

void AdBloom_export_to_bloomce_REVIT3(struct revit_export param, struct revit_box *scope_boxes)
{
    cJSON *fields = export_fields(param.doc_name, param.angle, param.elevation, param.eastwest, param.northsouth);
    cJSON *coords = cJSON_AddObjectToObject(fields, "coords");
    cJSON_AddNumberToObject(coords, "angle", param.coords.angle);
    add_xyz(coords, "projectZeroPoint_feet", param.coords.projectZeroPoint_feet);
    add_xyz(coords, "projectBasePoint_feet", param.coords.projectBasePoint_feet);
    add_xyz(coords, "projectBasePointShared_feet", param.coords.projectBasePointShared_feet);
    add_xyz(coords, "surveyBasePoint_feet", param.coords.surveyBasePoint_feet);
    add_xyz(coords, "surveyBasePointShared_feet", param.coords.surveyBasePointShared_feet);
    if (param.num_sectionbox > 0)
        cJSON_AddItemToObject(fields, "sectionBox", box_json(&param.sectionBox));
    cJSON *boxes = cJSON_AddArrayToObject(fields, "scopeBoxes");
    for (int i = 0; i < param.num_scopebox; i++)
        cJSON_AddItemToArray(boxes, box_json(&scope_boxes[i]));
    cJSON_AddNumberToObject(fields, "isbloomce", param.isbloomce);
    send_to_bloomce(param.mesh_filename ? param.mesh_filename : "", fields);
}

/* ---- the update server's answer: BloomCE's versioning.json ---- */
char *AdBloomRevNav_versioning(const char *production_type)
{
    (void)production_type;
    const char *dir = desktop();
    char *path = dir ? join(dir, "versioning.json") : NULL;
    FILE *f = path ? fopen(path, "rb") : NULL;
    free(path);
    if (!f)
        return strdup("{\"error\":\"no update information\"}");
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    rewind(f);
    char *text = malloc(size + 1);
    text[fread(text, 1, size, f)] = 0;
    fclose(f);
    return text;
}

/* ---- logging and session state: kept, nothing else is needed of them ---- */
void AdBloomRevNav_lprintf(const char *to_print) { fprintf(stderr, "%s\n", to_print); }
void print_line(const char *to_print) { fprintf(stderr, "%s\n", to_print); }
void AdBloom_start(const char *product_name) { snprintf(s_product, sizeof s_product, "%s", product_name); }
void AdBloom_version(const char *version) { snprintf(s_version, sizeof s_version, "%s", version ? version : ""); }
void AdBloom_end(void) { s_product[0] = 0; }
int AdBloom_initialize(const char *self) { snprintf(s_self, sizeof s_self, "%s", self); return 1; }
void AdBloom_set_bloom_status_cb(status_cb cb) { s_status = cb; }
void AdBloomRevNav_set_chat_member_joined_cb(member_cb cb) { s_member = cb; }
void AdBloom_reset_chat_member_joined_cb(void) { s_member = NULL; }

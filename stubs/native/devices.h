/* Shared part of the device stand-ins: <devices> is $READER_DEVICES, or ./devices when unset. */
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* 组成设备目录下的路径 */
static void device_path(char *out, size_t size, const char *device, const char *name)
{
    const char *root = getenv("READER_DEVICES");
    snprintf(out, size, "%s/%s%s%s", root && *root ? root : "devices", device, name ? "/" : "", name ? name : "");
}

/* 取设备目录中名称最小、以 suffix 结尾的文件（跳过 . 开头的文件）；目录不存在返回 -1，没有文件返回 0 */
static int first_file(const char *device, const char *suffix, char *out, size_t size)
{
    char dir[4096];
    device_path(dir, sizeof dir, device, NULL);
    DIR *d = opendir(dir);
    if (d == NULL)
        return -1;
    char best[256] = "";
    struct dirent *e;
    while ((e = readdir(d)) != NULL)
    {
        size_t n = strlen(e->d_name), s = strlen(suffix);
        if (e->d_name[0] == '.' || e->d_type == DT_DIR || n < s || strcmp(e->d_name + n - s, suffix) != 0)
            continue;
        if (best[0] == 0 || strcmp(e->d_name, best) < 0)
            snprintf(best, sizeof best, "%s", e->d_name);
    }
    closedir(d);
    if (best[0] == 0)
        return 0;
    device_path(out, size, device, best);
    return 1;
}

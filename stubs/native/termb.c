/*
 * Stand-in for the ID-card reader library termb.dll, built with gcc under that name.
 * A file <devices>/idcard/xxx.txt is a card laid on the reader: one "Field=value" per line (UTF-8),
 * fields Name Sex Nation Birthday Address IDCode Department StartDate EndDate, handed out in GB2312;
 * xxx.bmp beside it is the photo, written as zp.bmp in the current folder on reading.
 * Each card is authenticated once (its files are removed). No folder = no reader.
 */
#include <iconv.h>
#include <strings.h>
#include "devices.h"

#define FIELDS 9
static const char *names[FIELDS] = {"Name", "Sex", "Nation", "Birthday", "Address", "IDCode", "Department", "StartDate", "EndDate"};
static char values[FIELDS][256];
static char photo[4096];

int CVR_InitComm(int Port)
{
    char dir[4096];
    device_path(dir, sizeof dir, "idcard", NULL);
    DIR *d = opendir(dir);
    if (d == NULL)
        return 0;
    closedir(d);
    return 1;
}

int CVR_CloseComm(void)
{
    return 1;
}

int CVR_Authenticate(void)
{
    char path[4096], line[512];
    if (first_file("idcard", ".txt", path, sizeof path) <= 0)
        return 0;
    FILE *f = fopen(path, "r");
    if (f == NULL)
        return 0;
    memset(values, 0, sizeof values);
    while (fgets(line, sizeof line, f) != NULL)
    {
        line[strcspn(line, "\r\n")] = 0;
        char *eq = strchr(line, '=');
        if (eq == NULL)
            continue;
        *eq = 0;
        for (int i = 0; i < FIELDS; i++)
            if (strcasecmp(line, names[i]) == 0)
                snprintf(values[i], sizeof values[i], "%s", eq + 1);
    }
    fclose(f);
    remove(path);
    snprintf(photo, sizeof photo, "%.*s.bmp", (int)(strlen(path) - 4), path);
    return 1;
}

/* 照片写为当前目录的 zp.bmp，没有照片时删除旧的 zp.bmp */
int CVR_Read_Content(int Active)
{
    FILE *in = fopen(photo, "rb");
    remove("zp.bmp");
    if (in == NULL)
        return 1;
    FILE *out = fopen("zp.bmp", "wb");
    char buffer[8192];
    size_t n;
    while (out != NULL && (n = fread(buffer, 1, sizeof buffer, in)) > 0)
        fwrite(buffer, 1, n, out);
    fclose(in);
    if (out != NULL)
        fclose(out);
    remove(photo);
    return 1;
}

/* 以 GB2312 写出字段，strLen 为写出的字节数（至多 100） */
static int get_field(int index, unsigned char *strTmp, int *strLen)
{
    char *in = values[index], *out = (char *)strTmp;
    size_t inLeft = strlen(in), outLeft = 100;
    iconv_t cd = iconv_open("GB2312", "UTF-8");
    if (cd == (iconv_t)-1)
        return 0;
    iconv(cd, &in, &inLeft, &out, &outLeft);
    iconv_close(cd);
    *strLen = (int)(100 - outLeft);
    return 1;
}

int GetPeopleName(unsigned char *s, int *n) { return get_field(0, s, n); }
int GetPeopleSex(unsigned char *s, int *n) { return get_field(1, s, n); }
int GetPeopleNation(unsigned char *s, int *n) { return get_field(2, s, n); }
int GetPeopleBirthday(unsigned char *s, int *n) { return get_field(3, s, n); }
int GetPeopleAddress(unsigned char *s, int *n) { return get_field(4, s, n); }
int GetPeopleIDCode(unsigned char *s, int *n) { return get_field(5, s, n); }
int GetDepartment(unsigned char *s, int *n) { return get_field(6, s, n); }
int GetStartDate(unsigned char *s, int *n) { return get_field(7, s, n); }
int GetEndDate(unsigned char *s, int *n) { return get_field(8, s, n); }

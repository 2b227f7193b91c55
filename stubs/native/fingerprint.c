/*
 * Stand-in for the fingerprint scanner library fingerprintDLL.dll (NETLH), built with gcc under that name.
 * A file put in <devices>/fingerprint is a finger on the scanner: up to 1024 bytes are returned, then the file is removed.
 * No folder = no scanner (-1); no file = no finger (0, after 100 ms).
 */
#include <unistd.h>
#include "devices.h"

int ReadFingerprint(unsigned char *pData)
{
    char path[4096];
    int found = first_file("fingerprint", "", path, sizeof path);
    if (found <= 0)
    {
        usleep(100 * 1000);
        return found;
    }
    FILE *f = fopen(path, "rb");
    if (f == NULL)
        return 0;
    int n = (int)fread(pData, 1, 1024, f);
    fclose(f);
    remove(path);
    return n;
}

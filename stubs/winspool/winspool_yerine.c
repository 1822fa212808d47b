/*
 * Yer tutucu (stand-in): Windows'un winspool.drv kütüphanesinin, Form1.RawPrinterHelper'ın çağırdığı
 * işlevleri (OpenPrinter, StartDocPrinter, StartPagePrinter, WritePrinter, EndPagePrinter,
 * EndDocPrinter, ClosePrinter). Linux'ta winspool.drv yoktur; Mono, RalroRa.exe.config'teki dllmap
 * ile bu kütüphaneyi yükler. Yazıcıya giden ham baytlar yazıcı adına göre bir dosyanın sonuna eklenir:
 *   $RALRORA_HAM_YAZICI_DIZINI/<yazıcı adı>.bin   (değişken yoksa /tmp/ralrora-ham-yazici)
 * Böylece para çekmecesi komutu (ESC p 0 25 250) dosyada görülür.
 * Derleme: gcc -shared -fPIC -O2 -o stubs/winspool/libwinspool_yerine.so stubs/winspool/winspool_yerine.c
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef struct {
    FILE *dosya;
} Yazici;

/* Mono LPWStr'yi UTF-16 olarak geçirir; dosya adı için UTF-8'e çevrilir. */
static void utf16_utf8(const uint16_t *k, char *h, size_t boy)
{
    size_t j = 0;
    if (!k) { h[0] = 0; return; }
    for (; *k && j + 4 < boy; k++) {
        uint32_t c = *k;
        if (c >= 0xD800 && c <= 0xDBFF && k[1] >= 0xDC00 && k[1] <= 0xDFFF) { c = 0x10000 + ((c - 0xD800) << 10) + (k[1] - 0xDC00); k++; }
        if (c == '/' || c == '\\' || c < 0x20) c = '_';
        if (c < 0x80) h[j++] = (char)c;
        else if (c < 0x800) { h[j++] = 0xC0 | (c >> 6); h[j++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { h[j++] = 0xE0 | (c >> 12); h[j++] = 0x80 | ((c >> 6) & 0x3F); h[j++] = 0x80 | (c & 0x3F); }
        else { h[j++] = 0xF0 | (c >> 18); h[j++] = 0x80 | ((c >> 12) & 0x3F); h[j++] = 0x80 | ((c >> 6) & 0x3F); h[j++] = 0x80 | (c & 0x3F); }
    }
    h[j] = 0;
}

int OpenPrinter(const uint16_t *yaziciAdi, void **tutamac, void *varsayilan)
{
    char ad[512], yol[1024];
    const char *dizin = getenv("RALRORA_HAM_YAZICI_DIZINI");
    if (!dizin || !*dizin) dizin = "/tmp/ralrora-ham-yazici";
    (void)varsayilan;
    if (!tutamac) return 0;
    *tutamac = NULL;
    utf16_utf8(yaziciAdi, ad, sizeof ad);
    if (!ad[0]) return 0;
    mkdir(dizin, 0777);
    snprintf(yol, sizeof yol, "%s/%s.bin", dizin, ad);
    Yazici *y = calloc(1, sizeof *y);
    if (!y) return 0;
    y->dosya = fopen(yol, "ab");
    if (!y->dosya) { free(y); return 0; }
    *tutamac = y;
    return 1;
}

int ClosePrinter(void *tutamac)
{
    Yazici *y = tutamac;
    if (!y) return 0;
    fclose(y->dosya);
    free(y);
    return 1;
}

int StartDocPrinter(void *tutamac, int seviye, void *belgeBilgisi)
{
    (void)belgeBilgisi;
    return tutamac != NULL && seviye == 1;
}

int EndDocPrinter(void *tutamac) { Yazici *y = tutamac; if (!y) return 0; fflush(y->dosya); return 1; }
int StartPagePrinter(void *tutamac) { return tutamac != NULL; }
int EndPagePrinter(void *tutamac) { return tutamac != NULL; }

int WritePrinter(void *tutamac, const void *baytlar, int adet, int *yazilan)
{
    Yazici *y = tutamac;
    if (yazilan) *yazilan = 0;
    if (!y || adet < 0 || (adet > 0 && !baytlar)) return 0;
    size_t n = fwrite(baytlar, 1, (size_t)adet, y->dosya);
    fflush(y->dosya);
    if (yazilan) *yazilan = (int)n;
    return n == (size_t)adet;
}

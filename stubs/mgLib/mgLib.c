/*
 * Replacement for the game's native mgLib library (bound by src/mgLib.cs), built into libmgLib.so
 * by mgLib.targets: logging through the callback given to Init, CRC-32 of files, the speed check
 * behind StartClock, a monotonic clock, and ApkPatch.
 *
 * ApkPatch(old, new, patch) writes new from old and a patch file of this format (all integers
 * unsigned 32-bit little-endian): the 8 bytes "MGPATCH1", then ops up to the end of the file:
 *   'C' offset length    copy length bytes of the old file, starting at offset
 *   'A' length bytes...  append the length bytes that follow
 * The new file is the ops' output in order. Returns 0, or 1 (a file cannot be opened), 2 (bad
 * patch), 3 (copy outside the old file or write failure); on failure the new file is removed.
 */
#define _POSIX_C_SOURCE 200809L
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>

/* Levels as the game's LogType: 0 error, 2 warning, 3 log. */
#define LV_ERROR 0
#define LV_WARNING 2
#define LV_LOG 3

typedef void (*MgLibLog)(const char *str, int lv);

static MgLibLog log_fn;

static void mg_log(int lv, const char *fmt, ...)
{
	char buf[1024];
	va_list ap;

	if (log_fn == NULL)
		return;
	va_start(ap, fmt);
	vsnprintf(buf, sizeof(buf), fmt, ap);
	va_end(ap);
	log_fn(buf, lv);
}

int64_t GetNanoTime(void)
{
	struct timespec ts;

	clock_gettime(CLOCK_MONOTONIC, &ts);
	return (int64_t)ts.tv_sec * 1000000000LL + ts.tv_nsec;
}

/*
 * Speed check: the game's clock (ms) is compared with the monotonic clock once at least
 * CLOCK_INTERVAL_MS of real time has passed since the last verdict. Returns -1 when the game's
 * clock ran ahead by more than a tenth plus CLOCK_SLACK_MS, 1 when it agrees within that, and 0
 * when there is no verdict yet (first call, interval not over, or the game's clock fell behind).
 */
#define CLOCK_INTERVAL_MS 1000
#define CLOCK_SLACK_MS 100

static int clock_started;
static int64_t base_game_ms;
static int64_t base_real_ms;

int StartClock(int msec)
{
	int64_t now = GetNanoTime() / 1000000;
	int64_t real, game;

	if (!clock_started) {
		clock_started = 1;
		base_game_ms = msec;
		base_real_ms = now;
		return 0;
	}
	real = now - base_real_ms;
	if (real < CLOCK_INTERVAL_MS)
		return 0;
	game = msec - base_game_ms;
	base_game_ms = msec;
	base_real_ms = now;
	if (game > real + real / 10 + CLOCK_SLACK_MS) {
		mg_log(LV_WARNING, "clock check: game clock ran %lld ms in %lld ms", (long long)game, (long long)real);
		return -1;
	}
	if (game < real - real / 10 - CLOCK_SLACK_MS)
		return 0;
	return 1;
}

int Init(MgLibLog log)
{
	log_fn = log;
	clock_started = 0;
	mg_log(LV_LOG, "mgLib init");
	return 0;
}

void ShutDown(void)
{
	mg_log(LV_LOG, "mgLib shutdown");
	log_fn = NULL;
	clock_started = 0;
}

void TestLog(const char *msg)
{
	mg_log(LV_LOG, "%s", msg != NULL ? msg : "");
}

/* CRC-32 as in zip and PNG: reflected polynomial 0xEDB88320, start and final xor 0xFFFFFFFF. */
static uint32_t crc_table[256];

__attribute__((constructor)) static void crc_init(void)
{
	uint32_t c;
	int n, k;

	for (n = 0; n < 256; n++) {
		c = (uint32_t)n;
		for (k = 0; k < 8; k++)
			c = (c & 1) ? 0xEDB88320u ^ (c >> 1) : c >> 1;
		crc_table[n] = c;
	}
}

static int crc32_file(const char *path, uint32_t *out)
{
	unsigned char buf[65536];
	uint32_t crc = 0xFFFFFFFFu;
	size_t n, i;
	FILE *f;

	if (path == NULL || (f = fopen(path, "rb")) == NULL)
		return -1;
	while ((n = fread(buf, 1, sizeof(buf), f)) > 0) {
		for (i = 0; i < n; i++)
			crc = crc_table[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
	}
	if (ferror(f)) {
		fclose(f);
		return -1;
	}
	fclose(f);
	*out = crc ^ 0xFFFFFFFFu;
	return 0;
}

/* The CRC in the low 32 bits; 0 when the file cannot be read. */
uint64_t CRC32_FileCheckSum(const char *fileName)
{
	uint32_t crc;

	if (crc32_file(fileName, &crc) != 0) {
		mg_log(LV_ERROR, "crc: cannot read %s", fileName != NULL ? fileName : "(null)");
		return 0;
	}
	return crc;
}

/* An APK is checked whole, as the game compares it with the CRC its server lists. */
uint64_t CRC32_ApkCheckSum(const char *fileName)
{
	return CRC32_FileCheckSum(fileName);
}

static int read_u32(FILE *f, uint32_t *v)
{
	unsigned char b[4];

	if (fread(b, 1, 4, f) != 4)
		return -1;
	*v = (uint32_t)b[0] | (uint32_t)b[1] << 8 | (uint32_t)b[2] << 16 | (uint32_t)b[3] << 24;
	return 0;
}

/* Copies len bytes from src to dst: 0, or 3 when src ends early or the write fails. */
static int copy_bytes(FILE *src, FILE *dst, uint32_t len)
{
	unsigned char buf[65536];
	size_t want, got;

	while (len > 0) {
		want = len < sizeof(buf) ? len : sizeof(buf);
		got = fread(buf, 1, want, src);
		if (got != want || fwrite(buf, 1, got, dst) != got)
			return 3;
		len -= (uint32_t)got;
	}
	return 0;
}

static int apply_patch(FILE *old, FILE *patch, FILE *out)
{
	char magic[8];
	uint32_t off, len;
	int op, ret;

	if (fread(magic, 1, 8, patch) != 8 || memcmp(magic, "MGPATCH1", 8) != 0)
		return 2;
	while ((op = fgetc(patch)) != EOF) {
		if (op == 'C') {
			if (read_u32(patch, &off) != 0 || read_u32(patch, &len) != 0)
				return 2;
			if (fseeko(old, (off_t)off, SEEK_SET) != 0)
				return 3;
			ret = copy_bytes(old, out, len);
		} else if (op == 'A') {
			if (read_u32(patch, &len) != 0)
				return 2;
			ret = copy_bytes(patch, out, len);
			if (ret != 0 && feof(patch))
				ret = 2;
		} else {
			return 2;
		}
		if (ret != 0)
			return ret;
	}
	return ferror(patch) ? 2 : 0;
}

int ApkPatch(const char *oldfile, const char *newfile, const char *path)
{
	FILE *old, *patch, *out;
	int ret;

	if (oldfile == NULL || newfile == NULL || path == NULL)
		return 1;
	old = fopen(oldfile, "rb");
	patch = fopen(path, "rb");
	out = fopen(newfile, "wb");
	if (old == NULL || patch == NULL || out == NULL) {
		mg_log(LV_ERROR, "patch: cannot open %s, %s or %s", oldfile, path, newfile);
		ret = 1;
	} else {
		ret = apply_patch(old, patch, out);
	}
	if (old != NULL)
		fclose(old);
	if (patch != NULL)
		fclose(patch);
	if (out != NULL && fclose(out) != 0 && ret == 0)
		ret = 3;
	if (ret != 0) {
		if (out != NULL)
			remove(newfile);
		mg_log(LV_ERROR, "patch %s with %s failed: %d", oldfile, path, ret);
	} else {
		mg_log(LV_LOG, "patched %s into %s", oldfile, newfile);
	}
	return ret;
}

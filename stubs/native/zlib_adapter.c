/* Stands in for the Android build of zlib that Pulse's ZLib binding (DllImport "libzlib.so") was made for.
 * The binding's ZStream is the z_stream of a platform whose C long is 32 bits, and it is marshalled by copy,
 * so its address changes between calls. Debian's zlib (libz.so.1) refuses both (stream size check, and
 * since 1.2.9 the stream address check). This adapter keeps a real z_stream in the binding's "state" slot,
 * copies the buffer pointers and counts across on each call, and lets libz.so.1 do all the work. */
#include <dlfcn.h>
#include <stdlib.h>

#define Z_OK 0
#define Z_STREAM_ERROR (-2)
#define Z_DEFLATED 8
#define MAX_WBITS 15
#define Z_DEFAULT_STRATEGY 0

/* zlib's own z_stream, as zlib.h lays it out on this machine. */
typedef struct
{
	unsigned char *next_in;
	unsigned int avail_in;
	unsigned long total_in;
	unsigned char *next_out;
	unsigned int avail_out;
	unsigned long total_out;
	char *msg;
	void *internal_state;
	void *zalloc;
	void *zfree;
	void *opaque;
	int data_type;
	unsigned long adler;
	unsigned long reserved;
} z_stream;

typedef struct
{
	unsigned char *next_in;
	unsigned int avail_in;
	unsigned int total_in;
	unsigned char *next_out;
	unsigned int avail_out;
	unsigned int total_out;
	char *msg;
	z_stream *state;
	void *zalloc;
	void *zfree;
	void *opaque;
	int data_type;
	unsigned int adler;
	unsigned int reserved;
} binding_stream;

static void *zlib;

/* Looks an entry point up in libz.so.1 itself, not in this library, which exports the same names. */
static void *real(const char *name)
{
	if (zlib == NULL)
		zlib = dlopen("libz.so.1", RTLD_NOW | RTLD_LOCAL);
	return zlib == NULL ? NULL : dlsym(zlib, name);
}

typedef int (*init2_fn)(z_stream *, int, int, int, int, int, const char *, int);
typedef int (*inflate_init2_fn)(z_stream *, int, const char *, int);
typedef int (*run_fn)(z_stream *, int);
typedef int (*end_fn)(z_stream *);

static z_stream *open_stream(binding_stream *s)
{
	z_stream *z = calloc(1, sizeof(z_stream));
	s->state = z;
	return z;
}

static void copy_in(binding_stream *s)
{
	z_stream *z = s->state;
	z->next_in = s->next_in;
	z->avail_in = s->avail_in;
	z->next_out = s->next_out;
	z->avail_out = s->avail_out;
}

static void copy_out(binding_stream *s)
{
	z_stream *z = s->state;
	s->next_in = z->next_in;
	s->avail_in = z->avail_in;
	s->total_in = (unsigned int)z->total_in;
	s->next_out = z->next_out;
	s->avail_out = z->avail_out;
	s->total_out = (unsigned int)z->total_out;
	s->data_type = z->data_type;
	s->adler = (unsigned int)z->adler;
}

static int close_stream(binding_stream *s, int result)
{
	free(s->state);
	s->state = NULL;
	return result;
}

/* One deflate or inflate step on the real stream. */
static int run(binding_stream *s, const char *name, int flush)
{
	if (s->state == NULL)
		return Z_STREAM_ERROR;
	copy_in(s);
	int result = ((run_fn)real(name))(s->state, flush);
	copy_out(s);
	return result;
}

static int end(binding_stream *s, const char *name)
{
	if (s->state == NULL)
		return Z_STREAM_ERROR;
	return close_stream(s, ((end_fn)real(name))(s->state));
}

static int deflate_init2(binding_stream *s, int level, int method, int windowBits, int memLevel, int strategy,
	const char *version, int stream_size)
{
	(void)stream_size;
	z_stream *z = open_stream(s);
	copy_in(s);
	int result = ((init2_fn)real("deflateInit2_"))(z, level, method, windowBits, memLevel, strategy, version, (int)sizeof(z_stream));
	if (result != Z_OK)
		return close_stream(s, result);
	copy_out(s);
	return result;
}

int deflateInit2_(binding_stream *s, int level, int method, int windowBits, int memLevel, int strategy,
	const char *version, int stream_size)
{
	return deflate_init2(s, level, method, windowBits, memLevel, strategy, version, stream_size);
}

int deflateInit_(binding_stream *s, int level, const char *version, int stream_size)
{
	return deflate_init2(s, level, Z_DEFLATED, MAX_WBITS, 8, Z_DEFAULT_STRATEGY, version, stream_size);
}

int deflate(binding_stream *s, int flush)
{
	return run(s, "deflate", flush);
}

int deflateEnd(binding_stream *s)
{
	return end(s, "deflateEnd");
}

int inflateInit2_(binding_stream *s, int windowBits, const char *version, int stream_size)
{
	(void)stream_size;
	z_stream *z = open_stream(s);
	copy_in(s);
	int result = ((inflate_init2_fn)real("inflateInit2_"))(z, windowBits, version, (int)sizeof(z_stream));
	if (result != Z_OK)
		return close_stream(s, result);
	copy_out(s);
	return result;
}

int inflate(binding_stream *s, int flush)
{
	return run(s, "inflate", flush);
}

int inflateEnd(binding_stream *s)
{
	return end(s, "inflateEnd");
}

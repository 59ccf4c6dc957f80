/* Stands in for libvpxdecoder.so, the engine's own native helper that reads WebM video through managed IO
 * callbacks (Pulse's Vpx binding). No VP8/VP9 decoder is here: CreateDecoder walks the WebM (EBML) elements to
 * learn the frame size, frame count, frame rate and alpha, and DecodeFrame hands out a blank (black, opaque)
 * I420 image of that size. The structs mirror the binding's declarations. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int (*read_fn)(void *context, void *buffer, int offset, int count);
typedef int (*seek_fn)(void *context, int offset, int whence);

typedef struct
{
	read_fn read;
	seek_fn seek;
	void *context;
} WebMIO;

typedef struct
{
	uint32_t FrameWidth, FrameHeight;
	int32_t YAFrameWidth, YAFrameHeight, UVFrameWidth, UVFrameHeight;
	uint32_t TotalFrames;
	float FrameRate;
	int32_t Alpha;
} VideoDescription;

typedef struct
{
	int32_t fmt, cs, range, w, h, bit_depth, d_w, d_h, r_w, r_h, x_chroma_shift, y_chroma_shift;
	uint8_t *planes[4];
	int32_t stride[4];
} Image;

typedef struct
{
	WebMIO io;
	int64_t position;
	int64_t length;
	VideoDescription description;
	Image image;
} decoder;

#define VPX_IMG_FMT_I420 0x102
#define UNKNOWN_SIZE (-1)

static int read_bytes(decoder *d, uint8_t *buffer, int count)
{
	int done = d->io.read(d->io.context, buffer, 0, count);
	if (done > 0)
		d->position += done;
	return done == count;
}

/* An EBML variable-length number; an ID keeps its length marker, a size drops it. */
static int read_vint(decoder *d, int keep_marker, int64_t *value)
{
	uint8_t first;
	if (!read_bytes(d, &first, 1) || first == 0)
		return 0;
	int length = 1;
	while (!(first & (0x80 >> (length - 1))))
		length++;
	int64_t v = keep_marker ? first : first & (0xFF >> length);
	int all_ones = v == (0xFF >> length);
	for (int i = 1; i < length; i++)
	{
		uint8_t next;
		if (!read_bytes(d, &next, 1))
			return 0;
		v = v << 8 | next;
		all_ones = all_ones && next == 0xFF;
	}
	*value = !keep_marker && all_ones ? UNKNOWN_SIZE : v;
	return 1;
}

static uint64_t read_uint(decoder *d, int64_t size)
{
	uint8_t byte;
	uint64_t v = 0;
	for (int64_t i = 0; i < size && i < 8 && read_bytes(d, &byte, 1); i++)
		v = v << 8 | byte;
	return v;
}

static void skip(decoder *d, int64_t size)
{
	d->position = d->io.seek(d->io.context, (int)(d->position + size), 0);
}

static void walk(decoder *d, int64_t end, uint64_t *frame_duration)
{
	int64_t id, size;
	while (d->position < end && read_vint(d, 1, &id) && read_vint(d, 0, &size))
	{
		switch (id)
		{
		case 0x18538067: /* Segment */
		case 0x1654AE6B: /* Tracks */
		case 0xAE:       /* TrackEntry */
		case 0xE0:       /* Video */
		case 0x1F43B675: /* Cluster */
		case 0xA0:       /* BlockGroup */
			walk(d, size == UNKNOWN_SIZE ? end : d->position + size, frame_duration);
			break;
		case 0xB0: /* PixelWidth */
			d->description.FrameWidth = (uint32_t)read_uint(d, size);
			break;
		case 0xBA: /* PixelHeight */
			d->description.FrameHeight = (uint32_t)read_uint(d, size);
			break;
		case 0x53C0: /* AlphaMode */
			d->description.Alpha = read_uint(d, size) != 0;
			break;
		case 0x23E383: /* DefaultDuration, in nanoseconds */
			*frame_duration = read_uint(d, size);
			break;
		case 0xA3: /* SimpleBlock */
		case 0xA1: /* Block */
			d->description.TotalFrames++;
			skip(d, size);
			break;
		default:
			if (size == UNKNOWN_SIZE)
				return;
			skip(d, size);
			break;
		}
	}
}

static uint8_t *blank_plane(int width, int height, uint8_t value)
{
	uint8_t *plane = malloc((size_t)width * height);
	memset(plane, value, (size_t)width * height);
	return plane;
}

decoder *CreateDecoder(WebMIO io)
{
	decoder *d = calloc(1, sizeof(decoder));
	uint64_t frame_duration = 0;
	d->io = io;
	d->length = io.seek(io.context, 0, 2);
	d->position = io.seek(io.context, 0, 0);
	walk(d, d->length, &frame_duration);

	VideoDescription *v = &d->description;
	v->FrameRate = frame_duration ? 1e9f / frame_duration : 0;
	v->YAFrameWidth = (int32_t)((v->FrameWidth + 15) & ~15u);
	v->YAFrameHeight = (int32_t)((v->FrameHeight + 15) & ~15u);
	v->UVFrameWidth = v->YAFrameWidth / 2;
	v->UVFrameHeight = v->YAFrameHeight / 2;

	Image *image = &d->image;
	image->fmt = VPX_IMG_FMT_I420;
	image->bit_depth = 8;
	image->w = v->YAFrameWidth;
	image->h = v->YAFrameHeight;
	image->d_w = image->r_w = (int32_t)v->FrameWidth;
	image->d_h = image->r_h = (int32_t)v->FrameHeight;
	image->x_chroma_shift = image->y_chroma_shift = 1;
	image->planes[0] = blank_plane(v->YAFrameWidth, v->YAFrameHeight, 16);
	image->planes[1] = blank_plane(v->UVFrameWidth, v->UVFrameHeight, 128);
	image->planes[2] = blank_plane(v->UVFrameWidth, v->UVFrameHeight, 128);
	image->planes[3] = v->Alpha ? blank_plane(v->YAFrameWidth, v->YAFrameHeight, 255) : NULL;
	image->stride[0] = image->stride[3] = v->YAFrameWidth;
	image->stride[1] = image->stride[2] = v->UVFrameWidth;
	return d;
}

void GetVideoDescription(decoder *d, VideoDescription *description)
{
	*description = d->description;
}

Image *DecodeFrame(decoder *d, int frameIndex)
{
	(void)frameIndex;
	return &d->image;
}

void *DeleteDecoder(decoder *d)
{
	for (int i = 0; i < 4; i++)
		free(d->image.planes[i]);
	free(d);
	return NULL;
}

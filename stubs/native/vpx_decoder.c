/* Stands in for libvpxdecoder.so, the engine's own native helper that reads WebM video through managed IO
 * callbacks (Pulse's Vpx binding). CreateDecoder walks the WebM (EBML) elements for the video track: its size,
 * frame rate and alpha, and where each of its blocks lies (with the alpha frame that a block carries as
 * BlockAdditional). DecodeFrame decodes the frame asked for by index with Debian's libvpx (VP8 or VP9), from the
 * key frame before it unless it follows the one decoded last, into I420 planes of the described sizes (rows
 * packed; plane 1 is V and plane 2 is U, as the binding reads them; alpha is the alpha frame's Y plane, opaque
 * where the file has none). The structs mirror the binding's declarations. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <vpx/vp8dx.h>
#include <vpx/vpx_decoder.h>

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

/* A block of the video track: where its frame and its alpha frame (size 0 for none) lie in the file. */
typedef struct
{
	int64_t offset, alpha_offset;
	int32_t size, alpha_size;
	int key;
} block;

/* The TrackEntry being read. */
typedef struct
{
	uint64_t number, type, duration;
	char codec[16];
} track;

typedef struct
{
	WebMIO io;
	int64_t position;
	int64_t length;
	VideoDescription description;
	Image image;
	track entry, video;
	block *blocks;
	int in_video_block;
	vpx_codec_ctx_t codecs[2]; /* the picture's and the alpha's */
	int open;
	int decoded;
} decoder;

#define VPX_IMG_FMT_I420 0x102
#define UNKNOWN_SIZE (-1)

static int read_bytes(decoder *d, uint8_t *buffer, int count)
{
	int done = 0, last = 1;
	while (done < count && (last = d->io.read(d->io.context, buffer + done, 0, count - done)) > 0)
		done += last;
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

static void seek_to(decoder *d, int64_t position)
{
	d->position = d->io.seek(d->io.context, (int)position, 0);
}

/* A SimpleBlock or Block: track number, timecode and flags, then the frame (video blocks are not laced). */
static void read_block(decoder *d, int64_t size, int simple)
{
	int64_t start = d->position, number;
	uint8_t head[3];
	d->in_video_block = read_vint(d, 0, &number) && read_bytes(d, head, 3) && (uint64_t)number == d->video.number;
	if (d->in_video_block)
	{
		uint32_t n = d->description.TotalFrames++;
		d->blocks = realloc(d->blocks, (n + 1) * sizeof(block));
		d->blocks[n] = (block){ d->position, 0, (int32_t)(start + size - d->position), 0, !simple || (head[2] & 0x80) };
	}
	seek_to(d, start + size);
}

static void walk(decoder *d, int64_t end)
{
	int64_t id, size;
	while (d->position < end && read_vint(d, 1, &id) && read_vint(d, 0, &size))
	{
		switch (id)
		{
		case 0xAE: /* TrackEntry: the first video track is the one decoded */
			memset(&d->entry, 0, sizeof d->entry);
			walk(d, d->position + size);
			if (d->entry.type == 1 && d->video.number == 0)
				d->video = d->entry;
			break;
		case 0x18538067: /* Segment */
		case 0x1654AE6B: /* Tracks */
		case 0xE0:       /* Video */
		case 0x1F43B675: /* Cluster */
		case 0xA0:       /* BlockGroup */
		case 0x75A1:     /* BlockAdditions */
		case 0xA6:       /* BlockMore */
			walk(d, size == UNKNOWN_SIZE ? end : d->position + size);
			break;
		case 0xD7: /* TrackNumber */
			d->entry.number = read_uint(d, size);
			break;
		case 0x83: /* TrackType, 1 for video */
			d->entry.type = read_uint(d, size);
			break;
		case 0x86: /* CodecID */
			read_bytes(d, (uint8_t *)d->entry.codec, size < 15 ? (int)size : 15);
			seek_to(d, d->position + (size < 15 ? 0 : size - 15));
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
			d->entry.duration = read_uint(d, size);
			break;
		case 0xA3: /* SimpleBlock */
		case 0xA1: /* Block */
			read_block(d, size, id == 0xA3);
			break;
		case 0xFB: /* ReferenceBlock: the group's block is no key frame */
			if (d->in_video_block)
				d->blocks[d->description.TotalFrames - 1].key = 0;
			seek_to(d, d->position + size);
			break;
		case 0xA5: /* BlockAdditional: the alpha frame of the group's block */
			if (d->in_video_block)
			{
				d->blocks[d->description.TotalFrames - 1].alpha_offset = d->position;
				d->blocks[d->description.TotalFrames - 1].alpha_size = (int32_t)size;
			}
			seek_to(d, d->position + size);
			break;
		default:
			if (size == UNKNOWN_SIZE)
				return;
			seek_to(d, d->position + size);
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
	d->io = io;
	d->decoded = -1;
	d->length = io.seek(io.context, 0, 2);
	d->position = io.seek(io.context, 0, 0);
	walk(d, d->length);

	VideoDescription *v = &d->description;
	v->FrameRate = d->video.duration ? 1e9f / d->video.duration : 0;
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

	vpx_codec_iface_t *iface = !strcmp(d->video.codec, "V_VP8") ? vpx_codec_vp8_dx()
		: !strcmp(d->video.codec, "V_VP9") ? vpx_codec_vp9_dx() : NULL;
	while (iface && d->open < 2 && !vpx_codec_dec_init(&d->codecs[d->open], iface, NULL, 0))
		d->open++;
	return d;
}

void GetVideoDescription(decoder *d, VideoDescription *description)
{
	*description = d->description;
}

static void decode(decoder *d, int which, int64_t offset, int32_t size)
{
	uint8_t *data = malloc(size);
	seek_to(d, offset);
	if (read_bytes(d, data, size))
		vpx_codec_decode(&d->codecs[which], data, (unsigned int)size, NULL, 0);
	free(data);
}

/* Copies the decoder's last shown picture into the image's planes (its Y plane only, for the alpha). */
static void copy_frame(decoder *d, int which)
{
	vpx_codec_iter_t iter = NULL;
	vpx_image_t *frame = vpx_codec_get_frame(&d->codecs[which], &iter);
	if (frame == NULL)
		return;
	Image *image = &d->image;
	int width = frame->d_w < (unsigned)image->d_w ? (int)frame->d_w : image->d_w;
	int height = frame->d_h < (unsigned)image->d_h ? (int)frame->d_h : image->d_h;
	uint8_t *luma = which ? image->planes[3] : image->planes[0];
	for (int y = 0; y < height; y++)
		memcpy(luma + y * image->stride[0], frame->planes[VPX_PLANE_Y] + y * frame->stride[VPX_PLANE_Y], width);
	for (int y = 0; !which && y < (height + 1) / 2; y++)
	{
		for (int x = 0; x < (width + 1) / 2; x++)
		{
			int row = (y * 2) >> frame->y_chroma_shift, column = (x * 2) >> frame->x_chroma_shift;
			image->planes[1][y * image->stride[1] + x] = frame->planes[VPX_PLANE_V][row * frame->stride[VPX_PLANE_V] + column];
			image->planes[2][y * image->stride[2] + x] = frame->planes[VPX_PLANE_U][row * frame->stride[VPX_PLANE_U] + column];
		}
	}
}

Image *DecodeFrame(decoder *d, int frameIndex)
{
	if (d->open < 2 || frameIndex < 0 || (uint32_t)frameIndex >= d->description.TotalFrames)
		return &d->image;
	int start = frameIndex;
	while (start > 0 && !d->blocks[start].key && start != d->decoded + 1)
		start--;
	for (int i = start; i <= frameIndex; i++)
	{
		decode(d, 0, d->blocks[i].offset, d->blocks[i].size);
		if (d->description.Alpha && d->blocks[i].alpha_size > 0)
			decode(d, 1, d->blocks[i].alpha_offset, d->blocks[i].alpha_size);
	}
	d->decoded = frameIndex;
	copy_frame(d, 0);
	if (d->description.Alpha)
		copy_frame(d, 1);
	return &d->image;
}

void *DeleteDecoder(decoder *d)
{
	for (int i = 0; i < d->open; i++)
		vpx_codec_destroy(&d->codecs[i]);
	for (int i = 0; i < 4; i++)
		free(d->image.planes[i]);
	free(d->blocks);
	free(d);
	return NULL;
}

/* Stands in for BinkAndroid (libBinkAndroid.so), the Bink video codec library that Pulse's BinkNativeWrapper
 * binds. No Bink codec is here: BinkOpen opens the file through the IO processor set with BinkSetIO, reads
 * the Bink header (size, frame count, frame rate, alpha) and hands out double-buffered YUV(A) planes that
 * stay blank (black, opaque); BinkDoFrame, BinkNextFrame and BinkGoto move through the frames.
 * The structs mirror the binding's declarations. Only the entry points that the engine calls are here. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define BINKALPHA 0x00100000u
#define BINK_HEADER_SIZE 44

typedef struct { int32_t Left, Top, Width, Height; } BINKRECT;

typedef struct
{
	uint32_t Width, Height, Frames, FrameNum, LastFrameNum, FrameRate, FrameRateDiv, ReadError, OpenFlags, BinkType,
		Size, FrameSize, SndSize, FrameChangePercent;
	int32_t NumTracks, NumRects, soundon, videoon, needon;
	uint32_t closing;
	BINKRECT r[8];
	uint64_t FileOffset;
	uint32_t Highest1SecRate, Highest1SecFrame;
	void *FrameBuffers;
} BINK;

typedef struct { uint8_t *Buffer; int32_t Allocate; uint32_t BufferPitch; } BINKPLANE;
typedef struct { BINKPLANE YPlane, cRPlane, cBPlane, APlane; } BINKFRAMEPLANESET;

typedef struct
{
	int32_t TotalFrames;
	uint32_t YABufferWidth, YABufferHeight, cRcBBufferWidth, cRcBBufferHeight, FrameNum;
	BINKFRAMEPLANESET Frame1, Frame2;
} BINKFRAMEBUFFERS;

typedef struct BINKIO BINKIO;
struct BINKIO
{
	uint32_t (*ReadHeader)(BINKIO *io, int32_t offset, void *dest, uint32_t size);
	uint32_t (*ReadFrame)(BINKIO *io, uint32_t framenum, int32_t origofs, void *dest, uint32_t size);
	uint32_t (*GetBufferSize)(BINKIO *io, uint32_t size);
	void (*SetInfo)(BINKIO *io, void *buf, uint32_t size, uint32_t filesize, uint32_t simulate);
	uint32_t (*Idle)(BINKIO *io);
	void (*Close)(BINKIO *io);
	int32_t (*BGControl)(BINKIO *io, uint32_t control);
	void *bink, *suspend_callback, *try_suspend_callback, *resume_callback, *idle_on_callback, *simulate_callback,
		*timer_callback, *flipendian_callback, *lockedadd_callback;
	uint32_t ReadError, DoingARead, BytesRead, Working, TotalTime, ForegroundTime, IdleTime, ThreadTime, BufSize,
		BufHighUsed, CurBufSize, CurBufUsed, Suspended, align[3];
	void *iodata;
};

typedef int32_t (*BINKIOOPEN)(BINKIO *io, void *key, uint32_t flags);

/* The BINK comes first, so the handle points at it. */
typedef struct
{
	BINK bink;
	BINKIO io;
	BINKFRAMEBUFFERS buffers;
} bink_file;

static BINKIOOPEN io_open;
static const char *last_error = "";

void BinkSetIO(BINKIOOPEN open)
{
	io_open = open;
}

const char *BinkGetError(void)
{
	return last_error;
}

static uint32_t le32(const uint8_t *p)
{
	return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24;
}

static void make_plane(BINKPLANE *plane, uint32_t width, uint32_t height, uint8_t value)
{
	plane->Buffer = malloc((size_t)width * height);
	memset(plane->Buffer, value, (size_t)width * height);
	plane->Allocate = 1;
	plane->BufferPitch = width;
}

static void make_planes(BINKFRAMEPLANESET *set, BINKFRAMEBUFFERS *fb, int alpha)
{
	make_plane(&set->YPlane, fb->YABufferWidth, fb->YABufferHeight, 16);
	make_plane(&set->cRPlane, fb->cRcBBufferWidth, fb->cRcBBufferHeight, 128);
	make_plane(&set->cBPlane, fb->cRcBBufferWidth, fb->cRcBBufferHeight, 128);
	if (alpha)
		make_plane(&set->APlane, fb->YABufferWidth, fb->YABufferHeight, 255);
}

static void free_planes(BINKFRAMEPLANESET *set)
{
	free(set->YPlane.Buffer);
	free(set->cRPlane.Buffer);
	free(set->cBPlane.Buffer);
	free(set->APlane.Buffer);
}

BINK *BinkOpen(void *key, uint32_t flags)
{
	uint8_t header[BINK_HEADER_SIZE];
	if (io_open == NULL)
	{
		last_error = "No IO processor set (BinkSetIO)";
		return NULL;
	}
	bink_file *file = calloc(1, sizeof(bink_file));
	file->io.bink = &file->bink;
	if (!io_open(&file->io, key, flags))
	{
		last_error = "The IO processor could not open the file";
		free(file);
		return NULL;
	}
	if (file->io.ReadHeader(&file->io, 0, header, BINK_HEADER_SIZE) != BINK_HEADER_SIZE
		|| !(memcmp(header, "BIK", 3) == 0 || memcmp(header, "KB2", 3) == 0)
		|| le32(header + 8) == 0 || le32(header + 20) == 0 || le32(header + 24) == 0 || le32(header + 32) == 0)
	{
		last_error = "Not a Bink file";
		file->io.Close(&file->io);
		free(file);
		return NULL;
	}
	BINK *b = &file->bink;
	b->Size = le32(header + 4) + 8;
	b->Frames = le32(header + 8);
	b->Width = le32(header + 20);
	b->Height = le32(header + 24);
	b->FrameRate = le32(header + 28);
	b->FrameRateDiv = le32(header + 32);
	b->NumTracks = (int32_t)le32(header + 40);
	b->OpenFlags = flags;
	b->FrameNum = 1;
	b->videoon = 1;
	int alpha = (flags & BINKALPHA) && (le32(header + 36) & BINKALPHA);

	BINKFRAMEBUFFERS *fb = &file->buffers;
	fb->TotalFrames = 2;
	fb->YABufferWidth = (b->Width + 31) & ~31u;
	fb->YABufferHeight = (b->Height + 31) & ~31u;
	fb->cRcBBufferWidth = fb->YABufferWidth / 2;
	fb->cRcBBufferHeight = fb->YABufferHeight / 2;
	make_planes(&fb->Frame1, fb, alpha);
	make_planes(&fb->Frame2, fb, alpha);
	b->FrameBuffers = fb;
	return b;
}

/* "Decodes" the current frame into the other buffer set; FrameNum tells which set (0 or 1) holds it. */
int32_t BinkDoFrame(BINK *b)
{
	BINKFRAMEBUFFERS *fb = b->FrameBuffers;
	fb->FrameNum = 1 - fb->FrameNum;
	b->LastFrameNum = b->FrameNum;
	return 0;
}

/* Frames count from 1; after the last comes the first again. */
void BinkNextFrame(BINK *b)
{
	b->FrameNum = b->FrameNum >= b->Frames ? 1 : b->FrameNum + 1;
}

void BinkGoto(BINK *b, uint32_t frame, int32_t flags)
{
	(void)flags;
	b->FrameNum = frame < 1 ? 1 : frame > b->Frames ? b->Frames : frame;
}

void BinkClose(BINK *b)
{
	bink_file *file = (bink_file *)b;
	file->io.Close(&file->io);
	free_planes(&file->buffers.Frame1);
	free_planes(&file->buffers.Frame2);
	free(file);
}

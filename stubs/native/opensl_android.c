/* Stands in for libOpenSLAndroid.so, the engine's native wrapper over Android's OpenSL ES (Pulse's SL binding).
 * There is no audio device here: a player keeps its state and plays each buffer out silently in real time,
 * by its byte count and PCM format, then reports the buffer finished, as the wrapper's finish callback would.
 * Only the entry points that the engine calls are here. */
#include <pthread.h>
#include <stdlib.h>
#include <time.h>

enum { SL_RESULT_SUCCESS = 0, SL_RESULT_PARAMETER_INVALID = 2 };
enum { SL_PLAYSTATE_STOPPED = 1, SL_PLAYSTATE_PAUSED = 2, SL_PLAYSTATE_PLAYING = 3 };
enum { SL_PLAYSTATE_BUFFER_FINISH = 4, SL_PLAYSTATE_BUFFER_OK = 5 };

typedef struct
{
	int players;
} engine;

typedef struct
{
	engine *engine;
	pthread_mutex_t lock;
	double bytes_per_second;
	int state;
	int report_finish;
	const void *buffer;
	int size;
	double played;
	double started;
	short volume;
} player;

static double now(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return t.tv_sec + t.tv_nsec / 1e9;
}

static double elapsed(player *p)
{
	return p->played + (p->state == SL_PLAYSTATE_PLAYING ? now() - p->started : 0);
}

int CreateEngine(engine **result)
{
	*result = calloc(1, sizeof(engine));
	return SL_RESULT_SUCCESS;
}

void EngineDone(engine *e)
{
	free(e);
}

int CreatePlayer(engine *e, player **result, int channels, int bitsPerSample, int milliHertz)
{
	*result = NULL;
	if (e == NULL || channels < 1 || channels > 2 || (bitsPerSample != 8 && bitsPerSample != 16) || milliHertz <= 0)
		return SL_RESULT_PARAMETER_INVALID;
	player *p = calloc(1, sizeof(player));
	pthread_mutex_init(&p->lock, NULL);
	p->engine = e;
	p->bytes_per_second = channels * (bitsPerSample / 8) * (milliHertz / 1000.0);
	p->state = SL_PLAYSTATE_STOPPED;
	e->players++;
	*result = p;
	return SL_RESULT_SUCCESS;
}

void PlayerDone(player *p)
{
	p->engine->players--;
	pthread_mutex_destroy(&p->lock);
	free(p);
}

int Play(player *p)
{
	pthread_mutex_lock(&p->lock);
	if (p->state != SL_PLAYSTATE_PLAYING)
	{
		p->started = now();
		p->state = SL_PLAYSTATE_PLAYING;
	}
	pthread_mutex_unlock(&p->lock);
	return SL_RESULT_SUCCESS;
}

int Pause(player *p)
{
	pthread_mutex_lock(&p->lock);
	p->played = elapsed(p);
	p->state = SL_PLAYSTATE_PAUSED;
	pthread_mutex_unlock(&p->lock);
	return SL_RESULT_SUCCESS;
}

int Stop(player *p)
{
	pthread_mutex_lock(&p->lock);
	p->played = 0;
	p->state = SL_PLAYSTATE_STOPPED;
	pthread_mutex_unlock(&p->lock);
	return SL_RESULT_SUCCESS;
}

int ClearQueue(player *p)
{
	pthread_mutex_lock(&p->lock);
	p->buffer = NULL;
	p->size = 0;
	p->played = 0;
	p->started = now();
	pthread_mutex_unlock(&p->lock);
	return SL_RESULT_SUCCESS;
}

/* A new buffer starts from its beginning; while the player is stopped or paused it waits. */
int SetBuffer(player *p, const void *buffer, int size)
{
	pthread_mutex_lock(&p->lock);
	p->buffer = buffer;
	p->size = size;
	p->played = 0;
	p->started = now();
	pthread_mutex_unlock(&p->lock);
	return SL_RESULT_SUCCESS;
}

int RegisterFinishBufferCallback(player *p)
{
	pthread_mutex_lock(&p->lock);
	p->report_finish = 1;
	pthread_mutex_unlock(&p->lock);
	return SL_RESULT_SUCCESS;
}

/* FINISH once the buffer has been played out (and while no buffer is queued), OK while one plays. */
int GetBufferState(player *p, int *state)
{
	pthread_mutex_lock(&p->lock);
	if (p->buffer != NULL && elapsed(p) >= p->size / p->bytes_per_second)
	{
		p->buffer = NULL;
	}
	*state = p->report_finish && p->buffer == NULL ? SL_PLAYSTATE_BUFFER_FINISH : SL_PLAYSTATE_BUFFER_OK;
	pthread_mutex_unlock(&p->lock);
	return SL_RESULT_SUCCESS;
}

/* The level is in millibels, -32768 (silent) to 0; kept, as nothing is heard here. */
int SetVolume(player *p, short level)
{
	pthread_mutex_lock(&p->lock);
	p->volume = level;
	pthread_mutex_unlock(&p->lock);
	return SL_RESULT_SUCCESS;
}

/*
 * Stand-in for fmodce.dll, the FMOD 3 sound library for Windows CE, which can't be had here.
 * It holds only the entry points that FormMain calls. There is no sound device, so it plays
 * nothing, but it opens and scans each MP3 with libmpg123 for its real length, and a playing
 * stream's position runs with the clock. Each open, play and stop is logged on stderr.
 */
#include <stdio.h>
#include <stdlib.h>
#include <time.h>
#include <mpg123.h>

typedef struct
{
	int lengthms;
	int playing;
	struct timespec started;
} STREAM;

static long nowms(const struct timespec *since)
{
	struct timespec now;
	clock_gettime(CLOCK_MONOTONIC, &now);
	return (now.tv_sec - since->tv_sec) * 1000 + (now.tv_nsec - since->tv_nsec) / 1000000;
}

int FSOUND_Init(int mixrate, int maxsoftwarechannels, int flags)
{
	return 1;
}

STREAM *FSOUND_Stream_Open(const char *name, int mode, int offset, int length)
{
	STREAM *stream = NULL;
	long rate;
	int channels, encoding;
	off_t samples;
	mpg123_handle *mh;

	mpg123_init();
	mh = mpg123_new(NULL, NULL);
	if (mh == NULL)
		return NULL;
	if (mpg123_open(mh, name) == MPG123_OK
		&& mpg123_scan(mh) == MPG123_OK
		&& mpg123_getformat(mh, &rate, &channels, &encoding) == MPG123_OK
		&& (samples = mpg123_length(mh)) > 0 && rate > 0)
	{
		stream = calloc(1, sizeof(STREAM));
		stream->lengthms = (int)(samples * 1000 / rate);
	}
	mpg123_delete(mh);
	fprintf(stderr, "fmodce: open %s: %s %d ms\n", name, stream ? "length" : "failed,", stream ? stream->lengthms : 0);
	return stream;
}

int FSOUND_Stream_GetLengthMs(STREAM *stream)
{
	return stream ? stream->lengthms : 0;
}

unsigned int FSOUND_Stream_GetPosition(STREAM *stream)
{
	long position;

	if (stream == NULL || !stream->playing)
		return 0;
	position = nowms(&stream->started);
	return (unsigned int)(position < stream->lengthms ? position : stream->lengthms);
}

int FSOUND_Stream_Play(int channel, STREAM *stream)
{
	if (stream == NULL)
		return -1;
	clock_gettime(CLOCK_MONOTONIC, &stream->started);
	stream->playing = 1;
	fprintf(stderr, "fmodce: play %d ms on channel %d\n", stream->lengthms, channel);
	return channel;
}

int FSOUND_Stream_Stop(STREAM *stream)
{
	if (stream == NULL)
		return 0;
	stream->playing = 0;
	fprintf(stderr, "fmodce: stop\n");
	return 1;
}

void FSOUND_Close(void)
{
}

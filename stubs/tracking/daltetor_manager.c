/*
 * Stand-in of the native body-tracking engine and its camera (libDaltetorManager.so): no device is
 * rebuilt. While started, a thread makes about 30 frames a second from a pose file: a 640x480
 * picture drawn here, the frame's warnings, and for each registered client one metadata record
 * (layout in daltetor_stub.h) holding the elements it subscribed to; then it calls the client's
 * callback without holding the lock. The frame counter never restarts. No key or licence logic:
 * Init ignores the application id.
 *
 * Environment, read at Start:
 *   DALTETOR_POSE_FILE  path of the pose file; unset or unreadable: nobody is in view
 *   DALTETOR_CAMERA     "absent": Start reports no camera; "busy": Start reports a busy camera
 *
 * Pose file: plain text, one frame per line; blank lines and lines starting with '#' are skipped.
 * A line holds the 20 joints in JointType order (HipCenter, Spine, ShoulderCenter, Head,
 * ShoulderLeft, ElbowLeft, WristLeft, HandLeft, ShoulderRight, ElbowRight, WristRight, HandRight,
 * HipLeft, KneeLeft, AnkleLeft, FootLeft, HipRight, KneeRight, AnkleRight, FootRight), each as
 * "x y z": x and y the place in the picture (0..1, from the left and from the top), z the distance
 * from the camera in metres. Then, optionally, the frame's process state (0 initial wait,
 * 1 background computation, 2 calibration, 3 steady, 4 steady with the user lost, i.e. joints not
 * tracked; 3 when left out), then up to 10 warning codes (DALTETOR_WARNING_e values, e.g. 21 too
 * far, 20 too near, 2 left edge, 3 right edge, 10 low light). A line may begin with a count and
 * '*' ("45* 0.5 0.6 2 ..."): that frame plays that many times; without it, once. The lines play
 * one per frame, in order, and the last one is held. Reset plays the file again from its first line.
 */
#include <math.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include "daltetor_stub.h"

#define MAX_WARNINGS 10
#define MAX_CLIENTS 4
#define MAX_GESTURES 16
#define QUEUE_DEPTH 8
#define STATE_LOST 4

typedef void (*callback_t)(int32_t metadataSize);

typedef struct {
	float joint[NUM_JOINTS][3];
	int state;
	int nwarnings;
	int32_t warnings[MAX_WARNINGS];
} pose_t;

typedef struct {
	int used;
	callback_t cb;
	int ngestures;
	int32_t gestures[MAX_GESTURES];
	uint8_t queue[QUEUE_DEPTH][MD_MAX_SIZE];
	int size[QUEUE_DEPTH];
	int head, count;
	uint8_t last[MD_MAX_SIZE];
} client_t;

typedef struct {
	callback_t cb;
	int32_t size;
} call_t;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t producer_done = PTHREAD_COND_INITIALIZER;
static int initialised, running, generation, producers;
static pthread_t producer;
static SImageInfo info;
static uint8_t *image;
static size_t image_size;
static uint32_t image_id, image_ts;
static uint32_t serial;
static pose_t *poses;
static int npose, pos;
static int32_t warnings[MAX_WARNINGS];
static int nwarnings;
static client_t clients[MAX_CLIENTS];

static uint64_t now_ms(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return (uint64_t)t.tv_sec * 1000 + t.tv_nsec / 1000000;
}

static void load_poses(const char *path)
{
	free(poses);
	poses = NULL;
	npose = pos = 0;
	FILE *f = path != NULL ? fopen(path, "r") : NULL;
	if (f == NULL)
		return;
	char *line = NULL;
	size_t cap = 0;
	while (getline(&line, &cap, f) > 0) {
		pose_t p = { .state = SS_STEADY };
		char *s = line, *end;
		long count = strtol(s, &end, 10);
		if (end != s && *end == '*')
			s = end + 1;
		else
			count = 1;
		int n;
		for (n = 0; n < NUM_JOINTS * 3; n++, s = end) {
			p.joint[n / 3][n % 3] = strtof(s, &end);
			if (end == s)
				break;
		}
		if (n < NUM_JOINTS * 3 || line[strspn(line, " \t")] == '#')
			continue;
		long v = strtol(s, &end, 10);
		if (end != s && v >= 0 && v <= STATE_LOST)
			p.state = (int)v;
		for (s = end; p.nwarnings < MAX_WARNINGS; s = end) {
			v = strtol(s, &end, 10);
			if (end == s)
				break;
			p.warnings[p.nwarnings++] = (int32_t)v;
		}
		pose_t *grown = realloc(poses, (npose + count) * sizeof(pose_t));
		if (grown == NULL)
			break;
		poses = grown;
		while (count-- > 0)
			poses[npose++] = p;
	}
	free(line);
	fclose(f);
}

/* The picture: a background shaded from top to bottom, and a bright square on each joint. */
static void draw_image(const pose_t *p)
{
	int bpp = info.bitsPerPixel / 8, w = info.width, h = info.height;
	for (int y = 0; y < h; y++) {
		for (int x = 0; x < w; x++) {
			uint8_t *px = image + ((size_t)y * w + x) * bpp;
			px[0] = 40;
			px[1] = (uint8_t)(60 + 120 * y / h);
			px[2] = (uint8_t)(90 + 60 * x / w);
		}
	}
	for (int j = 0; p != NULL && j < NUM_JOINTS; j++) {
		int cx = (int)(p->joint[j][0] * w), cy = (int)(p->joint[j][1] * h);
		for (int y = cy - 4; y <= cy + 4; y++)
			for (int x = cx - 4; x <= cx + 4; x++)
				if (x >= 0 && x < w && y >= 0 && y < h)
					memset(image + ((size_t)y * w + x) * bpp, 255, 3);
	}
}

static int32_t fixed(float v)
{
	return (int32_t)lroundf(v * FIXED_ONE);
}

static int subscribed(const client_t *c, int32_t id)
{
	for (int i = 0; i < c->ngestures; i++)
		if (c->gestures[i] == id)
			return 1;
	return 0;
}

static uint8_t *put_element(uint8_t *w, int32_t id, const void *data, int32_t size)
{
	memcpy(w, &id, 4);
	memcpy(w + 4, &size, 4);
	memcpy(w + 8, data, size);
	return w + 8 + size;
}

/* Writes this frame's record for a client into r; returns its size, 0 when it subscribed to nothing made. */
static int build_record(const client_t *c, uint8_t *r, const pose_t *p, int state, uint64_t ts)
{
	uint8_t *w = r + MD_HEADER_SIZE;
	int32_t n = 0;
	if (subscribed(c, MD_PREVIEW_IMAGE)) {
		w = put_element(w, MD_PREVIEW_IMAGE, &serial, 4);
		n++;
	}
	if (p != NULL && subscribed(c, MD_SKELETON)) {
		struct { int32_t id, proximity, num; DALTETOR_Joint_s joints[NUM_JOINTS]; } s = { 1, fixed(p->joint[3][2]), NUM_JOINTS };
		for (int j = 0; j < NUM_JOINTS; j++) {
			float x = p->joint[j][0], y = p->joint[j][1], z = p->joint[j][2];
			s.joints[j].p = (DALTETOR_SkeletonPoint_s){ fixed((x - 0.5f) * z), fixed((0.5f - y) * z * 0.75f), fixed(z), fixed(x), fixed(y) };
			s.joints[j].jointType = j;
			s.joints[j].trackingState = p->state == STATE_LOST ? 0 : 2;
		}
		w = put_element(w, MD_SKELETON, &s, sizeof(s));
		n++;
	}
	if (subscribed(c, MD_STATE)) {
		w = put_element(w, MD_STATE, &state, 4);
		n++;
	}
	if (n == 0)
		return 0;
	uint32_t magic = MD_MAGIC;
	int32_t version = MD_VERSION;
	memcpy(r, &magic, 4);
	memcpy(r + 4, &version, 4);
	memcpy(r + 8, &serial, 4);
	memcpy(r + 12, &ts, 8);
	memcpy(r + 20, &n, 4);
	return (int)(w - r);
}

/* One camera frame, under the lock; fills calls with the callbacks to make once it is released. */
static int make_frame(call_t *calls)
{
	uint64_t ts = now_ms();
	const pose_t *p = npose > 0 ? &poses[pos < npose ? pos : npose - 1] : NULL;
	if (pos < npose)
		pos++;
	int state = p == NULL ? SS_CALIBRATION : p->state == STATE_LOST ? SS_STEADY : p->state;
	serial++;
	nwarnings = p != NULL ? p->nwarnings : 0;
	if (p != NULL)
		memcpy(warnings, p->warnings, sizeof(warnings));
	draw_image(p);
	image_id = serial;
	image_ts = (uint32_t)ts;
	int ncalls = 0;
	for (int i = 0; i < MAX_CLIENTS; i++) {
		client_t *c = &clients[i];
		int size = c->used ? build_record(c, c->last, p, state, ts) : 0;
		if (size == 0)
			continue;
		if (c->count == QUEUE_DEPTH) {
			c->head = (c->head + 1) % QUEUE_DEPTH;
			c->count--;
		}
		int slot = (c->head + c->count++) % QUEUE_DEPTH;
		memcpy(c->queue[slot], c->last, size);
		c->size[slot] = size;
		if (c->cb != NULL)
			calls[ncalls++] = (call_t){ c->cb, size };
	}
	return ncalls;
}

static void *produce(void *arg)
{
	int gen = (int)(intptr_t)arg;
	struct timespec next;
	clock_gettime(CLOCK_MONOTONIC, &next);
	pthread_mutex_lock(&lock);
	while (running && generation == gen) {
		call_t calls[MAX_CLIENTS];
		int ncalls = make_frame(calls);
		pthread_mutex_unlock(&lock);
		for (int i = 0; i < ncalls; i++)
			calls[i].cb(calls[i].size);
		next.tv_nsec += 33333333;
		if (next.tv_nsec >= 1000000000) {
			next.tv_sec++;
			next.tv_nsec -= 1000000000;
		}
		clock_nanosleep(CLOCK_MONOTONIC, TIMER_ABSTIME, &next, NULL);
		pthread_mutex_lock(&lock);
	}
	producers--;
	pthread_cond_broadcast(&producer_done);
	pthread_mutex_unlock(&lock);
	return NULL;
}

/* Under the lock: ends production and waits (a bounded time, the lock released) for the thread to leave. */
static void stop_producer(void)
{
	running = 0;
	if (producers == 0 || pthread_equal(pthread_self(), producer))
		return;
	struct timespec limit;
	clock_gettime(CLOCK_REALTIME, &limit);
	limit.tv_sec += 2;
	while (producers > 0 && pthread_cond_timedwait(&producer_done, &lock, &limit) == 0)
		;
}

static client_t *client(int32_t id)
{
	return id >= 1 && id <= MAX_CLIENTS && clients[id - 1].used ? &clients[id - 1] : NULL;
}

int DALTETOR_SDK_SERVICE_Init(uint32_t password, int32_t range, const SImageInfo *imageInfo, const uint8_t *control)
{
	pthread_mutex_lock(&lock);
	info = *imageInfo;
	image_size = (size_t)info.width * info.height * (info.bitsPerPixel / 8);
	free(image);
	image = calloc(image_size, 1);
	image_id = 0;
	initialised = 1;
	pthread_mutex_unlock(&lock);
	return DALTETOR_ERROR_OK;
}

int DALTETOR_SDK_SERVICE_Start(void)
{
	const char *camera = getenv("DALTETOR_CAMERA");
	if (camera != NULL && strcmp(camera, "absent") == 0)
		return DALTETOR_ERROR_NO_CAMERA;
	if (camera != NULL && strcmp(camera, "busy") == 0)
		return DALTETOR_ERROR_CAMERA_BUSY;
	pthread_mutex_lock(&lock);
	int result = DALTETOR_ERROR_OK;
	if (!initialised) {
		result = DALTETOR_ERROR_NOT_INITIALIZED;
	} else if (!running) {
		load_poses(getenv("DALTETOR_POSE_FILE"));
		running = 1;
		producers++;
		if (pthread_create(&producer, NULL, produce, (void *)(intptr_t)++generation) == 0) {
			pthread_detach(producer);
		} else {
			running = 0;
			producers--;
			result = DALTETOR_ERROR_GENERIC;
		}
	}
	pthread_mutex_unlock(&lock);
	return result;
}

int DALTETOR_SDK_SERVICE_Stop(void)
{
	pthread_mutex_lock(&lock);
	stop_producer();
	pthread_mutex_unlock(&lock);
	return DALTETOR_ERROR_OK;
}

int DALTETOR_SDK_SERVICE_Close(void)
{
	pthread_mutex_lock(&lock);
	stop_producer();
	for (int i = 0; i < MAX_CLIENTS; i++)
		clients[i].used = 0;
	initialised = 0;
	pthread_mutex_unlock(&lock);
	return DALTETOR_ERROR_OK;
}

/* Restarts calibration: the pose file plays again from its first line; the frame counter goes on. */
int DALTETOR_SDK_SERVICE_Reset(void)
{
	pthread_mutex_lock(&lock);
	pos = 0;
	pthread_mutex_unlock(&lock);
	return DALTETOR_ERROR_OK;
}

int RegisterManaged(callback_t cb, int32_t *clientId)
{
	int result = DALTETOR_ERROR_GENERIC;
	pthread_mutex_lock(&lock);
	for (int i = 0; i < MAX_CLIENTS; i++) {
		if (!clients[i].used) {
			clients[i] = (client_t){ .used = 1, .cb = cb };
			*clientId = i + 1;
			result = DALTETOR_ERROR_OK;
			break;
		}
	}
	pthread_mutex_unlock(&lock);
	return result;
}

int UnRegister(int32_t clientId)
{
	pthread_mutex_lock(&lock);
	client_t *c = client(clientId);
	if (c != NULL)
		c->used = 0;
	pthread_mutex_unlock(&lock);
	return c != NULL ? DALTETOR_ERROR_OK : DALTETOR_ERROR_GENERIC;
}

int AddGestures(int32_t clientId, int32_t n, const int32_t *ids)
{
	pthread_mutex_lock(&lock);
	client_t *c = client(clientId);
	for (int i = 0; c != NULL && i < n; i++)
		if (!subscribed(c, ids[i]) && c->ngestures < MAX_GESTURES)
			c->gestures[c->ngestures++] = ids[i];
	pthread_mutex_unlock(&lock);
	return c != NULL ? DALTETOR_ERROR_OK : DALTETOR_ERROR_GENERIC;
}

int RemoveGestures(int32_t clientId, int32_t n, const int32_t *ids)
{
	pthread_mutex_lock(&lock);
	client_t *c = client(clientId);
	for (int i = 0; c != NULL && i < n; i++)
		for (int k = 0; k < c->ngestures; k++)
			if (c->gestures[k] == ids[i])
				c->gestures[k--] = c->gestures[--c->ngestures];
	pthread_mutex_unlock(&lock);
	return c != NULL ? DALTETOR_ERROR_OK : DALTETOR_ERROR_GENERIC;
}

/* Hands over the oldest unread record; with none unread, GENERIC and *remaining = 0. */
int GetMetadata(int32_t clientId, uint8_t *metadata, int32_t *remaining)
{
	int result = DALTETOR_ERROR_GENERIC;
	pthread_mutex_lock(&lock);
	client_t *c = client(clientId);
	*remaining = 0;
	if (c != NULL && c->count > 0) {
		memcpy(metadata, c->queue[c->head], c->size[c->head]);
		c->head = (c->head + 1) % QUEUE_DEPTH;
		*remaining = --c->count;
		result = DALTETOR_ERROR_OK;
	}
	pthread_mutex_unlock(&lock);
	return result;
}

int GetLastImageEx(uint8_t *img, uint32_t *frameId, uint32_t *timestamp)
{
	pthread_mutex_lock(&lock);
	int found = image_id != 0;
	if (found) {
		memcpy(img, image, image_size);
		*frameId = image_id;
		*timestamp = image_ts;
	}
	pthread_mutex_unlock(&lock);
	return found ? DALTETOR_ERROR_OK : DALTETOR_ERROR_GENERIC;
}

/* Copies at most *count of the latest frame's warning codes and sets *count to the number copied. */
int GetLatestWarnings(int32_t *codes, int32_t *count)
{
	pthread_mutex_lock(&lock);
	int n = nwarnings < *count ? nwarnings : *count > 0 ? *count : 0;
	memcpy(codes, warnings, n * sizeof(int32_t));
	*count = n;
	pthread_mutex_unlock(&lock);
	return DALTETOR_ERROR_OK;
}

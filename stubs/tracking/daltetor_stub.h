/*
 * Stand-in of the native body-tracking engine and its camera (no device is rebuilt): the codes and
 * the private metadata record layout shared by libDaltetorManager.so, which writes the records, and
 * libDALTETOR_SDK_Metadata.so, which reads them back.
 *
 * Record layout (native byte order, all int32 unless stated):
 *   header : magic "DTMD" (uint32), version, serial (uint32), timestamp in ms (uint64), elementsNum
 *   element: id, size, payload[size], one after the other
 *     MD_PREVIEW_IMAGE  payload: frameId (uint32)
 *     MD_SKELETON       payload: skeletonId, proximity, numJoints, DALTETOR_Joint_s[numJoints]
 *     MD_STATE          payload: process state (0..3)
 * A record never exceeds MD_MAX_SIZE bytes.
 */
#ifndef DALTETOR_STUB_H
#define DALTETOR_STUB_H

#include <stdint.h>

enum {
	DALTETOR_ERROR_OK = 0,
	DALTETOR_ERROR_GENERIC = 1,
	DALTETOR_ERROR_NOT_INITIALIZED = 2,
	DALTETOR_ERROR_NO_CAMERA = 4,
	DALTETOR_ERROR_CAMERA_BUSY = 5
};

/* element ids: the SDK's tagDALTETOR_MD_GESTURE_e values */
enum {
	MD_PREVIEW_IMAGE = 0x1,
	MD_SKELETON = 0x1F4,
	MD_STATE = 0x1F7
};

/* process states (DALTETOR_ProcessStatus_e) */
enum { SS_INITIAL_WAIT, SS_BACKGROUND_COMPUTATION, SS_CALIBRATION, SS_STEADY };

#define NUM_JOINTS 20
#define FIXED_ONE 3840
#define MD_MAGIC 0x444D5444u
#define MD_VERSION 1
#define MD_HEADER_SIZE 24
#define MD_MAX_SIZE 4096

typedef struct { int32_t x, y, z, w, h; } DALTETOR_SkeletonPoint_s;
typedef struct { DALTETOR_SkeletonPoint_s p; int32_t jointType, trackingState; } DALTETOR_Joint_s;
typedef struct { uint16_t width, height; int32_t stride; uint16_t bitsPerPixel; uint32_t format; } SImageInfo;

#endif

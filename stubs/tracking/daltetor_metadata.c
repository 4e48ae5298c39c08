/*
 * Stand-in of the tracking engine's metadata decoder (libDALTETOR_SDK_Metadata.so), part of the plain
 * stand-in of the native tracking engine and its camera: no device is rebuilt. It reads back the
 * records that the stand-in engine (daltetor_manager.c) writes, in the layout of daltetor_stub.h.
 */
#include <string.h>
#include "daltetor_stub.h"

static int32_t rd32(const uint8_t *p)
{
	int32_t v;
	memcpy(&v, p, 4);
	return v;
}

/* The element at index, or NULL when the buffer is no record or the index is out of range. */
static const uint8_t *element(const uint8_t *md, int32_t index, int32_t *id, int32_t *size)
{
	if (md == NULL || (uint32_t)rd32(md) != MD_MAGIC || index < 0 || index >= rd32(md + 20))
		return NULL;
	const uint8_t *p = md + MD_HEADER_SIZE;
	for (int32_t i = 0; i < index; i++) {
		p += 8 + rd32(p + 4);
		if (p - md > MD_MAX_SIZE - 8)
			return NULL;
	}
	*id = rd32(p);
	*size = rd32(p + 4);
	return p + 8;
}

/* The payload of the element at index if it has the wanted id. */
static const uint8_t *payload(const uint8_t *md, int32_t index, int32_t wanted)
{
	int32_t id, size;
	const uint8_t *p = element(md, index, &id, &size);
	return p != NULL && id == wanted ? p : NULL;
}

int DALTETOR_SDK_METADATA_GetMetadataHeader(const uint8_t *md, int32_t *version, int32_t *elementsNum)
{
	if (md == NULL || (uint32_t)rd32(md) != MD_MAGIC)
		return DALTETOR_ERROR_GENERIC;
	*version = rd32(md + 4);
	*elementsNum = rd32(md + 20);
	return DALTETOR_ERROR_OK;
}

int DALTETOR_SDK_METADATA_GetElementHeader(const uint8_t *md, int32_t index, int32_t *elementId, int32_t *elementDataSize)
{
	return element(md, index, elementId, elementDataSize) != NULL ? DALTETOR_ERROR_OK : DALTETOR_ERROR_GENERIC;
}

int DALTETOR_SDK_METADATA_GetMetadataSerialNum(const uint8_t *md, uint32_t *serial)
{
	if (md == NULL || (uint32_t)rd32(md) != MD_MAGIC)
		return DALTETOR_ERROR_GENERIC;
	memcpy(serial, md + 8, 4);
	return DALTETOR_ERROR_OK;
}

int DALTETOR_SDK_METADATA_GetMetadataTimeStamp(const uint8_t *md, uint64_t *ts)
{
	if (md == NULL || (uint32_t)rd32(md) != MD_MAGIC)
		return DALTETOR_ERROR_GENERIC;
	memcpy(ts, md + 12, 8);
	return DALTETOR_ERROR_OK;
}

int DALTETOR_SDK_METADATA_GetSkeletonMetaData(const uint8_t *md, int32_t index, int32_t *skeletonId, int32_t *proximity,
	int32_t *numJoints, int32_t maxJoints, DALTETOR_Joint_s *joints)
{
	const uint8_t *p = payload(md, index, MD_SKELETON);
	if (p == NULL)
		return DALTETOR_ERROR_GENERIC;
	int32_t n = rd32(p + 8);
	if (n > maxJoints)
		n = maxJoints;
	*skeletonId = rd32(p);
	*proximity = rd32(p + 4);
	*numJoints = n;
	memcpy(joints, p + 12, n * sizeof(DALTETOR_Joint_s));
	return DALTETOR_ERROR_OK;
}

int DALTETOR_SDK_METADATA_GetState(const uint8_t *md, int32_t index, int32_t *state)
{
	const uint8_t *p = payload(md, index, MD_STATE);
	if (p == NULL)
		return DALTETOR_ERROR_GENERIC;
	*state = rd32(p);
	return DALTETOR_ERROR_OK;
}

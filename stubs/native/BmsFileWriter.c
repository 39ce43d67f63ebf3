/*
 * Stand-in for BmsFileWriter.dll, the measurement file writer behind
 * MAT/Recording/Darab/DarabFileWriter.cs and DarabFileBlock.cs. Mono finds it through a
 * dllmap (BmsFileWriter.dll -> libBmsFileWriterStub.so). The real file format is not known; this
 * one keeps the schema and every record sent, in the order sent, so that a test can read them back.
 *
 * URL: "file://" followed by a path (the scheme is cut off as Recorder.cs does it, so
 * "file:///abs/path" gives "/abs/path" and "file://rel/path" gives "rel/path", taken from the
 * working directory); a string without "://" is taken as a path. Any other scheme (e.g. "wds://",
 * a network server) is not available: SetUrl returns false and a later Open fails.
 *
 * File format (all integers little-endian):
 *   header  "BMSSTUB1"                          8 ASCII bytes
 *           uint32 schemaLength                 byte length of the schema
 *           schemaLength bytes                  the SetSchema text as UTF-8, no terminator
 *   then records, each starting with a one-byte tag:
 *   'B' (0x42) block   uint16 blockIndex, uint32 nameLength, nameLength bytes of the name as UTF-8.
 *                      Written by the first GetBlock of a name; blocks are numbered 0, 1, 2, ...
 *                      in that order. A later GetBlock of the same name returns the same block.
 *   'D' (0x44) data    uint16 blockIndex, uint32 payloadLength, payloadLength bytes.
 *                      One per Send: the bytes of the block's last SetData (empty if none yet).
 *   'E' (0x45) end     nothing follows. Written by Close(abort = false); a file without it was
 *                      not closed properly.
 * Close(abort = true) deletes the file if this writer created it: Recorder.cs aborts only a
 * recording that failed to start, which leaves no usable file.
 *
 * Strings arrive as UTF-16 (CharSet.Unicode); bool is a 4-byte BOOL (int32_t). Close frees the
 * writer and its blocks; the C# side drops its handles then.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>
#include <pthread.h>

#define MAGIC "BMSSTUB1"
#define TAG_BLOCK 'B'
#define TAG_DATA 'D'
#define TAG_END 'E'
#define MAX_BLOCKS 65536

typedef struct Writer Writer;

typedef struct
{
	Writer *writer;
	uint16_t index;
	char *name;
	uint8_t *data;
	uint32_t size;
	uint32_t capacity;
} Block;

struct Writer
{
	pthread_mutex_t lock;
	char *path;
	char *schema;
	FILE *file;
	int created;
	Block **blocks;
	size_t blockCount;
};

/* UTF-16 (as Mono passes it) to a new UTF-8 string; unpaired surrogates become U+FFFD. */
static char *ToUtf8(const uint16_t *text)
{
	size_t length = 0, i;
	char *result, *out;

	while (text[length] != 0)
		length++;
	result = malloc(length * 3 + 1);
	if (result == NULL)
		return NULL;
	out = result;
	for (i = 0; i < length; i++)
	{
		uint32_t c = text[i];
		if (c >= 0xD800 && c <= 0xDBFF && i + 1 < length && text[i + 1] >= 0xDC00 && text[i + 1] <= 0xDFFF)
		{
			c = 0x10000 + ((c - 0xD800) << 10) + (text[i + 1] - 0xDC00);
			i++;
		}
		else if (c >= 0xD800 && c <= 0xDFFF)
		{
			c = 0xFFFD;
		}
		if (c < 0x80)
		{
			*out++ = (char)c;
		}
		else if (c < 0x800)
		{
			*out++ = (char)(0xC0 | (c >> 6));
			*out++ = (char)(0x80 | (c & 0x3F));
		}
		else if (c < 0x10000)
		{
			*out++ = (char)(0xE0 | (c >> 12));
			*out++ = (char)(0x80 | ((c >> 6) & 0x3F));
			*out++ = (char)(0x80 | (c & 0x3F));
		}
		else
		{
			*out++ = (char)(0xF0 | (c >> 18));
			*out++ = (char)(0x80 | ((c >> 12) & 0x3F));
			*out++ = (char)(0x80 | ((c >> 6) & 0x3F));
			*out++ = (char)(0x80 | (c & 0x3F));
		}
	}
	*out = 0;
	return result;
}

static int WriteUInt16(FILE *file, uint16_t value)
{
	uint8_t bytes[2] = { (uint8_t)value, (uint8_t)(value >> 8) };
	return fwrite(bytes, 1, 2, file) == 2;
}

static int WriteUInt32(FILE *file, uint32_t value)
{
	uint8_t bytes[4] = { (uint8_t)value, (uint8_t)(value >> 8), (uint8_t)(value >> 16), (uint8_t)(value >> 24) };
	return fwrite(bytes, 1, 4, file) == 4;
}

static int WriteRecord(FILE *file, char tag, uint16_t index, const void *bytes, uint32_t length)
{
	return fputc(tag, file) != EOF
		&& WriteUInt16(file, index)
		&& WriteUInt32(file, length)
		&& (length == 0 || fwrite(bytes, 1, length, file) == length);
}

void *DarabFileWriter_Create(void)
{
	Writer *writer = calloc(1, sizeof(Writer));
	if (writer != NULL)
		pthread_mutex_init(&writer->lock, NULL);
	return writer;
}

int32_t DarabFileWriter_SetUrl(Writer *writer, const uint16_t *url)
{
	char *text, *path;
	int32_t ok = 0;

	if (writer == NULL)
		return 0;
	pthread_mutex_lock(&writer->lock);
	if (writer->file == NULL)
	{
		free(writer->path);
		writer->path = NULL;
		text = url != NULL ? ToUtf8(url) : NULL;
		if (text != NULL)
		{
			if (strncasecmp(text, "file://", 7) == 0)
				path = text + 7;
			else if (strstr(text, "://") == NULL)
				path = text;
			else
				path = NULL;
			if (path != NULL && *path != 0)
			{
				writer->path = strdup(path);
				ok = writer->path != NULL;
			}
			free(text);
		}
	}
	pthread_mutex_unlock(&writer->lock);
	return ok;
}

int32_t DarabFileWriter_SetSchema(Writer *writer, const uint16_t *schema)
{
	int32_t ok = 0;

	if (writer == NULL || schema == NULL)
		return 0;
	pthread_mutex_lock(&writer->lock);
	if (writer->file == NULL)
	{
		free(writer->schema);
		writer->schema = ToUtf8(schema);
		ok = writer->schema != NULL;
	}
	pthread_mutex_unlock(&writer->lock);
	return ok;
}

int32_t DarabFileWriter_Open(Writer *writer)
{
	FILE *file;
	uint32_t length;
	int32_t ok = 0;

	if (writer == NULL)
		return 0;
	pthread_mutex_lock(&writer->lock);
	if (writer->file == NULL && writer->path != NULL && writer->schema != NULL)
	{
		file = fopen(writer->path, "wb");
		if (file != NULL)
		{
			length = (uint32_t)strlen(writer->schema);
			if (fwrite(MAGIC, 1, 8, file) == 8
				&& WriteUInt32(file, length)
				&& fwrite(writer->schema, 1, length, file) == length
				&& fflush(file) == 0)
			{
				writer->file = file;
				writer->created = 1;
				ok = 1;
			}
			else
			{
				fclose(file);
				unlink(writer->path);
			}
		}
	}
	pthread_mutex_unlock(&writer->lock);
	return ok;
}

void DarabFileWriter_Close(Writer *writer, int32_t abort)
{
	size_t i;

	if (writer == NULL)
		return;
	if (writer->file != NULL)
	{
		if (!abort)
			fputc(TAG_END, writer->file);
		fclose(writer->file);
	}
	if (abort && writer->created)
		unlink(writer->path);
	for (i = 0; i < writer->blockCount; i++)
	{
		free(writer->blocks[i]->name);
		free(writer->blocks[i]->data);
		free(writer->blocks[i]);
	}
	free(writer->blocks);
	free(writer->path);
	free(writer->schema);
	pthread_mutex_destroy(&writer->lock);
	free(writer);
}

Block *DarabFileWriter_GetBlock(Writer *writer, const uint16_t *name)
{
	Block *block = NULL, **grown;
	char *text;
	size_t i;

	if (writer == NULL || name == NULL)
		return NULL;
	text = ToUtf8(name);
	if (text == NULL)
		return NULL;
	pthread_mutex_lock(&writer->lock);
	if (writer->file != NULL && *text != 0)
	{
		for (i = 0; i < writer->blockCount; i++)
		{
			if (strcmp(writer->blocks[i]->name, text) == 0)
			{
				block = writer->blocks[i];
				break;
			}
		}
		if (block == NULL && writer->blockCount < MAX_BLOCKS)
		{
			grown = realloc(writer->blocks, (writer->blockCount + 1) * sizeof(Block *));
			block = calloc(1, sizeof(Block));
			if (grown != NULL)
				writer->blocks = grown;
			if (grown != NULL && block != NULL
				&& WriteRecord(writer->file, TAG_BLOCK, (uint16_t)writer->blockCount, text, (uint32_t)strlen(text)))
			{
				block->writer = writer;
				block->index = (uint16_t)writer->blockCount;
				block->name = text;
				text = NULL;
				writer->blocks[writer->blockCount++] = block;
			}
			else
			{
				free(block);
				block = NULL;
			}
		}
	}
	pthread_mutex_unlock(&writer->lock);
	free(text);
	return block;
}

int32_t DarabFileBlock_SetData(Block *block, int32_t dataSize, const void *data)
{
	uint8_t *grown;

	if (block == NULL || dataSize < 0 || (data == NULL && dataSize > 0))
		return 0;
	if ((uint32_t)dataSize > block->capacity)
	{
		grown = realloc(block->data, (size_t)dataSize);
		if (grown == NULL)
			return 0;
		block->data = grown;
		block->capacity = (uint32_t)dataSize;
	}
	if (dataSize > 0)
		memcpy(block->data, data, (size_t)dataSize);
	block->size = (uint32_t)dataSize;
	return 1;
}

int32_t DarabFileBlock_Send(Block *block)
{
	Writer *writer;
	int32_t ok = 0;

	if (block == NULL)
		return 0;
	writer = block->writer;
	pthread_mutex_lock(&writer->lock);
	if (writer->file != NULL)
		ok = WriteRecord(writer->file, TAG_DATA, block->index, block->data, block->size) && !ferror(writer->file);
	pthread_mutex_unlock(&writer->lock);
	return ok;
}

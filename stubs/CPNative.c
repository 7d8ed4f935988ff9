/*
 * Stand-in for CPNative, the CP framework's native library, which is not to be had here.
 * Only the members that the bridge calls. A CP value is an 8-byte handle holding a pointer to a
 * reference-counted block (NULL is the empty value): assign retains the source's block and
 * releases the target's old one, destruct releases, and a block is freed when its count reaches 0.
 * A string's block holds UTF-16 code units (Windows wchar_t) ending in 0; its data shares them.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct Block
{
	long count;
	uint16_t chars[];
} Block;

typedef struct Value
{
	Block* block;
} Value;

static void Release(Value* value)
{
	if (value->block != NULL && --value->block->count == 0)
		free(value->block);
	value->block = NULL;
}

static Value* Assign(Value* target, Value* source)
{
	Block* block = source->block;
	if (block != NULL)
		block->count++;
	Release(target);
	target->block = block;
	return target;
}

Value* CPStringConstruct(Value* r, const uint16_t* text)
{
	size_t length = 0;
	while (text[length] != 0)
		length++;
	r->block = malloc(sizeof(Block) + (length + 1) * sizeof(uint16_t));
	r->block->count = 1;
	memcpy(r->block->chars, text, (length + 1) * sizeof(uint16_t));
	return r;
}

Value* CPStringAssign(Value* r, Value* source) { return Assign(r, source); }
void CPStringDestruct(Value* r) { Release(r); }

Value* CPStringGetData(Value* r, Value* data)
{
	data->block = NULL;
	return Assign(data, r);
}

Value* CPDataAssign(Value* r, Value* source) { return Assign(r, source); }
void CPDataDestruct(Value* r) { Release(r); }

const uint16_t* CPDataWideChars(Value* r)
{
	static const uint16_t empty[1];
	return r->block != NULL ? r->block->chars : empty;
}

Value* CPObjectAssign(Value* r, Value* source) { return Assign(r, source); }

/* A CPUserDefaults holds its object at 0 and its string at 8. */
void CPUserDefaultsDestruct(Value* r)
{
	Release(r + 1);
	Release(r);
}

Value* CPURLAssign(Value* r, Value* source) { return Assign(r, source); }
void CPURLDestruct(Value* r) { Release(r); }
Value* CPDictionaryAssign(Value* r, Value* source) { return Assign(r, source); }
void CPDictionaryDestruct(Value* r) { Release(r); }

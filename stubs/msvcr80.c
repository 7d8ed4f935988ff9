/*
 * Stand-in for msvcr80, the Visual C++ 2005 C runtime, which is Windows-only.
 * Only the members that the bridge calls: pointer encoding for the module's exit lists, and the
 * C runtime's termination without exiting the process.
 */
#include <stdint.h>
#include <stdio.h>
#include <time.h>
#include <unistd.h>

static uintptr_t Key(void)
{
	static uintptr_t key;
	if (key == 0)
		key = (((uintptr_t)getpid() * 2654435761u) ^ (uintptr_t)time(NULL) ^ ((uintptr_t)&key >> 4)) | 1;
	return key;
}

void* _encode_pointer(void* pointer)
{
	return (void*)((uintptr_t)pointer ^ Key());
}

void* _decode_pointer(void* pointer)
{
	return (void*)((uintptr_t)pointer ^ Key());
}

void _cexit(void)
{
	fflush(NULL);
}

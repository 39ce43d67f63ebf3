/*
 * Stand-in for ole32.dll (COM class registration) on Linux, where there is no COM.
 * Mono finds it through a dllmap (ole32.dll -> libole32stub.so). It serves the three calls of
 * Common/COM/COMNative.cs: CoRegisterClassObject, CoResumeClassObjects, CoRevokeClassObject.
 * It keeps a table of the registered class objects (class ID, context, flags, interface pointer,
 * suspended or active), holds one reference on each through IUnknown::AddRef and gives it back
 * through IUnknown::Release on revoke. A client in the same process gets an active class object
 * through CoGetClassObject, as COM hands it to a client; nothing starts a server.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

#if defined(__i386__)
#define STDCALL __attribute__((stdcall))
#else
#define STDCALL
#endif

#define S_OK            0
#define E_INVALIDARG    ((int32_t)0x80070057)
#define E_OUTOFMEMORY   ((int32_t)0x8007000E)
#define CO_E_OBJNOTREG  ((int32_t)0x800401FB)
#define REGDB_E_CLASSNOTREG ((int32_t)0x80040154)

#define REGCLS_SUSPENDED 4

typedef struct
{
	uint32_t Data1;
	uint16_t Data2;
	uint16_t Data3;
	uint8_t Data4[8];
} GUID;

typedef struct IUnknown IUnknown;

typedef struct
{
	int32_t (STDCALL *QueryInterface)(IUnknown *self, const GUID *riid, void **ppv);
	uint32_t (STDCALL *AddRef)(IUnknown *self);
	uint32_t (STDCALL *Release)(IUnknown *self);
} IUnknownVtbl;

struct IUnknown
{
	const IUnknownVtbl *lpVtbl;
};

typedef struct
{
	uint32_t cookie;
	GUID clsid;
	uint32_t context;
	uint32_t flags;
	IUnknown *unk;
	int active;
} Registration;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Registration *table;
static size_t count, capacity;
static uint32_t lastCookie;

int32_t CoRegisterClassObject(const GUID *rclsid, IUnknown *pUnk, uint32_t dwClsContext, uint32_t flags, uint32_t *lpdwRegister)
{
	Registration *entry;

	if (lpdwRegister != NULL)
		*lpdwRegister = 0;
	if (rclsid == NULL || pUnk == NULL || pUnk->lpVtbl == NULL || lpdwRegister == NULL)
		return E_INVALIDARG;

	pthread_mutex_lock(&lock);
	if (count == capacity)
	{
		size_t newCapacity = capacity == 0 ? 16 : capacity * 2;
		Registration *grown = realloc(table, newCapacity * sizeof(Registration));
		if (grown == NULL)
		{
			pthread_mutex_unlock(&lock);
			return E_OUTOFMEMORY;
		}
		table = grown;
		capacity = newCapacity;
	}
	entry = &table[count++];
	entry->cookie = ++lastCookie;
	entry->clsid = *rclsid;
	entry->context = dwClsContext;
	entry->flags = flags;
	entry->unk = pUnk;
	entry->active = (flags & REGCLS_SUSPENDED) == 0;
	*lpdwRegister = entry->cookie;
	pthread_mutex_unlock(&lock);

	// The reference the table holds; AddRef calls back into the runtime, so outside the lock.
	pUnk->lpVtbl->AddRef(pUnk);
	return S_OK;
}

int32_t CoResumeClassObjects(void)
{
	size_t i;

	pthread_mutex_lock(&lock);
	for (i = 0; i < count; i++)
		table[i].active = 1;
	pthread_mutex_unlock(&lock);
	return S_OK;
}

int32_t CoRevokeClassObject(uint32_t dwRegister)
{
	IUnknown *unk = NULL;
	size_t i;

	pthread_mutex_lock(&lock);
	for (i = 0; i < count; i++)
	{
		if (table[i].cookie == dwRegister)
		{
			unk = table[i].unk;
			memmove(&table[i], &table[i + 1], (count - i - 1) * sizeof(Registration));
			count--;
			break;
		}
	}
	pthread_mutex_unlock(&lock);

	if (unk == NULL)
		return CO_E_OBJNOTREG;
	unk->lpVtbl->Release(unk);
	return S_OK;
}

int32_t CoGetClassObject(const GUID *rclsid, uint32_t dwClsContext, void *pvReserved, const GUID *riid, void **ppv)
{
	int32_t hr = REGDB_E_CLASSNOTREG;
	size_t i;

	if (ppv != NULL)
		*ppv = NULL;
	if (rclsid == NULL || riid == NULL || ppv == NULL)
		return E_INVALIDARG;

	// Under the lock, so that a revoke cannot release the object meanwhile.
	pthread_mutex_lock(&lock);
	for (i = 0; i < count; i++)
	{
		if (table[i].active && (table[i].context & dwClsContext) != 0 && memcmp(&table[i].clsid, rclsid, sizeof(GUID)) == 0)
		{
			hr = table[i].unk->lpVtbl->QueryInterface(table[i].unk, riid, ppv);
			break;
		}
	}
	pthread_mutex_unlock(&lock);
	return hr;
}

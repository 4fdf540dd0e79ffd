/*
 * Stand-in for the COM class activation of Windows' ole32.dll: CoCreateInstance, which Mono calls for
 * `new X()` of a [ComImport] class. Built into libole32.so; the DirectShow stand-in points Mono's
 * "ole32.dll" at it and registers with SetClassFactory the managed function that makes the stand-in's
 * COM classes.
 *
 * CoCreateInstance hands the class id to that function, which returns an AddRef'd IUnknown of a new
 * object, or NULL for a class it does not make (REGDB_E_CLASSNOTREG, as for a class that is not
 * registered). The interface asked for is then got from the object with its own QueryInterface.
 */
#include <stdint.h>
#include <stddef.h>

#define EXPORT __attribute__((visibility("default")))
#define REGDB_E_CLASSNOTREG ((int32_t)0x80040154)

typedef struct { uint32_t data1; uint16_t data2, data3; uint8_t data4[8]; } GUID;

typedef struct IUnknown IUnknown;
typedef struct {
	int32_t (*QueryInterface)(IUnknown *self, const GUID *iid, void **object);
	uint32_t (*AddRef)(IUnknown *self);
	uint32_t (*Release)(IUnknown *self);
} IUnknownVtbl;
struct IUnknown { const IUnknownVtbl *vtbl; };

typedef IUnknown *(*ClassFactory)(const GUID *clsid);

static ClassFactory class_factory;

EXPORT void SetClassFactory(ClassFactory factory)
{
	class_factory = factory;
}

EXPORT int32_t CoCreateInstance(const GUID *clsid, IUnknown *outer, uint32_t context, const GUID *iid, void **object)
{
	IUnknown *unknown = class_factory != NULL ? class_factory(clsid) : NULL;
	int32_t hr;

	*object = NULL;
	if (unknown == NULL)
		return REGDB_E_CLASSNOTREG;

	hr = unknown->vtbl->QueryInterface(unknown, iid, object);
	unknown->vtbl->Release(unknown);
	return hr;
}

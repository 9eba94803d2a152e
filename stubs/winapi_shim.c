/*
 * Stand-in for the Windows API calls that Sumo makes through P/Invoke (Support/DataManipulation/NativeMethods.cs):
 * kernel32.dll LoadLibrary, GetProcAddress, FreeLibrary, SetErrorMode and user32.dll ShowWindow, SetWindowPos.
 * Built as libwinapi_shim.so; Sumo's app.config maps "kernel32.dll" and "user32.dll" to it with <dllmap>.
 * LoadLibrary is dlopen: a name without a folder is looked for, as Windows does, first in the program's folder
 * (the folder this library was placed in by the build, beside Sumo.exe), then in the current directory, then
 * on the system's library path. The window calls do nothing (there is no Win32 window manager).
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static unsigned int error_mode = 0;

unsigned int SetErrorMode(unsigned int mode)
{
	unsigned int previous = error_mode;
	error_mode = mode;
	return previous;
}

/* the folder of this library, with a trailing '/', or "" if unknown */
static void own_folder(char *buf, size_t size)
{
	Dl_info info;
	buf[0] = '\0';
	if (dladdr((void *)own_folder, &info) && info.dli_fname != NULL) {
		const char *slash = strrchr(info.dli_fname, '/');
		if (slash != NULL && (size_t)(slash - info.dli_fname + 1) < size) {
			memcpy(buf, info.dli_fname, slash - info.dli_fname + 1);
			buf[slash - info.dli_fname + 1] = '\0';
		}
	}
}

void *LoadLibrary(const char *name)
{
	char file[4096], path[8192];
	void *handle;
	char *p;

	if (name == NULL || strlen(name) >= sizeof(file))
		return NULL;
	strcpy(file, name);
	for (p = file; *p; p++)
		if (*p == '\\')
			*p = '/';
	if (strchr(file, '/') != NULL)
		return dlopen(file, RTLD_NOW | RTLD_LOCAL);

	own_folder(path, sizeof(path));
	if (path[0] != '\0') {
		strcat(path, file);
		if (access(path, F_OK) == 0 && (handle = dlopen(path, RTLD_NOW | RTLD_LOCAL)) != NULL)
			return handle;
	}
	snprintf(path, sizeof(path), "./%s", file);
	if (access(path, F_OK) == 0 && (handle = dlopen(path, RTLD_NOW | RTLD_LOCAL)) != NULL)
		return handle;
	return dlopen(file, RTLD_NOW | RTLD_LOCAL);
}

void *GetProcAddress(void *module, const char *name)
{
	if (module == NULL || name == NULL)
		return NULL;
	return dlsym(module, name);
}

int FreeLibrary(void *module)
{
	return module != NULL && dlclose(module) == 0;
}

int ShowWindow(void *hwnd, int cmdshow)
{
	return 0;
}

int SetWindowPos(int hwnd, int insertafter, int x, int y, int cx, int cy, unsigned int flags)
{
	return 1;
}

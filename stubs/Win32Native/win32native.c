/*
 * Stand-in for the Windows DLL entry points that the program (grouper.exe) and the updater
 * (UpdaterApp.exe) declare with DllImport and call: user32, kernel32, shell32, psapi, lz32, winmm,
 * msvcrt and the program's own Native.dll. Mono maps those DLL names to this library through the
 * <dllmap> lines of each program's .config (dllmap.config.txt beside this file).
 *
 * Each entry point does the plain thing Linux allows (folder paths, drive types, file type names,
 * LZ file copies, message ids, folder access) or returns the failure value its callers handle.
 * Window handles here are Mono's own, which no native code can act on: the window calls do nothing
 * and report failure or "no".
 *
 * Strings: Mono passes ANSI and CharSet.Auto strings as UTF-8 here, CharSet.Unicode and LPWStr
 * strings as UTF-16.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <ctype.h>
#include <errno.h>
#include <fcntl.h>
#include <fenv.h>
#include <pthread.h>
#include <unistd.h>
#include <sys/stat.h>
#include <sys/types.h>
#include <sys/vfs.h>

#define EXPORT __attribute__((visibility("default")))

typedef int32_t BOOL;
typedef uint32_t UINT;
#define TRUE 1
#define FALSE 0
#define MAX_PATH 260

/* ---- helpers ---------------------------------------------------------------------------- */

/* UTF-16 (as Mono passes LPWStr) to a malloc'ed UTF-8 string. */
static char *utf16_to_utf8(const uint16_t *w)
{
	size_t n = 0, i, o = 0;
	char *s;

	if (w == NULL)
		return NULL;
	while (w[n] != 0)
		n++;
	s = malloc(n * 4 + 1);
	if (s == NULL)
		return NULL;
	for (i = 0; i < n; i++) {
		uint32_t c = w[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000) {
			c = 0x10000 + ((c - 0xD800) << 10) + (w[i + 1] - 0xDC00);
			i++;
		}
		if (c < 0x80) {
			s[o++] = (char)c;
		} else if (c < 0x800) {
			s[o++] = (char)(0xC0 | (c >> 6));
			s[o++] = (char)(0x80 | (c & 0x3F));
		} else if (c < 0x10000) {
			s[o++] = (char)(0xE0 | (c >> 12));
			s[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
			s[o++] = (char)(0x80 | (c & 0x3F));
		} else {
			s[o++] = (char)(0xF0 | (c >> 18));
			s[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
			s[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
			s[o++] = (char)(0x80 | (c & 0x3F));
		}
	}
	s[o] = 0;
	return s;
}

static void copy_out(char *dst, size_t cb, const char *src)
{
	size_t n;

	if (dst == NULL || cb == 0)
		return;
	n = strlen(src);

	if (n >= cb)
		n = cb - 1;
	memcpy(dst, src, n);
	dst[n] = 0;
}

static int is_dir(const char *path)
{
	struct stat st;
	return stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

/* ---- user32 ----------------------------------------------------------------------------- */

#define MAX_MESSAGES 256
static char *g_messages[MAX_MESSAGES];
static int g_cMessages = 0;
static pthread_mutex_t g_lockMessages = PTHREAD_MUTEX_INITIALIZER;

/* One id from 0xC000 up for each distinct name (compared without case), the same id each time. */
EXPORT UINT RegisterWindowMessage(const char *name)
{
	UINT id = 0;
	int i;

	if (name == NULL || *name == 0)
		return 0;

	pthread_mutex_lock(&g_lockMessages);
	for (i = 0; i < g_cMessages; i++) {
		if (strcasecmp(g_messages[i], name) == 0) {
			id = 0xC000 + i;
			break;
		}
	}
	if (id == 0 && g_cMessages < MAX_MESSAGES) {
		g_messages[g_cMessages] = strdup(name);
		id = 0xC000 + g_cMessages;
		g_cMessages++;
	}
	pthread_mutex_unlock(&g_lockMessages);
	return id;
}

/* Window calls: no native window exists for Mono's handles. */
EXPORT BOOL BringWindowToTop(void *hwnd) { return FALSE; }
EXPORT void *SetActiveWindow(void *hwnd) { return NULL; }
EXPORT BOOL SetForegroundWindow(void *hwnd) { return FALSE; }
EXPORT BOOL ShowWindow(void *hwnd, int nCmdShow) { return FALSE; }
EXPORT void *GetAncestor(void *hwnd, UINT gaFlags) { return NULL; }
EXPORT void *GetCapture(void) { return NULL; }
EXPORT BOOL UpdateWindow(void *hwnd) { return FALSE; }
EXPORT BOOL PostMessage(void *hwnd, int msg, intptr_t wParam, intptr_t lParam) { return FALSE; }
EXPORT intptr_t SendMessage(void *hwnd, int msg, intptr_t wParam, intptr_t lParam) { return 0; }
EXPORT intptr_t SendMessageA(void *hwnd, int msg, intptr_t wParam, intptr_t lParam) { return 0; }
EXPORT BOOL ClientToScreen(void *hwnd, void *lpPoint) { return FALSE; }
EXPORT BOOL TrackMouseEvent(void *lpEventTrack) { return FALSE; }
EXPORT BOOL FlashWindowEx(void *pfwi) { return FALSE; }
EXPORT BOOL SetWindowPos(void *hwnd, void *hwndAfter, int x, int y, int cx, int cy, UINT uFlags) { return FALSE; }
EXPORT BOOL SystemParametersInfo(UINT uAction, UINT uParam, void *pvParam, UINT fWinIni) { return FALSE; }

/* No icon handle is ever handed out here, so there is none to destroy. */
EXPORT BOOL DestroyIcon(void *hIcon) { return FALSE; }

/* ---- kernel32 --------------------------------------------------------------------------- */

/* No global atom table: no atom has a name, and none can be deleted. */
EXPORT UINT GlobalGetAtomName(uint16_t nAtom, char *buffer, int nSize)
{
	if (buffer != NULL && nSize > 0)
		buffer[0] = 0;
	return 0;
}

EXPORT uint16_t GlobalDeleteAtom(uint16_t nAtom)
{
	return nAtom;
}

#define DRIVE_NO_ROOT_DIR 1
#define DRIVE_FIXED 3
#define DRIVE_REMOTE 4
#define DRIVE_CDROM 5

/* The kind of file system the path lies on: optical, network, or a fixed disk. */
EXPORT UINT GetDriveType(const char *root)
{
	struct statfs sfs;

	if (root == NULL)
		root = "/";
	if (statfs(root, &sfs) != 0)
		return DRIVE_NO_ROOT_DIR;

	switch ((unsigned long)sfs.f_type) {
	case 0x9660:		/* iso9660 */
	case 0x15013346:	/* udf */
		return DRIVE_CDROM;
	case 0x6969:		/* nfs */
	case 0xFF534D42:	/* cifs */
	case 0xFE534D42:	/* smb2 */
	case 0x517B:		/* smb */
		return DRIVE_REMOTE;
	default:
		return DRIVE_FIXED;
	}
}

/* Other processes are not opened here. */
EXPORT void *OpenProcess(UINT dwDesiredAccess, BOOL bInheritHandle, UINT dwProcessId) { return NULL; }
EXPORT BOOL CloseHandle(void *h) { return FALSE; }
EXPORT BOOL TerminateProcess(void *hProcess, UINT uExitCode) { return FALSE; }

/* No Windows version to report: the callers then take their pre-XP paths. */
EXPORT BOOL GetVersionEx(void *lpVersionInformation)
{
	return FALSE;
}

/* A Linux process already writes to the terminal it was started from, when there is one. */
EXPORT BOOL AttachConsole(int32_t dwProcessId)
{
	if (dwProcessId != -1)
		return FALSE;
	return isatty(1) || isatty(2);
}

/* ---- psapi ------------------------------------------------------------------------------ */

EXPORT BOOL EnumProcesses(int32_t *rgIDs, int32_t cb, int32_t *pcbReturned)
{
	if (pcbReturned != NULL)
		*pcbReturned = 0;
	return FALSE;
}

EXPORT UINT GetModuleFileNameEx(void *hProcess, void *hModule, char *name, int nSize)
{
	if (name != NULL && nSize > 0)
		name[0] = 0;
	return 0;
}

/* ---- shell32 ---------------------------------------------------------------------------- */

#define CSIDL_DESKTOP 0x0000
#define CSIDL_PERSONAL 0x0005
#define CSIDL_MYDOCUMENTS 0x000c
#define CSIDL_MYMUSIC 0x000d
#define CSIDL_MYVIDEO 0x000e
#define CSIDL_DESKTOPDIRECTORY 0x0010
#define CSIDL_COMMON_DESKTOPDIRECTORY 0x0019
#define CSIDL_APPDATA 0x001a
#define CSIDL_LOCAL_APPDATA 0x001c
#define CSIDL_COMMON_APPDATA 0x0023
#define CSIDL_MYPICTURES 0x0027
#define CSIDL_PROFILE 0x0028
#define CSIDL_COMMON_DOCUMENTS 0x002e
#define CSIDL_FLAG_CREATE 0x8000

/* The folder that Mono's Environment.GetFolderPath gives for the same place, under $HOME. */
static int folder_path(int csidl, char *out, size_t cb)
{
	const char *home = getenv("HOME");
	const char *env = NULL;
	const char *sub = NULL;

	if (home == NULL)
		home = "/";

	switch (csidl & 0xFF) {
	case CSIDL_DESKTOP:
	case CSIDL_DESKTOPDIRECTORY:
	case CSIDL_COMMON_DESKTOPDIRECTORY:
		sub = "Desktop";
		break;
	case CSIDL_PERSONAL:
	case CSIDL_MYDOCUMENTS:
	case CSIDL_COMMON_DOCUMENTS:
	case CSIDL_PROFILE:
		sub = "";
		break;
	case CSIDL_MYMUSIC:
		sub = "Music";
		break;
	case CSIDL_MYVIDEO:
		sub = "Videos";
		break;
	case CSIDL_MYPICTURES:
		sub = "Pictures";
		break;
	case CSIDL_APPDATA:
		env = getenv("XDG_CONFIG_HOME");
		sub = ".config";
		break;
	case CSIDL_LOCAL_APPDATA:
		env = getenv("XDG_DATA_HOME");
		sub = ".local/share";
		break;
	case CSIDL_COMMON_APPDATA:
		snprintf(out, cb, "/usr/share");
		return 1;
	default:
		return 0;
	}

	if (env != NULL && *env != 0)
		snprintf(out, cb, "%s", env);
	else if (*sub == 0)
		snprintf(out, cb, "%s", home);
	else
		snprintf(out, cb, "%s/%s", home, sub);
	return 1;
}

/* The path, when the folder is there or could be made (fCreate). */
static int special_folder(int csidl, char *out, size_t cb, int fCreate)
{
	char path[4096];

	if (!folder_path(csidl, path, sizeof(path)))
		return 0;
	if (!is_dir(path)) {
		if (!fCreate || mkdir(path, 0755) != 0)
			return 0;
	}
	copy_out(out, cb, path);
	return 1;
}

EXPORT BOOL SHGetSpecialFolderPath(void *hwnd, char *path, int csidl, BOOL fCreate)
{
	return special_folder(csidl, path, MAX_PATH, fCreate) ? TRUE : FALSE;
}

EXPORT int32_t SHGetFolderPath(void *hwnd, int csidl, void *hToken, UINT dwFlags, char *path)
{
	char tmp[MAX_PATH];

	if (path != NULL)
		path[0] = 0;
	if (!folder_path(csidl, tmp, sizeof(tmp)))
		return (int32_t)0x80070057;	/* E_INVALIDARG */
	if (!special_folder(csidl, path, MAX_PATH, (csidl & CSIDL_FLAG_CREATE) != 0))
		return (int32_t)0x80070002;	/* the folder is not there */
	return 0;
}

typedef struct {
	void *hIcon;
	int iIcon;
	uint32_t dwAttributes;
	char szDisplayName[MAX_PATH];
	char szTypeName[80];
} SHFILEINFO;

#define SHGFI_ICON 0x100
#define SHGFI_DISPLAYNAME 0x200
#define SHGFI_TYPENAME 0x400
#define SHGFI_SYSICONINDEX 0x4000
#define SHGFI_USEFILEATTRIBUTES 0x10
#define FILE_ATTRIBUTE_DIRECTORY 0x10

/*
 * File type names the way the shell names a type no program has registered ("MP3 File",
 * "File Folder") and display names; no icons, so asking for one fails.
 */
EXPORT intptr_t SHGetFileInfo(const char *path, UINT attributes, SHFILEINFO *psfi, int cb, UINT flags)
{
	const char *name, *dot;
	int fDir;

	if (path == NULL || psfi == NULL)
		return 0;
	memset(psfi, 0, cb < (int)sizeof(SHFILEINFO) ? (size_t)cb : sizeof(SHFILEINFO));

	name = strrchr(path, '/');
	name = name ? name + 1 : path;
	if (strrchr(name, '\\'))
		name = strrchr(name, '\\') + 1;
	fDir = (flags & SHGFI_USEFILEATTRIBUTES) ? (attributes & FILE_ATTRIBUTE_DIRECTORY) != 0 : is_dir(path);

	if (flags & SHGFI_DISPLAYNAME)
		copy_out(psfi->szDisplayName, sizeof(psfi->szDisplayName), name);

	if (flags & SHGFI_TYPENAME) {
		dot = strrchr(name, '.');
		if (fDir) {
			copy_out(psfi->szTypeName, sizeof(psfi->szTypeName), "File Folder");
		} else if (dot == NULL || dot[1] == 0) {
			copy_out(psfi->szTypeName, sizeof(psfi->szTypeName), "File");
		} else {
			char type[80];
			size_t i, n = 0;
			for (i = 1; dot[i] != 0 && n < sizeof(type) - 6; i++)
				type[n++] = (char)toupper((unsigned char)dot[i]);
			strcpy(type + n, " File");
			copy_out(psfi->szTypeName, sizeof(psfi->szTypeName), type);
		}
	}

	if (flags & (SHGFI_ICON | SHGFI_SYSICONINDEX))
		return 0;
	return 1;
}

EXPORT UINT ExtractIconEx(const char *file, int index, void **large, void **small, UINT nIcons)
{
	UINT i;
	for (i = 0; i < nIcons; i++) {
		if (large != NULL)
			large[i] = NULL;
		if (small != NULL)
			small[i] = NULL;
	}
	return 0;
}

/* No task bar and no notification area to talk to. */
EXPORT BOOL SHAppBarMessage(UINT dwMessage, void *pData) { return FALSE; }
EXPORT BOOL Shell_NotifyIcon(UINT cmd, void *data) { return FALSE; }

/* ---- winmm ------------------------------------------------------------------------------ */

/* No sound aliases and no sound device. */
EXPORT BOOL PlaySound(const char *sound, intptr_t hmod, UINT flags) { return FALSE; }

/* ---- msvcrt ----------------------------------------------------------------------------- */

EXPORT void _fpreset(void)
{
	fesetenv(FE_DFL_ENV);
}

/* ---- lz32 ------------------------------------------------------------------------------- */

#define LZERROR_BADINHANDLE (-1)
#define LZERROR_BADOUTHANDLE (-2)
#define LZERROR_READ (-3)
#define LZERROR_WRITE (-4)
#define LZERROR_UNKNOWNALG (-8)

#define OF_WRITE 0x0001
#define OF_READWRITE 0x0002
#define OF_DELETE 0x0200
#define OF_CREATE 0x1000
#define OF_EXIST 0x4000

/* LZ handles are the file descriptors themselves. */
static intptr_t lz_open(const char *path, UINT style)
{
	int flags = O_RDONLY;
	int fd;

	if (path == NULL)
		return LZERROR_BADINHANDLE;
	if (style & OF_DELETE)
		return unlink(path) == 0 ? 1 : LZERROR_BADINHANDLE;
	if (style & OF_CREATE)
		flags = O_RDWR | O_CREAT | O_TRUNC;
	else if (style & OF_READWRITE)
		flags = O_RDWR;
	else if (style & OF_WRITE)
		flags = O_WRONLY;

	fd = open(path, flags, 0644);
	if (fd < 0)
		return LZERROR_BADINHANDLE;
	if (style & OF_EXIST) {
		close(fd);
		return 1;
	}
	return fd;
}

EXPORT intptr_t LZOpenFile(const char *path, void *lpOf, UINT style)
{
	return lz_open(path, style);
}

EXPORT intptr_t LZOpenFileW(const uint16_t *path, void *lpOf, UINT style)
{
	char *s = utf16_to_utf8(path);
	intptr_t h = lz_open(s, style);
	free(s);
	return h;
}

/* A plain file is read as it is; a file compressed by compress.exe ("SZDD") is not expanded here. */
EXPORT int32_t LZInit(intptr_t hfSrc)
{
	unsigned char magic[4];
	ssize_t cb;

	if (hfSrc < 0)
		return LZERROR_BADINHANDLE;
	cb = pread((int)hfSrc, magic, sizeof(magic), 0);
	if (cb < 0)
		return LZERROR_READ;
	if (cb == 4 && memcmp(magic, "SZDD", 4) == 0)
		return LZERROR_UNKNOWNALG;
	return (int32_t)hfSrc;
}

/* Copies the source to the destination; the number of bytes written, or an LZERROR value. */
EXPORT int32_t LZCopy(intptr_t hfSource, intptr_t hfDest)
{
	char buf[65536];
	int64_t total = 0;
	ssize_t cb;
	int32_t r;

	if (hfSource < 0)
		return LZERROR_BADINHANDLE;
	if (hfDest < 0)
		return LZERROR_BADOUTHANDLE;
	r = LZInit(hfSource);
	if (r < 0)
		return r;

	while ((cb = read((int)hfSource, buf, sizeof(buf))) > 0) {
		ssize_t off = 0;
		while (off < cb) {
			ssize_t w = write((int)hfDest, buf + off, (size_t)(cb - off));
			if (w < 0)
				return LZERROR_WRITE;
			off += w;
		}
		total += cb;
	}
	if (cb < 0)
		return LZERROR_READ;
	return (int32_t)total;
}

EXPORT void LZClose(intptr_t hf)
{
	if (hf >= 0)
		close((int)hf);
}

/* ---- Native.dll (the program's own) ----------------------------------------------------- */

/* Gives the owner full use of the folder and says whether the user can read, write and enter it. */
EXPORT BOOL SetFolderPermissions(const uint16_t *folder)
{
	char *path = utf16_to_utf8(folder);
	struct stat st;
	BOOL f = FALSE;

	if (path != NULL && stat(path, &st) == 0 && S_ISDIR(st.st_mode)) {
		if (st.st_uid == geteuid())
			chmod(path, (st.st_mode & 07777) | S_IRWXU);
		f = access(path, R_OK | W_OK | X_OK) == 0;
	}
	free(path);
	return f;
}

/* ---- shell32: the shell namespace (ThumbnailCreator.GetThumbnailFromShell) ------------------ */

/* The shell's task allocator: an IMalloc COM object over malloc/free, one for the process. There
 * is no shell namespace here: SHGetDesktopFolder fails, and the caller then gives no thumbnail. */
typedef struct IMallocImpl { const void *const *vtbl; } IMallocImpl;

static int32_t malloc_QueryInterface(IMallocImpl *self, const void *riid, void **ppv) { *ppv = self; return 0; }
static UINT malloc_AddRef(IMallocImpl *self) { return 1; }
static UINT malloc_Release(IMallocImpl *self) { return 1; }
static void *malloc_Alloc(IMallocImpl *self, int32_t cb) { return malloc(cb > 0 ? (size_t)cb : 1); }
static void *malloc_Realloc(IMallocImpl *self, void *pv, int32_t cb) { return realloc(pv, cb > 0 ? (size_t)cb : 1); }
static void malloc_Free(IMallocImpl *self, void *pv) { free(pv); }
static int32_t malloc_GetSize(IMallocImpl *self, void *pv) { return -1; }
static int32_t malloc_DidAlloc(IMallocImpl *self, void *pv) { return -1; }
static void malloc_HeapMinimize(IMallocImpl *self) { }

static const void *const malloc_vtbl[] = {
	(void *)malloc_QueryInterface, (void *)malloc_AddRef, (void *)malloc_Release,
	(void *)malloc_Alloc, (void *)malloc_Realloc, (void *)malloc_Free,
	(void *)malloc_GetSize, (void *)malloc_DidAlloc, (void *)malloc_HeapMinimize
};
static IMallocImpl shell_malloc = { malloc_vtbl };

#define E_FAIL ((int32_t)0x80004005)

EXPORT int32_t SHGetMalloc(void **ppMalloc) { *ppMalloc = &shell_malloc; return 0; }
EXPORT int32_t SHGetDesktopFolder(void **ppshf) { *ppshf = NULL; return E_FAIL; }
EXPORT BOOL SHGetPathFromIDList(void *pidl, char *pszPath) { if (pszPath != NULL) pszPath[0] = 0; return FALSE; }

/*
 * Stand-in for the Windows API entries that Talvovik.Common.Utils calls (kernel32, user32,
 * shell32), which Mono on Linux does not have. Mono reaches it through the dllmap in
 * Talvovik.Common.Utils.dll.config. Where Linux has the same service it does the work
 * (clock_gettime, statvfs, symlink); otherwise it keeps the state the calls set and read: the
 * cursor position and mouse buttons held, and one foreground window, which is this process's.
 * ShellExecute is not carried out: each request is appended as a line to the file named by the
 * environment variable TALVOVIK_SHELL_EXECUTE_LOG.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/statvfs.h>
#include <time.h>
#include <unistd.h>

#define FOREGROUND_WINDOW ((void *)0x10010)
#define VK_LBUTTON 0x01
#define VK_RBUTTON 0x02
#define MOUSEEVENTF_MOVE 0x01
#define MOUSEEVENTF_LEFTDOWN 0x02
#define MOUSEEVENTF_LEFTUP 0x04
#define MOUSEEVENTF_RIGHTDOWN 0x08
#define MOUSEEVENTF_RIGHTUP 0x10

static int cursor_x, cursor_y;
static int left_down, right_down;

/* kernel32 */

int QueryPerformanceCounter(int64_t *count)
{
	struct timespec now;

	if (clock_gettime(CLOCK_MONOTONIC, &now) != 0)
		return 0;
	*count = (int64_t)now.tv_sec * 1000000000 + now.tv_nsec;
	return 1;
}

int QueryPerformanceFrequency(int64_t *frequency)
{
	*frequency = 1000000000;
	return 1;
}

int GetDiskFreeSpaceExA(const char *root, int64_t *free_to_caller, int64_t *total, int64_t *total_free)
{
	struct statvfs fs;

	if (root == NULL || statvfs(root, &fs) != 0)
		return 0;
	*free_to_caller = (int64_t)fs.f_bavail * fs.f_frsize;
	*total = (int64_t)fs.f_blocks * fs.f_frsize;
	*total_free = (int64_t)fs.f_bfree * fs.f_frsize;
	return 1;
}

unsigned char CreateSymbolicLink(const char *link_name, const char *target, int flags)
{
	(void)flags;
	return symlink(target, link_name) == 0;
}

/* user32 */

void *GetForegroundWindow(void)
{
	return FOREGROUND_WINDOW;
}

int GetWindowThreadProcessId(void *window, uint32_t *process_id)
{
	if (window != FOREGROUND_WINDOW) {
		*process_id = 0;
		return 0;
	}
	*process_id = (uint32_t)getpid();
	return (int)getpid();
}

short GetAsyncKeyState(int key)
{
	if ((key == VK_LBUTTON && left_down) || (key == VK_RBUTTON && right_down))
		return (short)0x8000;
	return 0;
}

void mouse_event(int flags, int x, int y, int data, void *extra_info)
{
	(void)data;
	(void)extra_info;
	if (flags & MOUSEEVENTF_MOVE) {
		cursor_x += x;
		cursor_y += y;
	}
	if (flags & MOUSEEVENTF_LEFTDOWN)
		left_down = 1;
	if (flags & MOUSEEVENTF_LEFTUP)
		left_down = 0;
	if (flags & MOUSEEVENTF_RIGHTDOWN)
		right_down = 1;
	if (flags & MOUSEEVENTF_RIGHTUP)
		right_down = 0;
}

int SetCursorPos(int x, int y)
{
	cursor_x = x;
	cursor_y = y;
	return 1;
}

/* shell32 */

intptr_t ShellExecute(int32_t window, const char *operation, const char *file, const char *parameters,
		      const char *directory, int show)
{
	const char *log_name = getenv("TALVOVIK_SHELL_EXECUTE_LOG");
	FILE *log;

	(void)window;
	if (log_name == NULL || (log = fopen(log_name, "a")) == NULL)
		return 2; /* ERROR_FILE_NOT_FOUND: nothing can carry the request out */
	fprintf(log, "%s\t%s\t%s\t%s\t%d\n", operation ? operation : "", file ? file : "",
		parameters ? parameters : "", directory ? directory : "", show);
	fclose(log);
	return 42; /* above 32: success */
}

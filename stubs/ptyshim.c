/*
 * Stand-in for a real serial line's modem signals (LD_PRELOAD shim, part of the serial device
 * stand-in). Mono's SerialPort.Open reads and sets the RTS/DTR lines with TIOCMGET, TIOCMBIS and
 * TIOCMBIC (TIOCMSET in Mono 6.8), which a pseudo-terminal refuses. This answers those ioctls on a
 * pty as a line with every signal up, and passes every other call on to the C library.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list ap;
	void *arg;
	int result;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	result = real_ioctl(fd, request, arg);
	if (result == -1 && errno == ENOTTY
	    && (request == TIOCMGET || request == TIOCMBIS || request == TIOCMBIC
	        || request == TIOCMSET)) {
		if (request == TIOCMGET)
			*(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
		return 0;
	}
	return result;
}

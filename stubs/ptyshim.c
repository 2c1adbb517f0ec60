/* Stand-in for the modem and serial-driver ioctls of a real serial port, loaded with
 * LD_PRELOAD so that Mono's SerialPort opens a pty (a socat pty pair is the cable).
 * When TIOCMGET, TIOCMSET, TIOCGSERIAL or TIOCSSERIAL fails with ENOTTY it answers
 * success, with zeroed results for TIOCMGET and TIOCGSERIAL. Nothing else changes. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <linux/serial.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY) {
        switch (request) {
        case TIOCMGET:
            memset(arg, 0, sizeof(int));
            return 0;
        case TIOCGSERIAL:
            memset(arg, 0, sizeof(struct serial_struct));
            return 0;
        case TIOCMSET:
        case TIOCSSERIAL:
            return 0;
        }
    }
    return rc;
}

/* Stand-in helper for running on Linux only: an LD_PRELOAD library that lets Mono's
 * SerialPort.Open work on a pseudo-terminal. Ptys refuse the modem-line ioctls
 * (TIOCMGET, TIOCMSET, TIOCMBIS, TIOCMBIC) with ENOTTY or EINVAL; here those calls succeed
 * (TIOCMGET reports no lines set). Every other call is passed through unchanged.
 * Build: cc -shared -fPIC -o stubs/ptyshim.so stubs/ptyshim.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    int saved = errno;
    int rc = real_ioctl(fd, request, arg);
    int modemLine = request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC;
    if (rc == -1 && modemLine && (errno == ENOTTY || errno == EINVAL)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        errno = saved;
        return 0;
    }
    return rc;
}

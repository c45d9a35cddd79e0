/*
 * Stand-in for the modem lines of a real serial port (a pseudo-terminal has none). Preloaded
 * (LD_PRELOAD) into Mono so that System.IO.Ports.SerialPort can open a pty slave: its ioctl
 * wrapper passes every request to the real ioctl and, when a modem-line request (TIOCMGET,
 * TIOCMSET, TIOCMBIS, TIOCMBIC) fails on a terminal, answers it with success; TIOCMGET then
 * reports CTS, DSR and CD raised. Built by .ci/run: gcc -shared -fPIC -o ptymodem.so ptymodem.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int ret;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    ret = real_ioctl(fd, request, arg);
    if (ret == -1 && isatty(fd) &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = TIOCM_CTS | TIOCM_DSR | TIOCM_CD | TIOCM_RTS | TIOCM_DTR;
        return 0;
    }
    return ret;
}

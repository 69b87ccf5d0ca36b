/* Stand-in per la scheda S441, dispositivo che qui non si può avere: shim LD_PRELOAD per chi le
 * parla su uno pseudo-terminale. SerialPort di Mono imposta sempre DTR/RTS all'apertura e uno
 * pseudo-terminale rifiuta quegli ioctl (ENOTTY): qui TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC,
 * se il vero ioctl li rifiuta, riescono su uno stato delle linee tenuto in memoria. Tutto il
 * resto passa al vero ioctl. Compilare: gcc -shared -fPIC -o ttyshim.so ttyshim.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

/* linee modem finte: DTR e RTS come le imposta chi apre, CTS/DSR/CD sempre presenti */
static int linee = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;

int ioctl(int fd, unsigned long richiesta, ...)
{
    static int (*vero_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int errno_prima = errno;
    int r;

    va_start(ap, richiesta);
    arg = va_arg(ap, void *);
    va_end(ap);

    if (!vero_ioctl)
        vero_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    r = vero_ioctl(fd, richiesta, arg);
    if (r == 0 || errno != ENOTTY || arg == 0)
        return r;

    switch (richiesta) {
    case TIOCMGET: *(int *)arg = linee; break;
    case TIOCMSET: linee = *(int *)arg | TIOCM_CTS | TIOCM_DSR | TIOCM_CD; break;
    case TIOCMBIS: linee |= *(int *)arg; break;
    case TIOCMBIC: linee &= ~*(int *)arg | TIOCM_CTS | TIOCM_DSR | TIOCM_CD; break;
    default: return r;
    }
    errno = errno_prima;
    return 0;
}

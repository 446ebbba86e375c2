// Stand-in for Module1, the C runtime calls (_open, _lseek, _locking, _close) of the native code
// that tsxUseCounter came from. The work is done by the machine's C library: byte locks are
// open-file-description locks (F_OFD_SETLK), so two handles exclude each other in one process as
// in two; a handle is also refused a byte it holds itself, as on Windows.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Sage.GoldInterop
{
  static class Module1
  {
    const int O_RDWR = 2, O_CREAT = 64, F_OFD_SETLK = 37, F_WRLCK = 1, F_UNLCK = 2;

    struct Flock { public short l_type, l_whence; public long l_start, l_len; public int l_pid; }

    [DllImport("libc")] static extern int open(string path, int flags, int mode);
    [DllImport("libc")] static extern long lseek(int fd, long offset, int whence);
    [DllImport("libc")] static extern int fcntl(int fd, int cmd, ref Flock lk);
    [DllImport("libc")] static extern int close(int fd);

    // The bytes each handle holds locked: (handle, offset).
    static readonly HashSet<(int, long)> held = new HashSet<(int, long)>();

    public static int _open(string path) => open(path, O_RDWR | O_CREAT, 438 /* 0666 */);

    public static long _lseek(int handle, long offset, int origin) => lseek(handle, offset, origin);

    public static int _locking(int handle, int mode, long nbytes)
    {
      long pos = lseek(handle, 0, 1);
      var lk = new Flock { l_type = (short)(mode == 0 ? F_UNLCK : F_WRLCK), l_start = pos, l_len = nbytes };
      lock (held)
      {
        for (long b = pos; b < pos + nbytes; ++b)
          if (mode != 0 && held.Contains((handle, b)))
            return -1;
        if (fcntl(handle, F_OFD_SETLK, ref lk) == -1)
          return -1;
        for (long b = pos; b < pos + nbytes; ++b)
          if (mode == 0) held.Remove((handle, b)); else held.Add((handle, b));
      }
      return 0;
    }

    public static int _close(int handle)
    {
      lock (held)
        held.RemoveWhere(h => h.Item1 == handle);
      return close(handle);
    }
  }
}

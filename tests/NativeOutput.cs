using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Welvitor.Tests
{
    /// <summary>
    /// Captures what the process writes on standard output while it lives, native stand-ins included (the mail client and
    /// the spooler print there), by pointing file descriptor 1 at a file.
    /// </summary>
    public sealed class NativeOutput : IDisposable
    {
        private readonly string file = Path.GetTempFileName();
        private readonly int saved;

        public NativeOutput()
        {
            Console.Out.Flush();
            saved = dup(1);
            int fd = open(file, 1 /* O_WRONLY */);
            dup2(fd, 1);
            close(fd);
        }

        public string Text { get; private set; }

        public void Dispose()
        {
            if (Text != null)
                return;
            Console.Out.Flush();
            dup2(saved, 1);
            close(saved);
            Text = File.ReadAllText(file);
            File.Delete(file);
        }

        [DllImport("libc")] private static extern int dup(int fd);
        [DllImport("libc")] private static extern int dup2(int fd, int fd2);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc")] private static extern int open(string path, int flags);
    }
}

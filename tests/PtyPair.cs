using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace FirmwareUpdate.Tests {
    /// <summary>
    /// A socat pty pair: the program opens Near, the test reads and writes Far.
    /// </summary>
    sealed class PtyPair : IDisposable {
        readonly Process socat;
        readonly string near;
        public readonly SerialPort Far;

        public PtyPair(string near) {
            this.near = near;
            string far = "/tmp/far-" + Path.GetFileName(near);
            File.Delete(near);
            File.Delete(far);
            socat = Process.Start("socat", $"pty,raw,echo=0,link={near} pty,raw,echo=0,link={far}");
            Wait(() => File.Exists(near) && File.Exists(far));
            Far = new SerialPort(far) { ReadTimeout = 3000, Encoding = System.Text.Encoding.GetEncoding(28591) };
            Far.Open();
        }

        public byte[] ReadFar(int count) {
            byte[] b = new byte[count];
            for (int n = 0; n < count;)
                n += Far.Read(b, n, count - n);
            return b;
        }

        [DllImport("libc")]
        static extern int readlink(string path, byte[] buf, int size);

        static string ReadLink(string path) {
            byte[] b = new byte[256];
            int n = readlink(path, b, b.Length);
            return n < 0 ? null : Encoding.ASCII.GetString(b, 0, n);
        }

        /// <summary>
        /// How many of this process's open files are the pty that the program opens.
        /// </summary>
        public int NearHeld() {
            string pty = ReadLink(near);
            return Directory.GetFiles("/proc/self/fd").Count(fd => ReadLink(fd) == pty);
        }

        public void Dispose() {
            Far.Close();
            socat.Kill();
            socat.WaitForExit();
        }

        static readonly BlockingCollection<Action> uiWork = new BlockingCollection<Action>();

        static PtyPair() {
            Thread ui = new Thread(() => {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action a in uiWork.GetConsumingEnumerable()) a();
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        /// <summary>
        /// Runs body on the one UI thread of the run, as the program has one: Mono's WinForms
        /// context posts every continuation to the thread that first made it.
        /// </summary>
        public static void OnUiThread(Action body) {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim()) {
                uiWork.Add(() => {
                    try { body(); } catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            error?.Throw();
        }

        /// <summary>Pumps WinForms events until cond holds; fails after 5 s.</summary>
        public static void Wait(Func<bool> cond) {
            Stopwatch sw = Stopwatch.StartNew();
            while (!cond()) {
                if (sw.ElapsedMilliseconds > 5000) throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }
    }
}

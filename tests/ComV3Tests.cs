/*
 * Tests ComV3, ComUtilV3, CirBuf and ComConnectV3 against socat pty pairs: the code under test
 * opens the near end, and the test reads or writes the far end through PtyPair. The static
 * constructor points the FTDI stub at a second pty, so USB connections run on the same machine.
 * Parallel runs are off because the tests reuse the same pty paths and one environment variable.
 * Tests that build combo boxes run on PtyPair's single UI thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SelleLin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FirmwareUpdate.Tests {
    public class ComV3Tests {
        const string Port = "/dev/ttyUSB91";
        const string FtdiPort = "/dev/ttyUSB92";

        static ComV3Tests() {
            // Maps the description muDMS 12 to FtdiPort; Other points to a port that no test
            // creates, and the scan test expects it to be left out of the list.
            Environment.SetEnvironmentVariable("FTD2XX_DEVICES", "muDMS 12=" + FtdiPort + ";Other=/dev/ttyUSB93");
        }

        static ComV3 OpenRS232(int bps = 19200) {
            ComV3 com = new ComV3(new ComConnectV3 { Name = "COM: " + Port, ConnectString = Port });
            Assert.Equal(0, com.Open(bps));
            return com;
        }

        static byte[] Bytes(string s) => clsUtil2.enc.GetBytes(s);

        [Fact]
        public void Scan_lists_pty_and_listed_ftdi_devices() {
            // The scan runs on the UI thread and Wait pumps events there, so the scan's
            // continuations, posted back to that thread, can run and complete it.
            using (new PtyPair(Port)) PtyPair.OnUiThread(() => {
                ComboBox cmb = new ComboBox();
                ComUtilV3.AddCmbBox(cmb);
                Task scan = ComUtilV3.FindComsAsync();
                PtyPair.Wait(() => scan.IsCompleted);

                string[] names = cmb.Items.Cast<object>().Select(o => o.ToString()).ToArray();
                Assert.Contains("COM: " + Port, names);
                Assert.Contains("USB: muDMS 12", names);
                Assert.DoesNotContain("USB: Other", names);
                Assert.Equal(0, cmb.SelectedIndex);
            });
        }

        [Fact]
        public void Rate_list_keeps_selected_rate_or_falls_back_to_19200() {
            ComboBox cmb = new ComboBox();
            // Traced: with nothing selected the rate is 19200; rebuilding with a list that holds
            // the selected 250000 keeps it; rebuilding with only 9600 leaves no selection, and the
            // rate falls back to 19200.
            ComUtilV3.cmbBPSlist(cmb);
            Assert.Equal(19200, ComUtilV3.cmbGetBPS(cmb));
            cmb.SelectedItem = 250000;
            ComUtilV3.cmbBPSlist(cmb, new[] { 9600, 250000 });
            Assert.Equal(250000, ComUtilV3.cmbGetBPS(cmb));
            ComUtilV3.cmbBPSlist(cmb, new[] { 9600 });
            Assert.Equal(-1, cmb.SelectedIndex);
            Assert.Equal(19200, ComUtilV3.cmbGetBPS(cmb));
        }

        [Fact]
        public void Open_and_close_rs232() {
            using (PtyPair pty = new PtyPair(Port))
            using (PtyPair usb = new PtyPair(FtdiPort)) {
                ComV3 com = OpenRS232(1000000);
                Assert.Equal(ComV3.E_OpenState.Open, com.openState);
                // NearHeld counts this process's open handles on the near pty, so 1 means the port
                // is open exactly once.
                Assert.Equal(1, pty.NearHeld());
                // Opening a port of the other kind on the same object releases the one it holds.
                Assert.Equal(0, com.Open(new ComConnectV3 {
                    Name = "USB: muDMS 12", ConnectString = "muDMS 12", comType = ComUtilV3.eComTypes.FTDI }));
                Assert.Equal(0, pty.NearHeld());
                Assert.Equal(0, com.Open(new ComConnectV3 { Name = "COM: " + Port, ConnectString = Port }));
                Assert.Equal(0, usb.NearHeld());
                com.Close();
                Assert.Equal(ComV3.E_OpenState.Closed, com.openState);
            }
        }

        [Fact]
        public void WritePace_delivers_exact_bytes_with_each_pace() {
            using (PtyPair pty = new PtyPair(Port)) {
                ComV3 com = OpenRS232();
                // Holds a space, a tab, a newline and 0x81, so any pace that alters or drops such
                // bytes fails the comparison.
                byte[] data = Bytes("a b\tcd\n\x81");
                foreach (ComV3.E_Pace pace in Enum.GetValues(typeof(ComV3.E_Pace))) {
                    Assert.Equal(0, com.writePace(data, pace));
                    Assert.Equal(data, pty.ReadFar(data.Length));
                }
                com.Close();
                // Writing after Close returns 1 rather than 0.
                Assert.Equal(1, com.Write(data));
            }
        }

        [Fact]
        public void Receive_fills_both_queues_and_reads_lines() {
            using (PtyPair pty = new PtyPair(Port)) {
                ComV3 com = OpenRS232();
                pty.Far.Write("hello\nwor");
                // Both queues get all nine bytes of hello\nwor; reading lines from queue 1 below
                // leaves queue 2 at 9.
                PtyPair.Wait(() => com.BytesinQ(1) == 9 && com.BytesinQ(2) == 9);
                Assert.Equal("hello", com.ReadLn());
                // The unterminated rest, wor, still comes back when ReadLn is given 200, with no
                // newline to end it.
                Assert.Equal("wor", com.ReadLn(200));
                Assert.Equal(9, com.BytesinQ(2));

                pty.Far.Write("ab");
                byte[] buf = new byte[4];
                // Only two of the four requested bytes arrive within 300, so Read returns false
                // but has filled the first two.
                Assert.False(com.Read(ref buf, 300));
                Assert.Equal(Bytes("ab"), buf.Take(2));
                com.Close();
            }
        }

        [Fact]
        public async Task SendExpect_matches_end_start_contain_and_times_out() {
            using (PtyPair pty = new PtyPair(Port)) {
                ComV3 com = OpenRS232();
                // Each case gets the same reply, START mid END then é; rtnString runs from the
                // start of this case's reply to the end of the match, or holds all of it when
                // nothing matches within 500.
                var cases = new[] {
                    (ComV3.E_SEcheck.end, "END", true, "START mid END"),
                    (ComV3.E_SEcheck.start, "START", true, "START"),
                    (ComV3.E_SEcheck.contain, "mid", true, "START mid"),
                    (ComV3.E_SEcheck.contain, "none", false, "START mid END\u00e9"),
                };
                foreach (var (type, expect, ok, got) in cases) {
                    // Answers only after reading go\n, so the reply follows the send.
                    Task reply = Task.Run(() => {
                        Assert.Equal(Bytes("go\n"), pty.ReadFar(3));
                        // Far encodes Latin-1, so é goes out as the single byte 0xE9 and reads
                        // back as the same char.
                        pty.Far.Write("START mid END\u00e9");
                    });
                    ComV3.SendExpectRtn rtn = com.SendExpect("go\n", expect, 500, type);
                    await reply;
                    Assert.Equal(ok, rtn.OK);
                    Assert.Equal(got, rtn.rtnString);
                    Thread.Sleep(50);
                }
                com.Close();
            }
        }

        [Fact]
        public void Reboot_sends_the_reboot_sequence() {
            using (PtyPair pty = new PtyPair(Port)) {
                ComV3 com = OpenRS232();
                ComUtilV3.RebootTest(com);
                byte[] want = new byte[] { 0x7f, 0x7f }.Concat(Bytes("\n\n/1~"))
                    .Concat(new byte[] { 0x81, 0x81, 0x81, 0xc0, 0xc0, 0xc0, 0x94 })
                    .Concat(Bytes("/reboot\n")).ToArray();
                Assert.Equal(want, pty.ReadFar(want.Length));
                com.Close();
            }
        }

        [Fact]
        public void Ftdi_opens_by_description_and_carries_bytes() {
            using (PtyPair pty = new PtyPair(FtdiPort)) {
                ComV3 com = new ComV3(new ComConnectV3 {
                    Name = "USB: muDMS 12", ConnectString = "muDMS 12", comType = ComUtilV3.eComTypes.FTDI });
                // Open with no rate leaves this FTDI connection at 250000.
                Assert.Equal(0, com.Open());
                Assert.Equal(250000, com.Connect.BPS);
                com.WriteLn("ping");
                Assert.Equal(Bytes("ping\n"), pty.ReadFar(5));
                pty.Far.Write("pong\n");
                Assert.Equal("pong", com.ReadLn());
                com.Close();

                com.Connect.ConnectString = "unknown";
                // An unknown description makes Open return 1 and leaves the state at Opening, not
                // Closed.
                Assert.Equal(1, com.Open());
                Assert.Equal(ComV3.E_OpenState.Opening, com.openState);
            }
        }

        [Fact]
        public async Task Firmware_file_is_delivered_in_order() {
            using (PtyPair pty = new PtyPair(Port)) {
                ComV3 com = OpenRS232();
                string path = Path.GetTempFileName();
                // 1001 bytes of i*7 cut to a byte; neighbours always differ by 7, so a lost,
                // repeated or swapped byte fails the comparison.
                File.WriteAllBytes(path, Enumerable.Range(0, 1001).Select(i => (byte)(i * 7)).ToArray());
                byte[] data = File.ReadAllBytes(path);
                Assert.Equal(0, await com.WritePaceAsync(data));
                Assert.Equal(data, pty.ReadFar(data.Length));
                com.Close();
                File.Delete(path);
            }
        }

        [Fact]
        public void CirBuf_drops_oldest_when_full_and_queues_are_independent() {
            CirBuf buf = new CirBuf();
            // Four bytes past cirBufSize: a count of 65534 in each queue and 6 as the first byte
            // out show that the oldest bytes were dropped.
            for (int i = 0; i < CirBuf.cirBufSize + 4; i++)
                buf.Enque((byte)i);
            Assert.Equal(65534, buf.Count(1));
            Assert.Equal(65534, buf.Count(2));
            Assert.Equal(6, buf.Deque(1));
            // Clearing queue 1 leaves queue 2 whole, still starting at byte 6.
            buf.Clear(1);
            Assert.Equal(0, buf.Count(1));
            Assert.Equal(65534, buf.Count(2));
            Assert.Equal(6, buf.Deque(2));
        }

        [Fact]
        public void Copy_null_resets_only_connect_string_and_type() {
            ComConnectV3 c = new ComConnectV3 {
                Name = "USB: muDMS 12", ConnectString = "muDMS 12", comType = ComUtilV3.eComTypes.FTDI, BPS = 250000 };
            c.Copy(null);
            Assert.Equal("", c.ConnectString);
            Assert.Equal(ComUtilV3.eComTypes.RS232, c.comType);
            Assert.Equal("USB: muDMS 12", c.Name);
            Assert.Equal(250000, c.BPS);
        }
    }
}

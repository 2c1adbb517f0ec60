/*
 * Finds serial and FTDI ports, opens one, and moves bytes both ways through a shared receive
 * buffer. FindComsAsync rebuilds the static g_coms list on a worker thread and loads it into every
 * combo box registered with AddCmbBox; each entry is a ComConnectV3 that ComV3 copies and opens.
 * Once Open succeeds, ReadLoopAsync runs on the thread pool and enqueues each received byte into a
 * CirBuf, which keeps two independent read cursors over one 65536-byte ring. Writes go straight to
 * the port, while Read, ReadLn, ReadByte and SendExpect all take bytes from that ring, so a port
 * must be open before reads can return data.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Text;
using System.Collections.Generic;
using FTD2XX_NET;
using System.Linq;
using System.Drawing;

namespace SelleLin {
    /// <summary>
    /// Static port discovery shared by all forms: g_coms, g_cmbBox and ScanInProgress are
    /// process-wide state read and written by the methods below.
    /// </summary>
    public static class ComUtilV3 {
        /// <summary>
        /// LoadLibrary and FreeLibrary are used only to probe whether the FTDI driver DLL can be
        /// loaded before any FTDI call is made.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(string dllToLoad);
        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Set by FindComsAsync from the DLL probe; when false, FTDI enumeration is skipped and
        /// only serial ports are listed.
        /// </summary>
        public static bool FTDIflag;

        public enum eComTypes { RS232, FTDI };
        /// <summary>
        /// Rebuilt on every scan and holds entries of both types; its items are what the registered
        /// combo boxes display.
        /// </summary>
        public static List<ComConnectV3> g_coms = new List<ComConnectV3>();

        /// <summary>
        /// Baud rates offered by cmbBPSlist when it is given no list of its own.
        /// </summary>
        public static int[] BPSlistDefault = new int[] { 9600, 19200, 38400, 57600, 62500, 115200,125000,200000,250000,1000000 };

        /// <summary>
        /// Combo boxes refreshed by FindComsAsync; AddCmbBox adds each box at most once.
        /// </summary>
        public static List<ComboBox> g_cmbBox = new List<ComboBox>();
        /// <summary>
        /// Guards FindComsAsync against a second scan starting while the first is still awaiting
        /// its worker task.
        /// </summary>
        public static bool ScanInProgress = false;

        /// <summary>
        /// Sends a fixed byte and text sequence ending in "/reboot".
        /// </summary>
        public static void RebootTest(ComV3 com) {
             com.Write(new byte[] {0x7f,0x7f});      //break char
             com.Write("\n\n/1~");        //resend autobauding characters
             com.Write(new byte[] {0x81, 0x81, 0x81, 0xc0,0xc0,0xc0,0x94});
             // Each Write returns 1 when the port is not open; the results are not checked here,
             // so on a closed port the sequence is simply not sent.
             com.WriteLn("/reboot");
        }
        /// <summary>
        /// Returns false only for a null box; a box already in the list is not added again but
        /// still returns true.
        /// </summary>
        public static bool AddCmbBox(ComboBox cmb) {
            if (cmb is null) return false;
            if (!g_cmbBox.Exists(val => val == cmb)) {
                g_cmbBox.Add(cmb);
            }
            return true;
        }
        /// <summary>
        /// Removes only the RS232 entries first, so repeated calls do not duplicate ports and FTDI
        /// entries found earlier survive. A port named COM3 becomes Name "COM: COM3" with ShortName
        /// and ConnectString "COM3".
        /// </summary>
        public static void FindComs_RS() {   //110,ms
            g_coms = g_coms.FindAll(c => c.comType != ComUtilV3.eComTypes.RS232);

            string[] names = SerialPort.GetPortNames();
            foreach(string name in names) {
                ComConnectV3 comcon = new ComConnectV3();
                comcon.Name = "COM: " + name;
                comcon.ShortName = name;
                comcon.ConnectString = name;
                comcon.comType = ComUtilV3.eComTypes.RS232;
                g_coms.Add(comcon);
            }
        }

        /// <summary>
        /// Same pattern for FTDI: old FTDI entries are dropped, the device count is read, and an
        /// array of exactly that size is filled with the device list.
        /// </summary>
        public static void FindComs_FTDI() {  //181,ms
            g_coms = g_coms.FindAll(c => c.comType != ComUtilV3.eComTypes.FTDI);
            
            FTDI ftdi = new FTDI();
            uint ftdiDeviceCount = 0;

            ftdi.GetNumberOfDevices(ref ftdiDeviceCount);

            FTDI.FT_DEVICE_INFO_NODE[] ftdiDeviceList = new FTDI.FT_DEVICE_INFO_NODE[ftdiDeviceCount];
            ftdi.GetDeviceList(ftdiDeviceList);

            foreach (FTDI.FT_DEVICE_INFO_NODE device in ftdiDeviceList) {
                // A device is kept only if its description, with leading whitespace removed,
                // starts with one of six fixed prefixes. The full description is used as display
                // text and as the ConnectString that Open later passes to OpenByDescription.
                if (device.Description.TrimStart().StartsWith("muDMS") ||
                    device.Description.TrimStart().StartsWith("mu2DMS") ||
                    device.Description.TrimStart().StartsWith("bDMS") ||
                    device.Description.TrimStart().StartsWith("microDMS") ||
                    device.Description.TrimStart().StartsWith("UCM") || 
                    device.Description.TrimStart().StartsWith("Welralor")) {
                    ComConnectV3 comcon = new ComConnectV3();
                    comcon.Name = "USB: " + device.Description;
                    comcon.ShortName = device.Description;
                    comcon.ConnectString = device.Description;
                    comcon.comType = ComUtilV3.eComTypes.FTDI;
                    g_coms.Add(comcon);
                }
            }
        }

        /// <summary>
        /// Remembers the current baud (19200 when nothing is selected), refills the items and
        /// reselects that value. If the value is not in the new list, IndexOf gives -1 and the
        /// selection is cleared; for example 115200 selected and a new list of {9600, 19200} leaves
        /// nothing selected.
        /// </summary>
        public static void cmbBPSlist(ComboBox cmb, int[] bpsList = null) {
            int bps = cmbGetBPS(cmb);
            cmb.Items.Clear();
            if (bpsList == null) {
                foreach (int b in BPSlistDefault)
                    cmb.Items.Add(b);
                cmb.SelectedIndex = Array.IndexOf(BPSlistDefault,bps);
            } else {
                foreach (int b in bpsList)
                    cmb.Items.Add(b);
                cmb.SelectedIndex = Array.IndexOf(bpsList, bps);
            }
        }
        /// <summary>
        /// The cast relies on the items being boxed ints, as cmbBPSlist adds them.
        /// </summary>
        public static int cmbGetBPS(ComboBox cmb) {
            if (cmb.SelectedIndex < 0)
                return 19200;
            return (int)cmb.SelectedItem;
        }
        /// <summary>
        /// Marks each registered box as scanning, enumerates ports on the thread pool, then refills
        /// the boxes. The box updates before and after the await run on the calling thread, since
        /// await resumes on the captured Windows Forms context, so only the enumeration leaves the
        /// UI thread.
        /// </summary>
        public static async Task FindComsAsync() {
            if (ScanInProgress)   //avoid multiple call
                return;
            ScanInProgress = true;
            // The library is freed right after the probe; FTD2XX_NET loads it again itself when
            // FindComs_FTDI runs.
            IntPtr handle = LoadLibrary("FTD2XX.DLL");

            if (handle == IntPtr.Zero)
                FTDIflag = false;
            else FTDIflag = true;
            FreeLibrary(handle);

            // Saves each box's back colour so it can be restored after the scan; boxes switch to
            // DropDown because a DropDownList box cannot show the "Scanning..." text.
            Color[] cmbBcolor = new Color[g_cmbBox.Count];
            for (int i = 0; i < g_cmbBox.Count(); i++) {
                g_cmbBox[i].Items.Clear();
                g_cmbBox[i].DropDownStyle = ComboBoxStyle.DropDown;
                g_cmbBox[i].Text = "Scanning...";
                cmbBcolor[i] = g_cmbBox[i].BackColor;
                g_cmbBox[i].BackColor = System.Drawing.Color.Yellow;
            }

            // Cleared here as a whole; each Find method also removes only its own type, so either
            // can be called alone.
            g_coms.Clear();

            await Task.Run(() => {
                FindComs_RS();
                if (FTDIflag) 
                    FindComs_FTDI();//asynchronous 
            });
            

            // Restores colour and style, adds all found connections (shown by their Name via
            // ToString), and selects the first one when any were found.
            for (int i = 0; i < g_cmbBox.Count(); i++) {
                g_cmbBox[i].BackColor = cmbBcolor[i];
                g_cmbBox[i].Text = "";
                g_cmbBox[i].DropDownStyle = ComboBoxStyle.DropDownList;
                g_cmbBox[i].Items.AddRange(g_coms.ToArray());
                if (g_cmbBox[i].Items.Count > 0)
                    g_cmbBox[i].SelectedIndex = 0;
            }
            ScanInProgress = false;
        }
    }

    /// <summary>
    /// One selectable port: Name is display text, ConnectString is what Open uses (port name or
    /// FTDI description), BPS defaults to 19200, and Cmb is the box the entry came from.
    /// </summary>
    public class ComConnectV3 {
        public string Name { get; set; } = "";
        public string ShortName { get; set; } = "";
        public ComUtilV3.eComTypes comType { get; set; } = ComUtilV3.eComTypes.RS232;
        public string ConnectString { get; set; } = "";
        public int BPS { get; set; } = 19200;
        public ComboBox Cmb { get; set; } = null;

        public ComConnectV3() { }
        /// <summary>
        /// The box's items must be ComConnectV3 objects, as FindComsAsync adds them; with nothing
        /// selected SelectedItem is null and Copy resets the connection.
        /// </summary>
        public ComConnectV3(ComboBox cmb) {
            Copy((ComConnectV3)cmb.SelectedItem);
            Cmb = cmb;
        }
        public ComConnectV3(ComConnectV3 comcon) {
            Copy(comcon);
        }
        /// <summary>
        /// On null only ConnectString and comType are reset; Name, ShortName, BPS and Cmb keep
        /// their previous values.
        /// </summary>
        public void Copy(ComConnectV3 c) {
            if (c != null) {
                BPS = c.BPS;
                ConnectString = c.ConnectString;
                Name = c.Name;
                ShortName = c.ShortName;
                comType = c.comType;
                Cmb = c.Cmb;
            } else {
                ConnectString = "";
                comType = ComUtilV3.eComTypes.RS232;
            }
        }
        public override string ToString() {
            return Name;
        }
    }
    /// <summary>
    /// Ring of 65536 bytes with one producer index and two consumer indices. Each index points at
    /// the last byte written or read, so a queue is empty when its consumer index equals RXi and
    /// the next byte to read sits one past the consumer.
    /// </summary>
    public class CirBuf { 
        public const int cirMaxIndex = 0xffff;   //max index 65535
        public const int cirBufSize = cirMaxIndex + 1;  //buffer legth 65536

        private readonly object lock_obj = new object();
        private readonly byte[] cirByteRx = new byte[cirBufSize];


        /// <summary>
        /// Index of the most recently written byte; the next Enque writes at RXi + 1.
        /// </summary>
        public int RXi = 0;  //producer index
        /// <summary>
        /// Index of the last byte taken by queue 1; queue 2 reads the same bytes independently
        /// through RXm2.
        /// </summary>
        public int RXm = 0;  //q1 consumer index
        public int RXm2 = 0; //q2 consumer index

        /// <summary>
        /// Writes one byte and, when full, drops the oldest byte of whichever queue would be
        /// overtaken. A queue holds at most 65534 unread bytes: with RXm = 0 and RXi = 65534, RXi +
        /// 2 wraps to 0, so RXm moves to 1 while RXi moves to 65535, and the count stays 65534.
        /// </summary>
        public void Enque(byte b) {
            lock (lock_obj) {
                int newRXi = RXi + 1;
                if (newRXi > cirMaxIndex)
                    newRXi -= cirBufSize;   //rollover

                int RXiPlus2 = RXi + 2;
                if (RXiPlus2 > cirMaxIndex)
                    RXiPlus2 -= cirBufSize;

                if (RXiPlus2 == RXm) {
                    RXm++;                  //delete oldest
                    if (RXm > cirMaxIndex)
                        RXm -= cirBufSize;
                }
                if (RXiPlus2 == RXm2) {    //delete oldest of q2
                    RXm2++; 
                    if(RXm2 > cirMaxIndex)
                        RXm2 -= cirBufSize; //rollover
                }
                cirByteRx[newRXi] = b;
                RXi = newRXi;
            }
        }
        /// <summary>
        /// Copies, without moving any index, the bytes at indices m - count through m - 1, where m
        /// is the chosen queue's consumer index, wrapping below zero; count is capped at 65535 and
        /// at that queue's unread count. For m = 2 and count = 3 the indices read are 65535, 0 and
        /// 1. Returns null for a count of zero or less.
        /// </summary>
        public byte[] ToArray(int count, uint Qnum = 1) {
            if (count <= 0) return null;
            if (count > cirMaxIndex) count = cirMaxIndex;
            lock (lock_obj) {
                if (Count(Qnum) < count) 
                    count = Count(Qnum);
                byte[] bA= new byte[count];
                int i;
                int m = Qnum == 1? RXm : RXm2;

                for (int cnt = 0; cnt < count; cnt++) {
                    i = m - count + cnt;
                    if (i < 0)
                        i += cirBufSize;
                    bA[cnt] = cirByteRx[i];
                }
                return bA;
            }
        }
        /// <summary>
        /// Polls in 1 ms steps with no timeout until the queue has data, then advances the consumer
        /// index and returns the byte there. Any Qnum other than 1 reads queue 2.
        /// </summary>
        public byte Deque(uint Qnum = 1) {
            if (Qnum == 1) {
                while (RXi == RXm)
                    Task.Delay(1).Wait();   //wait till not empty
                lock (lock_obj) {
                    RXm++;                  //need to know which Q
                    if (RXm > cirMaxIndex)
                        RXm -= cirBufSize;  //circu increment
                    return cirByteRx[RXm];
                }
            } else { 
                while (RXi == RXm2)
                    Task.Delay(1).Wait();   //wait till not empty
                lock (lock_obj) {
                    RXm2++;                 //need to know which Q
                    if (RXm2 > cirMaxIndex)
                        RXm2 -= cirBufSize; //circu increment
                    return cirByteRx[RXm2];
                }
            }
        }
        /// <summary>
        /// Unread bytes in one queue, with wrap handled: RXi = 5 and RXm = 65534 give 5 + 65536 -
        /// 65534 = 7.
        /// </summary>
        public int Count(uint Qnum = 1) {
            int lastm = Qnum == 1? RXm : RXm2;
            int lasti = RXi;
            if (lastm <= lasti)
                return lasti - lastm;
            else return lasti + cirBufSize - lastm;
        }

        /// <summary>
        /// Discards unread bytes by moving a consumer index up to RXi; 1 or 2 clears that queue
        /// only, 0 clears both, any other value clears nothing.
        /// </summary>
        public void Clear(uint Qnum = 0) {   //q1 and q2 both
            if (Qnum == 0 || Qnum == 1)
                RXm = RXi;
            if (Qnum == 0 || Qnum == 2)
                RXm2 = RXi;
        }
    }
    /// <summary>
    /// One port, either a SerialPort or an FTDI device as chosen by Connect.comType; every receive
    /// path goes through cirByteRx, filled by ReadLoopAsync, while writes go to the device
    /// directly.
    /// </summary>
    public class ComV3 {
        /// <summary>
        /// Result of SendExpect: OK says whether Expect was matched, rtnString holds the text
        /// received up to that point.
        /// </summary>
        public class SendExpectRtn {
            public bool OK;
            public string rtnString;
            public SendExpectRtn(bool ok, string rtnstring) {
                OK = ok;
                rtnString = rtnstring;
            }
            public SendExpectRtn(bool ok) : this(ok, "") { }
            public SendExpectRtn() : this(false, "") { }
        }
        /// <summary>
        /// ReadLoopAsync keeps running only while the state is Open, and Write and the Read
        /// overloads refuse to work in any other state.
        /// </summary>
        public enum E_OpenState { Closed = 0, Opening, Open, Closing };
        /// <summary>
        /// Write pacing used by writePace: no pacing, a pause after every two bytes, or a pause
        /// after whitespace.
        /// </summary>
        public enum E_Pace { none = 0, ALL, Delimiter };
        /// <summary>
        /// How SendExpect matches the received text against Expect.
        /// </summary>
        public enum E_SEcheck { end = 0, start, contain };

        private Task TqueByteRx;
        CirBuf cirByteRx = new CirBuf();
        public SerialPort com;
        /// <summary>
        /// A single FTDI instance is reused; Open closes it before opening a device again.
        /// </summary>
        FTDI ftdi = new FTDI();

        FTDI.FT_STATUS ftstatus;

        public ComConnectV3 Connect = new ComConnectV3();
        public E_OpenState openState = E_OpenState.Closed;

        /// <summary>
        /// Becomes the SerialPort read and write timeouts at Open and is the default timeout of
        /// Read(ref byte[]); changing it later does not affect a port that is already open.
        /// </summary>
        private int _cTimeOut = 2000;
        private int _cTimeOutW = 1000;

        /// <summary>
        /// The connection is copied, so changes to the caller's object after construction do not
        /// reach this port.
        /// </summary>
        public ComV3(ComConnectV3 comcon) {
            Connect = new ComConnectV3(comcon);
        }
        public ComV3(ComboBox cmb) {
            Connect = new ComConnectV3(cmb);
        }
        public ComV3() {

        }
        public override string ToString() {
            return Connect.Name;
        }

        public int cTimeOut  {
        get {
                return _cTimeOut;
            }
            set {
                if (_cTimeOut == value)
                    return;
                _cTimeOut = value;
            }
        }
        public int cTimeOutW {
            get {
                return _cTimeOutW;
            }
            set {
                if (_cTimeOutW == value)
                    return;
                _cTimeOutW = value;
            }
        }

        #region open
        /// <summary>
        /// Moves received bytes into the ring buffer in chunks of up to 5000 until openState leaves
        /// Open, polling every 1 ms when nothing is waiting. The serial branch awaits, while the
        /// FTDI branch blocks its pool thread on each delay; a non-OK FTDI status is treated as
        /// zero bytes available.
        /// </summary>
        private async Task ReadLoopAsync() {
            byte[] bA = new byte[5000];
            int bytesRead = 0;
            uint uiBytesRead = 0;

            int bytesAvail = 0;
            uint uiBytesAvail = 0;
            Stream baseStream = null;
            if (Connect.comType == ComUtilV3.eComTypes.RS232) 
                baseStream = com.BaseStream; //comstream has problem
            switch (Connect.comType) {
                case ComUtilV3.eComTypes.RS232:
                    while (openState == E_OpenState.Open) {
                        bytesAvail = com.BytesToRead;
                        if (bytesAvail > 0) {
                            // With 6000 bytes waiting, 5000 are read now and the other 1000 on the
                            // next pass.
                            if (bytesAvail > bA.Length) bytesAvail = bA.Length;
                            bytesRead = await baseStream.ReadAsync(bA, 0, bytesAvail);

                            for (int cnt = 0; cnt < bytesRead; cnt++) {
                                cirByteRx.Enque(bA[cnt]);
                            }
                        } else await Task.Delay(1);
                    }
                    break;
                case ComUtilV3.eComTypes.FTDI:
                    while (openState == E_OpenState.Open) {
                        ftstatus = ftdi.GetRxBytesAvailable(ref uiBytesAvail);
                        if (ftstatus != FTDI.FT_STATUS.FT_OK) uiBytesAvail = 0;
                        if (ftstatus == FTDI.FT_STATUS.FT_OK && uiBytesAvail != 0) {
                            if (uiBytesAvail > bA.Length) uiBytesAvail = (uint)bA.Length;
                            ftstatus = ftdi.Read(bA, uiBytesAvail, ref uiBytesRead);
                            for (int cnt = 0; cnt < uiBytesRead; cnt++) {
                                cirByteRx.Enque(bA[cnt]);
                            }
                        } else Task.Delay(1).Wait();
                    }
                    break;
            }
        }
        /// <summary>
        /// Returns 0 on success and 1 on failure. Failures show "Open Failed", except a failed
        /// OpenByDescription, which returns 1 without the message box.
        /// </summary>
        public int Open() {
            openState = E_OpenState.Opening;

            bool ok = true;
            switch(Connect.comType) {
                case ComUtilV3.eComTypes.RS232:
                    if (Connect.ConnectString == "") {
                        Debug.WriteLine("Open Error: invalid comConnect");
                        ok = false;
                    }
                    // Runs even when ConnectString is empty, releasing any previously open port
                    // before a new SerialPort replaces it.
                    Close();
                    // A baud of, say, 0 becomes 19200 before the port is created.
                    if (Connect.BPS < 300)     //consider comdlg return value
                        Connect.BPS = 19200;
                    if (!ok) break;

                    com = new SerialPort(Connect.ConnectString, Connect.BPS);
                    com.NewLine = "\n";
                    com.ReadTimeout = cTimeOut;
                    com.WriteTimeout = cTimeOut;
                    try {
                        if (com.IsOpen) com.Close();
                        com.Open(); //close para will dispose com
                    } catch { ok = false; }
                    break;
                case ComUtilV3.eComTypes.FTDI:
                    //check bps to overwrite connect.bps
                    if (Connect.Name.Contains("muDMS")) Connect.BPS = 250000;
                    if (Connect.Name.Contains("mu2DMS")) Connect.BPS = 250000;
                    if (Connect.Name.Contains("micro")) Connect.BPS = 1000000;
                    if (Connect.Name.Contains("UCM")) Connect.BPS = 19200;
                    if (Connect.BPS < 300) {       //consider comdlg return value
                        Connect.BPS = 19200;
                    }
                    try {
                        if (ftdi.IsOpen) ftdi.Close();
                        ftstatus = ftdi.OpenByDescription(Connect.ConnectString);
                        if (ftstatus != FTDI.FT_STATUS.FT_OK) return 1;
                        ftdi.SetBaudRate((uint)Connect.BPS);
                        // FTDI timeouts are fixed at 2000 ms and do not follow cTimeOut.
                        ftdi.SetTimeouts(2000, 2000);
                        ftdi.SetDataCharacteristics(8, 0, 0);   // none, none
                        ftdi.SetFlowControl(0, 0, 0);          // no flow control
                        ftdi.SetDTR(true);
                        ftdi.SetRTS(true);
                    } catch { ok = false;}
                    break;
                default:
                    ok = false;
                    break;
            }
            if (!ok) {
                MessageBox.Show("Open Failed");
                openState = E_OpenState.Closed;
                return 1;
            }
            // Stale bytes are cleared and the state set to Open before the loop starts, since
            // ReadLoopAsync exits at once unless the state is already Open.
            ClearRx();
            openState = E_OpenState.Open;
            TqueByteRx = Task.Run(ReadLoopAsync);
            return 0;
        }
        /// <summary>
        /// A null connection resets ConnectString, so an RS232 open then fails with the message
        /// box.
        /// </summary>
        public int Open(ComConnectV3 connect) {
            Close();    // before Copy, so the port of the old type is the one closed
            Connect.Copy(connect);
            return Open();
        }

        /// <summary>
        /// Passes its own Connect, so the Copy inside Open(ComConnectV3) copies the object onto
        /// itself and only the new BPS changes.
        /// </summary>
        public int Open(int BPS) {
            Connect.BPS = BPS;
            return Open(Connect);
        }

        /// <summary>
        /// Uses the current comType, so it must run before Connect is changed to another type.
        /// Leaving the Open state ends ReadLoopAsync, and unread bytes in both queues are
        /// discarded.
        /// </summary>
        public void Close() {
            openState = E_OpenState.Closing;
            switch (Connect.comType) {
                case ComUtilV3.eComTypes.RS232:
                    try {
                        if (com != null) com.Close();
                    } catch (Exception) {
                        Debug.WriteLine("warning: com exception");
                    }
                    break;
                case ComUtilV3.eComTypes.FTDI:
                    ftdi.Close();
                    break;
            }
            ClearRx();
            openState = E_OpenState.Closed;
        }
        #endregion

        #region rx/tx
        /// <summary>
        /// Unread bytes in queue 1, or queue 2 when Qnum is 2.
        /// </summary>
        public int BytesinQ(uint Qnum = 1) {
            return cirByteRx.Count(Qnum);
        }
        /// <summary>
        /// The default 0 clears both queues.
        /// </summary>
        public void ClearRx(uint Qnum = 0) {    //for clear both q1 and q2
            cirByteRx.Clear(Qnum);
        }

        //write strings
        public int Write(string str) => Write(clsUtil2.enc.GetBytes(str));
        /// <summary>
        /// Appends only "\n", the same NewLine set on the serial port at Open.
        /// </summary>
        public int WriteLn(string str) => Write(str + "\n");
        public int Write(byte b) {
            return Write(new byte[] { b });
        }

        /// <summary>
        /// Binds the combo box to all E_Pace values and preselects def.
        /// </summary>
        public static void cmbInit_Epace(ComboBox cmb, E_Pace def = E_Pace.none) {
            cmb.DataSource = Enum.GetValues(typeof(E_Pace));
            cmb.SelectedItem = def;

        }
        /// <summary>
        /// If parsing fails, ep keeps the enum default, E_Pace.none.
        /// </summary>
        public static E_Pace cmbToEnum_Epace(ComboBox cmb) {
            Enum.TryParse(cmb.SelectedValue.ToString(), out E_Pace ep);
            return ep;
        }
        /// <summary>
        /// Returns the first nonzero Write result or 0. ALL writes two bytes, then pauses 1 ms;
        /// Delimiter writes one byte at a time and pauses 5 ms after a space, tab or newline, so "a
        /// b" sends 'a', ' ', waits, then 'b'. Null or empty data returns 0 without writing.
        /// </summary>
        public int writePace(byte[] data, E_Pace pace) {
            int rtn = 0;
            int cnt = 0;

            if (data == null) return 0;
            if (data.Length == 0) return 0;
            switch (pace) {
                case E_Pace.none:
                    return Write(data);
                case E_Pace.ALL:
                    while (true) {
                        rtn = Write(data[cnt++]);
                        if (cnt >= data.Length || rtn != 0) break;
                        rtn = Write(data[cnt++]);
                        if (cnt >= data.Length || rtn != 0) break;
                        Task.Delay(1).Wait();
                    }
                    break;
                case E_Pace.Delimiter:
                    for (; ;) {
                        rtn = Write(data[cnt]);
                        if (data[cnt] == ' ' || data[cnt] == '\t' || data[cnt] == '\n') Task.Delay(5).Wait();
                        cnt++;
                        if (cnt >= data.Length || rtn != 0) break;
                    }
                    break;
            }
            return rtn;
        }
        /// <summary>
        /// Same two-bytes-then-1-ms pacing as E_Pace.ALL, but the pause is awaited instead of
        /// blocking the calling thread.
        /// </summary>
        public async Task<int> WritePaceAsync(byte[] data) {
            int rtn = 0;
            int cnt = 0;

            if (data == null) return 0;
            if (data.Length == 0) return 0;
            while (true) {
                rtn = Write(data[cnt++]);
                if (cnt >= data.Length || rtn != 0) break;
                rtn = Write(data[cnt++]);
                if (cnt >= data.Length || rtn != 0) break;
                await Task.Delay(1);
            }
            return rtn;
        }
        /// <summary>
        /// Returns 1 when the port is not open or the write fails, else 0. A short FTDI write is
        /// only logged and still returns 0.
        /// </summary>
        public int Write(byte[] data) {
            if (openState != E_OpenState.Open) return 1;
            switch (Connect.comType) {
                case ComUtilV3.eComTypes.RS232:
                    try {
                        // Blocks for up to the WriteTimeout set at Open; a failure also shows a
                        // message box before returning 1.
                        com.Write(data, 0, data.Length);
                    } catch (Exception ex) {
                        MessageBox.Show("Write exception:" + ex.Message);
                        Task.Delay(1).Wait();
                        return 1;
                    }
                    break;
                case ComUtilV3.eComTypes.FTDI:
                    uint bytesWritten = 0;
                    ftstatus = ftdi.Write(data, data.Length, ref bytesWritten);
                    if (ftstatus != FTDI.FT_STATUS.FT_OK) {
                        Debug.WriteLine("FTDI write ftstatus error");
                        Task.Delay(1).Wait();
                        return 1;
                    }
                    if (bytesWritten < data.Length) {
                        Debug.WriteLine("FTDI partial write");
                    }
                    break;
            }
            return 0;
        }
        /// <summary>
        /// Returns null when the port is not open; otherwise waits with no timeout until count
        /// bytes are unread, dequeues them and decodes them with clsUtil2.enc.
        /// </summary>
        public string Read(int count, uint Qnum = 1) {
            if (openState != E_OpenState.Open) return null;
            byte[] b = new byte[count];
            while (count > cirByteRx.Count(Qnum))
                Task.Delay(1).Wait();
            for (int cnt = 0; cnt < count; cnt++) {
                b[cnt] = cirByteRx.Deque(Qnum);
            }
            return clsUtil2.enc.GetString(b);
        }
        /// <summary>
        /// Fills rdbuf from queue 1 until it is full or timeout_ms passes, returning true only when
        /// full. Bytes taken before a timeout stay in rdbuf and are gone from the queue: with a
        /// 10-byte buffer and 6 arrivals it returns false with the first 6 filled.
        /// </summary>
        public bool Read(ref byte[] rdbuf, int timeout_ms) {
            if (openState != E_OpenState.Open) return false;
            int i = 0;
            Stopwatch sw = Stopwatch.StartNew();
            while ((sw.ElapsedMilliseconds < timeout_ms) && i < rdbuf.Length) {
                if (cirByteRx.Count() > 0) rdbuf[i++] = cirByteRx.Deque();
                else Task.Delay(1).Wait();
            }
            if (i == rdbuf.Length)
                return true;
            return false;
        }
        public bool Read(ref byte[] rdbuf) {
            return Read(ref rdbuf, cTimeOut);
        }
        /// <summary>
        /// The eol byte is not included, and a timeout returns whatever arrived, so a caller cannot
        /// tell a timeout from a complete line by the string alone.
        /// </summary>
        public string ReadLn(int timeout_ms = 1500, byte eol = (byte)'\n', int maxcnt = int.MaxValue, uint Qnum = 1) {
            // string
            byte[] bA = ReadLnBA(timeout_ms, eol, maxcnt, Qnum);
            return clsUtil2.enc.GetString(bA);
        }
        /// <summary>
        /// Stops at the eol byte, which is consumed and dropped, at maxcnt bytes, or at the
        /// timeout. With maxcnt 4 it returns after four bytes and leaves the rest of the line
        /// queued.
        /// </summary>
        public byte[] ReadLnBA(int timeout_ms = 1500, byte eol = (byte)'\n', int maxcnt = int.MaxValue, uint Qnum = 1) {
            // byte array
            byte b;
            List<byte> bL = new List<byte>();
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < timeout_ms) {
                if (cirByteRx.Count(Qnum) > 0) {
                    b = cirByteRx.Deque(Qnum);
                    if (eol == b) break;
                    bL.Add(b);
                    if (bL.Count == maxcnt) break;
                } else Task.Delay(1).Wait();
            }
            return bL.ToArray();
        }

        /// <summary>
        /// Waits with no timeout until the whole buffer can be filled, so it returns true whenever
        /// it returns.
        /// </summary>
        public bool ReadBytes(ref byte[] bA, uint Qnum = 1) {
            int cnt = bA.Length;
            while (cirByteRx.Count(Qnum) < cnt)
                Task.Delay(1).Wait();
            for (int i = 0; i < cnt; i++) bA[i] = cirByteRx.Deque(Qnum);
            return true;
        }
        /// <summary>
        /// Blocks with no timeout until a byte is available in the chosen queue.
        /// </summary>
        public byte ReadByte(uint Qnum = 1) {
            while (cirByteRx.Count(Qnum) == 0)
                Task.Delay(1).Wait();
            return cirByteRx.Deque(Qnum);
        }
        #endregion

        #region send-expect
        /// <summary>
        /// The queue is cleared only when Send is non-empty, so an empty Send can match bytes
        /// already received. With an empty Expect it returns OK right after writing. Otherwise it
        /// reads one byte at a time and tests the accumulated text after each byte: end needs the
        /// text to end with Expect, start to begin with it, contain to hold it anywhere. On timeout
        /// it returns false with the text received so far, showing errStrMessage when given.
        /// </summary>
        public SendExpectRtn SendExpect(string Send, string Expect, int Timeout_ms = 1000, E_SEcheck SEtype = E_SEcheck.end, string errStrMessage = "", uint Qnum = 1) {
            if (Send.Length > 0)
                ClearRx(Qnum);
            if (Write(Send) != 0) {
                if (errStrMessage != "") MessageBox.Show(errStrMessage);
                return new SendExpectRtn(false);
            }
            if (Expect.Length == 0) return new SendExpectRtn(true);
            if (openState != E_OpenState.Open) { //close by other
                if (errStrMessage != "") MessageBox.Show(errStrMessage);
                return new SendExpectRtn(false);
            }

            StringBuilder sb = new StringBuilder();
            Stopwatch sw = Stopwatch.StartNew(); //use stopwatch because thread cannot pass ref object is easy to change
            while (sw.ElapsedMilliseconds < Timeout_ms) {
                // Matching after every single byte means a success returns as soon as Expect
                // appears, leaving later bytes in the queue for the next read.
                if (BytesinQ(Qnum) > 0) {
                    sb.Append(Read(1, Qnum));
                    switch (SEtype) {
                        case E_SEcheck.end:
                            if (sb.ToString().EndsWith(Expect)) return new SendExpectRtn(true, sb.ToString());
                            break;
                        case E_SEcheck.start:
                            if (sb.ToString().StartsWith(Expect)) return new SendExpectRtn(true, sb.ToString());
                            break;
                        case E_SEcheck.contain:
                            if (sb.ToString().Contains(Expect)) return new SendExpectRtn(true, sb.ToString());
                            break;
                        default: MessageBox.Show("SendExpect selection type error"); break;
                    }
                } else Task.Delay(1).Wait();
            }
            if (errStrMessage != "") MessageBox.Show(errStrMessage);
            return new SendExpectRtn(false, sb.ToString());
        }
        #endregion
    }
}

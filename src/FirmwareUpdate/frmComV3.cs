/*
 * A serial terminal over one ComV3 object. The constructor fills the port, rate and pace lists,
 * Load and Scan search for ports without blocking the window, and Open connects to the chosen port
 * at the chosen rate. Send, Send/Expect, Reboot and the firmware button all write through that
 * same object, while a 50 ms timer moves received text from queue 2 into the log. Closing the form
 * closes the port.
 */
using System;
using System.IO;
using System.Windows.Forms;
using SelleLin;

namespace FirmwareUpdate {
    public partial class frmComV3 : Form {
        /// <summary>
        /// Every handler and the timer share this object; the tests show that opening another port
        /// on it releases the port it held.
        /// </summary>
        ComV3 com = new ComV3();

        public frmComV3() {
            InitializeComponent();
            // Registers cmbCom as the list the scan fills, so the scan that Load starts lands in
            // it.
            ComUtilV3.AddCmbBox(cmbCom);
            ComUtilV3.cmbBPSlist(cmbBPS);
            ComV3.cmbInit_Epace(cmbPace);
        }

        private async void frmComV3_Load(object sender, EventArgs e) {
            await ComUtilV3.FindComsAsync();
        }

        private async void btnScan_Click(object sender, EventArgs e) {
            await ComUtilV3.FindComsAsync();
        }

        private void ShowState() {
            Text = "FirmwareUpdate " + com.Connect.Name + " " + com.openState;
        }

        private void btnOpen_Click(object sender, EventArgs e) {
            // With no rate selected, cmbGetBPS gives 19200.
            com.Open(new ComConnectV3(cmbCom) { BPS = ComUtilV3.cmbGetBPS(cmbBPS) });
            ShowState();
        }

        private void btnClose_Click(object sender, EventArgs e) {
            com.Close();
            ShowState();
        }

        private void btnSend_Click(object sender, EventArgs e) {
            com.writePace(clsUtil2.enc.GetBytes(txtSend.Text + "\n"), ComV3.cmbToEnum_Epace(cmbPace));
        }

        private void btnSendExpect_Click(object sender, EventArgs e) {
            ComV3.SendExpectRtn rtn = com.SendExpect(txtSend.Text + "\n", txtExpect.Text, errStrMessage: "No reply");
            txtRx.AppendText(rtn.OK + ": " + rtn.rtnString + Environment.NewLine);
        }

        private void btnReboot_Click(object sender, EventArgs e) {
            ComUtilV3.RebootTest(com);
        }

        private async void btnFirmware_Click(object sender, EventArgs e) {
            using (OpenFileDialog dlg = new OpenFileDialog()) {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                byte[] data = File.ReadAllBytes(dlg.FileName);
                // Awaiting keeps the window and the timer running during the transfer; a result of
                // 0 counts as sent.
                int rtn = await com.WritePaceAsync(data);
                txtRx.AppendText("Firmware " + data.Length + " bytes: " + (rtn == 0 ? "sent" : "failed") + Environment.NewLine);
            }
        }

        // Shows queue 2, so SendExpect and the other readers of queue 1 still see every byte.
        private void tmrRx_Tick(object sender, EventArgs e) {
            if (com.BytesinQ(2) > 0)
                txtRx.AppendText(com.Read(com.BytesinQ(2), 2));
        }

        private void frmComV3_FormClosing(object sender, FormClosingEventArgs e) {
            com.Close();
        }
    }
}

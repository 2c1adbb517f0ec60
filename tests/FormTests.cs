/*
 * Drives the main window on the UI thread against a pty: it waits for the port scan, opens the pty
 * port, sends a line and checks that text from the device reaches the log.
 */
using System.Linq;
using System.Windows.Forms;
using SelleLin;
using Xunit;

namespace FirmwareUpdate.Tests {
    public class FormTests {
        /// <summary>
        /// Searches nested controls too and fails unless exactly one control has the name.
        /// </summary>
        static T Find<T>(Form f, string name) where T : Control => (T)f.Controls.Find(name, true).Single();

        [Fact]
        public void Main_window_opens_port_sends_and_shows_received_text() {
            using (PtyPair pty = new PtyPair("/dev/ttyUSB91")) PtyPair.OnUiThread(() => {
                frmComV3 f = new frmComV3();
                f.Show();
                ComboBox cmbCom = Find<ComboBox>(f, "cmbCom");
                PtyPair.Wait(() => !ComUtilV3.ScanInProgress && cmbCom.Items.Count > 0);
                cmbCom.SelectedItem = cmbCom.Items.Cast<ComConnectV3>().First(c => c.Name == "COM: /dev/ttyUSB91");

                Find<Button>(f, "btnOpen").PerformClick();
                Assert.EndsWith("Open", f.Text);
                Find<TextBox>(f, "txtSend").Text = "hi";
                Find<Button>(f, "btnSend").PerformClick();
                Assert.Equal(clsUtil2.enc.GetBytes("hi\n"), pty.ReadFar(3));

                pty.Far.Write("from device\n");
                TextBox txtRx = Find<TextBox>(f, "txtRx");
                // The text arrives through tmrRx ticks, which run only while Wait pumps events.
                PtyPair.Wait(() => txtRx.Text.Contains("from device"));
                f.Close();
            });
        }
    }
}

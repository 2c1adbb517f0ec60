/*
 * Launches the Windows Forms application by enabling visual styles, choosing GDI+ text rendering
 * and running frmComV3 until it closes.
 */
using System;
using System.Windows.Forms;

namespace FirmwareUpdate {
    internal static class Program {
        /// <summary>
        /// 應用程式的主要進入點。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmComV3());
        }
    }
}

using System.Text;

namespace SelleLin {
    public static class clsUtil2 {
        /// <summary>
        /// Latin-1 (code page 28591): one byte is one char and back, so text read a byte at a
        /// time and raw bytes such as 0x81 pass through unchanged.
        /// </summary>
        public static Encoding enc = Encoding.GetEncoding(28591);
    }
}

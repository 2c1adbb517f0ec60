/* Stand-in for FTDI's native D2XX driver library, built as a shared object named FTD2XX.DLL.
 * It holds nothing: ComUtilV3.FindComsAsync only checks that it loads, and the FTD2XX_NET
 * stand-in does the device I/O itself. */

// Stand-in for FTDI's D2XX .NET wrapper (FTD2XX_NET.dll), with only the members that
// src/SelleLin/ComV3.cs calls. The devices come from the environment variable FTD2XX_DEVICES,
// "description=serial port" pairs split by ';', and an opened device does its I/O through
// System.IO.Ports.SerialPort on that port.
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace FTD2XX_NET {
    public class FTDI {
        /// <summary>
        /// Only four statuses, numbered 0 to 3 here; FTDI's library has many more and puts
        /// FT_INVALID_HANDLE at 1, so each value but FT_OK has a different number there.
        /// </summary>
        public enum FT_STATUS { FT_OK = 0, FT_DEVICE_NOT_FOUND, FT_DEVICE_NOT_OPENED, FT_IO_ERROR };

        /// <summary>
        /// Carries only Description; the library's node also has fields such as SerialNumber, Type
        /// and LocId.
        /// </summary>
        public class FT_DEVICE_INFO_NODE {
            public string Description;
        }

        SerialPort port;

        static List<KeyValuePair<string, string>> Devices() {
            var list = new List<KeyValuePair<string, string>>();
            string env = Environment.GetEnvironmentVariable("FTD2XX_DEVICES") ?? "";
            foreach (string pair in env.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) {
                int eq = pair.LastIndexOf('=');
                if (eq > 0) list.Add(new KeyValuePair<string, string>(pair.Substring(0, eq), pair.Substring(eq + 1)));
            }
            return list;
        }

        public bool IsOpen => port != null && port.IsOpen;

        public FT_STATUS GetNumberOfDevices(ref uint count) {
            count = (uint)Devices().Count;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] list) {
            var devices = Devices();
            for (int i = 0; i < list.Length && i < devices.Count; i++)
                list[i] = new FT_DEVICE_INFO_NODE { Description = devices[i].Key };
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenByDescription(string description) {
            foreach (var device in Devices()) {
                if (device.Key != description) continue;
                try {
                    port = new SerialPort(device.Value);
                    port.Open();
                    return FT_STATUS.FT_OK;
                } catch (Exception) {
                    port = null;
                    return FT_STATUS.FT_IO_ERROR;
                }
            }
            return FT_STATUS.FT_DEVICE_NOT_FOUND;
        }

        public FT_STATUS Close() {
            if (port != null) port.Close();
            port = null;
            return FT_STATUS.FT_OK;
        }

        // Runs a setting or I/O step on the open port; a closed port or a failure is a status.
        FT_STATUS Do(Action<SerialPort> step) {
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            try {
                step(port);
                return FT_STATUS.FT_OK;
            } catch (Exception) {
                return FT_STATUS.FT_IO_ERROR;
            }
        }

        public FT_STATUS SetBaudRate(uint baud) => Do(p => p.BaudRate = (int)baud);

        public FT_STATUS SetTimeouts(uint readTimeout, uint writeTimeout) =>
            Do(p => { p.ReadTimeout = (int)readTimeout; p.WriteTimeout = (int)writeTimeout; });

        public FT_STATUS SetDataCharacteristics(byte dataBits, byte stopBits, byte parity) =>
            Do(p => { p.DataBits = dataBits; p.StopBits = stopBits == 0 ? StopBits.One : StopBits.Two; p.Parity = (Parity)parity; });

        /// <summary>
        /// Any nonzero mode gives RTS/CTS here and xon and xoff are ignored, whereas the library
        /// also offers DTR/DSR and XON/XOFF modes.
        /// </summary>
        public FT_STATUS SetFlowControl(ushort flowControl, byte xon, byte xoff) =>
            Do(p => p.Handshake = flowControl == 0 ? Handshake.None : Handshake.RequestToSend);

        public FT_STATUS SetDTR(bool enable) => Do(p => p.DtrEnable = enable);

        public FT_STATUS SetRTS(bool enable) => Do(p => p.RtsEnable = enable);

        public FT_STATUS GetRxBytesAvailable(ref uint count) {
            int n = 0;
            FT_STATUS status = Do(p => n = p.BytesToRead);
            count = (uint)n;
            return status;
        }

        public FT_STATUS Read(byte[] buffer, uint count, ref uint bytesRead) {
            int n = 0;
            FT_STATUS status = Do(p => {
                try {
                    while (n < count) n += p.Read(buffer, n, (int)count - n);
                } catch (TimeoutException) { }
            });
            bytesRead = (uint)n;
            return status;
        }

        public FT_STATUS Write(byte[] buffer, int count, ref uint bytesWritten) {
            FT_STATUS status = Do(p => p.Write(buffer, 0, count));
            bytesWritten = status == FT_STATUS.FT_OK ? (uint)count : 0;
            return status;
        }
    }
}

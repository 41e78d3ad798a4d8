/*
 * Finds serial ports through WMI and opens, writes to and reads from one of them through a
 * SerialPort. Search resolves a condition, falling back to FilterHiokiDevice, and EnumComPorts
 * fills m_portsTbl from Win32_SerialPort and Win32_PnPEntity; the table's keys are returned as
 * port names. The table is reused when the framework's port list and the condition are unchanged.
 * Open builds a fresh SerialPort from the settings and clears both buffers, Send appends CRLF and
 * writes after discarding stale data, and Receive returns whatever is already buffered. Close
 * drops the port and empties the cached port list, and the public static filters decide which PnP
 * entities are kept by their manufacturer and driver service strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Management;

using DS.LogSpace;


namespace SlurryImpedMeasApp
{
    /// <summary>
    /// シリアルポートを使用してデバイスと通信する
    /// </summary>
    class CCommSerialPort : ICommLib<string, CSerialSettings, string>
    {
        /// <summary>
        /// USBポートリスト。
        /// 検索メソッドで検出されたポートの一覧が格納される。
        /// キーにポート名(COMn)、値に補足情報。
        /// </summary>
        protected Dictionary<string, string> m_portsTbl = new Dictionary<string, string>();

        /// <summary>
        /// The port opened by Open; null before the first Open and after a successful Close. Send
        /// and Receive use it without a null check.
        /// </summary>
        protected SerialPort m_port;

        protected CLocalLogWrapper m_wlog;

        /// <summary>
        /// Port names from SerialPort.GetPortNames at the last WMI scan, compared in order with the
        /// current list to decide whether a rescan is needed; Close resets it to empty.
        /// </summary>
        private string [] m_currPorts = new string[0];

        /// <summary>
        /// Condition used by the last scan; before any scan it holds the tuple default (false,
        /// null), which the first search is compared against.
        /// </summary>
        private (bool includeSerialPort, Func<ManagementBaseObject, bool> filter) m_currCondition;


        public CCommSerialPort()
        {
        }

        /// <summary>
        /// ログ出力付きで生成する
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Argument logger is null.</exception>
        public CCommSerialPort(ILocalLog logger) : this()
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger is NULL.");
            }

            // The log wrapper is tagged with the runtime type name, so a subclass logs under its
            // own name.
            string strSelfName = GetType().Name;
            try
            {
                m_wlog = new CLocalLogWrapper(strSelfName, E_LOG_ID.APP);
            }
            catch (Exception ex)
            {
                // A failure here is reported through the given logger, because m_wlog is not set
                // yet, and is then rethrown.
                logger.Err(strSelfName, ex);
                throw;
            }
        }

        /// <summary>
        /// デバイスを検索し表示名のリストを返す。
        /// ポートオープン中に検索を行うとポートの状態がおかしくなるとのこと。
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public virtual System.Collections.Generic.List<string> Search(ICommSearchCondition condition)
        {
            try
            {

                // Any condition that is not a CCommSerialPortSearchCondition, including null,
                // falls back to also reading Win32_SerialPort and keeping only PnP entities that
                // pass FilterHiokiDevice.
                CCommSerialPortSearchCondition commcondition = condition as CCommSerialPortSearchCondition;
                if (commcondition == null)
                {
                    commcondition = new CCommSerialPortSearchCondition()
                    {
                        IncludeSerialPort = true,
                        Filter = FilterHiokiDevice,
                    };
                }
                EnumComPorts(m_portsTbl, commcondition);

                List<string> results = new List<string>();
                // Keys are port names such as COM3; the supplementary text stays in m_portsTbl,
                // and the order follows the dictionary's enumeration.
                foreach (string key in m_portsTbl.Keys)
                {
                    results.Add(key);
                }

                return results;
            }
            catch (Exception ex)
            {
                // With the parameterless constructor m_wlog is null, so the exception is rethrown
                // without being logged.
                m_wlog?.LogErr(ex);
                throw;
            }
        }

        public bool Open(CSerialSettings connectInfo)
        {
            if (connectInfo == null)
            {
                throw new ArgumentException("connectInfo is not set.");
            }
            if (IsOpen())
            {
                m_wlog?.LogWrn("Already open this port.(" + connectInfo.PortName + ")");
                Close();
            }

            // A new SerialPort is created on every open; an earlier open one is closed above.
            m_port = new SerialPort();
            try
            {
                m_port.PortName = connectInfo.PortName;
                m_port.BaudRate = connectInfo.BaudRate;
                // A DataBits of 0 means not set and keeps the SerialPort default.
                if (connectInfo.DataBits != 0)
                {
                    m_port.DataBits = connectInfo.DataBits;
                }
                m_port.Parity = connectInfo.ParitySet;
                m_port.StopBits = connectInfo.StopBitsSet;
                m_port.RtsEnable = connectInfo.RtsEnable;
                // Timeout only sets WriteTimeout; ReadTimeout keeps its default, and ReadExisting
                // in Receive does not wait for data anyway.
                m_port.WriteTimeout = connectInfo.Timeout;
                m_port.ReadBufferSize = connectInfo.ReadBufferSize;
                m_port.Open();
                // Both buffers are cleared right after opening, so bytes that were pending before
                // the open are not read as a reply.
                m_port.DiscardOutBuffer();
                m_port.DiscardInBuffer();

                return true;
            }
            catch (UnauthorizedAccessException uae)
            {
                //アクセスできない場合は、結構よく出くわす。結構頻繁に呼び出されるので、デバッグ程度で出力する。
                m_wlog?.LogDbg(uae.Message);
                return false;
            }
            catch (Exception ex)
            {
                // Any other failure, such as a missing port or an invalid setting, is logged and
                // reported as false rather than thrown.
                m_wlog?.LogErr(ex);
                return false;
            }
        }

        public void Close()
        {
            if (m_port == null)
            {
                return;
            }
            try
            {
                // If Close throws, m_port keeps the old object and the cached port list is not
                // reset.
                m_port.Close();
                m_port = null;

                m_currPorts = new string[0];
            }
            catch (Exception ex)
            {
                m_wlog?.LogErr(ex);
                throw;
            }
        }

        public bool IsOpen()
        {
            try
            {
                // An exception from the port is logged and counted as not open.
                if (m_port != null && m_port.IsOpen)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                m_wlog?.LogErr(ex);
                return false;
            }
        }

        public bool Send(string command)
        {
            // Every command is terminated with CRLF here, so callers pass it without a line
            // ending.
            command += "\r\n";
            try
            {
                // Discarding input first drops any late reply to an earlier command, so the next
                // Receive only sees data that arrives after this write; without a prior Open,
                // m_port is null and the resulting exception is logged and rethrown.
                m_port.DiscardInBuffer();
                m_port.DiscardOutBuffer();
                m_port.Write(command);

                return true;
            }
            catch (Exception ex)
            {
                m_wlog?.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// 受信済みのデータを読み出す。
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool Receive(out string result)
        {
            result = "";

            try
            {
                // ReadExisting returns only what has already arrived and may be empty, so one
                // reply can come in over several calls; the method returns true or throws.
                result = m_port.ReadExisting();

                return true;
            }
            catch (Exception ex)
            {
                m_wlog?.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// COMポートの一覧を返す。
        /// </summary>
        /// <param name="tbl">キーにポート名(COMn)、bodyに補足情報。</param>
        private int EnumComPorts(Dictionary<string, string> tbl, CCommSerialPortSearchCondition condition)
        {
            string[] portList = GetFrameworkSerialPorts();
            // The WMI scan is skipped when the framework's port name list is unchanged in content
            // and order and the condition is the same, reusing the table from the previous search.
            // Close resets the cached list, so the next search after closing always rescans.
            if (m_currPorts.SequenceEqual(portList) == true // 両配列が同じ場合に同じと判断する。
                && m_currCondition == (condition.IncludeSerialPort, condition.Filter))
            {
                return tbl.Count;
            }

            {
                // A rescan starts from an empty table, so ports that have disappeared are dropped.
                tbl.Clear();
                if (condition.IncludeSerialPort == true)
                {
                    // Serial ports are added first, so for a port that both sources report, the
                    // Win32_SerialPort caption is kept instead of the PnP device ID.
                    AddSerialPorts(tbl);
                }
                AddComAndLptPorts(tbl, condition.Filter);
                m_currPorts = portList;
                m_currCondition = (condition.IncludeSerialPort, condition.Filter);
            }

            return tbl.Count;
        }

        //HiokiUsbCdcには、SerialPortのインスタンスはない。よって、今回は、PnPEntityの方でドライバ情報を見て、対応しているHiokiのデバイスかどうか峻別する。
        private static void AddSerialPorts(Dictionary<string, string> tbl)
        {
            // Each WMI object is disposed by the inner using as the loop moves on.
            using (ManagementClass manageObj = new ManagementClass("Win32_SerialPort"))
            using (ManagementObjectCollection instances = manageObj.GetInstances())
            foreach (ManagementObject serialPort in instances)
            using (serialPort)
            {
                string deviceId = (string)serialPort.GetPropertyValue("DeviceID");
                string caption = (string)serialPort.GetPropertyValue("Caption");
                // A repeated DeviceID keeps its first entry.
                if (tbl.ContainsKey(deviceId) == false)
                {
                    tbl.Add(deviceId, caption);
                }
            }
        }


        private static void AddComAndLptPorts(Dictionary<string, string> tbl, Func<ManagementBaseObject, bool> filter)
        {
            // Case-insensitive and matches the first COM plus digits anywhere in the caption: "USB
            // Serial Device (COM5)" gives COM5, while an LPT caption gives no match and is
            // skipped.
            Regex r = new Regex(@"(?i)COM\d+");

            using (ManagementClass manageObj = new ManagementClass("Win32_PNPEntity"))
            using (ManagementObjectCollection instances = manageObj.GetInstances())
            foreach (ManagementObject pnpEntity in instances)
            using (pnpEntity)
            {
                // The class GUID check runs before the caller's filter; a null filter keeps every
                // entity that passes this check.
                if (FilterComAndLpt(pnpEntity) == false)
                {
                    continue;
                }
                if (filter != null && filter(pnpEntity) == false)
                {
                    continue;
                }
                Match m = r.Match((string)pnpEntity.GetPropertyValue("Caption"));
                if (m.Success == true)
                {
                    if (tbl.ContainsKey(m.Value) == false)
                    {
                        // Unlike AddSerialPorts, the value stored here is the PnP DeviceID, not
                        // the caption.
                        tbl.Add(m.Value, (string)pnpEntity.GetPropertyValue("DeviceID"));
                    }
                }
            }
        }

        /// <summary>
        /// 標準のシリアルポート取得ルーチンを使って、シリアルポートを列挙する。
        /// </summary>
        /// <param name="tbl"></param>
        private static void AddFrameworkSerialPortTbl(Dictionary<string, string> tbl)
        {
            // Names already in the table keep their text; new ones get "unknown".
            string[] portList = SerialPort.GetPortNames();
            foreach (string port in portList)
            {
                if (tbl.ContainsKey(port) == false)
                {
                    tbl.Add(port, "unknown");
                } 
            }
        }

        private static string [] GetFrameworkSerialPorts()
        {
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// COMポートとLPTポートのみをフィルタリングする。
        /// </summary>
        /// <param name="pnpEntity"></param>
        /// <returns></returns>
        private static bool FilterComAndLpt(ManagementBaseObject pnpEntity)
        {
            string strClassGuid = (string)pnpEntity.GetPropertyValue("ClassGuid");
            // The comparison ignores case; a missing ClassGuid (null) never matches.
            if (string.Compare(strClassGuid, "{4D36E978-E325-11CE-BFC1-08002BE10318}", true) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hioki製USBドライバ(HiokiUsbCdc)を使用するデバイスをフィルタリングする。
        /// </summary>
        /// <param name="pnpEntity"></param>
        /// <returns></returns>
        public static bool FilterHiokiDevice(ManagementBaseObject pnpEntity)
        {
            string strManufacturer = (string)pnpEntity.GetPropertyValue("Manufacturer");
            string strService  = (string)pnpEntity.GetPropertyValue("Service");
            // Manufacturer and service must both match, ignoring case, and either of two service
            // spellings is accepted.
            if (string.Compare(strManufacturer, @"HIOKI E.E. CORPORATION", true) == 0)
            {
                if (string.Compare(strService, @"HiokiUsbCdc", true) == 0 || string.Compare(strService, @"HIOKI_USBCDC", true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hioki製USBドライバ(HiokiUsbCdc)を使用するデバイス以外をフィルタリングする。
        /// </summary>
        /// <param name="pnpEntity"></param>
        /// <returns></returns>
        public static bool FilterExcludeHiokiDevice(ManagementBaseObject pnpEntity)
        {
            // Also true for entities with no Manufacturer or Service, since those never pass
            // FilterHiokiDevice.
            return !FilterHiokiDevice(pnpEntity);
        }

        /// <summary>
        /// 標準シリアルドライバ(Microsoft usbser.sys)を使用するデバイスをフィルタリングする。
        /// </summary>
        /// <param name="pnpEntity"></param>
        /// <returns></returns>
        public static bool FilterStandardDriver(ManagementBaseObject pnpEntity)
        {
            string strManufacturer = (string)pnpEntity.GetPropertyValue("Manufacturer");
            string strService = (string)pnpEntity.GetPropertyValue("Service");
            // These comparisons do not ignore case, unlike FilterHiokiDevice, so a service
            // reported as "USBSER" does not pass.
            if (0 == string.Compare(strManufacturer, @"Microsoft"))
            {
                if (0 == string.Compare(strService, @"usbser"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hioki製USBドライバ(HiokiUsbCdc)を使用するデバイスまたは、標準シリアルドライバ(Microsoft usbser.sys)を使用するデバイスをフィルタリングする。
        /// </summary>
        /// <param name="pnpEntity"></param>
        /// <returns></returns>
        public static bool FilterHiokiOrStandardDriver(ManagementBaseObject pnpEntity)
        {
            if(FilterHiokiDevice(pnpEntity) || FilterStandardDriver(pnpEntity))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hioki製USBドライバ(HiokiUsbCdc)を使用するデバイスまたは、標準シリアルドライバ(Microsoft usbser.sys)を使用するデバイス、以外をフィルタリングする。
        /// </summary>
        /// <param name="pnpEntity"></param>
        /// <returns></returns>
        public static bool FilterExcludeHiokiAndStandardDriver(ManagementBaseObject pnpEntity)
        {
            // Keeps only entities that match neither driver filter.
            return !FilterHiokiOrStandardDriver(pnpEntity);
        }
    }
}

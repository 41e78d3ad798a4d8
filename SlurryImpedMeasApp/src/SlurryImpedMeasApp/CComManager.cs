/*
 * Keeps a cached list of serial ports found through WMI, each tagged with a device type guessed
 * from its Plug and Play name or its bus-reported description. Search rescans only while a flag is
 * set. The flag starts set, each scan clears it, and Reset or the WMI device-change watcher sets
 * it again, so repeated Search calls just return the cached count. GetComInfo reads from the
 * cache, optionally filtered by type. When the dummy-device setting is on, each scan also appends
 * a fixed dummy port typed as an LCR meter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO.Ports;
using System.Management;

using DS.LogSpace;
using GALRALIX.Helper;

namespace SlurryImpedMeasApp
{
    internal class CComManager
    {
        #region クラス定義

        // ComInfo
        public class CComInfo
        {
            /// <summary>
            /// Counter shared by all instances: each construction increments it and uses the result
            /// as the new Id. If the increment wraps to a negative value, it restarts at 1.
            /// </summary>
            static int m_idSeed;

            // ctor
            public CComInfo()
            {
                m_idSeed++;
                if (m_idSeed < 0) { m_idSeed = 1; }
                Id = m_idSeed;
            }

            public int Id { get; set; }
            public string Name { get; set; }
            public E_EASY_DEV_TYPE EasyDevType { get; set; }

            public override string ToString()
            {
                // Produces text such as "Id:3,Name:COM4,EasyDevType:EDT_LCR_MET".
                return "Id" + string.Format(":{0},", Id) +
                    "Name:" + Name + "," +
                    "EasyDevType" + string.Format(":{0}", EasyDevType);
            }

            // 情報更新
            public void Copy(CComInfo src)
            {
                // Id is copied too, so afterwards both objects carry the same Id.
                Id = src.Id;
                Name = src.Name;
                EasyDevType = src.EasyDevType;
            }

            // 項目比較 ※Idは除く
            public bool IsSameEntry(CComInfo src)
            {
                // Ignores Id, so entries created by different scans compare equal when port name
                // and type match.
                if ((Name == src.Name) &&
                    (EasyDevType == src.EasyDevType))
                {
                    return true;
                }

                return false;
            }
        }

        // 登録可能デバイス検査ID
        public enum E_EASY_DEV_TYPE
        {
            /// <summary>
            /// Stands for an unrecognised port, and in GetComInfo it also means "no type filter".
            /// </summary>
            EDT_NON,
            EDT_SENSOR_UNIT,
            EDT_LCR_MET,
            EDT_RES_MET,
            EDT_NUM
        }

        #endregion

        #region 定数定義

        /// <summary>
        /// Matched against the Plug and Play name, as a case-insensitive substring.
        /// </summary>
        const string DEV_NAME_KEY_SENSOR_UNIT = "HuMANDATA";        // HuMANDATA構成品ユニットの※名前
        /// <summary>
        /// This key and the next are matched against the bus-reported description, not the name.
        /// </summary>
        const string DEV_NAME_KEY_LCR_METER = "IM35";               // マルチメータ1
        const string DEV_NAME_KEY_RES_METER = "RM35";               // マルチメータ2

        /// <summary>
        /// IsDummyPort compares against this exactly and case-sensitively.
        /// </summary>
        public const string DMY_PORT_LCR = "COM903";                // Dummyポート for LCR
        #endregion

        #region 外部リソース

        CLocalLogWrapper m_wlog;
        CAppIni m_appIni;

        // SEtDeviceChangeEventで使用する外部リソース
        ManagementEventWatcher m_watcher;

        #endregion

        // ダミーポート判定
        public static bool IsDummyPort(string port)
        {
            if (port == DMY_PORT_LCR)
            {
                return true;
            }
            return false;
        }

        #region メンバー変数定義

        /// <summary>
        /// Cache filled by EnumComPorts; it is cleared and rebuilt in place on each rescan.
        /// </summary>
        List<CComInfo> m_comList = new List<CComInfo>();
        CMeasTime m_measTime = new CMeasTime(nameof(CComManager), 0);

        /// <summary>
        /// True means the next Search rescans. The WMI watcher thread also writes it.
        /// </summary>
        bool m_bExecSearchComs = true;

        #endregion

        #region ctor

        public CComManager(ILocalLog logger)
        {
            var className = GetType().Name;

            try
            {
                m_appIni = App.AppIni;

                m_comList.Clear();
                m_wlog = new CLocalLogWrapper(className, new E_LOG_ID[] { E_LOG_ID.APP });
                m_bExecSearchComs = true;
            }
            catch (Exception ex)
            {
                // Uses the caller's logger because m_wlog may not exist yet when the failure
                // happens; the exception is then rethrown.
                logger.Err(className, ex);
                throw;
            }

            // Runs outside the try, so a failure to start the watcher is not logged here and
            // propagates to the caller.
            SetDeviceChangeEventHandler();
        }

        #endregion

        #region パブリックメソッド

        // 接続機器情報取得
        // 戻り値)
        //  ＞０ : 検出ポート数
        //  ＝０ : 検出ポートなし
        public int Search()
        {
            try
            {
                // 基板検出を許可していたら、基板探索実施
                if (m_bExecSearchComs == true)
                {
                    // Cleared before scanning, so if the scan throws, later calls return the cache
                    // without retrying until Reset or a device event.
                    m_bExecSearchComs = false;
                    EnumComPorts(m_comList);
                }

                return m_comList.Count;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                // The cache may already be partly rebuilt when this returns 0.
                return 0;
            }
        }

        // 指定タイプのポート名取得メソッド
        // 引数)
        //  easyDevType ... 検査機器タイプ
        public List<CComInfo> GetComInfo(E_EASY_DEV_TYPE easyDevType = E_EASY_DEV_TYPE.EDT_NON)
        {
            var comInfo = new List<CComInfo>();
            try
            {
                // 指定種別恢復
                if (easyDevType == E_EASY_DEV_TYPE.EDT_NON)
                {
                    // Returns a new list, but it holds the same CComInfo objects as the cache.
                    comInfo.AddRange(m_comList.ToArray());
                }
                else
                {
                    var srcComs = from item in m_comList
                                  where item.EasyDevType == easyDevType
                                  select item;

                    // With no matching entries, the empty list created above is returned.
                    if (srcComs.Any())
                    {
                        comInfo = srcComs.ToList();
                    }
                }

                return comInfo;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                // Returns whatever was collected before the error, possibly an empty list.
                return comInfo;
            }
        }

        public void Clear()
        {
            // Does not set the rescan flag, so Search returns 0 until Reset or a device event.
            m_comList.Clear();
        }

        public void Reset()
        {
            m_bExecSearchComs = true;
        }

        #endregion

        #region プライベートメソッド

        // シリアルポート一覧探索メソッド
        // 引数)
        //  tbl ... 取得結果をセットするリスト
        private int EnumComPorts(List<CComInfo> tbl)
        {
            // Clearing first drops removed devices. Every entry is recreated, so Ids change on
            // each scan.
            tbl.Clear();
            AddComAndLptPorts(tbl);

            if (App.MainSettingData.UseDummyDevice)
            {
                // Added after the real ports, so a real port with the same name would be retagged
                // as an LCR meter.
                AddComList(tbl, DMY_PORT_LCR, E_EASY_DEV_TYPE.EDT_LCR_MET);
            }

            return tbl.Count;
        }

        // USBデバイス装着検出有効化メソッド
        private void SetDeviceChangeEventHandler()
        {
            // EventType 2 is device arrival and 3 is device removal.
            m_watcher = new ManagementEventWatcher(new WqlEventQuery(
                "SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2 Or EventType = 3"));
            m_watcher.EventArrived += ((object sender, EventArrivedEventArgs e) =>
            {
                // Runs on a WMI thread and only marks the cache stale; the rescan happens at the
                // next Search call.
                m_bExecSearchComs = true;
                SerialPort.GetPortNames();
            });

            m_watcher.Start();
        }

        // ComAndLptポート探索メソッド
        // 引数)
        //  tbl ... 取得結果をセットするリスト
        private void AddComAndLptPorts(List<CComInfo> tbl)
        {
            // Takes the first COMn in the Caption, for example "USB Serial Device (COM5)" gives
            // "COM5".
            var comRegex = new Regex(@"COM\d+", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            using (var collection = new ManagementClass("Win32_PNPEntity"))
            using (var devices = collection.GetInstances())
            foreach (ManagementObject device in devices)
            using (device)
            {
                // Comフィルタ
                if (FilterComAndLpt(device) == false) { continue; }

                string name = device["Name"] as string;

                E_EASY_DEV_TYPE devType = E_EASY_DEV_TYPE.EDT_NON;
                // Requires "(CO" in the name, so entries such as "(LPT1)" in the Ports class are
                // skipped.
                if (name != null && name.IndexOf("(CO", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var result = comRegex.Match((string)device.GetPropertyValue("Caption"));
                    if (result.Success)
                    {
                        string com = result.Value;                  // com:"COMxx"
                        // The bus-reported description tells the meters apart, since their names
                        // alone are not used for that.
                        string busReport = GetPNPBusReport(device);

                        Console.WriteLine("DEVICE: " + name + "/" + busReport);

                        m_wlog.LogDbg("Found com device " + name + ". (WMI bus report:" + busReport + ")");
                        devType = GetEasyDeviceType(name, busReport);
                        AddComList(tbl, com, devType);
                    }
                }
            }
        }

        // GetPNPBusReport
        private static string GetPNPBusReport(ManagementObject entry)
        {
            // Invoke the method on the ManagementObject and obtain the return value.
            object[] parameters =
                    new object[]{
                     new String[]{ "DEVPKEY_Device_BusReportedDeviceDesc" }
                     ,null        // container for method's out parameter
                    };
            // The WMI method writes its out array of property objects into parameters[1].
            entry.InvokeMethod("GetDeviceProperties", parameters);

            // parameters[1] is of type array
            var devprops = (ManagementBaseObject[])parameters[1];
            if (devprops.Length > 0)
            {
                // The value of the requested key is held in the "Data" property of the first
                // returned object.
                var prop = devprops[0].Properties.OfType<PropertyData>().FirstOrDefault(p => p.Name == "Data");
                // A non-string value yields an empty string.
                if (prop != null) return prop.Value as string ?? "";
            }

            return string.Empty;        // no report
        }

        // GetEasyDeviceType
        // PNPNameとbusReport比較により機器種別取得
        // 引数)
        //  pnpName ... システムが認識した機器名
        //  pnpBusReport ... WMIにより取得された 機器レポート名称
        // 戻り値)
        //  E_EASY_DEV_TYPE
        private static E_EASY_DEV_TYPE GetEasyDeviceType(string pnpName, string pnpBusReport)
        {
            // pnpNameによる評価実施分
            if (0 <= pnpName.IndexOf(DEV_NAME_KEY_SENSOR_UNIT, StringComparison.OrdinalIgnoreCase))
            {
                // The name is checked first, so a sensor-unit name wins even when the bus report
                // also matches a meter key.
                return E_EASY_DEV_TYPE.EDT_SENSOR_UNIT;
            }

            // busReportによる評価実施分
            if (0 <= pnpBusReport.IndexOf(DEV_NAME_KEY_LCR_METER, StringComparison.OrdinalIgnoreCase))
            {
                // The LCR key is tested before the RES key, so a report containing both gives
                // EDT_LCR_MET.
                return E_EASY_DEV_TYPE.EDT_LCR_MET;
            }
            if (0 <= pnpBusReport.IndexOf(DEV_NAME_KEY_RES_METER, StringComparison.OrdinalIgnoreCase))
            {
                return E_EASY_DEV_TYPE.EDT_RES_MET;
            }

            // Ports that match no key are still added to the list, typed EDT_NON.
            return E_EASY_DEV_TYPE.EDT_NON;
        }

        // AddComList
        // 指定list内ポート情報登録メソッド
        private static void AddComList(List<CComInfo> list, string comName, E_EASY_DEV_TYPE easyDevType)
        {
            // Matches on exact, case-sensitive port name.
            var targets = from item in list
                          where item.Name == comName
                          select item;

            if (!targets.Any())
            {
                // A new entry takes the next Id from the shared counter.
                var info = new CComInfo { Name = comName, EasyDevType = easyDevType };
                list.Add(info);
                return;
            }

            // For an existing name, only the type is updated and its Id is kept, so a port appears
            // once.
            var target = targets.First();
            if (target.EasyDevType != easyDevType)
            {
                target.EasyDevType = easyDevType;
            }
        }

        // GetFrameworkSerialPorts
        private static string[] GetFrameworkSerialPorts()
        {
            // Returns only the .NET port names, with no device type attached.
            return SerialPort.GetPortNames();
        }

        private static bool FilterComAndLpt(ManagementBaseObject pnpEntity)
        {
            // PortClassGuid
            // {4D36E978-E325-11CE-BFC1-08002BE10318}
            string classGuid = (string)pnpEntity.GetPropertyValue("ClassGuid");
            // This GUID is the Windows Ports device setup class. The comparison ignores case, and
            // a null ClassGuid gives false.
            if (string.Compare(classGuid, "{4D36E978-E325-11CE-BFC1-08002BE10318}", true) == 0)
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}

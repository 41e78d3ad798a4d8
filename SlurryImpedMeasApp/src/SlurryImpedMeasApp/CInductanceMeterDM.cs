using System;
using System.IO.Ports;
using System.Linq;
using DS.LogSpace;
using GALRALIX.Helper;
using System.Threading;

namespace SlurryImpedMeasApp
{
#if LCRMETER_DUMMY
    class CInductanceMeterDM : CInductanceMeterBase
    {
        #region const 

        /// <summary>
        /// Dummyポート名
        /// </summary>
        private const string DUMMY_COM_NAME = "COM11";
        /// <summary>
        /// キャリブレーション時間
        /// </summary>
        private const int CALIB_TIME_MS = 3000;
        /// <summary>
        /// エラーフォルダ名 
        /// </summary>
        private const string ERR_FOLDER = ".\\" + "DmyLcr";

        #endregion

        #region 変数

        /// <summary>
        /// キャリブレーション成功可否
        /// </summary>
        private bool m_isCalibSuccess = false;
        /// <summary>
        /// Dummy制御デバイス
        /// </summary>
        private CCtrlDmyDev<E_MEAS_VAL_ERR_LCR> m_devErr;
        /// <summary>
        /// 乱数
        /// </summary>
        private Random m_rand = new Random();

        /// <summary>
        /// Dummyデバイス情報
        /// </summary>
        private readonly DataDevInfo DUMMY_DEV_INFO = new DataDevInfo()
        {
            DtlName = "IM3590",
            SerialNo = "ABCDEFG",
            Version =  "44444"
        };

        /// <summary>
        /// キャリブレーション開始時間格納用
        /// </summary>
        private DateTime m_calibStartTime = DateTime.MinValue;
        /// <summary>
        /// Dummyか否か
        /// </summary>
        private bool m_isDummy = true;

        #endregion 

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="logger">ILocalLogインスタンス</param>
        /// <param name="name">デバイス名</param>
        /// <param name="commLogger">通信ログ出力用インスタンス</param>
        public CInductanceMeterDM(ILocalLog logger, string name, CCommLog commLogger = null)
            : base(logger, name, commLogger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger is NULL.");
            }
            LOG_MOD_NAME = GetType().Name;
            try
            {
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, new E_LOG_ID[] { E_LOG_ID.APP });
                m_devErr = new CCtrlDmyDev<E_MEAS_VAL_ERR_LCR>(ERR_FOLDER);
            }
            catch (Exception e)
            {
                logger.Err(LOG_MOD_NAME, e);
                throw;
            }
        }

        /// <summary>
        /// 接続可否を確認したいポートを設定する
        /// </summary>
        /// <param name="port">ポート名</param>
        /// <returns>成功時、Portを保持したデバイス情報</returns>
        public override DataDevInfo IdentifyPort(string port)
        {
            m_serialSettings.PortName = port;

            if (CComManager.IsDummyPort(port))
            {
                m_isDummy = true;
            }
            else
            {
                m_isDummy = false;
                return base.IdentifyPort(port);
            }

            // 現時点のLCRメータのタイプはわからない、ここでは内部モデル名の型（IM??）として返す
            DevInfo.Port = port;
            return DevInfo;
        }

        /// <summary>
        /// 現時点普通につながるLCRメータのタイプの型情報を返す
        /// </summary>
        /// <param name="isChange">切り替え要否</param>
        /// <returns>LCR型情報</returns>
        public override DataLcrType GetConnectLcrTypeAndChange(bool isChange)
        {
            DataLcrType connectLcrType = GetLcrTypeInfo(DevInfo);

            // コンストラクタでm_lcrType=本処理資料ファイルのLCR型情報
            if (isChange && m_lcrType != null && connectLcrType != null && m_lcrType.Name != connectLcrType.Name)
            {
                // LCRメータの型情報が現在設定値のものと異なる場合、データの変換を行い、LCR型情報の切り替えを行います。
                ConvertSetupByLcrType(m_lcrType, connectLcrType);
                m_wlog.LogInf(string.Format("Change LCR meter from {0} to {1}. (" +
                    "[{2},{3},{4})" + string.Format("(typ:{0})", connectLcrType.Name),
                    m_lcrType.Name, connectLcrType.Name,
                    DevInfo.DtlName, DevInfo.SerialNo, DevInfo.Version));
                DevInfo.OptionObject = m_lcrType = connectLcrType;
            }
            return connectLcrType;
        }

        /// <summary>
        /// LCRメータと接続状態にします。
        /// </summary>
        /// <returns>成功可否</returns>
        public override bool Connect()
        {
            // 振る舞いの決定
            bool ret = true;
            if (ConnectType == E_COMMUNICATION_TYPE.USB)
            {
                if (CComManager.IsDummyPort(m_serialSettings.PortName))
                {
                    m_isDummy = true;
                }
                else
                {
                    m_isDummy = false;
                    return base.Connect();
                }
            }
            else
            {
                m_isDummy = true;
            }

            DevInfo.Maker = DUMMY_DEV_INFO.Maker;
            DevInfo.DtlName = DUMMY_DEV_INFO.DtlName;
            DevInfo.SerialNo = DUMMY_DEV_INFO.SerialNo;
            DevInfo.Version = DUMMY_DEV_INFO.Version;

            try
            {
                // LCRメータとの接続を行う。
                m_wlog.LogAct("call ConnectCoreDev.");
                m_wlog.LogTrc("  [port   ] " + m_serialSettings.PortName);
                m_wlog.LogTrc(string.Format("  [timeout] {0}", m_serialSettings.Timeout));

                //=コネクト後モデルが絞り込まれる
                DataLcrType connectLcrType = GetLcrTypeInfo(DevInfo);
                ConvertSetupByLcrType(m_lcrType, connectLcrType);

                DevInfo.OptionObject = connectLcrType;
                IsConnect = ret;

                return ret;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                throw;
            }
        }

        /// <summary>
        /// LCRメータとの接続を解除する。
        /// </summary>
        /// <returns>接続解除の実行が成功したかどうか</returns>
        public override bool Disconnect()
        {
            if (!m_isDummy)
            {
                return base.Disconnect();
            }

            try
            {
                m_wlog.LogAct("call UpdateDisconnectOne.");
                IsConnect = false;
                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                throw;
            }
            finally
            {
                // DevInfoはじめの情報になる
                DevInfo.Initialize();
            }
        }

        /// <summary>
        /// LCRメータとの接続が確立されているかを確認する。
        /// </summary>
        /// <returns>接続が確認できたかどうか</returns>
        public override bool CheckConnect()
        {
            if (!m_isDummy)
            {
                return base.CheckConnect();
            }
            m_wlog.LogAct("call CheckConnect.");
            return IsConnect = true;
        }

        /// <summary>
        /// LCRメータと通信できるかを確認する。(LAN接続の監視: ダミーは通信しない)
        /// </summary>
        /// <returns>通信できたかどうか</returns>
        public override bool CheckConnect2()
        {
            return m_isDummy || base.CheckConnect2();
        }

        /// <summary>
        /// 初期化を行う。初期化とは、現在の設定条件が不明の場合、
        /// LCRメータの設定を判定可能な状態にし、必要に応じて
        /// 元データの保存を行う処理を示す。
        /// </summary>
        /// <returns>処理が成功したかどうか</returns>
        public override bool Init()
        {
            if (!m_isDummy)
            {
                return base.Init();
            }
            m_wlog.LogAct("call Init");
            return true;
        }

        /// <summary>
        /// 測定条件の設定を実施する。
        /// </summary>
        /// <param name="measSettings">測定条件</param>
        /// <param name="option">オプション</param>
        /// <returns>成功可否</returns>
        public override bool SetParam(DataMeasCondition measSettings, object option = null)
        {
            if (!m_isDummy)
            {
                return base.SetParam(measSettings, option);
            }
            try
            {
                m_wlog.LogAct("call SetParam.");
                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                throw;
            }
        }

        /// <summary>
        /// 測定前に必要な処理を行います。
        /// </summary>
        /// <returns>成功可否</returns>
        public override bool PreMeasure()
        {
            return m_isDummy || base.PreMeasure();
        }

        /// <summary>
        /// 測定を行う。
        /// </summary>
        /// <param name="data">測定条件</param>
        /// <returns>成功可否</returns>
        public override bool Measure(object data)
        {
            if (!m_isDummy)
            {
                return base.Measure(data);
            }

            m_wlog.LogAct("call Measure.");
            var mlcr = data as DataMeasLCR;

            // 検査
            if (mlcr == null)
            {
                throw new ArgumentNullException("Argument(data) null.");
            }
            mlcr.ClearOut();
            try
            {
                //-----------------------
                // データ作成
                //------------------------
                mlcr.Values.Frequency = mlcr.InValue.Frequency + 0.0001;
                mlcr.Values.FrequencyStr = mlcr.Values.Frequency.ToString("F3");
                mlcr.Values.Z = m_rand.Next(0, 100)/1000.0;
                mlcr.Values.ZStr = mlcr.Values.Z.ToString();

                mlcr.Values.Phase = m_rand.Next(0, 100) / 1000.0;
                mlcr.Values.PhaseStr = mlcr.Values.Phase.ToString();

                mlcr.Values.Rs = m_rand.Next(0, 100) / 1000.0;
                mlcr.Values.RsStr = mlcr.Values.Rs.ToString();

                mlcr.Values.X = -m_rand.Next(0, 100) / 1000.0;
                mlcr.Values.XStr = mlcr.Values.X.ToString();
                mlcr.TimeStamp = DateTime.Now;

                var errorCode = m_devErr.GetErr("Value", true);
                if (errorCode != E_MEAS_VAL_ERR_LCR.NORMAL)
                {
                    m_wlog.LogErr(string.Format("Error occur. ({0})", errorCode));
                }
                mlcr.Status = errorCode;
                mlcr.Values.OrgAsciiResponse = mlcr.Values.ToString();

                mlcr.Moni.Vmoni = 0.003500061;
                mlcr.Moni.VmoniStr = mlcr.Moni.Vmoni.ToString();

                mlcr.Moni.Imoni = 0.01015322;
                mlcr.Moni.ImoniStr = mlcr.Moni.Imoni.ToString();

                mlcr.Moni.OrgAsciiResponse = mlcr.Moni.ToString();
                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                throw;
            }
        }

        /// <summary>
        /// キャリブレーションを実行する。
        /// </summary>
        /// <param name="data">キャリブレーション条件等</param>
        /// <returns>キャリブレーション命令の成功可否</returns>
        public override bool Calibration(object data = null)
        {
            if (!m_isDummy)
            {
                return base.Calibration(data);
            }
            var calibData = data as DataCalibraton;
            if (calibData != null)
            {
                m_wlog.LogAct(string.Format("call Calibration.({0})", calibData.CalibType));
            }
            else
            {
                m_wlog.LogAct(string.Format("call Calibration.(?)"));
            }
            m_calibStartTime = DateTime.Now;
            IsCancelCalibration = false;

            return true;
        }

        /// <summary>
        /// キャリブレーションが完了しているかどうか
        /// </summary>
        /// <param name="isErr">true ： キャリブレーションを確認できなかった</param>
        /// <returns>キャリブレーションが完了したかどうか</returns>
        public override bool IsCalibrationFinished(out bool isErr)
        {
            if (!m_isDummy)
            {
                return base.IsCalibrationFinished(out isErr);
            }
            isErr = false;

            TimeSpan deltaTime = DateTime.Now - m_calibStartTime;

            // 3秒待ったら成功(中止後は失敗)
            if (CALIB_TIME_MS <= deltaTime.TotalMilliseconds)
            {
                m_isCalibSuccess = !IsCancelCalibration;
                return true;
            }
            return false;
        }

        /// <summary>
        /// キャリブレーションの中止を行う
        /// </summary>
        /// <param name="data">未使用</param>
        /// <returns>中止可否</returns>
        public override bool CancelCalibration(object data)
        {
            if (!m_isDummy)
            {
                return base.CancelCalibration(data);
            }
            m_isCalibSuccess = false;
            m_calibStartTime = DateTime.MinValue;
            IsCancelCalibration = true;
            return true;
        }

        /// <summary>
        /// キャリブレーション結果を確認する
        /// </summary>
        /// <param name="data">テストモードのデータ</param>
        /// <param name="errCode">エラーコード</param>
        /// <returns>確認可否</returns>
        public override bool CheckCalibration(object data, out int errCode)
        {
            if (!m_isDummy)
            {
                return base.CheckCalibration(data, out errCode);
            }
            errCode = 0;
            return m_isCalibSuccess;
        }

        /// <summary>
        /// コマンドの実行を停止する
        /// </summary>
        public override void StopExecuteCommand()
        {
            if (!m_isDummy)
            {
                base.StopExecuteCommand();
            }
        }

        /// <summary>
        /// 測定条件情報を返す
        /// </summary>
        /// <returns>測定条件</returns>
        public override IDataDevReq RequestSettings()
        {
            if (!m_isDummy)
            {
                return base.RequestSettings();
            }
            m_wlog.LogAct("call Request " + Name + ".");
            return new DataReqLcrSettings()
            {
                Lev = "CV", 
                LevCVolt = "1,234",
                RangAuto = "OFF",
                Range = "2",
                Speed = "FAST",
                CorrCabl = "4",
                CorrOpen = "OFF",
                CorrShort = "ON",
                IsSuccess = true
            };
        }
        /// <summary>
        /// LCRメータに印加するCV電圧を設定する 。画面で設定した値のみで変更不能な為、画面で再度設定する
        /// </summary>
        /// <param name="volt">CV電圧を設定する</param>
        /// <returns>成功可否</returns>
        public override bool SetVoltCV(double volt)
        {
            return m_isDummy || base.SetVoltCV(volt);
        }
    }
#endif //LCRMETER_DUMMY
}

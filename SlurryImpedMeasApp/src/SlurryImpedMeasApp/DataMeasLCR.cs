/*
 * Groups one LCR measurement in DataMeasLCR: the input frequency, the result values with their
 * source text, the monitor readings, a status and a time stamp. Each part type has its own Copy,
 * Clear, ToString and set check, and DataMeasLCR works through those rather than touching the
 * parts' fields. Copying builds new part objects, so a copy and its source share no mutable part.
 * Whether a measurement counts as present is decided only by the result part's raw reply text.
 */
using System;
using System.Linq;
using System.Text;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// LCRの測定時の測定値格納クラス
    /// </summary>
    class DataMeasLCR
    {
        // プロパティ
        public DataLcrIn InValue { get; set; }
        public DataLcrOutVal18 Values { get; set; }
        public DataLcrMoni Moni { get; set; }
        /// <summary>
        /// Not assigned by the default constructor, so it holds the enum's zero value until
        /// ClearOut sets NORMAL or Copy brings one over.
        /// </summary>
        public E_MEAS_VAL_ERR_LCR Status { get; set; }
        /// <summary>
        /// DateTime.MinValue, the default and what ClearOut writes, serves as the "no time
        /// recorded" value.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataMeasLCR()
        {
            // The parts are created here so that Clear, ToString and IsSet can call into them
            // without null checks.
            InValue = new DataLcrIn();
            Values = new DataLcrOutVal18();
            Moni = new DataLcrMoni();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="src"></param>
        public DataMeasLCR(DataMeasLCR src)
        {
            Copy(src);
        }

        // メソッド
        /// <summary>
        /// データコピー
        /// </summary>
        /// <param name="src"></param>
        public void Copy(DataMeasLCR src)
        {
            // Each part is copied through its own copy constructor into a new object, so later
            // changes to either measurement do not show in the other. A src whose parts are null
            // makes these constructors throw.
            InValue = new DataLcrIn(src.InValue);
            Values = new DataLcrOutVal18(src.Values);
            Moni = new DataLcrMoni(src.Moni);
            Status = src.Status;
            TimeStamp = src.TimeStamp;
        }

        #region Clear
        /// <summary>
        /// クリア
        /// </summary>
        public void Clear()
        {
            // The input part and the output parts are cleared separately, so callers can reset
            // results with ClearOut while keeping the requested frequency.
            ClearIn();
            ClearOut();
        }

        /// <summary>
        /// 測定命令に関するメンバのクリア
        /// </summary>
        public void ClearIn()
        {
            InValue.Clear();
        }

        /// <summary>
        /// 測定結果に関するメンバのクリア
        /// </summary>
        public void ClearOut()
        {
            Values.Clear();
            Moni.Clear();
            // Status returns to NORMAL here, not to the enum's zero value, so a cleared
            // measurement reads as error-free.
            Status = E_MEAS_VAL_ERR_LCR.NORMAL;
            TimeStamp = DateTime.MinValue;
        }
        #endregion Clear

        public override string ToString()
        {
            StringBuilder strBld = new StringBuilder();

            // Each part formats itself and the pieces are joined with ", ". The monitor part
            // includes its raw reply text, while the result part does not.
            strBld.Append(InValue.ToString());
            strBld.Append(", ");
            strBld.Append(Values.ToString());
            strBld.Append(", ");
            strBld.Append(Moni.ToString());
            strBld.Append(", ");
            strBld.Append($"{nameof(Status)}={Status}");
            strBld.Append(", ");
            strBld.Append("TimeStamp=" + TimeStamp.ToString());

            return strBld.ToString();
        }

        /// <summary>
        /// LCRの測定値セットしている
        /// </summary>
        /// <returns>True=セット済, False=未セット</returns>
        public bool IsSet()
        {
            // Only the result values decide this. The input flag, the monitor text, Status and
            // TimeStamp are not checked.
            return Values.IsSet();
        }
    }

    /// <summary>
    /// 測定の入力パラメータ（周波数）
    /// </summary>
    class DataLcrIn
    {
        /// <summary>
        /// true ・・・ 値がセットされた状態
        /// </summary>
        public bool IsSet { get; set; }

        /// <summary>
        /// 周波数[Hz]
        /// </summary>
        public double Frequency { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataLcrIn()
        {
            // Starts with IsSet false and Frequency 0, the same state that Clear produces.
            Clear();
        }
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="src">コピー元</param>
        public DataLcrIn(DataLcrIn src)
        {
            // The flag is copied as it stands, so a copy of an unset input stays unset even if it
            // carries a frequency.
            IsSet = src.IsSet;
            Frequency = src.Frequency;
        }

        /// <summary>
        /// 検出値データをクリア
        /// </summary>
        public void Clear()
        {
            IsSet = false;
            // The float literal 0f widens to the double 0.0. Unlike the other parts, this part's
            // set state is this explicit flag, not the presence of reply text.
            Frequency = 0f;
        }

        /// <summary>
        /// Debug 用
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return $"{nameof(IsSet)}={IsSet}, {nameof(Frequency)}={Frequency}";
        }
    }


    /// <summary>
    /// LCRの測定値格納クラス
    /// </summary>
    class DataLcrOutVal18
    {
        /// <summary>
        /// Positions of the status and the four results in the LCR reply, in the same order as the
        /// value and text property pairs below. Frequency has no position here.
        /// </summary>
        public enum E_ORDER
        {
            IDX_STAT = 0,
            IDX_RS = 1,
            IDX_X = 2,
            IDX_Z = 3,
            IDX_PHASE = 4
        };
        /// <summary>
        /// 周波数(Hz)
        /// </summary>
        public double Frequency { get; set; }

        /// <summary>
        /// 周波数出力データのASCII文字列
        /// </summary>
        public string FrequencyStr { get; set; }

        /// <summary>
        /// LCRから受け取ったASCII文字列を格納
        /// </summary>
        public string OrgAsciiResponse { get; set; }

        /// <summary>
        /// 測定/保留ステータス
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 測定/保留ステータスのASCII文字列
        /// </summary>
        public string StatusStr { get; set; }


        /// <summary>
        /// 内部抵抗(Ω)
        /// </summary>
        public double Rs { get; set; }

        /// <summary>
        /// 内部抵抗のASCII文字列
        /// </summary>
        public string RsStr { get; set; }

        /// <summary>
        /// インピーダンスの虚数成分(Ω)
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// インピーダンスの虚数成分のASCII文字列
        /// </summary>
        public string XStr { get; set; }

        /// <summary>
        /// インピーダンス(Ω)
        /// </summary>
        public double Z { get; set; }

        /// <summary>
        /// インビーダンスのASCII文字列
        /// </summary>
        public string ZStr { get; set; }

        /// <summary>
        /// インピーダンス(Ω)、アドミッタンス(S)の位相(deg)
        /// </summary>
        public double Phase { get; set; }

        /// <summary>
        /// 位相応答ASCII文字列
        /// </summary>
        public string PhaseStr { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataLcrOutVal18()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="src"></param>
        public DataLcrOutVal18(DataLcrOutVal18 src)
        {
            Copy(src);
        }

        /// <summary>
        /// データコピー
        /// </summary>
        /// <param name="src"></param>
        public void Copy(DataLcrOutVal18 src)
        {
            // Each numeric value is kept alongside the text it was read from, and both halves of
            // every pair are copied so the two cannot disagree.
            Frequency =  src.Frequency;
            FrequencyStr = src.FrequencyStr;
            OrgAsciiResponse = src.OrgAsciiResponse;
            Status = src.Status;
            StatusStr = src.StatusStr;
            Rs = src.Rs;
            RsStr = src.RsStr;
            X = src.X;
            XStr = src.XStr;
            Z = src.Z;
            ZStr = src.ZStr;
            Phase = src.Phase;
            PhaseStr = src.PhaseStr;
        }

        /// <summary>
        /// データクリア
        /// </summary>
        public void Clear()
        {
            Frequency = 0;
            FrequencyStr = "";
            // Clearing the raw text makes IsSet return false. A new object leaves the strings null
            // instead, which IsSet also treats as unset.
            OrgAsciiResponse = string.Empty;
            Status = 0;
            StatusStr = "";
            Rs = 0;
            RsStr = "";
            X = 0;
            XStr = "";
            Z = 0;
            ZStr = "";
            Phase = 0;
            PhaseStr = "";
        }

        /// <summary>
        /// debug 用
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Each entry prints as "Name=value (text)", so the parsed number and its source text
            // can be compared side by side in logs.
            return    $"{nameof(Frequency)}={Frequency} ({FrequencyStr}),"
                    + $"{nameof(Status)}={Status} ({StatusStr}),"
                    + $"{nameof(Rs)}={Rs} ({RsStr}),"
                    + $"{nameof(X)}={X} ({XStr}),"
                    + $"{nameof(Z)}={Z} ({ZStr}),"
                    + $"{nameof(Phase)}={Phase} ({PhaseStr})";
        }

        /// <summary>
        /// LCRの結果値セットしているか
        /// </summary>
        /// <returns>true=セット済, false=未セット</returns>
        public bool IsSet()
        {
            // Only the raw reply text is checked. Status and the parsed numbers play no part, so a
            // reply parsed to all zeros still reports set.
            if(string.IsNullOrEmpty(OrgAsciiResponse))
            {
                return false;
            }
            return true;
        }
    }


    /// <summary>
    /// 測定モニタ値定義クラス
    /// </summary>
    class DataLcrMoni
    {
        /// <summary>
        /// LCRから受け取ったASCII文字列を保持する
        /// </summary>
        public string OrgAsciiResponse { get; set; }

        /// <summary>
        /// モニタ電圧(Vx)
        /// </summary>
        public double Vmoni { get; set; }

        /// <summary>
        /// モニ電圧のASCII文字列
        /// </summary>
        public string VmoniStr { get; set; }

        /// <summary>
        /// モニタ電流(Ix)
        /// </summary>
        public double Imoni { get; set; }

        /// <summary>
        /// モニ電流のASCII文字列
        /// </summary>
        public string ImoniStr { get; set; }

        /// <summary>
        /// 制御値が出力可能範囲を超えたことを示す。0=成功、1=失敗(最大値を超えた)
        /// </summary>
        public E_CVLIMITER_ERR CVLimiterError { get; set; }

        /// <summary>
        /// 制御値が出力可能範囲を超えたことを示す列挙値定義。0:成功、1:失敗(超過)
        /// </summary>
        public enum E_CVLIMITER_ERR
        {
            /// <summary>
            /// SUCCESS is 0, the enum's default, so a new or cleared object reports no limiter
            /// error.
            /// </summary>
            SUCCESS = 0,
            ERROR = 1
        };


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataLcrMoni()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="src"></param>
        public DataLcrMoni(DataLcrMoni src)
        {
            // A null src throws inside Copy. Both string references and numbers are copied, and
            // strings are immutable, so the copy is independent of src.
            Copy(src);
        }

        /// <summary>
        /// データコピー
        /// </summary>
        /// <param name="src"></param>
        public void Copy(DataLcrMoni src)
        {
            OrgAsciiResponse = src.OrgAsciiResponse;
            Vmoni = src.Vmoni;
            VmoniStr = src.VmoniStr;
            Imoni = src.Imoni;
            ImoniStr = src.ImoniStr;
            CVLimiterError = src.CVLimiterError;
        }

        /// <summary>
        /// データクリア
        /// </summary>
        public void Clear()
        {
            OrgAsciiResponse = "";
            Vmoni = 0;
            VmoniStr = "";
            Imoni = 0;
            ImoniStr = "";
            // Clear writes "" rather than leaving null, and sets the limiter state back to SUCCESS
            // along with zeroing both readings.
            CVLimiterError = E_CVLIMITER_ERR.SUCCESS;
        }

        /// <summary>
        /// debug 用
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Unlike the result part, this output begins with the raw reply text, followed by each
            // reading and its text and then the limiter state.
            return $"OrgAsciiResponse={ OrgAsciiResponse},"
                    + $"{nameof(Vmoni)}={Vmoni} ({VmoniStr}),"
                    + $"{nameof(Imoni)}={Imoni} ({ImoniStr}),"
                    + $"{nameof(CVLimiterError)}={CVLimiterError}";
        }

        /// <summary>
        /// LCRのモニ値セットしているか
        /// </summary>
        /// <returns>true=セット済, false=未セット</returns>
        public bool IsSet()
        {
            // As with the result part, an empty or null reply means unset whatever the numeric
            // fields hold.
            if (string.IsNullOrEmpty(OrgAsciiResponse))
            {
                return false;
            }
            return true;
        }
    }
}

/*
 * Holds the control state of one measurement run (start time, period, repeat count, capture time
 * and an LCR result object) behind one private lock, so each property read or write is atomic
 * across threads. Clear, Copy and ToString hold that same lock for their whole body. C# Monitor
 * locks are reentrant, so the property accessors they call can lock again on the same thread
 * without blocking. Copy copies the plain values and hands the LCR part to DataMeasLCR.Copy, so
 * each instance keeps its own LcrData object. The copy constructor and Clone both build a fresh
 * instance and then call Copy. IsSetMeasData and IsSetAll report how complete the data is.
 */
using System;
using System.Runtime.CompilerServices;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定制御データ
    /// </summary>
    class DataCtrlMeas : ICloneable
    {
        //=========================================
        // Property
        //=========================================

        // 排他制御オブジェクト
        object _lockCtrl = new object();

        /// <summary>
        /// 測定開始時間
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                // Every accessor takes the same lock object, so a reader never sees a half-written
                // DateTime from another thread.
                lock (_lockCtrl)
                {
                    return _StartTime;
                }
            }
            set
            {
                lock (_lockCtrl)
                {
                    _StartTime = value;
                }
            }
        }
        /// <summary>
        /// DateTime.MinValue means "not yet set"; IsSetAll returns false while this or Time still
        /// holds it.
        /// </summary>
        private DateTime _StartTime = DateTime.MinValue;        // 測定開始時間

        /// <summary>
        /// 測定周期指定
        /// </summary>
        public uint MeasPeriodM
        {
            get
            {
                lock (_lockCtrl)
                {
                    return _MeasPeriodM;
                }
            }
            set
            {
                lock (_lockCtrl)
                {
                    _MeasPeriodM = value;
                }
            }
        }
        /// <summary>
        /// Starts at 1, but Clear sets it to 0, so a cleared instance is not the same as a freshly
        /// constructed one.
        /// </summary>
        private uint _MeasPeriodM = 1;     // 測定周期指定

        /// <summary>
        /// 測定回数指定
        /// </summary>
        public int NumberOfTimes
        {
            get
            {
                lock (_lockCtrl)
                {
                    return m_numberOfTimes;
                }
            }
            set
            {
                lock (_lockCtrl)
                {
                    m_numberOfTimes = value;
                }
            }
        }
        private int m_numberOfTimes;        // 測定回数指定
        
        /// <summary>
        /// 取り込み時間
        /// </summary>
        public DateTime Time
        {
            get
            {
                lock (_lockCtrl)
                {
                    return _Time;
                }
            }
            set
            {
                lock (_lockCtrl)
                {
                    _Time = value;
                }
            }
        }
        /// <summary>
        /// Same MinValue marker as _StartTime, checked by IsSetAll.
        /// </summary>
        private DateTime _Time = DateTime.MinValue;         // 取り込み時間

        /// <summary>
        /// LCR取得データ
        /// </summary>
        public DataMeasLCR LcrData
        {
            get
            {
                lock (_lockCtrl)
                {
                    return m_lcrData;
                }
            }
            set
            {
                lock (_lockCtrl)
                {
                    // The setter accepts any instance, including null, which is why IsSetMeasData
                    // checks for null before using it.
                    m_lcrData = value;
                }
            }
        }
        private DataMeasLCR m_lcrData;

        //=========================================
        // Constructor
        //=========================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataCtrlMeas()
        {
            // Creating LcrData here lets Copy and Clear call into it without a null check.
            this.LcrData = new DataMeasLCR();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataCtrlMeas(DataCtrlMeas src)
            : this()
        {
            // The this() chain runs first, so LcrData already exists when Copy writes into it.
            this.Copy(src);
        }

        /// <summary>
        /// 要素全部表示
        /// </summary>
        public override string ToString()
        {
            lock (_lockCtrl)
            {
                // Each property read locks again on the same thread; LcrData is formatted through
                // its own ToString.
                return string.Format("{0}={1}, ", "StartTime", this.StartTime) +
                       string.Format("{0}={1}, ", "MeasPeriodM", this.MeasPeriodM) +
                       string.Format("{0}={1}, ", "NumberOfTimes", this.NumberOfTimes) +
                       string.Format("{0}={1}, ", "Time", this.Time) +
                       string.Format("{0}={1}", "LcrData", this.LcrData);
            }
        }

        /// <summary>
        /// メンバの初期化
        /// </summary>
        public void Clear()
        {
            lock (this._lockCtrl)
            {
                this.StartTime = DateTime.MinValue;
                this.MeasPeriodM = 0;
                this.NumberOfTimes = 0;
                this.Time = DateTime.MinValue;

                // Clears the existing LcrData in place rather than replacing it, so other
                // references to the same object also see it cleared.
                this.LcrData.Clear();
            }
        }

        /// <summary>
        /// copy
        /// </summary>
        /// <param name="src">copy source</param>
        public void Copy(DataCtrlMeas src)
        {
            // While this lock is held, each read from src takes src's own lock.
            lock (this._lockCtrl)
            {
                this.StartTime = src.StartTime;
                this.MeasPeriodM = src.MeasPeriodM;
                this.NumberOfTimes = src.NumberOfTimes;
                this.Time = src.Time;

                // Copies into this instance's own LcrData object instead of sharing src's, so
                // later changes to one do not affect the other.
                this.LcrData.Copy(src.LcrData);
            }
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>生成Object</returns>
        public object Clone()
        {
            DataCtrlMeas temp = new DataCtrlMeas();
            // Copy does the field-by-field work; the new instance owns a separate LcrData.
            temp.Copy(this);

            return temp;
        }

        /// <summary>
        /// 測定結果の定義がされているか
        /// </summary>
        /// <returns>true:設定されている</returns>
        public bool IsSetMeasData()
        {
            // Null is possible only if a caller assigned it through the LcrData setter.
            if(this.LcrData == null)
            {
                return false;
            }

            if(!this.LcrData.IsSet())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 完全に設定されているか
        /// </summary>
        /// <returns>true:完全に設定</returns>
        public bool IsSetAll()
        {
            if(!IsSetMeasData())
            {
                return false;
            }

            // Both timestamps must have been set; either one still at DateTime.MinValue makes the
            // data incomplete even when the LCR result is present.
            if(DateTime.MinValue == this.StartTime ||
                DateTime.MinValue == this.Time)
            {
                return false;
            }
            
            return true;
        }
    }
}

/*
 * Holds the options for a serial port search: whether serial ports are included, and a predicate
 * over WMI management objects that narrows the matches.
 */
using System;
using System.IO.Ports;
using System.Management;
using DS.LogSpace;


namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 【通信ライブラリ】シリアルポート検索条件クラス.
    /// </summary>
    internal class CCommSerialPortSearchCondition :ICommSearchCondition
    {
         /// <summary>シリアルポートを検索対象に含めるかどうか.</summary>
        public bool IncludeSerialPort { set; get; }

        /// <summary>検索対象を絞り込むフィルタ.</summary>
        public Func<ManagementBaseObject, bool> Filter
        {
            set; get;
        }
    }
}

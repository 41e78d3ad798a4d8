/*
 * Builds the multi-line measurement setup text for the screen from App.MeasSetupData: a mode
 * block, then a level line, then range and speed lines. GetString picks the mode block from
 * measMode, and any value other than AC_CONT or DC gets the sweep block. Signal mode and speed
 * names come from CGDefine tables, and numeric values are formatted by their own ToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static SlurryImpedMeasApp.CGDefine;


namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定設定の文字列を返すロジック
    /// </summary>
    class CMeasSetupDisp
    {
        /// <summary>
        /// <see cref="E_MEAS_MODE"/>をキーにモードの文字列を1つ返す辞書
        /// </summary>
        private readonly Dictionary<E_MEAS_MODE, string> MeasModeToStr = new Dictionary<E_MEAS_MODE, string>
        {
            { E_MEAS_MODE.AC_SWEEP, "Sweep" },
            { E_MEAS_MODE.AC_CONT, "Continuous" },
            { E_MEAS_MODE.DC, "DC" },
        };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CMeasSetupDisp()
            : base()
        {
            // nop.
        }

        /// <summary>
        /// 画面表示に示す値を 適切な{get;}メソッドを使用して取得する。
        /// </summary>
        /// <param name="measMode">測定モード</param>
        /// <param name="lcrTypeInfo">LCRタイプ情報</param>
        /// <returns>
        /// 測定設定テキスト
        /// </returns>
        public string GetString(E_MEAS_MODE measMode, DataLcrType lcrTypeInfo)
        {
            // Setup values are read from the global App.MeasSetupData each time, so the text
            // reflects the current settings.
            DataMeasSetup setupData = App.MeasSetupData;
            StringBuilder builder = new StringBuilder();

            // A null type falls back to the default; if that is also null, CreateStringLCR shows
            // "unknown (null)" for a manual range.
            if(lcrTypeInfo == null)
            {
                lcrTypeInfo = App.LcrTypeDefault;
            }

            string strMode = "";
            string strLcr = "";
            string strLevel = "";
            {
                switch (measMode)
                {
                    case E_MEAS_MODE.AC_CONT:
                        strMode = CreateStringContinuous(setupData);
                        break;
                    case E_MEAS_MODE.DC:
                        strMode = CreateStringDC(setupData);
                        break;
                    // Covers AC_SWEEP and any other unlisted mode.
                    default:
                        strMode = CreateStringSweep(setupData);
                        break;
                }
                strLcr = CreateStringLCR(setupData.LcrSettings, lcrTypeInfo);
                strLevel = CreateStringLevel(setupData.MeasLevel);
            }
            // Output order is mode, level, LCR, which is not the order the parts were built in.
            builder.Append(strMode);
            builder.Append(strLevel);
            builder.Append(strLcr);

            return builder.ToString();
        }

        /// <summary>
        /// スイープモードの設定文字列を生成する
        /// </summary>
        public string CreateStringSweep(DataMeasSetup setupData)
        {
            // Sweep gives four lines: "Sweep", start, stop and num, each frequency ending in "
            // Hz".
            return MeasModeToStr[E_MEAS_MODE.AC_SWEEP]
                + "\n -start: " + GetExtDoubleString(setupData.SweepSettings.StartFrequency) + " Hz"
                + "\n -stop: " + GetExtDoubleString(setupData.SweepSettings.StopFrequency) + " Hz"
                + "\n -num: " + GetExtIntString(setupData.SweepSettings.Num) + " pt\n"
                ;
        }

        /// <summary>
        /// 連続モードの設定文字列を生成する
        /// </summary>
        public string CreateStringContinuous(DataMeasSetup setupData)
        {
            // The extra "\n" pads this block to four lines like the sweep block: title, freq, num
            // and one blank line.
            return MeasModeToStr[E_MEAS_MODE.AC_CONT]
                + "\n -freq: " + GetExtDoubleString(setupData.ContinuousSettings.Frequency) + " Hz"
                + "\n -num: " + GetExtIntString(setupData.ContinuousSettings.MeasCount) + " pt\n" + "\n"
                ;
        }

        /// <summary>
        /// DCモードの設定文字列を生成する
        /// </summary>
        public string CreateStringDC(DataMeasSetup setupData)
        {
            // DC takes its count from ContinuousSettings.MeasCount, the same value the continuous
            // block shows, and two blank lines pad the block to four lines.
            return MeasModeToStr[E_MEAS_MODE.DC]
                + "\n -num: " + GetExtIntString(setupData.ContinuousSettings.MeasCount) + " pt\n" + "\n" + "\n"
                ;
        }

        /// <summary>
        /// 生成
        /// </summary>
        public string CreateStringLevel(DataMeasSetupMeasLevel levelInfo)
        {
            StringBuilder builder = new StringBuilder("Level: ");

            // Auto level shows the auto signal mode and auto voltage, for example "Level: Auto
            // <mode> <voltage> V".
            if (levelInfo.MeasLevel == E_MEAS_LEVEL.AUTO)
            {
                builder.Append( "Auto "
                    + CGDefine.LcrSignalModeEnum[levelInfo.AutoSignalMode] + " " + GetExtDoubleString(levelInfo.AutoVoltage) + " V"
                    +"\n" );
            }
            else
            {
                switch (levelInfo.ManualSignalMode)
                {
                    // V, CV and any unlisted mode all show the manual voltage in volts;
                    // only CC shows the current in amperes.
                    case E_LCR_SIGNAL_MODE.CV:
                    case E_LCR_SIGNAL_MODE.V:
                    default:
                        builder.Append(CGDefine.LcrSignalModeEnum[levelInfo.ManualSignalMode] + " " + GetExtDoubleString(levelInfo.ManualVoltage));
                        builder.Append(" V");
                        break;
                    case E_LCR_SIGNAL_MODE.CC:
                        builder.Append(CGDefine.LcrSignalModeEnum[levelInfo.ManualSignalMode] + " " + GetExtDoubleString(levelInfo.ManualCurrentA));
                        builder.Append(" A");
                        break;
                }
                builder.Append("\n");
            }

            return builder.ToString();
        }

        public string CreateStringLCR(DataMeasSetupLcrSettings lcrInfo, DataLcrType lcrTypeInfo)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("Range: ");
            // Auto range prints "Auto"; otherwise the range name is looked up by RangeValue in the
            // LCR type's range list.
            if (lcrInfo.RangeAuto == E_ENABLE_DISABLE.Enable)
            {
                builder.Append("Auto");
            }
            else
            {
                if (lcrTypeInfo != null)
                {
                    // If several ranges share the value, the first one's name is used, and a null
                    // name prints nothing.
                    var target = lcrTypeInfo.Ranges.Where((item) => item.Value == lcrInfo.RangeValue);
                    if (target.Any())
                    {
                        builder.Append(target.First().Name ?? "");
                    }
                    else
                    {
                        // With no matching range, the raw value is shown, for example a RangeValue
                        // of 5 prints "unknown (5)".
                        builder.Append("unknown (" + lcrInfo.RangeValue + ")");
                    }
                }
                else
                {
                    builder.Append("unknown (null)");
                }
            }
            builder.Append("\n");
            // AppendLine ends this line with Environment.NewLine, while the other lines end with
            // "\n".
            builder.AppendLine("Speed: " + CGDefine.LcrSpeedEnum[lcrInfo.Speed]);

            return builder.ToString();
        }

        /// <summary>
        /// Formatting is left entirely to the data type's ToString; the same holds for
        /// GetExtIntString.
        /// </summary>
        public string GetExtDoubleString(DataExpansionDouble data)
        {
            return data.ToString();
        }
        public string GetExtIntString(DataExpansionInt data)
        {
            return data.ToString();
        }
    }


}

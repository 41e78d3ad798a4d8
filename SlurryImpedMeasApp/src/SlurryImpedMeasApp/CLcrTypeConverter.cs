/*
 * When the selected LCR meter model changes, adapts the shared measurement settings in
 * App.MeasSetupData to the target model: sweep start and stop frequency, range, and cable length,
 * logging each change through the optional wrapper. Every step compares the old value with the new
 * one and sets one flag. Only if that flag is set are the changed settings copied into
 * App.MeasRefSetupData and the settings XML written to disk.
 */
using System;

namespace SlurryImpedMeasApp
{
    internal class CLcrTypeConverter
    {
        // LCR型名を変換する
        public static void ConvertSetup(DataLcrType srcInfo, DataLcrType dstInfo, CLocalLogWrapper wlog = null)
        {
            // 測定設定情報
            var sett = App.MeasSetupData;
            // 測定リファレンス設定情報
            var refSett = App.MeasRefSetupData;
            // 設定変換したかどうか
            bool isConv = false;

            // Nothing is converted when either model is null, when both have the same name, or
            // when the target is App.LcrTypeDefault.
            if (srcInfo == null || dstInfo == null || srcInfo.Name == dstInfo.Name ||
                dstInfo == App.LcrTypeDefault)
            {
                return;
            }

            // === 周波数を変換する ===
            {
                // Both originals are read before any limit changes, so that the tests below and
                // the log see the values as they were.
                var orgStart = sett.SweepSettings.StartFrequency.Value;
                var orgStop = sett.SweepSettings.StopFrequency.Value;
                // The limits are set before the values so each new value lands inside the target
                // model's range. A start or stop at the source model's limit, or one that lies
                // wholly beyond the target span, takes the target's limit; a narrowed value is
                // kept, clipped into the target range.
                sett.SweepSettings.StartFrequency.MinValue = dstInfo.FreqMin.Value;
                sett.SweepSettings.StopFrequency.MinValue = dstInfo.FreqMin.Value;
                sett.SweepSettings.StartFrequency.MaxValue = dstInfo.FreqMax.Value;
                sett.SweepSettings.StopFrequency.MaxValue = dstInfo.FreqMax.Value;
                // Example with a source of 20 to 2,000,000 and a target of 40 to 1,000,000: start
                // 20 equals the source minimum, so it becomes 40; start 500 is kept; start
                // 1,500,000 is at or above the target maximum, so it becomes 40, not the maximum.
                sett.SweepSettings.StartFrequency.Value = (orgStart == srcInfo.FreqMin.Value || dstInfo.FreqMax.Value <= orgStart) ? dstInfo.FreqMin.Value : orgStart;
                // Mirror of the start rule: stop 2,000,000 equals the source maximum, so it
                // becomes 1,000,000; a stop at or below 40 also becomes 1,000,000.
                sett.SweepSettings.StopFrequency.Value = (orgStop == srcInfo.FreqMax.Value || orgStop <= dstInfo.FreqMin.Value) ? dstInfo.FreqMax.Value : orgStop;
                // The original is compared with the value read back after assignment, so any
                // change the property makes on assignment also counts as a conversion.
                isConv |= orgStart != sett.SweepSettings.StartFrequency.Value;
                isConv |= orgStop != sett.SweepSettings.StopFrequency.Value;
                if (isConv)
                {
                    wlog?.LogTrc($"Convert LCR frequency. " +
                        $"([{srcInfo.Name}] start:{orgStart}, stop:{orgStop} => " +
                        $"[{dstInfo.Name}] start:{sett.SweepSettings.StartFrequency.Value}, stop:{sett.SweepSettings.StopFrequency.Value})");
                }
            }

            // === レンジ名を変換する ===
            {
                // The current range name is looked up in the target model. Only a differing value
                // triggers the rewrite.
                var convRangeValue = dstInfo.GetRangeValue(sett.LcrSettings.RangeName);
                if (convRangeValue != sett.LcrSettings.RangeValue)
                {
                    // The old name and value are kept only for the log line, because both are
                    // overwritten next.
                    var orgRangeValue = sett.LcrSettings.RangeValue;
                    var orgRangeName = sett.LcrSettings.RangeName;
                    sett.LcrSettings.RangeValue = convRangeValue;
                    // レンジ名は、レンジ値に変換後の値にしたがって逆引きしてとってくる。
                    sett.LcrSettings.RangeName = dstInfo.GetRangeName(convRangeValue);
                    wlog?.LogTrc($"Convert LCR range. " +
                        $"([{srcInfo.Name}]{orgRangeName}({orgRangeValue}) => " +
                        $"[{dstInfo.Name}]{sett.LcrSettings.RangeName}({sett.LcrSettings.RangeValue}))");
                    isConv = true;
                }
            }

            // === ケーブル長を変換する ===
            {
                // ケーブル長はクリップするため、変換結果が同じときは何もしない。
                var convCableLength = dstInfo.ConvertCableLength(sett.LcrSettings.CableLength);
                if (convCableLength != sett.LcrSettings.CableLength)
                {
                    // Logged before the assignment so the old length is still available to print.
                    wlog?.LogTrc($"Convert LCR cable length. " +
                        $"([{srcInfo.Name}]{sett.LcrSettings.CableLength} => " +
                        $"[{dstInfo.Name}]{convCableLength})");
                    sett.LcrSettings.CableLength = convCableLength;
                    isConv = true;
                }
            }

            // 変換した場合には、測定設定情報をファイルに保存する。
            // また変換設定をリファレンス測定設定情報にも反映させておく。
            // （リファレンス測定ファイルのLCR種別名が変換すると、
            // 不一致となり、リファレンス測定ファイルのロードが永続的にできなくなるため。）
            if (isConv)
            {
                // The reference settings take a copy of the converted settings, but only the
                // measurement settings are written to the file here.
                refSett.Copy(sett);
                App.MeasSetupData.WriteXml(CGFunc.GetSettingXmlFilePath(E_SCREEN_TYPE.SETTING));
            }
        }
    }
}

/*
 * Declares the data carriers that move values into and out of the preprocessing step, plus
 * ToString overrides that render them as text. DataInput carries the raw arrays in,
 * DataPreprocOutput and DataSearchinitOutput carry results out, and DataSGFilter groups one
 * smoothed series with its coefficient tables. DataInternalBase holds the fields shared by
 * DataPreprocInternal and DataSearchInitInternal, whose ToString methods start from the base text
 * and append their own lists. No class here validates, copies or relates its arrays, so nothing
 * checks that DataInput's three arrays are non-null or of equal length; the only rules are in how
 * the text is laid out.
 */
using System;
using System.Linq;

namespace PreprocEngine
{
    /// <summary>
    /// Inputデータ
    /// </summary>
    public class DataInput
    {
        /// <summary>
        /// F
        /// </summary>
        public double[] F { get; set; }

        /// <summary>
        /// Z(0成分)
        /// </summary>
        public double[] R { get; set; }

        /// <summary>
        /// Z(90成分)
        /// </summary>
        public double[] X { get; set; }
    }

    /// <summary>
    /// 前処理Outputデータ
    /// </summary>
    public class DataPreprocOutput
    {
        /// <summary>
        /// 探索モード
        /// </summary>
        public string SearchMode { get; set; } = "";

        /// <summary>
        /// エラーコード
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// SeparationFrequencyのFリストのインデックス
        /// </summary>
        public int SeparationFrequencyIndex { get; set; }

        /// <summary>
        /// SeparationFrequency
        /// </summary>
        public double SeparationFrequency { get; set; }

        /// <summary>
        /// toString
        /// </summary>
        /// <returns>文字列表現</returns>
        override public string ToString()
        {
            // Renders one line; a new instance prints "SearchMode=, ErrorCode=0,
            // SeparationFrequencyIndex=0, SeparationFrequency=0". The same four values are what
            // XV021Analysis.BulkBoundaryLow takes in its constructor, where searchMode is the last
            // parameter. string.Format uses the current culture, so the decimal separator of
            // SeparationFrequency follows it.
            return ("SearchMode=" + SearchMode + ", " +
                string.Format("{0}={1}, ", "ErrorCode", this.ErrorCode) +
                string.Format("{0}={1}, ", "SeparationFrequencyIndex", this.SeparationFrequencyIndex) +
                string.Format("{0}={1}", "SeparationFrequency", this.SeparationFrequency));
        }
    }

    /// <summary>
    /// 探索初期点の算出 Output データ
    /// </summary>
    public class DataSearchinitOutput
    {
        /// <summary>
        /// リスト
        /// </summary>
        public XV021Analysis.Extremum[] List { get; set; }

        /// <summary>
        /// エラーコード
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// toString
        /// </summary>
        /// <returns>文字列表現</returns>
        override public string ToString()
        {
            // List holds the Extremum type from the XV021Analysis namespace, the same element type
            // XV021Analysis.Extrema holds.
            var retStr = new System.Text.StringBuilder();

            retStr.Append("List:");
            // A null List and an empty one print alike, as "(none)", so the text does not tell
            // them apart.
            if (List == null || List.Length == 0)
            {
                retStr.Append("(none)");
            }
            else
            {
                // All extrema go on one line joined by commas, e.g. "List:[0]:(Index=3, Value=0.5,
                // Type=1, Freq=100),ErrorCode=0"; Value and Freq are strings and print as stored.
                var strList = List.Select((item, idx) => $"[{idx}]:(Index={item.Index}, Value={item.Value}, Type={item.Type}, Freq={item.Freq})");
                retStr.Append(string.Join(",", strList));
            }
            // The leading comma is appended even after "(none)", giving "List:(none),ErrorCode=0".
            retStr.Append($",ErrorCode={ErrorCode}");

            return retStr.ToString();
        }

    }

    /// <summary>
    /// SG変換 Data
    /// </summary>
    public class DataSGFilter
    {
        /// <summary>
        /// SG変換前データ
        /// </summary>
        public double[] SrcPoints { get; set;}

        /// <summary>
        /// SG変換後データ
        /// </summary>
        public double[] SGPoints { get; set; }

        /// <summary>
        /// 係数1
        /// </summary>
        public double[,] Coeff1 { get; set; }

        /// <summary>
        /// 係数2
        /// </summary>
        public double[,] Coeff2 { get;set; }

        /// <summary>
        /// 差分データ
        /// </summary>
        public double[] dSGPoints { get; set; }

        /// <summary>
        /// toString
        /// </summary>
        /// <returns>文字列表現</returns>
        override public string ToString()
        {
            // Holds a series before and after smoothing, two coefficient tables and a difference
            // series as independent references; nothing keeps their lengths in step. The text
            // lists the sections in fixed order: SrcPoints, SGPoints, Coeff1, Coeff2, dSGPoints.
            var retStr = new System.Text.StringBuilder();

            retStr.Append("SrcPoints:\n");
            // Each one-dimensional section prints a heading line, then one "[index]:value" line
            // per element, or "(none)" when null or empty, then a blank line.
            if (SrcPoints == null || SrcPoints.Length == 0)
            {
                retStr.Append("(none)\n");
            }
            else
            {
                var strList = SrcPoints.Select((item, idx) => $"[{idx}]:{item}");
                retStr.Append(string.Join("\n", strList));
                // string.Join puts no newline after the last element, so one is added here before
                // the blank separator line.
                retStr.Append("\n");
            }
            retStr.Append("\n");

            retStr.Append("SGPoints:\n");
            if (SGPoints == null || SGPoints.Length == 0)
            {
                retStr.Append("(none)\n");
            }
            else
            {
                var strList = SGPoints.Select((item, idx) => $"[{idx}]:{item}");
                retStr.Append(string.Join("\n", strList));
                retStr.Append("\n");
            }
            retStr.Append("\n");

            retStr.Append("Coeff1:\n");
            // Length on a two-dimensional array is the total element count, so a table with zero
            // rows or zero columns also prints "(none)".
            if (Coeff1 == null || Coeff1.Length == 0)
            {
                retStr.Append("(none)\n");
            }
            else
            {
                for (int i = 0; i < Coeff1.GetLength(0); i++)
                {
                    // Each row prints on its own line as "[row]:{v0,v1,...}"; a 1×3 table holding
                    // 1, 2, 3 gives "[0]:{1,2,3}".
                    retStr.Append($"[{i}]:{{");
                    for (int j = 0; j < Coeff1.GetLength(1); j++)
                    {
                        retStr.Append($"{Coeff1[i, j]}");
                        // Adds a comma only between columns, so the last value in a row has none
                        // after it.
                        if (j < Coeff1.GetLength(1) - 1)
                        {
                            retStr.Append(",");
                        }
                    }
                    retStr.Append("}\n");
                }
            }
            retStr.Append("\n");

            retStr.Append("Coeff2:\n");
            // Uses the same row-by-row layout as Coeff1.
            if (Coeff2 == null || Coeff2.Length == 0)
            {
                retStr.Append("(none)\n");
            }
            else
            {
                for (int i = 0; i < Coeff2.GetLength(0); i++)
                {
                    retStr.Append($"[{i}]:{{");
                    for (int j = 0; j < Coeff2.GetLength(1); j++)
                    {
                        retStr.Append($"{Coeff2[i, j]}");
                        if (j < Coeff2.GetLength(1) - 1)
                        {
                            retStr.Append(",");
                        }
                    }
                    retStr.Append("}\n");
                }
            }
            retStr.Append("\n");

            retStr.Append("dSGPoints:\n");
            if (dSGPoints == null || dSGPoints.Length == 0)
            {
                retStr.Append("(none)\n");
            }
            else
            {
                var strList = dSGPoints.Select((item, idx) => $"[{idx}]:{item}");
                retStr.Append(string.Join("\n", strList));
                retStr.Append("\n");
            }
            // The text ends with a blank line, which also separates it from the next label when it
            // is nested in DataInternalBase.ToString.
            retStr.Append("\n");
            return retStr.ToString();
        }
    }

    /// <summary>
    ///   前処理内部データ専用
    /// </summary>
    public class DataInternalBase{
        /// <summary>
        /// freq
        /// </summary>
        public double[] Freqs { get; set; }

        /// <summary>
        /// SG変換後R/微分値
        /// </summary>
        public double[] dXdR { get; set; }

        /// <summary>
        /// SG変換後Xで2階微分
        /// </summary>
        public double[] d2XdR2 { get; set; }

        /// <summary>
        /// Xの符号と二階微分偶奇の積
        /// </summary>
        public double[] C { get; set; }

        /// <summary>
        /// C絶対値
        /// </summary>
        public double[] absC { get; set; }

        /// <summary>
        /// SG変換後Rデータ
        /// </summary>
        public DataSGFilter RSets { get; set; } = new DataSGFilter();

        /// <summary>
        /// SG変換後Xデータ
        /// </summary>
        public DataSGFilter XSets { get; set; } = new DataSGFilter();

        /// <summary>
        /// toString
        /// </summary>
        /// <returns>文字列表現</returns>
        override public string ToString()
        {
            // Holds the per-frequency arrays both internal-state classes share. Sections appear in
            // a fixed order whatever is null: Freqs, RSets, XSets, dXdR, d2XdR2, C, absC.
            var retStr = new System.Text.StringBuilder();

            retStr.Append($"Freqs:\n");
            if (Freqs == null || Freqs.Length == 0)
            {
                retStr.Append("(none)\n");
            }
            else
            {
                var strList = Freqs.Select((item, idx) => $"[{idx}]:{item}");
                retStr.Append(string.Join("\n", strList));
                retStr.Append("\n");
            }
            retStr.Append("\n");

            // The nested text follows its label on the same line, so the output reads
            // "RSets:SrcPoints:" before the nested sections. Both sets start as empty DataSGFilter
            // objects rather than null, so by default they print their "(none)" sections.
            retStr.Append($"RSets:{RSets}\n");
            retStr.Append($"XSets:{XSets}\n");

            retStr.Append("dXdR:\n");
            if (dXdR == null || dXdR.Length == 0)
            {
                retStr.Append("(none)\n");
            }
            else
            {
                var strList = dXdR.Select((item, idx) => $"[{idx}]:{item}");
                retStr.Append(string.Join("\n", strList));
                retStr.Append("\n");
            }
            retStr.Append("\n");

            retStr.Append("d2XdR2:\n");
            if (d2XdR2 == null || d2XdR2.Length == 0)
            {
                retStr.Append("(none)\n");
            }
            else
            {
                var strList = d2XdR2.Select((item, idx) => $"[{idx}]:{item}");
                retStr.Append(string.Join("\n", strList));
                retStr.Append("\n");
            }
            retStr.Append("\n");

            retStr.Append("C:\n");
            if (C == null || C.Length == 0)
            {
                retStr.Append("(none)\n");
            }
            else
            {
                var strList = C.Select((item, idx) => $"[{idx}]:{item}");
                retStr.Append(string.Join("\n", strList));
                retStr.Append("\n");
            }
            retStr.Append("\n");

            retStr.Append("absC:\n");
            if (absC == null || absC.Length == 0)
            {
                retStr.Append("(none)\n");
            }
            else
            {
                var strList = absC.Select((item, idx) => $"[{idx}]:{item}");
                retStr.Append(string.Join("\n", strList));
                retStr.Append("\n");
            }
            retStr.Append("\n");
            return retStr.ToString();
        }
    }

    /// <summary>
    ///   前処理内部データ専用
    /// </summary>
    public class DataPreprocInternal : DataInternalBase{
        /// <summary>
        /// limit before shift condition  
        /// </summary>
        public System.Collections.Generic.List<int> ArgmaxI { get; set; } = new System.Collections.Generic.List<int>();

        /// <summary>
        /// filtered C index 
        /// </summary>
        public System.Collections.Generic.List<int> FilteredCIndex { get; set; } = new System.Collections.Generic.List<int>();

        /// <summary>
        /// pole of dX/dR
        /// </summary>
        public System.Collections.Generic.List<double> Pole_dXdR { get; set; } = new System.Collections.Generic.List<double>();

        /// <summary>
        /// NChange 
        /// </summary>
        public int NChange { get; set; }
        /// <summary>
        /// toString
        /// </summary>
        /// <returns>文字列表現</returns>
        override public string ToString()
        {
            // Starts from the base text, so the shared sections come first and these lists follow.
            // The lists start empty rather than null, so they print "(none)" unless filled.
            var retStr = new System.Text.StringBuilder(base.ToString());

            retStr.Append("ArgmaxI:\n");
            // Lists are tested with Count rather than Length; one set to null through its property
            // still prints "(none)".
            if (ArgmaxI == null || ArgmaxI.Count == 0)
            {
                retStr.Append("(none)\n");
            }
            else
            {
                var strList = ArgmaxI.Select((item, idx) => $"[{idx}]:{item}");
                retStr.Append(string.Join("\n", strList));
                retStr.Append("\n");
            }
            retStr.Append("\n");

            retStr.Append("FilteredCIndex:\n");
            if (FilteredCIndex == null || FilteredCIndex.Count == 0)
            {
                retStr.Append("(none)\n");
            }
            else
            {
                var strList = FilteredCIndex.Select((item, idx) => $"[{idx}]:{item}");
                retStr.Append(string.Join("\n", strList));
                retStr.Append("\n");
            }
            retStr.Append("\n");

            retStr.Append("Pole_dXdR:\n");
            if (Pole_dXdR == null || Pole_dXdR.Count == 0)
            {
                retStr.Append("(none)\n");
            }
            else
            {
                var strList = Pole_dXdR.Select((item, idx) => $"[{idx}]:{item}");
                retStr.Append(string.Join("\n", strList));
                retStr.Append("\n");
            }
            retStr.Append("\n");
            // NChange closes the text on its own line, e.g. "NChange=0" for a new instance.
            retStr.Append($"NChange={NChange}\n");

            return retStr.ToString();
        }

    }

    /// <summary>
    ///   探索初期点算出内部データ専用
    /// </summary>
    public class DataSearchInitInternal : DataInternalBase {

        /// <summary>
        /// limit before shift condition  
        /// </summary>
        public System.Collections.Generic.List<int> ArgmaxI { get; set; } = new System.Collections.Generic.List<int>();

        /// <summary>
        /// limit before shift condition  
        /// </summary>
        public System.Collections.Generic.List<int> ArgminI { get; set; } = new System.Collections.Generic.List<int>();

        /// <summary>
        /// limit before shift condition  
        /// </summary>
        public System.Collections.Generic.List<int> ArgI { get; set; } = new System.Collections.Generic.List<int>();

        /// <summary>
        /// filtered C index 
        /// </summary>
        public System.Collections.Generic.List<(int, double, double, string)> FilteredCIndex { get; set; } = new System.Collections.Generic.List<(int, double, double, string)>();

        /// <summary>
        /// pole of dX/dR
        /// </summary>
        public System.Collections.Generic.List<double> Pole_dXdR { get; set; } = new System.Collections.Generic.List<double>();

        /// <summary>
        /// NChange 
        /// </summary>
        public int NChange { get; set; }

        /// <summary>
        /// toString
        /// </summary>
        /// <returns>文字列表現</returns>
        override public string ToString()
        {
            // Follows the layout of DataPreprocInternal.ToString, with ArgminI and ArgI added
            // after ArgmaxI. These members repeat names from DataPreprocInternal but are declared
            // separately. FilteredCIndex here holds four-field tuples instead of plain indices, so
            // it prints them in braces.
            var retStr = new System.Text.StringBuilder(base.ToString());

            retStr.Append("ArgmaxI:\n");
            if (ArgmaxI == null || ArgmaxI.Count == 0)
            {
                retStr.Append("(none)\n");
            }
            else
            {
                var strList = ArgmaxI.Select((item, idx) => $"[{idx}]:{item}");
                retStr.Append(string.Join("\n", strList));
                retStr.Append("\n");
            }
            retStr.Append("\n");

            retStr.Append("ArgminI:\n");
            if (ArgminI == null || ArgminI.Count == 0)
            {
                retStr.Append("(none)\n");
            }
            else
            {
                var strList = ArgminI.Select((item, idx) => $"[{idx}]:{item}");
                retStr.Append(string.Join("\n", strList));
                retStr.Append("\n");
            }
            retStr.Append("\n");

            retStr.Append("ArgI:\n");
            if (ArgI == null || ArgI.Count == 0)
            {
                retStr.Append("(none)\n");
            }
            else
            {
                var strList = ArgI.Select((item, idx) => $"[{idx}]:{item}");
                retStr.Append(string.Join("\n", strList));
                retStr.Append("\n");
            }
            retStr.Append("\n");

            retStr.Append("FilteredCIndex:\n");
            if (FilteredCIndex == null || FilteredCIndex.Count == 0)
            {
                retStr.Append("(none)\n");
            }
            else
            {
                // Tuple items print in order as index, f, value and type, e.g.
                // "[0]:{index:4,f:100,value:0.5,type:max}". The doubled braces emit literal braces
                // around the fields.
                var strList = FilteredCIndex.Select((item, idx) => $"[{idx}]:{{index:{item.Item1},f:{item.Item2},value:{item.Item3},type:{item.Item4}}}");
                retStr.Append(string.Join("\n", strList));
                retStr.Append("\n");
            }
            retStr.Append("\n");

            retStr.Append("Pole_dXdR:\n");
            if (Pole_dXdR == null || Pole_dXdR.Count == 0)
            {
                retStr.Append("(none)\n");
            }
            else
            {
                var strList = Pole_dXdR.Select((item, idx) => $"[{idx}]:{item}");
                retStr.Append(string.Join("\n", strList));
                retStr.Append("\n");
            }
            retStr.Append("\n");
            retStr.Append($"NChange={NChange}\n");

            return retStr.ToString();
        }
    }
}

/*
 * Describes how to read a measurement data file: the row where data starts, the columns for
 * frequency, real part, imaginary part and status, where a comment sits, the delimiter and decimal
 * separator, a header check and whether the imaginary sign is flipped. Row and column numbers
 * count from 1. The four position settings are DataExpansionInt objects that Initialize and Copy
 * fill in place, while the plain values go through SetProperty. Instances act as presets, named by
 * PresetName and gathered in DataMeasCsvPresetList.
 */
namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定データファイルのフォーマット設定(行・列は1から)
    /// </summary>
    public class DataMeasCsvFormatSettings : DataCommon<DataMeasCsvFormatSettings>
    {
        /// <summary>行・列番号の上限</summary>
        private const int ROW_COLUMN_MAX = 100000;

        // [Notify] PresetName

        /// <summary>
        /// プリセット名
        /// </summary>
        public string PresetName
        {
            get
            {
                return m_presetName;
            }
            set
            {
                SetProperty(ref m_presetName, value);
            }
        }
        private string m_presetName = "";

        /// [Notify] DataExpansionInt メンバはNotify対象外

        /// <summary>
        /// データ開始行
        /// </summary>
        public DataExpansionInt RowStart { get; set; } = new DataExpansionInt();

        /// <summary>
        /// 周波数の列
        /// </summary>
        public DataExpansionInt ColumnFrequency { get; set; } = new DataExpansionInt();

        /// <summary>
        /// 実部(Rs)の列
        /// </summary>
        public DataExpansionInt ColumnRe { get; set; } = new DataExpansionInt();

        /// <summary>
        /// 虚部(X)の列
        /// </summary>
        public DataExpansionInt ColumnIm { get; set; } = new DataExpansionInt();

        // [Notify] ColumnStatus

        /// <summary>
        /// 測定ステータスの列(0以下:なし)
        /// </summary>
        public int ColumnStatus
        {
            get
            {
                return m_columnStatus;
            }
            set
            {
                SetProperty(ref m_columnStatus, value);
            }
        }
        private int m_columnStatus;

        // [Notify] CommentRow

        /// <summary>
        /// コメントの行(0以下:なし)
        /// </summary>
        public int CommentRow
        {
            get
            {
                return m_commentRow;
            }
            set
            {
                SetProperty(ref m_commentRow, value);
            }
        }
        private int m_commentRow;

        // [Notify] CommentColumn

        /// <summary>
        /// コメントの列(0以下:なし)
        /// </summary>
        public int CommentColumn
        {
            get
            {
                return m_commentColumn;
            }
            set
            {
                SetProperty(ref m_commentColumn, value);
            }
        }
        private int m_commentColumn;

        // [Notify] MaxColumn

        /// <summary>
        /// データ開始行に必要な列数
        /// </summary>
        public int MaxColumn
        {
            get
            {
                return m_maxColumn;
            }
            set
            {
                SetProperty(ref m_maxColumn, value);
            }
        }
        private int m_maxColumn;

        // [Notify] DelimiterType

        /// <summary>
        /// 区切り文字
        /// </summary>
        public E_CSV_DELIMITERS DelimiterType
        {
            get
            {
                return m_delimiterType;
            }
            set
            {
                SetProperty(ref m_delimiterType, value);
            }
        }
        /// <summary>
        /// The field defaults for delimiter and separator match what Initialize sets, so a new
        /// object and an initialized one agree on them.
        /// </summary>
        private E_CSV_DELIMITERS m_delimiterType = E_CSV_DELIMITERS.COMMA;

        // [Notify] SeparatorType

        /// <summary>
        /// 小数点記号
        /// </summary>
        public E_CSV_DECIMAL_SEPARATOR SeparatorType
        {
            get
            {
                return m_separatorType;
            }
            set
            {
                SetProperty(ref m_separatorType, value);
            }
        }
        private E_CSV_DECIMAL_SEPARATOR m_separatorType = E_CSV_DECIMAL_SEPARATOR.PERIOD;

        // [Notify] FirstColumnHeaderItem

        /// <summary>
        /// 見出し行(データ開始行の1行上)の1列目の文字列(空:確認しない)
        /// </summary>
        public string FirstColumnHeaderItem
        {
            get
            {
                return m_firstColumnHeaderItem;
            }
            set
            {
                SetProperty(ref m_firstColumnHeaderItem, value);
            }
        }
        private string m_firstColumnHeaderItem = "";

        // [Notify] ReverseSignIm

        /// <summary>
        /// 虚部の符号を反転する
        /// </summary>
        public bool ReverseSignIm
        {
            get
            {
                return m_reverseSignIm;
            }
            set
            {
                SetProperty(ref m_reverseSignIm, value);
            }
        }
        private bool m_reverseSignIm;

        // [Notify] IsDefault

        /// <summary>
        /// 既定のプリセット(原本フォーマットとして読み込みに使う)
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return m_isDefault;
            }
            set
            {
                SetProperty(ref m_isDefault, value);
            }
        }
        private bool m_isDefault;

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            this.PresetName = "";
            // The four calls differ only in their first argument: 1, 1, 2 and 3 for row start,
            // frequency, real part and imaginary part. Every other argument is the same, including
            // the shared ROW_COLUMN_MAX.
            this.RowStart.Initialize(1, 1, ROW_COLUMN_MAX, 1, "0");
            this.ColumnFrequency.Initialize(1, 1, ROW_COLUMN_MAX, 1, "0");
            this.ColumnRe.Initialize(2, 1, ROW_COLUMN_MAX, 1, "0");
            this.ColumnIm.Initialize(3, 1, ROW_COLUMN_MAX, 1, "0");
            // Zero selects the "none" case for status, comment row and comment column. MaxColumn
            // is reset to 0 as well.
            this.ColumnStatus = 0;
            this.CommentRow = 0;
            this.CommentColumn = 0;
            this.MaxColumn = 0;
            this.DelimiterType = E_CSV_DELIMITERS.COMMA;
            this.SeparatorType = E_CSV_DECIMAL_SEPARATOR.PERIOD;
            this.FirstColumnHeaderItem = "";
            this.ReverseSignIm = false;
            this.IsDefault = false;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataMeasCsvFormatSettings src)
        {
            this.PresetName = src.PresetName;
            // Copied into the existing DataExpansionInt objects rather than taking src's, so the
            // two settings keep separate position objects. A null part in src throws here.
            this.RowStart.Copy(src.RowStart);
            this.ColumnFrequency.Copy(src.ColumnFrequency);
            this.ColumnRe.Copy(src.ColumnRe);
            this.ColumnIm.Copy(src.ColumnIm);
            this.ColumnStatus = src.ColumnStatus;
            this.CommentRow = src.CommentRow;
            this.CommentColumn = src.CommentColumn;
            this.MaxColumn = src.MaxColumn;
            this.DelimiterType = src.DelimiterType;
            this.SeparatorType = src.SeparatorType;
            this.FirstColumnHeaderItem = src.FirstColumnHeaderItem;
            this.ReverseSignIm = src.ReverseSignIm;
            // IsDefault is carried over too. A copy placed next to its source therefore leaves two
            // presets marked as default unless the caller clears one.
            this.IsDefault = src.IsDefault;
        }
    }
}

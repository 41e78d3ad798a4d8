namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 保存条件
    /// </summary>
    public class DataSaveIn : DataCommon<DataSaveIn>
    {
        // [Notify] Comment

        /// <summary>
        /// コメント(測定CSVのヘッダ "Comment" 行に書く)
        /// </summary>
        public string Comment
        {
            get
            {
                return m_comment;
            }
            set
            {
                SetProperty(ref m_comment, value);
            }
        }
        private string m_comment = "";

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            this.Comment = "";
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataSaveIn src)
        {
            this.Comment = src.Comment;
        }
    }
}

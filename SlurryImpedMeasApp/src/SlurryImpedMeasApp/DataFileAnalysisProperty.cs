/*
 * Represents one row of the analysis file list, with its path, check and enable state, status,
 * timestamp, settings, results and comment. The property setters raise change notifications for
 * bindings. Status, IsErr and StatusTooltipMessage are all derived from StatusCode, so its setter
 * notifies all four. Setting Path recalculates Text from the file name. Initialize and Copy reset
 * or copy every field, including the nested Settings and Results objects.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Xml.Serialization;
using System.IO;

namespace SlurryImpedMeasApp
{
    public class DataFileAnalysisProperty : DataCommon<DataFileAnalysisProperty>
    {
        //ステータス 解析成功
        private const string SUCCESS_STATUS_FROM_ANLS_ENGINE = "Analyzed";
        /// <summary>
        /// StatusCode is appended to this prefix to form a tooltip resource key. For example, a
        /// code X looks up the prefix followed by X.
        /// </summary>
        private const string RESOURCE_KEY_STATUS_TOOLTIP_COMMON = "AnalysisPage.columnStatusTooltip.";

        private uint m_id = 0;
        public uint Id
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
                NotifyPropertyChanged(nameof(Id));
            }
        }

        //行単位でのチェックボックス接続可不可
        private bool m_isRowEnabled = true;
        /// <summary>
        /// XmlIgnore keeps the row-enable state, the check state and the graph flag out of the
        /// serialized data.
        /// </summary>
        [XmlIgnore]
        public bool IsRowEnabled
        {
            get
            {
                return m_isRowEnabled;
            }
            set
            {
                m_isRowEnabled = value;

                // m_isRowEnabled is already false when the IsChecked notification fires. A
                // listener that recalculates from that notification therefore already sees the row
                // as disabled.
                if (value == false)
                {
                    if (IsChecked == true)
                    {
                        IsChecked = false;
                    }
                }

                NotifyPropertyChanged(nameof(IsRowEnabled));
            }
        }

        //チェックボックス
        private bool? m_isChecked = false;
        [XmlIgnore]
        public bool? IsChecked
        {
            get
            {
                return m_isChecked;
            }
            set
            {
                // A notification is raised only on an actual change among true, false and null.
                if (m_isChecked != value)
                {
                    m_isChecked = value;
                    NotifyPropertyChanged(nameof(IsChecked));
                }
            }
        }

        //ファイルパス
        private string m_path = "";
        public string Path
        {
            get
            {
                return m_path;
            }
            set
            {
                m_path = value;
                NotifyPropertyChanged(nameof(Path));

                // An empty or null path leaves Text unchanged, which is why Initialize clears Text
                // separately.
                if (!string.IsNullOrEmpty(value))
                {
                    UpdatePath();
                }
            }
        }

        //ファイル名
        private string m_text = "";
        public string Text
        {
            get
            {
                return m_text;
            }
            set
            {
                m_text = value;
                NotifyPropertyChanged(nameof(Text));
            }
        }

        //解析時に使用するかどうか
        const bool DEFAULT_IS_DISP_ANLS = true;
        private bool m_isDispAnls = DEFAULT_IS_DISP_ANLS;
        public bool IsDispAnls
        {
            get
            {
                return m_isDispAnls;
            }
            set
            {
                m_isDispAnls = value;
                NotifyPropertyChanged(nameof(IsDispAnls));
            }
        }

        //ステータス
        public string Status
        {
            // Only the success code is replaced by a localized resource string; any other code is
            // shown as is, and null when no status has been set.
            get
            {
                //リソースから取得
                if (SUCCESS_STATUS_FROM_ANLS_ENGINE == StatusCode)
                {
                    return CGFunc.GetResourceDictionaryString("AnalysisPage.columnStatus.Content");
                }

                return StatusCode;
            }
        }

        public string StatusCode
        {
            get
            {
                return m_statusCode;
            }
            set
            {
                // Status, IsErr and StatusTooltipMessage have no setters of their own, so they are
                // notified here.
                m_statusCode = value;
                NotifyPropertyChanged(nameof(StatusCode));
                NotifyPropertyChanged(nameof(Status));
                NotifyPropertyChanged(nameof(IsErr));
                NotifyPropertyChanged(nameof(StatusTooltipMessage));
            }
        }
        /// <summary>
        /// This field has no initializer, so it is null on a new row, and IsErr reads true until a
        /// status is assigned.
        /// </summary>
        private string m_statusCode;

        public string StatusTooltipMessage
        {
            get
            {
                // On success the tooltip text is the same resource string that Status shows.
                string ret;

                if (SUCCESS_STATUS_FROM_ANLS_ENGINE == StatusCode)
                {
                    return CGFunc.GetResourceDictionaryString("AnalysisPage.columnStatus.Content");
                }

                //解析エラー時はステータスに応じてメッセージをリソースから取得
                string messageOther = CGFunc.GetResourceDictionaryString(RESOURCE_KEY_STATUS_TOOLTIP_COMMON + "EOTHER");
                try
                {
                    // A null StatusCode makes the key just the prefix.
                    string resourceKey = RESOURCE_KEY_STATUS_TOOLTIP_COMMON + StatusCode;
                    ret = CGFunc.GetResourceDictionaryString(resourceKey);
                    //リソースから取得できなかった場合はデフォルトのメッセージにする※リソースキーが見つからずnullが返る場合がある
                    if (string.IsNullOrEmpty(ret))
                    {
                        // The fallback is the message stored under the prefix plus EOTHER. It is
                        // used both when the lookup returns null or empty and when the lookup
                        // throws.
                        ret = messageOther;
                    }
                }
                catch (Exception)
                {
                    ret = messageOther;
                }

                return ret;
            }
        }

        //解析エラーのフラグ
        public bool IsErr
        {
            get
            {
                // Every value other than the success code counts as an error, including null and
                // the empty string that Initialize sets.
                bool ret = false;
                //解析成功時以外はエラー扱い
                if (SUCCESS_STATUS_FROM_ANLS_ENGINE != StatusCode)
                {
                    ret = true;
                }

                return ret;
            }
        }

        //ファイル最終更新時刻
        private DateTime m_date = DateTime.MinValue;
        public DateTime Date
        {
            get
            {
                return m_date;
            }
            set
            {
                m_date = value;
                NotifyPropertyChanged(nameof(Date));
            }
        }

        public string DateStr
        {
            get
            {
                // DateStr and TimeStr are read-only views of m_date, so they are formatted from it
                // on every read.
                return m_date.ToString("yyyy-MM-dd");
            }
        }
        public string TimeStr
        {
            get
            {
                return m_date.ToString("HH:mm:ss");
            }
        }
        public string DateTimeStr
        {
            get
            {
                // TimeStr uses a 24-hour clock; TimeStrMs adds milliseconds.
                return DateStr + " " + TimeStr;
            }
        }
        public string TimeStrMs
        {
            get
            {
                return m_date.ToString("HH:mm:ss.fff");
            }
        }

        //解析条件
        private DataAnlsSettings m_settings = new DataAnlsSettings();
        /// <summary>
        /// Assigning replaces the object. Initialize and Copy instead change the existing Settings
        /// object in place.
        /// </summary>
        public DataAnlsSettings Settings
        {
            get
            {
                return m_settings;
            }
            set
            {
                m_settings = value;
                NotifyPropertyChanged(nameof(Settings));
            }
        }

        //解析結果
        private DataAnlsResult m_results = new DataAnlsResult();
        public DataAnlsResult Results
        {
            get
            {
                return m_results;
            }
            set
            {
                m_results = value;
                NotifyPropertyChanged(nameof(Results));
            }
        }

        //ファイルのコメント
        private string m_comment = "";
        public string Comment
        {
            get
            {
                return m_comment;
            }
            set
            {
                m_comment = value;
                NotifyPropertyChanged(nameof(Comment));
            }
        }

        //プロットの表示
        private bool m_isDispGraph = false;
        [XmlIgnore]
        public bool IsDispGraph
        {
            get
            {
                return m_isDispGraph;
            }
            set
            {
                m_isDispGraph = value;
                NotifyPropertyChanged(nameof(IsDispGraph));
            }
        }


        //データ初期化
        public override void Initialize()
        {
            //設定状態
            Id = 0;
            // Enabling the row does not check it; IsChecked is reset on the next line.
            IsRowEnabled = true;
            IsChecked = false;
            Path = string.Empty;
            Text = string.Empty;
            IsDispAnls = DEFAULT_IS_DISP_ANLS;
            // An empty status makes IsErr true after a reset.
            StatusCode = string.Empty;
            Date = DateTime.MinValue;

            //解析条件
            Settings.Initialize();

            //解析結果
            Results.Initialize();

            //備考
            Comment = string.Empty;
            IsDispGraph = false;
        }

        //データコピー
        public override void Copy(DataFileAnalysisProperty src)
        {
            //設定状態
            Id = src.Id;
            IsRowEnabled = src.IsRowEnabled;
            IsChecked = src.IsChecked;
            // Setting Path sets Text to the file name, and then Text = src.Text overwrites it with
            // the source's text.
            Path = src.Path;
            Text = src.Text;
            IsDispAnls = src.IsDispAnls;
            StatusCode = src.StatusCode;
            Date = src.Date;

            //解析条件
            Settings.Copy(src.Settings);

            //解析結果
            Results.Copy(src.Results);

            //備考
            Comment = src.Comment;
            IsDispGraph = src.IsDispGraph;
        }

        

        /// <summary>
        /// ファイルパスを更新しファイル名を再計算
        /// </summary>
        private void UpdatePath()
        {
            // Only the last path segment is kept. For example, a Path of dir\run1.csv gives a Text
            // of run1.csv.
            Text = System.IO.Path.GetFileName(Path);
        }

    }
}

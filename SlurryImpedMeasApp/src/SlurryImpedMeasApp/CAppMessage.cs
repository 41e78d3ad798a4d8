/*
 * Loads a table of message IDs and their texts from a comma-separated file and answers lookups
 * from it. The constructor only stores the path, so GetMessage finds nothing until Load has run.
 * Load empties and refills the table on each call, and it logs any read failure and returns false
 * instead of throwing. A lookup of an unknown or null ID logs a warning and returns an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// メッセージIDからメッセージ文言を取得する
    /// メッセージファイル: UTF-8, 1行目はヘッダ, 各行は "ID,メッセージ" (文言中の \n は改行)
    /// </summary>
    public class CAppMessage
    {
        /// <summary>
        /// メッセージファイル名 (実行ファイルと同じフォルダ)
        /// </summary>
        public const string MESSAGE_FILE_NAME = "AppMessage.csv";

        /// <summary>
        /// Keyed by the trimmed ID; when the same ID appears on more than one line, the last line
        /// wins.
        /// </summary>
        private readonly Dictionary<string, string> m_messages = new Dictionary<string, string>();

        private readonly CLocalLogWrapper m_wlog;

        /// <summary>
        /// メッセージファイルのパス
        /// </summary>
        public string FilePath { get; }

        public CAppMessage(string filePath)
        {
            FilePath = filePath;
            m_wlog = new CLocalLogWrapper(GetType().Name, E_LOG_ID.APP);
        }

        /// <summary>
        /// メッセージファイルを読み込む
        /// </summary>
        /// <returns>true:成功</returns>
        public bool Load()
        {
            try
            {
                // Cleared before reading, so a reload keeps no stale entries, and a failed read
                // leaves the table empty.
                m_messages.Clear();
                string[] lines = File.ReadAllLines(FilePath, Encoding.UTF8);
                // 1行目はヘッダ
                for (int i = 1; i < lines.Length; i++)
                {
                    int sep = lines[i].IndexOf(',');
                    // A result of -1 (no comma) or 0 (empty ID, as in ",text") skips the line.
                    if (sep <= 0)
                    {
                        continue;
                    }
                    string id = lines[i].Substring(0, sep).Trim();
                    // Only the first comma splits, so later commas stay in the message; the two
                    // characters backslash and n become a real line break.
                    string text = lines[i].Substring(sep + 1).Trim().Replace("\\n", Environment.NewLine);
                    m_messages[id] = text;
                }
                return true;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                return false;
            }
        }

        /// <summary>
        /// メッセージを取得する
        /// </summary>
        /// <param name="code">メッセージID (例: "ERR011-014")</param>
        /// <returns>メッセージ (見つからない場合は空文字)</returns>
        public string GetMessage(string code)
        {
            // A null code never reaches TryGetValue, which throws on a null key.
            if (code != null && m_messages.TryGetValue(code, out string text))
            {
                return text;
            }
            m_wlog.LogWrn("Message not found. (" + code + ")");
            return "";
        }
    }
}

/*
 * Loads numbered messages from a comma-separated UTF-8 file and looks them up by ID. Init reads
 * the file through ReadMessage, which fills the shared message list and reports failure as false.
 * The lookup methods then scan that list in order and return the first entry whose ID matches, or
 * null when none does. Lookups before a successful Init find nothing, because the list starts
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

namespace GALRALIX.Helper
{
    public class CMessage
    { 
        private List<CMessageStruct> m_messageList;
        private string m_filePath;

        public CMessage(string filePath)
        {
            m_messageList = new List<CMessageStruct>();
            m_filePath = filePath;
        }

        public string FilePath
        {
            get { return m_filePath; }
        }

        /// <summary>
        /// ファイルからメッセージ情報を読み込む
        /// </summary>
        private List<CMessageStruct> ReadMessage()
        {
            List<string[]> tmpList = new List<string[]>();
            try
            {
                // A missing file yields null without reading anything, so Init returns false.
                if (!System.IO.File.Exists(FilePath))
                {
                    return null;
                }

                using (StreamReader sr = new StreamReader(FilePath, Encoding.GetEncoding("UTF-8")))
                {
                    while (!sr.EndOfStream)
                    {
                        String line = sr.ReadLine();
                        // Every comma ends a column, whether or not it is inside quotes, so
                        // message text cannot contain one.
                        String[] values = line.Split(',');
                        // \nを改行に変換し、前後の"を取り除く
                        for (int i = 0; i < values.Length; i++)
                        {
                            // For example, the column "Line1\nLine2" becomes Line1 and Line2 on
                            // two lines. A quote is removed only when it is the very first or last
                            // character, before spaces are trimmed.
                            values[i] = values[i].Replace("\\n", Environment.NewLine);
                            // 先頭の\"を""に変換する
                            values[i] = Regex.Replace(values[i], "^\"", "");
                            // 最後の\"を""に変換する
                            values[i] = Regex.Replace(values[i], "\"$", "");
                            // 前後の空白を削除
                            values[i] = values[i].Trim();
                        }
                        tmpList.Add(values);
                    }
                    // Column 0 holds the ID, column 2 the message and column 3 the description;
                    // column 1 is not read.
                    const int ID_IDX = 0;
                    const int MESSAGE_IDX = 2;
                    const int DESCRIPTION_IDX = 3;

                    //ヘッダをスキップするためにインデックスは1スタートとしている
                    for (int i = 1; i < tmpList.Count; i++)
                    {
                        CMessageStruct ms = new CMessageStruct();
                        // A row with a non-numeric ID or fewer than four columns throws, and the
                        // catch below turns that into null, so Init fails. Rows already added stay
                        // in the list.
                        ms.ID = Convert.ToInt32(tmpList[i][ID_IDX]);
                        ms.Message = tmpList[i][MESSAGE_IDX];
                        ms.Description = tmpList[i][DESCRIPTION_IDX];
                        m_messageList.Add(ms);
                    }
                }
            }
            catch
            {
                return null;
            }

            return m_messageList;
        }

        /// <summary>
        /// メッセージ情報の初期化
        /// </summary>
        public bool Init()
        {
            // Init returns false both for a missing file and for a read or parse error.
            if (ReadMessage() == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// メッセージを取得する
        /// </summary>
        public string GetMessage(int id)
        {
            // Duplicate IDs are allowed in the list, and the first one in file order wins.
            List<CMessageStruct> messageList = m_messageList;
            string ret = null;
            int index = 0;

            try
            {
                while (index < messageList.Count())
                {
                    if (messageList[index].ID == id)
                    {
                        ret = messageList[index].Message;
                        break;
                    }
                    ++index;
                }
            }
            catch
            {
                return null;
            }
            return ret;
        }

        /// <summary>
        /// 詳細情報を取得する
        /// </summary>
        public string GetDescription(int id)
        {
            List<CMessageStruct> messageList = m_messageList;
            int index = 0;

            try
            {
                while (index < messageList.Count())
                {
                    if (messageList[index].ID == id)
                    {
                        break;
                    }
                    ++index;
                }
            }
            catch
            {
                return null;
            }
            // The loop leaves index equal to the count when no ID matched, and that case is mapped
            // to null here.
            if (index >= messageList.Count)
            {
                return null;
            }
            return messageList[index].Description;
        }

        /// <summary>
        /// 指定したIDのメッセージ構造体を取得する
        /// </summary>
        public CMessageStruct GetMessageStruct(int id)
        {
            List<CMessageStruct> messageList = m_messageList;
            int index = 0;
            // The entry itself is returned, not a copy, so changes to it are seen by later
            // lookups.
            CMessageStruct ret = null;

            try
            {
                while (index < messageList.Count())
                {
                    if (messageList[index].ID == id)
                    {
                        ret = messageList[index];
                        break;
                    }
                    ++index;
                }
            }
            catch
            {
                return null;
            }
            return ret;
        }

        public enum KIND
        {
            NON,
            ERORR,
            MAX
        }

        /// <summary>
        /// メッセージ構造体
        /// </summary>
        public class CMessageStruct
        {
            private int m_id;
            private string m_message;
            private string m_description;

            /// <summary>
            /// An entry starts with ID 0 and empty strings, not nulls.
            /// </summary>
            public CMessageStruct()
            {
                m_id = 0;
                m_message = "";
                m_description = "";
            }

            /// <summary>
            /// メッセージ番号
            /// </summary>
            public int ID
            {
                set { m_id = value; }
                get { return m_id; }
            }

            /// <summary>
            /// メッセージ
            /// </summary>
            public string Message
            {
                set { m_message = value; }
                get { return m_message; }
            }

            /// <summary>
            /// 詳細情報
            /// </summary>
            public string Description
            {
                set { m_description = value; }
                get { return m_description; }
            }
        }
    }
}

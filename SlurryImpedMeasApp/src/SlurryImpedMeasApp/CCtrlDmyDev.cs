/*
 * Serves a dummy device with scripted errors, looked up by key from a comma-separated "err.txt" in
 * the folder passed to the constructor. Each line pairs a key with the name of a T value. GetErr
 * can reload the file on each call, so the file can be edited while the program runs, and any
 * failure falls back to default(T). MeasureNone only inspects the table as it stands and never
 * reloads it.
 */
using GALRALIX.Helper;
using System;
using System.Collections.Generic;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 制御Dummyデバイスクラス
    /// </summary>
    class CCtrlDmyDev<T> where T : struct
    {
        /// <summary>
        /// エラーCSVファイル
        /// </summary>
        const string ERR_FILE = "err.txt";

        /// <summary>
        /// Folder that ERR_FILE is looked up in; set once by the constructor.
        /// </summary>
        private string m_errFolder = "";

        /// <summary>
        /// エラーテーブル 初期設定時のみ使う
        /// key : Func名
        /// EnumErr : エラー
        /// </summary>
        public Dictionary<string, T> ErrTbl = new Dictionary<string, T>();

        public CCtrlDmyDev(string errFolder)
        {
            m_errFolder = errFolder;
        }

        /// <summary>
        /// ロード
        /// </summary>
        private void Load()
        {
            // If the file is missing, the table keeps whatever it held before, including entries
            // set directly through ErrTbl.
            string errFilePath = System.IO.Path.Combine(m_errFolder, ERR_FILE);
            if (!System.IO.File.Exists(errFilePath)) { return; }

            // Cleared only once the file is known to exist, so keys removed from the file
            // disappear from the table.
            ErrTbl.Clear();
            using (var csv = new CCsv(errFilePath, "r"))
            {
                while (true)
                {
                    string[] items = csv.ReadLine();
                    if (items == null) { return; }
                    // A line with fewer than two fields ends the whole read, so no lines after it
                    // are loaded.
                    if (items.Length < 2) { return; }

                    T err;
                    // A duplicate key overwrites the earlier value, so the last line for a key
                    // wins.
                    if (System.Enum.TryParse(items[1], out err))
                    {
                        if (ErrTbl.ContainsKey(items[0]))
                        {
                            ErrTbl[items[0]] = err;
                        }
                        else
                        {
                            ErrTbl.Add(items[0], err);
                        }

                    }
                    else
                    {
                        if (ErrTbl.ContainsKey(items[0]))
                        {
                            // A value that does not parse as T is stored as default(T) rather than
                            // skipped.
                            ErrTbl[items[0]] = default(T);
                        }
                        else
                        {
                            ErrTbl.Add(items[0], default(T));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// エラー情報の取得
        /// </summary>
        /// <returns></returns>
        public T GetErr(string func, bool isLoad = true)
        {
            try
            {
                // With isLoad false, only the current ErrTbl contents are used.
                if (isLoad) { Load(); }
                // A missing key throws and is caught below, giving default(T), the same result as
                // an unparsable entry.
                return ErrTbl[func];
            }
            catch (Exception) { return default(T); }
        }

        /// <summary>
        /// 測定無のチェック
        /// </summary>
        /// <returns></returns>
        public bool MeasureNone()
        {
            try
            {
                if (ErrTbl.ContainsKey("Measure"))
                {
                    var err = ErrTbl["Measure"];
                    // True only when a "Measure" entry exists and holds default(T); a missing
                    // entry gives false.
                    if (err.Equals(default(T))) { return true; }
                }
                return false;
            }
            catch (Exception) { return false; }
        }
    }
}

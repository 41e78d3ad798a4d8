/*
 * Base for the settings and data classes: the constructor creates a log wrapper named after the
 * concrete type and then calls the abstract Initialize to set defaults. ReadXml deserializes a
 * separate T and copies it into this instance with Copy, while WriteXml serializes this instance;
 * both log and return false on failure instead of throwing.
 */
using System;
using System.IO;
using GALRALIX.Helper;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 設定・データクラスの基底
    /// (変更通知、初期化、コピー、XMLファイルの読み書き)
    /// </summary>
    /// <typeparam name="T">派生クラス自身</typeparam>
    public abstract class DataCommon<T> : CNotificationObject, IDataCommon where T : DataCommon<T>
    {
        /// <summary>
        /// ローカルログ
        /// </summary>
        protected CLocalLogWrapper m_wlog;

        /// <summary>
        /// コンストラクタ
        /// 派生クラスのフィールド初期化子は先に実行されるので、Initialize() から参照できる
        /// </summary>
        protected DataCommon()
        {
            m_wlog = new CLocalLogWrapper(GetType().Name, E_LOG_ID.APP);
            // A virtual call from a base constructor: the derived constructor body has not run
            // yet, so Initialize must rely only on field initializers.
            Initialize();
        }

        /// <summary>
        /// 初期化(既定値の設定)
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">コピー元</param>
        public abstract void Copy(T src);

        /// <summary>
        /// XMLファイルを読み込み、自身にコピーする
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>true:成功</returns>
        public virtual bool ReadXml(string path)
        {
            try
            {
                // On a failed read this instance keeps its previous values, because Copy is
                // reached only after a successful read.
                if (!CRwXml.ReadObjectData(out T data, path))
                {
                    m_wlog.LogWrn("Read xml failed. (" + path + ")");
                    return false;
                }
                Copy(data);
                return true;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                return false;
            }
        }

        /// <summary>
        /// 自身をXMLファイルに書き込む(フォルダがなければ作成する)
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>true:成功</returns>
        public virtual bool WriteXml(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    return false;
                }
                string dir = Path.GetDirectoryName(path);
                // A bare file name has no directory part, so nothing is created and the file is
                // written relative to the current directory.
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                if (!CRwXml.WriteObjectData((T)this, path))
                {
                    m_wlog.LogErr("Write xml failed. (" + path + ")");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                return false;
            }
        }
    }
}

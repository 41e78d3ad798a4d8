/*
 * Saves an object of any XmlSerializer-compatible type to an XML file and loads it back, both as
 * UTF-8 without a byte order mark; each method returns false on failure and prints the exception
 * to the console instead of throwing.
 */
using System.Xml.Serialization;
using System.Windows.Markup;
using System.Xaml;
using System;

namespace GALRALIX.Helper {
    public class CRwXml {
        /// <summary>
        ///     XMLファイルを指定のオブジェクトに読み込む
        /// </summary>
        /// <param name="nobj"></param>
        /// <param name="nstrPath"></param>
        /// <returns></returns>
        public static bool ReadObjectData<T>(out T nobj, string nstrPath) where T : class
        {
            // nobj is null on every false return.
            nobj = null;
            if (nstrPath == null) {
                return false;
            }
            try {
                using (System.IO.StreamReader sr = new System.IO.StreamReader(nstrPath, new System.Text.UTF8Encoding(false))) {
                    // A new XmlSerializer for T is built on each call; read errors and XML that
                    // does not fit T both end in the catch.
                    nobj = (T)new XmlSerializer(typeof(T)).Deserialize(sr);
                }
            } catch (Exception e) {
                System.Console.WriteLine("CRwXml.ReadObjectData:" + e.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        ///     指定のオブジェクトをXMLファイルに保存する
        /// </summary>
        /// <param name="nobj"></param>
        /// <param name="nstrPath"></param>
        /// <returns></returns>
        public static bool WriteObjectData<T>(T nobj, string nstrPath)
        {
            if (nobj == null || nstrPath == null) {
                return false;
            }

            try {
                // Passing false truncates any existing file rather than appending to it.
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(nstrPath, false, new System.Text.UTF8Encoding(false))) {
                    new XmlSerializer(typeof(T)).Serialize(sw, nobj);
                }
            } catch (Exception e) {
                System.Console.WriteLine("CRwXml.WriteObjectData:" + e.ToString());
                return false;
            }
            return true;
        }
    }
}

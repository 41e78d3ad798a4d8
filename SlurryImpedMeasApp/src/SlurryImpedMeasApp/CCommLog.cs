/*
 * Writes a communication log to one file per instance. SetLogPath fixes the file name once, with
 * the creation time in it. Each WriteDump or WriteText call then reopens that file in append mode,
 * writes one comma-separated line and closes it again. Every line starts with a millisecond
 * timestamp and the managed thread id. Dump lines add a direction marker and the data mapped
 * character by character, or byte by byte, through CTools.ASCII_CODE. Until SetLogPath succeeds
 * the path is null, and every write returns without doing anything.
 */
using DS.Tools;
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace SlurryImpedMeasApp
{
    class CCommLog
    {
        /// <summary>
        /// SEND is written as "&gt;&gt;&gt;"; any other value, RECV included, is written as
        /// "&lt;&lt;&lt;".
        /// </summary>
        public enum E_COMM_DIR
        {
            SEND = 0,
            RECV
        }

        private string m_filepath;
        public string Filepath { get { return m_filepath; } }

        private Encoding m_encode = Encoding.UTF8;

        public CCommLog() { }
        public CCommLog( string dirpath, string fileprefix )
        {
            SetLogPath( dirpath, fileprefix );
        }
        public bool SetLogPath( string dirpath, string fileprefix )
        {
            try {
                if ( String.IsNullOrEmpty( fileprefix ) || !CTools.IsValidFileNameChars( fileprefix ) ) {
                    // デフォルトのファイル名
                    fileprefix = "CommLog";
                }
                // The name has second resolution: prefix "Port" gives "Port_", the 14-digit local
                // time and ".log". Two instances set up in the same second with the same prefix
                // therefore append to one shared file.
                string strFileName = fileprefix + DateTime.Now.ToString( "_yyyyMMddHHmmss" ) + ".log";

                // Invalid directory characters switch to a CommLog folder beside the executable;
                // if CGDefine.AppBinDirectory is empty this becomes the relative path CommLog.
                if ( !CTools.IsValidPathChars( dirpath ) ) {
                    // デフォルトのディレクトリパス
                    dirpath = Path.Combine( CGDefine.AppBinDirectory, "CommLog" );
                }
                if ( !Directory.Exists( dirpath ) ) {
                    Directory.CreateDirectory( dirpath );
                }

                m_filepath = Path.Combine( dirpath, strFileName );
            } catch ( Exception ex ) {
                // Any failure, such as CreateDirectory being refused, clears the path so later
                // writes are no-ops, and the method reports false.
                m_filepath = null;
                System.Console.WriteLine( ex.Message );
                return false;
            }
            return true;
        }
        public void WriteDump( E_COMM_DIR enDir, string strData )
        {
            if ( m_filepath == null ) {
                return;
            }
            if ( strData == null ) {
                strData = "(null)";
            }
            // The try covers only formatting and writing; an exception from opening the file, e.g.
            // another process holding it, reaches the caller.
            using ( StreamWriter sw = new StreamWriter( m_filepath, true, m_encode ) ) {
                try {
                    StringBuilder sb = new StringBuilder();
                    for ( int i = 0; i < strData.Length; i++ ) {
                        // The byte cast keeps only the low 8 bits of each char, so the index is
                        // always 0 to 255 and a character above U+00FF is looked up by its low
                        // byte.
                        sb.Append( CTools.ASCII_CODE[(byte)strData[i]] );
                    }
                    sw.WriteLine( "{0},{1},{2},{3}"
                        , DateTime.Now.ToString( "yyyy/MM/dd HH:mm:ss.fff" )
                        , Thread.CurrentThread.ManagedThreadId
                        , enDir == E_COMM_DIR.SEND ? ">>>" : "<<<"
                        , sb.ToString()
                    );
                } catch ( Exception ex ) {
                    sw.WriteLine( ex.Message );
                }
            }
        }
        public void WriteDump( E_COMM_DIR enDir, byte[] byData )
        {

            if ( m_filepath == null ) {
                return;
            }
            string strData = "";
            using ( StreamWriter sw = new StreamWriter( m_filepath, true, m_encode ) ) {
                try {
                    if ( byData != null ) {
                        StringBuilder sb = new StringBuilder();
                        foreach ( byte b in byData ) {
                            sb.Append( CTools.ASCII_CODE[b] );
                        }
                        strData = sb.ToString();
                    } else {
                        strData = "(null)";
                    }
                    sw.WriteLine( "{0},{1},{2},{3}"
                        , DateTime.Now.ToString( "yyyy/MM/dd HH:mm:ss.fff" )
                        , Thread.CurrentThread.ManagedThreadId
                        , enDir == E_COMM_DIR.SEND ? ">>>" : "<<<"
                        , strData
                    );
                } catch ( Exception ex ) {
                    sw.WriteLine( ex.Message );
                }
            }
        }
        public void WriteText( string strText )
        {
            if ( m_filepath == null ) {
                return;
            }
            using ( StreamWriter sw = new StreamWriter( m_filepath, true, m_encode ) ) {
                try {
                    // Text lines carry no direction field, so they have three fields where dump
                    // lines have four; a null text leaves the last field empty.
                    sw.WriteLine( "{0},{1},{2}"
                        , DateTime.Now.ToString( "yyyy/MM/dd HH:mm:ss.fff" )
                        , Thread.CurrentThread.ManagedThreadId
                        , strText
                    );
                } catch ( Exception ex ) {
                    sw.WriteLine( ex.Message );
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GALRALIX.Helper
{
    /// <summary>
    /// Reads and writes a CSV file. The mode is "r" (read), "w" (write, the file is replaced) or
    /// "a" (append, the file is created if missing). Files are written as UTF-8 with a byte order
    /// mark; reading also accepts other byte order marks.
    /// Writing puts the fields as given between delimiters, so callers quote the fields that need
    /// it. Reading splits at the delimiter outside double quotes, removes the quotes of a quoted
    /// field ("" inside one stands for "), and trims the spaces around each field. An empty line
    /// is a row with one empty field.
    /// </summary>
    public class CCsv : IDisposable
    {
        private const char QUOTE = '"';

        private StreamReader m_reader;
        private StreamWriter m_writer;

        /// <summary>
        /// Field delimiter, a comma unless a derived class sets another.
        /// </summary>
        protected char Delimiter { get; set; } = ',';

        /// <summary>
        /// The exception of the last failed call (set by derived classes that catch it).
        /// </summary>
        public Exception LastException { get; protected set; }

        public CCsv(string filePath, string mode = "r")
        {
            switch (mode)
            {
                case "r":
                    m_reader = new StreamReader(filePath, Encoding.UTF8, true);
                    break;
                case "w":
                    m_writer = new StreamWriter(filePath, false, Encoding.UTF8);
                    break;
                case "a":
                    // StreamWriter writes the byte order mark only at the start of an empty file.
                    m_writer = new StreamWriter(filePath, true, Encoding.UTF8);
                    break;
                default:
                    throw new ArgumentException("Unknown csv open mode. (" + mode + ")", "mode");
            }
        }

        /// <summary>
        /// Reads all remaining rows.
        /// </summary>
        public virtual String[][] Read()
        {
            var rows = new List<String[]>();
            String[] row;
            while ((row = ReadRecord()) != null)
            {
                rows.Add(row);
            }
            return rows.ToArray();
        }

        /// <summary>
        /// Reads one row; null at the end of the file.
        /// </summary>
        public virtual String[] ReadLine()
        {
            return ReadRecord();
        }

        public virtual Boolean Write(String[][] allFields)
        {
            foreach (String[] lineFields in allFields)
            {
                if (!WriteLine(lineFields))
                {
                    return false;
                }
            }
            return true;
        }

        public virtual Boolean WriteLine(String[] lineFields)
        {
            if (m_writer == null)
            {
                throw new InvalidOperationException("Csv file is not opened for writing.");
            }
            m_writer.WriteLine(string.Join(Delimiter.ToString(), lineFields));
            return true;
        }

        public void Dispose()
        {
            m_reader?.Dispose();
            m_reader = null;
            m_writer?.Dispose();
            m_writer = null;
        }

        private String[] ReadRecord()
        {
            if (m_reader == null)
            {
                throw new InvalidOperationException("Csv file is not opened for reading.");
            }

            string line = m_reader.ReadLine();
            if (line == null)
            {
                return null;
            }

            var fields = new List<String>();
            var field = new StringBuilder();
            bool inQuote = false;
            bool wasQuoted = false;
            int i = 0;
            while (true)
            {
                if (i >= line.Length)
                {
                    if (inQuote)
                    {
                        // A quoted field goes on over the line break.
                        string next = m_reader.ReadLine();
                        if (next != null)
                        {
                            field.Append(Environment.NewLine);
                            line = next;
                            i = 0;
                            continue;
                        }
                    }
                    fields.Add(wasQuoted ? field.ToString() : field.ToString().Trim());
                    return fields.ToArray();
                }

                char c = line[i++];
                if (inQuote)
                {
                    if (c != QUOTE)
                    {
                        field.Append(c);
                    }
                    else if (i < line.Length && line[i] == QUOTE)
                    {
                        field.Append(QUOTE);
                        i++;
                    }
                    else
                    {
                        inQuote = false;
                    }
                }
                else if (c == Delimiter)
                {
                    fields.Add(wasQuoted ? field.ToString() : field.ToString().Trim());
                    field.Clear();
                    wasQuoted = false;
                }
                else if (c == QUOTE && !wasQuoted && field.ToString().Trim().Length == 0)
                {
                    field.Clear();
                    inQuote = true;
                    wasQuoted = true;
                }
                else if (!(wasQuoted && char.IsWhiteSpace(c)))
                {
                    // Text after a closing quote is kept, spaces there are not.
                    field.Append(c);
                }
            }
        }
    }
}

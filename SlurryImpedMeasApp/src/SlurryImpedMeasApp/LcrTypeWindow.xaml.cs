/*
 * Edits the LCR type definitions on deep copies, so App.LcrTypeInfos stays untouched until Save.
 * Save copies each edited item back onto the App entry at the same index and writes it to its own
 * file. A file that fails to write shows an error, but the loop goes on and the window still
 * closes. An exception skips Close and keeps the window open, with entries already copied back
 * left as they are.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// [Tools > LCR Type] Lists App.LcrTypeInfos and edits copies of them. Save copies the edits
    /// back and writes each type to its file (DataLcrType.FilePath); Cancel discards them.
    /// </summary>
    public partial class LcrTypeWindow : Window
    {
        private readonly CLocalLogWrapper m_wlog;

        private readonly ObservableCollection<DataLcrType> m_items;

        public LcrTypeWindow()
        {
            InitializeComponent();
            m_wlog = new CLocalLogWrapper(GetType().Name, E_LOG_ID.APP);

            // Copies down to the range items, so nothing reaches App.LcrTypeInfos before Save.
            m_items = new ObservableCollection<DataLcrType>(App.LcrTypeInfos.Select(src =>
            {
                var copy = new DataLcrType(src);
                // Ranges is replaced with fresh items, so an edit to a range item changes only the
                // copy.
                copy.Ranges = new ObservableCollection<DataLcrTypeRangeItem>(src.Ranges.Select(range =>
                {
                    var item = new DataLcrTypeRangeItem();
                    item.Copy(range);
                    return item;
                }));
                return copy;
            }));
            listLcrTypes.ItemsSource = m_items;
            // Selects the first type when there is one, so the editor opens on it; an empty list
            // selects nothing.
            listLcrTypes.SelectedIndex = (m_items.Count > 0) ? 0 : -1;
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Click [Save].");
                for (int i = 0; i < m_items.Count; i++)
                {
                    // Pairs by index, which matches because m_items was built from
                    // App.LcrTypeInfos in the same order and count.
                    DataLcrType lcrType = App.LcrTypeInfos[i];
                    lcrType.Copy(m_items[i]);
                    if (!lcrType.WriteXml(lcrType.FilePath))
                    {
                        m_wlog.LogErr("Failed save LCR type file. (" + lcrType.FilePath + ")");
                        CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
                    }
                }
                Close();
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

/*
 * Builds a read-only text report on licensing: the application's licence type and check result,
 * each USB key feature with its usable and disabled flags, and two information strings from the
 * key accessor. The report is built on load and again on each Refresh click, replacing the whole
 * text. Each section runs through AppendSection, which catches that section's exception, logs it
 * and writes the message in its place, so one failing section does not hide the others.
 */
using System;
using System.Text;
using System.Windows;

using CaltaLix;

namespace SlurryImpedMeasApp.DebugTools
{
    /// <summary>
    /// [Tools > License Checker] Shows what the licence key reports (the features the key
    /// runtime can see and their states) and the result of the application's licence check.
    /// Read only: it changes no setting.
    /// </summary>
    public partial class LicenseDebugWindow : Window
    {
        private readonly CLocalLogWrapper m_wlog;

        public LicenseDebugWindow()
        {
            InitializeComponent();
            m_wlog = new CLocalLogWrapper(GetType().Name, E_LOG_ID.APP);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ShowReport();
        }

        private void ButtonRefresh_Click(object sender, RoutedEventArgs e)
        {
            m_wlog.LogOpe("Click [Refresh].");
            ShowReport();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ShowReport()
        {
            var sb = new StringBuilder();

            AppendSection(sb, "License check", () =>
                "License type : " + App.LicenseSettingsData.LicenseType + Environment.NewLine +
                "Result       : " + CLicenseManager.GetInstance().Check());

            AppendSection(sb, "USB key features", () =>
            {
                var lines = new StringBuilder();
                // Each state is written as its own ToString text followed by its two flags; an
                // empty list gives "(no feature)".
                foreach (UsbKeyFeatureState state in new UsbKeyAccessor().GetFeatureState())
                {
                    lines.AppendLine(state + ", Usable:" + state.Usable + ", Disabled:" + state.Disabled);
                }
                return (lines.Length > 0) ? lines.ToString() : "(no feature)";
            });

            AppendSection(sb, "Accessible features", () =>
            {
                string info = null;
                // The accessor fills info through the ref argument and returns whether it
                // succeeded; on false, "(failed)" is shown instead of the null start value.
                return UsbKeyAccessor.TryGetInfo_AccessibleFeatures(ref info) ? info : "(failed)";
            });

            AppendSection(sb, "Feature info", () =>
            {
                string info = null;
                return UsbKeyAccessor.TryGetInfo_FeatureInfo(ref info) ? info : "(failed)";
            });

            textReport.Text = sb.ToString();
        }

        private void AppendSection(StringBuilder sb, string title, Func<string> getText)
        {
            sb.AppendLine("[" + title + "]");
            try
            {
                sb.AppendLine(getText());
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                sb.AppendLine("Error : " + ex.Message);
            }
            // A blank line separates the sections, also after an error.
            sb.AppendLine();
        }
    }
}

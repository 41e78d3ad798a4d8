/*
 * Builds new chart view models for the enlarged-graph window. Each one is created with the source
 * chart's title (and axis names for the scatter chart) and then fills itself through Copy.
 * SetPlotData replaces all four properties on each call, and each setter raises a change
 * notification so bound plot views pick up the new models. The data series objects stay shared
 * with the source charts.
 */
using GALRALIX.Helper;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// View model of the enlarged-graph window: copies of the Viewer page's four charts. A plot
    /// model can be shown by one plot view at a time, so the window gets its own charts holding
    /// the page charts' series.
    /// </summary>
    public class CGraphWindowViewModel : CNotificationObject
    {
        /// <summary>
        /// Backing fields for the notifying properties below; they stay null until SetPlotData
        /// runs.
        /// </summary>
        private CD2ScatterPlotViewModel m_d2ScatterPlotVM = null;
        private CEBarScatterPlotViewModel m_dcrEBarPlotVM = null;
        private CEBarScatterPlotViewModel m_rratioEBarPlotVM = null;
        private CEBarScatterPlotViewModel m_uniformityEBarPlotVM = null;

        public CD2ScatterPlotViewModel D2ScatterPlotVM
        {
            get { return m_d2ScatterPlotVM; }
            private set { SetProperty(ref m_d2ScatterPlotVM, value); }
        }

        public CEBarScatterPlotViewModel DCREBarPlotVM
        {
            get { return m_dcrEBarPlotVM; }
            private set { SetProperty(ref m_dcrEBarPlotVM, value); }
        }

        public CEBarScatterPlotViewModel RratioEBarPlotVM
        {
            get { return m_rratioEBarPlotVM; }
            private set { SetProperty(ref m_rratioEBarPlotVM, value); }
        }

        public CEBarScatterPlotViewModel UniformityEBarPlotVM
        {
            get { return m_uniformityEBarPlotVM; }
            private set { SetProperty(ref m_uniformityEBarPlotVM, value); }
        }

        public void SetPlotData(CD2ScatterPlotViewModel d2Vm, CEBarScatterPlotViewModel dcrVm, CEBarScatterPlotViewModel rratioVm, CEBarScatterPlotViewModel unifVm)
        {
            // Rebuilt from title and axis names because the constructor creates the axes; Copy
            // then adds the shared series.
            CD2ScatterPlotViewModel d2 = new CD2ScatterPlotViewModel(d2Vm.GetTitle(), d2Vm.AxisXName, d2Vm.AxisYName);
            d2.Copy(d2Vm);
            D2ScatterPlotVM = d2;

            // Only the DCR chart uses SI prefixes on its Y axis, taken from the Viewer page's
            // constant; the other two pass false.
            DCREBarPlotVM = CopyEBar(dcrVm, CPageViewerViewModel.IS_USE_SI_PREFIXS_DCR);
            RratioEBarPlotVM = CopyEBar(rratioVm, false);
            UniformityEBarPlotVM = CopyEBar(unifVm, false);
        }

        private static CEBarScatterPlotViewModel CopyEBar(CEBarScatterPlotViewModel src, bool isUseSIPrefixsY)
        {
            // The second constructor argument is always false here; only the Y-axis SI prefix flag
            // varies.
            CEBarScatterPlotViewModel vm = new CEBarScatterPlotViewModel(src.GetTitle(), false, isUseSIPrefixsY);
            vm.Copy(src);
            return vm;
        }
    }
}

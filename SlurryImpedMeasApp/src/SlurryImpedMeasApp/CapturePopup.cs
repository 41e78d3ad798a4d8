using System;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Popup that tells the user the chart was copied: Disp() opens it and it closes itself after
    /// DispTimeMs.
    /// </summary>
    public class CapturePopup : Popup
    {
        /// <summary>
        /// 表示時間[ms] (the page sets it)
        /// </summary>
        public int DispTimeMs { get; set; }

        private readonly DispatcherTimer m_timer = new DispatcherTimer();

        public CapturePopup()
        {
            m_timer.Tick += (sender, e) =>
            {
                m_timer.Stop();
                IsOpen = false;
            };
        }

        /// <summary>
        /// 表示 (a second call restarts the display time)
        /// </summary>
        public void Disp()
        {
            m_timer.Stop();
            m_timer.Interval = TimeSpan.FromMilliseconds(DispTimeMs);
            IsOpen = true;
            m_timer.Start();
        }
    }
}

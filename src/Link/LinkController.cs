/*
 * Holds the CPRI link's settings and status and announces changes through events. LineRate, Sfp
 * and SfpSerdesStatus each raise their own event only when the new value differs from the stored
 * one, while IsConnected is a plain flag with no event. The static LineRates and Sfps arrays list
 * the values that selection lists offer. Handlers run synchronously on whichever thread sets the
 * property.
 */
#region Using Directives

using System;

#endregion

namespace Agilent.BasebandStudio.N5103.Link
{
    public delegate void LinkRateChangedHandler(object sender, LinkRateEventArgs e);
    public delegate void SfpSelectionChangedEventHandler(object sender, SfpSelectionChangedEventArgs e);
    public delegate void SfpSerdesStatusChangedEventHandler(object sender, EventArgs e);

    public class LinkRateEventArgs : EventArgs
    {
    }

    public class SfpSelectionChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The CPRI link: its line rate, the SFP cage it uses, whether it is connected, and the SFP and
    /// SERDES status text that the hardware status thread reads.
    /// </summary>
    public class LinkController
    {
        #region Data
        /// <summary>
        /// These are the values offered by the line-rate list. The default 2457.6 is among them, so
        /// a view selecting the current rate finds a matching item.
        /// </summary>
        public static readonly double[] LineRates = { 614.4, 1228.8, 2457.6, 3072.0 };
        public static readonly int[] Sfps = { 1, 2 };

        private double m_lineRate;
        private int m_sfp;
        private bool m_isConnected;
        private string m_sfpSerdesStatus;
        #endregion

        #region Events
        public event LinkRateChangedHandler OnLinkRateChanged;
        public event SfpSelectionChangedEventHandler SfpSelectionChanged;
        public event SfpSerdesStatusChangedEventHandler SfpSerdesStatusChanged;
        #endregion

        /// <summary>
        /// Defaults are 2457.6 Mbit/s on cage 1, not connected, with an empty status. An empty
        /// rather than null status gives views text to show before the first report.
        /// </summary>
        public LinkController()
        {
            m_lineRate = 2457.6;
            m_sfp = 1;
            m_sfpSerdesStatus = "";
        }

        #region Properties

        /// <summary>
        /// In Mbit/s.
        /// </summary>
        public double LineRate
        {
            get { return m_lineRate; }
            set
            {
                // This is an exact floating-point comparison. When values come from LineRates,
                // choosing the same rate again compares equal and raises nothing.
                if (m_lineRate == value)
                    return;
                m_lineRate = value;
                if (OnLinkRateChanged != null)
                    OnLinkRateChanged(this, new LinkRateEventArgs());
            }
        }

        public int Sfp
        {
            get { return m_sfp; }
            set
            {
                if (m_sfp == value)
                    return;
                m_sfp = value;
                if (SfpSelectionChanged != null)
                    SfpSelectionChanged(this, new SfpSelectionChangedEventArgs());
            }
        }

        public bool IsConnected
        {
            get { return m_isConnected; }
            set { m_isConnected = value; }
        }

        public string SfpSerdesStatus
        {
            get { return m_sfpSerdesStatus; }
            set
            {
                // Strings compare by value, so reporting the same status text again raises no
                // event. Null and "" count as different.
                if (m_sfpSerdesStatus == value)
                    return;
                m_sfpSerdesStatus = value;
                if (SfpSerdesStatusChanged != null)
                    SfpSerdesStatusChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// The link as the views show it, for example "SFP 1, 2457.6 Mbit/s".
        /// </summary>
        public override string ToString()
        {
            // The rate is formatted with the current culture, so 2457.6 shows as 2457,6 where the
            // decimal separator is a comma.
            return "SFP " + m_sfp + ", " + m_lineRate + " Mbit/s";
        }
    }
}

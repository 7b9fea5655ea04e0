#region Using Directives

using System;

#endregion

namespace Agilent.BasebandStudio.N5103.BER
{
    public enum BerPattern { PRBS9, PRBS15, PRBS23 };

    /// <summary>
    /// The bit error rate measurement on the uplink. It plays from the test's Start to its Stop
    /// when the uplink's destination is BER.
    /// </summary>
    public class BerController
    {
        private BerPattern m_pattern;
        private bool m_isPlaying;

        public BerPattern Pattern
        {
            get { return m_pattern; }
            set { m_pattern = value; }
        }

        public bool IsPlaying
        {
            get { return m_isPlaying; }
        }

        public void Start()
        {
            m_isPlaying = true;
        }

        public void Stop()
        {
            m_isPlaying = false;
        }
    }
}

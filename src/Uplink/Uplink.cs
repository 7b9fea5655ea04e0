/*
 * Defines the uplink's model and controller. The model adds a destination choice to the
 * operating-state base and reports a DestinationType change only when the value differs. The
 * controller exposes the operating state and destination through casts of its model. It also
 * creates and owns one bit error rate controller, handed out by GetBerController.
 */
#region Using Directives

using System;

using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.BER;

#endregion

namespace Agilent.BasebandStudio.N5103.Uplink
{
    public enum DestinationTypeEnum { None, BER };
    public enum UplinkParam { OperatingState, DestinationType };

    public class UplinkEventArgs : ParamEventArgs<UplinkParam>
    {
        public UplinkEventArgs(UplinkParam paramChanged) : base(paramChanged)
        {
        }
    }

    public class UplinkModel : OpStateModel
    {
        /// <summary>
        /// Left at its zero value, this starts as None, the enum's first member.
        /// </summary>
        private DestinationTypeEnum m_destinationType;

        public UplinkModel() : base(new UplinkEventArgs(UplinkParam.OperatingState))
        {
        }

        /// <summary>
        /// Where the received uplink goes: nowhere, or to the bit error rate measurement.
        /// </summary>
        public DestinationTypeEnum DestinationType
        {
            get { return m_destinationType; }
            set
            {
                if (m_destinationType == value)
                    return;
                m_destinationType = value;
                RaiseModelChanged(new UplinkEventArgs(UplinkParam.DestinationType));
            }
        }
    }

    public class UplinkController : Controller
    {
        private BerController m_berController;

        public UplinkController(UplinkModel model) : base(model)
        {
            // This is created once per uplink controller whatever the destination, so the same
            // instance is returned whether or not BER is chosen.
            m_berController = new BerController();
        }

        public bool OperatingState
        {
            // The cast relies on the base holding an UplinkModel, which the constructor's
            // parameter type ensures.
            get { return ((UplinkModel)ControllerModel).OperatingState; }
        }

        public DestinationTypeEnum DestinationType
        {
            get { return ((UplinkModel)ControllerModel).DestinationType; }
            set { ((UplinkModel)ControllerModel).DestinationType = value; }
        }

        public BerController GetBerController()
        {
            return m_berController;
        }
    }
}

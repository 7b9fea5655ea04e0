/*
 * Defines the timing measurement's model and controller. They add nothing to the operating-state
 * model and controller bases beyond tagging the model's operating-state event with
 * TMParam.OperatingState.
 */
#region Using Directives

using System;

using Agilent.BasebandStudio.N5103.CommonUtilities;

#endregion

namespace Agilent.BasebandStudio.N5103.TimingMeasurement
{
    public enum TMParam { OperatingState };

    public class TMEventArgs : ParamEventArgs<TMParam>
    {
        public TMEventArgs(TMParam paramChanged) : base(paramChanged)
        {
        }
    }

    public class TMModel : OpStateModel
    {
        public TMModel() : base(new TMEventArgs(TMParam.OperatingState))
        {
        }
    }

    public class TMController : Controller
    {
        public TMController(TMModel model) : base(model)
        {
        }
    }
}

/*
 * Holds the application version as a compile-time string constant and has no runtime behavior.
 */
#region Using Directives
using System;
#endregion

namespace Agilent.BasebandStudio.N5103
{
    class AppVersion
    {
        #region Data
        public const string Version = "1.3.6.0";
        #endregion

        #region Construction
        #endregion
    }
}

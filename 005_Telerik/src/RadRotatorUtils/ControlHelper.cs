/*
 * Supplies the control's lowercase name and a title-case form of it, built on first read and
 * cached in a static field.
 */
using System;

namespace Telerik.RadRotatorUtils
{
    class ControlHelper
    {
        internal const string ControlName = "rotator";

        internal static string ControlTitle
        {
            get
            {
                // An empty string means the title has not been built yet. For example, 'rotator'
                // becomes 'Rotator', with the first letter uppercased in the invariant culture.
                if (_controlUpper == string.Empty)
                {
                    _controlUpper = ControlName.Substring(0, 1).ToUpper(System.Globalization.CultureInfo.InvariantCulture) + ControlName.Substring(1);
                }

                return _controlUpper;
            }
        }

        private ControlHelper()
        {
        }

        private static string _controlUpper = string.Empty;
    }
}

// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.ComponentModel;

namespace GrapeCity.Common
{
    /// <summary>
    /// The licence check of licensed controls. The licence service can't be had, so this stand-in
    /// holds no licence and no key: every check is refused with a LicenseException.
    /// </summary>
    public static partial class SpreadLicenseHelper
    {
        public static void CheckLicense(object instance, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            throw new LicenseException(type, instance, "No licence is available for " + type.Name + ".");
        }
    }
}

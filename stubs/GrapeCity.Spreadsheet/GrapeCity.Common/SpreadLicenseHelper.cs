// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
using System;
using System.ComponentModel;

namespace GrapeCity.Common
{
    /// <summary>
    /// The licence check of licensed controls. It hands on to the .NET licence manager: a type that
    /// declares a licence provider must find a valid licence, or a LicenseException is thrown. This
    /// stand-in brings no licence and no key.
    /// </summary>
    public static partial class SpreadLicenseHelper
    {
        public static void CheckLicense(object instance, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            var license = LicenseManager.Validate(type, instance);
            license?.Dispose();
        }
    }
}

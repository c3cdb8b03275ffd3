// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Core
{
    public enum ThemeColors
    {
        Light1,
        Dark1,
        Light2,
        Dark2,
        Accent1,
        Accent2,
        Accent3,
        Accent4,
        Accent5,
        Accent6,
        Hyperlink,
        FollowedHyperlink,
        Background1 = Light1,
        Text1 = Dark1,
    }
}

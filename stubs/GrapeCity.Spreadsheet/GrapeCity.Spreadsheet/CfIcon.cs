// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    /// <summary>An icon of an icon set: the set and the icon's place in it (0 for the lowest values).</summary>
    public partial struct CfIcon : IEquatable<CfIcon>
    {
        public static readonly CfIcon NoIcon = new CfIcon { IconSet = IconSet.NotSet, IconId = -1 };

        public CfIcon(IconSetType iconSet, int iconId)
        {
            IconSet = (IconSet)iconSet;
            IconId = iconId;
        }

        public IconSet IconSet { get; private set; }

        public int IconId { get; private set; }

        public bool Equals(CfIcon other)
        {
            return IconSet == other.IconSet && IconId == other.IconId;
        }

        public override bool Equals(object obj)
        {
            return obj is CfIcon && Equals((CfIcon)obj);
        }

        public override int GetHashCode()
        {
            return ((int)IconSet * 8) + IconId;
        }

        public static bool operator ==(CfIcon left, CfIcon right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(CfIcon left, CfIcon right)
        {
            return !left.Equals(right);
        }

        /// <summary>How many icons the set has (three, four or five, as its name says).</summary>
        internal static int Count(IconSetType iconSet)
        {
            string name = iconSet.ToString();
            return name.StartsWith("Five", StringComparison.Ordinal) ? 5 : name.StartsWith("Four", StringComparison.Ordinal) ? 4 : 3;
        }
    }
}

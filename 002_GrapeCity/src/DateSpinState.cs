using System;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

/// <summary>
/// How the date editor spins: field by field (the active field changes by the increment), or the
/// whole value by a fixed span of time.
/// </summary>
internal class DateSpinState : SpinBase
{
    private DateSpinMode _spinMode = DateSpinMode.Field;
    private TimeSpan _spinInterval = TimeSpan.FromDays(1);

    // Read by the date editor.
    internal DateSpinMode SpinMode
    {
        get { return _spinMode; }
    }

    internal TimeSpan SpinInterval
    {
        get { return _spinInterval; }
    }
}

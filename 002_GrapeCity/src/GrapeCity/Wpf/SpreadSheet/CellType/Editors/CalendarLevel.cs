namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Calendar period units used for stepping: _aco day, _acn month, _acm year, _bdu decade, _bdt century, _bds millennium, _adc the whole date range.
    /// </summary>
    public enum CalendarLevel
    {
        _aco,
        _acn,
        _acm,
        _bdu,
        _bdt,
        _bds,
        _adc,
    }
}

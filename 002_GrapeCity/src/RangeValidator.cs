/// <summary>
/// Defines predicates over arbitrary objects. The ISegmentFilter implementations answer whether a
/// value matches, and the ISegmentComparer implementations give a true or false verdict on an old
/// and a new value. TypeFilterComparer tests runtime type in both roles, and CompositeFilter joins
/// two filters with AND or OR. TypeComparer, FilterComparer and ConstantComparer share one null
/// rule: both null gives _equalENDisable, only old null gives false, and only new null gives true.
/// </summary>
internal class TypeFilterComparer : ISegmentFilter, ISegmentComparer
{
    private System.Type _type;

    private bool _including;

    public TypeFilterComparer(System.Type type, bool including)
    {
        _type = type;
        _including = including;
    }

    public bool Matches(object value)
    {
        if (value == null)
            return false;

        if (this._type == null)
            return _including;

        // With _including false the test is inverted, so non-instances of _type match. A null
        // _type makes every non-null value follow _including.
        return _including
                        ? _type.IsInstanceOfType(value)
                        : ! _type.IsInstanceOfType(value);
    }

    public bool Compare(object oldValue, object newValue)
    {
        // A null newValue returns true even when oldValue is also null.
        if (newValue == null)
            return true;

        if (oldValue == null)
            return false;

        if (this._type == null)
            return _including;

        bool oldTypeOk = _type.IsInstanceOfType(oldValue);
        bool newTypeOk = _type.IsInstanceOfType(newValue);
        // True only when both values are instances of _type and _including is set. With _including
        // false it is false for every non-null pair, whereas Matches inverts the test.
        return oldTypeOk && newTypeOk && _including;
    }
}

internal class CompositeFilter : ISegmentFilter 
{
    private ISegmentFilter _input;
    private ISegmentFilter _output;
    private bool _intersection;

    public CompositeFilter(
        ISegmentFilter input, ISegmentFilter output,
            bool intersection)
    {
        this._input = input;
        this._output = output;
        this._intersection = intersection;
    }

    public bool Matches(object value)
    {
        // A null filter counts as matching, so in the OR mode one null filter makes every value
        // match.
        return _intersection
                    ? (_input == null || _input.Matches(value)) &&
                      (_output == null || _output.Matches(value))
                    : (_input == null || _input.Matches(value)) ||
                      (_output == null || _output.Matches(value));
    }
}

internal class TypeComparer : ISegmentComparer
{
    private System.Type _type;

    private bool _including;

    private bool _equalENDisable;

    public TypeComparer(System.Type type,
            bool including, bool equalENDisable)
    {
        _type = type;
        _including = including;
        _equalENDisable = equalENDisable;
    }

    public bool Compare(object oldValue, object newValue)
    {
        if (oldValue == null && newValue == null)
            return _equalENDisable;

        if (oldValue == null)
            return false;

        if (newValue == null)
            return true;

        if (_type == null)
            return _equalENDisable;

        bool oldTypeOk = _including
                            ? _type.IsInstanceOfType(oldValue)
                            : ! _type.IsInstanceOfType(oldValue);
        bool newTypeOk = _including
                            ? _type.IsInstanceOfType(newValue)
                            : ! _type.IsInstanceOfType(newValue);
        // When old and new fall on the same side of the test, the result is _equalENDisable.
        // Otherwise it is true only if the old value passed and the new one did not, e.g. when
        // including a type, an instance replaced by a non-instance gives true.
        if (oldTypeOk == newTypeOk)
            return _equalENDisable;
        return oldTypeOk;            
    }
}

internal class FilterComparer : ISegmentComparer
{
    private ISegmentFilter _tv;			
    
    private bool _including;

    private bool _equalENDisable;

    public FilterComparer(ISegmentFilter tv, 
            bool including, bool equalENDisable)
    {
        this._tv = tv;
        _including = including;
        _equalENDisable = equalENDisable;
    }

    public bool Compare(object oldValue, object newValue)
    {
        if (oldValue == null && newValue == null)
            return _equalENDisable;

        if (oldValue == null)
            return false;

        if (newValue == null)
            return true;

        if (_tv == null)
            return _equalENDisable;

        bool oldTypeOk = _including
                            ? _tv.Matches(oldValue)
                            : ! _tv.Matches(oldValue);
        bool newTypeOk = _including
                            ? _tv.Matches(newValue)
                            : ! _tv.Matches(newValue);
        // Same rule as TypeComparer, with the filter's Matches result in place of the type test.
        if (oldTypeOk == newTypeOk)
            return _equalENDisable;
        return oldTypeOk;            
    }
}

internal class ConstantComparer : ISegmentComparer
{
    
    private bool _equalENDisable;

    public ConstantComparer(bool equalENDisable)
    {
        _equalENDisable = equalENDisable;
    }

    public bool Compare(object oldValue, object newValue) 
    {
        if (oldValue == null && newValue == null)
            return _equalENDisable;

        if (oldValue == null)
            return false;

        if (newValue == null)
            return true;

        // Two non-null values always give _equalENDisable, whatever they are.
        return _equalENDisable;
    }
}

using System;
using System.Collections.Generic;
using GrapeCity.Windows.Text;

/// <summary>
/// Captures the state of every snapable when created; Rollback puts those states back, Commit
/// drops them. Only the first of the two calls has an effect.
/// </summary>
internal class Transaction
{
    private List<KeyValuePair<ISnapable, object>> _states;

    public Transaction(IEnumerable<ISnapable> snapables)
    {
        if (snapables == null)
        {
            throw new ArgumentNullException("snapables");
        }

        _states = new List<KeyValuePair<ISnapable, object>>();
        foreach (ISnapable snapable in snapables)
        {
            _states.Add(new KeyValuePair<ISnapable, object>(snapable, snapable.SaveState()));
        }
    }

    public void Commit()
    {
        _states = null;
    }

    public void Rollback()
    {
        if (_states == null)
        {
            return;
        }

        // Restored in reverse order of capture, so the first snapable has the last word.
        for (int i = _states.Count - 1; i >= 0; i--)
        {
            _states[i].Key.RestoreState(_states[i].Value);
        }

        _states = null;
    }
}

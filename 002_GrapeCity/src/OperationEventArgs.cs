/*
 * Carries an OperationContext to handlers of the executor's operation events; the constructor
 * rejects null, so the OperationContext property is never null.
 */
using System;
using GrapeCity.Windows.Text;

internal partial class OperationEventArgs : EventArgs
{
    private OperationContext _operationContext;
    public OperationEventArgs(OperationContext operationContext)
    {
        if (operationContext == null)
        {
            throw new ArgumentNullException("operationContext");
        }

        _operationContext = operationContext;
    }

    public OperationContext OperationContext
    {
        get
        {
            return _operationContext;
        }
    }
}

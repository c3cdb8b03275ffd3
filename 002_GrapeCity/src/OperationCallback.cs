using GrapeCity.Windows.Text;

/// <summary>
/// One edit step run by SegmentActionExecutor against the edited segments.
/// </summary>
internal delegate void OperationCallback(ActionTarget target, OperationContext context);

/// <summary>
/// Handles the stage events (Executing, Applied, Executed, Finished) of an edit action.
/// </summary>
internal delegate void EditActionHandler(object sender, EditActionEventArgs e);

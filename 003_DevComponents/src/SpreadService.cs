using GrapeCity.Wpf.SpreadSheet;

/// <summary>
/// The spread control the designer edits. BeginLoad and EndLoad bracket loading a workbook into
/// it and nest, so IsLoading stays true until the outermost EndLoad.
/// </summary>
internal class SpreadService
{
    private int loadDepth;

    public SpreadService(BelnoRex spread)
    {
        Spread = spread;
    }

    public BelnoRex Spread { get; }

    public bool IsLoading => loadDepth > 0;

    public void BeginLoad()
    {
        loadDepth++;
    }

    public void EndLoad()
    {
        if (loadDepth > 0)
        {
            loadDepth--;
        }
    }
}

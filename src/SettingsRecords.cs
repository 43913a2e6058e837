/// <summary>
/// Plain field holders for label, dimension offset and symbol settings, with no behaviour of their
/// own.
/// </summary>
internal class LabelSettingsRecord
{
    public double LabelOffsetX;
    public double LabelOffsetY;
    public string LabelText;
    public string LabelFormat;
    public bool IsVisible;
}

internal class OffsetSettingsRecord
{
    public double DimensionOffset;
    public double DimensionScale;
    public double DimensionSpacing;
    public bool IsEnabled;
}

internal class SymbolSettingsRecord
{
    public string SymbolName;
    public int SymbolNumber;
    public int SymbolSize;
}

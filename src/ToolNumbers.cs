/// <summary>
/// Numbers the drawing tools from 0 upward; LASTNOTUSED, 14, comes after them and equals their
/// count.
/// </summary>
internal enum ToolNumbers : int
{
    GridDim = 0,
    DimTopView = 1,
    TopViewDepth = 2,
    AbsDim = 3,
    CreateSymbols = 4,
    DimCOG = 5,
    DimConcreteView = 6,
    DimConcreteView2 = 7,
    SymCastMoldside = 8,
    SymFoundationPiles = 9,
    LoadViewSetting = 10,
    CurvedDimlines = 11,
    DepositMarks = 12,
    Wizard = 13,
    LASTNOTUSED = 14,
}

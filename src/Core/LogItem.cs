/// <summary>
/// Toggle, quadrant and log-item enums; ToggleState.Undefined is 999, outside Off and On.
/// </summary>
internal enum ToggleState { Off, On, Undefined = 999 };
internal enum Quadrant { X, Y, MaxX, MaxY };

namespace DrawTools.Core
{
    public enum LogItemInformationType { NOTHING, DRAWINGNAME, TOOLNAME, DRAWINGANDTOOLNAME };
}

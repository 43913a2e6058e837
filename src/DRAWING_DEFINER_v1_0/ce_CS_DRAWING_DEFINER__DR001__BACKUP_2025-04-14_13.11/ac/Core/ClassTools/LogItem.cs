internal enum ToggleState { Off, On, Undefined = 999 };
internal enum Quadrant { First, Second, Third, Fourth };

namespace DrawTools.Core
{
    public enum LogItemInformationType { NOTHING, DRAWINGNAME, TOOLNAME, DRAWINGANDTOOLNAME };
}

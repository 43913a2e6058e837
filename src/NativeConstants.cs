/// <summary>
/// Holds the Win32 mouse-activation message code and the reply values a handler can return for it.
/// </summary>
internal sealed class NativeConstants
{
    internal const uint WmMouseActivate = 0x21;
    internal const uint MaActivate = 1;
    internal const uint MaActivateAndEat = 2;
    internal const uint MaNoActivate = 3;
    internal const uint MaNoActivateAndEat = 4;

    private NativeConstants()
    {
    }
}

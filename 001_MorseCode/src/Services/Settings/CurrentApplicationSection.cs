/*
 * Names each section of the application, such as translation, learning and settings.
 */
namespace MorseCode.Services.Settings
{
    public enum CurrentApplicationSection
    {
        CodesList,
        Translate,
        Learn,
        Settings,
        About,
        QCodesList,
        ManualSending
    }
}

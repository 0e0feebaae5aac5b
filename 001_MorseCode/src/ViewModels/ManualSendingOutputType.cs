/*
 * Output device for manual sending: flashlight, speaker or vibrations, each tagged with a
 * Description attribute string.
 */
using System.ComponentModel;

namespace MorseCode.ViewModels
{
    public enum ManualSendingOutputType
    {
        [Description("ManualSendingOutputFlashlight")]
        Flashlight,

        [Description("ManualSendingOutputSpeaker")]
        Speaker,

        [Description("ManualSendingOutputVibrations")]
        Vibrations
    }
}

/*
 * On/off sound output whose tone frequency, volume and noise amount can only be set.
 */
namespace MorseCode.Services.Players.Speaker
{
    public interface IPlatformOnOffSoundPlayer : IOnOffOutput
    {
        int Frequency { set; }

        double Volume { set; }

        double NoiseAmount { set; }
    }
}

using System.Collections.Generic;

namespace MorseCode.Services.Learning
{
	/// <summary>
	/// These values may be adjusted to influence how much certain characters are more likely to be chosen for learning 
	/// </summary>
    public class WeightsForCharactersDictionary : Dictionary<string, int>
    {
        public WeightsForCharactersDictionary()
        {
        }
    }
}

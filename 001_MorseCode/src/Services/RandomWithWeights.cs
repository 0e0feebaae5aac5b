using System;
using System.Linq;

namespace MorseCode.Services
{
    /// <summary>
    /// Class that generates random numbers with weights (probabilities).
    /// The probability for number N in the output is determined by the weight of N'th item in input.
    /// </summary>
    public class RandomWithWeights
    {
        /// <summary>
        /// Gets or sets the weight of each item.
        /// 
        /// The greater number, the greater chance of being produced by the random number generator.
        /// Example: If there are 25 items with the weight of 1 and one item with the weight of 25,
        /// the item with the weight of 25 will occur more frequently in the output. Probability of that is 50%.
        /// The probability of other items is equal.
        /// 
        /// Weights for all items are mandatory (and therefore needs to be set before generating of the random number).
        /// If you have no simple idea for setting weights, use GetUniformWeigths(...).
        /// Negative weights are not allowed.
        /// At least one weight must be greater than zero.
        /// </summary>
        public int[] ItemsWeights { get; set; }

        /// <summary>
        /// The native random number generator.
        /// </summary>
        private Random random = new Random();

        /// <summary>
        /// Gets the equal weights for all items.
        /// </summary>
        public static int[] GetUniformWeigths(int itemsCount, int defaultWeight = 1)
        {
            // A count of zero gives an empty array, which NextItemIndex rejects.
            int[] weights = new int[itemsCount];
            for (int i = 0; i < itemsCount; i++)
            {
                weights[i] = defaultWeight;
            }

            return weights;
        }

        /// <summary>
        /// Gets the index of a random item, chosen with respect to the weights.
        /// </summary>
        public int NextItemIndex()
        {
            if (ItemsWeights == null || ItemsWeights.Count() == 0)
            {
                throw new Exception("Set an nonempty ItemsWeights first.");
            }

            // Enumerable.Sum throws OverflowException when the total exceeds int range.
            int weightSum = this.ItemsWeights.Sum();

            if (weightSum == 0)
            {
                throw new Exception("At least one item of ItemsWeights must be greater than zero.");
            }

            // randomInt lies in [0, weightSum). Example: weights {1, 0, 3}, sum 4: 0 picks index 0
            // and 1 to 3 pick index 2. Zero weights are never picked.
            int randomInt = random.Next(0, weightSum);

            int sum = 0;
            // Holds the last index with a non-zero weight seen by the loop.
            int lastIndexWithWeight = 0;
            for (int i = 0; i < ItemsWeights.Count(); i++)
            {
                if (ItemsWeights[i] != 0)
                {
                    lastIndexWithWeight = i;
                    sum += ItemsWeights[i];
                    if (randomInt < sum)
                    {
                        return i;
                    }
                }
            }

            // Return some item with a weight greater than zero, when no unique item was found
            return lastIndexWithWeight;
        }
    }
}

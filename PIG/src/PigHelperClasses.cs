/*
 * Scale and 3D background choices for generated views; within each enum, values are consecutive
 * integers starting at 0, so a stored number maps to a member by its position.
 */
namespace PIG {
    /// <summary>
    /// Enum to determine PIG site of filtered family 
    /// </summary>
    public enum PIGScale {
        /// <summary>
        /// Names spell out the scale number, metric ones carrying the Metric prefix, in rising
        /// order; inserting a member would shift every later stored value.
        /// </summary>
        One = 0,
        Two = 1,
        Four = 2,
        MetricFive = 3,
        Eight = 4,
        MetricTen = 5,
        Twelve = 6,
        Sixteen = 7,
        MetricTwenty = 8,
        Twentyfour = 9,
        MetricTwentyFive = 10,
        Thirtytwo = 11,
        FortyEight = 12,
        MetricFifty = 13,
        SixtyFour = 14,
        NinetySix = 15,
        MetricOneHundred = 16,
        OneHundredTwenty = 17,
        OneHundredTwentyEight = 18,
        OneHundredNinetyTwo = 19,
        MetricTwoHundred = 20,
        TwoHundredForty = 21,
        TwoHundredFiftySix = 22,
        ThreeHundredSixty = 23,
        ThreeHundredEightyFour = 24,
        FourHundredEighty = 25,
        MetricFiveHundred = 26,
        SixHundred = 27,
        SevenHundredTwenty = 28,
        SevenHundredSixtyEight = 29,
        NineHundredSixty = 30,
        MetricOneThousand = 31,
        TwelveHundred = 32,
        NineteenHundredTwenty = 33,
        MetricTwentyHundred = 34,
        TwentyFourHundred = 35,
        ThirtySixHundred = 36,
        FortyEightHundred = 37,
        MetricFifyHundred = 38,
    }

    /// <summary>
    /// Enum to determine PIG 3D background
    /// </summary>
    public enum PIG3DBackground {
        /// <summary>
        /// None is 0, the default value of an unset field of this type.
        /// </summary>
        None = 0,
        Sky = 1,
        Gradient = 2,
        Image = 3
    }
}

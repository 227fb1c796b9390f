/*
 * Declares background kinds; NumberOfBackgrounds is 2, the count of the names before it.
 */
namespace CircuitGame.GameStateData
{
    public enum AnimBGTypeEnum
    {
        None, ClockWork_Anims, NumberOfBackgrounds
    }

    public enum BackgroundTypeEnum
    {
        NoneOrUnknown, Animated, Image
    }
}

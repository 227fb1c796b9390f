/*
 * Declares the two story skip kinds; ConfirmOrSkip is 0, the default.
 */
namespace CircuitGame
{
    public enum StorySkipTypeEnum
    {
        ConfirmOrSkip, Cancel
    }
}

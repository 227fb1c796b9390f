/*
 * Declares the enums for game and settings modes, game scope, tunable settings, difficulty and its
 * adjustments, and speed steps.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace CircuitGame
{
    public enum GameMode
    {
        Puzzle, Territory,
        // Other names the code uses for the puzzle mode; currentLevel has only the slots 0 and 1.
        Ace = Puzzle, Campaign = Puzzle, Elimination = Puzzle, Treasure = Puzzle
    }

    public enum GameSettingsMode
    {
        /// <summary>
        /// Online is 0 here but 1 in GameScope, where Local is 0, so the two enums don't convert by
        /// number.
        /// </summary>
        Online, Local
    }

    public enum GameScope
    {
        Local, Online, Attract, Puzzle
    }

    public enum SettingsType
    {
        RoundLength,
        NumSlugs,
        NumSpiders,
        MinSpiderSpeed,
        MaxSpiderSpeed,
        BoardX,
        BoardY,
        StickyMax,
        StickyDuration
    }

    public enum Difficulty
    {
        /// <summary>
        /// Custom (5) follows the five named levels VeryEasy to VeryHard.
        /// </summary>
        VeryEasy, Easy, Normal, Hard, VeryHard, Custom
    }

    public enum DifficultyAdjustment
    {
        EnergyPenaltyOnDeathMultipler,
        PlayerStickysAdd,
        StickyDurationAdd,
        EnergyBarDrainSpeedMultipler,
        SpiderSpeedMultipler,
        SpiderEnergyAmountAdd,
        SpiderEnergyRadiusAdd,
        ScoreMultiplier
    }

    public enum SpiderSpeed
    {
        /// <summary>
        /// numSpeedSettings is 5, the count of speeds before it, and stays the count only while it
        /// is last; ShrapnelSpeeds is built the same way.
        /// </summary>
        VerySlow, Slow, Normal, Fast, VeryFast, numSpeedSettings
    }

    public enum ShrapnelSpeeds
    {
        VerySlow, Slow, Normal, Fast, VeryFast, numSpeedSettings
    }
}

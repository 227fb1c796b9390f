/*
 * Holds the settings for one game mode: a table of twelve board dimensions filled in by the
 * constructor, the round length, enemy percentages, spider speed limits and factor, sticky pellet
 * count and duration, shrapnel velocity, and the chosen option enums. Copy gives a separate object
 * that can be changed without touching the source, and TerritoryPresetModeToString turns the
 * current preset into display text.
 */
using Microsoft.Xna.Framework;


namespace CircuitGame
{
    public class ModeSettings
    {
        /// <summary>
        /// Indexed by (int)BoardId, so the table must keep one entry per board size, twelve
        /// in all; a new BoardId value needs a new slot here.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2[] boardSizes = new Microsoft.Xna.Framework.Vector2[12];
        public int roundDuration = 60;
        public int percentSlugs = 0;
        public int percentSpiders = 40;
        public const float minSpiderSpeed = 100.0f;
        public const float maxSpiderSpeed = 200.0f;
        public float spiderSpeed = 1.0f;
        public int numStickyPellets = 1;
        public float durationStickyPellets = 4.0f;
        public const float boardDimensionX = 13.0f;
        public const float boardDimensionY = 8.0f;
        public float boardSize = 1.0f;

        public BoardSize boardSizeMode = BoardSize.Normal;
        public SpiderSpeed spiderSpeedMode = SpiderSpeed.Normal;
        public ShrapnelSpeeds shrapnelSpeedMode = ShrapnelSpeeds.Normal;
        public Difficulty difficultyMode = Difficulty.Normal;
        public TerritoryPresets presetMode = TerritoryPresets.Custom;



        // Shrapnel
        public int boardSizeIndex = 5;
        private float ShrapnelVelocity = 1.0f;
        public float baseShrapnelVelocity = 300.0f;
        /// <summary>
        /// Passes reads and writes straight through to the private field with no clamping, so any
        /// value is accepted; it is kept apart from baseShrapnelVelocity, which it never changes.
        /// </summary>
        public float shrapnelVelocity
        {
            get 
            { 
                return ShrapnelVelocity; 
            }
            set
            {
                ShrapnelVelocity = value;
            }
        }

        public ModeSettings()
        {
            boardSizes[0] = new Microsoft.Xna.Framework.Vector2(8, 5);
            boardSizes[1] = new Microsoft.Xna.Framework.Vector2(10, 6);
            boardSizes[2] = new Microsoft.Xna.Framework.Vector2(12, 7);
            // Only the width comes from boardDimensionX, giving 13 by 8; changing that constant
            // changes this entry's width, but its height stays the literal 8.
            boardSizes[3] = new Microsoft.Xna.Framework.Vector2(boardDimensionX, 8);
            boardSizes[4] = new Microsoft.Xna.Framework.Vector2(15, 9);
            boardSizes[5] = new Microsoft.Xna.Framework.Vector2(17, 10);
            boardSizes[6] = new Microsoft.Xna.Framework.Vector2(19, 11);
            boardSizes[7] = new Microsoft.Xna.Framework.Vector2(20, 12);
            boardSizes[8] = new Microsoft.Xna.Framework.Vector2(22, 13);
            boardSizes[9] = new Microsoft.Xna.Framework.Vector2(24, 14);
            boardSizes[10] = new Microsoft.Xna.Framework.Vector2(26, 15);
            boardSizes[11] = new Microsoft.Xna.Framework.Vector2(28, 16);
        }


        /// <summary>
        /// MemberwiseClone makes a shallow copy. Number and enum fields are copied, but the
        /// boardSizes array is shared, so writing copy.boardSizes[i] also changes the original's
        /// table.
        /// </summary>
        public ModeSettings Copy()
        {
            return (ModeSettings)this.MemberwiseClone();
        }

        public string TerritoryPresetModeToString()
        {
            switch (presetMode)
            {
                case TerritoryPresets.Custom:
                    return "Custom";
                case TerritoryPresets.SilverBullet:
                    return "Silver Bullet";
                case TerritoryPresets.LandGrab:
                    return "Land Grab";
                case TerritoryPresets.MineField:
                    return "Mine Field";
                case TerritoryPresets.PanicRoom:
                    return "Panic Room";
                case TerritoryPresets.VanillaBean:
                    return "Vanilla Bean";
                // Reached by any TerritoryPresets value not listed above, such as an integer cast
                // outside the defined names.
                default:
                    return "Modeless";
            }
        }

    }

}

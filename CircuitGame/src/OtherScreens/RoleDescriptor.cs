/*
 * Builds the display data for a single role result: the constructor turns an integer into a
 * RoleTypes value and, in one switch, picks a medal texture, a short label and a caption for that
 * role. A static method lists the fourteen medal texture paths that the switch draws on. Puzzle
 * and Territory roles with the same theme reuse one medal texture. The accumulated amount is not
 * set here and is left for other code to fill after construction.
 */
namespace CircuitGame.OtherScreens
{
    using System.Collections.Generic;
    using static global::CircuitGame.HelperRoutines.CommonFileRoutines;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Net;
    using Microsoft.Xna.Framework.Storage;

    /// <summary>
    /// A plain holder. Its public fields are set once by the constructor, except AmountAccumulated,
    /// which this class never assigns.
    /// </summary>
    internal class RoleDescriptor
    {
        /// <summary>
        /// Fetched from BackgroundAssetLoader by asset path. It stays null when the index matches
        /// no case in the constructor's switch.
        /// </summary>
        public Texture2D RoleIcon;
        /// <summary>
        /// Set straight from the constructor's integer by a cast, so it can hold a value that no
        /// named RoleTypes member has.
        /// </summary>
        public RoleTypes RoleType;
        /// <summary>
        /// Label and caption are literal text chosen per role. Several roles share a caption, such
        /// as DEATH COUNT or GLITCH DROPS.
        /// </summary>
        public string RoleLabel;
        public string RoleDescription;
        /// <summary>
        /// Never written in this class, so it starts at the int default of 0.
        /// </summary>
        public int AmountAccumulated;

        /// <summary>
        /// Returns a new list on each call, so a caller can change it without touching any other
        /// caller's copy. Its fourteen entries follow the order of the comment below. Every path
        /// the constructor passes to GetTexture is one of them, so a role with a new medal needs
        /// its path added here as well.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            List<string> assetNames = new List<string>();

            //CAPTAIN, DESTROYER, SUICIDAL, MASTERMIND, GLORYHOUND, FORAGER, STINKER, WUSSFACTORY, DAREDEVIL, GLITCHER, HUNTER, THIEF, SURVIVOR, PACIFIST
            assetNames.Add("Menus/RoleResults/Medals/medalCaptain01");
            assetNames.Add("Menus/RoleResults/Medals/medalDestroyer01");
            assetNames.Add("Menus/RoleResults/Medals/medalSuicidal01");
            assetNames.Add("Menus/RoleResults/Medals/medalMastermind01");
            assetNames.Add("Menus/RoleResults/Medals/medalGloryHound01");
            assetNames.Add("Menus/RoleResults/Medals/medalForager01");
            assetNames.Add("Menus/RoleResults/Medals/medalStinker01");
            assetNames.Add("Menus/RoleResults/Medals/medalWussFactory01");
            assetNames.Add("Menus/RoleResults/Medals/medalDareDevil01");
            assetNames.Add("Menus/RoleResults/Medals/medalGlitcher01");
            assetNames.Add("Menus/RoleResults/Medals/medalHunter01");
            assetNames.Add("Menus/RoleResults/Medals/medalThief01");
            assetNames.Add("Menus/RoleResults/Medals/medalSurvivor01");
            assetNames.Add("Menus/RoleResults/Medals/medalPacifist01");

            return assetNames;
        }

        /// <summary>
        /// Chooses one switch case from the index and copies that case's texture, label and caption
        /// into the fields. For example, an index that casts to RoleTypes.Puzzle_Mastermind gives
        /// the mastermind medal, the label MASTERMIND and the caption % SOLVED.
        /// </summary>
        public RoleDescriptor(int descriptionIndex, ContentManager contentManager)
        {
            // The cast does no range check. Because the switch has no default branch, an index
            // that matches no case leaves RoleIcon, RoleLabel and RoleDescription null.
            RoleType = (RoleTypes)(descriptionIndex);

            switch (RoleType)
            {
                // RoleNone still gets a texture. It is the captain medal, which no other case
                // uses.
                case RoleTypes.RoleNone:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalCaptain01");
                    this.RoleLabel = "CPT IRRELEVANT";
                    this.RoleDescription = "SLACKER";
                    break;

                // Puzzle roles run from here to the Territory region. Their medals are shared with
                // the Territory roles of the same theme, but the captions differ where the thing
                // counted differs, as with DRONES KILLED here against TOMS KILLED for
                // Territory_Destroyer.
                case RoleTypes.Puzzle_Destroyer:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalDestroyer01");
                    this.RoleLabel = "DESTROYER";
                    this.RoleDescription = "DRONES KILLED";
                    break;

                case RoleTypes.Puzzle_Suicidal:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalSuicidal01");
                    this.RoleLabel = "SUICIDAL";
                    this.RoleDescription = "DEATH COUNT";
                    break;

                case RoleTypes.Puzzle_Mastermind:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalMastermind01");
                    this.RoleLabel = "MASTERMIND";
                    this.RoleDescription = "% SOLVED";
                    break;

                case RoleTypes.Puzzle_GloryHound:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalGloryHound01");
                    this.RoleLabel = "GLORY HOUND";
                    this.RoleDescription = "FINAL PIECE";
                    break;

                case RoleTypes.Puzzle_Forager:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalForager01");
                    this.RoleLabel = "FORAGER";
                    this.RoleDescription = "ENERGY GAINED";
                    break;
                // The Bumper roles in both modes use the stinker medal and the LIL' STINKER label
                // rather than a name that matches the enum member.
                case RoleTypes.Puzzle_Bumper:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalStinker01");
                    this.RoleLabel = "LIL' STINKER";
                    this.RoleDescription = "BUMPED PLAYERS";
                    break;

                case RoleTypes.Puzzle_Wuss:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalWussFactory01");
                    this.RoleLabel = "WUSS FACTORY";
                    this.RoleDescription = "SECONDS CAMPED";
                    break;
                case RoleTypes.Puzzle_DareDevil:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalDareDevil01");
                    this.RoleLabel = "DAREDEVIL";
                    this.RoleDescription = "NEAR COLLISIONS";
                    break;
                case RoleTypes.Puzzle_Glitcher:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalGlitcher01");
                    this.RoleLabel = "GLITCHER";
                    this.RoleDescription = "GLITCH DROPS";
                    break;

#region Territory
                // Territory roles reuse seven of the Puzzle medals and add the hunter, thief,
                // survivor and pacifist medals, which only this region uses. The mastermind and
                // forager medals appear only in the Puzzle cases.
                case RoleTypes.Territory_Destroyer:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalDestroyer01");
                    this.RoleLabel = "DESTROYER";
                    this.RoleDescription = "TOMS KILLED";
                    break;

                case RoleTypes.Territory_Suicidal:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalSuicidal01");
                    this.RoleLabel = "SUICIDAL";
                    this.RoleDescription = "DEATH COUNT";
                    break;

                case RoleTypes.Territory_Hunter:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalHunter01");
                    this.RoleLabel = "HUNTER";
                    this.RoleDescription = "TOMS TRAPPED";
                    break;
                case RoleTypes.Territory_Glitcher:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalGlitcher01");
                    this.RoleLabel = "GLITCHER";
                    this.RoleDescription = "GLITCH DROPS";
                    break;

                case RoleTypes.Territory_Thief:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalThief01");
                    this.RoleLabel = "THIEF";
                    this.RoleDescription = "TILES STOLEN";
                    break;
                case RoleTypes.Territory_Survivor:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalSurvivor01");
                    this.RoleLabel = "SURVIVOR";
                    this.RoleDescription = "DEATH COUNT";
                    break;
                case RoleTypes.Territory_Pacifist:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalPacifist01");
                    this.RoleLabel = "PACIFIST";
                    this.RoleDescription = "GLITCH DROPS";
                    break;

                case RoleTypes.Territory_GloryHound:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalGloryHound01");
                    this.RoleLabel = "GLORY HOUND";
                    this.RoleDescription = "YOU OWN ALL";
                    break;
                // Wuss factory, like bumper and glitcher, repeats its Puzzle label and caption
                // exactly; only the enum member differs.
                case RoleTypes.Territory_WussFactory:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalWussFactory01");
                    this.RoleLabel = "WUSS FACTORY";
                    this.RoleDescription = "SECONDS CAMPED";
                    break;
                case RoleTypes.Territory_Bumper:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalStinker01");
                    this.RoleLabel = "LIL' STINKER";
                    this.RoleDescription = "BUMPED PLAYERS";
                    break;

                // Shares the daredevil medal with Puzzle_DareDevil, but its label and caption are
                // written out separately here rather than shared with that case.
                case RoleTypes.Territory_DareDevil:
                    this.RoleIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/Medals/medalDareDevil01");
                    this.RoleLabel = "DareDevil";
                    this.RoleDescription = "NEAR COLLISION";
                    break;
#endregion
            }
        }
    }
}

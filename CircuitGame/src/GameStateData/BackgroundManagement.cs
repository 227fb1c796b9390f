/*
 * Keeps one active board background, chosen from a fixed catalogue of static images and animated
 * backgrounds, and passes the per-frame update and draw calls on to it. Initalize fills the
 * catalogue, keyed by item enum, and builds the list of image-only items used for plain random
 * picks. GetAssetNameList lists the content paths to preload. SetBackground resolves the random
 * choices. For an image it loads the texture through the background asset loader; for an animation
 * it selects the catalogue's AnimatedBG instance and initializes it on first use. Update and
 * DrawInBatch do nothing until a background is set, and Reset clears the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using CircuitGame.GameScreens;
using QuabeTo;

namespace CircuitGame.GameStateData
{
    public static class BackgroundManagement
    {
        /// <summary>
        /// Catalogue entry. An image entry carries a content path and no animation; an animated
        /// entry carries an AnimatedBG instance and an empty path.
        /// </summary>
        private class BackgroundProperties
        {
            private BackgroundTypeEnum _backgroundType;
            private string _primaryImagePath;
            private AnimatedBG _animatedBG;

            public BackgroundTypeEnum backgroundType
            {
                get { return _backgroundType; }
                set { _backgroundType = value; }
            }
            public string primaryImagePath
            {
                get { return _primaryImagePath; }
                set { _primaryImagePath = value; }
            }
            public AnimatedBG animatedBG
            {
                get { return _animatedBG; }
                set { _animatedBG = value; }
            }

            private BackgroundProperties()
            {
            }

            /// <summary>
            /// Animated entries are built through this overload, so their primaryImagePath is
            /// string.Empty rather than null.
            /// </summary>
            public BackgroundProperties(BackgroundTypeEnum backgroundType, AnimatedBG animatedBG)
                : this(backgroundType, string.Empty, animatedBG)
            {
            }
            public BackgroundProperties(BackgroundTypeEnum backgroundType, string primaryImagePath)
                : this(backgroundType, primaryImagePath, null)
            {
            }

            public BackgroundProperties(BackgroundTypeEnum backgroundType, string primaryImagePath, AnimatedBG animatedBG)
            {
                this.backgroundType = backgroundType;
                this.primaryImagePath = primaryImagePath;
                this.animatedBG = animatedBG;
            }
        }

        /// <summary>
        /// Content path prefixes. Asset names are built by plain concatenation, so the trailing
        /// slash is part of every resulting path.
        /// </summary>
        const string PATH_IMAGE = "board/backgrounds/";
        const string PATH_ANIMATION = "board/backgrounds/animated/";

        /// <summary>
        /// Each AnimatedBG stored here is created once and reused every time its item is selected,
        /// so its state carries over between selections.
        /// </summary>
        static Dictionary<BackgroundItemEnum, BackgroundProperties> backgroundRefDict = new Dictionary<BackgroundItemEnum, BackgroundProperties>();
        /// <summary>
        /// Catalogue keys whose type is Image; this is the pool for BackgroundItemEnum.Random.
        /// </summary>
        static List<BackgroundItemEnum> imageBackgroundList = new List<BackgroundItemEnum>();

        static BackgroundItemEnum currentBackgroundItem = BackgroundItemEnum.NoneOrUnknown;
        static BackgroundTypeEnum currentBackgroundType = BackgroundTypeEnum.NoneOrUnknown;
        static Texture2D currentBackgroundImage = null;
        static AnimatedBG currentAnimatedBG = null;

        /// <summary>
        /// Makes Initalize fill the catalogue and the image list only once. imageBackgroundList is
        /// never cleared, so a second fill would duplicate its entries.
        /// </summary>
        static bool isInitalized = false;

        public static void Initalize()
        {
            if (!isInitalized)
            {
                //fill dictionary
                backgroundRefDict.Clear();
                // Nine image entries. Their paths are also the asset names GetAssetNameList
                // returns for images.
                backgroundRefDict.Add(BackgroundItemEnum.BoardBg01, new BackgroundProperties(BackgroundTypeEnum.Image, PATH_IMAGE + "board_bg"));
                backgroundRefDict.Add(BackgroundItemEnum.Orange, new BackgroundProperties(BackgroundTypeEnum.Image, PATH_IMAGE + "background_orange"));
                backgroundRefDict.Add(BackgroundItemEnum.BoardBgMotherboardPurple, new BackgroundProperties(BackgroundTypeEnum.Image, PATH_IMAGE + "board_bg_motherboard_purple"));
                backgroundRefDict.Add(BackgroundItemEnum.BoardBgCpuOrange, new BackgroundProperties(BackgroundTypeEnum.Image, PATH_IMAGE + "board_bg_cpu_orange"));
                backgroundRefDict.Add(BackgroundItemEnum.BoardBgCpuOrangeAlt, new BackgroundProperties(BackgroundTypeEnum.Image, PATH_IMAGE + "board_bg_cpu_orange_alt"));
                backgroundRefDict.Add(BackgroundItemEnum.Squares, new BackgroundProperties(BackgroundTypeEnum.Image, PATH_IMAGE + "background_squares_2"));
                backgroundRefDict.Add(BackgroundItemEnum.DotsHexes, new BackgroundProperties(BackgroundTypeEnum.Image, PATH_IMAGE + "background_dots_hexes"));
                backgroundRefDict.Add(BackgroundItemEnum.LargeHexes, new BackgroundProperties(BackgroundTypeEnum.Image, PATH_IMAGE + "background_large_hexes"));
                backgroundRefDict.Add(BackgroundItemEnum.PurpleHexes, new BackgroundProperties(BackgroundTypeEnum.Image, PATH_IMAGE + "background_purple_hexes"));

                // Five animated entries. Each AnimatedBG is constructed here but initialized only
                // when it is first selected in SetBackground.
                backgroundRefDict.Add(BackgroundItemEnum.Clockworks, new BackgroundProperties(BackgroundTypeEnum.Animated, new ClockWorkAnimatedBG()));
                backgroundRefDict.Add(BackgroundItemEnum.BlueCPU, new BackgroundProperties(BackgroundTypeEnum.Animated, new BlueCPUAnimatedBG()));
                backgroundRefDict.Add(BackgroundItemEnum.GreenCPU, new BackgroundProperties(BackgroundTypeEnum.Animated, new GreenCPUAnimatedBG()));
                backgroundRefDict.Add(BackgroundItemEnum.RedGears, new BackgroundProperties(BackgroundTypeEnum.Animated, new RedGearsAnimatedBG()));
                backgroundRefDict.Add(BackgroundItemEnum.BrownGears, new BackgroundProperties(BackgroundTypeEnum.Animated, new BrownGearsAnimatedBG()));

                // The dictionary's enumeration order sets the list order, which decides which item
                // each random index maps to.
                foreach (KeyValuePair<BackgroundItemEnum, BackgroundProperties> keyVal in backgroundRefDict)
                {
                    if (keyVal.Value.backgroundType == BackgroundTypeEnum.Image)
                    {
                        imageBackgroundList.Add(keyVal.Key);
                    }
                }

                isInitalized = true;
            }

        }

        /// <summary>
        /// Returns the content names to preload: every image entry's path, followed by the fixed
        /// set of textures used by the five animated backgrounds. It calls Initalize first when
        /// needed, so it can be the first call made on this class.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            if (!isInitalized)
            {
                Initalize();
            }

            List<string> retVal = new List<string>();

            //add images
            foreach (KeyValuePair<BackgroundItemEnum, BackgroundProperties> keyVal in backgroundRefDict)
            {
                if (keyVal.Value.backgroundType == BackgroundTypeEnum.Image)
                {
                    retVal.Add(keyVal.Value.primaryImagePath);                
                }
            }

            //clockwork
            retVal.Add(PATH_ANIMATION + "bg");
            retVal.Add(PATH_ANIMATION + "gear_01");
            retVal.Add(PATH_ANIMATION + "shade");

            //blue cpu
            retVal.Add(PATH_ANIMATION + "/blue_cpu/blue_cpu_bg");
            retVal.Add(PATH_ANIMATION + "/blue_cpu/blue_cpu_gear_1");
            retVal.Add(PATH_ANIMATION + "/blue_cpu/blue_cpu_gear_2");
            retVal.Add(PATH_ANIMATION + "/blue_cpu/blue_cpu_gear_3");

            //green cpu
            retVal.Add(PATH_ANIMATION + "/green_cpu/green_cpu_bg");
            retVal.Add(PATH_ANIMATION + "/green_cpu/green_cpu_gear_1");
            retVal.Add(PATH_ANIMATION + "/green_cpu/green_cpu_gear_2");

            //red gears
            retVal.Add(PATH_ANIMATION + "/red_gears/background_red_gears");
            retVal.Add(PATH_ANIMATION + "/red_gears/red_cpu_gear_1");
            retVal.Add(PATH_ANIMATION + "/red_gears/red_cpu_gear_2");            

            //brown gears
            retVal.Add(PATH_ANIMATION + "/brown_gears/brown_gear_bg");
            retVal.Add(PATH_ANIMATION + "/brown_gears/brown_gear_1");
            retVal.Add(PATH_ANIMATION + "/brown_gears/brown_gear_2");
 

            return retVal;
        }

        /// <summary>
        /// currentAnimatedBG is not cleared here, but Update and DrawInBatch ignore it once
        /// currentBackgroundItem is NoneOrUnknown.
        /// </summary>
        public static void Reset()
        {
            currentBackgroundImage = null;
            currentBackgroundItem = BackgroundItemEnum.NoneOrUnknown;
            currentBackgroundType = BackgroundTypeEnum.NoneOrUnknown;
        }

        /// <summary>
        /// Returns true only when the requested or randomly picked item is in the catalogue and has
        /// become current. NoneOrUnknown and keys not in the catalogue reset the selection and
        /// return false. The random cases expect Initalize to have filled the catalogue first.
        /// </summary>
        public static bool SetBackground(BackgroundItemEnum backgroundItem)
        {
            switch (backgroundItem)
            {
                case BackgroundItemEnum.NoneOrUnknown:
                    Reset();
                    
                    return false;
                // Random picks among image backgrounds only. Example: with nine image entries,
                // Next(0, 9) yields 0 to 8, each an index into imageBackgroundList.
                case BackgroundItemEnum.Random:                    
                    Random rand = new Random();
                    int randIndex = rand.Next(0, imageBackgroundList.Count);
                    backgroundItem = imageBackgroundList[randIndex];
                    break;
                // RandomAny picks by position from every catalogue entry, images and animations
                // alike.
                case BackgroundItemEnum.RandomAny:
                    Random rand2 = new Random();
                    int randIndex2 = rand2.Next(0, backgroundRefDict.Count);
                    backgroundItem = backgroundRefDict.ElementAt(randIndex2).Key;
                    break;
            }

            // Any other value, including enum members never added to the catalogue, reaches this
            // check unchanged.
            if (!backgroundRefDict.ContainsKey(backgroundItem))
            {
                Reset();                
            }
            else
            {
                currentBackgroundItem = backgroundItem;
                currentBackgroundType = backgroundRefDict[backgroundItem].backgroundType;
                switch (currentBackgroundType)
                {
                    case BackgroundTypeEnum.Image:
                        // The texture is fetched through the loader each time an image is
                        // selected. The animated reference is cleared so that only one kind of
                        // background is held.
                        currentBackgroundImage = HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture(backgroundRefDict[backgroundItem].primaryImagePath);
                        currentAnimatedBG = null;
                        break;
                    case BackgroundTypeEnum.Animated:
                        currentBackgroundImage = null;
                        currentAnimatedBG = backgroundRefDict[backgroundItem].animatedBG;
                        // Initialization is lazy and runs only once per instance, because the same
                        // instance is handed out again on later selections.
                        if (!currentAnimatedBG.isInitalized)
                        {
                            currentAnimatedBG.Initialize();
                        }
                        break;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Only animated backgrounds advance; images need no per-frame work.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            if (currentBackgroundItem != BackgroundItemEnum.NoneOrUnknown)
            {
                if (currentBackgroundType == BackgroundTypeEnum.Animated)
                {
                    if (currentAnimatedBG != null)
                    {
                        currentAnimatedBG.Update(gameTime);
                    }
                }
            }
        }

        /// <summary>
        /// Draws inside a SpriteBatch the caller has already begun. An image is drawn at the
        /// origin, untinted and unscaled; an animation draws itself.
        /// </summary>
        public static void DrawInBatch(SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (currentBackgroundItem != BackgroundItemEnum.NoneOrUnknown)
            {
                if (currentBackgroundType == BackgroundTypeEnum.Image)
                {
                    if (currentBackgroundImage != null)
                    {
                        spriteBatch.Draw(currentBackgroundImage, Vector2.Zero, Color.White);
                    }
                }
                else if (currentBackgroundType == BackgroundTypeEnum.Animated)
                {
                    if (currentAnimatedBG != null)
                    {
                        currentAnimatedBG.DrawInBatch(spriteBatch, gameTime);
                    }
                }
            }
        }
    }
}

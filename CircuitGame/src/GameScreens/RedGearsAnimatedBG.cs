/*
 * Builds an animated backdrop on layer indexes 0 to 2. Layer 0 holds a red background, layer 1
 * holds two gear images, and layer 2 holds the cpu_fg_shadow image. The gears use the same points
 * and angles as the green backdrop, with only the textures differing. Every element is passed to
 * AddElement before base.Initialize runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame.GameScreens
{
    public class RedGearsAnimatedBG : AnimatedBG
    {
        /// <summary>
        /// The 3 is one more than the highest layer index, 2, that is passed to AddElement.
        /// </summary>
        public RedGearsAnimatedBG()
            : base(3)
        {
            
        }

        public override void Initialize()
        {
            AnimatedBackgroundElement elem;

            //background coloring
            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/red_gears/background_red_gears");
            AddElement(elem, 0);

            //stuff between the background and foreground

            //little gear top rgiht
            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/red_gears/red_cpu_gear_1");
            // 15 degrees becomes about 0.262 radians, paired with the point (759, 258).
            elem.SetAnimType(false, true, new Vector2(759, 258), Vector2.Zero, Vector2.Zero, MathHelper.ToRadians(15));
            AddElement(elem, 1);
            
                      
            //big gear bottom left
            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/red_gears/red_cpu_gear_2");
            // 22.5 degrees becomes about 0.393 radians, which is 1.5 times the first gear's angle.
            elem.SetAnimType(false, true, new Vector2(296, 650), Vector2.Zero, Vector2.Zero, MathHelper.ToRadians(22.5f));
            AddElement(elem, 1);

            //shadow
            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/cpu_fg_shadow");
            AddElement(elem, 2);

            // This runs after all four elements are in place.
            base.Initialize();
        }
    }
}

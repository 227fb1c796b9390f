/*
 * Builds an animated backdrop on layer indexes 0 to 2. Layer 0 holds a green background, layer 1
 * holds two gear images set up through SetAnimType with a point and an angle, and layer 2 holds
 * the cpu_fg_shadow image. Elements are added in ascending layer order, and base.Initialize runs
 * last.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame.GameScreens
{
    public class GreenCPUAnimatedBG : AnimatedBG
    {
        /// <summary>
        /// The 3 is one more than the highest layer index, 2, that is used below.
        /// </summary>
        public GreenCPUAnimatedBG()
            : base(3)
        {
            
        }

        public override void Initialize()
        {
            AnimatedBackgroundElement elem;

            //background coloring
            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/green_cpu/green_cpu_bg");
            AddElement(elem, 0);

            //stuff between the background and foreground

            //little gear top rgiht
            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/green_cpu/green_cpu_gear_1");
            // ToRadians(15) gives about 0.262 radians, and the second gear's 22.5 gives about
            // 0.393. The two angles are in a 2:3 ratio.
            elem.SetAnimType(false, true, new Vector2(759, 258), Vector2.Zero, Vector2.Zero, MathHelper.ToRadians(15));
            AddElement(elem, 1);
            
                      
            //big gear bottom left
            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/green_cpu/green_cpu_gear_2");
            elem.SetAnimType(false, true, new Vector2(296, 650), Vector2.Zero, Vector2.Zero, MathHelper.ToRadians(22.5f));
            AddElement(elem, 1);

            //shadow
            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/cpu_fg_shadow");
            AddElement(elem, 2);

            // This runs only after all four elements have been added.
            base.Initialize();
        }
    }
}

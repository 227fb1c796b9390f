/*
 * Builds an animated backdrop on layer indexes 0 to 2. Layer 0 holds a plain background image,
 * layer 1 holds three gear images, and layer 2 holds a shadow image. Each gear gets a point and an
 * angle through SetAnimType. Every texture is fetched by path from BackgroundAssetLoader, and each
 * element is passed to AddElement before base.Initialize runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame.GameScreens
{
    public class BlueCPUAnimatedBG : AnimatedBG
    {
        /// <summary>
        /// The 3 passed to the base constructor is one more than the highest layer index, 2, that
        /// is given to AddElement below.
        /// </summary>
        public BlueCPUAnimatedBG()
            : base(3)
        {
            
        }

        public override void Initialize()
        {
            AnimatedBackgroundElement elem;

            //background coloring
            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/blue_cpu/blue_cpu_bg");
            AddElement(elem, 0);

            //stuff between the background and foreground
            
            //the little gear
            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/blue_cpu/blue_cpu_gear_1");
            // The last argument is an angle in degrees converted to radians. Here 15 becomes about
            // 0.262 radians, while the two big gears below use 22.5, which is about 0.393.
            elem.SetAnimType(false, true, new Vector2(415, 34), Vector2.Zero, Vector2.Zero, MathHelper.ToRadians(15));
            AddElement(elem, 1);

            //the big gear top right
            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/blue_cpu/blue_cpu_gear_2");
            elem.SetAnimType(false, true, new Vector2(1042, 521), Vector2.Zero, Vector2.Zero, MathHelper.ToRadians(22.5f));
            AddElement(elem, 1);

            //the big gear left center
            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/blue_cpu/blue_cpu_gear_3");
            elem.SetAnimType(false, true, new Vector2(51, 364), Vector2.Zero, Vector2.Zero, MathHelper.ToRadians(22.5f));
            AddElement(elem, 1);

            //shadow
            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/cpu_fg_shadow");
            AddElement(elem, 2);

            // This runs only after every element has been added, so the base initialization sees
            // all five elements.
            base.Initialize();
        }
    }
}

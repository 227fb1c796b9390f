/*
 * Builds an animated backdrop on layer indexes 0 to 3. Layer 0 holds a background image, layer 1
 * holds two brown gear images, layer 2 holds two copies of the gear_01 image, and layer 3 holds a
 * shade image. Each moving element gets a point and an angle through SetAnimType. All six elements
 * are passed to AddElement before base.Initialize runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame.GameScreens
{
    public class BrownGearsAnimatedBG : AnimatedBG
    {
        /// <summary>
        /// The 4 is one more than the highest layer index, 3, that is passed to AddElement below.
        /// </summary>
        public BrownGearsAnimatedBG()
            : base(4)
        {
            
        }

        public override void Initialize()
        {
            AnimatedBackgroundElement elem;

            //background coloring
            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/brown_gears/brown_gear_bg");
            AddElement(elem, 0);

            //stuff between the background and foreground

            //little gear top rgiht
            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/brown_gears/brown_gear_2");
            // The angles on this layer are negative: -12 degrees becomes about -0.209 radians.
            // They have the opposite sign to the positive angles given to the gear_01 elements on
            // layer 2.
            elem.SetAnimType(false, true, new Vector2(1079, 28), Vector2.Zero, Vector2.Zero, MathHelper.ToRadians(-12));
            AddElement(elem, 1);

            //big gear bottom left
            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/brown_gears/brown_gear_1");
            elem.SetAnimType(false, true, new Vector2(134, 625), Vector2.Zero, Vector2.Zero, MathHelper.ToRadians(-10));
            AddElement(elem, 1);

            // gear_01 is added twice, as two separate instances. Their points, (1080, 28) and
            // (134, 625), sit one pixel from and exactly on the points of the two layer 1 gears.
            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/gear_01");
            elem.SetAnimType(false, true, new Vector2(1080, 28), Vector2.Zero, Vector2.Zero, MathHelper.ToRadians(6));
            AddElement(elem, 2);

            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/gear_01");
            // 5 degrees becomes about 0.087 radians, half the size of the -10 given to the big
            // gear at the same point.
            elem.SetAnimType(false, true, new Vector2(134, 625), Vector2.Zero, Vector2.Zero, MathHelper.ToRadians(5));
            AddElement(elem, 2);

            //shadow
            elem = new AnimatedBackgroundElement();
            elem.componentImage = BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/shade");
            AddElement(elem, 3);

            // This runs last, after all six elements have been added.
            base.Initialize();
        }
    }
}

/*
 * Builds a six-layer clockwork background. A static brown backdrop sits on layer 0, four rotating
 * brown gears on layer 1, four rotating metal gears at the same four screen points on layer 2, and
 * a static shade on layer 3, while layers 4 and 5 stay empty. Each rotating element spins about
 * its texture centre at a constant speed in radians per second. base.Initialize runs last to mark
 * the background ready.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CircuitGame.HelperRoutines;


namespace CircuitGame.GameScreens
{
    public class ClockWorkAnimatedBG : AnimatedBG
    {
        public ClockWorkAnimatedBG()
            : base(6)
        {
        }

        public override void Initialize()
        {
            // Bottom Gear
            // full backgroud brown block, static
            var NewBGElement = new AnimatedBackgroundElement();
            // No SetAnimType call follows, so the element stays static and draws unrotated with
            // its top-left at the screen origin.
            NewBGElement.componentImage = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/bg");
            AddElement( NewBGElement, 0 );

            // larger outer gears
            NewBGElement = new AnimatedBackgroundElement();
            NewBGElement.componentImage = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/brown_gears/brown_gear_1");
            // componentImage must be set before SetAnimType, which reads the texture size to place
            // the pivot when rotate is true. The position is where the texture centre lands. At
            // 15°, about 0.2618 rad per second, one full turn takes 24 s.
            NewBGElement.SetAnimType( false, true, new Vector2( 83, 9 ), Vector2.Zero, Vector2.Zero, MathHelper.ToRadians(15) );  // x, y, end
            AddElement( NewBGElement, 1 );

            NewBGElement = new AnimatedBackgroundElement();
            NewBGElement.componentImage = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/brown_gears/brown_gear_2");
            // At 22.5° per second a full turn takes 16 s.
            NewBGElement.SetAnimType( false, true, new Vector2( 1080, 28 ), Vector2.Zero, Vector2.Zero,
                                      MathHelper.ToRadians( 22.5f ) ); // x, y, end
            AddElement( NewBGElement, 1 );

            NewBGElement = new AnimatedBackgroundElement();
            NewBGElement.componentImage = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/brown_gears/brown_gear_1");
            // At 30° per second a full turn takes 12 s.
            NewBGElement.SetAnimType( false, true, new Vector2( 134, 625 ), Vector2.Zero, Vector2.Zero,
                                      MathHelper.ToRadians( 30 )); // x, y, end
            AddElement( NewBGElement, 1 );

            NewBGElement = new AnimatedBackgroundElement();
            NewBGElement.componentImage = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/brown_gears/brown_gear_2");
            NewBGElement.SetAnimType( false, true, new Vector2( 1174, 688 ), Vector2.Zero, Vector2.Zero,
                                      MathHelper.ToRadians(15)); // x, y, end
            AddElement( NewBGElement, 1 );

            // smaller metal gears
            NewBGElement = new AnimatedBackgroundElement();
            NewBGElement.componentImage = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/gear_01");
            // This shares the first brown gear's centre at (83, 9) but turns at 8° per second, 45
            // s per turn. Layer 2 draws after layer 1, so it sits on top. All speeds are positive,
            // so every gear turns the same way.
            NewBGElement.SetAnimType( false, true, new Vector2( 83, 9 ), Vector2.Zero, Vector2.Zero, MathHelper.ToRadians( 8 ))  ;// x, y, end
            AddElement( NewBGElement, 2 );

            NewBGElement = new AnimatedBackgroundElement();
            NewBGElement.componentImage = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/gear_01");
            NewBGElement.SetAnimType( false, true, new Vector2( 1080, 28 ), Vector2.Zero, Vector2.Zero,
                                      MathHelper.ToRadians( 10)); // x, y, end
            AddElement( NewBGElement, 2 );

            NewBGElement = new AnimatedBackgroundElement();
            NewBGElement.componentImage = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/gear_01");
            NewBGElement.SetAnimType( false, true, new Vector2( 134, 625 ), Vector2.Zero, Vector2.Zero,
                                      MathHelper.ToRadians( 15 )); // x, y, end
            AddElement( NewBGElement, 2 );

            NewBGElement = new AnimatedBackgroundElement();
            NewBGElement.componentImage = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/gear_01");
            // At 5° per second this is the slowest gear, 72 s per turn.
            NewBGElement.SetAnimType( false, true, new Vector2( 1174, 688 ), Vector2.Zero, Vector2.Zero,
                                      MathHelper.ToRadians( 5 )); // x, y, end
            AddElement( NewBGElement, 2 );

            NewBGElement = new AnimatedBackgroundElement();
            // The shade draws after both gear layers, over them, static at the origin.
            NewBGElement.componentImage = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture("board/backgrounds/animated/shade");
            AddElement( NewBGElement, 3 );
            

            // This is called after every AddElement, so isInitalized is set only once the layers
            // are filled.
            base.Initialize();
        }
    }
}

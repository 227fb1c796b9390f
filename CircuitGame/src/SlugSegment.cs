/*
 * Places one body segment of a slug creature on the screen. The four static texture arrays are
 * shared by every segment and filled once by LGC, and Initialize takes slot 0 of three of them. So
 * LGC must run before any segment is initialised. updateScreenPosition starts a move toward an
 * evenly spaced point along the parent slug's current graph component.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CircuitGame.HelperRoutines;
namespace CircuitGame
{
    /// <summary>
    /// This is the class which actually slithers around the board, with a series of segments following the head
    /// </summary>
    public class SlugSegment : Segment
    {
        /// <summary>
        /// Lists the single texture name that LGC loads into every array.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            List<string> returnVal = new List<string>();
            returnVal.Add("slug_segment02_fpo");
            return returnVal;
        }

        /// <summary>
        /// The length of each texture array, although LGC fills only index 0.
        /// </summary>
        public static int NUM_SEGMENT_COLORS = 3;
        private static Texture2D[] segmentTextures = null;
        //secondary blank texture, for drawing tertiary and blending
        private static Texture2D[] segmentTexturesSecondary = null;
        //all black silhouette texture, for shadow layer
        private static Texture2D[] segmentTexturesTertiary = null;
        private static Texture2D[] segmentHighlightTextures = null;

        /// <summary>
        /// The base scale is 0.4, and board creatures multiply it by the board's relativeScale, for
        /// example 0.5 gives 0.2.
        /// </summary>
        public SlugSegment(Creature creature, int segNum, float moveTime, Vector2 startPosition)
            : base(creature, segNum, moveTime, startPosition)
        {
            segmentScale = 0.4f;
            if (creature.IsBoardCreature)
            {
                segmentScale *= creature.board.relativeScale;
            }
        }

        /// <summary>
        /// Runs after base.Initialize, so these layer assignments replace any the base sets.
        /// Texture starts as the body layer.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            segmentBodyLayerTexture = segmentTextures[0];
            segmentColorLayerTexture = segmentTexturesSecondary[0];
            segmentShadowLayerTexture = segmentTexturesTertiary[0];
            Texture = segmentBodyLayerTexture;
        }
        /// <summary>
        /// Each array is created and filled only while it is still null, so repeated calls do not
        /// reload textures. All four arrays load the same asset.
        /// </summary>
        public static void LGC(ContentManager content, GraphicsDevice graphics)
        {
            if (segmentTextures == null)
            {
                segmentTextures = new Texture2D[NUM_SEGMENT_COLORS];
                segmentTextures[0] = CommonFileRoutines.BackgroundAssetLoader.GetTexture("slug_segment02_fpo");                
            }
            if (segmentTexturesSecondary == null)
            {
                segmentTexturesSecondary = new Texture2D[NUM_SEGMENT_COLORS];
                segmentTexturesSecondary[0] = CommonFileRoutines.BackgroundAssetLoader.GetTexture("slug_segment02_fpo");
            }
            if (segmentTexturesTertiary == null)
            {
                segmentTexturesTertiary = new Texture2D[NUM_SEGMENT_COLORS];
                segmentTexturesTertiary[0] = CommonFileRoutines.BackgroundAssetLoader.GetTexture("slug_segment02_fpo");
            }
            if (segmentHighlightTextures == null)
            {
                segmentHighlightTextures = new Texture2D[NUM_SEGMENT_COLORS];
                segmentHighlightTextures[0] = CommonFileRoutines.BackgroundAssetLoader.GetTexture("slug_segment02_fpo");
            }
        }

        /// <summary>
        /// Does nothing while a move is in progress. The parent must be a Slug, and if it has no
        /// current graph component, only the delay and start position change and moving stays
        /// false.
        /// </summary>
        public override void updateScreenPosition(float delay)
        {
            if (!moving)
            {
                moveDelay = delay;
                moveStartScreenPosition = screenPosition;
                Slug parentSlug = (Slug)parentCreature;
                if (parentSlug.currentGraphComp != null)
                {
                    // The fraction is (segNum + 1) / (segment count + 1). With 3 segments this
                    // gives 0.25, 0.5 and 0.75, so no segment sits at either end.
                    moveGoalScreenPosition =
                        parentSlug.currentGraphComp.getLinearScreenPosition((float)(segNum + 1) / (float)(parentCreature.segments.Length + 1));
                    //call ScreenSafe before sending to graphics engine
                    moveGoalScreenPosition = ScreenSafe.MakeScreenSafe(moveGoalScreenPosition);
                    moving = true;
                    // The move covers goal minus current position, and its time counter and
                    // post-move delay counter are reset here.
                    moveDistanceTotal = moveGoalScreenPosition - screenPosition;
                    moveTimeCounter = 0.0f;
                    moveDelayPostCounter = moveDelayPost;
                }
            }
        }
    }
}

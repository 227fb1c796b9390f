/*
 * Places short-lived traps on the board that catch an opposing worm or, in puzzle mode, a search
 * line, plus a bomb variant that explodes into shrapnel. A pellet is built with its owner and life
 * span, takes its colour in Initialize and becomes live in activate, which copies the owner's
 * position and receives the searchers it may catch. While it is enabled, each Update advances its
 * life timer and runs Search, and catching something starts the timer again. The timer's callback,
 * destroy, releases what is held and restores searcher colours. The bomb rebinds its timer to its
 * own destroy, which also kills what it holds, launches four shrapnel searchers and plays a burst
 * animation.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame
{
    /// <summary>
    /// Each pellet holds at most one trapped searcher and one trapped worm at a time; the texture,
    /// origin and glitch effect are static and shared by every pellet.
    /// </summary>
    public class StickyPellet
    {
                
        #region Fields
        /// <summary>
        /// Centre of the shared texture, kept in step by the Texture setter.
        /// </summary>
        public static Vector2 origin = Vector2.Zero;
        public static Texture2D texture = null;
        public static Texture2D stuckTexture;
        static Random rand = new Random();
        public bool enabled;

        public Vector2 screenPosition = Vector2.Zero;
        protected Timer lifeSpan;
        public Vector2 boardPosition;

        private float radius = 10;
        private float radiusOffset = 0;

        protected float scale = 1f;
        private static GlitchEffect glitchEffect;
        public Color color = Color.BlueViolet;

        protected SearchLine trappedSearcher;
        protected Tom trappedWorm;

        public Node node;
        /// <summary>
        /// The worm that laid the pellet: it is never trapped by it, supplies its colour and start
        /// position, and receives its interaction messages.
        /// </summary>
        public Tom  owner;
        protected Board board;
        /// <summary>
        /// Null until activate assigns it; both Search in puzzle mode and destroy read it.
        /// </summary>
        protected List<SearchLine> targetSearchers;

        protected float initialLifeSpan;
        /// <summary>
        /// True while a worm or searcher is held; Draw hides the pellet sprite during that time.
        /// </summary>
        protected bool somethingTrapped;
        #endregion

        #region Properties
        /// <summary>
        /// Setting the texture also recentres origin using integer division, so a 65 by 48 texture
        /// gives an origin of (32, 24).
        /// </summary>
        public static Texture2D Texture
        {
            set
            {
                texture = value;
                origin = new Vector2(texture.Width / 2, texture.Height / 2);
            }
            get { return texture; }
        }
        /// <summary>
        /// Converts between the centre-based screenPosition and a top-left corner using the shared
        /// texture's size, so Texture must be set first.
        /// </summary>
        public Vector2 screenPositionTL
        {
            get { return new Vector2(screenPosition.X - texture.Width / 2, screenPosition.Y - texture.Height / 2); }
            set { screenPosition = new Vector2(value.X + texture.Width / 2, value.Y + texture.Height / 2); }
        }

        #endregion

        /// <summary>
        /// The same two names that LGC loads from BackgroundAssetLoader.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            List<string> assets = new List<string>();

            assets.Add("Glitch_01");
            assets.Add("spiderweb");

            return assets;
        }

        /// <summary>
        /// The timer is bound to this class's destroy, and the pellet stays disabled until activate
        /// starts it.
        /// </summary>
        public StickyPellet(Tom worm, float lifeSpan, Board board)
        {
            initialLifeSpan = lifeSpan;
            somethingTrapped = false;
            owner = worm;
            this.lifeSpan = new Timer(lifeSpan, destroy);
            this.board = board;
        }
        /// <summary>
        /// Skips the life timer to its end and reports the pellet to its owner as destroyed.
        /// </summary>
        public void Destroy()
        {
            lifeSpan.skipToEnd();
            owner.InteractionMessage(Tom.MessageTypeEnum.EnemyDestroyed);
        }

        /// <summary>
        /// Releases whatever is held, gives searchers back their start colour and clears the target
        /// list; activate must have run first, because targetSearchers is read here.
        /// </summary>
        protected void destroy()
        {
            enabled = false;
            if (trappedSearcher != null)
            {
                trappedSearcher.unTrap();
                trappedSearcher.color = trappedSearcher.startColor;
                trappedSearcher = null;
            }
            if (trappedWorm != null)
            {
                trappedWorm.unTrap();
                trappedWorm = null;
            }
            foreach (SearchLine searcher in targetSearchers)
            {
                searcher.color = searcher.startColor;
            }
            targetSearchers.Clear();
            somethingTrapped = false;
        }

        public virtual void Initialize()
        {
            color = owner.tomCoreInfo.playerColor;
        }

        /// <summary>
        /// Loads the shared assets once: the null check on Texture makes later calls do nothing,
        /// and assigning Texture also sets origin.
        /// </summary>
        public static void LGC(ContentManager content, GraphicsDevice graphics)
        {
            if (StickyPellet.Texture == null)
            {
                Texture = BackgroundAssetLoader.GetTexture("Glitch_01");
                stuckTexture = BackgroundAssetLoader.GetTexture("spiderweb");
                glitchEffect = new GlitchEffect(graphics, content, false);
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            if (enabled)
            {
                lifeSpan.Update(gameTime);
                Search();
            }
        }

        public virtual void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (enabled && !somethingTrapped)
            {
                // Fraction of life left; the next line maps it from 0..1 to 0.5..1, so a pellet at
                // half life draws with 0.75 and one about to expire with 0.5.
                float lifeScale = lifeSpan.getTimeLeft() / initialLifeSpan;
                lifeScale = lifeScale * .5f + .5f;

                glitchEffect.Draw(spriteBatch, texture, screenPosition, origin, lifeScale, 0, scale * GlobalSettings.boardScale,
                    SpriteEffects.None, color, gameTime, Matrix.Identity);
            }
        }

        /// <summary>
        /// Places the pellet at the owner's current screen and board positions and starts its life;
        /// trappedWorm is not cleared here.
        /// </summary>
        public void activate(List<SearchLine> searchers)
        {
            targetSearchers = searchers;
            lifeSpan.StartTimer();
            enabled = true;
            screenPosition = owner.ScreenPosition;
            boardPosition =  owner.BoardPosition;
            trappedSearcher = null;
        }

        public void Search()
        {
            if (enabled)
            {
                // Worms are caught in every mode except Puzzle, and searchers only in Puzzle.
                if (trappedWorm == null && GlobalSettings.gameMode != GameMode.Puzzle)
                {
                    foreach (Tom worm in board.wormGame.worms)
                    {
                        if ((Object)worm != (Object)owner)
                        {
                            // Example with radius 10 and offset 0: a worm 6 and 8 units away is
                            // exactly 10 away and escapes, while one 6 and 7 away, about 9.2, is
                            // caught.
                            Vector2 diff = worm.ScreenPosition - screenPosition;
                            float distance = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);
                            // Trap radius is 10 plus offset in screen units; only the first worm
                            // trapped is held.
                            if (trappedWorm == null && distance < radius + radiusOffset)
                            {
                                trapWorm(worm);
                            }
                        }
                    }
                }
                if (trappedWorm == null && GlobalSettings.gameMode == GameMode.Puzzle)
                {
                    // Runs backwards because trap removes the caught searcher from
                    // targetSearchers; removing at index i leaves the lower indices, not yet
                    // visited, in place.
                    for (int i = targetSearchers.Count - 1; i >= 0; i--)
                    {
                        SearchLine searcher = targetSearchers[i];
                        Vector2 diff = searcher.ScreenPositionC - screenPosition;
                        float distance = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);
                        if (trappedSearcher == null)
                        {
                            // Omega searchers are never caught here, though they can still collide
                            // with a searcher that is already held, in the branch below.
                            if (searcher.variant != QuabeTo.SpiderVariantEnum.Omega && distance < radius + radiusOffset && searcher.enabled)
                            {
                                trap(searcher);
                            }
                        }
                        else if (trappedSearcher != null && distance < radius + radiusOffset && searcher.enabled)
                        {
                            // A second enabled searcher that reaches the pellet while one is held
                            // destroys both, each passed the other, and ends the pellet. The held
                            // searcher left targetSearchers when it was caught, so it cannot meet
                            // itself here.
                            trappedSearcher.destroy(boardPosition, searcher, color);
                            searcher.destroy(boardPosition, trappedSearcher, color);
                            Destroy();

                            // Awards the achievement only on the fifth level of area three in the
                            // multiplayer campaign, once no search line on the board is enabled.
                            if (GlobalSettings.gameMode == GameMode.Puzzle &&
                                GlobalSettings.currentCampaignType == CampaignTypeEnum.MultiPlayerCampaign &&
                                board != null && board.area == Area.AreaThree && board.relativeLevelNum == 5 &&
                                board.searchLines != null && board.searchLines.TrueForAll(AllDisabled))
                            {
                                GameStateData.AchievementManagement.AwardAchievement(GameStateData.AchievementManagement.AchievementTypeEnum.DestroyAllDrones3_6MP);
                            }
                        }
                    }
                }
            }
        }

        private bool AllDisabled(SearchLine searcher)
        {
            return !searcher.enabled;
        }

        /// <summary>
        /// Catches a searcher: colours it, notifies the owner, removes it from the target list so
        /// the backward loop in Search stays valid, and starts the life timer again.
        /// </summary>
        public virtual void trap(SearchLine searcher)
        {
            GameAudio.PlaySFX(SFXtracks.StuckOnSticky);
            searcher.trap(color);
            owner.InteractionMessage(Tom.MessageTypeEnum.EnemyGotStuck);
            trappedSearcher = searcher;
            targetSearchers.Remove(searcher);
            somethingTrapped = true;
            lifeSpan.StartTimer();
        }
        /// <summary>
        /// Catches a worm the same way; worms are not kept in any target list, so nothing is
        /// removed.
        /// </summary>
        public virtual void trapWorm(Tom worm)
        {
            GameAudio.PlaySFX(SFXtracks.StuckOnSticky);
            worm.trap(this, color);
            owner.InteractionMessage(Tom.MessageTypeEnum.EnemyGotStuck);
            trappedWorm = worm;
            somethingTrapped = true;
            lifeSpan.StartTimer();
        }
    }

    /// <summary>
    /// A pellet that explodes: its timer calls the bomb's own destroy, which kills what it holds
    /// and launches four shrapnel searchers, then a burst animation plays and its end disables the
    /// bomb.
    /// </summary>
    public class StickyBomb : StickyPellet
    {
        /// <summary>
        /// Generates a CreatureDeathEvent event whenever a trapped worm is killed.
        /// </summary>
        public static event CreatureDeath CreatureDeathEvent;

        public AnimSprite stickyBombBurstAnim;
        public List<StickyBombSearcher> shrapnelSearchers = new List<StickyBombSearcher>();
        /// <summary>
        /// The life left once something is caught; trap and trapWorm cut the remaining time down to
        /// this value.
        /// </summary>
        private float stuckExplosionDelay = 1;

        /// <summary>
        /// Reassigned four times in the constructor, so afterwards it holds (-shrapnelSpeed, 0),
        /// and that is the vector destroy passes to wormDied.
        /// </summary>
        Vector2 shrapnelSpeedVec;
        float shrapnelSpeed = GlobalSettings.shrapnelVelocity;
        
        public StickyBomb(Tom worm, float lifeSpan, Board board)
            : base(worm, lifeSpan, board)
        {
            // The base constructor bound its timer to StickyPellet.destroy, and StickyBomb.destroy
            // hides that method rather than overriding it, so the timer is rebuilt here to call
            // the bomb's version. this.lifeSpan is the field, and lifeSpan alone is the float
            // parameter.
            this.lifeSpan = new Timer(lifeSpan, destroy);

            // Initialize shrapnelSearchers
            shrapnelSpeedVec = new Vector2(0, shrapnelSpeed);
            // boardPosition still holds its default value here; destroy later sets each searcher's
            // start position to the spot where the bomb went off. The four directions are +Y, -Y,
            // +X and -X.
            shrapnelSearchers.Add(new StickyBombSearcher(board, board.wormGame.worms, boardPosition, shrapnelSpeedVec, owner));
            shrapnelSpeedVec = new Vector2(0, -shrapnelSpeed);
            shrapnelSearchers.Add(new StickyBombSearcher(board, board.wormGame.worms, boardPosition, shrapnelSpeedVec, owner));
            shrapnelSpeedVec = new Vector2(shrapnelSpeed, 0);
            shrapnelSearchers.Add(new StickyBombSearcher(board, board.wormGame.worms, boardPosition, shrapnelSpeedVec, owner));
            shrapnelSpeedVec = new Vector2(-shrapnelSpeed, 0);
            shrapnelSearchers.Add(new StickyBombSearcher(board, board.wormGame.worms, boardPosition, shrapnelSpeedVec, owner));

            // Initialize stickyBombBurstAnim
            float burstTime = 300f / (float)Math.Abs(shrapnelSpeed);

            // burstTime is 300 divided by the magnitude of the shrapnel speed, and half of it goes
            // to the animation: a speed of 600 gives 0.5 and then 0.25.
            stickyBombBurstAnim = new AnimSprite(BackgroundAssetLoader.GetTexture("board/tile_killer/kt_burst_ss"), null, -1, 435, 435, .5f * burstTime, null);
        }

        /// <summary>
        /// Adds the four shrapnel searchers to the board's search lines as the Standard variant,
        /// disabled until the explosion; a second call would add them again.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            foreach (StickyBombSearcher searcher in shrapnelSearchers)
            {
                board.searchLines.Add(searcher);
                board.searchLines[board.searchLines.Count - 1].setVariant(QuabeTo.SpiderVariantEnum.Standard);
                searcher.enabled = false;
            }
        }

        /// <summary>
        /// Disabled worms are ignored, and a caught worm leaves the bomb only stuckExplosionDelay
        /// of life.
        /// </summary>
        public override void trapWorm(Tom worm)
        {
            if (worm.isEnabled())
            {
                base.trapWorm(worm);
                lifeSpan.setTimeLeft(stuckExplosionDelay);
                somethingTrapped = true;
            }
        }

        public override void trap(SearchLine searcher)
        {
            base.trap(searcher);
            // Set after base.trap, which calls StartTimer, so the shortened time is what remains.
            lifeSpan.setTimeLeft(stuckExplosionDelay);
        }

        /// <summary>
        /// Hides StickyPellet.destroy instead of overriding it, so only the timer built in this
        /// class's constructor reaches this version.
        /// </summary>
        protected void destroy()
        {
            if (stickyBombBurstAnim != null)
            {
                // enabled stays true while the burst plays; BurstAnimationDone clears it when the
                // animation ends.
                stickyBombBurstAnim.PlayOnce(BurstAnimationDone);
            }
            if (trappedSearcher != null)
            {
                trappedSearcher.unTrap();
                // A held searcher is destroyed against itself, because nothing else collided with
                // it.
                trappedSearcher.destroy(boardPosition, trappedSearcher, color);
                trappedSearcher.color = trappedSearcher.startColor;
                trappedSearcher = null;
            }
            if (trappedWorm != null)
            {
                trappedWorm.unTrap();
                // Reports the death to the game, then raises CreatureDeathEvent for the caught
                // worm.
                board.wormGame.wormDied(trappedWorm, shrapnelSpeedVec);
                DeathEventArgs eventArgs = new DeathEventArgs(trappedWorm);
                CreatureDeathEvent(this, eventArgs);
                trappedWorm = null;
            }
            foreach (SearchLine searcher in targetSearchers)
            {
                searcher.color = searcher.startColor;
            }
            targetSearchers.Clear();

            // Launch: each shrapnel searcher is reinitialised, enabled and placed at the bomb's
            // screen and board position.
            foreach (StickyBombSearcher searcher in shrapnelSearchers)
            {
                searcher.Initialize();
                searcher.enabled = true;
                searcher.screenPosition = screenPosition;
                searcher.startBoardPosition = boardPosition;
            }

            //Set up target searchers for the newly created shrapnel

            foreach (Tom tom in board.wormGame.worms)
                foreach (StickyBomb stick in tom.pellets)
                    stick.updateTargetSearchers();

            // Only the trap flag is cleared here; the bomb stays enabled, so Update keeps running,
            // until the burst ends.
            somethingTrapped = false;
            GameAudio.PlaySFX(SFXtracks.GlitchBombExplode);
        }

        /// <summary>
        /// Replaces the targets with the searchers the board reports as passing the bomb's node, so
        /// shrapnel enabled in destroy can be picked up.
        /// </summary>
        public void updateTargetSearchers()
        {
            targetSearchers = board.getSearchersThatPass(board.getNode(boardPosition));
        }

        /// <summary>
        /// Advances the burst before the base update, which ages the pellet and searches only while
        /// it is enabled.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (stickyBombBurstAnim.playing)
            {
                stickyBombBurstAnim.Update(gameTime);
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// While the burst plays it replaces the pellet sprite and is drawn at the bomb's position,
        /// in the bomb's colour and at board scale.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (stickyBombBurstAnim.playing)
            {
                spriteBatch.Draw(stickyBombBurstAnim.currentTexture, screenPosition, stickyBombBurstAnim.SourceRect, color, 0, stickyBombBurstAnim.Origin, scale * GlobalSettings.boardScale, SpriteEffects.None, 0);
            }
            else { base.Draw(spriteBatch, gameTime); }
        }

        /// <summary>
        /// Callback given to PlayOnce in destroy; disabling the bomb here stops the base update and
        /// drawing.
        /// </summary>
        private void BurstAnimationDone()
        {
            enabled = false;
        }
    }
}

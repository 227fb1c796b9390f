/*
 * Runs the credits as a timed state machine: each category's title and names fade in on one half
 * of the screen while the shared picture viewer shows images on the other half, hold, fade out,
 * and then swap sides. Update counts currentTransitionTimer down and moves between the
 * timer-driven states, while the overlay states wait for the picture viewer's OverlayFadedOutDone
 * and OverlayFadedInDone events, whose handlers pick the next category or switch to the ending
 * logo. Every tint that Draw uses is recomputed by the transitionAlpha setter. After the last
 * category the logo fades in, holds, and fades out with the music, and Done then restores the
 * viewer, background and music before exiting.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CircuitGame.HelperRoutines;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CircuitGame.OtherScreens
{
    public class CreditsScreen : GameScreen
    {
#region Fields
        /// <summary>
        /// States of the sequence. Update advances the timed ones, while OverlayFadeOut,
        /// OverlayFinalFadeOut and OverlayFadeIn have no case there and change only when a picture
        /// viewer event handler runs.
        /// </summary>
        private enum TransitionStateEnum
        {
            FirstFadeIn,
            Holding,
            HoldingEndingScreen,
            FadingIn,
            FadingOut,
            CategoryFadeOut,
            FinalFadeOut,
            OverlayFadeOut,
            OverlayFinalFadeOut,
            OverlayFadeIn,
            EndingScreenFadeIn
        }
        /// <summary>
        /// Declaration order is display order: currentCategory is an int cast to this enum to pick
        /// the title and name list, running from 0 up to the member count minus one.
        /// </summary>
        private enum CreditCategoryEnum
        {
            BigPeople,
            Development,
            Art,
            Animation,
            Audio,
            Misc,
            Misc2,
            SpecialThanks1,
            SpecialThanks2,
            SpecialThanks3,
            SpecialThanks4,
            LovingMemory
        }

        private const float OFFSET_FROM_EDGE = 80;
        /// <summary>
        /// Vertical gap in pixels below the title, used both by the layout estimate and by Draw.
        /// </summary>
        private const float SPACE_AFTER_TITLE = 70;
        /// <summary>
        /// Step in pixels between name lines in Draw; the layout estimate also adds it once per
        /// name.
        /// </summary>
        private const float SPACING_BETWEEN_NAMES = 50;

        // transitions for the bouncing
        private const double DURATION_FADEIN_FIRST = 2.5d;
        private const double DURATION_FADEIN_NORMAL = 2d;
        private const double DURATION_FADEOUT_NORMAL = 1d;
        // transitions for the ending
        private const double DURATION_FADEOUT_FINAL = 3d;
        private const double DURATION_FADEIN_OVERLAY = 1d;
        // transitions in movement
        private const double DURATION_HOLD_CATEGORY = 4d;
        private const double DURATION_HOLD_ENDINGSCREEN = 4d;

        private const bool SHOW_DROPSHADOW = true;

        // properties
        public Direction creditsSide { get { return _creditsSide; } set { _creditsSide = value; } }
        /// <summary>
        /// The setter rebuilds the name, title and shadow tints from their base colours each time,
        /// puts the new alpha in each, and passes them through
        /// CommonGraphicRoutines.PreMultiplyAlpha. Starting from the base colours keeps earlier
        /// adjustments from carrying into the next value. Values above 255 wrap when cast to byte,
        /// so callers keep it in 0 to 255.
        /// </summary>
        public int transitionAlpha
        {
            get { return _transitionAlpha; }
            set
            {
                _transitionAlpha = value;
                currentNameTint = nameTint;
                currentTitleTint = titleTint;
                shadowTint = Color.Black;
                currentNameTint.A = (byte)value;
                currentTitleTint.A = (byte)value;
                shadowTint.A = (byte)value;
                currentNameTint = CommonGraphicRoutines.PreMultiplyAlpha(currentNameTint);
                currentTitleTint = CommonGraphicRoutines.PreMultiplyAlpha(currentTitleTint);
                shadowTint = CommonGraphicRoutines.PreMultiplyAlpha(shadowTint);
            }
        }
        // events
        public event EventHandler DoneEvent;
        
        #endregion

#region Local
        /// <summary>
        /// Side of the screen the text block takes; the picture viewer is opened on the other side,
        /// and NextCategory flips this for each new category.
        /// </summary>
        private Direction _creditsSide = Direction.Left;
        /// <summary>
        /// Filled in Initialize with one list per category. Draw and the layout look lists up by
        /// casting currentCategory, so every enum member needs a key or the lookup throws.
        /// </summary>
        private Dictionary<CreditCategoryEnum, List<string>> categoryNameDict = new Dictionary<CreditCategoryEnum, List<string>>();
        /// <summary>
        /// -1 means no category page is showing, both before Start and during the ending logo;
        /// Update and Draw branch on whether this is negative.
        /// </summary>
        private int currentCategory = -1;
        private string categoryTitle = string.Empty;
        private Vector2 categoryTitlePosition = Vector2.Zero;
        private Vector2 nameListStartingPosition = Vector2.Zero;
        /// <summary>
        /// Base colours for the transitionAlpha setter; the current tints below are derived copies
        /// carrying the fade alpha.
        /// </summary>
        private Color titleTint = new Color(170, 170, 170);
        private Color nameTint = new Color(100, 100, 100);
        private Color currentTitleTint = Color.White;
        private Color currentNameTint = Color.White;
        private Color shadowTint = Color.Black;
        /// <summary>
        /// Names draw at three quarters of the font size, and the layout scales measured name
        /// widths and heights by the same factor.
        /// </summary>
        float nameScale = 0.75f;

        int _transitionAlpha;
        /// <summary>
        /// Stays 0 until the ending begins, so Done leaves the music volume alone when the credits
        /// are skipped earlier.
        /// </summary>
        float originalBGMVolume;
        float currentBGMVolume;
        /// <summary>
        /// Amount taken off the music volume on each Update during FinalFadeOut.
        /// </summary>
        float volumeDimFactor;
        /// <summary>
        /// Seconds left in the current state; each state loads it on entry and Update counts it
        /// down.
        /// </summary>
        private double currentTransitionTimer;
        private ScreenManager screenManager;
        private Texture2D logoTexture;
        private TransitionStateEnum currentTransitionState;
        /// <summary>
        /// When true, Done stops the credits music without starting the stage track.
        /// </summary>
        private bool openedFromStory;
        #endregion

#region Initialization
        /// <summary>
        /// Switches to the credits music as soon as the screen is built; the first-fade state set
        /// here is set again by Start.
        /// </summary>
        public CreditsScreen(bool openedFromStory) : base()
        {
            GameAudio.StopCurrentBGM();
            GameAudio.PlayBGM(BGMtracks.BGMCredits);
            this.openedFromStory = openedFromStory;
            screenManager = ScreenManager.GetInstance();
            currentTransitionState = TransitionStateEnum.FirstFadeIn;
            currentTransitionTimer = DURATION_FADEIN_FIRST;
            CommonScreenLoads.InitalizePictureViewer(640);
        }

        /// <summary>
        /// Lists must be filled before Start, because Start measures the first category's title and
        /// names to place them. The handlers subscribed here are removed again in Done.
        /// </summary>
        public override void Initialize()
        {
            // create the lists that will hold the names in the categories
            categoryNameDict.Add(CreditCategoryEnum.BigPeople, new List<string>());
            categoryNameDict.Add(CreditCategoryEnum.Development, new List<string>());
            categoryNameDict.Add(CreditCategoryEnum.Art, new List<string>());
            categoryNameDict.Add(CreditCategoryEnum.Animation, new List<string>());
            categoryNameDict.Add(CreditCategoryEnum.Audio, new List<string>());
            categoryNameDict.Add(CreditCategoryEnum.Misc, new List<string>());
            categoryNameDict.Add(CreditCategoryEnum.Misc2, new List<string>());
            categoryNameDict.Add(CreditCategoryEnum.SpecialThanks1, new List<string>());
            categoryNameDict.Add(CreditCategoryEnum.SpecialThanks2, new List<string>());
            categoryNameDict.Add(CreditCategoryEnum.SpecialThanks3, new List<string>());
            categoryNameDict.Add(CreditCategoryEnum.SpecialThanks4, new List<string>());
            categoryNameDict.Add(CreditCategoryEnum.LovingMemory, new List<string>());
            // fill the lists
            categoryNameDict[CreditCategoryEnum.Development].Add("Owen Ward");
            categoryNameDict[CreditCategoryEnum.Development].Add("Milo Hart");
            categoryNameDict[CreditCategoryEnum.Development].Add("Victor Dunne");
            categoryNameDict[CreditCategoryEnum.Development].Add("Nadia Frost");
            categoryNameDict[CreditCategoryEnum.Art].Add("Clara Lindqvist");
            categoryNameDict[CreditCategoryEnum.Art].Add("Dean Brandt");
            categoryNameDict[CreditCategoryEnum.Art].Add("Felix Orwell");
            categoryNameDict[CreditCategoryEnum.Art].Add("Rico Salazar");
            categoryNameDict[CreditCategoryEnum.Art].Add("Greta Vance");
            categoryNameDict[CreditCategoryEnum.Animation].Add("Colin Reyes");
            categoryNameDict[CreditCategoryEnum.Animation].Add("Wesley Alan Ford");
            categoryNameDict[CreditCategoryEnum.Animation].Add("Powerhouse Animation");
            categoryNameDict[CreditCategoryEnum.Animation].Add("Lucas Tanaka");
            categoryNameDict[CreditCategoryEnum.Animation].Add("Irene Blake");
            categoryNameDict[CreditCategoryEnum.Audio].Add("Noel Forbes");
            categoryNameDict[CreditCategoryEnum.Audio].Add("Derek Mallory");
            categoryNameDict[CreditCategoryEnum.Audio].Add("Gavin Price");
            categoryNameDict[CreditCategoryEnum.Misc].Add("Paul Ferraro");
            categoryNameDict[CreditCategoryEnum.Misc].Add("Ned Kowal");
            categoryNameDict[CreditCategoryEnum.Misc].Add("Harold Quill");
            categoryNameDict[CreditCategoryEnum.Misc].Add("Elias Booker");
            categoryNameDict[CreditCategoryEnum.Misc].Add("Walt Dorsey");
            categoryNameDict[CreditCategoryEnum.Misc2].Add("Arthur Neil Crane");
            categoryNameDict[CreditCategoryEnum.Misc2].Add("Boris Lindemann");
            categoryNameDict[CreditCategoryEnum.Misc2].Add("Silas Price");
            categoryNameDict[CreditCategoryEnum.Misc2].Add("Vernon Ashby");
            categoryNameDict[CreditCategoryEnum.Misc2].Add("Yuki Harada");
            categoryNameDict[CreditCategoryEnum.SpecialThanks1].Add("IGN Indie Open House");
            categoryNameDict[CreditCategoryEnum.SpecialThanks1].Add("Ezra Holt");
            categoryNameDict[CreditCategoryEnum.SpecialThanks1].Add("Nils Ekholm");
            categoryNameDict[CreditCategoryEnum.SpecialThanks1].Add("Bindies");
            categoryNameDict[CreditCategoryEnum.SpecialThanks1].Add("Humble Bundle");
            categoryNameDict[CreditCategoryEnum.SpecialThanks1].Add("Microsoft");
            categoryNameDict[CreditCategoryEnum.SpecialThanks2].Add("Martin Gale");
            categoryNameDict[CreditCategoryEnum.SpecialThanks2].Add("Jordan Pike");
            categoryNameDict[CreditCategoryEnum.SpecialThanks2].Add("Interabang Entertainment");
            categoryNameDict[CreditCategoryEnum.SpecialThanks2].Add("Curtis & Mara Novak");
            categoryNameDict[CreditCategoryEnum.SpecialThanks2].Add("Gary Wheeler");
            categoryNameDict[CreditCategoryEnum.SpecialThanks2].Add("Rene Gagnon");
            categoryNameDict[CreditCategoryEnum.SpecialThanks3].Add("The Brandt Family");
            categoryNameDict[CreditCategoryEnum.SpecialThanks3].Add("Tessa Morrow");
            categoryNameDict[CreditCategoryEnum.SpecialThanks3].Add("Kyle Ward");
            categoryNameDict[CreditCategoryEnum.SpecialThanks3].Add("Laura Ward");
            categoryNameDict[CreditCategoryEnum.SpecialThanks3].Add("Roy Forbes and Ada Sterling");
            categoryNameDict[CreditCategoryEnum.SpecialThanks4].Add("All our Friends Turned Playtesters");
            categoryNameDict[CreditCategoryEnum.SpecialThanks4].Add("All our Fans and Supporters");
            categoryNameDict[CreditCategoryEnum.SpecialThanks4].Add("Our lil' Poppy Gremlin");
            categoryNameDict[CreditCategoryEnum.SpecialThanks4].Add("Mom and Dad");
            // insert a list for in loving memory of
            categoryNameDict[CreditCategoryEnum.LovingMemory].Add("Dale Whitman");

            // load the picture viewer
            CommonScreenLoads.ShowPictureViewer(Direction.Right, true, PictureViewerScriptBuilder.CreditsScript);
            // The viewer is shared through CommonScreenLoads, so Done puts these two settings back
            // to Scripted and false when the screen leaves.
            CommonScreenLoads.PictureViewer.currentViewerImageStyle = ViewerImageStyleEnum.Triggered;
            CommonScreenLoads.PictureViewer.fadeOverlayWithImage = true;
            CommonScreenLoads.PictureViewer.OverlayFadedOutDone += new EventHandler(PictureViewer_OverlayFadedOutDone);
            CommonScreenLoads.PictureViewer.OverlayFadedInDone += new EventHandler(PictureViewer_OverlayFadedInDone);

            // get the ball rollin'
            Start();
            base.Initialize();
        }

        public override void LoadContent()
        {
            // Logo shown by Draw in the three ending states.
            logoTexture = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture("story_images/Splash_misfits");
            base.LoadContent();
        }

        #endregion

#region Updating & Rendering

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            // A confirm or a cancel press skips the rest of the credits at once through the same
            // Done used at the natural end.
            if (input.PlayerInputConfirm(true, null, out playerIndex) || input.PlayerInputCancel(true, null, out playerIndex))
                Done();
            base.HandleInput(input);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Category pages; the picture viewer is updated only in this branch, not during the
            // ending logo.
            if (currentCategory >= 0)
            {
                CommonScreenLoads.PictureViewer.Update(gameTime);
                currentTransitionTimer -= gameTime.ElapsedGameTime.TotalSeconds;

                switch (currentTransitionState)
                {
                    case TransitionStateEnum.FirstFadeIn:
                        if (currentTransitionTimer <= 0)
                        {
                            currentTransitionTimer = DURATION_HOLD_CATEGORY;
                            currentTransitionState = TransitionStateEnum.Holding;
                            transitionAlpha = 255;
                        }
                        else
                            transitionAlpha = (int)(((DURATION_FADEIN_FIRST - currentTransitionTimer) / DURATION_FADEIN_FIRST) * 255);
                        break;

                    case TransitionStateEnum.Holding:
                        if (currentTransitionTimer <= 0)
                        {
                            if (currentCategory < categoryNameDict.Count)
                            {
                                currentTransitionTimer = DURATION_FADEOUT_NORMAL;
                                currentTransitionState = TransitionStateEnum.FadingOut;
                                // Starts the image fade-out together with the text; once the
                                // viewer raises OverlayFadedOutDone, its handler moves on.
                                CommonScreenLoads.PictureViewer.TriggerFadeOutCurrentImage(true);
                            }
                            else
                            {
                                currentTransitionTimer = DURATION_FADEOUT_FINAL;
                                currentTransitionState = TransitionStateEnum.CategoryFadeOut;
                                CommonScreenLoads.PictureViewer.TriggerFadeOutCurrentImage(true);
                            }

                        }
                        break;

                    case TransitionStateEnum.FadingOut:
                        if (currentTransitionTimer <= 0)
                        {
                            // The index moves on while the text alpha is 0, so the new name list
                            // is hidden until NextCategory lays it out and the fade-in begins.
                            currentCategory++;
                            if (currentCategory < categoryNameDict.Count)
                            {
                                transitionAlpha = 0;
                                if (currentCategory + 1 <= categoryNameDict.Count)
                                    currentTransitionState = TransitionStateEnum.OverlayFadeOut;
                                else
                                    currentTransitionState = TransitionStateEnum.OverlayFinalFadeOut;
                            }
                            else // last category
                            {
                                // Past the last category the index is pulled back to the last
                                // valid one, so Draw's dictionary lookup still finds a list, and
                                // OverlayFinalFadeOut makes the faded-out handler go to the ending
                                // instead of NextCategory.
                                currentCategory = categoryNameDict.Count - 1;
                                currentTransitionTimer = DURATION_FADEOUT_FINAL;
                                currentTransitionState = TransitionStateEnum.OverlayFinalFadeOut;
                            }
                        }
                        else
                            transitionAlpha = (int)(((currentTransitionTimer / DURATION_FADEOUT_NORMAL)) * 255);
                        break;

                    case TransitionStateEnum.FadingIn:
                        if (currentTransitionTimer <= 0)
                        {
                            currentTransitionTimer = DURATION_HOLD_CATEGORY;
                            currentTransitionState = TransitionStateEnum.Holding;
                            transitionAlpha = 255;
                        }
                        else
                            transitionAlpha = (int)((1 - (currentTransitionTimer / DURATION_FADEIN_NORMAL)) * 255);
                        break;

                    case TransitionStateEnum.CategoryFadeOut:
                        if (currentTransitionTimer <= 0)
                        {
                            currentCategory = -1;
                            transitionAlpha = 0;
                            currentTransitionTimer = DURATION_FADEIN_NORMAL;
                            currentTransitionState = TransitionStateEnum.EndingScreenFadeIn;
                        }
                        else
                            transitionAlpha = (int)(((currentTransitionTimer / DURATION_FADEOUT_FINAL)) * 255);
                        break;
                }
            }
            else
            {
                // Ending logo branch, reached after the faded-out handler sets currentCategory to
                // -1.
                currentTransitionTimer -= gameTime.ElapsedGameTime.TotalSeconds;

                switch (currentTransitionState)
                {
                    case TransitionStateEnum.EndingScreenFadeIn:
                        if (currentTransitionTimer <= 0)
                        {
                            currentTransitionTimer = DURATION_HOLD_ENDINGSCREEN;
                            currentTransitionState = TransitionStateEnum.HoldingEndingScreen;
                            transitionAlpha = 255;
                        }
                        else
                            transitionAlpha = (int)((1 - (currentTransitionTimer / DURATION_FADEIN_NORMAL)) * 255);
                        break;

                    case TransitionStateEnum.HoldingEndingScreen:
                        if (currentTransitionTimer <= 0)
                        {
                            currentTransitionTimer = DURATION_FADEOUT_FINAL;
                            // Alpha is not touched here, so the logo stays at 255 until
                            // FinalFadeOut starts lowering it.
                            currentTransitionState = TransitionStateEnum.FinalFadeOut;
                        }
                        break;

                    case TransitionStateEnum.FinalFadeOut:
                        // Until the timer runs out, each frame lowers both the logo alpha and the
                        // music.
                        if (currentTransitionTimer <= 0)
                            Done();
                        else
                        {
                            transitionAlpha = (int)(((currentTransitionTimer / DURATION_FADEOUT_FINAL)) * 255);
                            // dim the music
                            currentBGMVolume -= volumeDimFactor;
                            GameAudio.AdjustMusicVolume(currentBGMVolume);
                        }
                        break;
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            // The three ending states draw only the logo; every other state draws the current
            // category page.
            if (currentTransitionState != TransitionStateEnum.HoldingEndingScreen
                && currentTransitionState != TransitionStateEnum.EndingScreenFadeIn
                && currentTransitionState != TransitionStateEnum.FinalFadeOut)
            {
                if (currentCategory >= 0)
                {
                    // draw the picture
                    CommonScreenLoads.PictureViewer.Draw(gameTime);

                    // draw the text
                    screenManager.SpriteBatch.Begin();
                    try
                    {
                        // Each string is drawn first as a black copy 2 px down and right, then in
                        // its tint, so the text sits on its shadow.
                        Vector2 drawPosition = categoryTitlePosition;
                        Vector2 shadowPosition = Vector2.Add(drawPosition, new Vector2(2, 2));

                        // write the title text
                        if (!string.IsNullOrEmpty(categoryTitle))
                        {
                            screenManager.SpriteBatch.DrawString(
                                screenManager.futura48Font,
                                categoryTitle,
                                shadowPosition,
                                shadowTint);
                            screenManager.SpriteBatch.DrawString(
                                screenManager.futura48Font,
                                categoryTitle,
                                drawPosition,
                                currentTitleTint);

                            // Both positions move by the same amount so every shadow keeps its
                            // offset.
                            drawPosition.Y += SPACE_AFTER_TITLE;
                            shadowPosition.Y += SPACE_AFTER_TITLE;
                        }

                        // write the text
                        CreditCategoryEnum currentCategoryEnum = (CreditCategoryEnum)currentCategory;
                        List<string> categoryList = categoryNameDict[currentCategoryEnum];
                        int count = categoryList.Count;
                        for (int i = 0; i < count; i++)
                        {
                            screenManager.SpriteBatch.DrawString(
                            screenManager.futura48Font,
                            categoryList[i],
                            shadowPosition,
                            shadowTint, 0,
                            Vector2.Zero,
                            nameScale,
                            SpriteEffects.None, 0);
                            screenManager.SpriteBatch.DrawString(
                                screenManager.futura48Font,
                                categoryList[i],
                                drawPosition,
                                currentNameTint, 0,
                                Vector2.Zero,
                                nameScale,
                                SpriteEffects.None, 0);

                            drawPosition.Y += SPACING_BETWEEN_NAMES;
                            shadowPosition.Y += SPACING_BETWEEN_NAMES;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    screenManager.SpriteBatch.End();
                }
            }
            else
            {
                screenManager.SpriteBatch.Begin();
                // The logo is drawn at the top-left at its own size, tinted with currentTitleTint,
                // so it fades with transitionAlpha and carries the title's grey.
                screenManager.SpriteBatch.Draw(logoTexture, Vector2.Zero, currentTitleTint);
                screenManager.SpriteBatch.End();
            }
            base.Draw(gameTime);
        }

        #endregion

#region Timers

        /// <summary>
        /// Resets to the first category at alpha 0 and lays it out. It relies on the dictionary
        /// already being filled.
        /// </summary>
        public void Start()
        {
            currentCategory = 0;
            currentTransitionState = TransitionStateEnum.FirstFadeIn;
            currentTransitionTimer = DURATION_FADEIN_FIRST;
            // initialize the tint
            currentNameTint = nameTint;
            currentTitleTint = titleTint;
            // Alpha is set here directly, not through transitionAlpha, so _transitionAlpha keeps
            // its old value until Update first assigns one.
            currentNameTint.A = (byte)0;
            currentTitleTint.A = (byte)0;
            shadowTint.A = (byte)0;
            currentNameTint = CommonGraphicRoutines.PreMultiplyAlpha(currentNameTint);
            currentTitleTint = CommonGraphicRoutines.PreMultiplyAlpha(currentTitleTint);
            shadowTint = CommonGraphicRoutines.PreMultiplyAlpha(shadowTint);

            categoryTitle = TranslateEnumToFriendlyName((CreditCategoryEnum)currentCategory);
            UpdatePositionsOnSideChanged();
        }

        /// <summary>
        /// Called from the faded-out handler after Update has already advanced currentCategory.
        /// Text on the Left moves to the Right and the viewer opens on the Left. OverlayFadeIn has
        /// no case in Update, so the text stays at alpha 0 until OverlayFadedInDone switches to
        /// FadingIn.
        /// </summary>
        private void NextCategory()
        {
            creditsSide = ((creditsSide == Direction.Left) ? Direction.Right : Direction.Left);
            CommonScreenLoads.ShowPictureViewer(((creditsSide == Direction.Left) ? Direction.Right : Direction.Left));
            // get everything ready to fade in from reset
            CommonScreenLoads.PictureViewer.TriggerOverlayFadeIn(1);
            currentTransitionState = TransitionStateEnum.OverlayFadeIn;
            categoryTitle = TranslateEnumToFriendlyName((CreditCategoryEnum)currentCategory);
            UpdatePositionsOnSideChanged();
        }

        /// <summary>
        /// Several categories share one header, so a long group spans consecutive pages under the
        /// same title. Members without a case use their enum name, so Development shows as
        /// "Development".
        /// </summary>
        private string TranslateEnumToFriendlyName(CreditCategoryEnum creditCategoryEnum)
        {
            switch (creditCategoryEnum)
            {
                case CreditCategoryEnum.BigPeople:
                    return "Glen Lindqvist";
                case CreditCategoryEnum.Misc:
                case CreditCategoryEnum.Misc2:
                    return "Additional Help";
                case CreditCategoryEnum.SpecialThanks1:
                case CreditCategoryEnum.SpecialThanks2:
                case CreditCategoryEnum.SpecialThanks3:
                case CreditCategoryEnum.SpecialThanks4:
                    return "Special Thanks";
                case CreditCategoryEnum.LovingMemory:
                    return "In Loving Memory of";
                default:
                    return creditCategoryEnum.ToString();
            }
        }

        /// <summary>
        /// Ends the credits, whether skipped or after the final fade, and returns the shared viewer
        /// and background to their normal settings.
        /// </summary>
        public void Done()
        {
            CommonScreenLoads.HidePictureViewer();
            CommonScreenLoads.ShowBackgroundScreen(BackgroundScreenTypeEnum.Simple);
            CommonScreenLoads.PictureViewer.currentViewerImageStyle = ViewerImageStyleEnum.Scripted;
            CommonScreenLoads.PictureViewer.fadeOverlayWithImage = false;
            // A new delegate with the same target and method compares equal to the subscribed one,
            // so these lines detach the handlers added in Initialize.
            CommonScreenLoads.PictureViewer.OverlayFadedOutDone -= new EventHandler(PictureViewer_OverlayFadedOutDone);
            CommonScreenLoads.PictureViewer.OverlayFadedInDone -= new EventHandler(PictureViewer_OverlayFadedInDone);

            GameAudio.StopCurrentBGM();
            if (originalBGMVolume > 0)// don't set if it's less than or equal to 0
                GameAudio.AdjustMusicVolume(originalBGMVolume);
            // Outside story mode, a stage track starts in place of the stopped credits music.
            if (!openedFromStory)
                GameAudio.PlayBGM(BGMtracks.BGMstage_dexterity2);
            ExitScreen();

            // Raised after ExitScreen, with null event arguments.
            if (DoneEvent != null)
                DoneEvent(this, null);

        }
        // so we can prepare the category formatting before we even switch to it
        private void UpdatePositionsOnSideChanged()
        {
            // Only categoryTitlePosition is computed; Draw places the names below it. The block is
            // sized by its widest line, where the title is measured at full scale and names at
            // nameScale.
            if (currentCategory >= 0)
            {
                int halfWidth = screenManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2;
                int halfHeight = screenManager.GraphicsDevice.PresentationParameters.BackBufferHeight / 2;
                Vector2 postitionCalculation = screenManager.futura48Font.MeasureString(categoryTitle);
                int maxWidth = (int)postitionCalculation.X;
                // Height estimate: the title height plus its gap when there is a title, then each
                // name's scaled height plus the name spacing, then 50 more.
                int totalHeight = (!string.IsNullOrEmpty(categoryTitle)) ? (int)(postitionCalculation.Y + SPACE_AFTER_TITLE) : 0;
                bool categoryExists = categoryNameDict.ContainsKey((CreditCategoryEnum)currentCategory);
                foreach (string s in categoryNameDict[(CreditCategoryEnum)currentCategory])
                {
                    postitionCalculation = screenManager.futura48Font.MeasureString(s);
                    int scaledWidth = (int)(postitionCalculation.X * nameScale);
                    if (scaledWidth > maxWidth)
                        maxWidth = scaledWidth;
                    totalHeight += (int)((postitionCalculation.Y * nameScale) + SPACING_BETWEEN_NAMES);
                }
                // adjust the height
                totalHeight += 50;
                // get the name starting locations
                categoryTitlePosition.X = halfWidth / 2 - maxWidth / 2;
                if (creditsSide == Direction.Right)
                    categoryTitlePosition.X += halfWidth;
                // With a 720 px tall back buffer and a 400 px estimate, Y = 360 - 100 = 260.
                categoryTitlePosition.Y = halfHeight - (totalHeight / 4);
            }
        }

#endregion

#region Event Handling
        void PictureViewer_OverlayFadedOutDone(object sender, EventArgs e)
        {
            // After an ordinary category, the next one is set up. After the last one, Update has
            // set OverlayFinalFadeOut, and this branch starts the ending logo instead.
            if (currentTransitionState != TransitionStateEnum.OverlayFinalFadeOut)
                NextCategory();
            else
            {
                // going onto the ending screen
                currentCategory = -1;
                transitionAlpha = 0;
                currentTransitionTimer = DURATION_FADEIN_NORMAL;
                currentTransitionState = TransitionStateEnum.EndingScreenFadeIn;
                // the bgm volume doesn't get reset until this screen gets left and all GameScreens will call 'Update'
                originalBGMVolume = DataManagement.GetGameOptionFloat("musicVolume", GlobalSettings.defaultMusicVolume);
                currentBGMVolume = originalBGMVolume;
                // A 180th of the start volume, subtracted once per frame during FinalFadeOut.
                volumeDimFactor = originalBGMVolume / 180;
            }
        }

        void PictureViewer_OverlayFadedInDone(object sender, EventArgs e)
        {
            // The overlay has finished fading in, so the text now starts its 2 s fade-in and then
            // goes on to Holding.
            currentTransitionState = TransitionStateEnum.FadingIn;
            currentTransitionTimer = DURATION_FADEIN_NORMAL;
        }

#endregion

    }
}

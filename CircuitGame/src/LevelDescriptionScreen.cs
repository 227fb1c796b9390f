/*
 * Runs one popup step of a story sequence or level briefing and chooses the screen that follows
 * it. In story mode, each instance shows a single StorySequence element: Update advances the
 * shared fadeTimer and the element, and Draw renders the element by its runtime type. When the
 * element ends or the player confirms, ContinueMenuEntrySelected either pushes a new instance for
 * the next index and exits this one, or runs the sequence's post action. In description mode, Draw
 * lists the current level's description lines, and the continue routine chains further description
 * screens according to DescriptionSpecialCase. While either cloud-save conflict or failure flag is
 * set, only the base update, base draw and backdrop fade run, and input is ignored.
 */
using System;
using System.Collections.Generic;
using CircuitGame.GameStateData;
using CircuitGame.GameScreens.BillboardScreens;
using CircuitGame.OtherScreens;
using CircuitGame.HelperRoutines;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace CircuitGame
{
    /// <summary>
    /// Popup menu screen. The constructor blanks menuTitle, so only the content drawn in Draw
    /// appears over the darkened screens beneath.
    /// </summary>
    class LevelDescriptionScreen : MenuScreen
    {
        /// <summary>
        /// Shared settings singleton, used in description mode to fetch the current level's
        /// description lines.
        /// </summary>
        GlobalSettings globalSettings;
        /// <summary>
        /// Destination used by description mode when the player continues: Level, WorldMap,
        /// DescriptionScreen or Tutorial.
        /// </summary>
        DescriptionPostScreen postScreen;
        /// <summary>
        /// Selects a description variant and, for DescriptionScreen, which screen the chain moves
        /// to next. It also overrides the text colour for the billboard cases.
        /// </summary>
        DescriptionSpecialCase specialCase;
        /// <summary>
        /// When true, Draw, Update and the continue routine work from storySequence/storyElement
        /// instead of the level description lists.
        /// </summary>
        bool storyScreenUpgrade;
        /// <summary>
        /// Threshold in seconds that a typewriter line's accumulated timeSinceLastChar must exceed
        /// before the next character is revealed.
        /// </summary>
        float typewriterTime;
        /// <summary>
        /// Clock shared by every delay and fade on this screen. Its getTimeElapsed is compared with
        /// per-line delayTime values and with the billboard delay. It is started in the
        /// constructor, so each instance, and therefore each story element, times its effects from
        /// its own start.
        /// </summary>
        Timer fadeTimer = new Timer(100f, null);        // used for incremental text addition, 1 sec timer
        /// <summary>
        /// Seconds a Tom or tutorial line takes to go from transparent to opaque after its
        /// delayTime. For example, with a delay of 1 and an elapsed time of 2, alpha is
        /// (2-1)/2*255, which truncates to 127.
        /// </summary>
        float fadeTime = 2f;            // subtract timer from xx delay time until it's 200

        /// <summary>
        /// Seconds the billboard image takes to fade in once fadeDelayBillboard has passed.
        /// </summary>
        float fadeTimeBillboard = 2f;
        /// <summary>
        /// Seconds the billboard stays fully transparent. With fadeTimeBillboard at 2, the image
        /// reaches full alpha at an elapsed time of 3, and the continue prompt appears then.
        /// </summary>
        float fadeDelayBillboard = 1f;

        /// <summary>
        /// Starts true. The first typewriter frame uses it to flag every line for a character-count
        /// reset, then clears it, so the reset happens only once per instance.
        /// </summary>
        bool resetTypewriter = true;

        /// <summary>
        /// Sequence being played. It stays null in description mode, and several input branches
        /// test it for that reason.
        /// </summary>
        StorySequence storySequence = null;
        /// <summary>
        /// Element this instance shows. storyVideoElement and storySplashScreenElement are typed
        /// aliases of this same object, set only when it matches that kind.
        /// </summary>
        StoryElement storyElement = null;
        StoryVideo storyVideoElement = null;
        StorySplashScreen storySplashScreenElement = null;
        LevelDescription levelDescriptions;
        /// <summary>
        /// Position of storyElement within storySequence.elements. The next screen is created with
        /// this value plus one.
        /// </summary>
        int storyElementIndex = 0;
        PressA pressAToContinue;
        /// <summary>
        /// Chosen in the story constructor and tested in Update to route the video branch. It also
        /// suppresses nothing by itself; HandleInput reads it together with storyVideoElement.
        /// </summary>
        bool isStoryVideoCurrentElement = false;
        /// <summary>
        /// Chosen in the story constructor. Update uses it for the splash branch, and HandleInput
        /// uses it to skip the menu sounds.
        /// </summary>
        bool isSplashScreenCurrentElement = false;
        /// <summary>
        /// False switches the default description text colour to red, unless specialCase is one of
        /// the billboard cases.
        /// </summary>
        bool narrator = true;

        /// <summary>
        /// Billboard textures, indexed by StoryBillboard.billboardIndex in Draw.
        /// </summary>
        List<Texture2D> billboards = new List<Texture2D>();
        /// <summary>
        /// Tutorial images for the spider-collision text. Image k is drawn alongside text line k+1.
        /// </summary>
        List<Texture2D> spiderCollisionTutorialImages = new List<Texture2D>();
        /// <summary>
        /// Tutorial images for the energy-collision text, indexed the same way as the spider list.
        /// </summary>
        List<Texture2D> energyCollisionTutorialImages = new List<Texture2D>();


        /// <summary>
        /// Latch set once an automatic advance or a world-map/level/main-menu post action has run.
        /// Once it is true, Update stops checking whether the element has ended, so the next screen
        /// is pushed at most once by the automatic path.
        /// </summary>
        bool billboardLoadCalled = false;
        /// <summary>
        /// When true, the cancel input behaves like a skip straight to the post action instead of
        /// returning to the main menu.
        /// </summary>
        bool treatCancelAsSkip = false;

        /// <summary>
        /// Description-mode constructor that keeps story mode off and cancel at its default
        /// behaviour.
        /// </summary>
        public LevelDescriptionScreen(DescriptionPostScreen postScreen, bool narrator, DescriptionSpecialCase specialCase)
            : this(postScreen, narrator, specialCase, false, false)
        { }
        /// <summary>
        /// Description-mode constructor that lets the caller switch storyScreenUpgrade while
        /// keeping cancel at its default.
        /// </summary>
        public LevelDescriptionScreen(DescriptionPostScreen postScreen, bool narrator, DescriptionSpecialCase specialCase, bool storyScreenUpgrade)
            : this(postScreen, narrator, specialCase, storyScreenUpgrade, false)
        { }
        /// <summary>
        /// Main constructor that every other constructor reaches. The base title is a placeholder
        /// that menuTitle then blanks.
        /// </summary>
        public LevelDescriptionScreen(DescriptionPostScreen postScreen, bool narrator, DescriptionSpecialCase specialCase, bool storyScreenUpgrade, bool TreatCancelAsSkip)
            : base("Level #")
        {
            // Popup, so the screens beneath keep drawing; Draw darkens them with
            // FadeBackBufferToBlack.
            IsPopup = true;
            this.storyScreenUpgrade = storyScreenUpgrade;
            treatCancelAsSkip = TreatCancelAsSkip;
            globalSettings = GlobalSettings.GetInstance();
            levelDescriptions = LevelDescription.GetInstance();
            this.menuTitle = "";
            this.postScreen = postScreen;
            this.specialCase = specialCase;
            this.narrator = narrator;
            // The timer starts at construction, not when the screen first draws, so any delay
            // spent waiting in the screen manager counts toward the fades.
            fadeTimer.StartTimer();             // start timer for incremental text
            resetTypewriter = true;
            // Background music stops whenever any description or story screen is created,
            // including each new element's screen.
            GameAudio.StopCurrentBGM();
        }
        /// <summary>
        /// Builds the continue prompt from ScreenManager assets. The prompt exists only after
        /// Initialize; Update guards against null, but Draw calls it directly.
        /// </summary>
        public override void Initialize()
        {
            // The prompt is placed 450 px from the left at PressA's default vertical offset, and
            // shows the keyboard button texture when keyboard input is detected.
            pressAToContinue = new PressA(ScreenManager.textFont, ScreenManager.AButton, ScreenManager.KEY_AButton, GlobalSettings.standardPressAFontColor, "to continue", 450);
            base.Initialize();
        }
        /// <summary>
        /// Starts at element 0; with TreatCancelAsSkip, cancel skips the sequence instead of going
        /// to the main menu.
        /// </summary>
        public LevelDescriptionScreen(StorySequence storySequence, bool TreatCancelAsSkip)
            : this(storySequence, 0)
        {
            // Assigned after the chained constructor, because that constructor passes false for
            // this flag.
            treatCancelAsSkip = TreatCancelAsSkip;
        }
        /// <summary>
        /// Story constructor. It chains through the description constructor, which sets up the
        /// timer, popup flag and music stop, then switches into story mode for the given element.
        /// </summary>
        public LevelDescriptionScreen(StorySequence storySequence, int storyElementIndex)
            : this(DescriptionPostScreen.Level, true, DescriptionSpecialCase.None)
        {
            // Forces story mode regardless of the value the chained constructor passed.
            this.storyScreenUpgrade = true;
            this.storySequence = storySequence;
            this.storyElementIndex = storyElementIndex;
            // storyElementIndex must be a valid index into elements. Reset and then Start are
            // called so that an element reached again begins from its initial state.
            storyElement = storySequence.elements[storyElementIndex];
            storyElement.Reset();
            storyElement.Start();

            // The runtime type decides which branch Update uses to detect completion.
            if (storyElement is StoryVideo)
            {
                isStoryVideoCurrentElement = true;
                storyVideoElement = (StoryVideo)storyElement;
            }
            else if ((storyElement is StorySplashScreen) || (storyElement is OverlaySplashScreen))
            {
                // Splash-type elements auto-advance only when they need no user input, and they
                // play no menu sounds on input.
                isSplashScreenCurrentElement = true;
                storySplashScreenElement = (StorySplashScreen)storyElement;
            }
            else
            {
                // Text, billboard and other elements use the generic end check in Update.
                isStoryVideoCurrentElement = false;
            }
        }
        private void QuitGameMenuEntrySelected()
        {
        }
        /// <summary>
        /// Returns to the main menu through the shared screen-loading helper.
        /// </summary>
        private void ConfirmQuitMessageBoxAccepted()
        {
            global::CircuitGame.HelperRoutines.CommonScreenLoads.LoadMainMenu(ScreenManager);
        }
        /// <summary>
        /// Normal continue: advances to the next story element if one exists, otherwise runs the
        /// post action.
        /// </summary>
        private void ContinueMenuEntrySelected()
        {
            try
            {
                ContinueMenuEntrySelected(false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// In story mode with SkipToPost false and more elements left, this replaces itself with a
        /// screen for the next index. Otherwise it performs the sequence's post action. In
        /// description mode, it picks the next screen from postScreen and specialCase.
        /// </summary>
        private void ContinueMenuEntrySelected(bool SkipToPost)
        {
            if (storyScreenUpgrade)
            {
                // SkipToPost bypasses the remaining elements and goes directly to the post action.
                if (!SkipToPost && storySequence.hasMoreStoryElements(storyElementIndex))
                {
                    // The next screen is added before this one exits, so a screen is always
                    // present in the stack during the handoff.
                    ScreenManager.AddScreen(new LevelDescriptionScreen(storySequence, storyElementIndex + 1), ControllingPlayer);
                    ExitScreen();
                    return;
                }

                // Post action that runs once the sequence has no further elements, or when
                // skipping straight to the end.
                switch (storySequence.post)
                {
                    // No follow-up screen is pushed for a video post action.
                    case StorySequencePost.Video:
                        break;
                    // Launches the story map for the campaign type. Other campaign types launch
                    // nothing but still set the latch.
                    case StorySequencePost.WorldMap:                            // This is used only for SP and CO-OP
                        switch (GlobalSettings.currentCampaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                GameModeLaunchScreen.LaunchSinglePlayerStory();
                                break;
                            case CampaignTypeEnum.MultiPlayerCampaign:                                
                                GameModeLaunchScreen.LaunchCoOpStory();
                                break;
                        }
                        billboardLoadCalled = true;
                        return;
                    // The same as WorldMap, except that the campaign's completion achievement is
                    // awarded before the launch.
                    case StorySequencePost.WorldMapAfterClose:
                        switch (GlobalSettings.currentCampaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.CompletedAreaSixSP);
                                GameModeLaunchScreen.LaunchSinglePlayerStory();
                                break;
                            case CampaignTypeEnum.MultiPlayerCampaign:
                                AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.CompletedAreaSixMP);
                                GameModeLaunchScreen.LaunchCoOpStory();
                                break;
                        }
                        billboardLoadCalled = true;
                        return;
                    // Hands control to the billboard manager singleton, which continues after the
                    // story sequence.
                    case StorySequencePost.Level:
                        var instance = BillboardManager.GetInstance(false, false, false);
                        instance.PostStorySequence();
                        billboardLoadCalled = true;
                        break;
                    // The tutorial demo depends on the game mode. Modes other than Elimination and
                    // Territory add no screen.
                    case StorySequencePost.Tutorial:
                        if (GlobalSettings.gameMode == GameMode.Elimination)
                        {
                            ScreenManager.AddScreen(new ExampleGame(ExampleGameType.DemoTutorial), ControllingPlayer);
                        }
                        else if (GlobalSettings.gameMode == GameMode.Territory)
                        {
                            ScreenManager.AddScreen(new ExampleGame(ExampleGameType.DemoTutorialTerritory), ControllingPlayer);
                        }
                        break;
                    // Exits this screen first, then loads the main menu.
                    case StorySequencePost.MainMenu:
                        ExitScreen();
                        global::CircuitGame.HelperRoutines.CommonScreenLoads.LoadMainMenu(ScreenManager);
                        billboardLoadCalled = true;
                        break;
                    // Removes this screen immediately, without a transition, before launching
                    // versus mode.
                    case StorySequencePost.TerritoryTutorial:
                        this.ScreenManager.RemoveScreen(this);
                        global::CircuitGame.OtherScreens.GameModeLaunchScreen.LaunchVersus();

                        break;
                }
                // Story mode never reaches the description-mode logic below.
                return;
            }


            // Description mode: this screen stays in the stack, and the next screen is added on
            // top of it.
            if (postScreen == DescriptionPostScreen.Level)
            {
                // Loads an elimination room game through the loading screen.
                LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new GameScreen[] { new EliminationRoomGame() });
            }
            else if (postScreen == DescriptionPostScreen.WorldMap)
            {
            }
            else if (postScreen == DescriptionPostScreen.DescriptionScreen)
            {
                // Opening chain: OpeningNarrator leads to OpeningBadGuy, which leads to a screen
                // headed for WorldMap with OpeningBillboard. A Billboard description leads to a
                // Level screen, and any other case leads to a WorldMap screen.
                if (specialCase == DescriptionSpecialCase.OpeningNarrator)
                {
                    ScreenManager.AddScreen(new LevelDescriptionScreen(DescriptionPostScreen.DescriptionScreen, false, DescriptionSpecialCase.OpeningBadGuy, true), ControllingPlayer);
                }
                else if (specialCase == DescriptionSpecialCase.OpeningBadGuy)
                {
                    ScreenManager.AddScreen(new LevelDescriptionScreen(DescriptionPostScreen.WorldMap, false, DescriptionSpecialCase.OpeningBillboard, true), ControllingPlayer);
                }
                else if (specialCase == DescriptionSpecialCase.Billboard)
                {
                    ScreenManager.AddScreen(new LevelDescriptionScreen(DescriptionPostScreen.Level, false, DescriptionSpecialCase.None, true), ControllingPlayer);
                }
                else
                {
                    ScreenManager.AddScreen(new LevelDescriptionScreen(DescriptionPostScreen.WorldMap, false, DescriptionSpecialCase.None, true), ControllingPlayer);
                }
            }
            else if (postScreen == DescriptionPostScreen.Tutorial)
            {
                // The tutorial destination always uses the Elimination demo, unlike the story-mode
                // Tutorial post action.
                ScreenManager.AddScreen(new ExampleGame(ExampleGameType.DemoTutorial), ControllingPlayer);
            }
        }

        /// <summary>
        /// Renders either the current story element or the level description lines, plus the
        /// continue prompt, inside one sprite batch.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha);
            // The base menu draw happens before the cloud-state check, so it runs even while this
            // screen's own content is blocked.
            base.Draw(gameTime);
            // While a cloud-save conflict or failure is active, nothing else is drawn.
            if (!(GlobalSettings.inSteamCloudConflictState || GlobalSettings.inSteamCloudFailedState))  // block screen draw when currently in a CloudState
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont textFont = ScreenManager.Font;
                // Default font. Story text replaces it according to the speaking character.
                SpriteFont font = ScreenManager.Font;


                Texture2D _aButton = ScreenManager.A_Button;
                // Sample text used only for the initial measurement; every drawn line overwrites
                // it first.
                string line = "description goes here";
                // Text alpha follows the screen transition, so it fades in and out with the popup.
                Color fontColor = new Color(255, 255, 255, (int)TransitionAlpha);
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = textFont.MeasureString(line);
                Vector2 textPosition = (viewportSize - textSize) / 2;
                StoryText storyText = null;

                // Non-narrator description text is drawn red.
                if (narrator == false)
                    fontColor = new Color(255, 0, 0, (int)TransitionAlpha);

                // The billboard cases restore white text even when narrator is false.
                if (specialCase == DescriptionSpecialCase.OpeningBillboard || specialCase == DescriptionSpecialCase.Billboard)
                    fontColor = new Color(255, 255, 255, (int)TransitionAlpha);

                // Draw the sprite effect.
                spriteBatch.Begin();
                Vector2 workingTitlePosition = new Vector2(50f, titlePosition.Y + 480f);
                workingTitlePosition.Y += transitionOffset * 200f;

                // Story mode draws only the current element, then ends the batch and returns
                // before the description code.
                if (storyScreenUpgrade)
                {
                    if (storyElement is StoryBillboard)
                    {
                        StoryBillboard storyBillboard = (StoryBillboard)storyElement;

                        // Billboard image.
                        if (storyBillboard.billboardIndex != -1)
                        {
                            // The billboard image is transparent until fadeDelayBillboard has
                            // elapsed, unless the element is already at its end, for example after
                            // a confirm press.
                            if (storyElement.IsAtEnd() == false && fadeDelayBillboard > fadeTimer.getTimeElapsed())
                            {
                                // do nothing...don't show image until time has passed
                                fontColor.A = 0;
                            }
                            else if (storyElement.IsAtEnd() || (fadeDelayBillboard + fadeTimeBillboard) < fadeTimer.getTimeElapsed())
                            {
                                // Text is gone completely...Show full
                                fontColor.A = 255;
                            }
                            else
                            {
                                // start fading in after delay has passed
                                float newTimerDuration = fadeTimer.getTimeElapsed() - fadeDelayBillboard;
                                // Linear fade-in. At an elapsed time of 2, (2-1)/2*255 gives
                                // 127.5, which the byte cast truncates to 127.
                                fontColor.A = (byte)(((float)(newTimerDuration / fadeTimeBillboard) * (float)255));
                            }

                            // premultiply it against flash alpha amount
                            fontColor = CommonGraphicRoutines.PreMultiplyAlpha(fontColor);

                            // billboardIndex must be within the range of billboards; only -1 is
                            // handled separately, and that case draws an orange notice.
                            spriteBatch.Draw(billboards[storyBillboard.billboardIndex], Vector2.Zero,
                                null, fontColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                        }
                        else
                            spriteBatch.DrawString(textFont, "billboard requested, but invalid index",
                                new Vector2(300, 300), Color.Orange);

                        // Draw A_Button to continue if text is at end
                        if (storyElement.IsAtEnd() || (fadeDelayBillboard + fadeTimeBillboard) < fadeTimer.getTimeElapsed())
                        {
                            pressAToContinue.DrawInBatch(spriteBatch, gameTime, transitionOffset, TransitionAlpha);

                            // Mark Billboard as complete
                            if (storyElement.IsAtEnd() == false)
                            {
                                // Once the fade has completed, the billboard is flagged done
                                // through SetAsDone. The check avoids calling it again after the
                                // element already reports its end.
                                storyBillboard.SetAsDone();
                            }
                        }
                    }

                    else if (storyElement is StoryText)
                    {
                        storyText = (StoryText)storyElement;            // Narrator's Text
                        if (storyText != null)
                        {
                            // The element draws its own visuals first, so the text lines below are
                            // drawn on top of them.
                            storyText.DrawInBatch(gameTime, spriteBatch);

                            float textScale = 0.75f;

                            // assign font depending on character
                            if (storyText.character == characters.tom)
                            {
                                font = ScreenManager.tomFont;
                                textScale = 0.9f;
                            }
                            else if (storyText.character == characters.tip)
                            {
                                font = ScreenManager.defaultFont;
                                textScale = 1.0f;
                            }
                            else if (storyText.character == characters.tutorial)
                            {
                                font = ScreenManager.defaultFont;
                                textScale = 1.0f;
                            }
                            else
                            {
                                font = ScreenManager.terminalFont;
                                textScale = 1.0f;
                            }
                            
                            // Lines are stacked 40 px apart, starting at the element's
                            // screenPosition.
                            for (int line_index = 0; line_index < storyText.textLines.Count; line_index++)
                            {
                                line = storyText.textLines[line_index].text;

                                textSize = textFont.MeasureString(line);
                                textPosition = storyText.screenPosition;
                                textPosition += new Vector2(0, 40 * line_index);            // line height

                                // font color
                                switch (storyText.character)
                                {
                                    case characters.tom:
                                        fontColor = Color.White;                                        
                                        break;
                                    case characters.megacorp:
                                        fontColor = Color.CornflowerBlue;
                                        break;
                                    case characters.tip:
                                        fontColor = Color.Turquoise;
                                        break;
                                    case characters.tutorial:
                                        fontColor = Color.Turquoise;
                                        break;
                                    case characters.DrX:
                                        fontColor = Color.Green;
                                        break;
                                }
                                // While the screen is exiting, no fades or typewriter steps are
                                // applied: the character's full colour and full line text are
                                // drawn.
                                if (!IsExiting)
                                {
                                    // Tom's lines each fade in over fadeTime, starting at their
                                    // own delayTime, so the lines appear one after another.
                                    if (storyText.character == characters.tom)
                                    {
                                        if (storyText.textLines[line_index].delayTime > fadeTimer.getTimeElapsed())
                                        {
                                            // do nothing...don't show text until time has passed
                                            fontColor.A = 0;
                                        }
                                        else if ((storyText.textLines[line_index].delayTime + fadeTime) < fadeTimer.getTimeElapsed())
                                        {
                                            // Text is gone completely...Show full
                                            fontColor.A = 255;
                                        }
                                        else
                                        {
                                            // start fading in after delay has passed
                                            float newTimerDuration = fadeTimer.getTimeElapsed() - storyText.textLines[line_index].delayTime;
                                            // Example: with delayTime 3, fadeTime 2 and an elapsed
                                            // time of 3.5, alpha is 0.5/2*255, which truncates to
                                            // 63.
                                            fontColor.A = (byte)(((float)(newTimerDuration / fadeTime) * (float)255));
                                        }
                                    }
                                    else if (storyText.character == characters.megacorp || storyText.character == characters.DrX)
                                    {
                                        // Megacorp and DrX lines are revealed character by
                                        // character instead of fading.
                                        if (resetTypewriter == true)
                                        {
                                            foreach (StoryTextLine tmpStoryTextLine in storyText.textLines)
                                            {
                                                tmpStoryTextLine.reset = true;
                                            }
                                            resetTypewriter = false;
                                        }
                                        // On the first frame, a flagged line has its character
                                        // count reset and does not advance, so typing starts from
                                        // an empty line.
                                        if (storyText.textLines[line_index].reset == true)
                                        {
                                            storyText.textLines[line_index].resetCharNum();
                                            storyText.textLines[line_index].reset = false;
                                        }
                                        else if (storyText.textLines[line_index].isLineDone() == false && storyText.IsAtEnd() == false)
                                        {
                                            // Adds at most one character per line per frame, with
                                            // a key sound, once the accumulated time passes
                                            // typewriterTime.
                                            if (storyText.textLines[line_index].timeSinceLastChar > (typewriterTime))
                                            {
                                                storyText.textLines[line_index].addNextChar();
                                                GameAudio.PlayStatefulSFX(SFXtracks.KeyTypeSound2Char);
                                            }
                                            else
                                            {
                                                // Time accumulates only after the line's delay, so
                                                // each line starts typing at its own delayTime.
                                                if (storyText.textLines[line_index].delayTime < fadeTimer.getTimeElapsed())            // start typewriting after delay time has passed
                                                {
                                                    storyText.textLines[line_index].timeSinceLastChar += (float)gameTime.ElapsedGameTime.TotalSeconds;
                                                }
                                            }
                                        }

                                        // Only the revealed part of the line is drawn.
                                        line = storyText.textLines[line_index].getTypewriterText();
                                    }

                                    else if (storyText.character == characters.tutorial)
                                    {
                                        // Tutorial lines fade in the same way as Tom's lines,
                                        // using their delayTime and fadeTime.
                                        if (storyText.textLines[line_index].delayTime > fadeTimer.getTimeElapsed())
                                        {
                                            // do nothing...don't show text until time has passed
                                            fontColor.A = 0;
                                        }
                                        else if ((storyText.textLines[line_index].delayTime + fadeTime) < fadeTimer.getTimeElapsed())
                                        {
                                            // Text is gone completely...Show full
                                            fontColor.A = 255;
                                        }
                                        else
                                        {
                                            // start fading in after delay has passed
                                            float newTimerDuration = fadeTimer.getTimeElapsed() - storyText.textLines[line_index].delayTime;
                                            fontColor.A = (byte)(((float)(newTimerDuration / fadeTime) * (float)255));
                                        }
                                        
                                        // Every line except the last fades out over one second
                                        // once the next line's delay is reached, so each tutorial
                                        // step replaces the previous one. For example, with the
                                        // next delay at 5 and an elapsed time of 5.5, alpha is
                                        // 255-127.5, which gives 127. Past one second, the formula
                                        // would go negative, so alpha is forced to 0.
                                        if (line_index < storyText.textLines.Count - 1)
                                        {
                                            if (fadeTimer.getTimeElapsed() > storyText.textLines[line_index + 1].delayTime)
                                            {
                                                // Fade out
                                                fontColor.A = (byte)(255.0f - (255.0f * (fadeTimer.getTimeElapsed() - storyText.textLines[line_index + 1].delayTime)));
                                                // delay after fade out done - start with black image
                                                if (fadeTimer.getTimeElapsed() > storyText.textLines[line_index + 1].delayTime + 1.0f)
                                                {
                                                    fontColor.A = (byte)0;
                                                }
                                            }
                                        }
                                        // Draw Image
                                        textPosition.X = 400f;
                                        // Tutorial text ignores screenPosition and is placed at
                                        // (400,150) plus nothing else. Every line shares this
                                        // spot, which is why the earlier lines fade out.
                                        textPosition.Y = 150f;
                                        Color imageColor = Color.White;
                                        // The image follows its text line's alpha, so the image
                                        // and the caption fade together.
                                        imageColor.A = fontColor.A;
                                        imageColor = CommonGraphicRoutines.PreMultiplyAlpha(imageColor);
                                        if (storyText.storyImages == TutorialImages.SpiderCollision)
                                        {
                                            // image array works off previous textline (-1)
                                            if (line_index > 0)
                                            {
                                                if (spiderCollisionTutorialImages.Count > 0)
                                                {
                                                    if (line_index <= spiderCollisionTutorialImages.Count)
                                                        spriteBatch.Draw(spiderCollisionTutorialImages[line_index - 1], new Vector2(360, 220),
                                                    null, imageColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                                                }
                                            }
                                        }
                                        else if (storyText.storyImages == TutorialImages.EnergySpiderCollision)
                                        {
                                            // image array works off previous textline (-1)
                                            if (line_index > 0)
                                            {
                                                if (energyCollisionTutorialImages.Count > 0)
                                                {
                                                    if (line_index <= energyCollisionTutorialImages.Count)
                                                    spriteBatch.Draw(energyCollisionTutorialImages[line_index - 1], new Vector2(360, 220),
                                                null, imageColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                                                }
                                            }
                                        }
                                    }
                                }
                                // Applied per line after the alpha has been computed, so the fades
                                // darken the colour as well.
                                fontColor = CommonGraphicRoutines.PreMultiplyAlpha(fontColor);

                                // Each line is drawn with the character's font and scale at a
                                // layer depth of 1.0.
                                spriteBatch.DrawString(font, line, textPosition, fontColor, 0.0f, Vector2.Zero, textScale, SpriteEffects.None, 1.0f);
                            }

                            // Draw A_Button to continue if text is at end
                            if (storyElement.IsAtEnd() || (storyText.textLines[storyText.textLines.Count - 1].delayTime + fadeTime) < fadeTimer.getTimeElapsed())
                            {
                                pressAToContinue.DrawInBatch(spriteBatch, gameTime, transitionOffset, TransitionAlpha);
                            }
                        }
                    }

                    else if (storyElement is StoryVideo)
                    {
                        // The typed alias is nulled when a video is stopped by input, and drawing
                        // stops with it.
                        if (storyVideoElement != null)
                        {
                            storyVideoElement.DrawInBatch(gameTime, spriteBatch);
                        }
                    }

                    else if ((storyElement is StorySplashScreen) ||
                        (storyElement is OverlayItemStory) 
                        || (storyElement is StoryCredits)
                        )
                    {
                        // Splash, overlay and credits elements draw themselves completely.
                        storyElement.DrawInBatch(gameTime, spriteBatch);

                        // Draw A_Button to continue if something (likely keypress?) is required
                        if (storyElement.IsAtEnd() && storyElement.RequiresUserInputToContinue())
                        {
                            pressAToContinue.DrawInBatch(spriteBatch, gameTime, transitionOffset, TransitionAlpha);
                        }
                    }

                    // Ends the batch begun above, because the return skips the description-mode
                    // End call.
                    spriteBatch.End();
                    return;
                }


                 // Description mode: variant B is used only for DescriptionB, and variant A for
                 // every other case.
                 List<string> descriptionList = new List<string>();        // will hold the description


                if (specialCase == DescriptionSpecialCase.DescriptionB)
                    descriptionList = globalSettings.getCurrentLevel(GlobalSettings.gameMode).descriptionB;
                else
                    descriptionList = globalSettings.getCurrentLevel(GlobalSettings.gameMode).descriptionA;


            
                // Premultiplied once, because every description line shares the same colour.
                fontColor = CommonGraphicRoutines.PreMultiplyAlpha(fontColor);
                for (int i = 0; i < descriptionList.Count; i++)
                {
                   line = descriptionList[i];
               
                   textSize = textFont.MeasureString(line);
                   // Each line is centred on its own measured width and placed from the vertical
                   // centre downward in 50 px steps. For example, on a 1280x720 viewport a 400x40
                   // line lands at (440,340), and the next line sits 50 px lower.
                   textPosition = (viewportSize - textSize) / 2;
                   textPosition += new Vector2(0, 50 * i);                        // line height
               
                   spriteBatch.DrawString(textFont, line, textPosition, fontColor);
                }


                // Test
                Vector2 newPosition = new Vector2(100f, 50f);
                // Labels the controlling player at a fixed position in the title colour.
                spriteBatch.DrawString(textFont, "Player" + ControllingPlayer.ToString() + "Selects...", newPosition, titleColor);


                // Draw A_Button to continue
                pressAToContinue.DrawInBatch(spriteBatch, gameTime, transitionOffset, TransitionAlpha);
               
                spriteBatch.End();
             }
        }
       /// <summary>
       /// Advances timers and the current element, then triggers the automatic move to the next
       /// screen when the element has finished without needing input.
       /// </summary>
       public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base transition update runs even during a cloud error, so the screen can still
            // transition.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!(GlobalSettings.inSteamCloudConflictState || GlobalSettings.inSteamCloudFailedState))          // Block screen update when state has cloud error
            {
                if (pressAToContinue != null)
                {
                    pressAToContinue.Update(gameTime);
                }
                // Advancing fadeTimer here drives every delay and fade that Draw computes.
                fadeTimer.Update(gameTime);
                if (storyElement != null)
                {
                    storyElement.Update(gameTime);
                }

                // After the latch is set, no further automatic advance is attempted from this
                // instance.
                if (billboardLoadCalled == false)
                {
                    // A video advances by itself when it reaches its end. It is checked through
                    // the typed alias, which HandleInput nulls after stopping it.
                    if (isStoryVideoCurrentElement == true && storyVideoElement != null)
                    {
                        if (storyVideoElement.IsAtEnd() == false)
                        {
                            storyVideoElement.Update(gameTime);
                        }
                        else
                        {
                            // The latch is set before continuing, so a later frame cannot push a
                            // second next screen while this one exits.
                            billboardLoadCalled = true;         // authorized next state
                            ContinueMenuEntrySelected();
                        }
                    }
                    else if (isSplashScreenCurrentElement == true && storySplashScreenElement != null)
                    {
                        // A splash keeps updating while it runs, or while it needs input. It
                        // auto-advances only when it has ended and needs no input; otherwise the
                        // player's confirm press advances it.
                        if (storySplashScreenElement.IsAtEnd() == false || storyElement.RequiresUserInputToContinue() == true)
                        {
                            storySplashScreenElement.Update(gameTime);
                        }
                        else
                        {
                            billboardLoadCalled = true;         // authorized next state
                            ContinueMenuEntrySelected();
                        }
                    }
                    // content of element (text only) is complete
                    // move to next element
                    else if (storyElement != null && storyElement.IsAtEnd() == true && storyElement.RequiresUserInputToContinue() == false)
                    {
                        billboardLoadCalled = true;         // authorized next state
                        ContinueMenuEntrySelected();
                    }
                }
            }
        }
        /// <summary>
        /// The element handles input first. Confirm finishes or advances the element, skip either
        /// acts like confirm or jumps to the post action, and cancel goes to the main menu or to
        /// the post action.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // While a cloud-save error is active, all input is ignored.
            if (!(GlobalSettings.inSteamCloudConflictState || GlobalSettings.inSteamCloudFailedState))          // Block screen update when state has cloud error
            {
                // skip if we can skip
                if (storyElement == null || !storyElement.HandlePlayerInput(input))
                {
                    PlayerIndex playerIndex;

                    if (input.PlayerInputConfirm(true, null, out playerIndex))
                    {
                        // Each element decides whether confirm may act. Description mode, which
                        // has no element, always allows it.
                        if (storyElement == null || storyElement.AllowSkip(StorySkipTypeEnum.ConfirmOrSkip))
                        {
                            if (!isSplashScreenCurrentElement)
                            {
                                GameAudio.PlaySFX(SFXtracks.MenuSelect);
                            }
                            // A playing video is stopped and the alias cleared, so Update no
                            // longer treats it through the video branch.
                            if (storyVideoElement != null && isStoryVideoCurrentElement == true)        // do we want to break out on new level..yes
                            {
                                storyVideoElement.Stop();
                                storyVideoElement = null;
                            }
                            if (storyElement != null)
                            {
                                // The first confirm completes the current element. A confirm after
                                // it has ended moves to the next element or the post action.
                                if(storyElement.IsAtEnd() == false)
                                    storyElement.SkipToEnd();           // confirm doesn't skip to end of story sequence...just current element
                                else
                                {
                                    ContinueMenuEntrySelected();
                                }
                            }
                            else
                            {
                                // Description mode continues directly to the next screen.
                                ContinueMenuEntrySelected();
                            }
                        }
                    }
                    else if (input.PlayerInputSkip(true, null, out playerIndex))
                    {
                        // Skip is governed by the element's Cancel permission.
                        if (storyElement == null || storyElement.AllowSkip(StorySkipTypeEnum.Cancel))
                        {
                            if (!isSplashScreenCurrentElement)
                            {
                                GameAudio.PlaySFX(SFXtracks.MenuSelect);
                            }
                            if (storyVideoElement != null && isStoryVideoCurrentElement == true)        // do we want to break out on new level..yes
                            {
                                storyVideoElement.Stop();
                                storyVideoElement = null;
                            }
                            // Version 3.0+ -- skipping moves to next elements
                            if (storySequence != null && storySequence.skipMovesToNextStoryElement == true)
                            {
                                if (storyElement != null && storyElement.IsAtEnd() == false)
                                    storyElement.SkipToEnd();           // confirm doesn't skip to end of story sequence...just current element
                                else
                                {
                                    ContinueMenuEntrySelected();
                                }
                            }
                            else
                            {
                                // Otherwise, this screen is removed at once and the remaining
                                // elements are bypassed with SkipToPost, going directly to the
                                // post action.
                                ScreenManager.RemoveScreen(this);
                                ContinueMenuEntrySelected(true);
                            }
                        }
                    }
                    else if (input.PlayerInputCancel(true, null, out playerIndex))
                    {
                        // Default cancel leaves the story entirely and returns to the main menu,
                        // without checking the element's skip permission.
                        if (treatCancelAsSkip == false)
                        {
                            if (!isSplashScreenCurrentElement)
                            {
                                GameAudio.PlaySFX(SFXtracks.MenuCancel);
                            }
                            if (storyVideoElement != null && isStoryVideoCurrentElement == true)        // do we want to break out on new level..yes
                            {
                                storyVideoElement.Stop();
                            }
                            // Removed immediately, without a transition, before the main menu
                            // loads.
                            ScreenManager.RemoveScreen(this);
                            global::CircuitGame.HelperRoutines.CommonScreenLoads.LoadMainMenu(ScreenManager);
                        }
                        else        // treat cancel as confirm skip current...mimic code
                        {
                            // Cancel-as-skip uses the element's confirm permission, then jumps
                            // straight to the post action, like a sequence-level skip.
                            if (storyElement == null || storyElement.AllowSkip(StorySkipTypeEnum.ConfirmOrSkip)) {
                                if (!isSplashScreenCurrentElement)
                                {
                                    GameAudio.PlaySFX(SFXtracks.MenuSelect);
                                }
                                if (storyVideoElement != null && isStoryVideoCurrentElement == true)        // do we want to break out on new level..yes
                                {
                                    storyVideoElement.Stop();
                                }
                                ScreenManager.RemoveScreen(this);
                                ContinueMenuEntrySelected(true);
                            }
                        }
                    }
                }
            }
            
        }
        /// <summary>
        /// No per-screen content is loaded here; the fonts and button textures are read from
        /// ScreenManager.
        /// </summary>
        public override void LoadContent()
        {
        }
        public override void UnloadContent()
        {

        }
    }
}

/*
 * Builds every StorySequence the game plays and keeps them in one shared object: the intro video
 * and keyboard player-select overlay, the startup splash with its loading chain, the closing video
 * with credits, and one StorySequenceLevel per map story. The constructor loads textures and
 * videos through ScreenManager's ContentManager, so that manager must already exist with its
 * content ready before GetInstance is first called. Several element objects are built once and
 * then added to more than one sequence. Level stories sit in levelStorys in the order they are
 * added. GetActivatedStorySequenceLevel picks one by the activated AreaMapData node's storyIndex,
 * so that order is what ties the map data to the text shown.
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
using Microsoft.Xna.Framework.Media;
using BRAVITROSteamWrapper;

namespace CircuitGame
{
    /// <summary>
    /// Other screens read these stories straight from the public fields. GetInstance caches one
    /// object; calling new again reruns every content load and all of the sequence building below.
    /// </summary>
    public class LevelDescription
    {
        /// <summary>
        /// Takes a ContentManager but has an empty body. The constructor loads its own content
        /// through ScreenManager instead.
        /// </summary>
        public static void LGC(ContentManager Content)
        {   }

        /// <summary>
        /// These five sequences are created empty when the fields are initialized, and the
        /// constructor fills them. splashScreenStory and splashScreenStoryDevMode have no
        /// initializer and stay null until the constructor assigns them.
        /// </summary>
        public StorySequence openingStory = new StorySequence();
        public StorySequence openingStoryWithKeyboard = new StorySequence();
        public StorySequence keyboardOverlayNoOpeningStory = new StorySequence();
        public StorySequence territoryStory = new StorySequence();
        public StorySequence closingStory = new StorySequence();
        public StorySequence splashScreenStory;
        public StorySequence splashScreenStoryDevMode;
        /// <summary>
        /// Indexed by a map node's storyIndex. The constructor adds 27 entries: 0 is an empty
        /// placeholder, 1 is the tutorial, 2 and 3 are levels 1 and 2, 4 to 14 are the tip stories,
        /// 15 and 16 are the spider tutorials, 17 is Dr. X, and 18 to 26 are emails 1 to 9.
        /// </summary>
        public List<StorySequenceLevel> levelStorys = new List<StorySequenceLevel>();

        /// <summary>
        /// Stays null until a constructor call finishes. If loading throws, it remains null and the
        /// next GetInstance call tries again.
        /// </summary>
        static LevelDescription instance;
        #region Level Descriptions
        public LevelDescription()
        {
            try
            {
                // The ScreenManager singleton provides the ContentManager used for every texture
                // and video loaded below.
                ScreenManager manager = ScreenManager.GetInstance();

                // Loaded once and passed to all nine email StoryText objects as their background.
                // The Dr. X entry passes null instead.
                Texture2D imageEmailBlank = manager.Content.Load<Texture2D>("story_images/EmailBlank_MegaTech");

                // One local is reused for every level entry. Each assignment creates a new object,
                // so entries already in levelStorys are not affected.
                StorySequenceLevel storyLevel;

                #region Start of Game Stories
                VideoManager openingVideo = new VideoManager(manager.Content, "video/game_intro");
                // The skip settings and both state keys are set once here. Because this same
                // element is added to openingStory and to openingStoryWithKeyboard, a change here
                // alters both sequences.
                StoryVideo storyOpeningVideo = new StoryVideo(openingVideo) { showSkipButtonOnStateIsTrue = true, skipStateKeySP = "playedIntroSP", skipStateKeyMP = "playedIntroMP", showShipDelayDuration = 0.1f, showSkipDuration = 8.0 };
                openingStory.elements.Add(storyOpeningVideo);
                // When the intro finishes, control moves to the world map.
                openingStory.post = StorySequencePost.WorldMap;


                OverlayItemStory overlayItemKeyboard1 = new OverlayItemStory("Menus/PlayerSelect/player_1_keyboard");
                OverlayItemStory overlayItemKeyboard2 = new OverlayItemStory("Menus/PlayerSelect/player_2_keyboard");
                OverlayItemStory overlayItemKeyboard3 = new OverlayItemStory("Menus/PlayerSelect/player_3_keyboard");
                // The player-select screen gets three per-player overlays, registered under the
                // keys "1", "2" and "3".
                OverlaySplashScreen overlayItemKeyboardSplash = new OverlaySplashScreen("Menus/PlayerSelect/player_select_keyboard", 1.0f);
                overlayItemKeyboardSplash.AddOverlayItem("1", overlayItemKeyboard1);
                overlayItemKeyboardSplash.AddOverlayItem("2", overlayItemKeyboard2);
                overlayItemKeyboardSplash.AddOverlayItem("3", overlayItemKeyboard3);
                // The overlay comes first, so the keyboard player-select screen plays before the
                // shared intro video.
                openingStoryWithKeyboard.elements.Add(overlayItemKeyboardSplash);
                openingStoryWithKeyboard.elements.Add(storyOpeningVideo);
                openingStoryWithKeyboard.post = StorySequencePost.WorldMap;

                // The same overlay object is reused for three sequences: with the intro, without
                // it, and for the territory story.
                keyboardOverlayNoOpeningStory.elements.Add(overlayItemKeyboardSplash);
                keyboardOverlayNoOpeningStory.post = StorySequencePost.WorldMap;

                // Same content as keyboardOverlayNoOpeningStory; only the post target differs,
                // sending the player to the territory tutorial instead of the world map.
                territoryStory.elements.Add(overlayItemKeyboardSplash);
                territoryStory.post = StorySequencePost.TerritoryTutorial;

                // Created here rather than at field initialization, unlike the sequences above.
                this.splashScreenStory = new StorySequence();
                this.splashScreenStoryDevMode = new StorySequence();
                // Only the normal splash sequence gets this gamepad splash, with a value of 5f.
                // Dev mode goes straight to the loading chain.
                splashScreenStory.elements.Add(new StorySplashScreen(manager.Content.Load<Texture2D>("story_images/Splash_gamepad"), 5f));

                Texture2D splashImage = manager.Content.Load<Texture2D>("story_images/Splash_misfits");
                // Built with null, and the splash image is handed to the last item instead.
                LoadingScreenSpash loadingSeq = new LoadingScreenSpash(null);
                // Items are added in this order: host start-up, the standalone-to-Steam data
                // conversion prompt, score upload, achievement upload, and finally asset loading
                // with the splash image.
                loadingSeq.AddItem(new StartUpHostProcessing());
                loadingSeq.AddItem(new UpgradeStoryPromptConvertDataStandaloneToSteam());
                loadingSeq.AddItem(new UpgradeStoryLoadScoresToSteam());
                loadingSeq.AddItem(new UpgradeStoryLoadAchievementsToSteam());
                loadingSeq.AddItem(new StartUpAssetLoadStory(splashImage));

                splashScreenStory.elements.Add(loadingSeq);
                // The one loading chain is shared by both splash sequences, so any change to its
                // items affects dev mode too.
                splashScreenStoryDevMode.elements.Add(loadingSeq);

                // Both splash sequences end at the main menu.
                splashScreenStory.post = StorySequencePost.MainMenu;
                splashScreenStoryDevMode.post = StorySequencePost.MainMenu;

                #endregion

                #region Closing Sequence
                // The asset name contains a space and must match the content path exactly.
                VideoManager closingVideo = new VideoManager(manager.Content, "video/ENDING FINAL");
                StoryVideo storyClosing = new StoryVideo(closingVideo);
                closingStory.elements.Add(storyClosing);
                // Credits are queued after the ending video in the same sequence.
                closingStory.elements.Add(new StoryCredits());
            	// closingStory is the only sequence here that sets this flag.
            	closingStory.skipMovesToNextStoryElement = true;
            	// After the ending and credits, control returns to the world map through the
            	// WorldMapAfterClose target rather than the plain WorldMap one.
            	closingStory.post = StorySequencePost.WorldMapAfterClose;
               
                #endregion

                #region Tutorial

                // Both start as null so that the first entry is built with no text before or
                // after.
                StoryText storyText0 = null;
                StoryText storyText1 = null;

                // Entry 0 is a placeholder, so a node whose storyIndex is 0 gets a level with no
                // story text.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);

                // A fresh StoryText is made before its lines are filled. The null passed to entry
                // 0 stays null.
                storyText0 = new StoryText();
                storyText0.character = characters.tom;
                
                // The second argument rises from line to line (1, 2.5, 4.5, 6.5 here), giving each
                // line a later value than the one before it.
                storyText0.textLines.Add(new StoryTextLine("TOM's real name is 10EX",1f));
                storyText0.textLines.Add(new StoryTextLine("But TOM prefers TOM", 2.5f));
                storyText0.textLines.Add(new StoryTextLine("TOM likes to imagine he's a ninja assassin", 4.5f));
                storyText0.textLines.Add(new StoryTextLine("Which is silly, because TOM has no imagination", 6.5f));

                storyText1 = null;
                // Entry 1. This is the only level whose storyBefore has a post target, which sends
                // it into the tutorial. storyBefore must be non-null after this constructor call,
                // or the next line throws.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                storyLevel.storyBefore.post = StorySequencePost.Tutorial;
                levelStorys.Add(storyLevel);
                #endregion

                #region Level 1 - Energy capsule
                // Built in the level 1 region but used only as the first element of level 2's
                // storyBefore.
                StoryBillboard billboardLevelOne = new StoryBillboard(1);

                storyText0 = new StoryText();
                storyText0.character = characters.tom;
                storyText0.textLines.Add(new StoryTextLine("TOM fills circuit with energy",1f));
                storyText0.textLines.Add(new StoryTextLine("Till they pop", 2.5f));
                storyText0.textLines.Add(new StoryTextLine("Pop Pop Pop", 4f));

                // storyText1 becomes the second constructor argument, which is the after-level
                // story in the level 2 layout below.
                storyText1 = new StoryText();
                storyText1.character = characters.megacorp;
                storyText1.textLines.Add(new StoryTextLine("--- Incoming message from MegaCorp ---", 1f));
                storyText1.textLines.Add(new StoryTextLine("10EX: well done. Your services are no longer required", 3.5f));
                storyText1.textLines.Add(new StoryTextLine("Please think of this as an opportunity to grow...", 6.5f));
                storyText1.textLines.Add(new StoryTextLine("outside of the company", 9.5f));
                storyText1.textLines.Add(new StoryTextLine("Have a nice day", 12.5f));

                // Entry 2, holding text both before and after the level.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel); //level 1
                #endregion

                #region Level 2 - Sedate Ninjas,  Very Butch
                // Entry 3 uses the parameterless constructor, and its storyBefore and storyAfter
                // elements are filled directly. This lets the before-story hold the billboard
                // followed by the text.
                storyLevel = new StorySequenceLevel();
                // The billboard is added first, so it plays before this text.
                storyLevel.storyBefore.elements.Add(billboardLevelOne);

                storyText0 = new StoryText();
                storyText0.character = characters.tom;
                storyText0.textLines.Add(new StoryTextLine("MegaCorp is silly", 1f));
                storyText0.textLines.Add(new StoryTextLine("TOM doesn't have a nice day", 2.5f));
                storyText0.textLines.Add(new StoryTextLine("Tom fills circuits with energy", 4f));
                storyText0.textLines.Add(new StoryTextLine("Pop Pop Pop", 5.5f));
                storyLevel.storyBefore.elements.Add(storyText0);


                storyText1 = new StoryText();
                storyText1.character = characters.megacorp;
                storyText1.textLines.Add(new StoryTextLine("--- Incoming message from MegaCorp: Legal Deptartment ---", 1f));
                storyText1.textLines.Add(new StoryTextLine("10EX: MegaCorp reminds you that you signed a non-compete", 3.5f));
                storyText1.textLines.Add(new StoryTextLine("Shutting down our systems is a clear violation of this", 6.5f));
                storyText1.textLines.Add(new StoryTextLine("We may seek damages", 10f));
                // MegaCorp's message goes after the level, matching the before/after split of
                // entry 2.
                storyLevel.storyAfter.elements.Add(storyText1);

                levelStorys.Add(storyLevel); //level 2 (tom 1)
                #endregion
                
                #region Level 2.1 - STOP RED (demo level 1)
                // Every tip entry (entries 4 to 14) gives 0f for all of its lines, unlike the
                // timed story entries, which use rising values.
                storyText0 = new StoryText();
                storyText0.character = characters.tip;
                storyText0.textLines.Add(new StoryTextLine("DEMO MODE: Red tiles", 0f));
                storyText0.textLines.Add(new StoryTextLine("Don't energize the red tiles", 0f));
                storyText0.textLines.Add(new StoryTextLine("Seriously, just don't", 0f));

                storyText1 = null;
                // Entry 4. With a null after-text, only the tip appears before the level.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);
                #endregion

                #region Level 2.2 - Wrap Around (demo level 2)

                storyText0 = new StoryText();
                storyText0.character = characters.tip;
                storyText0.textLines.Add(new StoryTextLine("DEMO MODE: Wrap Around", 0f));
                storyText0.textLines.Add(new StoryTextLine("Energy can wrap from one side of the board to the other", 0f));
                storyText0.textLines.Add(new StoryTextLine("(trippy I know)", 0f));

                storyText1 = null;
                // Entry 5.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);
                #endregion

                #region Level 3 - TERROR CYCLE (demo level 3)

                storyText0 = new StoryText();
                storyText0.character = characters.tip;
                storyText0.textLines.Add(new StoryTextLine("DEMO MODE: Mystery tiles", 0f));
                storyText0.textLines.Add(new StoryTextLine("When energized, the '?' tiles reveal themselves", 0f));
                storyText0.textLines.Add(new StoryTextLine("You can rotate the '?' tiles", 0f));

                storyText1 = null;
                // Entry 6.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);
                #endregion

                #region Level 4 - SPIDER CYCLE (demo level 4)

                storyText0 = new StoryText();
                storyText0.character = characters.tip;
                storyText0.textLines.Add(new StoryTextLine("DEMO MODE: Energy Spiders", 0f));
                storyText0.textLines.Add(new StoryTextLine("Causing the 'energy' spider to die gives off an energy pulse.", 0f));
                storyText0.textLines.Add(new StoryTextLine("From the shadows of death springs life and stuff", 0f));

                storyText1 = null;
                // Entry 7.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);
                #endregion

                #region Level 5 - TOM KILLS EVERYTHING (demo level 5)

                storyText0 = new StoryText();
                storyText0.character = characters.tip;
                storyText0.textLines.Add(new StoryTextLine("DEMO MODE: Dexterity", 0f));
                storyText0.textLines.Add(new StoryTextLine("Forcing you to use your stickies creatively", 0f));

                storyText1 = null;
                // Entry 8.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);
                #endregion

                #region Level 6 - NO TEXT? (demo level 6)

                storyText0 = new StoryText();
                storyText0.character = characters.tip;
                storyText0.textLines.Add(new StoryTextLine("DEMO MODE: Difficult Mystery Tiles", 0f));
                storyText0.textLines.Add(new StoryTextLine("(Yellow tiles cannot be rotated, obviously)", 0f));

                storyText1 = null;
                // Entry 9.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);

                #endregion

                #region Level 7 - NO TEXT? Really? (demo level 7)
                storyText0 = new StoryText();
                storyText0.character = characters.tip;
                storyText0.textLines.Add(new StoryTextLine("DEMO MODE: Difficult Wrap Around", 0f));
                storyText0.textLines.Add(new StoryTextLine("(Hint: wraps around 3 times...)", 0f));
                storyText0.textLines.Add(new StoryTextLine("TIP: win with the golden energy capsule full to get a prize", 0f));

                storyText1 = null;
                // Entry 10. The third line adds a reward hint to the tip.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);

                #endregion

                #region Level 8 - RED AND YELLOW AND SPIDERS (demo level 8)

                storyText0 = new StoryText();
                storyText0.character = characters.tip;
                storyText0.textLines.Add(new StoryTextLine("DEMO MODE: Difficult Energy Spiders", 0f));
                storyText0.textLines.Add(new StoryTextLine("Energy spiders + mystery tiles = YAY!", 0f));

                storyText1 = null;
                // Entry 11.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);


                #endregion

                #region Level 9 - SHOCK TO DEATH (demo level 9)

                storyText0 = new StoryText();
                storyText0.character = characters.tip;
                storyText0.textLines.Add(new StoryTextLine("DEMO MODE: Difficult Red tiles", 0f));
                storyText0.textLines.Add(new StoryTextLine("You may wanna think this through before sending energy through", 0f));

                storyText1 = null;
                // Entry 12.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);
                #endregion

                #region Level 10 - SPEEDY SPIDERS (demo level 10)
                storyText0 = new StoryText();
                storyText0.character = characters.tip;
                storyText0.textLines.Add(new StoryTextLine("DEMO MODE: Difficult Dexterity", 0f));
                storyText0.textLines.Add(new StoryTextLine("You'd better move fast", 0f));
                // This sentence is split across two text lines, which is why this one ends with a
                // comma and a trailing space.
                storyText0.textLines.Add(new StoryTextLine("TIP: get close to a spider without dying, ", 0f));
                storyText0.textLines.Add(new StoryTextLine("and you can steal their energy", 0f));

                storyText1 = null;
                // Entry 13.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);

                #endregion

                #region Level 11 - CHASER (demo level 11)
                storyText0 = new StoryText();
                storyText0.character = characters.tip;
                storyText0.textLines.Add(new StoryTextLine("DEMO MODE: Chasers", 0f));
                storyText0.textLines.Add(new StoryTextLine("These spiders have learned how to chase you", 0f));
                storyText0.textLines.Add(new StoryTextLine("Lucky you", 0f));

                storyText1 = null;
                // Entry 14, the last tip entry.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);

                #endregion

                #region SPIDER COLLISION - TUTOTIPS

                // Tutorial entries set storyImages alongside the text. Their values step by 4 (1,
                // 5, 9, 13), one for each numbered instruction.
                storyText0 = new StoryText();
                storyText0.character = characters.tutorial;
                storyText0.storyImages = TutorialImages.SpiderCollision;
                storyText0.textLines.Add(new StoryTextLine("About Killing Spiders:", 1f));
                storyText0.textLines.Add(new StoryTextLine("1) Plant Sticky at Intersection", 5f));
                storyText0.textLines.Add(new StoryTextLine("2) Wait for them to Collide...", 9f));
                storyText0.textLines.Add(new StoryTextLine("3) ...spider guts! (but watch out, they come back!)", 13f));

                storyText1 = null;
                // Entry 15.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);
           
                #endregion
                
                #region ORANGE ENERGY COLLISION

                // Same layout and values as the spider tutorial, with a different image set and
                // different wording.
                storyText0 = new StoryText();
                storyText0.character = characters.tutorial;
                storyText0.storyImages = TutorialImages.EnergySpiderCollision;
                storyText0.textLines.Add(new StoryTextLine("About the ORANGE Spiders :", 1f));
                storyText0.textLines.Add(new StoryTextLine("1) Plant Sticky at Intersection", 5f));
                storyText0.textLines.Add(new StoryTextLine("2) Wait for them to Collide...", 9f));
                storyText0.textLines.Add(new StoryTextLine("3) ...energy! (they come back too!)", 13f));

                storyText1 = null;
                // Entry 16.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);

                #endregion
                
                #region Dr. X

                // Uses the position-and-image constructor with the same (200, 270) position as the
                // emails, but passes null for the image.
                storyText0 = new StoryText(new Vector2(200, 270), null);
                storyText0.character = characters.DrX;
                // Reuses the orange-spider tutorial image set rather than having one of its own.
                storyText0.storyImages = TutorialImages.EnergySpiderCollision;
                storyText0.textLines.Add(new StoryTextLine("What an amazing level this be.", 1f));
                storyText0.textLines.Add(new StoryTextLine("Such difficulty.", 5f));
                storyText0.textLines.Add(new StoryTextLine("Such skill required.", 9f));

                storyText1 = null;
                // Entry 17.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);

                #endregion

                #region Email #1

                // All nine emails use this constructor with position (200, 270) and the shared
                // blank email texture. Only the character and the text lines differ.
                storyText0 = new StoryText(new Vector2(200, 270), imageEmailBlank);
                storyText0.character = characters.megacorp;
                storyText0.textLines.Add(new StoryTextLine("Hello TOM,", 1.5f));
                storyText0.textLines.Add(new StoryTextLine("Thanks for corrupting our 'Pet of the Future', appreciate that.", 2.5f));
                storyText0.textLines.Add(new StoryTextLine("Had to tell people they're out of stock, which costs us money.", 5.0f));
                storyText0.textLines.Add(new StoryTextLine("But you're not a shareholder, are you?", 7.5f));
                storyText0.textLines.Add(new StoryTextLine("Well, our scientists have come up with an encryption", 10.0f));
                storyText0.textLines.Add(new StoryTextLine("that should keep you from causing more trouble.", 12f));
                storyText0.textLines.Add(new StoryTextLine("Give our regards to Dr. X,", 14.5f));
                storyText0.textLines.Add(new StoryTextLine("-- Mega-Tech Management", 16.0f));

                storyText1 = null;
                // Entry 18, the first email. The emails fill entries 18 to 26 in order.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);

                #endregion
                
                #region Email #2

                storyText0 = new StoryText(new Vector2(200, 270), imageEmailBlank);
                storyText0.character = characters.megacorp;

                storyText0.textLines.Add(new StoryTextLine("Hello again,", 1f));
                storyText0.textLines.Add(new StoryTextLine("So we see you're figuring out the encryption.", 2f));
                storyText0.textLines.Add(new StoryTextLine("Very clever for a virus with an un-clever name.", 4.0f));
                storyText0.textLines.Add(new StoryTextLine("Well, our scientists have come up with something more clever.", 6.0f));
                storyText0.textLines.Add(new StoryTextLine("They've found a way to absorb the infection.", 8.5f));
                storyText0.textLines.Add(new StoryTextLine("Have fun spreading a bunch of nothing.", 10.5f));
                storyText0.textLines.Add(new StoryTextLine("-- Mega-Tech Management", 12.0f));

                storyText1 = null;
                // Entry 19.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);

                #endregion
                
                #region Email #3

                storyText0 = new StoryText(new Vector2(200, 270), imageEmailBlank);
                storyText0.character = characters.megacorp;

                storyText0.textLines.Add(new StoryTextLine("Hey there,", 1f));
                storyText0.textLines.Add(new StoryTextLine("OK, so we've fired some guys over the whole teleporter thing.", 2f));
                storyText0.textLines.Add(new StoryTextLine("Hope you're happy about that.", 4.0f));
                storyText0.textLines.Add(new StoryTextLine("We've completely reworked our systems.", 6.0f));
                storyText0.textLines.Add(new StoryTextLine("Your reign of terror ends now.", 8f));
                storyText0.textLines.Add(new StoryTextLine("Sorry, can't afford any more spin doctors for your messes.", 10.0f));
                storyText0.textLines.Add(new StoryTextLine("Will miss our little chats.", 12.5f));
                storyText0.textLines.Add(new StoryTextLine("-- Mega-Tech Management", 14.0f));

                // Entry 20.
                storyText1 = null;
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);

                #endregion

                #region Email #4

                storyText0 = new StoryText(new Vector2(200, 270), imageEmailBlank);
                storyText0.character = characters.megacorp;

                storyText0.textLines.Add(new StoryTextLine("Look", 1f));
                storyText0.textLines.Add(new StoryTextLine("This is getting obnoxious.", 2f));
                storyText0.textLines.Add(new StoryTextLine("We've got some new system architecture for you.", 4.0f));
                storyText0.textLines.Add(new StoryTextLine("Consider yourself limited.", 6.0f));
                storyText0.textLines.Add(new StoryTextLine("We can not afford to have you messing with our sidewalks.", 8f));
                storyText0.textLines.Add(new StoryTextLine("Wish we could say it's been fun.", 10.5f));
                storyText0.textLines.Add(new StoryTextLine("-- Mega-Tech Management", 12.0f));

                storyText1 = null;
                // Entry 21.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);

                #endregion

                #region Email #5

                storyText0 = new StoryText(new Vector2(200, 270), imageEmailBlank);
                storyText0.character = characters.megacorp;

                storyText0.textLines.Add(new StoryTextLine("Hey TOM!", 1f));
                storyText0.textLines.Add(new StoryTextLine("We may have gotten off on the wrong foot.", 2f));
                storyText0.textLines.Add(new StoryTextLine("We talked it over, and we LOVE what you're doing, how fun!", 4.5f));
                storyText0.textLines.Add(new StoryTextLine("That whole sidewalk incident was hilarious! Seriously!", 7f));
                storyText0.textLines.Add(new StoryTextLine("We've decided to help you out.", 9.5f));
                storyText0.textLines.Add(new StoryTextLine("Just route the infection to the red areas,", 11f));
                storyText0.textLines.Add(new StoryTextLine("and the virus will spread faster!", 12.5f));
                storyText0.textLines.Add(new StoryTextLine("No need for thanks, keep on 'truckin'!", 14f));
                storyText0.textLines.Add(new StoryTextLine("-- Mega-Tech Management", 15.5f));

                storyText1 = null;
                // Entry 22.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);

                #endregion

                #region Email #6

                storyText0 = new StoryText(new Vector2(200, 270), imageEmailBlank);
                storyText0.character = characters.megacorp;

                storyText0.textLines.Add(new StoryTextLine("Hey TOM,", 1f));
                storyText0.textLines.Add(new StoryTextLine("Couldn't help but notice you aren't using those red areas.", 2f));
                storyText0.textLines.Add(new StoryTextLine("They'll spread the infection faster!", 4.5f));
                storyText0.textLines.Add(new StoryTextLine("Just thought we'd remind you.", 6.5f));
                storyText0.textLines.Add(new StoryTextLine("Hope you're having fun!", 8f));
                storyText0.textLines.Add(new StoryTextLine("Love always,", 9.5f));
                storyText0.textLines.Add(new StoryTextLine("-- Mega-Tech Management", 10.5f));

                storyText1 = null;
                // Entry 23.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);

                #endregion

                #region Email #7

                storyText0 = new StoryText(new Vector2(200, 270), imageEmailBlank);
                storyText0.character = characters.megacorp;

                storyText0.textLines.Add(new StoryTextLine("So...", 1f));
                storyText0.textLines.Add(new StoryTextLine("We've been spending all this time upgrading our systems.", 2f));
                storyText0.textLines.Add(new StoryTextLine("Just never thought to upgrade our security DRONEs.", 4.5f));
                storyText0.textLines.Add(new StoryTextLine("So we'd like to introduce you to a new, more advanced DRONE.", 7f));
                storyText0.textLines.Add(new StoryTextLine("You'll find they're a bit more resistant to your fancy tricks.", 10f));
                storyText0.textLines.Add(new StoryTextLine("You kids have fun in there!", 12.5f));
                storyText0.textLines.Add(new StoryTextLine("-- Mega-Tech Management", 14f));

                storyText1 = null;
                // Entry 24.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);

                #endregion

                #region Email #8

                storyText0 = new StoryText(new Vector2(200, 270), imageEmailBlank);
                storyText0.character = characters.megacorp;
                // This email's values start at 2 rather than 1. Each entry sets its own values
                // freely.
                storyText0.textLines.Add(new StoryTextLine("OK", 2f));
                storyText0.textLines.Add(new StoryTextLine("You've survived our upgraded drones.", 3f));
                storyText0.textLines.Add(new StoryTextLine("But we didn't NAME them. Is that where you get your power?", 5f));
                storyText0.textLines.Add(new StoryTextLine("We've modified our DRONEs again.", 8f));
                storyText0.textLines.Add(new StoryTextLine("But this time we affectionately named them 'TOM-hunter-killer-guys'. ", 10f));
                storyText0.textLines.Add(new StoryTextLine("Don't ask us why, just thought it was a fun name!", 13f));
                storyText0.textLines.Add(new StoryTextLine("Hugs and Kisses,", 15f));
                storyText0.textLines.Add(new StoryTextLine("-- Mega-Tech Management", 16f));

                storyText1 = null;
                // Entry 25.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);

                #endregion

                #region Email #9

                storyText0 = new StoryText(new Vector2(200, 270), imageEmailBlank);
                storyText0.character = characters.megacorp;
                storyText0.textLines.Add(new StoryTextLine("TOM,", 2f));
                // The sentence continues on the next line, so this string keeps its trailing
                // space.
                storyText0.textLines.Add(new StoryTextLine("Congratulations, you've pretty much destroyed ", 3f));
                storyText0.textLines.Add(new StoryTextLine("every invention in the City of Tomorrow (TM).", 4.5f));
                storyText0.textLines.Add(new StoryTextLine("Guess there's nothing left to destroy, how sad.", 6.5f));
                storyText0.textLines.Add(new StoryTextLine("Thanks for ruining the city.", 9f));
                storyText0.textLines.Add(new StoryTextLine("-- Mega-Tech Management", 10f));

                storyText1 = null;
                // Entry 26, the last one. A storyIndex of 27 or more has no entry.
                storyLevel = new StorySequenceLevel(storyText0, storyText1);
                levelStorys.Add(storyLevel);

                #endregion
            }
            catch (Exception)
            {
                // Rethrows the original exception with its stack trace kept, so GetInstance never
                // stores a partly built object.
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Creates the object lazily on the first call, which triggers all of the content loading
        /// in the constructor. Later calls return the cached object.
        /// </summary>
        public static LevelDescription GetInstance()
        {
            if (instance == null)
            {
                instance = new LevelDescription();
            }

            return instance;
        }

        public StorySequenceLevel GetActivatedStorySequenceLevel()
        {
            // Looks up the entry directly by storyIndex, with no bounds check. An index outside 0
            // to 26 throws ArgumentOutOfRangeException, and a null activatedNode throws
            // NullReferenceException.
            return levelStorys[AreaMapData.GetInstance().activatedNode.storyIndex];
        }
    }
}

/*
 * Draws a per-level score panel for a map screen: a background, the level title, the best score, a
 * medal or placeholder icon, and a ranked player list, or a locked variant when the level is
 * locked. The constructor first fills the shared LevelRanking store with filler scores from an XML
 * file and, on Steam hosts, with best scores from the other used save slots. LoadContent must run
 * before any drawing, since it loads the textures and the glitch shader and fixes most layout
 * positions relative to the given position. SetNode picks the map node, measures its text, asks
 * the host to refresh the leaderboard and calls Refresh, which fetches the ranking list and can
 * start a short glitch that Update fades out.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using CircuitGame.CGInterfaces;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame.OtherScreens
{
    /// <summary>
    /// Draw opens and closes its own SpriteBatch batches, so it has to be called while no other
    /// batch on the same SpriteBatch is open, or Begin throws.
    /// </summary>
    public class MiniLeaderboardComponent
    {
        private const string TITLE_HIGHSCORE = "HIGH SCORE";
        private const string MESSAGE_LOCKED = "locked";
        private const string MESSAGE_SKIPPED = "skipped";

        /// <summary>
        /// Set only by the constructor; every layout position below is this point plus
        /// backgroundBorderOffset plus a per-element offset.
        /// </summary>
        private Vector2 _position = Vector2.Zero;
        public Vector2 position
        {
            get { return _position; }
            private set { _position = value; }
        }

        private bool _Visible;
        public bool Visible
        {
            get { return _Visible; }
            set { _Visible = value; }
        }

        private ScreenManager screenManager;

        /// <summary>
        /// Assigned by SetNode and read by Draw without a null check, so SetNode must run before
        /// the first Draw.
        /// </summary>
        public MapNode currentMapNode;

        private Texture2D forgroundNormal;
        private Texture2D backgroundNormal;
        private Texture2D backgroundLocked;
        private string title = string.Empty;
        /// <summary>
        /// Premultiplied in the constructor, because the default AlphaBlend state used by Draw
        /// expects premultiplied colours.
        /// </summary>
        private Color playerSelectionBarColor = new Color(18, 76, 54, 200);

        private Vector2 titlePosition = Vector2.Zero;
        private Vector2 titleOrigin = Vector2.Zero;

        private Vector2 highScoreTitlePosition = Vector2.Zero;
        private Vector2 highScoreTitleOrigin = Vector2.Zero;

        private Vector2 messageTitlePosition = Vector2.Zero;
        private Vector2 messageLockedOrigin = Vector2.Zero;
        private Vector2 messageSkippedOrigin = Vector2.Zero;

        private Vector2 highScorePosition = Vector2.Zero;
        private Vector2 highScoreOrigin = Vector2.Zero;

        private Vector2 medalPosition = Vector2.Zero;
        private Vector2 medalOrigin = Vector2.Zero;

        private Vector2 componentDimensions = Vector2.Zero;
        /// <summary>
        /// Shared base offset from position to the panel's content area, e.g. with position (100,
        /// 50) the content starts at (216, 167).
        /// </summary>
        private readonly Vector2 backgroundBorderOffset = new Vector2(116, 117);

        private Vector2 selectionBarOffset = Vector2.Zero;

        private float fontScaleTitle = 1.0f;
        private float fontScaleScore = 1.5f;
        private float fontScalePlayerItem = 0.75f;

        private float medalScale = 0.6f;

        private Vector2 backgroundPosition = Vector2.Zero;
        private Vector2 iconPosition = Vector2.Zero;
        private Vector2 iconOrigin = Vector2.Zero;

        private Texture2D iconUnknown;

        private Effect glitchEffect;
        /// <summary>
        /// Glitch state: glitchTimer counts down from glitchDelay, and glitchFactor is the
        /// remaining fraction, so the effect fades from 1 to 0.
        /// </summary>
        private float glitchFactor = 0.0f;
        private double glitchTimer = 0.0;
        private double glitchDelay = 0.25; // in seconds
        private bool isGlitching = false;

        private string highScoreMessage = string.Empty;

        private Texture2D rectangleTexture;
        /// <summary>
        /// Highlight bar for the current player's row; its size and X are fixed up front, while
        /// Draw sets Y per row.
        /// </summary>
        private Microsoft.Xna.Framework.Rectangle rectangleCurrentPlayer = Rectangle.Empty;

        /// <summary>
        /// Ranking rows for the shown level, filled by Refresh; null means no ranking was found and
        /// Draw leaves the list out.
        /// </summary>
        private List<Player> currentLevelPlayerList;

        /// <summary>
        /// Returns the same four texture paths that LoadContent fetches from BackgroundAssetLoader,
        /// so the two lists must be changed together.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            return new List<string>
                {
                    "Map/Schematics/mini_leaderboard_fg", 
                    "Map/Schematics/mini_leaderboard_bg", 
                    "Map/Schematics/mini_leaderboard_locked",
                    "Map/Schematics/unknown_icon"
                };
        }

        /// <summary>
        /// Score loading happens here rather than in LoadContent, so the ranking store is filled
        /// before the first SetNode looks a list up.
        /// </summary>
        public MiniLeaderboardComponent(ScreenManager screenManager, Vector2 Position)
        {
            this.screenManager = screenManager;
            
            position = Position;

            LoadFillerScores();

            if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
            {
                LoadOtherSaveSlotScores();
            }

            // A 1x1 white texture that Draw stretches over rectangleCurrentPlayer and tints,
            // giving a solid coloured bar.
            rectangleTexture = new Texture2D(this.screenManager.GraphicsDevice, 1, 1);
            rectangleTexture.SetData(new Color[] { Color.White });

            // The height of 31 matches the 31.5 row step in Draw, so one bar covers one row.
            rectangleCurrentPlayer = new Rectangle(0, 0, 269, 31);

            playerSelectionBarColor = CommonGraphicRoutines.PreMultiplyAlpha(playerSelectionBarColor);
        }

        public void LoadContent()
        {

            forgroundNormal = BackgroundAssetLoader.GetTexture("Map/Schematics/mini_leaderboard_fg");
            backgroundNormal = BackgroundAssetLoader.GetTexture("Map/Schematics/mini_leaderboard_bg");
            backgroundLocked = BackgroundAssetLoader.GetTexture("Map/Schematics/mini_leaderboard_locked");
            iconUnknown = BackgroundAssetLoader.GetTexture("Map/Schematics/unknown_icon");

            backgroundPosition = position;

            // The bar starts 3 pixels inside the content area, e.g. position.X 100 gives 100 + 116
            // + 3 = 219.
            rectangleCurrentPlayer.X = (int)(backgroundPosition.X + backgroundBorderOffset.X) + 3;

            // The origin is the texture centre, so the icon is drawn centred on iconPosition;
            // integer division drops a half pixel on odd sizes.
            iconOrigin.X = iconUnknown.Width / 2;
            iconOrigin.Y = iconUnknown.Height / 2;

            iconPosition = (position + backgroundBorderOffset);
            iconPosition.X += 0.0f;
            iconPosition.Y += 0.0f;

            highScoreTitlePosition = position + backgroundBorderOffset;
            highScorePosition = position + backgroundBorderOffset;

            componentDimensions = new Vector2(275, 400);

            Vector2 v = Vector2.Zero;
            // Both status messages are centred horizontally on messageTitlePosition and hang down
            // from it, since the origin Y is 0.
            v = screenManager.nuMilitia22Font.MeasureString(MESSAGE_LOCKED);
            messageLockedOrigin.X = v.X / 2;
            messageLockedOrigin.Y = 0;

            v = screenManager.nuMilitia22Font.MeasureString(MESSAGE_SKIPPED);
            messageSkippedOrigin.X = v.X / 2;
            messageSkippedOrigin.Y = 0;

            // With position (100, 50) this gives (100 + 116 + 140, 50 + 117 + 49) = (356, 216).
            messageTitlePosition = position + backgroundBorderOffset;
            messageTitlePosition.X += 140;
            messageTitlePosition.Y += 49;

            // The origin below is measured from the label as built here; Update rebuilds the text
            // each frame but does not measure it again.
            highScoreMessage = TITLE_HIGHSCORE;

            if (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign)
            {
                highScoreMessage += " (SP)";
            }
            else
            {
                highScoreMessage += " (MP)";
            }

            v = screenManager.ocra16Font.MeasureString(highScoreMessage);
            highScoreTitleOrigin.X = v.X / 2;
            highScoreTitleOrigin.Y = v.Y / 2;

            // X is centred on the 275-wide panel, e.g. position (100, 50) gives (216 + 137.5, 167
            // + 127) = (353.5, 294).
            highScoreTitlePosition = position + backgroundBorderOffset; 
            highScoreTitlePosition.X += (componentDimensions.X / 2);
            highScoreTitlePosition.Y += 127;

            // The gold texture's centre serves as the origin for all three medals, which are drawn
            // at medalScale.
            SharedTextureContent.LoadMedalTextures();
            medalOrigin.X = SharedTextureContent.medalGold.Width / 2;
            medalOrigin.Y = SharedTextureContent.medalGold.Height / 2;
            medalPosition = position + backgroundBorderOffset;
            medalPosition.X += 60;
            medalPosition.Y += 67;

            // The unknown icon takes the medal's spot, so an unsolved level shows its placeholder
            // where the medal would be.
            iconPosition = medalPosition;

            // The shader is shared by every glitch batch in Draw; its parameters are set here, in
            // Update and in Reset.
            glitchEffect = screenManager.Content.Load<Effect>("effects/glitch");
            glitchEffect.Parameters["glitchColor"].SetValue(Color.White.ToVector4());
            glitchEffect.Parameters["isPrey"].SetValue(false);
        }

        /// <summary>
        /// Reads the filler XML laid out below and adds each player with a positive score as a
        /// FillerPlayer for the node's level and campaign.
        /// </summary>
        private void LoadFillerScores()
        {

            /*
             *
             * XML as of 2013.07.17 
             *
        <Scores>
	        <MapNode ID="1" campaign="SinglePlayerCampaign">
		        <Player name="Player 1" score="5678" />
		        <Player name="Player 2" score="3456" />
		        <Player name="Player 3" score="1234" />
	        </MapNode>
        </Scores> 
        
         */

            XDocument xDoc = XDocument.Load("XML/FillerGameScores.xml");
            // A missing or unreadable file makes XDocument.Load throw out of the constructor; a
            // root other than Scores leaves nothing loaded.
            XElement xElemScores = xDoc.Element("Scores");
            if (xElemScores != null)
            {
                var nodeEnum = xElemScores.Elements("MapNode").GetEnumerator();
                if (nodeEnum != null)
                {
                    while (nodeEnum.MoveNext())
                    {
                        // MapNode elements with no attributes are skipped.
                        if (nodeEnum.Current.HasAttributes)
                        {
                            int level = -1;
                            XAttribute xAttIdNode = nodeEnum.Current.Attribute("ID");
                            XAttribute xAttCampaign = nodeEnum.Current.Attribute("campaign");
                            // A node whose ID is not a whole number is skipped with all its
                            // players.
                            if (int.TryParse(xAttIdNode.Value.ToString(), out level))
                            {
                                // A missing campaign attribute means single player; a value that
                                // Enum.Parse rejects also leaves single player, because the
                                // exception is swallowed.
                                CampaignTypeEnum campaign = CampaignTypeEnum.SinglePlayerCampaign;
                                if (xAttCampaign != null)
                                {
                                    try
                                    {
                                        // Parsing ignores case, so "singleplayercampaign" also
                                        // matches.
                                        campaign = (CampaignTypeEnum)System.Enum.Parse(typeof(CampaignTypeEnum), xAttCampaign.Value, true);
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                                }


                                // go through each player
                                var playerEnum = nodeEnum.Current.Elements("Player").GetEnumerator();
                                if (playerEnum != null)
                                {
                                    while (playerEnum.MoveNext())
                                    {
                                        XElement currElem = playerEnum.Current;
                                        // A player needs both name and score; a non-numeric score
                                        // makes TryParse yield 0, and it is dropped with zero and
                                        // negative scores by the check below.
                                        if (currElem.HasAttributes)
                                        {
                                            XAttribute xAttrName = currElem.Attribute("name");
                                            XAttribute xAttrScore = currElem.Attribute("score");
                                            if ((xAttrName != null) && (xAttrScore != null))
                                            {
                                                int currScore = 0;
                                                int.TryParse(xAttrScore.Value.ToString(), out currScore);
                                                if (currScore > 0)
                                                {
                                                    LevelRanking.AddUpdatePlayer(campaign, level, xAttrName.Value.ToString(), LevelRanking.PlayerTypeEnum.FillerPlayer, currScore);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds each other used save slot's best scores for solved levels, for both campaigns,
        /// under the name "Save Slot #n" as an OtherSlotPlayer.
        /// </summary>
        private void LoadOtherSaveSlotScores()
        {
            /*
             * Go through the other save slots and pull in their high scores
             */
            var infoList = StoredData.GetAllSlotInfo();

            int total = infoList.Length;
            // Slot indices are zero-based, so saveSlotNumber must use the same numbering for the
            // current slot to be left out.
            for (int iSlot = 0; iSlot < total; iSlot++)
            {
                // skip current slot
                if (iSlot != GlobalSettings.saveSlotNumber)
                {
                    StoredData.SaveSlotInfo currInfo = infoList[iSlot];
                    if (currInfo.slotStatus == SlotStatusEnum.Used)
                    {
                        // ok, legit save slot. Let's extract the high HighScore
                        GameData gameData = new GameData();
                        // A slot whose game data cannot be read is passed over without an error.
                        if (DataManagement.TryGetGameData(iSlot, out gameData))
                        {
                            if (gameData.StoryDataDict != null)
                            {
                                // Pass 0 reads the single player campaign and pass 1 the
                                // multiplayer one.
                                for (int i = 0; i < 2; i++)
                                {
                                    CampaignTypeEnum currCampaignType = (i == 0) ? CampaignTypeEnum.SinglePlayerCampaign : CampaignTypeEnum.MultiPlayerCampaign;

                                    if (gameData.StoryDataDict.ContainsKey(currCampaignType))
                                    {
                                        StoryData storyData = gameData.StoryDataDict[currCampaignType];
                                        storyData.UpdateCalculations();

                                        if ((storyData.Billboards.MapDict != null) && (storyData.Billboards.MapDict.Count > 0))
                                        {
                                            foreach (var currMapDictItem in storyData.Billboards.MapDict)
                                            {
                                                // let's iterate through each area
                                                if (currMapDictItem.Value.MapNodes != null)
                                                {
                                                    if (currMapDictItem.Value.MapNodes.Count > 0)
                                                    {
                                                        foreach (var currMapNodeItem in currMapDictItem.Value.MapNodes)
                                                        {
                                                            if (currMapNodeItem.Value.isSolved)
                                                            {
                                                                // Only solved levels with a positive best score are
                                                                // added; the MapNodes key serves as the level
                                                                // number.
                                                                if (currMapNodeItem.Value.previousBest > 0)
                                                                {
                                                                    LevelRanking.AddUpdatePlayer(
                                                                        currCampaignType,
                                                                        currMapNodeItem.Key,
                                                                        "Save Slot #" + (iSlot + 1).ToString(),
                                                                        LevelRanking.PlayerTypeEnum.OtherSlotPlayer,
                                                                        currMapNodeItem.Value.previousBest
                                                                        );
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void LoadHostScores()
        {
            GameHostTypeEnum hostType = GlobalSettings.gameHostType;
        }

        /// <summary>
        /// While glitching, runs the timer down and feeds the shader, e.g. with glitchDelay 0.25
        /// and 0.1 s gone, the timer is 0.15 and the factor 0.6.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (isGlitching)
            {
                glitchTimer -= gameTime.ElapsedGameTime.TotalSeconds;

                // On the last frame the factor is set to 0 and still passed to the shader below,
                // so the effect ends with no glitch.
                if (glitchTimer <= 0)
                {
                    glitchFactor = 0;
                    isGlitching = false;
                }
                else
                {
                    glitchFactor = (float)(glitchTimer / glitchDelay);
                }

                // These parameters only change while glitching; afterwards the shader keeps the
                // last values, which end with a factor of 0.
                glitchEffect.Parameters["time"].SetValue((float)gameTime.TotalGameTime.TotalSeconds);
                glitchEffect.Parameters["glitchyness"].SetValue(glitchFactor);
                glitchEffect.Parameters["glitchColor"].SetValue(Color.White.ToVector4());
            }

            // Rebuilt each frame so the label follows a change of campaign without a new
            // LoadContent.
            highScoreMessage = TITLE_HIGHSCORE;

            if (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign)
            {
                highScoreMessage += " (SP)";
            }
            else
            {
                highScoreMessage += " (MP)";
            }
        }

        /// <summary>
        /// Draws in layers: background, then title and score under the glitch shader, then the
        /// tinted foreground over them, then the rest under the shader again; the batch last opened
        /// in either branch is closed at the end.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            if (!currentMapNode.isLocked)
            {
                screenManager.SpriteBatch.Begin();
                screenManager.SpriteBatch.Draw(backgroundNormal, backgroundPosition, Color.White);
                screenManager.SpriteBatch.End();

                screenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, glitchEffect);

                // The title's origin comes from SetNode, so its centring matches the current level
                // name.
                screenManager.SpriteBatch.DrawString(screenManager.ocra16Font, title, titlePosition, currentMapNode.nodeTint,
                                                     0.0f, titleOrigin, fontScaleTitle, SpriteEffects.None, 0.0f);

                // A skipped level shows no best score.
                if (!currentMapNode.isSkipped)
                {
                    screenManager.SpriteBatch.DrawString(screenManager.nuMilitia16Font, currentMapNode.previousBest.ToString(),
                                                         highScorePosition, currentMapNode.nodeTint, 0.0f, highScoreOrigin, fontScaleScore,
                                                         SpriteEffects.None, 0.0f);
                }

                screenManager.SpriteBatch.End();

                screenManager.SpriteBatch.Begin();
                screenManager.SpriteBatch.Draw(forgroundNormal, backgroundPosition, currentMapNode.nodeTint);
                screenManager.SpriteBatch.End();

                screenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, glitchEffect);

                screenManager.SpriteBatch.DrawString(screenManager.ocra16Font, highScoreMessage, highScoreTitlePosition, currentMapNode.nodeTint,
                                                     0.0f, highScoreTitleOrigin, fontScaleTitle, SpriteEffects.None, 0.0f);


                // For a non-skipped level, solved shows a medal and unsolved the unknown icon; a
                // skipped level shows the skipped message instead.
                if (!currentMapNode.isSkipped)
                {
                    if (currentMapNode.isSolved)
                    {
                        Texture2D currentMedalTex = null;

                        // Gold takes precedence over silver, and a solved level with neither gets
                        // bronze.
                        if (currentMapNode.goldenEnergyObtained)
                        {
                            currentMedalTex = SharedTextureContent.medalGold;
                        }
                        else if (currentMapNode.silverEnergyObtained)
                        {
                            currentMedalTex = SharedTextureContent.medalSilver;
                        }
                        else
                        {
                            currentMedalTex = SharedTextureContent.medalBronze;
                        }
                        screenManager.SpriteBatch.Draw(currentMedalTex, medalPosition, null, Color.White, 0.0f, medalOrigin, medalScale, SpriteEffects.None, 0.0f);
                    }
                    else
                    {
                        screenManager.SpriteBatch.Draw(iconUnknown, iconPosition, null, Color.White, 0.0f, iconOrigin, 1.0f, SpriteEffects.None, 0.0f);
                    }
                }
                else
                {
                    screenManager.SpriteBatch.DrawString(screenManager.nuMilitia22Font, MESSAGE_SKIPPED, messageTitlePosition, currentMapNode.nodeTint,
                                                     0.0f, messageSkippedOrigin, fontScaleTitle, SpriteEffects.None, 0.0f);
                }


                if (currentLevelPlayerList != null)
                {


                    // Rows start at the content area plus (15, 154); names go 25 to the right of
                    // the rank and scores a further 225.
                    Vector2 medalPos = position + backgroundBorderOffset;
                    Vector2 playerNamePlacePosition = medalPos;
                    Vector2 playerScorePosition = medalPos;

                    medalPos.X += 15;
                    medalPos.Y += 154;

                    int total = currentLevelPlayerList.Count;
                    for (int i = 0; i < total; i++)
                    {
                        playerNamePlacePosition = medalPos;
                        playerNamePlacePosition.X += 25;
                        playerScorePosition = playerNamePlacePosition;
                        playerScorePosition.X += 225;

                        // Any row whose name equals the current player's name gets the bar behind
                        // it, drawn first so the text lies on top.
                        if (currentLevelPlayerList[i].PlayerName == GlobalSettings.playerName)
                        {
                            // The bar sits 11 pixels above the row's text, e.g. a row at Y 321
                            // gets a bar at Y 310.
                            rectangleCurrentPlayer.Y = (int)medalPos.Y - 11;

                            screenManager.SpriteBatch.Draw(
                                rectangleTexture,
                                rectangleCurrentPlayer,
                                playerSelectionBarColor);
                        }


                        // Filler rows use light grey at alpha 127, premultiplied for AlphaBlend;
                        // all other player types use the node's tint.
                        Color currColor = currentMapNode.nodeTint;
                        switch (currentLevelPlayerList[i].PlayerType)
                        {
                            case LevelRanking.PlayerTypeEnum.FillerPlayer:
                                currColor = Color.LightGray;
                                currColor.A = 127;
                                currColor = CommonGraphicRoutines.PreMultiplyAlpha(currColor);
                                break;
                            case LevelRanking.PlayerTypeEnum.SteamPlayer:
                                break;
                        }

                        screenManager.SpriteBatch.DrawString(screenManager.ocra14Font, currentLevelPlayerList[i].PlayerRank.ToString(), medalPos, currColor,
                            0.0f, Vector2.Zero, fontScalePlayerItem, SpriteEffects.None, 0.0f);

                        // A name the font cannot draw makes DrawString throw, so "[#error]" is
                        // drawn in its place and the rest of the list still appears.
                        try
                        {
                            screenManager.SpriteBatch.DrawString(screenManager.ocra14Font, currentLevelPlayerList[i].DisplayPlayerName, playerNamePlacePosition, currColor,
                            0.0f, Vector2.Zero, fontScalePlayerItem, SpriteEffects.None, 0.0f);
                        }
                        catch (System.Exception)
                        {
                            screenManager.SpriteBatch.DrawString(screenManager.ocra14Font, "[#error]", playerNamePlacePosition, currColor,
                            0.0f, Vector2.Zero, fontScalePlayerItem, SpriteEffects.None, 0.0f);
                        }

                        // Each score uses the player's own origin, so its alignment against
                        // playerScorePosition comes from the ranking data.
                        screenManager.SpriteBatch.DrawString(screenManager.ocra14Font, currentLevelPlayerList[i].PlayerScoreValue, playerScorePosition, currColor,
                            0.0f, currentLevelPlayerList[i].PlayerScoreOrigin, fontScalePlayerItem, SpriteEffects.None, 0.0f);

                        // Rows step by 31.5, so row k sits 31.5 * k below the first; the bar's Y
                        // is cut to a whole pixel.
                        medalPos.Y += 31 + (float)0.5;
                    }
                }
            }
            else
            {
                // A locked level shows the locked background, message and title in the locked
                // colour, with no score, medal or list.
                screenManager.SpriteBatch.Begin();
                screenManager.SpriteBatch.Draw(backgroundLocked, backgroundPosition, GlobalSettings.colorSchematicLocked);
                screenManager.SpriteBatch.End();
                screenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, glitchEffect);
                screenManager.SpriteBatch.DrawString(screenManager.nuMilitia22Font, MESSAGE_LOCKED, messageTitlePosition, GlobalSettings.colorSchematicLocked,
                                                     0.0f, messageLockedOrigin, fontScaleTitle, SpriteEffects.None, 0.0f);
                screenManager.SpriteBatch.DrawString(screenManager.ocra16Font, title, titlePosition, GlobalSettings.colorSchematicLocked,
                                                     0.0f, titleOrigin, fontScaleTitle, SpriteEffects.None, 0.0f);
            }

            // Closes the glitch batch opened in whichever branch ran.
            screenManager.SpriteBatch.End();
        }

        /// <summary>
        /// Switches the panel to a node, measures its title and score, asks the host to refresh the
        /// leaderboard on Steam, then reloads the ranking list.
        /// </summary>
        public void SetNode(MapNode mapNode, bool GlitchOnRefresh)
        {
            this.currentMapNode = mapNode;

            this.title = "LEVEL " + mapNode.levelName;

            Vector2 v = screenManager.ocra16Font.MeasureString(this.title);
            this.titleOrigin.X = v.X / 2;
            // Origin Y is 0, so the title hangs from titlePosition and is centred only
            // horizontally.
            this.titleOrigin.Y = 0;


            titlePosition = position + backgroundBorderOffset;
            // 137.5 is half the 275-pixel panel width, so the title is centred across the panel.
            titlePosition.X += 137.5f;
            titlePosition.Y += 5;



            // The score is centred on highScorePosition, measured from previousBest as it is at
            // this call.
            v = screenManager.nuMilitia16Font.MeasureString(currentMapNode.previousBest.ToString());
            highScoreOrigin.X = v.X / 2;
            highScoreOrigin.Y = v.Y / 2;

            highScorePosition = position + backgroundBorderOffset;
            highScorePosition.X += 181;
            highScorePosition.Y += 75;

            bool isLeaderboardRefreshing;

            if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
            {

                isLeaderboardRefreshing = false;
                // The refreshing icon appears only when the refresh call returns false, no refresh
                // is reported as running and the node is unlocked.
                if (!GameStateData.HostInterface.LeaderboardObjects.RefreshLeaderboardScores(mapNode.leaderboardName, false, out isLeaderboardRefreshing))
                {
                    if (!isLeaderboardRefreshing && !mapNode.isLocked)
                    {
                        // send refreshing screen
                        CommonScreenLoads.ShowRefreshingIcon();
                    }
                }
            }

            Refresh(GlitchOnRefresh);
        }


        /// <summary>
        /// Reloads the ranking list for the current node and, if asked, restarts the glitch from
        /// full strength.
        /// </summary>
        public void Refresh(bool GlitchOnRefresh)
        {

            // With no node set, the list is left as it was.
            if (currentMapNode != null)
            {
                // The list is looked up in the current campaign's ranking, the multiplayer one
                // included. It is keyed by levelNumberToLoad, while the XML and save slot
                // loaders key scores by node ID or dictionary key.
                if (!LevelRanking.TryGetSinglePlayerRankingList(currentMapNode.levelNumberToLoad, out currentLevelPlayerList))
                {
                    // A failed lookup clears the list so Draw leaves the rows out instead of
                    // showing another level's rows.
                    currentLevelPlayerList = null;
                }

            }

            if (GlitchOnRefresh)
            {
                isGlitching = true;
                // Restarting the timer at glitchDelay gives a factor of 1 on the next Update,
                // which then fades over glitchDelay seconds.
                glitchTimer = glitchDelay;
            }
        }

        /// <summary>
        /// Stops the glitch and zeroes the shader's time and strength; the next Refresh with
        /// glitching on starts a new countdown.
        /// </summary>
        public void Reset()
        {
            isGlitching = false;
            glitchEffect.Parameters["time"].SetValue(0);
            glitchEffect.Parameters["glitchyness"].SetValue(0);
            glitchEffect.Parameters["glitchColor"].SetValue(Color.White.ToVector4());
        }
    }
}

/*
 * Shows the territory-mode results once a round ends. The constructor stores each player's tile
 * count and the winner, then plays the completion sound. Initialize loads the active players into
 * a DataTable, orders the rows by tiles captured and turns each into a TableEntry with a rank and
 * a medal. Ties in tile count then share a rank. LoadContent fetches the textures and builds the
 * centred praise line, and Draw renders the panels, the header and one row per player. A confirm
 * press opens RoleResultScreen and closes this one, so Draw relies on the lists Initialize fills.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame.OtherScreens
{
    /// <summary>
    /// The winning screen for territory mode, ranking the active players by the
    /// number of tiles they captured.
    /// </summary>
    public class TerritoryVictoryScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Kept only so it can be handed on to RoleResultScreen when the player continues.
        /// </summary>
        private CircuitGame circuitGame;

        /// <summary>
        /// Builds a new list on each call, so callers can change it without affecting later calls.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            return new List<string>
            {
                "Menus/victory/Territory/bg",
                "Menus/victory/Territory/main_panel",
                "Menus/victory/Territory/inner_panel",
                "Menus/victory/Territory/title",
                "Menus/victory/Territory/main_panel_green_stripes"
            };
        }

        /// <summary>
        /// Screen-space pixel positions of each layer; praiseMsgPosition is the centre of the
        /// praise text, not its corner.
        /// </summary>
        private readonly Vector2 mainPanelPosition = new Vector2(105, 19);
        private readonly Vector2 innerPanelPosition = new Vector2(169, 206);
        private readonly Vector2 stripesPosition = new Vector2(149, 92);
        private readonly Vector2 screenTitlePosition = new Vector2(384, 119);
        private readonly Vector2 buttonEncasingPosition = new Vector2(0, 590);
        private readonly Vector2 praiseMsgPosition = new Vector2(640, 530);
        private Vector2 praiseMsgOrigin = Vector2.Zero;

        /// <summary>
        /// Indexed by active-player slot, the same order as activePlayers; territoryTotal is the
        /// divisor for the percentage column.
        /// </summary>
        private short[] territoryCount;
        private short[] territoryPlaces;
        /// <summary>
        /// Winning player index, or negative for a tie, in which case TieMsg is kept and player 0's
        /// colour is used.
        /// </summary>
        private int playerNum;
        private short territoryTotal;

        private Texture2D BGTexture;
        private Texture2D ScreenTitleTexture;
        private Texture2D MainPanelTexture;
        private Texture2D InnerPanelTexture;
        private Texture2D StripesTexture;
        private Texture2D ShizTexture;
        private Texture2D ButtonEncasingTexture;

        private PressA pressAToContinue;
        private SpriteBatch spriteBatch;
        private SpriteFont PraiseFont;

        private const string PlayerPraise = "is the supreme virus!";
        private const string TieMsg = "its a tie, how lame";
        private string praiseMessage = TieMsg;
        private Color praiseTextColor = Color.White;

        private TableEntry Header = new TableEntry(-1,"RANK", "PLAYER", "INFECTION SPREAD",
                                                    "TOTAL WINS",  null);


        /// <summary>
        /// A copy, so the ascending Sort in Initialize does not reorder the shared win counts.
        /// </summary>
        private List<int> Streak = new List<int>(EliminationRoomGame.PlayerWinCount); //copy the list

        private System.Data.DataTable ResultDataTable = new System.Data.DataTable();

        /// <summary>
        /// Slot 0 holds the header; the player rows follow in descending tile order.
        /// </summary>
        List<TableEntry> tableSorted = new List<TableEntry>(5);
        List<byte> activePlayers;

        #endregion Fields
        #region Initialization

        /// <summary>
        /// The screen is marked as a popup and Draw only partly fades the back buffer, so the game
        /// screen underneath still shows through.
        /// </summary>
        public TerritoryVictoryScreen(short winningPlayer, short[] territoryCount, short[] territoryPlaces, short territoryTotal, CircuitGame circuitGame)
        {
            this.circuitGame = circuitGame;

            this.territoryCount = territoryCount;
            this.territoryPlaces = territoryPlaces;
            playerNum = winningPlayer;
            IsPopup = true;
            this.territoryTotal = territoryTotal;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);

            GameAudio.PlaySFX(SFXtracks.TerritoryComplete);
            GameAudio.dimVolume();
        }

        public override void Initialize()
        {

            //have, at this point, active player indices indicated

            if (GlobalSettings.GetInstance().activePlayers.Count > 0)
            {
                // Re-copies the win counts at this point so the medal lookup uses the totals
                // current when the screen initialises.
                activePlayers = GlobalSettings.GetInstance().activePlayers.GetPlayers();
                Streak = new List<int>(EliminationRoomGame.PlayerWinCount);
            }
            tableSorted.Add(Header);

            #region Result Table Sorting

            ResultDataTable.Columns.Add("PlayerName", typeof(String));
            ResultDataTable.Columns.Add("InfectionSpread", typeof(String));
            ResultDataTable.Columns.Add("TotalWinCount", typeof(String));
            ResultDataTable.Columns.Add("MedalCount", typeof(String));
            ResultDataTable.Columns.Add("NumTiles", typeof(Int32));
            ResultDataTable.Columns.Add("ColorIndex", typeof(Int32));

            // Ascending order lets the position of a win total in this list pick the medal below.
            Streak.Sort();

            for(int i =0; i < activePlayers.Count; i++)
            {
                // The cast truncates, for example 37 of 120 tiles gives 30.83, shown as 30%.
                int infection = ((int)(((float)territoryCount[i] / (float)territoryTotal) * 100));
                int numTiles = (int)territoryCount[i];

                // ColorIndex stores the slot i rather than the player number, so each row keeps
                // its own colour after sorting.
                ResultDataTable.Rows.Add(new object[] { "Player " + (activePlayers[i] + 1), infection.ToString() + "%", EliminationRoomGame.PlayerWinCount[i].ToString(), 0, numTiles, i});

            }

            ResultDataTable.DefaultView.Sort = "NumTiles DESC";

            // Returns every row ordered by NumTiles, highest first; these rows become the ranks.
            DataRow[] t2Columns = ResultDataTable.Select(string.Empty, "NumTiles DESC");

            int rNum = 0;

            Texture2D medal = null;
            rNum = 0;
            

            foreach (DataRow prow in t2Columns)
            {
                // Gives a 1-based position in sorted order; CheckForTies may later overwrite it.
                rNum += 1;
                int wins = Convert.ToInt32(prow["TotalWinCount"].ToString());
                // With four win totals sorted as [0,1,1,3], a player with 3 wins gets index 3
                // (gold) and one with 1 win gets index 2 (silver). A player with 0 wins gets index
                // 0 and no medal.
                int medalIndex = Streak.LastIndexOf(wins);

                switch (medalIndex)
                {
                    case 3:
                        medal = SharedTextureContent.medalGold;
                        break;
                    case 2:
                        medal = SharedTextureContent.medalSilver;
                        break;
                    case 1:
                        medal = SharedTextureContent.medalBronze;
                        break;
                    default:
                        medal = null;
                        break;
                }
                TableEntry tEntry = new TableEntry((int)prow["ColorIndex"],rNum.ToString(), prow["PlayerName"].ToString(), prow["InfectionSpread"].ToString(), 
                        prow["TotalWinCount"].ToString(), medal,(int)prow["NumTiles"] );

                tableSorted.Add(tEntry);
            }
            #endregion

            CheckForTies();

            base.Initialize();
        }

        /// <summary>
        /// Starts at 2 because slot 0 is the header and slot 1 has no row above it to tie with. The
        /// rank carries down a run of equal tile counts, so tiles 40, 40, 40, 20 give ranks 1, 1,
        /// 1, 4.
        /// </summary>
        private void CheckForTies()
        {
            for (int i = 2; i < tableSorted.Count; i++)
            {
                if (tableSorted[i].numTiles == tableSorted[i-1].numTiles)
                {
                    tableSorted[i].rank = tableSorted[i-1].rank;
                }
            }
        }
        
        #endregion Initialization
        #region Load and Unload Content

        public override void LoadContent()
        {
            SharedTextureContent.LoadMedalTextures();

            base.LoadContent();

            spriteBatch = ScreenManager.SpriteBatch;
            PraiseFont = ScreenManager.scoreCounterFont;
            // TableEntry takes its font statically, so this single call sets the font for every
            // row.
            TableEntry.SetFont(ScreenManager.ocra14Font, ScreenManager.ocra14Font);

            BGTexture = BackgroundAssetLoader.GetTexture("Menus/victory/Territory/bg");
            MainPanelTexture = BackgroundAssetLoader.GetTexture("Menus/victory/Territory/main_panel");
            InnerPanelTexture = BackgroundAssetLoader.GetTexture("Menus/victory/Territory/inner_panel");
            ScreenTitleTexture = BackgroundAssetLoader.GetTexture("Menus/victory/Territory/title");
            StripesTexture = BackgroundAssetLoader.GetTexture("Menus/victory/Territory/main_panel_green_stripes");
            // The button strip is fetched here by its own path alongside the panel textures.
            ButtonEncasingTexture = BackgroundAssetLoader.GetTexture("Menus/victory/Territory/btn");

            pressAToContinue = new PressA(ScreenManager.textFont,
                                          ScreenManager.AButton,
                                          ScreenManager.KEY_AButton,
                                          GlobalSettings.standardPressAFontColor,
                                          "continue",
                                          100 /* x */,
                                          625 /* y */,
                                          false) { usePlayer1InputKeyType = true }; // still support keypress on EVERY win/lose screen

            if (playerNum >= 0)
            {
                praiseMessage = "player " + (playerNum + 1).ToString() + " is the supreme virus!";
                // praiseTextColor is set here, but Draw picks its own colour from playerNum.
                praiseTextColor = Tom.playerColors[playerNum];
            }
            else
                praiseTextColor = Tom.playerColors[0];

            // Half the measured size becomes the draw origin, which centres the text on
            // praiseMsgPosition.
            praiseMsgOrigin = PraiseFont.MeasureString(praiseMessage) * 0.5f;
        }

        #endregion Load and Unload Content
        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The prompt is updated every frame before the base screen update.
            pressAToContinue.Update(gameTime);
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Fades the screen underneath to two thirds of the current transition alpha, dimming
            // it without hiding it.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            double delta2 = Math.Pow(TransitionPosition, 2);

            spriteBatch.Begin();

                // Drawn first so the panels drawn after it appear on top.
                spriteBatch.Draw(ButtonEncasingTexture,
                                 buttonEncasingPosition,
                                 null,
                                 Color.White, 0,
                                 Vector2.Zero,
                                 1f,
                                 SpriteEffects.None,
                                 0f);
                spriteBatch.Draw(MainPanelTexture, mainPanelPosition, Color.White);
                spriteBatch.Draw(InnerPanelTexture, innerPanelPosition, Color.White);
                spriteBatch.Draw(StripesTexture, stripesPosition, Color.White);
                spriteBatch.Draw(ScreenTitleTexture, screenTitlePosition, Color.White);

                // The bound is inclusive because tableSorted holds the header plus one entry per
                // active player. The index i is also passed to each entry's Draw as its row.
                for (int i = 0; i <= activePlayers.Count; i++)
                {
                    tableSorted[i].Draw(spriteBatch, i);
                }
                pressAToContinue.DrawInBatch(spriteBatch, gameTime, 0f, 255f);

                // Colours the praise text with the winner's colour, or with player 0's colour on a
                // tie.
                Color c = Tom.playerColors[0];
                if (playerNum >= 0)
                {
                    c = Tom.playerColors[playerNum];
                }
 
                spriteBatch.DrawString(PraiseFont, praiseMessage, praiseMsgPosition, c, 0f, praiseMsgOrigin, 1f, SpriteEffects.None, 0f);


            spriteBatch.End();
        }
        #endregion Update and Draw
        #region Input Handling

        public override void HandleInput(InputState input)
        {
            GlobalSettings globals = GlobalSettings.GetInstance();
            PlayerIndex playerIndex;

            // Any confirm from the controlling player moves on.
            if (input.PlayerInputConfirm(true, ControllingPlayer, out playerIndex))
            {
                // The next screen is added before this one exits, so the manager always has a
                // screen to show.
                LoadRoleResultScreen();
                ExitScreen();
            }
        }

        #endregion
        #region Screen Branching with Button Press

        protected virtual void LoadRoleResultScreen()
        {
            // Passes the game by reference into the next screen.
            ScreenManager.AddScreen(new RoleResultScreen(ref circuitGame), ControllingPlayer);
        }

        protected virtual void ReturnToMainMenu()
        {
            // Win counts are reset after the menu is loaded, clearing the totals the medals are
            // based on.
            CommonScreenLoads.LoadMainMenu(ScreenManager);
            EliminationRoomGame.ResetWinCount();
        }
        #endregion Screen Branching with Button Press
    }
}

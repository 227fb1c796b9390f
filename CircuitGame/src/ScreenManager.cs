using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using CircuitGame.HelperRoutines;
using CircuitGame.GameStateData;

namespace CircuitGame
{
    /// <summary>
    /// Owns the screen stack and the shared fonts and button images. Screens later in the list sit
    /// on top of earlier ones.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        SpriteBatch spriteBatch;
        public GraphicsDeviceManager graphics;

        public SpriteFont menuFont30;
        public SpriteFont menuFont24;
        public SpriteFont defaultFont;
        public SpriteFont textFont;
        public SpriteFont tomFont;
        public SpriteFont futura36BoldFont;
        public SpriteFont Futura34Font;
        public SpriteFont futura48Font;
        public SpriteFont terminalFont;
        public SpriteFont ocra14Font;
        public SpriteFont ocra16Font;
        public SpriteFont ocra18Font;
        public SpriteFont nuMilitia16Font;
        public SpriteFont nuMilitia18Font;
        public SpriteFont nuMilitia19WideFont;
        public SpriteFont nuMilitia22Font;
        public SpriteFont nuMilitia60Font;
        public SpriteFont nuMilitia62WideFont;
        public SpriteFont puzzleFailFont;
        public SpriteFont scoreCounterFont;

        public Texture2D AButton;
        public Texture2D XButton;
        public Texture2D BButton;

        public Texture2D KEY_AButton;
        public Texture2D KEY_XButton;
        public Texture2D KEY_BButton;

        private Texture2D blankTexture;

        // Private State Management
        private static ScreenManager ThisInstance;
        private List<GameScreen> screens = new List<GameScreen>();
        private List<GameScreen> screensToUpdate = new List<GameScreen>();
        InputState input = InputState.GetInstance();

        private bool isInitialized;
        private bool traceEnabled;

        public static ScreenManager GetInstance()
        {
            return ThisInstance;
        }

        public Game gameInstance
        {
            get { return Game; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public SpriteFont Font
        {
            get { return menuFont30; }
        }

        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }

        public ScreenManager(Game game)
            : base(game)
        {
            // GetInstance returns the most recently constructed manager, or null before any
            // exists.
            ThisInstance = this;
        }

        /// <summary>
        /// Screens added before this point are initialized here but load content only in
        /// LoadContent. Once isInitialized is set, AddScreen loads each new screen itself.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            foreach (GameScreen screen in screens)
            {
                screen.Initialize();
            }

            isInitialized = true;

        }
        ContentManager content;

        public ContentManager Content { get; private set; }
        protected override void LoadContent()
        {
            content = Game.Content;
            Content = Game.Content;
            spriteBatch = new SpriteBatch(GraphicsDevice);

            defaultFont = content.Load<SpriteFont>("fonts/menufont");
            // menuFont30 and tomFont refer to the same font object as defaultFont.
            menuFont30 = defaultFont;
            menuFont24 = content.Load<SpriteFont>("fonts/menufont24");
            tomFont = defaultFont;
            textFont = content.Load<SpriteFont>("fonts/NuSchoolMilitia");
            futura36BoldFont = content.Load<SpriteFont>("fonts/Futura36Bold");
            Futura34Font = content.Load<SpriteFont>("fonts/Futura34");
            futura48Font = content.Load<SpriteFont>("fonts/Futura48");
            terminalFont = content.Load<SpriteFont>("fonts/terminalFont");
            ocra14Font = content.Load<SpriteFont>("fonts/ocraStd");
            ocra16Font = content.Load<SpriteFont>("fonts/ocraStd16");
            ocra18Font = content.Load<SpriteFont>("fonts/ocraStd18");
            nuMilitia16Font = content.Load<SpriteFont>("fonts/NuSchoolMil16");
            nuMilitia18Font = content.Load<SpriteFont>("fonts/NuSchoolMil18");
            nuMilitia19WideFont = content.Load<SpriteFont>("fonts/NuSchoolMil19Wide");
            nuMilitia22Font = content.Load<SpriteFont>("fonts/NuSchoolMil22");
            nuMilitia60Font = content.Load<SpriteFont>("fonts/NuSchoolMil60");
            nuMilitia62WideFont = content.Load<SpriteFont>("fonts/NuSchoolMil62Wide");
            puzzleFailFont = content.Load<SpriteFont>("fonts/puzzleFail");
            scoreCounterFont = content.Load<SpriteFont>("fonts/scorecounter");

            AButton = content.Load<Texture2D>("A_button");
            XButton = content.Load<Texture2D>("xboxControllerButtonX");
            BButton = content.Load<Texture2D>("xboxControllerButtonB");

            KEY_AButton = content.Load<Texture2D>("EnterKey");
            KEY_XButton = content.Load<Texture2D>("SkipKey");
            KEY_BButton = content.Load<Texture2D>("EscKey");



            // This must come after the six button textures load, since it copies them into
            // A_Button, B_Button and X_Button.
            ToggleButtonTextures();



            blankTexture = content.Load<Texture2D>("Menus/blank");

            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }
        /// <summary>
        /// These point at either the keyboard or the controller images. They are re-chosen on every
        /// Update while the game window is active.
        /// </summary>
        public Texture2D A_Button;
        public Texture2D X_Button;
        public Texture2D B_Button;
        private void ToggleButtonTextures()
        {
            if (InputState.IsUsingKeyboard)
            {
                A_Button = KEY_AButton;
                B_Button = KEY_BButton;
                X_Button = KEY_XButton;
            }
            else
            {
                A_Button = AButton;
                B_Button = BButton;
                X_Button = XButton;
            }
        }
        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }
        public void UpdateOld(GameTime gameTime)
        {

        }
        public override void Update(GameTime gameTime)
        {
            if (Game.IsActive)
            {
                // Input is only polled while the window is active, so input state is not refreshed
                // when the window is inactive.
                input.Update(gameTime);
                ToggleButtonTextures();
            }

            // Copy screens before updating them.
            // In case of Modals replacing ActiveScreen in the
            // ScreenManager.
            screensToUpdate.Clear();
            // Screens added during this pass are not updated until the next frame.
            screensToUpdate.AddRange(screens);

            bool otherScreenHasFocus = false;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated
            // Exit when the queue is empty.
            while (screensToUpdate.Count > 0)
            {
                // The stack is processed from the top (last added) down, so focus and cover flags
                // pass from upper screens to lower ones.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                // The loop temporarily removes the active screen from the updateList (UpdateList is actually 
                // the screen elements.)
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn  || screen.ScreenState == ScreenState.Active ||
                    screen.ScreenState == ScreenState.CountDown)
                {
                    if (!otherScreenHasFocus)
                    {
                        if (Game.IsActive)
                        {
                            // While the Steam overlay is shown, the rest of the stack is skipped
                            // for this frame, including the trace.
                            if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam && HostInterface.hostOverlayVisible)
                                return;

                            screen.HandleInput(input);
                        }

                        if (screen.IsModal)
                            otherScreenHasFocus = true; // this is what makes modal screens (like the pause menu) modal.
                            // so that nothing else in the game is interpreted when the pause menu is active.
                    }

                    // Any non-popup screen marks every screen below it as covered.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            if (traceEnabled)
                TraceScreens();
        }

        private void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);
        }

        /// <summary>
        /// Drawing follows list order, so later screens paint over earlier ones.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Draw only visible screens (not hidden)
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer = null)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                screen.LoadContent();
                screen.Initialize();
                screen.AddEventHandlers();
                #region kluge
                if (screen is EliminationRoomGame)
                    ((EliminationRoomGame)screen).EnterCountdownState();
                #endregion
            }

            // The screen joins the list only after setup, so an exception in setup leaves it out.
            screens.Add(screen);
        }

        /// <summary>
        /// Removes all screens from the screen manager
        /// </summary>
        public void RemoveAllScreens()
        {
            try
            {
                if (screens != null)
                    if (screens.Count > 0)
                    {
                        int screenCount = screens.Count;
                        // Removes from the top down, walking backwards because RemoveScreen
                        // shrinks the list.
                        for (int screenIndex = screenCount - 1; screenIndex >= 0; screenIndex--)
                        {
                            RemoveScreen(screens[screenIndex]);
                        }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes a screen from the screen manager. You shouldn't normally
        /// have to call this directly, since the screen will remove itself by
        /// setting its ScreenState to Hidden.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                // Handlers are detached before content is unloaded. Both run even if the screen is
                // not in the list.
                screen.RemoveEventHandlers();
                screen.UnloadContent();
            }


            screens.Remove(screen);
        }

        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();

            Color blackTranslucent = Color.Black;
            blackTranslucent.A = (byte)alpha;
            blackTranslucent = CommonGraphicRoutines.PreMultiplyAlpha(blackTranslucent);
            spriteBatch.Draw(blankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), new Color(0, 0, 0, (int)(byte)alpha));

            spriteBatch.End();
        }
    }
}

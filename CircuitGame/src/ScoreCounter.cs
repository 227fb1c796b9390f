/*
 * Holds three separate game helpers. GameState is a process-wide store keyed by string, used to
 * hand arbitrary objects between parts of the game: storing overwrites, and retrieve-and-remove
 * takes the entry out. Timer counts down a set number of seconds as Update is fed frame times, and
 * invokes a callback once the count reaches zero; StartTimer must be called to load the countdown.
 * Scoreboard draws one marker and territory count per worm. Each marker eases toward the slot
 * given by board.territoryPlaces, using textures loaded once by the static LGC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace CircuitGame
{
    public static class GameState
    {
        #region UIComponents
        /// <summary>
        /// Static, so entries persist across screens until they are cleared or removed.
        /// </summary>
        static Dictionary<String, Object> StateDataDict = new Dictionary<string,object>();

        /// <summary>
        /// Empties the store, or recreates it if it is null, so later calls always find a
        /// dictionary.
        /// </summary>
        public static void ClearStateData()
        {
            try
            {
                if (StateDataDict != null)
                {
                    StateDataDict.Clear();
                }
                else
                {
                    StateDataDict = new Dictionary<String, Object>();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static void StoreStateData(String Key, Object StateData)
        {
            try
            {
                if (StateDataDict == null)
                {
                    StateDataDict = new Dictionary<string, object>();
                }

                // Adds a new key or overwrites an existing one, so the last write wins. A null key
                // makes the dictionary throw, and that exception is rethrown.
                if (!StateDataDict.ContainsKey(Key))
                {
                    StateDataDict.Add(Key, StateData);
                }
                else
                {
                    StateDataDict[Key] = StateData;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Attempts to retrieve data from the current state.
        /// </summary>
        /// <param name="Key">The Key value for the data you are storing.</param>
        /// <param name="StateData">The data stored in the specified Key variable.  NULL if nothing was found.</param>
        /// <returns>True if the data was sucessfully retrieved.  False if the data could not be found.</returns>
        public static bool TryRetrieveStateData(String Key, out Object StateData)
        {
            try
            {
                // Set before the lookup so a miss returns false with StateData null.
                StateData = null;

                if (StateDataDict.ContainsKey(Key))
                {
                    StateData = StateDataDict[Key];
                    return true;
                }

                return false;

            }
            catch (Exception)
            {
                throw;
            }
        }

        public static bool TryRetreiveAndRemoveStateData(String Key, out Object StateData)
        {
            try
            {
                // The entry is removed only when it was found, so a missing key leaves the store
                // untouched.
                if (TryRetrieveStateData(Key, out StateData))
                {
                    StateDataDict.Remove(Key);
                    return true;
                }
                return false;

            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }

    public class Timer
    {
        private float timeTotal; //time in seconds to wait
        private float timeCounter; //current amount of time remaining
        private float timeDelayCounter; //current amount of delay remaining

        /// <summary>
        /// Defaults to true, but timeCounter starts at 0, so nothing counts down until StartTimer
        /// loads the total.
        /// </summary>
        public bool enabled = true;

        public delegate void timerFinishedDelegate();
        /// <summary>
        /// Public multicast delegate; the constructor adds its optional method, and other code may
        /// add more.
        /// </summary>
        public timerFinishedDelegate timerFinished;

        public Timer(float timeTotal, timerFinishedDelegate timerFinishedMethod = null)
        {
            // The constructor only records the total; the countdown starts when StartTimer is
            // called.
            setTimeTotal(timeTotal);
            if (timerFinishedMethod != null)
            {
                timerFinished += timerFinishedMethod;
            }
        }

        public void StartTimer()
        {
            // Restarting always resets to the full total, discarding any remaining time.
            timeCounter = timeTotal;
            enabled = true;
        }

        public void StopTimer()
        {
            enabled = false;
        }

        public float getTimeLeft()
        {
            return timeCounter;
        }

        public float getTimeElapsed()
        {
            // Before StartTimer, or after finishing, timeCounter is 0, so this returns the full
            // total.
            return timeTotal - timeCounter;
        }

        /// <summary>
        /// Skip to the end of the this timer, and call the event.
        /// If a delay is currently in progress, then skip that as well.
        /// </summary>
        public void skipToEnd()
        {
            // Acts only while counting. Setting -1 rather than 0 keeps the counter nonzero, so the
            // next enabled Update subtracts, clamps to 0 and fires the callback.
            if (timeDelayCounter != 0.0f || timeCounter != 0.0f)
            {
                timeDelayCounter = 0.0f;
                timeCounter = -1.0f; //-1 to ensure that the event is called.
            }
        }

        public void setTimeLeft(float newTimeLeft)
        {
            // Acts only while counting. A newTimeLeft of 0 stops the timer without firing, while a
            // negative value fires on the next Update.
            if (timeDelayCounter != 0.0f || timeCounter != 0.0f)
            {
                timeDelayCounter = 0.0f;
                timeCounter = newTimeLeft;
            }
        }

        public void Update(GameTime gameTime)
        {
            if (enabled)
            {
                if (timeDelayCounter != 0.0f)
                {
                    timeDelayCounter -= (float)gameTime.ElapsedGameTime.TotalSeconds;

                    if (timeDelayCounter <= 0.0f)
                    {
                        timeDelayCounter = 0.0f;
                    }
                }

                // A counter of 0 means idle, so it counts only when there is no delay and time
                // remains. For example, a 2-second total at 0.016 s per frame reaches zero on
                // about the 125th Update.
                if (timeDelayCounter == 0.0f && timeCounter != 0.0f)
                {
                    timeCounter -= (float)gameTime.ElapsedGameTime.TotalSeconds;

                    if (timeCounter <= 0.0f)
                    {
                        // Clamping to 0 makes the timer idle again, so the callback fires once per
                        // run.
                        timeCounter = 0.0f;

                        // raise event
                        if (timerFinished != null)
                        {
                            timerFinished();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changing the total does not affect a running countdown until StartTimer is called again.
        /// </summary>
        public void setTimeTotal(float timeTotal)
        {
            this.timeTotal = timeTotal;
        }
    }

    public class Scoreboard
    {
        /// <summary>
        /// Each Update moves a score 15% of its remaining distance, independent of elapsed time, so
        /// the easing speed follows the frame rate.
        /// </summary>
        private const float TimeToTransition = 0.15f;
        private Board board;
        public Vector2[] scorePositions;
        /// <summary>
        /// The array reference is readonly, but its elements are rewritten on every Update.
        /// </summary>
        private readonly Vector2[] previousScorePositions;
        private Vector2[] markerPositions;
        /// <summary>
        /// Static and shared; each constructor clears and refills it, and its count sizes the
        /// position arrays and drives the Update loop.
        /// </summary>
        public static List<string> ScoreStrings = new List<string>(); 
        
        // Fonts
        private static SpriteFont font=null;

        // Textures of the score markers
        private static Texture2D[] hud;

        // Tint color of the scoreboard
        private Color titleColor = new Color(192, 192, 192, 255);
        private float counterScale = 1.5f;
        private Vector2 scoreOffset = new Vector2(0.0f, 100.0f);
        private Vector2 playerIconOffset = new Vector2(-40.0f, 100.0f);
        private Vector2 counterPosition = new Vector2(0.0f, 0.0f);
        public Color color = Color.White;

        /// <summary>
        /// Maps each PlayerIndex to a worm index. The caller's dictionary object is kept, so later
        /// changes to it show up in Draw.
        /// </summary>
        Dictionary<PlayerIndex, short> playerIndexToArrayIndexDict;

        // screen safe position
        Vector2 screenSafePosition = Vector2.Zero;

        AreaMapData areaMapData = AreaMapData.GetInstance();

        /// <summary>
        /// Constructs a new Scoreboard component.
        /// </summary>
        public Scoreboard(Board board, Vector2 position, ref Dictionary<PlayerIndex, short> playerIndexToArrayIndexDict)
        {
            this.screenSafePosition = position;
            this.playerIndexToArrayIndexDict = playerIndexToArrayIndexDict;

            // initialize strings
            ScoreStrings.Clear();
            // One score entry is made per worm on the board.
            int numPlayers = board.wormGame.worms.Count;

            for( int i=0;i<numPlayers;i++ ){
                ScoreStrings.Add(i.ToString());
            }

            // set default score metadata
            this.board = board;
            this.scorePositions = new Vector2[ScoreStrings.Count];
            this.previousScorePositions = new Vector2[ScoreStrings.Count];
            this.markerPositions = new Vector2[ScoreStrings.Count];
            
            // set up our marker positions by applying the base score offset as a multiple
            for (int i = 0; i < numPlayers; ++i)
            {
                // For example, position (50, 20) with offset (0, 100) gives markers (50, 20), (50,
                // 120) and (50, 220).
                markerPositions[i] = screenSafePosition + i * scoreOffset;
            }
        }

        /// <summary>
        /// Initializes the scoreboard to its default state.
        /// </summary>
        public void Initialize() { }

        /// <summary>
        /// Lists the same four paths LGC loads, in the same order as the hud indices.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            List<string> assetNameList = new List<string>();
            assetNameList.Add("board/hud/hud_territory_neutral_green");
            assetNameList.Add("board/hud/hud_territory_neutral_orange");
            assetNameList.Add("board/hud/hud_territory_neutral_pink");
            assetNameList.Add("board/hud/hud_territory_neutral_blue");

            return assetNameList;
        }

        /// <summary>
        /// Loads graphics for the scoreboard.
        /// </summary>
        public static void LGC(ContentManager content, GraphicsDevice graphics)
        {
            // The font is cached once from the ScreenManager, while the hud textures are reloaded
            // on every call.
            if (font == null)
            {
                font = ScreenManager.GetInstance().scoreCounterFont;
            }
            hud = new Texture2D[4];
            hud[0] = HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("board/hud/hud_territory_neutral_green");
            hud[1] = HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("board/hud/hud_territory_neutral_orange");
            hud[2] = HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("board/hud/hud_territory_neutral_pink");
            hud[3] = HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("board/hud/hud_territory_neutral_blue");
            
        }

        /// <summary>
        /// Updates the scoreboard; moves each score towards its marker position.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        public void Update(GameTime gameTime)
        {
            for ( int i=0; i<ScoreStrings.Count; i++ )
            {
                // territoryPlaces[i] picks which marker slot score i heads toward, so a change in
                // places makes the scores slide to their new slots.
                Vector2 marker = markerPositions[(int)(board.territoryPlaces[i])];
                // Vector2.Zero counts as "not yet placed", so the first Update snaps a score
                // straight to its marker.
                Vector2 previous = previousScorePositions[i] == Vector2.Zero ? marker : previousScorePositions[i];
                // For example, previous (50, 20) and marker (50, 120) give (50, 35), then (50,
                // 47.75) on the next Update.
                scorePositions[i] = previous + TimeToTransition * (marker - previous);
                previousScorePositions[i] = scorePositions[i];
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Only worms that appear in the player dictionary are drawn.
            if (playerIndexToArrayIndexDict.Count > 0)
            {
                Dictionary<PlayerIndex, short>.Enumerator iDictEnum = playerIndexToArrayIndexDict.GetEnumerator();

                while (iDictEnum.MoveNext())
                {
                    // i is a worm index. The marker texture and the territory count both come from
                    // that worm's creatureNum, and the number is drawn 60 pixels right of and 5
                    // pixels above the eased marker position.
                    int i = (int)iDictEnum.Current.Value;

                    // draw the scoreboard label
                    spriteBatch.Draw(hud[board.wormGame.worms[i].creatureNum], scorePositions[i], null, Color.White,
                                    0.0f, new Vector2(0, hud[i].Height / 2), GlobalSettings.boardScale * counterScale * GlobalSettings.ScreenScale, SpriteEffects.None, 0.0f);

                    // draw the text for the individual score
                    spriteBatch.DrawString(font, board.territoryCount[board.wormGame.worms[i].creatureNum].ToString(),
                        scorePositions[i] + new Vector2(60.0f, -5.0f), Color.White, 0.0f, Vector2.Zero, GlobalSettings.ScreenScale, SpriteEffects.None, 0.0f);
                }

            }
        }
    }
}

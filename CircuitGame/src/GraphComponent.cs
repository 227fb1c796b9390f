/*
 * Keeps the state of one board element: which players have tagged or own it, how many occupants it
 * holds, whether an enemy is on it, and the color it shows. Tagging switches the color to the
 * tagger's player color. Removing a tag falls back to an owner's or another tagger's color, or
 * starts a timed fade back to baseColor that Update advances each frame. tagStatusChanged is
 * raised when the tagger set changes and on every fading frame. Subclasses supply screen positions
 * and the adjacent components.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using static CircuitGame.Players;
using CircuitGame.HelperRoutines;

namespace CircuitGame
{
    public abstract class GraphComponent
    {
        #region private properties

        /// <summary>
        /// Fade state, set together by fadeToBaseColor: the total fade length in seconds, a counter
        /// Update runs down from it, and the color held when the fade began.
        /// </summary>
        private float fadeColorTimeTotal;
        private float fadeColorTimeCounter;
        private Color startFadeColor;

        /// <summary>
        /// Holds the current color and the fading flag that Update and the tag methods both read
        /// and write.
        /// </summary>
        private GraphComponentCore _graphCore = new GraphComponentCore();

        #endregion

        #region protected properties

        protected bool _safe;
        protected bool enemyNode;

        /// <summary>
        /// A single flag, not a count: addEnemy and removeEnemy set and clear it no matter how many
        /// calls came before.
        /// </summary>
        private bool enemyOccupied;

        /// <summary>
        /// Both lists keep insertion order without duplicates; removeTag takes its fallback color
        /// from the last entry of owners, or failing that, of taggers.
        /// </summary>
        protected List<TomCore> owners = new List<TomCore>();
        protected List<TomCore> taggers = new List<TomCore>();

        #endregion

        #region property accessors

        public bool isNode;
        public Vector2 boardPosition;
        public short edgeIndex; //what edge this label is on if it is not a node
        public Color baseColor = new Color(39, 104, 161);

        public GraphComponentCore graphCore
        {
            get { return _graphCore; }
            set { _graphCore = value; }
        }

        public bool safe
        {
            get { return _safe; }
            protected set { _safe = value; }
        }

        public bool enabled = true;
        private bool _tagStatusChanged;
        /// <summary>
        /// Raised by addOccupantCount and lowered by removeOccupantCount, which stops at zero;
        /// isOccupied is true whenever it is nonzero.
        /// </summary>
        private byte occupantCount = 0;

        /// <summary>
        /// Nothing in this class clears the flag, so it stays raised until a caller resets it
        /// through this setter.
        /// </summary>
        public bool tagStatusChanged
        {
            get
            {
                return _tagStatusChanged;
            }
            set
            {
                _tagStatusChanged = value;
            }
        }

        #endregion

        #region Constructor

        public GraphComponent()
        {
            enemyOccupied = false;
        } 

        #endregion

        #region public methods

        public virtual void Initialize()
        {
            graphCore.color = Color.BlueViolet;
            owners.Clear();
        }

        public void addTag(TomCore tomCoreInfo)
        {
            graphCore.fadingColor = false; //the component will no longer be fading - it has been actively tagged
            // The color switches to the tagger's color on every call, even for a tagger already
            // listed, but tagStatusChanged is raised only when the tagger is newly added.
            graphCore.color = tomCoreInfo.playerColor;
            if (!taggers.Contains(tomCoreInfo))
            {
                taggers.Add(tomCoreInfo);
                tagStatusChanged = true;
            }
        }

        public void addOwner(TomCore tomCoreInfo)
        {
            if (!owners.Contains(tomCoreInfo))
            {
                owners.Add(tomCoreInfo);
            }
        }

        public byte GetOccupantCount()
        {
            return occupantCount;
        }


        public void removeTag(TomCore tomCoreInfo, float delayTime)
        {
            bool changed = taggers.Remove(tomCoreInfo);
            if (changed == true)
            {
                // Example: with owner A and taggers B then C, removing C shows A's color; with no
                // owners it shows B's color; removing the last tagger with no owners starts a fade
                // lasting delayTime.
                if (owners.Count > 0)
                    graphCore.color = owners[owners.Count - 1].playerColor;
                else if (taggers.Count > 0)
                    graphCore.color = taggers[taggers.Count - 1].playerColor;
                else
                    fadeToBaseColor(delayTime);

               tagStatusChanged = true;
            }
        }
        public void PostInit()
        {
        }
        public virtual void Update(GameTime gameTime)
        {
            // While disabled, a running fade is frozen and resumes where it stopped once enabled
            // is set again.
            if (enabled)
            {
                if (graphCore.fadingColor)
                {
                    if (fadeColorTimeCounter > 0)
                    {
                        // Example: with a 2 s fade and 1.5 s left, the lerp amount is 0.75, so the
                        // color sits 75% of the way from baseColor back toward startFadeColor.
                        fadeColorTimeCounter -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                        graphCore.color = Color.Lerp(baseColor, startFadeColor, fadeColorTimeCounter / fadeColorTimeTotal);
                    }
                    else if (fadeColorTimeCounter <= 0)
                    {
                        // With a fade time of zero, the first Update lands here directly, so the
                        // ratio above is never computed with a zero total.
                        fadeColorTimeCounter = 0f;
                        graphCore.color = baseColor;
                        graphCore.fadingColor = false;
                    }
                    tagStatusChanged = true;
                }
            }
        }

        public void fadeToBaseColor(float fadeTime)
        {
            fadeColorTimeTotal = fadeTime;
            fadeColorTimeCounter = fadeColorTimeTotal;
            // The start color is read from the current color, so a fade restarted partway through
            // begins from the partly faded color.
            startFadeColor = graphCore.color;
            graphCore.fadingColor = true;
        }
      
        public virtual bool isOpen()
        {
            return true;
        }

        public virtual bool isSafe()
        {
            return safe;
        }

        public bool isEnemyNode()
        {
            return enemyNode;
        }

        public bool isOccupied()
        {
            return occupantCount == 0 ? false: true;
        }

        public bool hasEnemy()
        {
            return enemyOccupied;
        }

        public void addEnemy()
        {
            enemyOccupied = true;
        }

        public void removeEnemy()
        {
            enemyOccupied = false;
        }

        public void addOccupantCount()
        {
            occupantCount++;
        }

        public void removeOccupantCount()
        {
            if (occupantCount > 0)
                occupantCount--;
        }

        public abstract Vector2 getCenterScreenPosition();
        public abstract Vector2 getLinearScreenPosition(float t);
        public abstract List<GraphComponent> getAdjacentGraphComponents();
        #endregion
    }
}

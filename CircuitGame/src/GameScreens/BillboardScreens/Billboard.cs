/*
 * Represents one Area on the map screen as a billboard. It holds the billboard's screen position
 * and picks its texture from the linked AreaMap's enabled and solved state. It draws a right arrow
 * beside the billboard and, while active, hands drawing, updating and input to that AreaMap. A
 * typical sequence is: the constructor places the billboard and arrow, LoadContent reads the saved
 * solved flag, Enable or Disable sets the map's enabled flag and reloads the texture, and
 * Activated loads the map and jumps the avatars to the last played node. Update runs the arrow
 * flicker and saves when it finishes. Game launches from the map can be turned into tutorial video
 * requests before any GameLaunchedEvent is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using CircuitGame.CGInterfaces;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame.GameScreens.BillboardScreens
{
    /// <summary>
    /// This is a Billboard base class.  It has the standard strings for positioning of billboard and arrow and standard textures and files.
    /// </summary>
    public class Billboard
    {
        #region public Members
        #region Events
        public event EventHandler<LevelLoadEventHandler> GameLaunchedEvent;
        public event EventHandler<VideoRequestedEventHandler> VideoRequestedEvent;
        public event EventHandler<TutorialVideoRequestedEventHandler> TutorialVideoRequestedEvent;
        public event EventHandler<StencilVideoRequestedEventHandler> StenciledVideoRequestedEvent;
        public event EventHandler<StoryRequestedEventHandler> StoryRequestedEvent;
        public event EventHandler MapExitedOnCompleteEvent;

        /// <summary>
        /// EventArgs that carries one Area, given in the constructor and read-only afterwards. It
        /// is the payload type of AreaUnlockRequested.
        /// </summary>
        public class AreaEventHandler : EventArgs
        {
            #region Members
            private Area _area = Area.None;
            public Area area
            {
                get { return _area; }
                private set { _area = value; }
            }
            #endregion Members

            #region Interface
            public AreaEventHandler(Area area) {
                this.area = area;
            }
            #endregion Interface
        }
        /// <summary>
        /// Area Unlock Requested Event
        /// </summary>
        public event EventHandler<AreaEventHandler> AreaUnlockRequested;
        #endregion events

        #region fields
        /// <summary>
        /// Asset paths set by derived classes and loaded by RefreshAssetsByState through
        /// BackgroundAssetLoader. The disabled path may be left null or empty; the enabled path is
        /// then used in its place.
        /// </summary>
        private string _enabledBillboardPath;
        private string _disabledBillboardPath;
        private string _outOfStockBillboardPath;
        private Texture2D _enabledBillboardTexture = null;
        private Texture2D _disabledBillboardTexture = null;
        private Texture2D _outOfStockBillboardTexture = null;
        /// <summary>
        /// The texture that DrawInBatch draws while the billboard is inactive. Only
        /// RefreshAssetsByState assigns it, so it stays null and nothing is drawn until Enable,
        /// Disable or OnMapExitedOnComplete has run.
        /// </summary>
        private Texture2D _currentBillboardTexture = null;
        private Area _area = Area.None;
        /// <summary>
        /// The current position moves with UpdatePosition and SlidePosition. The starting position
        /// keeps the constructor values for reference.
        /// </summary>
        private Vector2 _CurrentBillboadScreenPosition = Vector2.Zero;
        private Vector2 _StartingBillboadScreenPosition = Vector2.Zero;
        /// <summary>
        /// The constructor sets X to StartingX plus the X offset but sets Y to the Y offset alone.
        /// With StartingX 100 and offsets 807, 39 the arrow starts at (907, 39).
        /// </summary>
        private Vector2 _arrowPosition = Vector2.Zero;
        private bool _IsActive = false;
        /// <summary>
        /// A cached flag that chooses between the off and on arrow. It is set from saved story data
        /// in LoadContent, set to true by PostGameProcessing and SolveAll, and cleared by Reset.
        /// </summary>
        private bool _IsMapFullySolved = false;
        private bool _OverrideBillboardManagerInput = false;
        public string enabledBillboardPath { get { return _enabledBillboardPath; } protected set { _enabledBillboardPath = value; } }
        public string disabledBillboardPath { get { return _disabledBillboardPath; } protected set { _disabledBillboardPath = value; } }
        public string outOfStockBillboardPath { get { return _outOfStockBillboardPath; } protected set { _outOfStockBillboardPath = value; } }
        public Texture2D enabledBillboardTexture { get { return _enabledBillboardTexture; } protected set { _enabledBillboardTexture = value; } }
        public Texture2D disabledBillboardTexture { get { return _disabledBillboardTexture; } protected set { _disabledBillboardTexture = value; } }
        public Texture2D outOfStockBillboardTexture { get { return _outOfStockBillboardTexture; } protected set { _outOfStockBillboardTexture = value; } }
        public Texture2D currentBillboardTexture { get { return this._currentBillboardTexture; } private set { this._currentBillboardTexture = value; } }
        public Area area { get { return this._area; } protected set { this._area = value; } }
        public bool IsActive { get { return this._IsActive; } protected set { this._IsActive = value; } }
        public bool IsMapFullySolved { get { return this._IsMapFullySolved; } protected set { this._IsMapFullySolved = value; } }
        /// <summary>
        /// Used to override the input to the billboard manager.
        /// </summary>
        public bool OverrideBillboardManagerInput { get { return this._OverrideBillboardManagerInput; } protected set { this._OverrideBillboardManagerInput = value; } }
        #region convenience properties
        /// <summary>
        /// Default arrow offsets from the billboard's top-left. The constructor always overwrites
        /// them with its own arguments.
        /// </summary>
        protected float arrowOffsetX = 807;
        protected float arrowOffsetY = 39;
        public Vector2 CurrentBillboadScreenPosition { get { return _CurrentBillboadScreenPosition; } set { _CurrentBillboadScreenPosition = value; } }
        public Vector2 StartingBillboadScreenPosition { get { return _StartingBillboadScreenPosition; } set { _StartingBillboadScreenPosition = value; } }
        /// <summary>
        /// This is the negation of the current position, not its difference from
        /// StartingBillboadScreenPosition. A current X of -1280 yields 1280. DrawInBatch negates it
        /// again, so the flicker transition's offset equals the current position.
        /// </summary>
        public float ChangeInXFromStart { get { return -CurrentBillboadScreenPosition.X; } }
        public float ChangeInYFromStart { get { return -CurrentBillboadScreenPosition.Y; } }
        #endregion convenience properties
        #region keys needed for loading assets
        /// <summary>
        /// Keys that derived classes override to choose a transition and its video assets. The base
        /// class has no transition and no asset names.
        /// </summary>
        public virtual BillboardTransitionTypeEnum BillboardTransitionType { get { return BillboardTransitionTypeEnum.None; } }
        public virtual string TransitionVideoBaseAssetName { get { return string.Empty; } }
        public virtual string TransitionVideoStencilAssetName { get { return string.Empty; } }
        #endregion keys needed for loading assets
        #region provided/shared assets
        private Texture2D _arrow_right_off;
        private Texture2D _arrow_right_on;
        /// <summary>
        /// Each setter recomputes hasArrow, which is true when at least one of the two arrow
        /// textures is non-null. Setting off to null while on is still set leaves hasArrow true.
        /// </summary>
        protected Texture2D arrow_right_off
        {
            get { return _arrow_right_off; }
            set
            {
                _arrow_right_off = value;
                if (value != null || _arrow_right_on != null) hasArrow = true;
                else hasArrow = false;
            }
        }
        protected Texture2D arrow_right_on
        {
            get { return _arrow_right_on; }
            set
            {
                _arrow_right_on = value;
                if (value != null || _arrow_right_off != null) hasArrow = true;
                else hasArrow = false;
            }
        }
        /// <summary>
        /// When this transition has started and is not done, Update advances it and DrawInBatch
        /// draws it in place of the static on arrow. Once it is done, Update calls
        /// PostArrowFlicker, which clears it.
        /// </summary>
        private ITransition _arrowFlickerOnTransition = null;
        protected ITransition arrowFlickerOnTransition { get { return _arrowFlickerOnTransition; } set { _arrowFlickerOnTransition = value; } }
        protected Vector2 arrowPosition { get { return _arrowPosition; } set { _arrowPosition = value; } }
        protected bool hasArrow = false;
        #endregion provided/shared assets

        /// <summary>
        /// Standard Billboard Assets
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            List<string> returnList = new List<string>(){
                "Map/Billboards/billboard_arrow_off",
                "Map/Billboards/billboard_arrow_on",
                "Map/Schematics/Schematic_arrow",
                "Map/Billboards/billboard_teleporter_arrows_off",
                "Map/Billboards/billboard_teleporter_arrows_on",
                "Map/Billboards/billboard_arrows_sidewalk_off",
                "Map/Billboards/billboard_arrows_sidewalk_on",
                "Map/Billboards/holosuit_arrow_off",
                "Map/Billboards/holosuit_arrow_on",
                "Map/Billboards/billboard_hydrator_off_arrow",
                "Map/Billboards/billboard_hydrator_on_arrow",
            };
            return returnList;
        }
        /// <summary>
        /// Builds the billboard texture paths that the saved state will need. It covers areas 1
        /// through 6 and both campaign types, skipping any campaign absent from StoryDataDict. It
        /// returns an empty list when StoryDataDict is null.
        /// </summary>
        public static List<string> GetAssetNameListByState()
        {
            List<string> returnList = new List<string>();
            if (DataManagement.CurrentGameData.StoryDataDict != null)
            {
                for (int i = 1; i <= 6; i++)
                {
                    // The loop index is cast directly to Area. A value that no switch case below
                    // matches leaves tmpPath as the bare folder prefix.
                    Area area = (Area)i;
                    for (int j = 0; j < 2; j++)
                    {
                        // This placeholder is always replaced, because j is only ever 0 or 1 and
                        // each branch either assigns sd or skips to the next campaign.
                        StoryData sd = new StoryData();
                        if (j == 0)
                        {
                            if (!DataManagement.CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.SinglePlayerCampaign)) continue;
                            sd = DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign];
                        }
                        else if (j == 1)
                        {
                            if (!DataManagement.CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.MultiPlayerCampaign)) continue;
                            sd = DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign];
                        }
                        string tmpPath = "Map/Billboards/";
                        // An area missing from the map dictionary gets the same silhouette path as
                        // a disabled map. AreaOne uses the same pet texture whether enabled or
                        // disabled.
                        if (sd.Billboards.MapDict.ContainsKey(area))
                        {
                            IBillboardMap tmpMap = sd.Billboards.MapDict[area];
                            if (tmpMap.IsEnabled)
                            {
                                if (tmpMap.AreAllNodesSolved)
                                {
                                    switch (area)
                                    {
                                        case Area.AreaOne:
                                            tmpPath += "billboard_pet_out_of_stock_nobk";
                                            break;
                                        case Area.AreaTwo:
                                            tmpPath += "billboard_teleporter_out_of_stock";
                                            break;
                                        case Area.AreaThree:
                                            tmpPath += "billboard_sidewalk_out_of_stock";
                                            break;
                                        case Area.AreaFour:
                                            tmpPath += "billboard_halo_suit_hk_out_stock";
                                            break;
                                        case Area.AreaFive:
                                            tmpPath += "billboard_hydrator_outofstocl";
                                            break;
                                        case Area.AreaSix:
                                            tmpPath += "billboard_city_closed";
                                            break;
                                    }
                                }
                                else
                                {
                                    switch (area)
                                    {
                                        case Area.AreaOne:
                                            tmpPath += "billboard_pet_nobk";
                                            break;
                                        case Area.AreaTwo:
                                            tmpPath += "billboard_teleporter";
                                            break;
                                        case Area.AreaThree:
                                            tmpPath += "billboard_sidewalk";
                                            break;
                                        case Area.AreaFour:
                                            tmpPath += "billboard_holo_suit_normal";
                                            break;
                                        case Area.AreaFive:
                                            tmpPath += "billboard_hydrator";
                                            break;
                                        case Area.AreaSix:
                                            tmpPath += "billboard_city";
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                switch (area)
                                {
                                    case Area.AreaOne:
                                        tmpPath += "billboard_pet_nobk";
                                        break;
                                    case Area.AreaTwo:
                                        tmpPath += "billboard_teleporter_silouhette";
                                        break;
                                    case Area.AreaThree:
                                        tmpPath += "billboard_sidewalk_silouhette";
                                        break;
                                    case Area.AreaFour:
                                        tmpPath += "billboard_halo_suit_silouhette";
                                        break;
                                    case Area.AreaFive:
                                        tmpPath += "billboard_hydrator_slouhette";
                                        break;
                                    case Area.AreaSix:
                                        tmpPath += "billboard_city_silhouette";
                                        break;
                                }
                            }
                        }
                        else
                        {
                            switch (area)
                            {
                                case Area.AreaOne:
                                    tmpPath += "billboard_pet_nobk";
                                    break;
                                case Area.AreaTwo:
                                    tmpPath += "billboard_teleporter_silouhette";
                                    break;
                                case Area.AreaThree:
                                    tmpPath += "billboard_sidewalk_silouhette";
                                    break;
                                case Area.AreaFour:
                                    tmpPath += "billboard_halo_suit_silouhette";
                                    break;
                                case Area.AreaFive:
                                    tmpPath += "billboard_hydrator_slouhette";
                                    break;
                                case Area.AreaSix:
                                    tmpPath += "billboard_city_silhouette";
                                    break;
                            }
                        }
                        // Keeps the list free of duplicates. If both campaigns have AreaOne
                        // enabled and unsolved, its path is added only once.
                        if (!returnList.Contains(tmpPath))
                        {
                            returnList.Add(tmpPath);
                        }
                    }
                }
            }
            return returnList;
        }
        #endregion fields

        #region protected Members
        /// <summary>
        /// Shared instances from GetInstance. areaMapData holds the per-area node lists and player
        /// avatars that Activated, Reset and SolveAll work on.
        /// </summary>
        protected AreaMapData areaMapData = AreaMapData.GetInstance();
        protected GlobalSettings globalSettings = GlobalSettings.GetInstance();
        /// <summary>
        /// The area's map. It is null until assigned from outside this class. RefreshAssetsByState,
        /// Activated, PostGameProcessing and Reset use it without a null check, so it must be set
        /// before they run.
        /// </summary>
        public AreaMap BillboardMap = null;
        protected ScreenManager screenManager = null;
        #endregion protected Members
        #endregion public Members

        #region public Methods
        #region Interface

        #region Constructors
        /// <summary>
        /// Places the billboard at the starting point and computes the first arrow position. The
        /// arrow's Y comes from the offset alone, without StartingY. The screen manager reference
        /// is stored in the screenManager field.
        /// </summary>
        public Billboard(float StartingX, float StartingY, Area ThisArea, float arrowOffsetX, float arrowOffsetY, ref ScreenManager screenManager)
        {
            this._CurrentBillboadScreenPosition.X = StartingX;
            this._CurrentBillboadScreenPosition.Y = StartingY;
            this._StartingBillboadScreenPosition.X = StartingX;
            this._StartingBillboadScreenPosition.Y = StartingY;
            this.arrowOffsetX = arrowOffsetX;
            this.arrowOffsetY = arrowOffsetY;
            this.area = ThisArea;
            this.screenManager = screenManager;
            _arrowPosition.X = StartingX + arrowOffsetX;
            _arrowPosition.Y = arrowOffsetY;
        }
        #endregion Constructors

        #region Load Content
        /// <summary>
        /// Loads no textures; it only refreshes IsMapFullySolved from the saved billboards of the
        /// current campaign. When that campaign has no story data, the flag keeps its previous
        /// value, which is false by default.
        /// </summary>
        public virtual void LoadContent()
        {
            if (DataManagement.CurrentGameData.StoryDataDict.ContainsKey(GlobalSettings.currentCampaignType))
            {
                Billboards billboards = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards;
                this.IsMapFullySolved = billboards[this.area].AreAllNodesSolved;
            }
        }
        #endregion Load Content

        #region Render Content
        /// <summary>
        /// Render anything that needs a spriteBatch, like the base billboard, here is a good spot for a spriteBatch.begin()
        /// ASSUMING that this method is called after a call to dimScreen that already called spriteBatch.begin()
        /// </summary>
        public virtual void DrawInBatch(SpriteBatch spriteBatch, GameTime gameTime, float globalScale)
        {
            // When inactive, this draws the billboard and arrow at layer depth 0.5 and full scale.
            // When active, drawing goes to the area map instead, so the billboard itself is
            // hidden.
            if (!this.IsActive)//only show the base billboard if it's not active
            {
                if (currentBillboardTexture != null) spriteBatch.Draw(currentBillboardTexture, this.CurrentBillboadScreenPosition, null, Color.White, 0f, Vector2.Zero, globalScale, SpriteEffects.None, 0.5f);
                PlayerIndex playerIndex = (PlayerIndex)globalSettings.activePlayers.GetControllingPlayer();

                if (hasArrow)
                {
                    // An unsolved map always shows the off arrow. A solved one shows the running
                    // flicker transition, or the steady on arrow when no flicker is running.
                    if (!this.IsMapFullySolved) spriteBatch.Draw(arrow_right_off, arrowPosition, null, Color.White, 0f, Vector2.Zero, globalScale, SpriteEffects.None, 0.5f);
                    else
                    {
                        if (arrowFlickerOnTransition != null && arrowFlickerOnTransition.hasStarted && !arrowFlickerOnTransition.isDone)
                        {
                            // The double negation makes the offset equal to the current position.
                            // A billboard slid to X = -640 draws the flicker at -640, so it
                            // follows the slide.
                            arrowFlickerOnTransition.SetPositionOffset(-ChangeInXFromStart, -ChangeInYFromStart);
                            arrowFlickerOnTransition.Draw(gameTime, globalScale);
                        }
                        else spriteBatch.Draw(arrow_right_on, arrowPosition, null, Color.White, 0f, Vector2.Zero, globalScale, SpriteEffects.None, 0.5f);
                    }
                }
            }
            else
            {
                this.BillboardMap.DrawInBatch(spriteBatch, gameTime);
            }
        }
        #endregion Render Content

        /// <summary>
        /// Sets the map's enabled flag before refreshing, because RefreshAssetsByState reads that
        /// flag to choose the texture. The refresh itself needs BillboardMap to be non-null.
        /// </summary>
        public virtual void Enable()
        {
            if (this.BillboardMap != null) this.BillboardMap.isEnabled = true;
            RefreshAssetsByState();
        }

        public virtual void Disable()
        {
            if (this.BillboardMap != null) this.BillboardMap.isEnabled = false;
            RefreshAssetsByState();
        }

        /// <summary>
        /// The arrow is moved only when an arrow texture exists. With the default offsets, NewX 200
        /// and NewY 10 put the arrow at (1007, 49).
        /// </summary>
        public virtual void UpdatePosition(float NewX, float NewY)
        {
            this._CurrentBillboadScreenPosition.X = NewX;
            this._CurrentBillboadScreenPosition.Y = NewY;

            //move the arrow with orgin so it sits on the billboard
            if (hasArrow)
            {
                this._arrowPosition.X = NewX + arrowOffsetX;
                this._arrowPosition.Y = NewY + arrowOffsetY;
            }
        }

        /// <summary>
        /// The arrow is rebuilt from the new billboard position plus the offsets rather than
        /// shifted by the delta, so it stays locked to the billboard. Starting at (0, 0) with delta
        /// (-50, 0), the billboard moves to (-50, 0) and the arrow to (757, 39).
        /// </summary>
        public virtual void SlidePosition(Vector2 NetPositionChange)
        {
            _CurrentBillboadScreenPosition += NetPositionChange;
            if (hasArrow)
            {
                arrowPosition = CurrentBillboadScreenPosition;
                _arrowPosition.X += arrowOffsetX;
                _arrowPosition.Y += arrowOffsetY;
            }
        }

        #region Update
        /// <summary>
        /// A flicker that has been created but not started is left alone. A finished flicker
        /// triggers PostArrowFlicker, and the area map is updated only while the billboard is
        /// active.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (hasArrow && arrowFlickerOnTransition != null)
            {
                if (arrowFlickerOnTransition.hasStarted && !arrowFlickerOnTransition.isDone)
                {
                    arrowFlickerOnTransition.Update(gameTime);
                }
                else if (arrowFlickerOnTransition.isDone)
                {
                    PostArrowFlicker();
                }
            }

            if (this.IsActive && this.BillboardMap != null) this.BillboardMap.Update(gameTime);
        }

        /// <summary>
        /// Saves, then clears the transition. Clearing it stops Update from calling this again on
        /// later frames.
        /// </summary>
        protected virtual void PostArrowFlicker()
        {
            DataManagement.Save();
            arrowFlickerOnTransition = null;
        }
        #endregion Update

        #region Actions (Main Interface)
        /// <summary>
        /// Returns true only when the map exists and is enabled. Otherwise it pushes a locked-area
        /// message box onto the screen manager and returns false.
        /// </summary>
        public virtual bool PreActivateProcessing()
        {
            if (BillboardMap != null && BillboardMap.isEnabled)
            {
                return true;
            }
            else
            {
                MessageBoxScreen mbs = new MessageBoxScreen("Area is LOCKED!\n\nYou must complete the previous area, Antsy Pantsy...",false);
                ScreenManager.GetInstance().AddScreen(mbs);
                return false;
            }
        }

        /// <summary>
        /// Loads the map's content, marks the billboard active, and reads the saved
        /// LastActivatedLevel. For a positive level it finds the first node in this area with that
        /// level number and moves every player avatar there instantly. PostNodeChange still runs
        /// when no node matches. A saved value of 0 skips all of this. Always returns true.
        /// </summary>
        public virtual bool Activated()
        {            
            if (this.BillboardMap != null) this.BillboardMap.LoadContent();
            this.IsActive = true;
            int lastNode = 0;
            if (this.BillboardMap.SDBillboardMap != null) lastNode = this.BillboardMap.SDBillboardMap.States.GetValueAsInt32("LastActivatedLevel");
            if (lastNode > 0)
            {
                List<MapNode> areaMaps = areaMapData.areaNodes[area];
                MapNode foundMap = null;
                foreach (MapNode map in areaMaps)
                {
                    if (map.levelNumberToLoad == lastNode)
                    {
                        foundMap = map;
                        break;
                    }
                }
                if (foundMap != null)
                {
                    foreach (byte id in areaMapData.playerAvatars.Keys)
                    {
                        areaMapData.playerAvatars[id].MoveToNodeInstant(foundMap);
                    }
                }
                this.BillboardMap.PostNodeChange();
            }
            return true;
        }

        /// <summary>
        /// Clears the active flag only. The map's content is not unloaded, and drawing and input
        /// return to the billboard.
        /// </summary>
        public virtual bool Deactivate()
        {
            this.IsActive = false;
            return true;
        }

        public virtual void BillboardShown()
        {

        }

        /// <summary>
        /// Returns the result of FirstFullySolvedMapProcessing only on the first call that finds
        /// the map fully solved while the cached flag is still false. Later calls return false,
        /// because the flag is set first.
        /// </summary>
        public virtual bool PostGameProcessing()
        {
            if (!IsMapFullySolved && BillboardMap.IsFullySolved())
            {
                this.IsMapFullySolved = true;
                return FirstFullySolvedMapProcessing();
            }
            return false;
        }

        public virtual bool PostVideoProcessing()
        {
            return false;
        }

        /// <summary>
        /// Hook for derived classes to react to the first full solve. The base version does nothing
        /// and returns false.
        /// </summary>
        protected virtual bool FirstFullySolvedMapProcessing()
        {
            return false;
        }
        #endregion Actions
        #endregion interface

        #region Reset and Input
        /// <summary>
        /// Reinitializes this area's nodes and, if the billboard is active, moves every avatar to
        /// the area's first node. It then stores that node's level as LastActivatedLevel and clears
        /// the solved flag. The state changes come before the save so that they are persisted, and
        /// node textures are refreshed last for the current campaign.
        /// </summary>
        public virtual void Reset()
        {
            areaMapData.InitializeAreaNodes(area, true, false);
            if (IsActive)
            {
                foreach (byte id in areaMapData.playerAvatars.Keys)
                {
                    areaMapData.playerAvatars[id].MoveToNodeInstant(areaMapData.areaNodes[area][0]);
                }
            }
            // SetValue returns the updated States, which must be assigned back for the change to
            // stick.
            if (this.BillboardMap.SDBillboardMap != null) this.BillboardMap.SDBillboardMap.States = BillboardMap.SDBillboardMap.States.SetValue("LastActivatedLevel", areaMapData.areaNodes[area][0].levelNumberToLoad);
            this.IsMapFullySolved = false;
                DataManagement.Save();
                areaMapData.RefreshAreaNodeStateTextures(this.area, GlobalSettings.currentCampaignType);
        }

        public virtual void RunTest()
        {

        }

        /// <summary>
        /// Unlocks and solves every node of this area in memory only. It neither saves nor
        /// refreshes the billboard or node textures.
        /// </summary>
        public virtual void SolveAll()
        {
            foreach (MapNode node in areaMapData.areaNodes[area])
            {
                node.isLocked = false;
                node.isSolved = true;
            }
            this.IsMapFullySolved = true;
        }

        /// <summary>
        /// Input reaches the map only while the billboard is active. Otherwise false is returned so
        /// the caller can handle the input.
        /// </summary>
        public virtual bool HandlePlayerInput(InputState input, PlayerIndex playerIndex, MapCreature playerAvatar, LocalNetworkGamer gamer)
        {
            if (this.IsActive) return this.BillboardMap.HandlePlayerInput(input, playerIndex, playerAvatar, gamer);
            return false;
        }

        /// <summary>
        /// Enabled and fully solved shows the out-of-stock texture, and enabled but unsolved shows
        /// the enabled one. Disabled shows the disabled texture, or the enabled texture when no
        /// disabled path is set. The choice reads the map's live IsFullySolved, not the cached
        /// IsMapFullySolved.
        /// </summary>
        public void RefreshAssetsByState()//asset loader refreshes and loads it in based on asset state
        {
            if (this.BillboardMap.isEnabled)
            {
                if (this.BillboardMap.IsFullySolved())
                {
                    this.currentBillboardTexture = BackgroundAssetLoader.GetOrLoadTexture(this.outOfStockBillboardPath);
                }
                else
                {
                    this.currentBillboardTexture = BackgroundAssetLoader.GetOrLoadTexture(this.enabledBillboardPath);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(this.disabledBillboardPath))
                {
                    this.currentBillboardTexture = BackgroundAssetLoader.GetOrLoadTexture(this.disabledBillboardPath);
                }
                else
                {
                    this.currentBillboardTexture = BackgroundAssetLoader.GetOrLoadTexture(this.enabledBillboardPath);
                }
            }
        }
        #endregion
        #endregion public Methods

        #region protected methods

        #region Event Invocation
        /// <summary>
        /// Each helper raises its event only when at least one handler is attached, passing the
        /// sender and args through unchanged.
        /// </summary>
        protected void OnGameLaunched(object sender, LevelLoadEventHandler e)
        {
            if (GameLaunchedEvent != null) GameLaunchedEvent(sender, e);
        }
        protected void OnVideoRequestedEvent(object sender, VideoRequestedEventHandler e)
        {
            if (VideoRequestedEvent != null) VideoRequestedEvent(sender, e);
        }
        protected void OnTutorialVideoRequestedEvent(object sender, TutorialVideoRequestedEventHandler e)
        {
            if (TutorialVideoRequestedEvent != null) TutorialVideoRequestedEvent(sender, e);
        }
        protected void OnStoryRequestedEvent(object sender, StoryRequestedEventHandler e)
        {
            if (StoryRequestedEvent != null) StoryRequestedEvent(sender, e);
        }
        protected void OnMapExitedOnComplete(object sender, EventArgs e)
        {
            // The texture is refreshed before listeners run, so they see the billboard in its
            // post-completion state.
            this.RefreshAssetsByState();
            if (MapExitedOnCompleteEvent != null) MapExitedOnCompleteEvent(sender, e);
            
        }
        protected void OnStenciledVideoRequestedEvent(object sender, StencilVideoRequestedEventHandler e)
        {
            if (StenciledVideoRequestedEvent != null) StenciledVideoRequestedEvent(sender, e);
        }
        #endregion Event Invocation

        #region Event Handlers
        /// <summary>
        /// Decides whether a level launch first needs a tutorial video. Levels outside the listed
        /// cases set no tutorial and launch directly.
        /// </summary>
        protected virtual void BillboardMap_GameLaunchedEvent(object sender, LevelLoadEventHandler e)
        {
            bool playTutorial = false;
            string tutorialKeyID = string.Empty;
            string tutorialVideo = string.Empty;
            List<string> sectionTimes = null;

            // Each case pairs two level numbers with one tutorial video, its list of section times
            // and a key for the played-tutorial option.
            switch (e.playerAvatar.currentMapNode.levelNumberToLoad)
            {
                case 1:
                case 79:
                    playTutorial = true;
                    tutorialVideo = "video/tutorials/Tutorial - Level 1-1";
                    sectionTimes = new List<string>() { "1:23", "4:14", "6:21", "10:13", "14:07", "16:04", "18:07" };
                    tutorialKeyID = "1.1";
                    break;
                case 54:
                case 81:
                    playTutorial = true;
                    tutorialVideo = "video/tutorials/Tutorial - Level 1-3";
                    sectionTimes = new List<string>() { "1:12", "6:16", "8:12", "11:08" };
                    tutorialKeyID = "1.3";
                    break;
                case 73:
                case 118:
                    playTutorial = true;
                    tutorialVideo = "video/tutorials/Tutorial - Level 2-4";
                    sectionTimes = new List<string>() { "2:19", "6:05", "8:14", "13:16" };
                    // The global flag is set before the replay check below, so it is set even when
                    // the tutorial ends up skipped.
                    globalSettings.inventedSticky = true;
                    tutorialKeyID = "2.4";
                    break;
                case 39:
                case 119:
                    playTutorial = true;
                    tutorialVideo = "video/tutorials/Tutorial - Level 3-4";
                    sectionTimes = new List<string>() { "4:05", "5:06", "13:14", "16:22" };
                    globalSettings.inventedEnergySteal = true;
                    tutorialKeyID = "3.4";
                    break;
            }

            // Level 54 in single player gives "playedTutorial1.3SP". For levels with no tutorial,
            // the key is built but never read, because playTutorial is false.
            string tutorialGameOptionKeyValue = "playedTutorial" + tutorialKeyID + (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign ? "SP" : "MP");
            // While the multiplePlaysEnabled option is true, which is its default, tutorials play
            // on every launch. Otherwise a tutorial plays only if its key has not yet been
            // recorded.
            if (playTutorial && !DataManagement.GetGameOptionBool("multiplePlaysEnabled", true))
            {
                playTutorial = !DataManagement.GetGameOptionBool(tutorialGameOptionKeyValue, false);
            }
            if (playTutorial)
            {
                // On this path GameLaunchedEvent is not raised here; the original launch args e
                // travel inside the tutorial request instead.
                this.OnTutorialVideoRequestedEvent(sender, new TutorialVideoRequestedEventHandler(e, tutorialVideo, sectionTimes));
                DataManagement.CurrentGameData.Options.SetValue(tutorialGameOptionKeyValue, true);
                DataManagement.Save(false);//saving an extra time guarantees that the video is disabled should the player just quit during the video
            }
            else
            {
                this.OnGameLaunched(sender, e);
            }
        }
        #endregion Event Handlers
        #endregion protected methods
    }
}

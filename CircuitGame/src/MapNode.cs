/*
 * Represents one selectable node on an area map. It links to neighbouring nodes, to gate nodes in
 * other areas and to the nodes or zone it unlocks, and it stores its progress (locked, solved,
 * skipped, medals, best score, play counts) in a per-campaign billboard record in
 * DataManagement.CurrentGameData. The constructor makes sure that record exists and binds it
 * through ConnectToBillboardNode, after which every progress property reads and writes through it.
 * Those flags decide which INodeState visual and tint apply, which textures
 * RefreshNodeStateTextures loads and which textures CullStateTextures releases after checking the
 * other campaign's record. Unlocking is animated by an ITransition that Update starts and
 * advances, and its toggle and done events switch between the locked and normal visuals before the
 * node leaves the transitioning state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using CircuitGame.CGInterfaces;
using CircuitGame.HelperRoutines;

namespace CircuitGame
{
    /// <summary>
    /// Small result holder pairing a success flag with a message; success starts false and message
    /// starts as an empty string rather than null.
    /// </summary>
    public class ReturnMessage
    {
        public bool success;
        public string message = "";
    }

    public class MapNode : Node
    {
        #region Private Variables
        /// <summary>
        /// Barrier layout, style and side bias are stored as the constructor receives them; the
        /// shorter overloads pass None, NoneOrIgnore and LeftOrTop.
        /// </summary>
        private BoardBarrierLayoutEnum _barrierLayout;
        private BoardBarrierStyleEnum _barrierStyle;
        private BoardBarrierSideBias _barrierSideBias;

        /// <summary>
        /// Which animated transition, if any, the node is in. Only FromLockedToNormal has a
        /// transition object, a reset in the setter and visuals in currentStateNode; while
        /// FromNormalToInfected is set, currentStateNode returns null.
        /// </summary>
        public enum StateTransitionTypeEnum
        {
            None,
            FromLockedToNormal,
            FromNormalToInfected,
        };

        /// <summary>
        /// Two-phase flag flipped by the unlock transition's toggle event; during
        /// FromLockedToNormal, StateA shows stateLocked and StateB shows stateNormal, so each
        /// toggle swaps the visual.
        /// </summary>
        public enum TransitioningStateToggleEnum
        {
            StateA,
            StateB,
        }

        /// <summary>
        /// Starts as None, the enum's first member, so a new node shows the visual chosen from its
        /// progress flags.
        /// </summary>
        private StateTransitionTypeEnum _currentTransitioningState;

        // transitions that apply to current state of node
        private ITransition _transitionFromLockedToNormal;

        private MusicCategoryEnum _musicCategory;

        /// <summary>
        /// Singleton fetched in the constructor; isSelected uses it to find the controlling player,
        /// and leaderboardName returns an empty string while it is null.
        /// </summary>
        private GlobalSettings globalSettings;
        #endregion Private Variables

        #region Public Variables

        public BoardBarrierLayoutEnum barrierLayout
        {
            get { return _barrierLayout; }
            set { _barrierLayout = value; }
        }

        public BoardBarrierStyleEnum barrierStyle
        {
            get { return _barrierStyle; }
            set { _barrierStyle = value; }
        }

        public BoardBarrierSideBias barrierSideBias
        {
            get { return _barrierSideBias; }
            set { _barrierSideBias = value; }
        }


        /// <summary>
        /// Avatars standing on this node; ShuffleAvatars spreads them by their index within this
        /// list.
        /// </summary>
        public List<MapCreature> listOfAvatars = new List<MapCreature>();
        /// <summary>
        /// Filled by addNextNode, which adds to this list and to the other node's upstreamNodes, so
        /// each link is visible from both ends; getNextNode searches both lists.
        /// </summary>
        public List<MapNode> downstreamNodes = new List<MapNode>();
        public List<MapNode> upstreamNodes = new List<MapNode>();
        /// <summary>
        /// Together with zoneToEnable, this is what UnlocksStuff checks to report whether the node
        /// unlocks anything.
        /// </summary>
        public List<MapNode> nodesToEnable = new List<MapNode>();
        /// <summary>
        /// Area the gate leads to; addGateNode sets it on both ends, and GetGateNodeDestinationArea
        /// reports it only while gateNode is set.
        /// </summary>
        public Area destinationArea = Area.None;
        public Area nodeArea = Area.None;
        public Zone zoneToEnable = Zone.None;

        public String levelName;
        /// <summary>
        /// Progress record for this node in the current campaign's billboard data, bound by
        /// ConnectToBillboardNode; the progress properties below all read and write through it.
        /// </summary>
        private IBillboardMapNode SDBillboardMapNode;
        public int levelNumberToLoad;
        public float energyCost;

        /// <summary>
        /// Set from the constructor's goldenEnergy argument; no constructor sets
        /// silverEnergyOverride.
        /// </summary>
        public int goldenEnergyOverride;
        public int silverEnergyOverride;

        // cool solved-state attributes for inversion
        public bool isVisible;
        /// <summary>
        /// Paired gate node; addGateNode links both nodes to each other, while addAreaNode sets
        /// only this side.
        /// </summary>
        public MapNode gateNode;
        public String unlockMessage;
        public int skipTokenReward;
        public bool flicker;

        // start offset sec for MapScreen > NodeHighlightManager (kludge)
        // set by XML
        public double unlockTransitionStartOffsetSec;

        /// <summary>
        /// Builds "(SP) " or "(MP) " from the campaign type, then the area's friendly name, a colon
        /// and the level name, e.g. "(MP) &lt;area&gt;: &lt;level&gt;". The local levelName shadows
        /// the field, so the field is read through this.
        /// </summary>
        public string leaderboardName
        {
            get
            {
                if (globalSettings != null)
                {
                    string play = string.Empty;
                    string levelName = string.Empty;
                    if (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayer)
                    {
                        play = "(SP)";
                    }
                    else
                    {
                        play = "(MP)";
                    }
                    levelName = AreaMap.ConvertAreaToFriendlyString(this.nodeArea);
                    return play + " " + levelName + ": " + this.levelName;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Specifies which transitioning state, if any, we are in.
        /// </summary>
        public StateTransitionTypeEnum currentTransitioningState
        {
            get
            {
                return _currentTransitioningState;
            }
            // Changing to FromLockedToNormal resets the transition object so it plays from the
            // start; if no transition is assigned, the assignment is ignored and the old state
            // remains. Setting None, repeating the current value or choosing FromNormalToInfected
            // just stores the value.
            set
            {
                // specific transition state checks for resetting transition objects
                if (value != StateTransitionTypeEnum.None &&
                    _currentTransitioningState != value)
                {
                    switch (value)
                    {
                        case StateTransitionTypeEnum.FromLockedToNormal:
                            if (transitionFromLockedToNormal != null)
                            {
                                // The reset runs only on an actual change into this state, so
                                // setting the same value again mid-animation does not restart it.
                                transitionFromLockedToNormal.Reset();
                            }
                            else
                            {
                                // assign to empty state on bad transition assignment
                                // (won't start until transitionToNormal has been assigned)
                                // leave original _currentTransitioningState state value, too
                                return;
                            }
                            break;
                    }
                }
                _currentTransitioningState = value;
            }
        }

        public ITransition transitionFromLockedToNormal
        {
            get
            {
                return _transitionFromLockedToNormal;
            }
            set
            {
                // Handlers are attached only when the field goes from null to non-null, which
                // gives the first transition one subscription to each event; assigning another
                // non-null transition over it attaches nothing to the new object, and assigning
                // null detaches nothing.
                bool wasNull = (_transitionFromLockedToNormal == null && value != null);
                _transitionFromLockedToNormal = value;
                if (wasNull)
                {
                    _transitionFromLockedToNormal.ToggleTransitionEvent += new EventHandler(_transitionFromLockedToNormal_ToggleTransitionEvent);
                    _transitionFromLockedToNormal.TransitionDoneEvent += new EventHandler(_transitionFromLockedToNormal_TransitionDoneEvent);
                }
            }
        }

        Vector2? _connectionPoint = null;
        /// <summary>
        /// Falls back to screenPositionC while no override is stored. Setting Vector2.Zero clears
        /// the override, so setting (0,0) and then reading returns screenPositionC rather than
        /// (0,0).
        /// </summary>
        public Vector2? connectionPoint
        {
            get
            {
                return (_connectionPoint != null)
                    ? _connectionPoint
                    : screenPositionC;
            }
            set
            {
                if (value != null && 
                    value == Vector2.Zero)
                {
                    _connectionPoint = null;
                }
                else
                {
                    _connectionPoint = value;
                }
            }
        }

        public MusicCategoryEnum musicCategory
        {
            get
            {
                return _musicCategory;
            }
            set
            {
                _musicCategory = value;
            }
        }

        /// <summary>
        /// The medal and progress properties down to timeLevelPlayed pass straight through to
        /// SDBillboardMapNode, so using them before ConnectToBillboardNode has bound it
        /// dereferences a null field.
        /// </summary>
        public bool goldenEnergyObtained 
        {
            get
            {
                return SDBillboardMapNode.earnedGold;
            }
            set
            {
                SDBillboardMapNode.earnedGold = value;
            }
        }
        public bool silverEnergyObtained 
        {
            get
            {
                return SDBillboardMapNode.earnedSilver;
            }
            set
            {
                SDBillboardMapNode.earnedSilver = value;
            }
        }
        public bool bronzeEnergyObtained 
        {
            get
            {
                return SDBillboardMapNode.earnedBronze;
            }
            set
            {
                SDBillboardMapNode.earnedBronze = value;
            }
        }

        public int previousBest
        {
            get
            {
                return SDBillboardMapNode.previousBest;
            }
            set
            {
                SDBillboardMapNode.previousBest = value;
            }
        }

        public bool isLocked
        {
            get
            {
                return SDBillboardMapNode.isLocked;
            }
            set
            {
                SDBillboardMapNode.isLocked = value;
            }
        }
        public bool isSolved
        {
            get
            {
                return SDBillboardMapNode.isSolved;
            }
            set
            {
                SDBillboardMapNode.isSolved = value;
            }
        }
        public bool isSkipped
        {
            get
            {
                return SDBillboardMapNode.isSkipped;
            }
            set
            {
                SDBillboardMapNode.isSkipped = value;
            }
        }

        public int numberOfPlays
        {
            get
            {
                return SDBillboardMapNode.numberOfPlays;
            }
            set
            {
                SDBillboardMapNode.numberOfPlays = value;
            }
        }

        public int playsBeforeWin
        {
            get
            {
                return SDBillboardMapNode.playsBeforeWin;
            }
            set
            {
                SDBillboardMapNode.playsBeforeWin = value;
            }
        }

        public double timeLevelPlayed
        {
            get
            {
                return SDBillboardMapNode.timeLevelPlayed;
            }
            set
            {
                SDBillboardMapNode.timeLevelPlayed = value;
            }
        }

        /// <summary>
        /// -1 is the value the shorter constructors pass when an index is not given.
        /// </summary>
        public int storyIndex = -1;
        public int newsIndex = -1;
        public int buildingIndex = -1;
        public int billboardIndex = -1;

        /// <summary>
        /// Filled by applyStateNodeList or applyExtendedStateNodeList; the extended form never sets
        /// stateSkipped.
        /// </summary>
        public INodeState stateLocked;
        public INodeState stateNormal;
        public INodeState stateInfected;
        public INodeState stateSkipped;

        /// <summary>
        /// Outside a transition, locked takes precedence over solved, then skipped, then normal, so
        /// a node that is both locked and solved shows stateLocked. During FromLockedToNormal the
        /// toggle alternates between locked and normal; any other transition value returns null.
        /// </summary>
        public INodeState currentStateNode
        {
            get
            {
                if (currentTransitioningState == StateTransitionTypeEnum.None)
                {
                    if (isLocked == true)
                    {
                        return stateLocked;
                    }
                    else if (isSolved == true)
                    {
                        return stateInfected;
                    }
                    else if (isSkipped == true)
                    {
                        return stateSkipped;
                    }
                    else
                    {
                        return stateNormal;
                    }
                }
                else if (currentTransitioningState == StateTransitionTypeEnum.FromLockedToNormal)
                {
                    if (currentTransitioningStateToggle == TransitioningStateToggleEnum.StateA)
                    {
                        return stateLocked;
                    }
                    else //TransitioningStateToggleEnum.StateB
                    {
                        return stateNormal;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Checks solved before locked, then skipped, then normal, so a solved node gets an
        /// infected colour even if it is also locked. Solved and skipped nodes pick one of two
        /// colours depending on whether the node is the controlling player's current node or marked
        /// stateLikeSelected; locked and normal nodes use a single colour each.
        /// </summary>
        public Color nodeTint
        {
            get
            {
                if (isSolved)
                {
                    if (isSelected() || this.stateLikeSelected)
                    {
                        return GlobalSettings.colorSchematicInfected;
                    }
                    else
                    {
                        return GlobalSettings.colorSchematicInfectedSelected;
                    }
                }
                else if (this.isLocked)
                {
                    return GlobalSettings.colorSchematicLocked;
                }
                else if (isSkipped)
                {
                    if (this.isSelected() || this.stateLikeSelected)
                    {
                        return GlobalSettings.colorSchematicSkippedSelected;
                    }
                    else
                    {
                        return GlobalSettings.colorSchematicSkipped;
                    }
                }
                else 
                {
                    return GlobalSettings.colorSchematicNormal;
                }
            }
        }

        /// <summary>
        /// Lets nodeTint use the selected colours for a node that is not the controlling player's
        /// current node.
        /// </summary>
        public bool stateLikeSelected {
            get {
                return _stateLikeSelected;
            }

            set {
                _stateLikeSelected = value;
            }
        }

        /// <summary>
        /// Flipped by the toggle event and reset to StateA when the transition finishes, so the
        /// next unlock begins on the locked visual.
        /// </summary>
        public TransitioningStateToggleEnum currentTransitioningStateToggle;

        bool _stateLikeSelected;

        /// <summary>
        /// Set true only when ConnectToBillboardNode has to create a fresh billboard record for
        /// this node; this class does not clear it.
        /// </summary>
        public bool IsNewStoredData;

        #endregion Public Variables

        #region Public Functions
        /// <summary>
        /// Compares by reference against the current node of the controlling player's avatar; the
        /// player number indexes AreaMapData.playerAvatars directly.
        /// </summary>
        public bool isSelected()
        {
            byte playerNumber = globalSettings.activePlayers.GetControllingPlayer();
            AreaMapData areaMapData = AreaMapData.GetInstance();
            return (areaMapData.playerAvatars[playerNumber].currentMapNode == this) ? true : false;
        }

        /// <summary>
        /// Constructors chain down to the twelve-parameter one. Omitted values become
        /// BackgroundItemEnum.None, -1 for the story, news and building indexes, barrier None,
        /// NoneOrIgnore and LeftOrTop, and MusicCategoryEnum.Unknown.
        /// </summary>
        public MapNode(Area nodeArea, 
                       Vector2 screenPosition,
                       int levelNum,
                       int goldenEnergy)
            : this(nodeArea, screenPosition, levelNum, goldenEnergy, QuabeTo.BackgroundItemEnum.None)
        {
        }

        public MapNode(Area nodeArea, 
                       Vector2 screenPosition,
                       int levelNum,
                       int goldenEnergy,
                       QuabeTo.BackgroundItemEnum backgroundItem)
            : this(nodeArea, screenPosition, levelNum, goldenEnergy, backgroundItem, -1, -1, -1, 
            BoardBarrierLayoutEnum.None,
            BoardBarrierStyleEnum.NoneOrIgnore,
            BoardBarrierSideBias.LeftOrTop)
        {
        }

        public MapNode(Area nodeArea,
                       Vector2 screenPosition,
                       int levelNum,
                       int goldenEnergy,
                       QuabeTo.BackgroundItemEnum backgroundItem,
                       BoardBarrierLayoutEnum BarrierLayout,
                       BoardBarrierStyleEnum BoardBarrierStyle,
                       BoardBarrierSideBias BoardBarrierSideBias)
            : this(nodeArea, screenPosition, levelNum, goldenEnergy, backgroundItem, -1, -1, -1, BarrierLayout, BoardBarrierStyle, BoardBarrierSideBias)
        {
        }

        /// <summary>
        /// Overload resolution separates this constructor from the backgroundItem overload by the
        /// type of the fifth argument: an int here is a storyIndex.
        /// </summary>
        public MapNode(Area nodeArea,
                       Vector2 screenPosition,
                       int levelNum,
                       int goldenEnergy,
                       int storyIndex)
            : this(nodeArea, screenPosition, levelNum, goldenEnergy, storyIndex, -1)
        {
        }

        public MapNode(Area nodeArea,
                       Vector2 screenPosition,
                       int levelNum,
                       int goldenEnergy,
                       int storyIndex,
                       int newsIndex)
            : this(nodeArea, screenPosition, levelNum, goldenEnergy, storyIndex, newsIndex, -1, 
            BoardBarrierLayoutEnum.None,
            BoardBarrierStyleEnum.NoneOrIgnore,
            BoardBarrierSideBias.LeftOrTop)
        {
        }

        public MapNode(Area nodeArea,
                       Vector2 screenPosition,
                       int levelNum,
                       int goldenEnergy,
                       int storyIndex,
                       int newsIndex,
                       int buildingIndex)
            : this(nodeArea, screenPosition, levelNum, goldenEnergy, storyIndex, newsIndex, buildingIndex, 
            BoardBarrierLayoutEnum.None,
            BoardBarrierStyleEnum.NoneOrIgnore,
            BoardBarrierSideBias.LeftOrTop)
        {
        }

        public MapNode(Area nodeArea,
                        Vector2 screenPosition,
                        int levelNum,
                        int goldenEnergy,
                        int storyIndex,
                        int newsIndex,
                        int buildingIndex,
                        BoardBarrierLayoutEnum BarrierLayout,
                        BoardBarrierStyleEnum BoardBarrierStyle,
                        BoardBarrierSideBias BoardBarrierSideBias)
            : this(nodeArea, screenPosition, levelNum, goldenEnergy, QuabeTo.BackgroundItemEnum.None,
            storyIndex, newsIndex, buildingIndex, BarrierLayout, BoardBarrierStyle, BoardBarrierSideBias)
        {
        }


        public MapNode(Area nodeArea, 
                       Vector2 screenPosition,
                       int levelNum,
                       int goldenEnergy,
                       QuabeTo.BackgroundItemEnum backgroundItem,
                       int storyIndex,
                       int newsIndex,
                       int buildingIndex,
                       BoardBarrierLayoutEnum BarrierLayout,
                       BoardBarrierStyleEnum BoardBarrierStyle,
                       BoardBarrierSideBias BoardBarrierSideBias)
            : this(nodeArea, screenPosition, levelNum, goldenEnergy, backgroundItem, storyIndex, newsIndex, buildingIndex, 
            BarrierLayout, BoardBarrierStyle, BoardBarrierSideBias, MusicCategoryEnum.Unknown)
        {
        }

        /// <summary>
        /// Order matters: the campaign's map for nodeArea is created if it is missing, and
        /// levelNumberToLoad is set before ConnectToBillboardNode, because that method looks up the
        /// record by nodeArea and levelNumberToLoad.
        /// </summary>
        public MapNode(Area nodeArea, 
                       Vector2 screenPosition,
                       int levelNum,
                       int goldenEnergy,
                       QuabeTo.BackgroundItemEnum backgroundItem,
                       int storyIndex,
                       int newsIndex,
                       int buildingIndex,
                       BoardBarrierLayoutEnum BarrierLayout,
                       BoardBarrierStyleEnum BoardBarrierStyle,
                       BoardBarrierSideBias BoardBarrierSideBias,
                       MusicCategoryEnum musicCategory)
            : base(null, Vector2.Zero, screenPosition, Color.Gray, -1, -1)
        {
            // screenPosition goes to the base constructor and is also stored in screenPositionC,
            // the position that connectionPoint and getNextNode use.
            screenPositionC = screenPosition;
            globalSettings = GlobalSettings.GetInstance();

            // current game data will have been loaded by this point
            if (DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Exists(nodeArea) == false)
            {
                DataManagement.CurrentGameData.AddMapToCampaign(
                    GlobalSettings.currentCampaignType,
                    nodeArea,
                    new BillboardMap(nodeArea));
            }

            this.levelNumberToLoad = levelNum;

            ConnectToBillboardNode(nodeArea);
       
            //kludge
            this.goldenEnergyOverride = goldenEnergy;
            this.nodeArea = nodeArea;
            this.storyIndex = storyIndex;
            this.newsIndex = newsIndex;
            this.buildingIndex = buildingIndex;

            // useful here, since we're already certain they exist now
            if (levelNum > 0 && levelNum < globalSettings.puzzleLevels.Count + 1)
            {
                // Levels are 1-based and the list is 0-based, so the check accepts 1 to
                // puzzleLevels.Count; with 10 levels, levelNum 10 writes index 9, while 0 or 11
                // skip the write.
                globalSettings.puzzleLevels[levelNum - 1].backgroundItem = backgroundItem;
            }

            // use XML values
            this.barrierLayout = BarrierLayout;
            this.barrierStyle = BoardBarrierStyle;
            this.barrierSideBias = BoardBarrierSideBias;

            this.musicCategory = musicCategory;

            this.isVisible = true;
        }

        /// <summary>
        /// While any transition state is set and an unlock transition is assigned, the transition
        /// is advanced each frame once it has started and is not done; otherwise, if it is ready,
        /// it is started with unlockTransitionStartOffsetSec as its third argument. The base update
        /// runs every frame either way.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            try
            {
                if (currentTransitioningState != StateTransitionTypeEnum.None)
                {
                    #region FromLockedToNormal
                    if (transitionFromLockedToNormal != null)
                    {
                        if (transitionFromLockedToNormal.hasStarted && !transitionFromLockedToNormal.isDone)
                        {
                            transitionFromLockedToNormal.Update(gameTime);
                        }
                        else if (transitionFromLockedToNormal.isReadyToStart)
                        {
                            transitionFromLockedToNormal.Start(1500, 250, unlockTransitionStartOffsetSec);
                        }
                    }
                    #endregion FromToLockedToNormal
                }
                base.Update(gameTime);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// When the unlock transition finishes, the toggle returns to StateA and the node leaves
        /// the transitioning state through the property setter, so currentStateNode goes back to
        /// choosing from the progress flags. The offset is zeroed so a later start in Update passes
        /// 0.
        /// </summary>
        void _transitionFromLockedToNormal_TransitionDoneEvent(object sender, EventArgs e)
        {
            try
            {
                currentTransitioningStateToggle = TransitioningStateToggleEnum.StateA;
                currentTransitioningState = StateTransitionTypeEnum.None;
                // clear flag, avoid silly flickering?
                unlockTransitionStartOffsetSec = 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Each toggle event flips between StateA and StateB, which currentStateNode maps to the
        /// locked and normal visuals.
        /// </summary>
        void _transitionFromLockedToNormal_ToggleTransitionEvent(object sender, EventArgs e)
        {
            try
            {
                if (currentTransitioningStateToggle == TransitioningStateToggleEnum.StateA)
                {
                    currentTransitioningStateToggle = TransitioningStateToggleEnum.StateB;
                }
                else
                {
                    currentTransitioningStateToggle = TransitioningStateToggleEnum.StateA;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// When the area has no record for levelNumberToLoad, this creates one and marks
        /// IsNewStoredData. The final lookup rebinds SDBillboardMapNode from the dictionary in both
        /// cases, so the node holds the entry stored under that area and level.
        /// </summary>
        public void ConnectToBillboardNode(Area nodeArea)
        {
            if (DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards[nodeArea].Exists(levelNumberToLoad) == false)
            {
                SDBillboardMapNode = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards.AddMapNode(nodeArea, new BillboardMapNode(levelNumberToLoad, false));
                // These writes land in the record AddMapNode just returned, because the properties
                // forward to SDBillboardMapNode.
                previousBest = 0;
                isSolved = false;
                isLocked = false;
                isSkipped = false;
                IsNewStoredData = true;
            }
            SDBillboardMapNode = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards[nodeArea][levelNumberToLoad];
        }

        /// <summary>
        /// Determines if the node connects to the World Map, or if it's the world map nodes.
        /// </summary>
        /// <returns></returns>
        public bool IsWorldMapNode()
        {
            // Same test as leadsToWorldMap: true when the node lies on the world map or its gate
            // leads there.
            return (this.nodeArea == Area.WorldMap || this.destinationArea == Area.WorldMap) ?
                true : false;
        }

        /// <summary>
        /// Determines if a node unlocks a zone, or more map nodes.
        /// </summary>
        /// <returns></returns>
        public bool UnlocksStuff()
        {
            // nodesToEnable is a public field that may have been set to null, so it is checked
            // before Count, as AddNodeToEnable also does.
            if ((nodesToEnable != null && nodesToEnable.Count > 0)
                || zoneToEnable != Zone.None)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Each avatar gets an offset from its index and the avatar count, e.g. three avatars get
        /// (0,3), (1,3) and (2,3). With several avatars all are marked shuffling; a lone avatar is
        /// marked only when it is not moving.
        /// </summary>
        public void ShuffleAvatars()
        {
            for (byte i = 0; i < listOfAvatars.Count; i++)
            {
                listOfAvatars[i].SetOffsetPosition(i, (byte)listOfAvatars.Count);
                if (listOfAvatars.Count > 1)
                {
                    listOfAvatars[i].shuffling = true;
                }
                else if (!listOfAvatars[i].isMoving())
                {
                    listOfAvatars[i].shuffling = true;
                }
            }
        }

        /// <summary>
        /// Links both nodes as each other's gate, each recording the other's area as its
        /// destination; a node in area X gated to one in area Y gets destination Y, and the other
        /// gets X.
        /// </summary>
        public void addGateNode(MapNode node)
        {
            this.gateNode = node;
            this.destinationArea = node.nodeArea;
            node.gateNode = this;
            node.destinationArea = this.nodeArea;
        }

        /// <summary>
        /// Open only when energyCost is exactly zero; any nonzero cost, negative included, makes it
        /// closed.
        /// </summary>
        public override bool isOpen()
        {
            return (this.energyCost == 0) ? true : false;
        }

        public bool leadsToWorldMap()
        {
            return (this.nodeArea == Area.WorldMap || this.destinationArea == Area.WorldMap);
        }

        /// <summary>
        /// Reports the destination only while a gate node is set; addAreaNode sets the gate without
        /// touching destinationArea, so the value may still be None.
        /// </summary>
        public Area GetGateNodeDestinationArea()
        {
            if (this.gateNode != null)
            {
                return this.destinationArea;
            }

            return Area.None;
        }

        /// <summary>
        /// Adds the link in both directions with no duplicate check, so calling this twice lists
        /// the node twice.
        /// </summary>
        public void addNextNode(MapNode nextNode)
        {
            this.downstreamNodes.Add(nextNode);
            nextNode.upstreamNodes.Add(this);
        }

        /// <summary>
        /// Recreates the list if it was set to null, so callers can add without checking.
        /// </summary>
        public void AddNodeToEnable(MapNode enabledNode)
        {
            if (this.nodesToEnable == null)
            {
                this.nodesToEnable = new List<MapNode>();
            }

            this.nodesToEnable.Add(enabledNode);
        }

        /// <summary>
        /// Sets only this side of the gate link and leaves destinationArea unchanged, unlike
        /// addGateNode.
        /// </summary>
        public void addAreaNode(MapNode areaNode)
        {
            this.gateNode = areaNode;
        }

        /// <summary>
        /// Determines which node is the next node based upon direction.
        /// </summary>
        /// <param name="addVec"></param>
        /// <returns></returns>
        public MapNode getNextNode(Vector2 addVec)
        {
            Vector2 nodeVec;
            Single nodeDot;
            // A candidate must beat both dotThreshold and the best so far. For a unit-length
            // addVec the dot is the cosine of the angle to the neighbour, so -0.125 admits
            // neighbours up to about 97 degrees away. With addVec (1,0), a neighbour straight
            // right scores 1 and beats one straight up scoring 0, and one straight left scores -1
            // and is never chosen.
            Single bestDot = -1;
            Single dotThreshold = -.125f;
            MapNode retNode = null;

            // find the downstream node that the avatar is most likely to have wanted to move to.
            foreach (MapNode node in this.downstreamNodes)
            {
                nodeVec = node.screenPositionC - this.screenPositionC;
                // Normalizing makes the score depend only on direction, not on how far away the
                // neighbour is.
                nodeVec.Normalize();
                nodeDot = Vector2.Dot(nodeVec, addVec);
                if (nodeDot > dotThreshold && nodeDot > bestDot)
                {
                    retNode = node;
                    bestDot = nodeDot;
                }
            }

            // find the upstreamNode that the avatar is most likely to have wanted to move to.
            // NOTE: these -can- override the next downstream check, naturally
            foreach (MapNode node in this.upstreamNodes)
            {
                // Upstream neighbours are scored the same way and replace a downstream choice only
                // with a strictly higher dot, so on a tie the downstream node is kept.
                nodeVec = node.screenPositionC - this.screenPositionC;
                nodeVec.Normalize();
                nodeDot = Vector2.Dot(nodeVec, addVec);
                if (nodeDot > dotThreshold && nodeDot > bestDot)
                {
                    retNode = node;
                    bestDot = nodeDot;
                }
            }

            // Null when no neighbour falls within the threshold, including when both lists are
            // empty.
            return retNode;
        }      

        /// <summary>
        /// Reads entries in pairs: indexes 0, 2 and 4 become stateNormal, stateInfected and
        /// stateLocked, and each following odd entry copies its texture and position into the
        /// selected fields of the state just set. Entries past index 5 are ignored; a three-entry
        /// list, for example, sets stateNormal with its selected variant and stateInfected without
        /// one.
        /// </summary>
        public void applyExtendedStateNodeList(List<INodeState> StateNodeList)
        {
            try
            {
                // 6 extended options this way
                if (StateNodeList != null && StateNodeList.Count > 0)
                {
                    int stateNodeCount = StateNodeList.Count;
                    for (int stateNodeIter = 0; stateNodeIter < stateNodeCount; stateNodeIter++)
                    {
                        switch (stateNodeIter)
                        {
                            case 0:
                                this.stateNormal = StateNodeList[stateNodeIter];
                                break;
                            case 1:
                                this.stateNormal.textureSelected = StateNodeList[stateNodeIter].texture;
                                this.stateNormal.posXSelected = StateNodeList[stateNodeIter].posX;
                                this.stateNormal.posYSelected = StateNodeList[stateNodeIter].posY;
                                break;
                            case 2:
                                this.stateInfected = StateNodeList[stateNodeIter];
                                break;
                            case 3:
                                this.stateInfected.textureSelected = StateNodeList[stateNodeIter].texture;
                                this.stateInfected.posXSelected = StateNodeList[stateNodeIter].posX;
                                this.stateInfected.posYSelected = StateNodeList[stateNodeIter].posY;
                                break;
                            case 4:
                                this.stateLocked = StateNodeList[stateNodeIter];
                                break;
                            case 5:
                                this.stateLocked.textureSelected = StateNodeList[stateNodeIter].texture;
                                this.stateLocked.posXSelected = StateNodeList[stateNodeIter].posX;
                                this.stateLocked.posYSelected = StateNodeList[stateNodeIter].posY;
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Maps indexes 0 to 3 onto normal, infected, locked and skipped; a shorter list leaves the
        /// later states as they were, extra entries are ignored, and a null or empty list changes
        /// nothing.
        /// </summary>
        public void applyStateNodeList(List<INodeState> StateNodeList)
        {
            try 
            {
               // 4 classic options this way
                if (StateNodeList != null && StateNodeList.Count > 0)
                {
                    int stateNodeCount = StateNodeList.Count;
                    for (int stateNodeIter = 0; stateNodeIter < stateNodeCount; stateNodeIter++)
                    {
                        switch (stateNodeIter)
                        {
                            case 0:
                                this.stateNormal = StateNodeList[stateNodeIter];
                                break;
                            case 1:
                                this.stateInfected = StateNodeList[stateNodeIter];
                                break;
                            case 2:
                                this.stateLocked = StateNodeList[stateNodeIter];
                                break;
                            case 3:
                                this.stateSkipped = StateNodeList[stateNodeIter];
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Picks the state with the same precedence as currentStateNode (locked, solved, skipped,
        /// normal) and loads its normal and selected textures only where they are still null, so
        /// repeated calls do not reload them; other states' textures are not touched.
        /// </summary>
        public void RefreshNodeStateTextures()
        {
            // lazy loading state patch...
            INodeState stateToTest;
            if (isLocked)
            {
                stateToTest = this.stateLocked;
                if (stateToTest.texture == null)
                {
                    stateToTest.texture = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture(stateToTest.texturePath);
                }
                if (stateToTest.textureSelected == null)
                {
                    stateToTest.textureSelected = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture(stateToTest.textureSelectedPath);
                }
            }
            else if (isSolved)
            {
                stateToTest = this.stateInfected;
                if (stateToTest.texture == null)
                {
                    stateToTest.texture = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture(stateToTest.texturePath);
                }
                if (stateToTest.textureSelected == null)
                {
                    stateToTest.textureSelected = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture(stateToTest.textureSelectedPath);
                }
            }
            else if (isSkipped)
            {
                stateToTest = this.stateSkipped;
                if (stateToTest.texture == null)
                {
                    stateToTest.texture = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture(stateToTest.texturePath);
                }
                if (stateToTest.textureSelected == null)
                {
                    stateToTest.textureSelected = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture(stateToTest.textureSelectedPath);
                }
            }
            else
            {
                stateToTest = this.stateNormal;
                if (stateToTest.texture == null)
                {
                    stateToTest.texture = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture(stateToTest.texturePath);
                }
                if (stateToTest.textureSelected == null)
                {
                    stateToTest.textureSelected = CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture(stateToTest.textureSelectedPath);
                }
            }
        }

        /// <summary>
        /// Releases cached textures of states the node is not showing. Here solved takes precedence
        /// over locked and skipped, and normal counts as current only when none of the three flags
        /// is set.
        /// </summary>
        public void CullStateTextures()
        {
            bool
                doInfected = isSolved,
                doLocked = !doInfected && isLocked,
                doSkipped = !doInfected && isSkipped,
                doNormal = !doInfected && !doLocked && !doSkipped,
                canCullInf = true,
                canCullLock = true,
                canCullSkip = true,
                canCullBase = true;
            
            // The other campaign is the opposite of the current one; its record for the matching
            // level can keep textures that the other campaign's node still uses.
            CampaignTypeEnum otherCampaign = GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayer
                ? CampaignTypeEnum.MultiPlayer
                : CampaignTypeEnum.SinglePlayer;
            bool hasOtherCampaignData = DataManagement.CurrentGameData.StoryDataDict.ContainsKey(otherCampaign);
            if (hasOtherCampaignData
                && DataManagement.CurrentGameData.StoryDataDict[otherCampaign].Billboards.MapDict != null
                && DataManagement.CurrentGameData.StoryDataDict[otherCampaign].Billboards.MapDict.ContainsKey(nodeArea))
            {
                // Maps this node's level number to the corresponding level in the other campaign
                // before looking up its record.
                int otherLevel = AreaMapData.AreaLevels.GetOtherCampaignLevelNum(nodeArea, GlobalSettings.currentCampaignType, otherCampaign, levelNumberToLoad);
                if (otherLevel >= 0
                    && DataManagement.CurrentGameData.StoryDataDict[otherCampaign].Billboards.MapDict[nodeArea].MapNodes.ContainsKey(otherLevel))
                {
                    // A state stays releasable only if it is not current here and its texture is
                    // loaded; the checks below then keep any state the other campaign's node is
                    // in.
                    canCullInf = !doInfected && stateInfected.texture != null;
                    canCullLock = !doLocked && stateLocked.texture != null;
                    canCullSkip = !doSkipped && stateSkipped.texture != null;
                    canCullBase = !doNormal && stateNormal.texture != null;
                    IBillboardMapNode compareNode =
                        DataManagement.CurrentGameData.StoryDataDict[otherCampaign].Billboards.MapDict[nodeArea].MapNodes[otherLevel];
                    // Example: a skipped node here whose other-campaign node is locked, with all
                    // textures loaded, keeps its skipped and locked textures and releases the
                    // infected ones.
                    if (canCullInf && compareNode.isSolved)
                    {
                        canCullInf = false;
                    }
                    if (canCullLock && compareNode.isLocked)
                    {
                        canCullLock = false;
                    }
                    if (canCullSkip && compareNode.isSkipped)
                    {
                        canCullSkip = false;
                    }
                    if (canCullBase && (compareNode.isLocked || compareNode.isSolved || compareNode.isSkipped))
                    {
                        canCullBase = false;
                    }
                }
            }
            else
            {
                // Without other-campaign data for this area, a state is released whenever it is
                // not current and its texture has been loaded.
                if (doInfected || stateInfected.texture == null)
                {
                    canCullInf = false;
                }
                if (doLocked || stateLocked.texture == null)
                {
                    canCullLock = false;
                }
                if (doSkipped || stateSkipped.texture == null)
                {
                    canCullSkip = false;
                }
                if (doNormal || stateNormal.texture == null)
                {
                    canCullBase = false;
                }
            }
                
            // Releasing a state forgets both its normal and selected texture paths in the
            // background asset loader.
            if (canCullInf)
            {
                CommonFileRoutines.BackgroundAssetLoader.ForgetTexture(stateInfected.texturePath);
                CommonFileRoutines.BackgroundAssetLoader.ForgetTexture(stateInfected.textureSelectedPath);
            }
            if (canCullLock)
            {
                CommonFileRoutines.BackgroundAssetLoader.ForgetTexture(stateLocked.texturePath);
                CommonFileRoutines.BackgroundAssetLoader.ForgetTexture(stateLocked.textureSelectedPath);
            }
            if (canCullSkip)
            {
                CommonFileRoutines.BackgroundAssetLoader.ForgetTexture(stateSkipped.texturePath);
                CommonFileRoutines.BackgroundAssetLoader.ForgetTexture(stateSkipped.textureSelectedPath);
            }
            if (canCullBase)
            {
                CommonFileRoutines.BackgroundAssetLoader.ForgetTexture(stateNormal.texturePath);
                CommonFileRoutines.BackgroundAssetLoader.ForgetTexture(stateNormal.textureSelectedPath);
            }
        }

        #endregion Public Functions
    }
}

/*
 * Declares the game's shared enums for music and sound tracks, screen and campaign kinds, story
 * and description flow, emotions, host and release kinds, screen states and save slots, plus the
 * EnterPost delegate and two small interfaces. Several enums give one value two or more names;
 * Enum.Parse accepts each name, but ToString may return any of them.
 */
using System;
using Microsoft.Xna.Framework;

namespace CircuitGame
{
    /// <summary>
    /// None is 0, so an unset track field holds None; none at the end is the same value.
    /// </summary>
    public enum BGMtracks
    {
        None,
        WorldMap,
        WorldMap2,
        BGMstage_puzzle1,
        BGMstage_puzzle2,
        BGMstage_dexterity1,
        BGMstage_dexterity2,
        BGMstage4,
        BGMstage5,
        Victory,
        GameOver,
        BGMBadvoca,
        BGM130LittleViruses,
        BGMMindGames,
        BGMCredits,
        none = None
    }

    /// <summary>
    /// The values number in order from None (0), so inserting a name shifts every value after it.
    /// </summary>
    public enum SFXtracks
    {
        None,
        MenuSelect,
        MenuMove,
        MenuCancel,
        RotateTile,
        RotateTileSwipe2,
        RotateTileSwipe3,
        RotateTileSwipe4,
        RotateTileSwipe5,
        RotateTileSwipe6,
        DropSticky1,
        DropSticky2,
        StuckOnSticky,
        PlayerConfirm,
        PlayerDeath,
        PlayerRespawn,
        PlayerGetEnergy,
        PlayerCrash,
        PlayerBounce,
        PlayerMovementMachinery,
        PlayerPanelUp,
        PlayerPanelDown,
        PlayersScreenSelect,
        PlayersScreenCancel,
        REPEATINGpulse,
        EnergyDanger,
        Capture,
        CrowdCheer,
        EnergizeTerrority,
        EnergyLow,
        TomLaugh,
        TomExplode,
        EnergyStolenOoh2,
        EnergyStolenOoh6,
        DronesCollidedSnarky4,
        PostPlayerCrash,
        JustDied1,
        JustDied2,
        JustDied3,
        TerritoryTaken1,
        TerritoryTaken2,
        TerritoryTaken3,
        KeyTypeSound1Char,
        KeyTypeSound2Char,
        KeyTypeSound4Char,
        RespawnGrumble1,
        RespawnGrumble2,
        RespawnGrumble3,
        EnergyWrap,
        BarrierPullback,
        PathAdvance1,
        PathAdvance2,
        PathAdvance3,
        PathAdvance4,
        AntidoteAdvance1,
        AntidoteAdvance2,
        AntidoteAdvance3,
        AntidoteAdvance4,
        DroneExplode1,
        DroneExplode2,
        DroneCrash,
        SpiderRespawn,
        DroneRespawn,
        DroneRespawn1Sec,
        DroneRespawn1pt5Sec,
        DroneStuckBeats,
        DroneStuckTones,
        EnergyAbsorb,
        EnergySteal,
        GlitchBombExplode,
        GlitchDrop,
        GlitchDrop2,
        GlitchTriggered,
        GlitchTriggered2,
        LevelFail,
        LevelStart1,
        LevelStart2,
        LevelStart3,
        TerritoryCountdown,
        TerritoryComplete,
        NeonSign,
        ScanLinesFastA,
        ScanLinesFastB,
        RedTileActivated,
        SchematicGlitch,
        SchematicGlitch2,
        TomChatter1,
        TomChatter2,
        TomChatter3,
        VirusSpread
    }

    public enum MusicCategoryEnum
    {
        Unknown, Dexterity, Puzzle, Territory
    }

    public enum BackgroundScreenTypeEnum
    {
        /// <summary>
        /// Static is another name for Simple, value 0.
        /// </summary>
        Simple, EmbededPictureViewer, Static = Simple
    }

    public enum CampaignTypeEnum
    {
        SinglePlayerCampaign, MultiPlayerCampaign, Arcade, TimJohnDLC,
        /// <summary>
        /// SinglePlayer, MultiPlayer and MultyPlayer are aliases of the values 0 and 1; they add no
        /// new campaign kinds.
        /// </summary>
        SinglePlayer = SinglePlayerCampaign, MultiPlayer = MultiPlayerCampaign, MultyPlayer = MultiPlayerCampaign
    }

    public enum DescriptionCase
    {
        None, Opening, LevelIn, LevelOut
    }

    public enum DescriptionPostScreen
    {
        Level, DescriptionScreen, WorldMap, Tutorial
    }

    public enum DescriptionSpecialCase
    {
        None,
        OpeningNarrator,
        OpeningBadGuy,
        DescriptionB,
        OpeningBillboard,
        Billboard
    }

    public enum EmotionEnum
    {
        /// <summary>
        /// None is last (5), so the default value 0 is Neutral, not None.
        /// </summary>
        Neutral, Thrilled, Happy, Angry, Scared, None
    }

    public enum EyeMovementTypeEnum
    {
        None, SideToSide, LookAtAxisAlined, LookAtTrack
    }

    /// <summary>
    /// None is 0, meaning no hosting service. PC is the same value: the standalone PC game, which
    /// saves to the local storage container (DataManagement.Save).
    /// </summary>
    public enum GameHostTypeEnum
    {
        None, Steam, Onlive, PC = None
    }

    public enum ReleaseTypeEnum
    {
        NotARelease, Demo, Beta, Full
    }

    /// <summary>
    /// GameScreen starts a screen at TransitionOn (0), and its Update moves it among TransitionOn,
    /// Active, TransitionOff and Hidden; IsScreenActive is true only in the first two, and
    /// PostEvent is not set there.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
        /// <summary>
        /// Update keeps fading a screen in CountDown on but leaves the state alone unless the
        /// screen exits or is covered, so IsScreenActive stays false until the screen changes it.
        /// </summary>
        CountDown,
        PostEvent
    }

    public enum SlotStatusEnum
    {
        /// <summary>
        /// Empty is 0, so a new slot value reads as Empty.
        /// </summary>
        Empty, Used
    }

    public enum StorySequencePost
    {
        Level,
        WorldMap,
        WorldMapAfterClose,
        Tutorial,
        Video,
        MainMenu,
        TerritoryTutorial
    }

    public enum TutorialImages
    {
        None, SpiderCollision, EnergySpiderCollision
    }

    public enum characters
    {
        tom, megacorp, tip, tutorial, DrX
    }

    public delegate void EnterPost(object sender, EventArgs eventArgs);

    public interface IGraphComponent
    {
        bool fadingColor { get; set; }
        Color color { get; set; }
    }

    /// <summary>
    /// IDrawable and IUpdateable are the XNA component interfaces, so an implementation also
    /// carries draw and update order and the visible and enabled flags; ShowMessage takes any
    /// number of values after the message.
    /// </summary>
    internal interface IMessageDisplay : IDrawable, IUpdateable
    {
        void ShowMessage(string message, params object[] parameters);
    }
}

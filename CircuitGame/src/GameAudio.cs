/*
 * Plays the game's music and sound effects through a static class built on the XNA AudioEngine,
 * its wave banks and sound banks, and a few content-loaded SoundEffectInstances. Callers first
 * pass in a ContentManager through LCG and then call Initialize. Initialize fills the
 * enum-to-cue-name maps once and builds the engine and banks; if that setup throws, AudioEnabled
 * goes false and later calls do nothing. Music goes through PlayBGM and its random and world-map
 * variants, which keep their active cues in fields so they can be stopped or checked later.
 * Effects go through PlaySFX, PlayStatefulSFX and PlaySFXCue, and the pause, resume and stop
 * methods walk the caches those fill. Chained sequences keep their pending list in shared fields
 * that Update must advance every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace CircuitGame
{
    public static class GameAudio
    {
        /// <summary>
        /// Gates nearly every method below. Initialize clears it when creating the engine or a bank
        /// throws, and from then on play, stop, pause and query calls return early or report false.
        /// IsInitialized also depends on it.
        /// </summary>
        public static bool AudioEnabled = true;

        /// <summary>
        /// Every bank is built on this engine. It stays null until Initialize succeeds, and
        /// IsInitialized tests for that.
        /// </summary>
        public static AudioEngine engine;

        // We have two wave banks to allow fast seeking similar to streaming 
        // the music from disk, this is useful for hit sounds etc.
        private static WaveBank BGMwaves;
        /// <summary>
        /// Looked up by the cue names in BGMassignments. PlayBGM, PlayRandomBGM and PlayWorldMapBGM
        /// all take their cues from it.
        /// </summary>
        private static SoundBank BGM; // holds all global music cues

        /// <summary>
        /// Holds the wave data for SFX's cues. After creation it is referenced only when Shutdown
        /// disposes it.
        /// </summary>
        private static WaveBank SFXwaves; 
        /// <summary>
        /// Source of the cue for every effect named in SFXassignments, whether it is fired through
        /// PlayCue or fetched with GetCue for caching.
        /// </summary>
        private static SoundBank SFX; // holds all global sfx cues

        /// <summary>
        /// Null until LCG stores the game's ContentManager. Initialize reads it through
        /// LoadSoundEffectInstance, so LCG has to run first.
        /// </summary>
        private static ContentManager GAContent = null;

        // Content folder relative path
        private static string MediaPath = "Content\\";

        // Cues are instances of playing sound, we will use one for the background/overworld music
        private static Cue overworldBGM = null;
        /// <summary>
        /// Cue last started by PlayBGM. StopCurrentBGM and IsBGMPlaying act only on this reference,
        /// and a second Initialize call stops it at once.
        /// </summary>
        private static Cue currentlevelBGM = null;

        /// <summary>
        /// Pulse cue for Territory mode. StartPulse replaces it on each call, and within this class
        /// it is otherwise used only by PausePulse, StopPulse and Initialize.
        /// </summary>
        public static Cue currentlevelPulseSFX = null;

        // Stores the assignments of tracks found in the SoundBank for the BGM
        private static Dictionary<BGMtracks, string> BGMassignments = new Dictionary<BGMtracks, string>();
        // Stores the assignments of tracks found in the SoundBank for the BGM
        private static Dictionary<SFXtracks, string> SFXassignments = new Dictionary<SFXtracks, string>();

        // Used to save memory space when there are open instances of the same sound that is playing too much
        private static Dictionary<SFXtracks, SoundEffectInstance> SEffectAssignments = new Dictionary<SFXtracks, SoundEffectInstance>();

        // Save sound CuePlayer references, can be played multiple times with intentness at the risk of using lots of memory
        private static Dictionary<SFXtracks, Cue> CueCache = new Dictionary<SFXtracks, Cue>();

        // Save sound CuePlayer references, can be played multiple times with intantness, and variance. But uses lots of memory
        private static Dictionary<SFXtracks, Dictionary<string, Cue>> MultiCueCache = new Dictionary<SFXtracks, Dictionary<string, Cue>>();

        // Used to initialize sounds only once, and make sure that initialization happens before it's used
        private static bool soundsAssigned = false;

        // Used to indicate that one sound is playing chained sounds
        private static bool playingChainedSFX = false;

        // List that tracks the playing order of the sound track list
        private static bool enableChainedSoundsSpacing = false;
        /// <summary>
        /// Phase flag for spaced chains. While it is true, Update adds elapsed time, and the next
        /// PlayNextChainedSFXTrack call only flips it back instead of playing.
        /// </summary>
        private static bool delayingNextChainedSound = false;
        /// <summary>
        /// Seconds added up by Update while a spaced chain waits. It is reset to zero only when
        /// PlayChainedSFXs starts a chain with a delay.
        /// </summary>
        private static double chainedSoundSpacingTimer = 0;
        /// <summary>
        /// Gap in seconds taken from PlayChainedSFXs. Update compares the timer against it.
        /// </summary>
        private static double chainedSoundSpacingDelay = 0;
        /// <summary>
        /// Pending tracks of the current chain; this is the caller's own list, consumed from the
        /// front. It is null when no chain is running and again once the last track has been taken.
        /// While it is non-null, PlayChainedSFXs will not start another multi-track chain.
        /// </summary>
        private static List<SFXtracks> SFXUnplayedTracks = null;
        /// <summary>
        /// When set, each chained track plays through PlaySFXCue under currentUnplayedTracksKey
        /// instead of PlaySFX, so Update can watch it with IsKeyedSFXCuePlaying.
        /// </summary>
        private static bool unplayedTracksUsePlaySFXCue = false;
        private static string currentUnplayedTracksKey = String.Empty;
        /// <summary>
        /// Track the chain started most recently. Update polls it to decide when the next one may
        /// start.
        /// </summary>
        private static SFXtracks currentlyPlayingTrack = SFXtracks.None;

        //
        // Hash dictionary to keep tabs on playing duplicate sounds for some time
        // so as to prevent clipping of a sound by a sudden start of the same sound 
        // that was started just before it finished playing.
        //
        private static Dictionary<SFXtracks, DateTime> PlayHistoryDict = new Dictionary<SFXtracks, DateTime>();

        /// <summary>
        /// Stores the content manager used to load the SoundEffect assets. Call it before
        /// Initialize, otherwise LoadSoundEffectInstance dereferences a null GAContent.
        /// </summary>
        public static void LCG(ContentManager content)
        {
            GAContent = content;
        }

        // Used for ducking music while the main menu is up
        public static bool volumeDimmed = false;
        
        /// <summary>
        /// Factor applied by dimVolume. With a saved music volume of 0.9, the category drops to 0.9
        /// × 0.33 = 0.297.
        /// </summary>
        static float dimVolumeMult = 0.33f;

        //
        // Initialize all audio contents!
        //
        public static bool Initialize()
        {
            //
            // Initialize all audio assignments to suit these needs
            //
            if (!soundsAssigned)
            {
                // Map available BGMtracks to assigned tracks in file
                BGMassignments.Add(BGMtracks.WorldMap, "NortonQuarantinePCM");
                // Each enum value maps to a cue name in BGMbank. Dictionary.Add throws on a
                // repeated key, which is why this block sits behind soundsAssigned and runs only
                // once, however often Initialize is called.
                BGMassignments.Add(BGMtracks.WorldMap2, "NortonQuarantine2");
                
                // PlayBGM looks names up with the indexer, so playing a track missing from this
                // map raises KeyNotFoundException.
                BGMassignments.Add(BGMtracks.BGMstage_puzzle1, "musicnumbertwoPCM");
                BGMassignments.Add(BGMtracks.BGMstage_puzzle2, "InfiltratePCM");

                BGMassignments.Add(BGMtracks.BGMstage_dexterity1, "FacepalmPCM");
                BGMassignments.Add(BGMtracks.BGMstage_dexterity2, "GhostmachinePCM");

                BGMassignments.Add(BGMtracks.Victory, "coldgroovePCM");
                
                BGMassignments.Add(BGMtracks.BGMBadvoca, "Badvoca");
                BGMassignments.Add(BGMtracks.BGM130LittleViruses, "130_little_viruses");
                BGMassignments.Add(BGMtracks.BGMMindGames, "playing_mind_games");

                BGMassignments.Add( BGMtracks.BGMCredits, "galaxy_collides_v4" );

                
                //
                // Map available SFXtracks to assigned tracks in file
                //
                SFXassignments.Add(SFXtracks.MenuSelect, "reward2PCM");
                // Effect cue names must exist in SFXbank. Several enum values share one cue:
                // MenuSelect and PlayerGetEnergy both play reward2PCM, and PlayerDeath, DroneCrash
                // and GlitchBombExplode all play collision1PCM.
                SFXassignments.Add(SFXtracks.MenuMove, "movingalong1PCM");
                SFXassignments.Add(SFXtracks.MenuCancel, "sticky2PCM");

                SFXassignments.Add(SFXtracks.PlayersScreenSelect, "reward3PCM");
                SFXassignments.Add(SFXtracks.PlayersScreenCancel, "reward3PCM");
                
                SFXassignments.Add(SFXtracks.RotateTile, "rotatingtile1PCM");
                SFXassignments.Add(SFXtracks.RotateTileSwipe2, "swipe2");
                SFXassignments.Add(SFXtracks.RotateTileSwipe3, "swipe3");
                SFXassignments.Add(SFXtracks.RotateTileSwipe4, "swipe_hi_2");
                SFXassignments.Add(SFXtracks.RotateTileSwipe5, "swipe_low_2");
                SFXassignments.Add(SFXtracks.RotateTileSwipe6, "swipe_med_2");
                
                SFXassignments.Add(SFXtracks.StuckOnSticky, "sticky1PCM");

                SFXassignments.Add(SFXtracks.PlayerConfirm, "menu_confirm");

                SFXassignments.Add(SFXtracks.PlayerDeath, "collision1PCM");
                SFXassignments.Add(SFXtracks.PlayerRespawn, "reviving1PCM");
                SFXassignments.Add(SFXtracks.PlayerGetEnergy, "reward2PCM");

                SFXassignments.Add(SFXtracks.PlayerBounce, "tom_drone_bounce");

                SFXassignments.Add(SFXtracks.PlayerPanelUp, "swipe2");
                SFXassignments.Add(SFXtracks.PlayerPanelDown, "sticky2PCM");

                SFXassignments.Add(SFXtracks.EnergyDanger, "ticktockPCM");

                SFXassignments.Add(SFXtracks.Capture, "capture");
                SFXassignments.Add(SFXtracks.EnergizeTerrority, "energy_territory");

                SFXassignments.Add(SFXtracks.EnergyLow, "energy_running_low");

                SFXassignments.Add(SFXtracks.REPEATINGpulse, "energyflowing2PCM");

                SFXassignments.Add(SFXtracks.DronesCollidedSnarky4, "happy_drone_collide_snarky4");


                SFXassignments.Add( SFXtracks.KeyTypeSound1Char, "KeyTypeSound1Char" );
                SFXassignments.Add( SFXtracks.KeyTypeSound2Char, "KeyTypeSound2Char" );
                SFXassignments.Add( SFXtracks.KeyTypeSound4Char, "KeyTypeSound3Char" );


                SFXassignments.Add(SFXtracks.EnergyWrap, "warp_energy_sound");
                SFXassignments.Add(SFXtracks.BarrierPullback, "barrier_pullback");

                SFXassignments.Add(SFXtracks.RespawnGrumble2, "grumble01");
                SFXassignments.Add(SFXtracks.RespawnGrumble3, "grumble18");

                SFXassignments.Add(SFXtracks.DropSticky1, "sticky2PCM");
                SFXassignments.Add(SFXtracks.DropSticky2, "mine_drop3");

                SFXassignments.Add(SFXtracks.PlayerMovementMachinery, "movement");

                SFXassignments.Add(SFXtracks.PathAdvance1, "path_advance1");
                SFXassignments.Add(SFXtracks.PathAdvance2, "path_advance2");
                SFXassignments.Add(SFXtracks.PathAdvance3, "path_advance3");
                SFXassignments.Add(SFXtracks.PathAdvance4, "path_advance4");

                SFXassignments.Add(SFXtracks.AntidoteAdvance1, "red_advance_1");
                SFXassignments.Add(SFXtracks.AntidoteAdvance2, "red_advance_2");
                SFXassignments.Add(SFXtracks.AntidoteAdvance3, "red_advance_3");
                SFXassignments.Add(SFXtracks.AntidoteAdvance4, "red_advance_4");

                SFXassignments.Add(SFXtracks.DroneCrash, "collision1PCM");

                SFXassignments.Add(SFXtracks.DroneExplode1, "drone_explode_redux_6");
                SFXassignments.Add(SFXtracks.DroneExplode2, "drone_explode_redux_7");

                // These cue names contain spaces and must match the sound bank's names exactly,
                // because GetCue and PlayCue look cues up by string.
                SFXassignments.Add(SFXtracks.DroneRespawn, "Drone respawnification D3");
                SFXassignments.Add( SFXtracks.DroneRespawn1Sec, "Drone respawn D3 1sec" );
                SFXassignments.Add( SFXtracks.DroneRespawn1pt5Sec, "Drone respawn D3 1pt5sec" );

                SFXassignments.Add(SFXtracks.DroneStuckBeats, "dronestuck_beats3");
                SFXassignments.Add(SFXtracks.DroneStuckTones, "dronestuck_tones3");


                SFXassignments.Add(SFXtracks.EnergyAbsorb, "energy_absorb");
                SFXassignments.Add(SFXtracks.EnergySteal, "energy_steal");

                SFXassignments.Add(SFXtracks.GlitchBombExplode, "collision1PCM");
                SFXassignments.Add(SFXtracks.GlitchDrop, "glitch_drop2");
                SFXassignments.Add(SFXtracks.GlitchDrop2, "mine_drop_straight");
                SFXassignments.Add(SFXtracks.GlitchTriggered, "glitch_triggered");
                SFXassignments.Add(SFXtracks.GlitchTriggered2, "mine_activate_up");

                SFXassignments.Add(SFXtracks.LevelFail, "level_fail2");

                SFXassignments.Add(SFXtracks.LevelStart1, "phasein_1");
                SFXassignments.Add(SFXtracks.LevelStart2, "level_selected_3");
                SFXassignments.Add(SFXtracks.LevelStart3, "level_selected_4");

                SFXassignments.Add(SFXtracks.TerritoryCountdown, "territory_countdown");
                SFXassignments.Add(SFXtracks.TerritoryComplete, "territory_complete");

                SFXassignments.Add(SFXtracks.NeonSign, "neon_sign");

                SFXassignments.Add(SFXtracks.ScanLinesFastA, "scanlines_fast_A2");
                SFXassignments.Add(SFXtracks.ScanLinesFastB, "scanlines_fastB2");

                SFXassignments.Add(SFXtracks.TomExplode, "tom_explode_redux_1");

                SFXassignments.Add(SFXtracks.RedTileActivated, "red_tile_activate_2");


                SFXassignments.Add( SFXtracks.SchematicGlitch, "phasein_5" );
                SFXassignments.Add( SFXtracks.SchematicGlitch2, "phasein_4" );


                SFXassignments.Add( SFXtracks.TomChatter1, "TomChatter1" );
                SFXassignments.Add( SFXtracks.TomChatter2, "TomChatter2" );
                SFXassignments.Add( SFXtracks.TomChatter3, "TomChatter3" );

                SFXassignments.Add( SFXtracks.VirusSpread, "virusspread_shift" );

                //
                // Map all SoundEffectInstance to load
                //
                SEffectAssignments.Add(SFXtracks.TomLaugh, LoadSoundEffectInstance("Audio/sounds/laugh6", 0.4f));
                // These tracks bypass the sound banks. Each one loads a SoundEffect through
                // GAContent and keeps a single instance at a fixed volume, so a track cannot
                // overlap itself. PlaySFX, IsSFXPlaying and the pause, resume and stop methods
                // check this map before the cue caches. A failed load escapes Initialize before
                // soundsAssigned is set.
                SEffectAssignments.Add(SFXtracks.EnergyStolenOoh2, LoadSoundEffectInstance("Audio/sounds/happy_energystolen_ooh2", 0.4f));
                SEffectAssignments.Add(SFXtracks.EnergyStolenOoh6, LoadSoundEffectInstance("Audio/sounds/happy_energystolen_ooh6", 0.3f));
                SEffectAssignments.Add(SFXtracks.PostPlayerCrash, LoadSoundEffectInstance("Audio/sounds/angry_players_collided_stuck2", 0.4f));
                SEffectAssignments.Add(SFXtracks.JustDied1, LoadSoundEffectInstance("Audio/sounds/angry_died_annoyed", 0.3f));
                SEffectAssignments.Add(SFXtracks.JustDied2, LoadSoundEffectInstance("Audio/sounds/angry_died_puzzle2", 0.2f));
                SEffectAssignments.Add(SFXtracks.JustDied3, LoadSoundEffectInstance("Audio/sounds/angry_justdied", 0.3f));
                SEffectAssignments.Add(SFXtracks.RespawnGrumble1, LoadSoundEffectInstance("Audio/sounds/angry_died_grumble", 0.3f));
                SEffectAssignments.Add(SFXtracks.TerritoryTaken1, LoadSoundEffectInstance("Audio/sounds/happy_territory_taken1", 0.4f));
                SEffectAssignments.Add(SFXtracks.TerritoryTaken2, LoadSoundEffectInstance("Audio/sounds/happy_territory_taken2", 0.4f));
                SEffectAssignments.Add(SFXtracks.TerritoryTaken3, LoadSoundEffectInstance("Audio/sounds/happy_territory_taken3", 0.4f));
                // An instance's volume here is scaled by SoundEffect.MasterVolume, which
                // Initialize sets to half the sound-volume option.
                SEffectAssignments.Add(SFXtracks.PlayerCrash, LoadSoundEffectInstance("Audio/sounds/bonk", 0.4f));
                
                SEffectAssignments.Add(SFXtracks.CrowdCheer, LoadSoundEffectInstance("Audio/sounds/crowd_cheer_territory", 0.4f));


                // Candidate lists for PlayRandomBGM. A track may sit in several categories, as
                // BGMBadvoca does in all three, and every entry in one list is equally likely.
                MusicCategoryDict.Add(MusicCategoryEnum.Dexterity, new List<BGMtracks>());
                MusicCategoryDict.Add(MusicCategoryEnum.Puzzle, new List<BGMtracks>());
                MusicCategoryDict.Add(MusicCategoryEnum.Territory, new List<BGMtracks>());
                MusicCategoryDict[MusicCategoryEnum.Puzzle].Add( BGMtracks.BGMstage_puzzle1 );
                MusicCategoryDict[MusicCategoryEnum.Puzzle].Add( BGMtracks.BGMMindGames );
                MusicCategoryDict[MusicCategoryEnum.Puzzle].Add( BGMtracks.BGMstage_puzzle2 );
                MusicCategoryDict[MusicCategoryEnum.Puzzle].Add( BGMtracks.BGMBadvoca );
                MusicCategoryDict[MusicCategoryEnum.Dexterity].Add( BGMtracks.BGMBadvoca );
                MusicCategoryDict[MusicCategoryEnum.Dexterity].Add( BGMtracks.BGM130LittleViruses );
                MusicCategoryDict[MusicCategoryEnum.Dexterity].Add( BGMtracks.BGMstage_dexterity1 );
                MusicCategoryDict[MusicCategoryEnum.Dexterity].Add( BGMtracks.BGMstage_dexterity2 );
                // Territory gets five entries, so rnd.Next(0, 5) gives each a one-in-five chance,
                // against one in four in the other two lists.
                MusicCategoryDict[MusicCategoryEnum.Territory].Add( BGMtracks.BGMBadvoca );
                MusicCategoryDict[MusicCategoryEnum.Territory].Add( BGMtracks.BGM130LittleViruses );
                MusicCategoryDict[MusicCategoryEnum.Territory].Add( BGMtracks.BGMstage_dexterity1 );
                MusicCategoryDict[MusicCategoryEnum.Territory].Add( BGMtracks.BGMstage_dexterity2 );
                MusicCategoryDict[MusicCategoryEnum.Territory].Add( BGMtracks.BGMMindGames );

                // Set only after every map is filled, so a later Initialize call goes straight to
                // the engine check.
                soundsAssigned = true;
            }

            // Reset the audio engine if already initialized
            if (IsInitialized())
            {
                // When the engine is already up, a second call only silences the three field-held
                // cues at once. Banks, categories and volumes stay as they are, and true is
                // returned.
                if (currentlevelBGM != null)
                    currentlevelBGM.Stop(AudioStopOptions.Immediate);

                if (overworldBGM != null)
                    overworldBGM.Stop(AudioStopOptions.Immediate);

                if (currentlevelPulseSFX != null)
                    currentlevelPulseSFX.Stop(AudioStopOptions.Immediate);
            }
            // Set up and initialize audio components before use
            else
            {
                // Any exception from creating the engine or banks, or from reading the categories
                // and saved volumes, lands in the catch below.
                try
                {
                    // The engine comes first because every bank constructor takes it. Each path is
                    // MediaPath plus the Audio folder.
                    engine = new AudioEngine( MediaPath + "Audio\\circuitmusic.xgs" );

                    // Each wave bank is created just before the sound bank whose cues draw on it.
                    BGMwaves = new WaveBank( engine, MediaPath + "Audio\\BGMwaves.xwb" );
                    BGM = new SoundBank(engine, MediaPath + "Audio\\BGMbank.xsb"); // Music bank

                    SFXwaves = new WaveBank( engine, MediaPath + "Audio\\SFXwaves.xwb" );
                    SFX = new SoundBank(engine, MediaPath + "Audio\\SFXbank.xsb"); // SoundFX bank

                    //
                    // Set music volume and PC controls
                    //
                    AudioCategory music = engine.GetCategory("Music");
                    // GetCategory looks categories up by name, so "Music" and "Sounds" must match
                    // categories defined in the engine's settings file.
                    music.SetVolume(DataManagement.GetGameOptionFloat("musicVolume", GlobalSettings.defaultMusicVolume));

                    AudioCategory soundFX = engine.GetCategory("Sounds");
                    soundFX.SetVolume(DataManagement.GetGameOptionFloat("soundVolume", GlobalSettings.defaultSoundVolume));
                    // Content-loaded effects belong to no engine category, so the saved sound
                    // volume also reaches them through SoundEffect.MasterVolume, halved: a setting
                    // of 0.8 gives a master volume of 0.4.
                    AdjustAllMP3Volume(DataManagement.GetGameOptionFloat("soundVolume", GlobalSettings.defaultSoundVolume));
                }
                catch (Exception)
                {
                    // From here on every method gated on AudioEnabled does nothing, and
                    // IsInitialized reports false.
                    AudioEnabled = false;
                    // The warning is requested only on the first failure; later failures leave
                    // showAudioWarningMessage alone.
                    if (!GlobalSettings.firstAudioInitalize)
                    {
                        GlobalSettings.firstAudioInitalize = true;
                        GlobalSettings.showAudioWarningMessage = true;
                    }
                    // False tells the caller the engine is unavailable; the field-held cues stay
                    // null.
                    return false;
                }
            }
            return true;
            
        }

        /// <summary>
        /// Loads the asset through GAContent, creates one instance and sets its volume. The catch
        /// rethrows unchanged, so a missing asset surfaces from Initialize.
        /// </summary>
        private static SoundEffectInstance LoadSoundEffectInstance(String SoundFileName, float Volume)
        {
            try
            {
                SoundEffectInstance SoundEffect = GAContent.Load<SoundEffect>(SoundFileName).CreateInstance();
                SoundEffect.Volume = Volume;
                return SoundEffect;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Dims the "Music" category from the saved option rather than from its current level. The
        /// volumeDimmed guard makes repeat calls harmless: two calls in a row still leave 0.297 for
        /// a saved 0.9, not 0.098.
        /// </summary>
        public static void dimVolume()
        {
            if (!volumeDimmed)
            {
                AdjustMusicVolume(DataManagement.GetGameOptionFloat("musicVolume", GlobalSettings.defaultMusicVolume) * dimVolumeMult);
                volumeDimmed = true;
            }
        }

        /// <summary>
        /// The inner call briefly sets the dimmed level and returns the saved option; the outer
        /// call then applies that saved value, so a saved 0.9 ends at 0.9. Nothing happens unless
        /// dimVolume ran first.
        /// </summary>
        public static void undimVoulme()
        {
            if (volumeDimmed)
            {
                AdjustMusicVolume(AdjustMusicVolume(DataManagement.GetGameOptionFloat("musicVolume", GlobalSettings.defaultMusicVolume) * dimVolumeMult));
                volumeDimmed = false;
            }
        }

        //
        // Free all audio assets before closing application!
        //
        public static void Shutdown()
        {
            // Each field is null-checked, so calling Shutdown before Initialize has built anything
            // does no harm. The banks are disposed before the engine they were created on.
            if (AudioEnabled)
            {
                if (BGMwaves != null)
                    BGMwaves.Dispose();

                if (BGM != null)
                    BGM.Dispose();

                if (SFXwaves != null)
                    SFXwaves.Dispose();

                if (SFX != null)
                    SFX.Dispose();

                if (engine != null)
                    engine.Dispose();
            }
        }

        //
        // Start/Resume playing a track in the BGM sound bank
        // 
        public static void PlayBGM(BGMtracks BGMtrack)
        {
            // Needs a successful Initialize because BGM is dereferenced, and BGMtrack must be in
            // BGMassignments or the indexer throws.
            if (AudioEnabled)
            {
                //
                // If muted, then don't play any music!
                //
                if (GlobalSettings.isMuted)
                    return;

                //
                // If the last playing song was in the process of ending, then wait; only the
                // engine's update moves the cue on from stopping.
                //
                if ((currentlevelBGM != null) && (currentlevelBGM.IsStopping))
                    while (currentlevelBGM.IsStopping) engine.Update();


                //
                // Find cue associated with music track title then play it once
                //
                currentlevelBGM = BGM.GetCue(BGMassignments[BGMtrack]);
                // Every call starts a new cue from the beginning. A cue still playing in the field
                // is not stopped here; the field is simply overwritten, and StopCurrentBGM and
                // IsBGMPlaying then act on the new cue.
                currentlevelBGM.Play();
            }
        }

        //
        // Play one of several songs available to a category
        //
        public static void PlayRandomBGM(MusicCategoryEnum musicCategory)
        {
            // A new Random is made on each call. Next's upper bound is exclusive, so each index
            // lands inside its list.
            Random rnd = new Random();
            int Index = -1;
            switch (musicCategory)
            {
                case MusicCategoryEnum.Puzzle:
                    // With the four puzzle entries, Next(0, 4) gives 0 to 3, and an index of 1
                    // plays BGMMindGames. The lists are built in Initialize, so an earlier call
                    // throws on the missing dictionary key.
                    Index = rnd.Next(0, MusicCategoryDict[MusicCategoryEnum.Puzzle].Count);
                    PlayBGM(MusicCategoryDict[MusicCategoryEnum.Puzzle][Index]);
                    return;
                case MusicCategoryEnum.Dexterity:
                    Index = rnd.Next(0, MusicCategoryDict[MusicCategoryEnum.Dexterity].Count);
                    PlayBGM(MusicCategoryDict[MusicCategoryEnum.Dexterity][Index]);
                    return;
                case MusicCategoryEnum.Territory:
                    Index = rnd.Next(0, MusicCategoryDict[MusicCategoryEnum.Territory].Count);
                    PlayBGM(MusicCategoryDict[MusicCategoryEnum.Territory][Index]);
                    return;
                // Unknown ignores the category lists and picks evenly among the seven stage
                // tracks, so BGMBadvoca gets one chance in seven here.
                case MusicCategoryEnum.Unknown:
                    // Next(0, 7) yields 0 to 6, so the default is never reached.
                    Index = rnd.Next(0, 7);
                    switch (Index)
                    {
                        case 0: PlayBGM(BGMtracks.BGMstage_puzzle1); return;
                        case 1: PlayBGM(BGMtracks.BGMMindGames ); return;
                        case 2: PlayBGM(BGMtracks.BGMstage_puzzle2); return;
                        case 3: PlayBGM(BGMtracks.BGMBadvoca); return;
                        case 4: PlayBGM(BGMtracks.BGM130LittleViruses); return;
                        case 5: PlayBGM(BGMtracks.BGMstage_dexterity1); return;
                        case 6: PlayBGM(BGMtracks.BGMstage_dexterity2); return;
                        default: PlayBGM(BGMtracks.BGMstage_puzzle1); return;
                    }
                // Any other category value returns without starting music.
                default:
                    return;
            }

            
        }

        //
        // Stop a track in the BGM sound bank
        // 
        public static void StopCurrentBGM()
        {
            // AsAuthored lets the cue end the way the sound bank defines it, so IsStopping can
            // stay true for a while; PlayBGM waits on exactly that state.
            if (AudioEnabled)
            {
                if (currentlevelBGM != null)
                    currentlevelBGM.Stop(AudioStopOptions.AsAuthored);
            }
        }

        //
        // Play the intro world music track
        //
        public static void PlayWorldMapBGM()
        {
            // While muted, no music is started and nothing is queued for later.
            if (AudioEnabled)
            {
                if (GlobalSettings.isMuted)
                    return;

                //
                // Find cue associated with music track title then play it as a loop
                //
                if (!WorldMapBGMIsPlaying())
                {
                    // Next(0, 2) yields only 0 or 1, so each call picks WorldMap or WorldMap2 with
                    // equal odds.
                    BGMtracks RandomWorldMapMusic = BGMtracks.None;

                    Random rnd = new Random();
                    int Index = rnd.Next( 0, 2 );

                    switch( Index )
                    {
                        case 0:
                            RandomWorldMapMusic = BGMtracks.WorldMap;
                            break;

                        case 1:
                            RandomWorldMapMusic = BGMtracks.WorldMap2;
                            break;
                    }

                    if( RandomWorldMapMusic != BGMtracks.None )
                    {
                        // Kept in overworldBGM, apart from currentlevelBGM, so world-map music and
                        // stage music are started, stopped and checked independently.
                        overworldBGM = BGM.GetCue( BGMassignments[ RandomWorldMapMusic ] );
                        overworldBGM.Play();
                    }
                }
            }
        }

        /// <summary>
        /// PlayWorldMapBGM checks this first, so repeat calls keep the current world-map cue
        /// instead of restarting it or switching tracks.
        /// </summary>
        public static bool WorldMapBGMIsPlaying()
        {
            return ((AudioEnabled) && (overworldBGM != null) && (overworldBGM.IsPlaying));
        }

        public static void StopWorldMapBGM()
        {
            if (AudioEnabled)
            {
                // The field keeps the stopping cue, and WorldMapBGMIsPlaying turns false once the
                // cue is no longer playing.
                if (overworldBGM != null)
                    overworldBGM.Stop(AudioStopOptions.AsAuthored);
            }
        }
        
        
        public static void StartPulse()
        {
            if (AudioEnabled)
            {
                if (GlobalSettings.isMuted)
                    return;

                // Only Territory mode gets the pulse. Each call fetches and starts a new cue and
                // stores it in currentlevelPulseSFX, which the pause and stop methods below act
                // on.
                if (GlobalSettings.gameMode == GameMode.Territory)
                {
                    currentlevelPulseSFX = SFX.GetCue(SFXassignments[SFXtracks.REPEATINGpulse]);
                    currentlevelPulseSFX.Play();
                }
            }
        }
        
        public static void PausePulse()
        {
            if (AudioEnabled)
            {
                // While muted the pulse is not paused either; StopPulse, by contrast, has no mute
                // check.
                if (GlobalSettings.isMuted)
                    return;

                if (GlobalSettings.gameMode == GameMode.Territory)
                    if(  currentlevelPulseSFX != null )
                        currentlevelPulseSFX.Pause();
            }
        }
        
        public static void StopPulse()
        {
            if (AudioEnabled)
            {
                // Like the other pulse methods, this checks gameMode when it is called, not the
                // mode in which the pulse was started.
                if (GlobalSettings.gameMode == GameMode.Territory)
                    if( currentlevelPulseSFX != null )
                        currentlevelPulseSFX.Stop(AudioStopOptions.AsAuthored);
            }
        }

        /// <summary>
        /// Tracks in SEffectAssignments play their one shared instance, skipped while it is already
        /// playing. All other tracks fire a new, untracked cue through PlayCue, which IsSFXPlaying
        /// cannot see later. Both paths are throttled by wasRecentlyPlayed, and the catch only
        /// rethrows.
        /// </summary>
        public static void PlaySFX(SFXtracks SFXtrack)
        {
            if (AudioEnabled)
            {
                try
                {
                    if (GlobalSettings.isMuted)
                        return;

                    //
                    // Find cue associated with music track title then play it once
                    //
                    if (SEffectAssignments.ContainsKey(SFXtrack))
                    {
                        // The && short-circuits, so while the instance is playing
                        // wasRecentlyPlayed is not called and the play history keeps its older
                        // timestamp.
                        if ((!IsSFXPlaying(SFXtrack)) && ( !wasRecentlyPlayed( SFXtrack ) ) )
                            SEffectAssignments[SFXtrack].Play();
                    }
                    else
                    {
                        // SFXtrack must be in SFXassignments here, or the indexer's
                        // KeyNotFoundException passes through the rethrowing catch.
                        if ((!wasRecentlyPlayed(SFXtrack)))
                            SFX.PlayCue(SFXassignments[SFXtrack]);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        //
        // This method will play a cue that will be tracked.
        //
        public static void PlayStatefulSFX(SFXtracks SFXtrack)
        {
            // Keeps one tracked cue per track in CueCache so IsSFXPlaying, StopSFX, PauseAllSFX
            // and ResumeAllSFX can reach it. A track that is still playing is not restarted.
            if (AudioEnabled)
            {
                if (GlobalSettings.isMuted)
                    return;
                else
                    if (IsSFXPlaying(SFXtrack))
                        return;
                    else
                    {
                        //
                        // Remove from Cache if it exists
                        //
                        if (CueCache.ContainsKey(SFXtrack))
                            CueCache.Remove(SFXtrack);

                        Cue toPlay;
                        // Only bank tracks work here; a track that exists only in
                        // SEffectAssignments has no entry in SFXassignments, and the indexer
                        // throws.
                        toPlay = SFX.GetCue(SFXassignments[SFXtrack]);

                        // The old entry was removed first because Dictionary.Add throws on an
                        // existing key.
                        CueCache.Add(SFXtrack, toPlay);
                        toPlay.Play();
                    }
            }
        }

        /// <summary>
        /// Plays a bank cue tracked under both the track and a caller-chosen key, so one sound can
        /// run once per key at the same time. Returns false when audio is off, when muted, or when
        /// that key's cue is not yet stopped. A stopped cue under the key is discarded and
        /// replaced. Example: Capture with "p1" and then with "p2" plays two cues, while a second
        /// "p1" call before the first ends returns false.
        /// </summary>
        public static bool PlaySFXCue(SFXtracks SFXtrack, string key)
        {
            if (AudioEnabled)
            {
                if (GlobalSettings.isMuted)
                    return false;

                //
                // Find cue associated with music track title then play it once
                //
                if (!MultiCueCache.ContainsKey(SFXtrack))
                    MultiCueCache.Add(SFXtrack, new Dictionary<String, Cue>());
                else
                    if (MultiCueCache[SFXtrack].ContainsKey(key))
                        if (MultiCueCache[SFXtrack][key].IsStopped)
                            MultiCueCache[SFXtrack].Remove(key);
                        else
                            return false;

                // Tracks missing from the bank map, such as the SoundEffectInstance ones, fall
                // back to PlaySFX. Nothing is stored under the key then, yet true is still
                // returned.
                if (SFXassignments.ContainsKey(SFXtrack))
                {
                    Cue toPlay = SFX.GetCue(SFXassignments[SFXtrack]);
                    MultiCueCache[SFXtrack].Add(key, toPlay);
                    toPlay.Play();
                }
                else
                    PlaySFX(SFXtrack);

                return true;
            }
            else
                return false;
        }

        //
        // When the sound track is played, check history to look for most
        // recent play time - if the sound was played recently then return no
        // need to play again.
        //
        static bool wasRecentlyPlayed(SFXtracks SFXtrack)
        {
            // An allowed play records the current time, while a suppressed call leaves the stored
            // time alone, so the window runs from the last play that went through. Example: calls
            // at 0, 0.02 and 0.04 seconds play at 0 and 0.04 only.
            if (AudioEnabled)
            {
                //
                // Look at history - update duplicate track if its been played 
                // but don't play it if it was played 1/30 seconds ago or less.
                //
                if (!PlayHistoryDict.ContainsKey(SFXtrack))
                    PlayHistoryDict.Add(SFXtrack, DateTime.Now);
                else
                {
                    // The window uses DateTime.Now, not GameTime, so it is measured in real
                    // seconds.
                    double TimeAgo = DateTime.Now.Subtract(PlayHistoryDict[SFXtrack]).TotalSeconds;
                    if (TimeAgo < 0.033333f)
                    {
                        // Only play the first track 
                        return true;
                    }
                    else
                        PlayHistoryDict[SFXtrack] = DateTime.Now;
                }
            }
            return false;
        }

        /// <summary>
        /// CueCache keeps its entries, so later IsSFXPlaying calls see stopped cues and return
        /// false. MultiCueCache is emptied, which frees every key. Cues fired through PlayCue and
        /// the music are not touched, and the pulse stops only in Territory mode, as StopPulse
        /// decides.
        /// </summary>
        public static void StopAllSFX()
        {
            if (AudioEnabled)
            {
                // Get rid of all single sfx sounds
                foreach (SoundEffectInstance si in SEffectAssignments.Values)
                    if ((si.State == SoundState.Playing) || (si.State == SoundState.Paused))
                        si.Stop();

                // Get rid of all sfx sounds that are stopped
                foreach (Cue c in CueCache.Values)
                    if (c.IsPaused || c.IsPlaying)
                        c.Stop(AudioStopOptions.Immediate);

                // Get rid of instanced queues sounds
                if (MultiCueCache.Count > 0)
                    foreach (Dictionary<String, Cue> cDict in MultiCueCache.Values)
                        foreach (Cue c in cDict.Values)
                            if (c != null)
                                c.Stop(AudioStopOptions.Immediate);

                MultiCueCache.Clear();

                // Turn off pulse
                StopPulse();
            }
        }
        /// <summary>
        /// Pauses only what is currently playing, so ResumeAllSFX can resume exactly those. The
        /// pulse cue lives outside these caches and needs PausePulse.
        /// </summary>
        public static void PauseAllSFX()
        {
            if (AudioEnabled)
            {
                foreach (SoundEffectInstance si in SEffectAssignments.Values)
                    if (si.State == SoundState.Playing)
                        si.Pause();

                foreach (Cue c in CueCache.Values)
                    if (c.IsPlaying)
                        c.Pause();

                if (MultiCueCache.Count > 0)
                    foreach (Dictionary<String, Cue> cDict in MultiCueCache.Values)
                        foreach (Cue c in cDict.Values)
                            if (((c != null) && (c.IsPlaying)))
                                try
                                {
                                    // Exceptions from pausing a keyed cue are swallowed, so one
                                    // failing cue does not end the loop over the rest.
                                    if (!c.IsStopped)
                                        c.Pause();
                                }
                                catch (Exception) { }
            }
        }
        /// <summary>
        /// Resumes only paused effects and does nothing while muted, so effects paused before
        /// muting stay paused until a later call.
        /// </summary>
        static public void ResumeAllSFX()
        {
            if (AudioEnabled)
            {
                if (GlobalSettings.isMuted)
                    return;

                foreach (SoundEffectInstance si in SEffectAssignments.Values)
                    if (si.State == SoundState.Paused)
                        si.Resume();

                foreach (Cue c in CueCache.Values)
                    if (c.IsPaused)
                        c.Resume();

                if (MultiCueCache.Count > 0)
                    foreach (Dictionary<String, Cue> cDict in MultiCueCache.Values)
                        foreach (Cue c in cDict.Values)
                            if (((c != null) && (c.IsPaused)))
                                c.Resume();
            }
        }

        //
        // Easy slider lister to adjust sound's loudness
        //
        public static float AdjustMusicVolume(float volume)
        {
            // Sets the live "Music" level but returns the saved musicVolume option, not the value
            // just applied. The option is never written here, and undimVoulme relies on that.
            if (AudioEnabled)
            {
                // Needs a successful Initialize, since engine must be non-null while AudioEnabled
                // is true.
                AudioCategory music = engine.GetCategory("Music");
                music.SetVolume(volume);
            }

            return DataManagement.GetGameOptionFloat("musicVolume", GlobalSettings.defaultMusicVolume);
        }

        //
        // Easy slider lister to adjust sound's loudness
        //
        public static float AdjustSoundVolume(float volume)
        {
            // Same pattern for the "Sounds" category, returning the saved soundVolume option.
            // Content-loaded instances are not affected; AdjustAllMP3Volume covers those.
            if (AudioEnabled)
            {
                AudioCategory soundFX = engine.GetCategory("Sounds");
                soundFX.SetVolume(volume);
            }

            return DataManagement.GetGameOptionFloat("soundVolume", GlobalSettings.defaultSoundVolume);
        }

        //
        // Easy slider lister to adjust sound's loudness
        //
        public static float AdjustAllMP3Volume(float volume)
        {
            // Sets SoundEffect.MasterVolume, which scales the content-loaded instances, to half
            // the argument and returns the previous master volume, or 0 when audio is off.
            // Example: an argument of 0.6 sets 0.3.
            if (AudioEnabled)
            {
                float PreviousVolume = SoundEffect.MasterVolume;
                SoundEffect.MasterVolume = volume * 0.5f;
                return PreviousVolume;
            }

            return 0;
        }

        //
        // Easy pass-though functions to play several sounds at a time
        //

        public static void PlayChainedSFXs(List<SFXtracks> SFXTrackList)
        {
            // No delay and no key: the tracks play back to back through PlaySFX.
            PlayChainedSFXs(SFXTrackList, 0f, String.Empty);
        }
        /// <summary>
        /// A one-track list plays at once through PlaySFXCue or PlaySFX. A longer one becomes the
        /// pending list that PlayNextChainedSFXTrack and Update work through, and the caller's list
        /// is emptied as its tracks play.
        /// </summary>
        public static void PlayChainedSFXs(List<SFXtracks> SFXTrackList, float delayBetweenSounds, string key)
        {
            if (AudioEnabled)
            {
                try
                {
                    if (GlobalSettings.isMuted)
                        return;

                    //
                    // Play tracks $1 after $2
                    //
                    if (SFXTrackList != null)
                    {
                        // delayingNextChainedSound starts true because PlayNextChainedSFXTrack
                        // flips it before checking, so the first track still plays immediately and
                        // only the later gaps are timed.
                        if (delayBetweenSounds > 0)
                        {
                            enableChainedSoundsSpacing = true;
                            delayingNextChainedSound = true;
                            chainedSoundSpacingTimer = 0;
                            chainedSoundSpacingDelay = delayBetweenSounds;
                        }
                        else
                        {
                            enableChainedSoundsSpacing = false;
                            delayingNextChainedSound = false;
                        }


                        if (SFXTrackList.Count > 1)
                        {
                            // A multi-track list is ignored while another chain still has tracks
                            // pending.
                            if (SFXUnplayedTracks == null) // This circumvents back-to-back message if necessary
                            {
                                if (!string.IsNullOrEmpty(key))
                                {
                                    unplayedTracksUsePlaySFXCue = true;
                                    currentUnplayedTracksKey = key;
                                }
                                else
                                {
                                    unplayedTracksUsePlaySFXCue = false;
                                    currentUnplayedTracksKey = string.Empty;
                                }

                                // Makes Update poll the chain. It stays true until a
                                // PlayNextChainedSFXTrack call finds no pending list.
                                playingChainedSFX = true;
                                SFXUnplayedTracks = SFXTrackList;

                                PlayNextChainedSFXTrack();
                            }
                        }
                        else if (!string.IsNullOrEmpty(key))
                            PlaySFXCue(SFXTrackList[0], key);
                        else
                            PlaySFX(SFXTrackList[0]);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Each call either flips the spacing phase or plays the first pending track and removes
        /// it. A call that finds no pending list ends the chain by clearing playingChainedSFX. With
        /// spacing on, calls alternate between starting a delay and playing.
        /// </summary>
        private static void PlayNextChainedSFXTrack()
        {
            if (AudioEnabled)
            {
                try
                {
                    if (SFXUnplayedTracks != null)
                    {
                        if( enableChainedSoundsSpacing )
                            delayingNextChainedSound = !delayingNextChainedSound;

                        // Without spacing, every call plays the next track; Update calls again
                        // once the current track, keyed or not, has finished.
                        if ((!enableChainedSoundsSpacing) || (!delayingNextChainedSound))
                        {
                            currentlyPlayingTrack = SFXUnplayedTracks[0];

                            SFXUnplayedTracks.RemoveAt(0);
                            // The list becomes null on its last track, so the chain is marked
                            // finished only by the next call, after Update has waited for that
                            // last track.
                            if (SFXUnplayedTracks.Count == 0)
                                SFXUnplayedTracks = null;

                            // A keyed chain plays every track under the same key, so PlaySFXCue
                            // returns false if an earlier cue of the same track under that key is
                            // not yet stopped. The track is removed from the list either way.
                            if( unplayedTracksUsePlaySFXCue )
                                PlaySFXCue(currentlyPlayingTrack, currentUnplayedTracksKey );
                            else
                                PlaySFX(currentlyPlayingTrack);
                        }
                    }
                    else
                        playingChainedSFX = false;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        //
        // Check to see sound status
        //

        public static bool IsBGMPlaying(BGMtracks BGMtrack)
        {
            // BGMtrack must be mapped in BGMassignments, or the indexer throws once a current cue
            // exists; with no current cue, the && stops before the lookup.
            if (AudioEnabled)
            {
                // The cue PlayBGM started; GetCue would return a new, unplayed one.
                return ((currentlevelBGM != null) && (currentlevelBGM.Name == BGMassignments[BGMtrack]) && currentlevelBGM.IsPlaying);
            }
            else
                return false;
        }

        /// <summary>
        /// Only two kinds of track can report true: SoundEffectInstance tracks, by their state, and
        /// tracks last started through PlayStatefulSFX, through CueCache. Cues from PlaySFX's
        /// PlayCue path and keyed cues read as not playing here, and so does a paused track.
        /// </summary>
        public static bool IsSFXPlaying(SFXtracks SFXtrack)
        {
            if (AudioEnabled)
            {
                if (SEffectAssignments.ContainsKey(SFXtrack))
                    return (SEffectAssignments[SFXtrack].State == SoundState.Playing);
                else if (CueCache.ContainsKey(SFXtrack))
                    return CueCache[SFXtrack].IsPlaying;
            }
            return false;
        }

        /// <summary>
        /// Because of the &amp;&amp; order, a missing track or key returns false without throwing.
        /// A paused keyed cue counts as not playing.
        /// </summary>
        public static bool IsKeyedSFXCuePlaying(SFXtracks SFXtrack, string key)
        {
            return ((AudioEnabled) &&
                    (MultiCueCache.ContainsKey(SFXtrack)) &&
                    MultiCueCache[SFXtrack].ContainsKey(key) &&
                    MultiCueCache[SFXtrack][key].IsPlaying);
        }

        /// <summary>
        /// Stops any cue, ignoring null, and lets it end as authored.
        /// </summary>
        public static void Stop( Cue cue )
        {
            if ((AudioEnabled) && (cue != null))
                cue.Stop( AudioStopOptions.AsAuthored );
        }

        /// <summary>
        /// Acts only while the track is playing, so a paused instance or cached cue is left paused.
        /// </summary>
        public static void StopSFX(SFXtracks SFXtrack)
        {
            if (AudioEnabled)
                if (IsSFXPlaying(SFXtrack))
                {
                    if (SEffectAssignments.ContainsKey(SFXtrack))
                        SEffectAssignments[SFXtrack].Stop();

                    else if (CueCache.ContainsKey(SFXtrack))
                        CueCache[SFXtrack].Stop(AudioStopOptions.AsAuthored);
                }
        }

        /// <summary>
        /// Stops the keyed cue and deletes its key, then drops the track's inner dictionary once it
        /// is empty. A paused or already stopped keyed cue stays cached; PlaySFXCue replaces it
        /// once it is stopped.
        /// </summary>
        public static void StopKeyedSFXCue(SFXtracks SFXtrack, string key)
        {

            if ((AudioEnabled) && (IsKeyedSFXCuePlaying( SFXtrack, key )))
            {
                MultiCueCache[SFXtrack][key].Stop(AudioStopOptions.AsAuthored);
                MultiCueCache[SFXtrack].Remove(key);

                if (MultiCueCache[SFXtrack].Count == 0)
                {
                    MultiCueCache.Remove(SFXtrack);
                }
            }
        }


        //
        // Will return True if the Audio Engine has been started
        //

        public static bool IsInitialized()
        {
            // Reports false both before Initialize has created the engine and after a failed setup
            // turned audio off. Initialize uses it to choose between resetting cues and building
            // the engine.
            return ((AudioEnabled) && (engine != null));
        }

        //
        // Update - this will check in on thigs that should be updated soon
        //
        public static void Update(GameTime gameTime)
        {
            // Must run every frame for chains to advance.
            if (AudioEnabled)
            {
                try
                {
                    if (playingChainedSFX)
                        if (delayingNextChainedSound)
                        {
                            // Example with a 0.5 s delay and tracks A and B: A plays at once. When
                            // A ends, Update calls PlayNextChainedSFXTrack, which flips into the
                            // delay phase. Update then adds elapsed time until it reaches 0.5 s,
                            // and the next call plays B.
                            chainedSoundSpacingTimer += gameTime.ElapsedGameTime.TotalSeconds;
                            // With spacing off, delayingNextChainedSound stays false, so this
                            // branch does not run.
                            if (chainedSoundSpacingTimer >= chainedSoundSpacingDelay)
                                PlayNextChainedSFXTrack();
                        }
                        else
                            // A keyed chain plays its cue tracks under the chain's key.
                            if (!IsSFXPlaying(currentlyPlayingTrack) && !IsKeyedSFXCuePlaying(currentlyPlayingTrack, currentUnplayedTracksKey))
                                PlayNextChainedSFXTrack();
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Declared last, but as a static field initializer it is created before any static method
        /// runs, so Initialize can add the three category lists. PlayRandomBGM reads the lists by
        /// category.
        /// </summary>
        private static Dictionary<MusicCategoryEnum, List<BGMtracks>> MusicCategoryDict = new Dictionary<MusicCategoryEnum, List<BGMtracks>>();
    }
}

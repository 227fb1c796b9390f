/*
 * Loads, upgrades, checks and saves the game's one shared save record, CurrentGameData, and reads
 * typed options back out of it. Initialize chooses a path by host type. On Steam it fetches the
 * cloud bytes and deserializes them itself, raising events for conflicts, locked files or repeated
 * parse failures. On any other host it only asks StoredData for a storage device, and loading
 * finishes later in DeviceCreated or DeviceCreatedForConversion. Every completed load ends in
 * PostDataLoad, which runs VerifyAndUpdateDataVersion before ValidateDataStates, applies audio
 * volumes and marks the data initialized. Save serializes the record with BinaryFormatter and
 * passes the bytes to a background thread on PC or to the Steam store directly, and the SaveDone
 * methods keep the saving icon up for a minimum time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using CircuitGame.CGInterfaces;
using CircuitGame.HelperRoutines;
using CircuitGame.OtherScreens;
using QuabeTo;
using System.Linq;

namespace CircuitGame
{
	public static class DataManagement
    {
        /// <summary>
        /// Minimum time in milliseconds that the saving icon stays on screen. The save-done
        /// callbacks sleep for the rest of this time when a save finishes sooner. For example, a
        /// save that took 120 ms makes the callback sleep 380 ms before the icon is hidden.
        /// </summary>
        private const int SAVE_ICON_MINSHOWTIME = 500;
        /// <summary>
        /// Shared formatter. Every load and save path below replaces it with a new instance right
        /// before use, so no call depends on state left over from an earlier one.
        /// </summary>
        private static BinaryFormatter BF = new BinaryFormatter();
        /// <summary>
        /// The single in-memory save record that every method here reads and changes. Load paths
        /// replace it as a whole, and Save serializes whatever it holds at the moment of the call.
        /// </summary>
        public static GameData CurrentGameData = new GameData();
		/// <summary>
		/// Set to true only by PostDataLoad. While it is true, Initialize skips all loading unless
		/// the caller forces it.
		/// </summary>
		public static bool isInitalized = false;
        /// <summary>
        /// Counts consecutive failed deserializations of the Steam file across calls to Initialize.
        /// A successful parse resets it to zero. Once it reaches 20, the complete-failure event
        /// fires instead of the per-attempt one.
        /// </summary>
        private static int steamFileAttemptCount = 0;

        #region Event Logic
        /// <summary>
        /// Carries the current consecutive failure count to SteamUserDataFailureCount handlers, so
        /// the UI can tell attempt 3 from attempt 19. The setter is private, so the count is fixed
        /// once the object is built.
        /// </summary>
        public class DataFailureEventArgs : EventArgs 
        {
            private Int32 _failureCount;
            public Int32 failureCount
            {
                get { return _failureCount; }
                private set { _failureCount = value; }
            }


            public DataFailureEventArgs(Int32 failureCount)
            {
                this.failureCount = failureCount;
            }
        }

        /// <summary>
        /// Raised by the Steam path of Initialize after each failed parse below the twentieth, with
        /// sender null and the running count in the args. Initialize returns false right after.
        /// </summary>
        public static event EventHandler<DataFailureEventArgs> SteamUserDataFailureCount;
        /// <summary>
        /// Raised instead of the failure-count event once 20 consecutive parses have failed. Sender
        /// and args are both null, so handlers must not dereference either.
        /// </summary>
        public static event EventHandler SteamUserDataCompleteFailure;
        /// <summary>
        /// Raised when the Steam store reports a conflict between its cloud and local copies.
        /// Sender and args are null, and Initialize returns false.
        /// </summary>
        public static event EventHandler SteamCloudVsLocalConflict;
        /// <summary>
        /// Raised when the Steam store reports the local file as in use. Sender and args are null,
        /// and Initialize returns false.
        /// </summary>
        public static event EventHandler SteamLocalFileInUse;
        #endregion

        #region Initalize
        /// <summary>
        /// Unforced load. If data was already initialized, this returns true and does nothing else.
        /// </summary>
        public static bool Initialize()
		{
			return Initialize(false);
		}

        /// <summary>
        /// The second flag is the inverse of the first. A forced reload therefore never offers
        /// conversion from standalone data, and a missing Steam file then goes straight to fresh
        /// defaults. An unforced first load may offer conversion.
        /// </summary>
        public static bool Initialize(Boolean ForceInitalize)
        {
            return Initialize(ForceInitalize, !ForceInitalize);
        }

        /// <summary>
        /// The return value means "no blocking problem yet", not "data loaded". On the PC path and
        /// on the Steam conversion path, true is returned before any data is read, and loading
        /// completes later in callbacks. False is returned only for a Steam conflict, a file in use
        /// or a failed parse, each after its event has been raised.
        /// </summary>
        public static bool Initialize(Boolean ForceInitalize, Boolean AllowDataConversion)
		{
			// Forcing bypasses the initialized guard, so a forced call reloads and replaces
			// CurrentGameData even when valid data is already in memory.
			if (!isInitalized || ForceInitalize)
			{
				// Only the Steam host loads synchronously here. Every other host type takes the
				// else branch, which only requests a storage device and falls through to return
				// true.
				if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
				{
                    Boolean FileInUse = false;
                    Boolean ConflictError = false;
				    // A null result covers three cases, told apart by the out flags. The conflict
				    // flag is checked before the in-use flag, so when both are set only the
				    // conflict event fires.
				    Byte[] bFileData = StoredData.SteamStoredData.GetBinaryFileContents(out FileInUse, out ConflictError);
                    if (bFileData == null)
                    {
                        if (ConflictError)
                        {//There is a conflict between Steam's offline version and the local version
                            if (SteamCloudVsLocalConflict != null)
                            {
                                SteamCloudVsLocalConflict(null, null);
                            }
                            return false;
                        }
                        else if (FileInUse)
                        {
                            if (SteamLocalFileInUse != null)
                            {
                                SteamLocalFileInUse(null, null);
                            }
                            return false;
                        }
                        else
                        {//new game or a large and unlikely corruption.  Offer to upgrade from the standalone version if it exists.
                            // With conversion allowed, the load is deferred. The request built
                            // here, holding the Steam host type and the force flag, is handed to
                            // StoredData, and the record is only filled once the conversion
                            // callback runs. Until then CurrentGameData keeps whatever it held
                            // before.
                            if (AllowDataConversion)
                            {
                                StoredData.ConversionRequestData ConversionData = new StoredData.ConversionRequestData(GameHostTypeEnum.Steam, ForceInitalize);
                                StoredData.SetStorageDeviceForConversion(ConversionData);
                            }
                            else
                            {
                                // The one-argument InitializeNewData saves immediately, so a
                                // missing Steam file is replaced by a newly written default record
                                // before PostDataLoad upgrades and checks it.
                                InitializeNewData();
                                PostDataLoad();
                            }
                        }
                    }
                    else
                    {//get the binary data and convert it to the current game data profile
                        // The bytes are copied into a memory stream, which is rewound to position
                        // 0 before deserializing. Without the rewind, Deserialize would start
                        // reading at the end of the written data.
                        BF = new BinaryFormatter();
                        MemoryStream memStream = new MemoryStream();
                        memStream.Write(bFileData, 0, bFileData.Length);
                        memStream.Position = 0;
                        try
                        {
                            CurrentGameData = (GameData)BF.Deserialize(memStream);
                            // A successful parse resets the counter, so a later failure starts
                            // counting from 1 again.
                            steamFileAttemptCount = 0;
                            
                        }
                        catch (Exception)
                        {
                            // Each failed call adds one. For example, the 19th consecutive failure
                            // raises the failure-count event with 19 and returns false, and the
                            // 20th raises the complete-failure event instead. The counter is not
                            // reset after that, so every later failure also takes the
                            // complete-failure branch.
                            steamFileAttemptCount++;
                            if (steamFileAttemptCount >= 20)
                            {
                                if (SteamUserDataCompleteFailure != null)
                                {
                                    SteamUserDataCompleteFailure(null, null);
                                }
                                return false;
                            }

                            if (SteamUserDataFailureCount != null)
                            {
                                SteamUserDataFailureCount(null, new DataFailureEventArgs(steamFileAttemptCount));
                            }
                            return false;
                        }
                        finally
                        {//close the memory stream
                            // The finally block closes the stream on success and also on both
                            // early returns from the catch block.
                            memStream.Close();
                        }
                        // Scores are pushed into LevelRanking from the record as it was loaded,
                        // before PostDataLoad runs its version upgrades and state checks on it.
                        LoadScoresFromCurrentGameData();
                        PostDataLoad();
                    }
				}
				else
				{//PC settings will be stored in binary these days.  This is reflected in the CreateUserDataFile/DeviceCreated 
                    //method as well
					StoredData.SetStorageDevice(true);
				}
			}
			return true;

		}


        /// <summary>
        /// Finishes loading for the current save slot once a storage device exists. It tries the
        /// binary file first, then an XML document for the same slot, and falls back to new default
        /// data, which is also saved, when neither works or the user file can't be created.
        /// PostDataLoad runs at the end whichever way the record was produced.
        /// </summary>
        public static void DeviceCreated()
        {
            bool DataLoaded = false;
            // Rankings are emptied first, so scores from an earlier load or slot don't stay
            // alongside the ones loaded here.
            LevelRanking.Clear();
            // If the user file can't be created, nothing is read, DataLoaded stays false, and
            // default data is built and saved below.
            bool UserFileSuccessCreate = StoredData.CreateUserDataFile(GlobalSettings.saveSlotNumber);
            if (UserFileSuccessCreate)
            {
                bool generatedFromFile = false;
                byte[] fileData = StoredData.GetBinaryFileContents(GlobalSettings.saveSlotNumber);
                if (fileData != null)
                {
                    BF = new BinaryFormatter();
                    MemoryStream memStream = new MemoryStream();
                    memStream.Write(fileData, 0, fileData.Length);
                    memStream.Position = 0;
                    try
                    {
                        CurrentGameData = (GameData)BF.Deserialize(memStream);
                        generatedFromFile = true;
                    }
                    catch (Exception)
                    {
                        // When the binary parse throws, the slot is read again as XML.
                        // UpdateFromXml is called on the current record and its result replaces
                        // it. If no document comes back, generatedFromFile stays false and
                        // defaults are used.
                        XDocument doc = StoredData.GetFileContents(GlobalSettings.saveSlotNumber);
                        if (doc != null)
                        {
                            CurrentGameData = CurrentGameData.UpdateFromXml(doc);
                            generatedFromFile = true;
                        }
                    }
                    finally
                    {//close the memory stream
                        memStream.Close();
                    }
                }

                // Only a record that came from a file has scores to register. The default path
                // skips this, since a new record has no previousBest values above zero.
                if (generatedFromFile)
                {
                    LoadScoresFromCurrentGameData();
                    DataLoaded = true;
                }
            }
            if (DataLoaded == false)
            {//new file or something is gimpied, better initialize new
                // This overload also calls Save(false), so a missing or unreadable slot is
                // overwritten with defaults at this point.
                InitializeNewData();

            }
            PostDataLoad();
        }

        /// <summary>
        /// Handles the deferred conversion request from the Steam path by reading standalone slot
        /// 0. If slot 0 has data and convertIfNew is set, the data is parsed, saved through the
        /// current host and loaded. If slot 0 has data but convertIfNew is false, the method only
        /// raises the upgrade flag and ends without PostDataLoad. If there is no data, defaults are
        /// created. If CanConvertFromStandaloneToSteam is already true on entry, nothing beyond the
        /// parse attempt happens.
        /// </summary>
        public static void DeviceCreatedForConversion(StoredData.ConversionRequestData requestData)
        {
            Boolean DataLoaded = false;
            // The binary read always uses slot 0, whatever GlobalSettings.saveSlotNumber holds.
            Byte[] fileData = StoredData.GetBinaryFileContents(0);
            
            if (fileData != null)
            {
                if (requestData.convertIfNew)
                {
                    BF = new BinaryFormatter();
                    MemoryStream memStream = new MemoryStream();
                    memStream.Write(fileData, 0, fileData.Length);
                    memStream.Position = 0;
                    try
                    {
                        CurrentGameData = (GameData)BF.Deserialize(memStream);
                        DataLoaded = true;
                    }
                    catch (Exception)
                    {
                        // The XML fallback reads the slot named by GlobalSettings.saveSlotNumber.
                        // As in DeviceCreated, its document is merged through UpdateFromXml on the
                        // current record.
                        XDocument doc = StoredData.GetFileContents(GlobalSettings.saveSlotNumber);
                        if (doc != null)
                        {
                            CurrentGameData = CurrentGameData.UpdateFromXml(doc);
                            DataLoaded = true;
                        }
                    }
                    finally
                    {//close the memory stream
                        memStream.Close();
                    }
                }
                else
                {//This is a file.  Just mark it done and let the upgrades happen
                    // Once this flag is set, the block below is skipped. PostDataLoad does not run
                    // and isInitalized keeps its earlier value, so finishing the load is left to
                    // whatever code acts on the flag.
                    GlobalSettings.UpgradeSettings.CanConvertFromStandaloneToSteam = true;            
                }
            }

            //marking this complete will mean that the user must acknowledge if they don't want to continue to upgrade.  Adding this here
            //because it appears they may have valid game data.
            if (GlobalSettings.UpgradeSettings.CanConvertFromStandaloneToSteam == false)
            {
                // This runs only when conversion has not been flagged. Loaded standalone data is
                // written out at once through Save, and only a Steam request is accepted. Any
                // other host type throws after CurrentGameData has already been replaced by the
                // parsed data.
                if(DataLoaded)
            	{
                    switch (requestData.hostType)
                    {
                        case GameHostTypeEnum.Steam:
                            // Save runs before LoadScoresFromCurrentGameData and PostDataLoad, so
                            // the stored copy is the record as parsed, before version upgrades or
                            // state checks. A later save stores those changes.
                            Save(false);
                            break;
                        default:
                            throw new Exception("The provided host type (" + requestData.hostType + ") can't be converted using this method.  Make sure calling SetStorageDeviceForConversion() (the async call which will eventually get you here) was intentional.  This method is for converting from the standalone PC save data to a specific host type, like Steam.");
                    }
                    LoadScoresFromCurrentGameData();
                }
                else
                {//couldn't find any data, or the data was currupted.  Start new game.
                    // InitializeNewData saves the default record itself, so there is no separate
                    // Save call on this branch.
                    InitializeNewData();
                }
                // This is reached only when conversion was not flagged, so the flagged case leaves
                // the load unfinished on purpose.
                PostDataLoad();
            }
        }


        /// <summary>
        /// Wipes progress and options but keeps the friend, story and territory data from the
        /// current record. Inside each story it then clears options and states, disables every area
        /// except AreaOne, clears billboard states, reconnects and re-initializes map nodes, and
        /// sets skip tokens to zero. Nothing is written to storage here, so the reset lasts only if
        /// something calls Save afterwards.
        /// </summary>
        public static void ResetData()
        {
            GlobalSettings gs = GlobalSettings.GetInstance();
            // oldGameData is the same object as CurrentGameData at this point, so clearing Options
            // on the next line clears the old record's options. Only the three members copied
            // below survive from it.
            GameData oldGameData = CurrentGameData;
            CurrentGameData.Options.Clear();
            // Passing false means neither isNewData is set nor a save is made. The new defaults
            // exist only in memory.
            InitializeNewData(false);

            // copy friend and story data from old
            CurrentGameData.FriendDataDict = oldGameData.FriendDataDict;
            // These assignments share references rather than copying, so the story resets below
            // change the very objects that came from the old record.
            CurrentGameData.StoryDataDict = oldGameData.StoryDataDict;
            CurrentGameData.TerritoryData = oldGameData.TerritoryData;
            gs.activePlayers.Clear();
            // The active player list is reset to a single player at index 0.
            gs.activePlayers.AddPlayer(0);
			
            if (CurrentGameData.StoryDataDict != null && CurrentGameData.StoryDataDict.Count > 0)
            {
                // Entries are fetched with ElementAt inside a counted loop, and the loop writes
                // back into StoryDataDict at the same key, which a foreach over the dictionary
                // would not allow. The count is taken once, and overwriting an existing key does
                // not change it.
                for (Int32 count = CurrentGameData.StoryDataDict.Count, i = 0; i < count; i++)
                {
                    KeyValuePair<CampaignTypeEnum, StoryData> friendKV = CurrentGameData.StoryDataDict.ElementAt(i);
                    CampaignTypeEnum campaignType = CurrentGameData.StoryDataDict.ElementAt(i).Key;
                    StoryData story = CurrentGameData.StoryDataDict.ElementAt(i).Value;
                    GlobalSettings.currentCampaignType = campaignType;
                    // After the loop, these globals keep the values for the last campaign visited.
                    // For example, a single-player story gives 1 player and any other campaign
                    // type gives 2.
                    GlobalSettings.numPlayers = campaignType == CampaignTypeEnum.SinglePlayerCampaign ? 1 : 2;

                    story.Options.Clear();
                    story.States.Clear();
                    if (story.Billboards.MapDict != null && story.Billboards.MapDict.Count > 0)
                    {
                        for (Int32 mapCount = story.Billboards.MapDict.Count, mapI = 0; mapI < mapCount; mapI++)
                        {
                            KeyValuePair<Area, IBillboardMap> friendKV2 = story.Billboards.MapDict.ElementAt(mapI);
                            Area area = friendKV2.Key;
                            IBillboardMap billboard = story.Billboards.MapDict.ElementAt(mapI).Value;

                            // The check uses the billboard's own ID, not the dictionary key, so a
                            // billboard whose ID is AreaOne stays enabled and every other one is
                            // disabled.
                            if (billboard.ID != Area.AreaOne)
                            {
                                billboard.IsEnabled = false;
                            }

                            billboard.States.Clear();
                            // The billboard is written back under its key, so the changes are kept
                            // whether the map value is a reference or a copied value.
                            story.Billboards.MapDict[area] = billboard;

                            // For each area, the nodes held by the AreaMapData singleton are
                            // reconnected to that area's billboard node. The area's nodes are then
                            // re-initialized for the billboard's ID. Indexing areaNodes by an area
                            // that isn't in it throws KeyNotFoundException.
                            AreaMapData BMDMapNodes = AreaMapData.GetInstance();
                            List<MapNode> MapNodes = new List<MapNode>();
                            MapNodes = BMDMapNodes.areaNodes[area];
                            foreach(MapNode MN in MapNodes)
                            {
                                MN.ConnectToBillboardNode(area);
                            }

                            // re-init nodes
                            AreaMapData.GetInstance().InitializeAreaNodes(billboard.ID, true, true);
                        }
                    }

                    // The story is written back after its billboards are reset, so the changes are
                    // kept even if StoryData is a value type.
                    CurrentGameData.StoryDataDict[campaignType] = story;
                }

                // set SkipToken Quantity
                if (CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.SinglePlayerCampaign))
                {
                    // Read, modify and write back, so the reset to zero sticks whether StoryData
                    // is a struct or a class. A campaign that isn't in the dictionary is skipped.
                    var data = CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign];
                    data.SkipTokens = 0;
                    CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign] = data;
                }
                if (CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.MultiPlayerCampaign))
                {
                    var data = CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign];
                    data.SkipTokens = 0;
                    CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign] = data;
                }
            }

            Boolean generatedFromFile = false;
            // The false value is the useResetToVersion argument, so the full set of version
            // upgrades runs on the reset record before validation.
            PostDataLoad(generatedFromFile);
        }

        /// <summary>
        /// Walks every campaign, then every billboard, then every node, and registers each node's
        /// previousBest in LevelRanking under the local player's name, keyed by campaign and level
        /// ID. Scores of zero or less are skipped. The ranking list is not cleared here, so callers
        /// that need a clean list clear it first, as DeviceCreated does.
        /// </summary>
        private static void LoadScoresFromCurrentGameData()
        {
            if (CurrentGameData.StoryDataDict != null)
            {
                foreach (var friendKV in CurrentGameData.StoryDataDict)
                {
                    StoryData story = friendKV.Value;
                    if (story.Billboards.MapDict != null)
                    {
                        foreach (IBillboardMap billboard in story.Billboards.MapDict.Values)
                        {
                            foreach (IBillboardMapNode node in billboard.MapNodes.Values)
                            {
                                int levelID = node.ID;
                                int score = node.previousBest;
                                if (score > 0)
                                {
                                    LevelRanking.AddUpdatePlayer(friendKV.Key, levelID, GlobalSettings.playerName, LevelRanking.PlayerTypeEnum.LocalPlayer, score);
                                }

                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Default overload. It marks the data as new and saves it at once without the saving icon.
        /// </summary>
        private static void InitializeNewData()
        {
            InitializeNewData(true);
        }

        /// <summary>
        /// Replaces the record with a new GameData seeded with default options. Any other code
        /// still holding the old record or its Options keeps pointing at the old objects. Most
        /// defaults are static GlobalSettings values, but the two invention flags come from the
        /// GlobalSettings instance.
        /// </summary>
        private static void InitializeNewData(Boolean saveNewData)
        {
            GlobalSettings gs = GlobalSettings.GetInstance();

            CurrentGameData = new GameData();
            CurrentGameData.Options["musicVolume"] = GlobalSettings.defaultMusicVolume;
            CurrentGameData.Options["soundVolume"] = GlobalSettings.defaultSoundVolume;
            CurrentGameData.Options["infiniteLives"] = GlobalSettings.defaultInfiniteLives;
            CurrentGameData.Options["onetimePulse"] = GlobalSettings.defaultOnetimePulse;
            CurrentGameData.Options["wrapAround"] = GlobalSettings.defaultWrapAround;
            CurrentGameData.Options["energyBarActive"] = GlobalSettings.defaultEnergyBarActive;
            CurrentGameData.Options["energyBarPenalty"] = GlobalSettings.defaultEnergyBarPenalty;
            // These two options are copied from fields on the settings instance, not from static
            // defaults, so they reflect that instance's current state.
            CurrentGameData.Options["inventedEnergySteal"] = gs.inventedEnergySteal;
            CurrentGameData.Options["inventedSticky"] = gs.inventedSticky;
            CurrentGameData.Options["sendPlayerData"] = GlobalSettings.defaultSendData;
            CurrentGameData.Options["vibrationEnabled"] = GlobalSettings.defaultEnableVibration;
            CurrentGameData.Options["fullScreenEnabled"] = GlobalSettings.defaultEnableFullScreenMode;
            // isNewData is set before the save below. When saveNewData is false, neither step runs
            // and the flag keeps its earlier value.
            if (saveNewData)
            {
                GlobalSettings.isNewData = true;
            }
            if (saveNewData)
            {
                Save(false);
            }
        }

        /// <summary>
        /// Repairs a loaded record only when the last session did not record a normal close.
        /// Otherwise it just clears that flag. The passes run in order: unlock the next area after
        /// a fully solved one, unlock the first level and the following levels of enabled areas,
        /// mark story scenes seen from play counts, keep only a node's highest medal, mark credits
        /// seen, drop nodes missing from the level tables, and flag Steam uploads.
        /// </summary>
        public static void ValidateDataStates()
        {
            if (CurrentGameData.GameClosedNormally == false)
            {
                if (CurrentGameData.StoryDataDict != null)
                {
                    // Single & Multiplayer
                    for (int i = 0; i <= 1; i++)
                    {
                        // Only enum values 0 and 1 are visited, so these passes cover exactly the
                        // campaign types with those values.
                        CampaignTypeEnum campaignTypeEnum = (CampaignTypeEnum)i;
                        // Campaigns with no story, or with a null map dictionary, are skipped.
                        if (CurrentGameData.StoryDataDict.ContainsKey(campaignTypeEnum) == false ||
                            CurrentGameData.StoryDataDict[campaignTypeEnum].Billboards.MapDict == null)
                        {
                            continue;
                        }

                        // areas
                        for (int j = (int)Area.AreaOne; j < (int)Area.AreaSix; j++)
                        {
                            // j stops one short of AreaSix, so nextArea is at most AreaSix.
                            // Enabling cascades within one pass. For example, if AreaOne and
                            // AreaTwo are both fully solved, AreaTwo is enabled at j = AreaOne and
                            // AreaThree at the next step. The pass stops at the first missing or
                            // unsolved area.
                            Area currArea = (Area)j;
                            Area nextArea = (Area)(j + 1);

                            if (CurrentGameData.StoryDataDict[campaignTypeEnum].Billboards.MapDict.ContainsKey(currArea) == false)
                            {//without this passed area one, there's probably nothing to unlock.
                                // Areas after a missing one are never looked at, even if they
                                // exist.
                                break;
                            }
                            if (CurrentGameData.StoryDataDict[campaignTypeEnum].Billboards[currArea].AreAllNodesSolved == false)
                            {
                                break;
                            }
                            //if the current is fully unlocked, but the next isn't, unlock it.
                            if (CurrentGameData.StoryDataDict[campaignTypeEnum].Billboards[nextArea].IsEnabled == false)
                            {
                                // The current area is read through the Billboards indexer, but the
                                // next area is enabled through MapDict directly.
                                CurrentGameData.StoryDataDict[campaignTypeEnum].Billboards.MapDict[nextArea].IsEnabled = true;
                            }
                        }
                    }

                    // Single & Multiplayer
                    for (int i = 0; i <= 1; i++)
                    {
                        CampaignTypeEnum campaignTypeEnum = (CampaignTypeEnum)i;
                        if (CurrentGameData.StoryDataDict.ContainsKey(campaignTypeEnum) == false ||
                            CurrentGameData.StoryDataDict[campaignTypeEnum].Billboards.MapDict == null)
                        {
                            continue;
                        }

                        // areas
                        for (int j = (int)Area.AreaOne; j <= (int)Area.AreaSix; j++)
                        {
                            // This pass includes AreaSix and skips missing areas with continue
                            // instead of stopping, so later areas are still checked.
                            Area currArea = (Area)j;

                            //make sure the first level of unlocked areas are accessable.
                            if (CurrentGameData.StoryDataDict[campaignTypeEnum].Billboards.MapDict.ContainsKey(currArea) == false)
                            {
                                continue;
                            }

                            IBillboardMap billboard = CurrentGameData.StoryDataDict[campaignTypeEnum].Billboards.MapDict[currArea];

                            // Single & Multiplayer
                            if (billboard.IsEnabled)
                            {
                                int[] MapNodeIDs;
                                // Level IDs for this area and campaign, in play order. Index 0 is
                                // the area's first level.
                                MapNodeIDs = AreaMapData.AreaLevels.GetLevelsByArea(currArea, campaignTypeEnum);

                                //Unlock the first level of each area
                                if (billboard.MapNodes.ContainsKey(MapNodeIDs[0]) && billboard.MapNodes[MapNodeIDs[0]].isLocked)
                                {
                                    // The first level of an enabled area is always unlocked if its
                                    // node exists.
                                    billboard.MapNodes[MapNodeIDs[0]].isLocked = false;
                                }

                                // A single forward pass unlocks a level when the level before it
                                // is unlocked and solved or skipped. For example, with levels A, B
                                // and C where A is solved and B and C are locked, B unlocks at MN
                                // = 1. At MN = 2, C unlocks only if B is already solved or
                                // skipped, so a chain of solved but locked levels opens in this
                                // one pass.
                                for (int MN = 0, MNCount = MapNodeIDs.Length; MN < MNCount; MN++)
                                {
                                    if (MN == 0)
                                    {   
                                        continue;
                                    }

                                    // When a level or the level before it has no node, only that
                                    // step of the chain is skipped. The next level is still
                                    // compared with its own predecessor.
                                    if (billboard.MapNodes.ContainsKey(MapNodeIDs[MN]) == false ||
                                        billboard.MapNodes.ContainsKey(MapNodeIDs[MN - 1]) == false)
                                    {
                                        continue;
                                    }

                                    IBillboardMapNode thisNode = billboard.MapNodes[MapNodeIDs[MN]];
                                    if (thisNode.isLocked == false)
                                    {
                                        continue;
                                    }

                                    IBillboardMapNode previousNode = billboard.MapNodes[MapNodeIDs[MN - 1]];
                                    // A locked predecessor never unlocks this level, even if it is
                                    // marked solved.
                                    if (previousNode.isLocked == false)
                                    {
                                        //also, if the previous node is actually skipped and not solved, we have to make sure to unlock this node as well.
                                        if (previousNode.isSolved || previousNode.isSkipped)
                                        {
                                            thisNode.isLocked = false;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // play all the email and intro videos that are supposed to be played when converting from <1.1 files

                    // SinglePlayer Done 4
                    // Billboard.Area.AreaOne
                    // MapNodes Level1_1
                    if (CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.SinglePlayerCampaign) &&
                        CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaOne) &&
                        CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaOne].IsEnabled)
                    {
                        // Each seen flag is set when the matching level has been played at least
                        // once, so scenes for levels already reached are not offered again. Flags
                        // are only ever set to true here, never cleared. Because the checks are
                        // nested, an area is only inspected while every earlier area on the chain
                        // is present and enabled.
                        if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaOne].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaOneLevels.SPlevels[0]) &&
                            CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaOne].MapNodes[AreaMapData.AreaLevels.AreaOneLevels.SPlevels[0]].numberOfPlays > 0)
                        {
                            // The first level of AreaOne marks both the intro and the first
                            // tutorial as played.
                            CurrentGameData.Options.SetValue("playedIntroSP", true);
                            CurrentGameData.Options.SetValue("playedTutorial1.1SP", true);
                        }
                        // Billboard.Area.AreaOne
                        // MapNodes Level1_3
                        if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaOne].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaOneLevels.SPlevels[2]) &&
                            CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaOne].MapNodes[AreaMapData.AreaLevels.AreaOneLevels.SPlevels[2]].numberOfPlays > 0)
                        {
                            CurrentGameData.Options.SetValue("playedTutorial1.3SP", true);
                        }

                        // Billboard.Area.AreaTwo
                        if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaTwo) &&
                            CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaTwo].IsEnabled)
                        {
                            // MapNodes Level2_1
                            if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaTwo].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaTwoLevels.SPlevels[0]) &&
                                CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaTwo].MapNodes[AreaMapData.AreaLevels.AreaTwoLevels.SPlevels[0]].numberOfPlays > 0)
                            {
                                // Fixed indexes into SPlevels pick the levels. Index 0 is an
                                // area's first level, so index 3 is the fourth and index 5 is the
                                // sixth.
                                CurrentGameData.Options.SetValue("playedEmail02.01SP", true);
                            }
                            // MapNodes Level2_4
                            if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaTwo].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaTwoLevels.SPlevels[3]) &&
                                CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaTwo].MapNodes[AreaMapData.AreaLevels.AreaTwoLevels.SPlevels[3]].numberOfPlays > 0)
                            {
                                CurrentGameData.Options.SetValue("playedTutorial2.4SP", true);
                            }
                            // MapNodes Level2_6
                            if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaTwo].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaTwoLevels.SPlevels[5]) &&
                                CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaTwo].MapNodes[AreaMapData.AreaLevels.AreaTwoLevels.SPlevels[5]].numberOfPlays > 0)
                            {
                                CurrentGameData.Options.SetValue("playedEmail02.06SP", true);
                            }
                            // Billboard.Area.AreaThree
                            if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaThree) &&
                                CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaThree].IsEnabled)
                            { 
     
                                // MapNodes Level3_1
                                if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaThree].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaThreeLevels.SPlevels[0]) &&
                                    CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaThree].MapNodes[AreaMapData.AreaLevels.AreaThreeLevels.SPlevels[0]].numberOfPlays > 0)
                                {
                                    // AreaThree sets flags from its first, fourth and seventh
                                    // single-player levels.
                                    CurrentGameData.Options.SetValue("playedEmail03.01SP", true);
                                }
                                // MapNodes Level3_4
                                if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaThree].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaThreeLevels.SPlevels[3]) &&
                                    CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaThree].MapNodes[AreaMapData.AreaLevels.AreaThreeLevels.SPlevels[3]].numberOfPlays > 0)
                                {
                                    CurrentGameData.Options.SetValue("playedTutorial3.4SP", true);
                                }
                                // MapNodes Level3_7
                                if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaThree].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaThreeLevels.SPlevels[6]) &&
                                    CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaThree].MapNodes[AreaMapData.AreaLevels.AreaThreeLevels.SPlevels[6]].numberOfPlays > 0)
                                {
                                    CurrentGameData.Options.SetValue("playedEmail03.07SP", true);
                                }
                                // Billboard.Area.AreaFour
                                if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaFour) &&
                                    CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaFour].IsEnabled)
                                { 
                                    // MapNodes Level4_1
                                    if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaFour].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaFourLevels.SPlevels[0]) &&
                                        CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaFour].MapNodes[AreaMapData.AreaLevels.AreaFourLevels.SPlevels[0]].numberOfPlays > 0)
                                    {
                                        // AreaFour sets flags from its first, third and fifth
                                        // single-player levels.
                                        CurrentGameData.Options.SetValue("playedEmail04.01SP", true);
                                    }
                                    // MapNodes Level4_3
                                    if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaFour].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaFourLevels.SPlevels[2]) &&
                                        CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaFour].MapNodes[AreaMapData.AreaLevels.AreaFourLevels.SPlevels[2]].numberOfPlays > 0)
                                    {
                                        CurrentGameData.Options.SetValue("playedEmail04.03SP", true);
                                    }
                                    // MapNodes Level4_5
                                    if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaFour].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaFourLevels.SPlevels[4]) &&
                                        CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaFour].MapNodes[AreaMapData.AreaLevels.AreaFourLevels.SPlevels[4]].numberOfPlays > 0)
                                    {
                                        CurrentGameData.Options.SetValue("playedEmail04.05SP", true);
                                    }
                                    // Billboard.Area.AreaFive
                                    if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaFive) &&
                                        CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaFive].IsEnabled)
                                    {
                                        // MapNodes Level5_1
                                        if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaFive].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaFiveLevels.SPlevels[0]) &&
                                            CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaFive].MapNodes[AreaMapData.AreaLevels.AreaFiveLevels.SPlevels[0]].numberOfPlays > 0)
                                        {
                                            // In AreaFive, only the first level sets a flag, and
                                            // AreaSix is inspected only if AreaFive is enabled.
                                            CurrentGameData.Options.SetValue("playedEmail05.01SP", true);
                                        }
                                        
                                        // Billboard.Area.AreaSix
                                        if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaSix) &&
                                            CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaSix].IsEnabled)
                                        { 
                                            // MapNodes Level6_1
                                            if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaSix].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaSixLevels.SPlevels[0]) &&
                                                CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaSix].MapNodes[AreaMapData.AreaLevels.AreaSixLevels.SPlevels[0]].numberOfPlays > 0)
                                            {
                                                // The last flag in the single-player chain needs
                                                // every area from One to Six to be enabled.
                                                CurrentGameData.Options.SetValue("playedEmail06.01SP", true);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // MultiPlayer Done 5
                    // Billboard.Area.AreaOne
                    if (CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.MultiPlayerCampaign) &&
                        CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaOne) &&
                        CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaOne].IsEnabled)
                    {
                        // MapNodes Level1_1
                        if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaOne].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaOneLevels.MPlevels[0]) && 
                            CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaOne].MapNodes[AreaMapData.AreaLevels.AreaOneLevels.MPlevels[0]].numberOfPlays > 0)
                        {
                            // The multiplayer chain mirrors the single-player one but uses the
                            // MPlevels tables and the MP option names. Its flags never affect the
                            // single-player ones.
                            CurrentGameData.Options.SetValue("playedIntroMP", true);
                            CurrentGameData.Options.SetValue("playedTutorial1.1MP", true);
                        }
                        // MapNodes Level1_3
                        if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaOne].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaOneLevels.MPlevels[2]) &&
                            CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaOne].MapNodes[AreaMapData.AreaLevels.AreaOneLevels.MPlevels[2]].numberOfPlays > 0)
                        {
                            CurrentGameData.Options.SetValue("playedTutorial1.3MP", true);
                        }
                        
                        // Billboard.Area.AreaTwo
                        if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaTwo) &&
                            CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaTwo].IsEnabled)
                        { 
                            // MapNodes Level2_1
                            if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaTwo].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaTwoLevels.MPlevels[0]) &&
                                CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaTwo].MapNodes[AreaMapData.AreaLevels.AreaTwoLevels.MPlevels[0]].numberOfPlays > 0)
                            {
                                CurrentGameData.Options.SetValue("playedEmail02.01MP", true);
                            }
                            // MapNodes Level2_4
                            if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaTwo].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaTwoLevels.MPlevels[3]) &&
                                CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaTwo].MapNodes[AreaMapData.AreaLevels.AreaTwoLevels.MPlevels[3]].numberOfPlays > 0)
                            {
                                CurrentGameData.Options.SetValue("playedTutorial2.4MP", true);
                            }
                            // MapNodes Level2_6
                            if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaTwo].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaTwoLevels.MPlevels[5]) &&
                                CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaTwo].MapNodes[AreaMapData.AreaLevels.AreaTwoLevels.MPlevels[5]].numberOfPlays > 0)
                            {
                                CurrentGameData.Options.SetValue("playedEmail02.06MP", true);
                            }
                            // Billboard.Area.AreaThree
                            if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaThree) &&
                                CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaThree].IsEnabled)
                            {
                                // MapNodes Level3_1
                                if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaThree].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaThreeLevels.MPlevels[0]) &&
                                    CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaThree].MapNodes[AreaMapData.AreaLevels.AreaThreeLevels.MPlevels[0]].numberOfPlays > 0)
                                {
                                    CurrentGameData.Options.SetValue("playedEmail03.01MP", true);
                                }
                                // MapNodes Level3_4
                                if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaThree].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaThreeLevels.MPlevels[3]) &&
                                    CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaThree].MapNodes[AreaMapData.AreaLevels.AreaThreeLevels.MPlevels[3]].numberOfPlays > 0)
                                {
                                    CurrentGameData.Options.SetValue("playedTutorial3.4MP", true);
                                }
                                // MapNodes Level3_7
                                if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaThree].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaThreeLevels.MPlevels[6]) &&
                                    CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaThree].MapNodes[AreaMapData.AreaLevels.AreaThreeLevels.MPlevels[6]].numberOfPlays > 0)
                                {
                                    CurrentGameData.Options.SetValue("playedEmail03.07MP", true);
                                }
                                
                                // Billboard.Area.AreaFour
                                if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaFour) &&
                                    CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaFour].IsEnabled)
                                {
                                    // MapNodes Level4_1
                                    if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaFour].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaFourLevels.MPlevels[0]) &&
                                        CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaFour].MapNodes[AreaMapData.AreaLevels.AreaFourLevels.MPlevels[0]].numberOfPlays > 0)
                                    {
                                        // Index 0 in MPlevels is the area's first multiplayer
                                        // level.
                                        CurrentGameData.Options.SetValue("playedEmail04.01MP", true);
                                    }
                                    // MapNodes Level4_5
                                    if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaFour].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaFourLevels.MPlevels[2]) &&
                                        CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaFour].MapNodes[AreaMapData.AreaLevels.AreaFourLevels.MPlevels[2]].numberOfPlays > 0)
                                    {
                                        // Index 2 is the third multiplayer level of the area. This
                                        // check sets the 04.03 flag.
                                        CurrentGameData.Options.SetValue("playedEmail04.03MP", true);
                                    }
                                    // MapNodes Level4_7
                                    if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaFour].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaFourLevels.MPlevels[4]) &&
                                        CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaFour].MapNodes[AreaMapData.AreaLevels.AreaFourLevels.MPlevels[4]].numberOfPlays > 0)
                                    {
                                        // Index 4 is the fifth multiplayer level of the area. This
                                        // check sets the 04.05 flag.
                                        CurrentGameData.Options.SetValue("playedEmail04.05MP", true);
                                    }
                                    
                                    // Billboard.Area.AreaFive
                                    if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaFive) &&
                                        CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaFive].IsEnabled)
                                    {
                                        // MapNodes Level5_1
                                        if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaFive].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaFiveLevels.MPlevels[0]) &&
                                            CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaFive].MapNodes[AreaMapData.AreaLevels.AreaFiveLevels.MPlevels[0]].numberOfPlays > 0)
                                        {
                                            // In AreaFive, only the first multiplayer level sets a
                                            // flag, and AreaSix is inspected only if AreaFive is
                                            // enabled.
                                            CurrentGameData.Options.SetValue("playedEmail05.01MP", true);
                                        }
                                       
                                        // Billboard.Area.AreaSix
                                        if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaSix) &&
                                            CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaSix].IsEnabled)
                                        {
                                            // MapNodes Level6_1
                                            if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaSix].MapNodes.ContainsKey(AreaMapData.AreaLevels.AreaSixLevels.MPlevels[0]) &&
                                                CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaSix].MapNodes[AreaMapData.AreaLevels.AreaSixLevels.MPlevels[0]].numberOfPlays > 0)
                                            {
                                                CurrentGameData.Options.SetValue("playedEmail06.01MP", true);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Now fix the states of nodes to account for an earlier solve exploit
                    for (int i = 0; i <= 1; i++)
                    {
                        // Each node keeps only its highest medal. For example, gold, silver and
                        // bronze together become gold only, gold with bronze becomes gold only,
                        // and silver with bronze becomes silver only. A node with a single medal
                        // is left as it is. Only node properties change, so enumerating the
                        // dictionaries still works.
                        CampaignTypeEnum campaignTypeEnum = (CampaignTypeEnum)i;
                        if (CurrentGameData.StoryDataDict.ContainsKey(campaignTypeEnum) &&
                            CurrentGameData.StoryDataDict[campaignTypeEnum].Billboards.MapDict != null)
                        {
                            foreach (var mapKvp in CurrentGameData.StoryDataDict[campaignTypeEnum].Billboards.MapDict)
                            {
                                Area area = mapKvp.Key;
                                IBillboardMap billboard = mapKvp.Value;
                                if (billboard.MapNodes != null && billboard.MapNodes.Count > 0)
                                {
                                    foreach (var nodeKvp in billboard.MapNodes)
                                    {
                                        IBillboardMapNode mapNode = nodeKvp.Value;
                                        //earn gold and silver and bronze all cleared up
                                        if (mapNode.earnedGold)
                                        {
                                            if (mapNode.earnedSilver)
                                                mapNode.earnedSilver = false;
                                            if (mapNode.earnedBronze)
                                                mapNode.earnedBronze = false;
                                        }
                                            //earned silver and bronze need to clear up bronze
                                        else if (mapNode.earnedSilver && mapNode.earnedBronze)
                                        {
                                            mapNode.earnedBronze = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // check if credits seen
                    if (CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.SinglePlayerCampaign) &&
                            CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaSix))
                    {
                        // Credits count as seen once every single-player node in AreaSix is
                        // solved. The multiplayer campaign is not checked here.
                        if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards[Area.AreaSix].AreAllNodesSolved)
                        {
                            CurrentGameData.Options.SetValue("creditsShown", true);
                        }
                    }

                    // fix MapNode.ID when older invalid nodes exist in the save
                    for (int i = 0; i <= 1; i++)
                    {
                        CampaignTypeEnum campaignTypeEnum = (CampaignTypeEnum)i;
                        if (CurrentGameData.StoryDataDict.ContainsKey(campaignTypeEnum))
                        {
                            // for each area
                            for (int a = (int)Area.AreaOne; a <= (int)Area.AreaSix; a++)
                            {
                                // Picks the level table for this area and campaign. Value 0 takes
                                // the SP tables and any other value takes the MP tables.
                                int[] UIntArr = null;
                                Area area = (Area)a;

                                switch (area)
                                {
                                    case Area.AreaOne:
                                        if (campaignTypeEnum == CampaignTypeEnum.SinglePlayerCampaign)
                                        {
                                            UIntArr = AreaMapData.AreaLevels.AreaOneLevels.SPlevels;
                                        }
                                        else
                                        {
                                            UIntArr = AreaMapData.AreaLevels.AreaOneLevels.MPlevels;
                                        }
                                        break;
                                    case Area.AreaTwo:
                                        if (campaignTypeEnum == CampaignTypeEnum.SinglePlayerCampaign)
                                        {
                                            UIntArr = AreaMapData.AreaLevels.AreaTwoLevels.SPlevels;
                                        }
                                        else
                                        {
                                            UIntArr = AreaMapData.AreaLevels.AreaTwoLevels.MPlevels;
                                        }
                                        break;
                                    case Area.AreaThree:
                                        if (campaignTypeEnum == CampaignTypeEnum.SinglePlayerCampaign)
                                        {
                                            UIntArr = AreaMapData.AreaLevels.AreaThreeLevels.SPlevels;
                                        }
                                        else
                                        {
                                            UIntArr = AreaMapData.AreaLevels.AreaThreeLevels.MPlevels;
                                        }
                                        break;
                                    case Area.AreaFour:
                                        if (campaignTypeEnum == CampaignTypeEnum.SinglePlayerCampaign)
                                        {
                                            UIntArr = AreaMapData.AreaLevels.AreaFourLevels.SPlevels;
                                        }
                                        else
                                        {
                                            UIntArr = AreaMapData.AreaLevels.AreaFourLevels.MPlevels;
                                        }
                                        break;
                                    case Area.AreaFive:
                                        if (campaignTypeEnum == CampaignTypeEnum.SinglePlayerCampaign)
                                        {
                                            UIntArr = AreaMapData.AreaLevels.AreaFiveLevels.SPlevels;
                                        }
                                        else
                                        {
                                            UIntArr = AreaMapData.AreaLevels.AreaFiveLevels.MPlevels;
                                        }
                                        break;
                                    case Area.AreaSix:
                                        if (campaignTypeEnum == CampaignTypeEnum.SinglePlayerCampaign)
                                        {
                                            UIntArr = AreaMapData.AreaLevels.AreaSixLevels.SPlevels;
                                        }
                                        else
                                        {
                                            UIntArr = AreaMapData.AreaLevels.AreaSixLevels.MPlevels;
                                        }
                                        break;
                                }

                                if (UIntArr != null)
                                {
                                    if (CurrentGameData.StoryDataDict[campaignTypeEnum].Billboards.MapDict.ContainsKey(area))
                                    {
                                        // count
                                        int count = CurrentGameData.StoryDataDict[campaignTypeEnum].Billboards.MapDict[area].MapNodes.Count;

                                        // holder
                                        List<Int32> keysToDestroy = new List<int>();

                                        // for each node
                                        for (int n = (count - 1); n >= 0; n--)
                                        {
                                            // get npc
                                            IBillboardMapNode npc = CurrentGameData.StoryDataDict[campaignTypeEnum].Billboards.MapDict[area].MapNodes.ElementAt(n).Value;

                                            // dne... destroy
                                            if (UIntArr.Contains(npc.ID) == false)
                                            {
                                                // add to list
                                                keysToDestroy.Add(npc.ID);
                                            }
                                        }

                                        // Removal goes by each node's ID. When a dictionary key
                                        // differs from its node's ID, Remove does nothing for that
                                        // entry.
                                        if (keysToDestroy.Count > 0)
                                        {
                                            // for each key to nuke
                                            foreach (Int32 key in keysToDestroy)
                                            {
                                                CurrentGameData.StoryDataDict[campaignTypeEnum].Billboards.MapDict[area].MapNodes.Remove(key);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }


                    // On the Steam host, every validation run asks for saved scores and
                    // achievements to be uploaded. Both flags are set in the same place the
                    // version 4 upgrade sets them.
                    if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
                    {
                        //put the save game data from the 1.0 release onto the Steam leaderboard.
                        GlobalSettings.UpgradeSettings.UploadSavedScoresToSteamHost = true;
                        //Grab the provided achievements from 1.0 for 1.2/1.3.
                        GlobalSettings.UpgradeSettings.UploadAchievementsToSteamHost = true;
                    }
                }
            }
            else
            {//if the game was closed normally last, don't verify anything.
                
                // After a normal close, the flag is cleared instead of validating. Something must
                // set it true again before the next load, or that load will run the repair passes.
                CurrentGameData.GameClosedNormally = false;
            }
        }


        /// <summary>
        /// Adds any missing options with their defaults on every call. When useResetToVersion is
        /// false, it then runs stepwise version upgrades. Each step checks Version &lt; N and
        /// raises Version to N, so a version 1 record passes through steps 2, 3, 4 and 5 in one
        /// call, in that order, and a record at 5 or above skips them all. The steps set
        /// GlobalSettings.UpgradeSettings flags for other code to act on. The version 4 and 5 steps
        /// clear GameClosedNormally, which makes the ValidateDataStates call that follows in
        /// PostDataLoad run its repairs.
        /// </summary>
        private static void VerifyAndUpdateDataVersion(Boolean useResetToVersion)
        {
            //new options start
            if (CurrentGameData.Options.HasEntry("vibrationEnabled") == false)
            {
                // HasEntry only checks that the key exists, so an existing value is kept even if
                // its type can't be parsed later. Those cases fall back to the defaults in the
                // typed getters.
                CurrentGameData.Options.SetValue("vibrationEnabled", GlobalSettings.defaultEnableVibration);
            }

            if (CurrentGameData.Options.HasEntry("fullScreenEnabled") == false)
            {
                CurrentGameData.Options.SetValue("fullScreenEnabled", GlobalSettings.defaultEnableFullScreenMode);
            }
            
            if (CurrentGameData.Options.HasEntry("fullScreenUsesRecommended") == false)
            {
                CurrentGameData.Options.SetValue("fullScreenUsesRecommended", GlobalSettings.defaultFSDisplayAsRecommended);
            }
            if (CurrentGameData.Options.HasEntry("fullScreenResolutionWidth") == false)
            {
                // Unlike the other new options, the resolution defaults are literal values, not
                // GlobalSettings fields.
                CurrentGameData.Options.SetValue("fullScreenResolutionWidth", 1280);
            }
            if (CurrentGameData.Options.HasEntry("fullScreenResolutionHeight") == false)
            {
                CurrentGameData.Options.SetValue("fullScreenResolutionHeight", 1280);
            }
            
            if (CurrentGameData.Options.HasEntry("multiplePlaysEnabled") == false)
            {
                CurrentGameData.Options.SetValue("multiplePlaysEnabled", GlobalSettings.defaultMultiplePlayesEnabled);
            }
            //new options end

            if (CurrentGameData.Options.HasEntry("checkVersion") == false)
            {
                // Added after the block of new options. Like them, it runs whether or not
                // useResetToVersion is set.
                CurrentGameData.Options.SetValue("checkVersion", GlobalSettings.defaultCheckVersion);
            }

			//Only do data updates for the latest game data version for now.
			if (useResetToVersion == false)
			{
				//================================================================
				//Version 2 add multiple play time tracking.
				if (CurrentGameData.Version < 2f)
				{
					// The version 2 step only raises the version and sets UpgradeFrom1To2. Any
					// data work for that upgrade is left to whatever reads the flag.
					CurrentGameData.Version = 2f;
                    GlobalSettings.UpgradeSettings.UpgradeFrom1To2 = true;
				}
				//================================================================
				//Version 3 add Billboard 4 data usage for single player campaign.
				if (CurrentGameData.Version < 3f)
				{
					// The version 3 step sets UpgradeFrom2To3 and, for each campaign, enables
					// AreaFive when every node in AreaFour is solved. A campaign with no AreaFour
					// or AreaFive entry is left unchanged.
					CurrentGameData.Version = 3f;
					GlobalSettings.UpgradeSettings.UpgradeFrom2To3 = true;
					// start data additions and conversions
					if (CurrentGameData.StoryDataDict != null)
					{
						// Unlock 5th Billboard if necessary
						if (CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.SinglePlayerCampaign) &&
							CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaFour))
						{
							if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaFour].AreAllNodesSolved)
							{
								if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaFive))
								{
									CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict[Area.AreaFive].IsEnabled = true;
								}
							}
						}
						if (CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.MultiPlayerCampaign) &&
							CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaFour))
						{
							if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaFour].AreAllNodesSolved)
							{
								if (CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaFive))
								{
									CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict[Area.AreaFive].IsEnabled = true;
								}
							}
						}
					}
					// end data additions and conversions
				}
				//================================================================
				//new achievements in 1.2.
				if (CurrentGameData.Version < 4f)
				{
					// The version 4 step flags the Steam uploads on the Steam host and checks
					// saves that used the unlock6WithCheat option. It ends by clearing
					// GameClosedNormally so the following validation runs.
					CurrentGameData.Version = 4f;
					if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
					{
						//Grab the provided achievements from 1.0 for 1.2/1.3.
						GlobalSettings.UpgradeSettings.UploadAchievementsToSteamHost = true;
						//put the save game data from the 1.0 release onto the Steam leaderboard.
						GlobalSettings.UpgradeSettings.UploadSavedScoresToSteamHost = true;
					}
					//================================================================
					//if there's a cheat set to complete the game, we want to run some validation.
					if (GetGameOptionBool("unlock6WithCheat", false) && CurrentGameData.StoryDataDict != null)
					{
						//this internal bool is used to stop us from checking for the multiplayer data if 
						//the single player data is already passing the requirement (like if you have data in both).
						Boolean mpCheckComplete = false;
						// Single player is checked first. When it already has AreaFive and AreaSix
						// fully solved, the flags are set and the multiplayer check is skipped.
						if (CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.SinglePlayerCampaign) &&
							CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaSix))
						{
							if (CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards[Area.AreaSix].AreAllNodesSolved &&
								CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards[Area.AreaFive].AreAllNodesSolved)
							{
								SetGameOption("creditsShown", true);
								SetGameOption("cotVideoPlayed", true);
								mpCheckComplete = true;
							}
						}
						if (mpCheckComplete == false && CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.MultiPlayerCampaign) &&
							CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict.ContainsKey(Area.AreaSix) &&
							CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards[Area.AreaSix].AreAllNodesSolved &&
							CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards[Area.AreaFive].AreAllNodesSolved)
						{
							SetGameOption("creditsShown", true);
							SetGameOption("cotVideoPlayed", true);
						}
					}
					//================================================================
					CurrentGameData.GameClosedNormally = false;
				}

                if (CurrentGameData.Version < 5f)
                {
                    // The version 5 step moves SkipReminderMessageShown from the global options
                    // into the single-player story options. The story value is overwritten only if
                    // that story already has the entry. The global entry is removed in every case,
                    // so when the story lacks the entry the global value is dropped.
                    CurrentGameData.Version = 5f;
                    CurrentGameData.GameClosedNormally = false;
                    if (CurrentGameData.Options.HasEntry("SkipReminderMessageShown"))
                    {
                        if (CurrentGameData.StoryDataDict != null &&
                            CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.SinglePlayerCampaign))
                        {
                            NameValuePairData options = CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Options;
                            if (options.HasEntry("SkipReminderMessageShown"))
                            {
                                NameValuePairData optionsReference = CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Options;
                                optionsReference.SetValue("SkipReminderMessageShown",GetGameOptionBool("SkipReminderMessageShown"));
                            }

                        }
                        CurrentGameData.Options.RemoveEntry("SkipReminderMessageShown");
                    }
                }

                //!!!!IMPORTANT: do not set the version to 1.2 here, do it up at 4.  Cannot upgrade new verion style (3.0) to new 1.2 style data

            }
        
        }


        /// <summary>
        /// Default post-load path, which runs the full set of version upgrades.
        /// </summary>
        private static void PostDataLoad()
        {
            const bool useResetToVersion = false;
            PostDataLoad(useResetToVersion);
        }

        /// <summary>
        /// Upgrades run before validation, because the upgrades can clear GameClosedNormally and so
        /// force validation of the same record. Music and sound volumes are applied to the audio
        /// engine's "Music" and "Sounds" categories, falling back to defaults when the stored value
        /// is missing or can't be parsed. isInitalized is set last, so if any earlier step throws,
        /// the flag stays false and the next Initialize loads again.
        /// </summary>
        private static void PostDataLoad(bool useResetToVersion)
        {
            VerifyAndUpdateDataVersion(useResetToVersion);
            ValidateDataStates();
            if (GameAudio.AudioEnabled && GameAudio.engine != null)
            {
                GameAudio.engine.GetCategory("Music").SetVolume(GetGameOptionFloat("musicVolume", GlobalSettings.defaultMusicVolume));
                GameAudio.engine.GetCategory("Sounds").SetVolume(GetGameOptionFloat("soundVolume", GlobalSettings.defaultSoundVolume));
            }
            isInitalized = true;
        }

        /// <summary>
        /// Returns "Not Initalized" when the record compares equal to a newly built GameData, and
        /// the record's own ToString text otherwise.
        /// </summary>
        public static String GetXmlAsString()
        {
            if (CurrentGameData.Equals(new GameData()) == false)
            {
                return CurrentGameData.ToString();
            }
            return "Not Initalized";
        }
        #endregion

        #region general functions

        #region billboards
        /// <summary>
        /// Adds the map only when the campaign already has a story. Otherwise the call does nothing
        /// and gives no error.
        /// </summary>
        public static void AddBillboardMap(CampaignTypeEnum campaignType, BillboardMap Map)
        {
            if (CurrentGameData.StoryDataDict.ContainsKey(campaignType))
            {
                Billboards billboards = CurrentGameData.StoryDataDict[campaignType].Billboards;
                billboards.AddMap(Map);
            }
        }

        /// <summary>
        /// Adds the node to the given area only when the campaign already has a story. Otherwise
        /// the call does nothing.
        /// </summary>
        public static void AddBillboardMapNode(CampaignTypeEnum campaignType, Area BillboardMapArea, BillboardMapNode MapNode)
        {
            if (CurrentGameData.StoryDataDict.ContainsKey(campaignType))
            {
                Billboards billboards = CurrentGameData.StoryDataDict[campaignType].Billboards;
                billboards.AddMapNode(BillboardMapArea, MapNode);
            }
        }

        #endregion

        #endregion

        #region I/O Routines

        /// <summary>
        /// Default save, which shows the saving icon.
        /// </summary>
        public static void Save()
        {
            Save(true);
        }

        /// <summary>
        /// Serializes the whole record on the calling thread, so the bytes are a snapshot taken
        /// when Save was called. On PC the write runs on a new thread that is not joined, so Save
        /// returns before the write finishes. On Steam the write is synchronous and the icon is
        /// hidden straight afterwards. Any other host type serializes the record but writes
        /// nothing.
        /// </summary>
        public static void Save(bool showSavingIcon)
        {
            if (showSavingIcon)
            {
                CommonScreenLoads.ShowSavingIcon();
            }
			Thread trd = null;
            // The timestamp is set before serializing, so the stored copy includes it.
            CurrentGameData.LastTimePlayed = DateTime.Now;

            BF = new BinaryFormatter();
            MemoryStream memStream = new MemoryStream();
            BF.Serialize(memStream, CurrentGameData);
            memStream.Position = 0;
            // The buffer is sized to the whole stream. A MemoryStream returns all the bytes asked
            // for in one Read, so a single call fills the buffer.
            Byte[] buffer = new Byte[memStream.Length];
            memStream.Read(buffer, 0, (Int32)memStream.Length);
            memStream.Close();//close the memory stream

            if (GlobalSettings.gameHostType == GameHostTypeEnum.PC)
            {
                trd = new Thread(StoredData.UpdateBinaryData);
                // The worker gets the slot, the bytes and a start time, so elapsed time can be
                // measured from the start of the write.
                trd.Start(new StoredData.BinaryThreadSaveData(GlobalSettings.saveSlotNumber, buffer, DateTime.Now));
            }
            else if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
            {
                // This call blocks until the Steam store takes the bytes. The icon is then hidden
                // at once, without the minimum display time.
                StoredData.SteamStoredData.Save(buffer);
                CommonScreenLoads.HideSavingIcon();
            }

            UpdateGameStats();
        }

        /// <summary>
        /// Called at the end of every Save and currently does nothing.
        /// </summary>
        private static void UpdateGameStats()
        {
        }

        /// <summary>
        /// Works out how long the save took from TSD.StartTime. Under 500 ms, it sleeps on the
        /// calling thread for the remainder before hiding the icon. For example, a save started 120
        /// ms ago sleeps 380 ms.
        /// </summary>
        public static void SaveDone(StoredData.ThreadSaveData TSD)
        {
            TimeSpan SaveTotalTime = DateTime.Now.Subtract(TSD.StartTime);
            if (SaveTotalTime.TotalMilliseconds < SAVE_ICON_MINSHOWTIME)
            {
                //If we've got some extra time, let's get this sucker done so we don't have to deal with BeingSaved logic.
                Thread.Sleep(SAVE_ICON_MINSHOWTIME - SaveTotalTime.Milliseconds);
            }
            CommonScreenLoads.HideSavingIcon();
        }

        /// <summary>
        /// Same timing rule for binary saves: a save that took 450 ms holds the icon for another 50
        /// ms before hiding it.
        /// </summary>
        public static void BinarySaveDone(StoredData.BinaryThreadSaveData TSD)
        {
            TimeSpan SaveTotalTime = DateTime.Now.Subtract(TSD.StartTime);
            if (SaveTotalTime.TotalMilliseconds < SAVE_ICON_MINSHOWTIME)
            {
                //If we've got some extra time, let's get this sucker done so we don't have to deal with BeingSaved logic.
                Thread.Sleep(SAVE_ICON_MINSHOWTIME - SaveTotalTime.Milliseconds);
            }
            CommonScreenLoads.HideSavingIcon();
        }

        /// <summary>
        /// Signature with a slot number and string data. Here it only types the callback stored in
        /// AsyncSaveData.
        /// </summary>
        private delegate bool SaveDelegate(Int32 SlotNumber, String Data);
        /// <summary>
        /// Bundles a save's start time and callback so they can travel as the async state of an
        /// asynchronous save.
        /// </summary>
        private struct AsyncSaveData
        {
            private DateTime _StartTime;
            private SaveDelegate _CallbackMethod;


            public AsyncSaveData(DateTime StartTime, SaveDelegate CallbackMethod)
            {
                _StartTime = StartTime;
                _CallbackMethod = CallbackMethod;
            }

            public DateTime StartTime
            {
                get { return _StartTime; }
                set { _StartTime = value; }
            }

            public SaveDelegate CallbackMethod
            {
                get { return _CallbackMethod; }
                set { _CallbackMethod = value; }
            }
        }
        /// <summary>
        /// Expects Result to be a Task of bool whose AsyncState is an AsyncSaveData, and either
        /// cast throws otherwise. Reading Result blocks until the task finishes and rethrows its
        /// failure wrapped in an AggregateException. After that, the same minimum icon time applies
        /// as in the other done callbacks.
        /// </summary>
        private static void SaveDone(IAsyncResult Result)
        {
            IAsyncResult SaveResult = Result;
            AsyncSaveData ASD = (AsyncSaveData)SaveResult.AsyncState;

            Boolean ReturnValue = ((System.Threading.Tasks.Task<bool>)SaveResult).Result;

            TimeSpan SaveTotalTime = DateTime.Now.Subtract(ASD.StartTime);
            if (SaveTotalTime.TotalMilliseconds < SAVE_ICON_MINSHOWTIME)
            {
                //If we've got some extra time, let's get this sucker done so we don't have to deal with BeingSaved logic.
                Thread.Sleep(SAVE_ICON_MINSHOWTIME - SaveTotalTime.Milliseconds);
            }
            CommonScreenLoads.HideSavingIcon();
        }

        #endregion

        #region option functions
        /// <summary>
        /// A null value is ignored, so an option can't be cleared through this method and its old
        /// value stays. Any other value adds the key or replaces it.
        /// </summary>
        public static void SetGameOption(String OptionName, Object OptionValue)
        {
            if (OptionValue != null)
            {
                CurrentGameData.Options[OptionName] = OptionValue;
            }
        }
        /// <summary>
        /// SetValue's return is assigned back to Options and the story is written back under its
        /// key, so the change is kept even if these are value types. A campaign with no story is
        /// ignored.
        /// </summary>
        public static void SetStoryOption(CampaignTypeEnum campaignType, String OptionName, Object OptionValue)
        {
            if (CurrentGameData.StoryDataDict.ContainsKey(campaignType))
            {
                StoryData data = CurrentGameData.StoryDataDict[campaignType];
                data.Options = data.Options.SetValue(OptionName, OptionValue);
                CurrentGameData.StoryDataDict[campaignType] = data;
            }
        }
        /// <summary>
        /// Unlike SetGameOption, this passes null values through and does no existence check.
        /// TerritoryData and its Options must already exist.
        /// </summary>
        public static void SetTerritoryOption(String OptionName, Object OptionValue)
        {
            CurrentGameData.TerritoryData.Options.AddNVPair(new NameValuePair((OptionName), OptionValue));
        }
        /// <summary>
        /// A missing or unreadable option reads as 0.
        /// </summary>
        public static float GetGameOptionFloat(String OptionName)
        {
            return GetGameOptionFloat(OptionName, 0.0f);
        }
        /// <summary>
        /// The stored object is turned into text and parsed with float.TryParse, so floats, ints
        /// and numeric strings all work. For example, 0.75f becomes "0.75", which parses to 0.75,
        /// while true becomes "True", which fails to parse and returns the default. Both the text
        /// conversion and the parse use the current culture.
        /// </summary>
        public static float GetGameOptionFloat(String OptionName, float DefaultValue)
        {
            Object TempOption = null;
            if (CurrentGameData.Options.TryGetValue(OptionName, out TempOption))
            {
                if (TempOption != null)
                {
                    String stringOption = String.Empty;
                    try
                    {
                        stringOption = TempOption.ToString();
                    }
                    catch (Exception)
                    {
                        return DefaultValue;
                    }
                    float returnValue = 0.0f;
                    if (float.TryParse(stringOption, out returnValue))
                    {
                        return returnValue;
                    }
                }
                return DefaultValue;
            }
            return DefaultValue;
        }

        /// <summary>
        /// Parses the option's text as an integer. For example, a stored 7 or "7" gives 7, while a
        /// stored 0.5f gives "0.5", which fails to parse and returns the default.
        /// </summary>
        public static Int32 GetGameOptionInt(String OptionName, Int32 DefaultValue)
        {
            Object TempOption = null;
            if (CurrentGameData.Options.TryGetValue(OptionName, out TempOption))
            {
                if (TempOption != null)
                {
                    String stringOption = String.Empty;
                    try
                    {
                        stringOption = TempOption.ToString();
                    }
                    catch (Exception)
                    {
                        return DefaultValue;
                    }
                    int returnValue = 0;
                    if (Int32.TryParse(stringOption, out returnValue))
                    {
                        return returnValue;
                    }
                }
                return DefaultValue;
            }
            return DefaultValue;
        }
        /// <summary>
        /// Stored DateTime values go through ToString and then DateTime.TryParse, so fractions of a
        /// second are lost and the format follows the current culture on both sides.
        /// </summary>
        public static DateTime GetGameOptionDateTime(String OptionName, DateTime DefaultValue)
        {
            Object TempOption = null;
            if (CurrentGameData.Options.TryGetValue(OptionName, out TempOption))
            {
                if (TempOption != null)
                {
                    String stringOption = String.Empty;
                    try
                    {
                        stringOption = TempOption.ToString();
                    }
                    catch (Exception)
                    {
                        return DefaultValue;
                    }
                    DateTime returnValue = DateTime.MinValue;
                    if (DateTime.TryParse(stringOption, out returnValue))
                    {
                        return returnValue;
                    }
                }
                return DefaultValue;
            }
            return DefaultValue;
        }
        /// <summary>
        /// A missing or unreadable option reads as false.
        /// </summary>
        public static bool GetGameOptionBool(String OptionName)
        {
            return GetGameOptionBool(OptionName, false);
        }
        /// <summary>
        /// Convert.ToBoolean returns a stored bool as it is, reads "true" or "false" text in any
        /// case, and treats non-zero numbers as true. For example, a stored 1 gives true. Text such
        /// as "yes" throws, which is caught and returns the default, and a stored null also returns
        /// the default.
        /// </summary>
        public static bool GetGameOptionBool(String OptionName, bool DefaultValue)
        {
            Object TempOption = null;
            Boolean returnValue;
            if (CurrentGameData.Options.TryGetValue(OptionName, out TempOption))
            {
                if (TempOption != null)
                {
                    try
                    {
                        returnValue = Convert.ToBoolean(TempOption);
                    }
                    catch (Exception)
                    {
                        returnValue = DefaultValue;
                    }
                }
                else
                {
                    return DefaultValue;
                }
            }
            else
            {
                return DefaultValue;
            }
            return returnValue;

        }
        #endregion

        #region Leaderboard Helper
        /// <summary>
        /// Reads a slot into a separate GameData for leaderboard use. The binary path leaves
        /// CurrentGameData unchanged. If the binary parse fails, slot 0 is read as XML and the
        /// result is built through CurrentGameData.UpdateFromXml. On false, gameData is a new,
        /// empty GameData.
        /// </summary>
        public static Boolean TryGetGameData(int SlotNumber, out GameData gameData)
        {
            gameData = new GameData();

            byte[] fileData = StoredData.GetBinaryFileContents(SlotNumber);
            if (fileData != null)
            {
                BF = new BinaryFormatter();
                MemoryStream memStream = new MemoryStream();
                memStream.Write(fileData, 0, fileData.Length);
                memStream.Position = 0;
                try
                {
                    gameData = (GameData)BF.Deserialize(memStream);
                    return true;
                }
                catch (Exception)
                {
                    try
                    {
                        // The fallback always reads slot 0, whatever SlotNumber was requested.
                        var doc = StoredData.GetFileContents(0);
                        if (doc != null)
                        {
                            gameData = CurrentGameData.UpdateFromXml(doc);
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch (Exception)
                    { }
                    // Any exception in the XML fallback is swallowed and reported as false, the
                    // same result as a slot with no data at all.
                    return false;
                }
                finally
                {//close the memory stream
                    memStream.Close();
                }
            }
            return false;
        }

        #endregion
    }
}

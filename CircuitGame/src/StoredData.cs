namespace CircuitGame
{
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Storage;
    #if XBOX360 || WINDOWS
    using Microsoft.Xna.Framework.GamerServices;
    #endif
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.IO;
    using System.Text;

    public static class StoredData
    {
        #region Fields

        private static StorageDevice Device;
        private static StorageContainer Container;

        const string PATH_DATA = "PlayerData";//Path for all save data under Data Folder
        public const int MAX_SLOTS = 3;//Max Save Slots

        #endregion

        #region Public/External Interface Methods

        //Set Storage Devive
        public static bool SetStorageDevice(bool callDeviceCreatedCallBack)
        {
            if (Container == null)
            {
                AsyncCallback callback = new AsyncCallback(StorageDeviceSelected);
                StorageDevice.BeginShowSelector(callback, callDeviceCreatedCallBack);
            }
            else
            {
                if (callDeviceCreatedCallBack == true)
                {
                    DataManagement.DeviceCreated();
                }
            }

            return true;
        }

        //Set Storage Devive
        //This is for conversion only
        public static bool SetStorageDeviceForConversion(ConversionRequestData requestData)
        {
            if (Container == null)
            {
                AsyncCallback callback = new AsyncCallback(StorageDeviceSelectedForConversion);
                StorageDevice.BeginShowSelector(callback, requestData);
            }
            else
            {
                DataManagement.DeviceCreatedForConversion(requestData);
            }

            return true;
        }

        //Create UserData xml file on a slot
        public static bool CreateUserDataFile(int SlotNumber)
        {
            try
            {

                if (Container != null)
                {
                    if (!Container.DirectoryExists(PATH_DATA))
                    {
                        Container.CreateDirectory(PATH_DATA);
                    }

                    string fileName = ConvertSlotToFileName(SlotNumber);
                    fileName = PATH_DATA + @"\" + fileName;

                    if (!Container.FileExists(fileName))
                    {
                        Stream stream = Container.CreateFile(fileName);
                        stream.Close();

                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    throw new Exception("CreateUserDataFile was called before the container was set");
                }
            }
            catch (Exception)
            {
                return false;
            }

        }

        //Get File Contents
        public static XDocument GetFileContents(int SlotNumber)
        {
            string fileName = ConvertSlotToFileName(SlotNumber);
            fileName = PATH_DATA + @"\" + fileName;

            if (Container.FileExists(fileName))
            {
                Stream stream = Container.OpenFile(fileName, FileMode.Open);

                XDocument xDoc = null;

                try
                {
                    xDoc = XDocument.Load(stream);
                    return xDoc;
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    stream.Close();
                }
            }
            else
            {
                throw new Exception(fileName + " doesn't exist!");
            }
        }

        //Get Binary File Contents
        public static byte[] GetBinaryFileContents(int SlotNumber)
        {
            if (Container != null)
            {
                string fileName = ConvertSlotToFileName(SlotNumber);
                fileName = PATH_DATA + @"\" + fileName;

                if (Container.FileExists(fileName))
                {
                    Stream stream = null;

                    try
                    {
                        stream = Container.OpenFile(fileName, FileMode.Open);

                        byte[] data = new byte[stream.Length];

                        stream.Read(data, 0, data.Length);

                        return data;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                    finally
                    {
                        if (stream != null)
                            stream.Close();
                    }
                }
            }

            return null;
        }

        public static void UpdateData(object Data)
        {
            ThreadSaveData saveData = (ThreadSaveData)Data;

            UpdateData(saveData.slot, saveData.data);

            DataManagement.SaveDone(saveData);
        }

        //Update UserData xml file on a slot
        public static bool UpdateData(int SlotNumber, string Data)
        {
            try
            {
                string fileName = ConvertSlotToFileName(SlotNumber);
                fileName = PATH_DATA + @"\" + fileName;

                if (Container.FileExists(fileName))
                {
                    Stream stream = Container.OpenFile(fileName, FileMode.Create);

                    System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
                    byte[] buffer = encoding.GetBytes(Data);
                    stream.Write(buffer, 0, buffer.Length);

                    stream.Close();

                    return true;
                }
                else
                {
                    throw new Exception(fileName + " doesn't exist!");
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void UpdateBinaryData(object Data)
        {
            BinaryThreadSaveData saveData = (BinaryThreadSaveData)Data;

            UpdateBinaryData(saveData.slot, saveData.data);

            DataManagement.BinarySaveDone(saveData);
        }

        //Update binary data file on a slot
        public static bool UpdateBinaryData(int SlotNumber, byte[] data)
        {
            if (Container != null)
            {
                try
                {
                    string fileName = ConvertSlotToFileName(SlotNumber);
                    fileName = PATH_DATA + @"\" + fileName;

                    if (Container.FileExists(fileName))
                    {
                        Stream stream = Container.OpenFile(fileName, FileMode.Create);

                        stream.Write(data, 0, data.Length);

                        stream.Close();

                        return true;
                    }
                    else
                    {
                        throw new Exception(fileName + " doesn't exist!");
                    }
                }
                catch (Exception)
                {
                    return false;
                }

            }

            return false;
        }

        //Get Full Empty Slots
        public static int[] GetEmptySlots()
        {
            try
            {
                List<int> emptySlots = new List<int>();
                for (int i = 0; i < MAX_SLOTS; i++)
                {

                    string fileName = ConvertSlotToFileName(i);
                    fileName = PATH_DATA + @"\" + fileName;

                    if (!Container.FileExists(fileName))
                    {
                        emptySlots.Add(i);
                    }
                }

                return emptySlots.ToArray();
            }
            catch (Exception)
            {

                throw;
            }

        }

        //Get All Slot Info
        public static SaveSlotInfo[] GetAllSlotInfo()
        {
            try
            {
                List<SaveSlotInfo> saveSlotInfo = new List<SaveSlotInfo>();
                for (int i = 0; i < MAX_SLOTS; i++)
                {
                    string fileName = ConvertSlotToFileName(i);
                    fileName = PATH_DATA + @"\" + fileName;

                    if (!Container.FileExists(fileName))
                    {
                        saveSlotInfo.Add(new SaveSlotInfo());
                        continue;
                    }

                    SaveSlotInfo slotInfo;
                    if (TryGetSlotInfo(i, out slotInfo))
                    {
                        saveSlotInfo.Add(slotInfo);
                    }
                    else
                    {
                        saveSlotInfo.Add(new SaveSlotInfo());
                    }

                }

                return saveSlotInfo.ToArray();

            }
            catch (Exception)
            {

                throw;
            }


        }

        public static bool TryGetFileInfo(int SlotNumber, out DateTime lastUpdateDate)
        {
            lastUpdateDate = DateTime.MinValue;

            if (Container != null)
            {
                string fileName = ConvertSlotToFileName(SlotNumber);
                fileName = PATH_DATA + @"\" + fileName;

                if (Container.FileExists(fileName))
                {
                    lastUpdateDate = File.GetLastWriteTime(fileName);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        //Get Slot Info
        public static bool TryGetSlotInfo(int SlotNumber, out SaveSlotInfo saveSlotInfo)
        {
            saveSlotInfo = new SaveSlotInfo();
            if (SlotNumber < 0 || SlotNumber >= MAX_SLOTS)
            {
                throw new Exception("The provided slot number (" + SlotNumber + ") is invalid.  Be sure it's >= 0 and <= " + (MAX_SLOTS - 1) + ".");
            }

            GameData gameData = new GameData();

            if (DataManagement.TryGetGameData(SlotNumber, out gameData) == true)
            {
                //Need these for saveslotinfo:
                float totalSPScore = 0;
                float totalMPScore = 0;
                int medalCountSPGold = 0;
                int medalCountSPSilver = 0;
                int medalCountSPBronze = 0;
                int medalCountMPGold = 0;
                int medalCountMPSilver = 0;
                int medalCountMPBronze = 0;

                if (gameData.StoryDataDict != null)
                {
                    if (gameData.StoryDataDict.ContainsKey(CampaignTypeEnum.SinglePlayerCampaign))
                    {

                        gameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].UpdateCalculations();

                        totalSPScore = gameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.totalEnergyAmountStatic;
                        medalCountSPGold = gameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.totalGoldMedalsStatic;
                        medalCountSPSilver = gameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.totalSilverMedalsStatic;
                        medalCountSPBronze = gameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.totalBronzeMedalsStatic;

                    }

                    if (gameData.StoryDataDict.ContainsKey(CampaignTypeEnum.MultiPlayerCampaign))
                    {

                        gameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].UpdateCalculations();

                        totalMPScore = gameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.totalEnergyAmountStatic;
                        medalCountMPGold = gameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.totalGoldMedalsStatic;
                        medalCountMPSilver = gameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.totalSilverMedalsStatic;
                        medalCountMPBronze = gameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.totalBronzeMedalsStatic;

                    }

                }

                saveSlotInfo = new SaveSlotInfo(SlotStatusEnum.Used, gameData.LastTimePlayed, totalSPScore, totalMPScore, medalCountSPGold, medalCountSPSilver, medalCountSPBronze, medalCountMPGold, medalCountMPSilver, medalCountMPBronze);

                return true;
            }

            return false;
        }

        //Delete Slot
        public static bool DeleteSlotData(int SlotNumber)
        {
            try
            {
                if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
                {
                    GameStateData.HostInterface.SteamFileSystem.DeleteFile("User.dat");
                    return true;
                }

                if (Container != null)
                {
                    string fileName = ConvertSlotToFileName(SlotNumber);
                    fileName = PATH_DATA + @"\" + fileName;

                    if (Container.FileExists(fileName))
                    {
                        Container.DeleteFile(fileName);
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;


        }

        #endregion

        #region Private Methods

        private static string ConvertSlotToFileName(int SlotNumber)
        {
            return "UserSlot" + SlotNumber.ToString() + ".xml";
        }

        #endregion

        #region Async Methods

        private static void StorageDeviceSelected(IAsyncResult result)
        {
            if (result != null)
            {
                if (result.IsCompleted == true)
                {
                    Device = StorageDevice.EndShowSelector(result);
                    Device.BeginOpenContainer("CircuitGameData", new AsyncCallback(ContainerOpenDeviceSelected), result.AsyncState);
                }
            }
        }

        private static void StorageDeviceSelectedForConversion(IAsyncResult result)
        {
            if (result != null)
            {
                if (result.IsCompleted == true)
                {
                    Device = StorageDevice.EndShowSelector(result);
                    Device.BeginOpenContainer("CircuitGameData", new AsyncCallback(ContainerOpenDeviceSelectedForConversion), result.AsyncState);
                }
            }
        }

        private static void ContainerOpenDeviceSelected(IAsyncResult result)
        {
            try
            {
                if (result != null)
                {
                    if (result.IsCompleted == true)
                    {
                        Container = Device.EndOpenContainer(result);
                    }
                }

                bool callDeviceCreatedCallBack = true;
                bool.TryParse(result.AsyncState.ToString(), out callDeviceCreatedCallBack);

                if (callDeviceCreatedCallBack == true)
                {
                    DataManagement.DeviceCreated();
                }


            }
            catch (Exception)
            {
                throw;
            }
        }

        private static void ContainerOpenDeviceSelectedForConversion(IAsyncResult result)
        {
            try
            {
                if (result != null)
                {
                    if (result.IsCompleted == true)
                    {
                        Container = Device.EndOpenContainer(result);
                    }
                }

                DataManagement.DeviceCreatedForConversion((StoredData.ConversionRequestData)result.AsyncState);

            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region Structs

        public struct SaveSlotInfo
        {
            SlotStatusEnum _slotStatus;
            DateTime _lastFileUpdate;
            float _totalSPScore;
            float _totalMPScore;
            int _medalCountSPGold;
            int _medalCountSPSilver;
            int _medalCountSPBronze;
            int _medalCountMPGold;
            int _medalCountMPSilver;
            int _medalCountMPBronze;

            public SaveSlotInfo(SlotStatusEnum slotStatus)
                : this(slotStatus, DateTime.MinValue, 0, 0, 0, 0, 0, 0, 0, 0)
            {
            }

            public SaveSlotInfo(SlotStatusEnum slotStatus, DateTime lastFileUpdate, float totalSPScore, float totalMPScore, int medalCountSPGold, int medalCountSPSilver, int medalCountSPBronze, int medalCountMPGold, int medalCountMPSilver, int medalCountMPBronze)
            {
                this._slotStatus = slotStatus;
                this._lastFileUpdate = lastFileUpdate;
                this._totalSPScore = totalSPScore;
                this._totalMPScore = totalMPScore;
                this._medalCountSPGold = medalCountSPGold;
                this._medalCountSPSilver = medalCountSPSilver;
                this._medalCountSPBronze = medalCountSPBronze;
                this._medalCountMPGold = medalCountMPGold;
                this._medalCountMPSilver = medalCountMPSilver;
                this._medalCountMPBronze = medalCountMPBronze;
            }

            #region Public Properties

            public SlotStatusEnum slotStatus
            {
                get { return this._slotStatus; }
                set { this._slotStatus = value; }
            }

            public DateTime lastFileUpdate
            {
                get { return this._lastFileUpdate; }
                set { this._lastFileUpdate = value; }
            }

            public float totalSPScore
            {
                get { return this._totalSPScore; }
                set { this._totalSPScore = value; }
            }

            public float totalMPScore
            {
                get { return this._totalMPScore; }
                set { this._totalMPScore = value; }
            }

            public int medalCountSPGold
            {
                get { return this._medalCountSPGold; }
                set { this._medalCountSPGold = value; }
            }

            public int medalCountSPSilver
            {
                get { return this._medalCountSPSilver; }
                set { this._medalCountSPSilver = value; }
            }

            public int medalCountSPBronze
            {
                get { return this._medalCountSPBronze; }
                set { this._medalCountSPBronze = value; }
            }

            public int medalCountMPGold
            {
                get { return this._medalCountMPGold; }
                set { this._medalCountMPGold = value; }
            }

            public int medalCountMPSilver
            {
                get { return this._medalCountMPSilver; }
                set { this._medalCountMPSilver = value; }
            }

            public int medalCountMPBronze
            {
                get { return this._medalCountMPBronze; }
                set { this._medalCountMPBronze = value; }
            }

            #endregion
        }

        public struct ConversionRequestData
        {
            public GameHostTypeEnum hostType;
            public bool convertIfNew;

            public ConversionRequestData(GameHostTypeEnum hostType, bool convertIfNew)
            {
                this.hostType = hostType;
                this.convertIfNew = convertIfNew;
            }
        }

        public struct ThreadSaveData
        {
            int _slot;
            string _data;
            DateTime _StartTime;

            public int slot
            {
                get { return this._slot; }
                set { this._slot = value; }
            }

            public string data
            {
                get { return this._data; }
                set { this._data = value; }
            }

            public DateTime StartTime
            {
                get { return this._StartTime; }
                set { this._StartTime = value; }
            }

            public ThreadSaveData(int slot, string data, DateTime StartTime)
            {
                this._slot = slot;
                this._data = data;
                this._StartTime = StartTime;
            }
        }

        public struct BinaryThreadSaveData
        {
            int _slot;
            byte[] _data;
            DateTime _StartTime;

            public int slot
            {
                get { return this._slot; }
                set { this._slot = value; }
            }

            public byte[] data
            {
                get { return this._data; }
                set { this._data = value; }
            }

            public DateTime StartTime
            {
                get { return this._StartTime; }
                set { this._StartTime = value; }
            }

            public BinaryThreadSaveData(int slot, byte[] data, DateTime StartTime)
            {
                this._slot = slot;
                this._data = data;
                this._StartTime = StartTime;
            }
        }

        #endregion

        public static class SteamStoredData
        {
            public static int fileAttemptCount = 0;
            private static int fileAttemptMax = 20;
            private static int fileAttemptDelay = 100;

            private static int GetLocalFileSize()
            {
                try
                {
                    //Get User Data folder
                    string cachePath = GameStateData.HostInterface.SteamFileSystem.GetUserDataFolder();

                    if (!String.IsNullOrEmpty(cachePath))
                    {
                        cachePath = cachePath.Replace("\\local", "\\remote");

                        if (!cachePath.EndsWith("\\"))
                        {
                            cachePath += "\\";
                        }

                        cachePath += "User.dat";

                        if (File.Exists(cachePath))
                        {
                            long length = 0;

                            using (FileStream stream = new FileStream(cachePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                length = stream.Length;

                                stream.Close();
                            }

                            return (int)length;

                        }
                    }
                }
                catch (Exception)
                {
                }

                return 0;
            }

            /// <summary>
            /// Reads the User.dat that Save writes, from Steam's remote folder (as GetLocalFileSize
            /// finds it): null when there is none, or with fileInUse set when it stayed locked
            /// through fileAttemptMax tries. A cloud-versus-local conflict isn't detected here, so
            /// conflictError stays false.
            /// </summary>
            public static byte[] GetBinaryFileContents(out bool fileInUse, out bool conflictError)
            {
                fileInUse = false;
                conflictError = false;
                if (GetLocalFileSize() == 0)
                {
                    return null;
                }

                string cachePath = GameStateData.HostInterface.SteamFileSystem.GetUserDataFolder().Replace("\\local", "\\remote");
                cachePath += (cachePath.EndsWith("\\") ? "" : "\\") + "User.dat";
                for (fileAttemptCount = 0; fileAttemptCount < fileAttemptMax; fileAttemptCount++)
                {
                    try
                    {
                        return File.ReadAllBytes(cachePath);
                    }
                    catch (IOException)
                    {
                        System.Threading.Thread.Sleep(fileAttemptDelay);
                    }
                }
                fileInUse = true;
                return null;
            }

            public static unsafe void Save(byte[] data)
            {
                fixed (byte* pData = data)
                {
                    GameStateData.HostInterface.SteamFileSystem.WriteFile("User.dat", pData, data.Length);
                }
            }
        }

    }
}

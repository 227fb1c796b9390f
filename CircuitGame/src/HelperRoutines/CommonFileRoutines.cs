/*
 * Appends messages to a log file under the user's documents folder and holds static loaders that
 * cache game content by asset path. BackgroundAssetLoader takes groups of texture paths under
 * unique keys. Its Update, called per frame, dequeues up to maxImageToLoadPerFrame paths from one
 * group at a time into a shared texture dictionary, then fires the group's callback and drops the
 * group once its queue is empty. Screens read textures by path, loading on demand while a path is
 * still queued, and release them with the forget methods. Its Initialize must run before any load,
 * while VideoAssetLoader initializes itself on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace CircuitGame.HelperRoutines
{
    public static class CommonFileRoutines
    {
        #region generic public io routines

        /// <summary>
        /// Shorthand that always prefixes the entry with the current time.
        /// </summary>
        public static void WriteToLog(string message)
        {
            WriteToLog(message, true);
        }

        /// <summary>
        /// Each call opens, appends to and closes the file, so entries from earlier runs are kept.
        /// An entry is the optional local timestamp line, then the message, then a blank separator
        /// line.
        /// </summary>
        public static void WriteToLog(string message, bool AddTimestamp)
        {
            // get <documents>\aVirusNamedTom
            string error_directory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // GetFolderPath returns an empty string when the special folder is unavailable, and in
            // that case nothing is logged and no exception is raised here.
            if (!string.IsNullOrEmpty(error_directory))
            {
                error_directory += "\\" + "aVirusNamedTom";
                // create if needed
                if (!Directory.Exists(error_directory))
                {
                    // CreateDirectory does nothing if the folder already exists, so the Exists
                    // check only skips needless work.
                    Directory.CreateDirectory(error_directory);
                }

                // get <documents>\aVirusNamedTom\aVirusNamedTom_error.log
                error_directory += "\\" + "aVirusNamedTom_error.log";

                // FileMode.Append creates the file on first use and positions every write at its
                // end.
                FileStream file = File.Open(error_directory, FileMode.Append);
                StreamWriter writestream = new StreamWriter(file);
                if (AddTimestamp)
                {
                    writestream.WriteLine(DateTime.Now.ToString());
                }
                writestream.WriteLine(message);
                writestream.WriteLine();
                // Closing the writer flushes its buffered text to the stream before the file is
                // closed; without it the message could be lost.
                writestream.Close();
                file.Close();
            }
        }

        /// <summary>
        /// this turns off at this time, as all rendering is done to the gfx
        /// before any updates are called, and there doesn't seem to be any other convenient way to tell when
        /// rendering is done for the frame.
        /// </summary>
        public static void Screenshot(GraphicsDevice device, out string path)
        {
            // The out parameter must be assigned, so callers always receive an empty path and no
            // image is captured.
            path = "";
        }
        #endregion
        #region public static class BackgroundAssetLoader
        /// <summary>
        /// This class does the background loading of the visuals.  This is how it works.
        /// You add assets to a queued list.  As long there is something in the lists, the Update(gameTime)
        /// routine will proccess the queue - up to maxImageToLoadPerFrame textures in the queue per frame.  If you have a lot
        /// to be processed you can call the update function repeatedly within a wait loop to load all
        /// in background.  You can burst load
        /// all textures at screen startup with some nominal delay between.
        /// You can also intelligently queue assets in the load lists at transitions
        /// to smooth out visual texture loading.
        /// </summary>
        public static class BackgroundAssetLoader
        {
            #region background loading of textures
            /// <summary>
            /// Background loading of assets, e.g., art.
            /// </summary>
            private static int _maxImageToLoadPerFrame = 1;
            /// <summary>
            /// Number of queue steps Update takes per call, each step loading at most one texture;
            /// zero or a negative value makes Update do nothing.
            /// </summary>
            public static int maxImageToLoadPerFrame
            {
                get { return _maxImageToLoadPerFrame; }
                set { _maxImageToLoadPerFrame = value; }
            }
            /// <summary>
            /// Monitor target that ThreadedLoad locks while it fills the texture dictionary.
            /// </summary>
            private static object lockData = "";
            /// <summary>
            /// the texture dictionary uses the asset path as a key, the queued dictionary uses the group key
            /// </summary>
            private static Dictionary<string, Texture2D> textureDict = new Dictionary<string, Texture2D>();
            /// <summary>
            /// Groups awaiting loading, keyed by the caller's group key. A key stays here until
            /// Update empties its queue, and QueueAssets checks these keys for duplicates.
            /// </summary>
            private static Dictionary<string, AssetGroup> queuedAssetDict = new Dictionary<string, AssetGroup>();
            /// <summary>
            /// Key of the group Update is draining; an empty value means the next step picks a new
            /// group.
            /// </summary>
            private static string currentlyProcessingKey = string.Empty;
            /// <summary>
            /// The callback receives the group key and the full original path list, not just the
            /// paths loaded by the last step.
            /// </summary>
            public delegate void AssetGroupLoadedDelegate(string key, List<string> assetPathList);
            /// <summary>
            /// The one group PercentageComplete reports on. Each accepted ProgressTrackedAssets
            /// call replaces it, and it is not cleared when the group finishes, so the value stays
            /// at 100 afterwards.
            /// </summary>
            private static AssetGroup progressTrackedAssetGroup = null;

            private static ScreenManager screenManager = null;
            /// <summary>
            /// Caches the screen manager singleton whose content manager every texture load uses.
            /// It must be called before Update or any Get method needs to load, and repeated calls
            /// keep the first instance.
            /// </summary>
            public static void Initialize()
            {
                if (null == screenManager)
                {
                    screenManager = ScreenManager.GetInstance();
                }
            }

            /// <summary>
            /// Registers a group for Update to load and throws if the key is still pending, so
            /// callers must wait for that group's callback or choose another key. Paths are not
            /// checked against the cache here; Update skips already cached ones when it reaches
            /// them.
            /// </summary>
            public static void QueueAssets(string key, List<string> assetPathList, AssetGroupLoadedDelegate loadedCallBack)
            {
                if (queuedAssetDict.ContainsKey(key))
                {
                    throw new Exception("There are already processing images using key = " + key.ToString() + ".  If these assets should belong/processed with the already pocessing group's assets, please submit all at once.  Otherwise, either provide a different key, or wait until the other group has completed processing.");
                }

                queuedAssetDict.Add(key, new AssetGroup(assetPathList, loadedCallBack));
            }

            /// <summary>
            /// only allow for tracking of 1 group at a time.
            /// </summary>
            public static void ProgressTrackedAssets(string key, List<string> assetPathList, AssetGroupLoadedDelegate loadedCallBack)
            {
                // Unlike QueueAssets, a pending duplicate key is silently ignored and the tracked
                // group is left unchanged.
                if (queuedAssetDict.ContainsKey(key))
                {
                    return;
                }

                progressTrackedAssetGroup = new AssetGroup(assetPathList, loadedCallBack);
                queuedAssetDict.Add(key, progressTrackedAssetGroup);
            }
            #region helper structs

            /// <summary>
            /// Argument bundle for ThreadedLoad, which receives it boxed as an object.
            /// </summary>
            private struct TextureLoadData
            {
                public string groupKey;
                public AssetGroup assetGroup;

                public TextureLoadData(string groupKey, AssetGroup assetGroup)
                {
                    this.groupKey = groupKey;
                    this.assetGroup = assetGroup;
                }
            }

            /// <summary>
            /// Keeps the untouched path list, which is handed to the callback and used as the
            /// total, and a separate queue that Update consumes.
            /// </summary>
            private class AssetGroup
            {
                public AssetGroupLoadedDelegate loadedCallBack;
                public Queue<string> assetPathQueue = new Queue<string>();
                public List<string> assetPathList = new List<string>();

                public AssetGroup(List<string> assetPathList, AssetGroupLoadedDelegate loadedCallBack)
                {
                    this.assetPathList = assetPathList;
                    this.loadedCallBack = loadedCallBack;
                    // The queue is copied from the list so dequeuing never shortens assetPathList,
                    // which PercentageComplete needs as the fixed total.
                    Queue<string> assetpathQue = new Queue<string>(assetPathList.Count);
                    foreach (string path in assetPathList)
                    {
                        assetpathQue.Enqueue(path);
                    }
                    assetPathQueue = assetpathQue;
                }

                public float PercentageComplete()
                {
                    if ((null != assetPathList) && (null != assetPathQueue) && (assetPathList.Count > 0))
                    {
                        int listLen = assetPathList.Count;
                        int curLen = listLen - assetPathQueue.Count;
                        // Share of paths already dequeued, rounded to two decimals. For example, 3
                        // paths with 2 still queued gives 1/3 * 100 = 33.33.
                        return (float)Math.Round(((float)curLen / (float)listLen) * 100.0f, 2);
                    }
                    else
                    {
                        // An empty or missing list reports 0 rather than dividing by zero.
                        return (0.0f);
                    }
                }
            }
            #endregion
            /// <summary>
            /// Loads every path of a group in one pass while holding lockData and skips paths
            /// already cached. The group's callback runs after the lock is released, and the
            /// group's entry in queuedAssetDict is neither read nor removed.
            /// </summary>
            private static void ThreadedLoad(Object data)
            {
                if (data != null)
                {
                TextureLoadData tl = (TextureLoadData)data;
                    lock(lockData)
                    foreach (string path in tl.assetGroup.assetPathList)
                    {
                        if (!textureDict.ContainsKey(path))
                        {
                            Texture2D texture = screenManager.Content.Load<Texture2D>(path);
                            if (!textureDict.ContainsKey(path))
                            {
                                textureDict.Add(path, texture);
                            }
                        }
                    }
                    if (tl.assetGroup.loadedCallBack != null)
                    {
                        tl.assetGroup.loadedCallBack(tl.groupKey, tl.assetGroup.assetPathList);
                    }
                }
                return;
            }
            /// <summary>
            /// Reports the tracked group's progress, or 0 if no group was ever tracked; the figure
            /// follows dequeuing by Update.
            /// </summary>
            public static float PercentageComplete()
            {
                if (null != progressTrackedAssetGroup)
                {
                    return (progressTrackedAssetGroup.PercentageComplete());
                }
                else
                {
                    return (0.0f);
                }
            }

            /// <summary>
            /// Each iteration takes one step: it picks a group if none is current, dequeues and
            /// loads one path, and when the queue is empty it fires the callback and removes the
            /// group. With maxImageToLoadPerFrame at 1 and a group of three paths, the callback
            /// fires on the third call. A group queued with no paths fires its callback on its
            /// first step without loading anything.
            /// </summary>
            public static void Update(GameTime gameTime)
            {
                if (queuedAssetDict.Count > 0)
                {
                    for (int i = 0; i < maxImageToLoadPerFrame; i++)
                    {
                            /*
                                NOTE: This has to be progressively loaded due to the intense rendering process I use
                                    to create the opaque white textures (from images supported on one channel).  This will
                                    break MOST of the GPUs I use to test, if you load @ 5x the rendering speed.
                            */
                            if (string.IsNullOrEmpty(currentlyProcessingKey))
                            {
                                if (queuedAssetDict.Count <= 0)
                                {
                                    break;
                                }
                                else
                                {
                                    // Takes whichever group the dictionary enumerates first, and
                                    // only that group is drained until it finishes.
                                    currentlyProcessingKey = queuedAssetDict.ElementAt(0).Key;
                                }
                            }

                            if (queuedAssetDict.ContainsKey(currentlyProcessingKey))
                            {
                                string path = (queuedAssetDict[currentlyProcessingKey].assetPathQueue.Count > 0) ? queuedAssetDict[currentlyProcessingKey].assetPathQueue.Dequeue() : null;

                                // A path that is already cached still uses up a step but is not
                                // loaded again.
                                if (null != path && !textureDict.ContainsKey(path))
                                {
                                    Texture2D texture = screenManager.Content.Load<Texture2D>(path);

                                    textureDict.Add(path, texture);
                                }

                                if (queuedAssetDict[currentlyProcessingKey].assetPathQueue.Count == 0)
                                {
                                    if (queuedAssetDict[currentlyProcessingKey].loadedCallBack != null)
                                    {
                                        // The callback runs before the group is removed, so a
                                        // callback that calls QueueAssets with the same key still
                                        // gets the duplicate-key exception.
                                        queuedAssetDict[currentlyProcessingKey].loadedCallBack(currentlyProcessingKey, queuedAssetDict[currentlyProcessingKey].assetPathList);
                                    }
                                    queuedAssetDict.Remove(currentlyProcessingKey);
                                    currentlyProcessingKey = string.Empty;
                                }
                            }
                            else
                            {
                                // Clears a key that is no longer pending so the next iteration
                                // selects a group again.
                                currentlyProcessingKey = string.Empty;
                            }
                    }
                }
            }

            /// <summary>
            /// Returns a cached texture. A path still waiting in a group's queue is loaded and
            /// cached at once, ahead of Update, and an unknown path returns null rather than being
            /// loaded. The early-loaded path stays queued, and Update later skips it as already
            /// cached.
            /// </summary>
            public static Texture2D GetTexture(string path)
            {
                if (textureDict.ContainsKey(path))
                {
                    return textureDict[path];
                }
                else if (IsQueued(path))
                {
                    // Still waiting in a queue (e.g. with the loading screen off): loaded now.
                    return GetOrLoadTexture(path);
                }
                else
                {
                    return null;
                }
            }

            // True while the path waits in a load queue (e.g. with the loading screen off).
            private static bool IsQueued(string path)
            {
                // Scans every pending group's queue in turn, so the cost grows with the number of
                // queued paths; paths that have already been dequeued no longer count.
                return queuedAssetDict.Values.Any(group => group.assetPathQueue.Contains(path));
            }

            /// <summary>
            /// Loads any path that is not yet cached, whether or not it is queued; Content.Load
            /// throws if the asset cannot be found.
            /// </summary>
            public static Texture2D GetOrLoadTexture(string path)
            {
                if (textureDict.ContainsKey(path))
                {
                    return textureDict[path];
                }

                Texture2D tex = screenManager.Content.Load<Texture2D>(path);
                textureDict.Add(path, tex);
                return tex;
            }
            /// <summary>
            /// Removes the texture from this cache and hands it to the caller, and a queued path is
            /// loaded but not cached. The content manager keeps its own cache, so a later
            /// GetOrLoadTexture can return the same instance.
            /// </summary>
            public static Texture2D GetAndForgetTexture(string path)
            {
                if (textureDict.ContainsKey(path))
                {
                    Texture2D tex = textureDict[path];
                    textureDict.Remove(path);
                    return tex;
                }
                // Still waiting in a queue: loaded now and, as asked, not kept.
                if (IsQueued(path))
                    return screenManager.Content.Load<Texture2D>(path);

                return null;
            }

            /// <summary>
            /// Forgets each listed path; null or empty lists are ignored, and paths that are not
            /// cached are skipped.
            /// </summary>
            public static void ForgetTextures(List<string> assetPathList) 
            {
                if (null != assetPathList && assetPathList.Count > 0)
                {
                    int len = assetPathList.Count;
                    for (int i=0;i<len;i++)
                    {
                        string assetPath = assetPathList[i];
                        ForgetTexture(assetPath);
                    }
                }
            }
            /// <summary>
            /// Only drops the dictionary entry; the texture is not disposed and the content manager
            /// still holds its copy.
            /// </summary>
            public static void ForgetTexture(string assetPath)
            {
                if (textureDict.ContainsKey(assetPath))
                {
                    Texture2D tex = textureDict[assetPath];
                    textureDict.Remove(assetPath);
                }
            }


            #endregion
             
            #region other loading code
            /// <summary>
            /// Builds a copy of Content/&lt;loc&gt;.png in a render target. The first pass writes
            /// only RGB, scaled by source alpha, over black, and the second writes only alpha,
            /// unchanged, which gives premultiplied colour. It switches the device's render target
            /// and then resets it to the back buffer, so it must not run in the middle of another
            /// render-target pass.
            /// </summary>
            private static Texture2D LoadTextureStream(string loc)
            {
                Texture2D original = null;
                RenderTarget2D result = null;
                GraphicsDevice device = ScreenManager.GetInstance().GraphicsDevice;

                string dt = Environment.CurrentDirectory;
                string imageLoc = @"Content/" + loc + ".png";
                using (Stream originalTextureStream = TitleContainer.OpenStream(imageLoc))
                {
                    original = Texture2D.FromStream(device, originalTextureStream);
                }

                result = new RenderTarget2D(device, original.Width, original.Height);
                device.SetRenderTarget(result);
                device.Clear(Color.Black);
                // The blend states are created on the first call and reused by later calls.
                if (null == blendColor)
                {
                    blendColor = new BlendState();
                    blendColor.ColorWriteChannels = ColorWriteChannels.Red | ColorWriteChannels.Green | ColorWriteChannels.Blue;
                    blendColor.AlphaDestinationBlend = Blend.Zero;
                    blendColor.ColorDestinationBlend = Blend.Zero;
                    blendColor.AlphaSourceBlend = Blend.SourceAlpha;
                    blendColor.ColorSourceBlend = Blend.SourceAlpha;
                }

                SpriteBatch sb = new SpriteBatch(device);
                sb.Begin(SpriteSortMode.Immediate, blendColor);
                sb.Draw(original, original.Bounds, Color.White);
                sb.End();
                if (null == blendAlpha)
                {
                    blendAlpha = new BlendState();
                    blendAlpha.ColorWriteChannels = ColorWriteChannels.Alpha;
                    blendAlpha.AlphaDestinationBlend = Blend.Zero;
                    blendAlpha.ColorDestinationBlend = Blend.Zero;
                    blendAlpha.AlphaSourceBlend = Blend.One;
                    blendAlpha.ColorSourceBlend = Blend.One;
                }
                sb.Begin(SpriteSortMode.Immediate, blendAlpha);
                sb.Draw(original, original.Bounds, Color.White);
                sb.End();
                device.SetRenderTarget(null);
                return result;
            }
            private static BlendState blendAlpha = null;
            private static BlendState blendColor = null;
            #endregion
        }
        #endregion
        #region public static class VideoAssetLoader
        /// <summary>
        /// Uses the same caching pattern as the texture loader for Video content, with no queue and
        /// no removal.
        /// </summary>
        public static class VideoAssetLoader
        {
            private static Dictionary<string, Video> videoDict = new Dictionary<string, Video>();
            private static ScreenManager screenManager = null;
            public static void Initialize()
            {
                if (null == screenManager)
                {
                    screenManager = ScreenManager.GetInstance();
                }
            }
            /// <summary>
            /// Calls Initialize lazily, so it works without a prior call; a loaded video stays
            /// cached for the life of the process.
            /// </summary>
            public static Video GetOrLoadVideo(string path)
            {
                if (null == screenManager)
                {
                    Initialize();
                }
                if (videoDict.ContainsKey(path))
                {
                    return videoDict[path];
                }

                Video vid = screenManager.Content.Load<Video>(path);
                videoDict.Add(path, vid);
                return vid;
            }
        }
        #endregion
    }
}

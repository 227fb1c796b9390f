using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame.OtherScreens {
	/// <summary>
	/// Holds an ordered list of scripted images for a picture viewer, queues them for background loading
	/// and steps through them in a loop.
	/// </summary>
	public class ViewerScript {
        #region Fields
        private String scriptName = String.Empty;
        /// <summary>
        /// -1 means "before the first image". The first MoveNext call moves it to 0. Until then
        /// Current returns a new, default ImageProperties.
        /// </summary>
        private int currentIndex = -1;
        /// <summary>
        /// Set to true only in AssetLoadedCallBack, when the background loader calls back for this
        /// script's queue. It is never set back to false here.
        /// </summary>
        public bool assetsLoaded;

        private List<ImageProperties> imagePropertiesList;
        #endregion

        #region Lifecycle Methods
        /// <summary>
        /// scriptName becomes the key for BackgroundAssetLoader.QueueAssets, so an empty or null
        /// name is rejected up front.
        /// </summary>
        public ViewerScript(String scriptName) {
            if (String.IsNullOrEmpty(scriptName)) {
                throw new Exception("'scriptName' must be a unique, non-empty string");
            }
            this.scriptName = scriptName;
        }
        #endregion Lifecycle Methods

        #region Public Methods

        /// <summary>
        /// Instructs the ViewerScript to add Images to it's assets to load list.
        /// </summary>
        /// <param name="assetName">Asset path and name of asset.</param>
        /// <param name="scriptedImageAction">Scripted action.</param>
        /// <param name="endingTransitionType">Generic transition type that will be used at the end of the scripted action.</param>
        public void AddImage(String assetName,
                                    ImageActionEnum scriptedImageAction,
                                    TransitionTypeEnum endingTransitionType) {
            // With no duration given, the ending transition is stored with a duration of 0.
            AddImage(assetName, scriptedImageAction, endingTransitionType, 0);
        }
        /// <summary>
        /// Instructs the ViewerScript to add Images to it's assets to load list.
        /// </summary>
        /// <param name="assetName">Asset path and name of asset.</param>
        /// <param name="scriptedImageAction">Scripted action.</param>
        /// <param name="endingTransitionType">Generic transition type that will be used at the end of the scripted action.</param>
        /// <param name="endingTransationDuration">Duration of the transition.</param>
        public void AddImage(String assetName, 
                                    ImageActionEnum scriptedImageAction, 
                                    TransitionTypeEnum endingTransitionType, 
                                    double endingTransationDuration) {

            // The list is created on the first AddImage, so it is null until then.
            // GetAssetNameList and MoveNext check for that case.
            if (imagePropertiesList == null) {
                imagePropertiesList = new List<ImageProperties>();
            }

            ImageProperties ip = new ImageProperties() {
                                            assetName = assetName,
                                            scriptedImageAction = scriptedImageAction,
                                            scriptedTransitionType = endingTransitionType,
                                            endingTransationDuration = endingTransationDuration
                                        };

            // Images are kept in the order they were added, and that order is the playback order.
            // Adding the same asset twice gives two separate entries.
            imagePropertiesList.Add(ip);
        }

        /// <summary>
        /// Beginning the processing of asset loading. Is a dumb function until it is made smarter if a future demand arises.
        /// </summary>
        public void CommitImages() {

            // The paths follow the AddImage order, one per entry, duplicates included.
            List<String> assetList = new List<string>();
            foreach (ImageProperties ip in imagePropertiesList) {
                assetList.Add(ip.assetName);
            }

            // Loading is queued under scriptName. When it finishes, the callback only flips
            // assetsLoaded.
            BackgroundAssetLoader.QueueAssets(scriptName, assetList, AssetLoadedCallBack);
        }

        /// <summary>
        /// Returns a list containing the paths of all Image assets.
        /// </summary>
        /// <returns>A list of the Image assets paths.</returns>
        public List<String> GetAssetPaths() {
            // This gives the same paths in the same order as GetAssetNameList, but this method
            // does not check the list for null.
            List<String> assetList = new List<string>();
            foreach (ImageProperties ip in imagePropertiesList) {
                assetList.Add(ip.assetName);
            }

            return assetList;
        }

        /// <summary>
        /// Returns a list containing the paths of all Image assets, or null if the ViewerScript contains no Image assets.
        /// </summary>
        /// <returns>A list of the Image assets paths.</returns>
        public List<String> GetAssetNameList() {
            // This returns null rather than an empty list when no images have been added, so
            // callers must check for null.
            List<String> assetPathList = null;
            if (imagePropertiesList != null && imagePropertiesList.Count > 0) {
                assetPathList = new List<string>();
                foreach (ImageProperties ip in imagePropertiesList) {
                    assetPathList.Add(ip.assetName);
                }
            }

            return assetPathList;
        }
        
        /// <summary>
        /// Moves to the next Image asset, looping back to the first asset when the end is reached.
        /// </summary>
        /// <returns>Returns true if there are any Image assets, returns false if no assets exist.</returns>
        public bool MoveNext() {
            // With no images, the index is left untouched and false is returned.
            if (imagePropertiesList != null && imagePropertiesList.Count > 0) {
                // This wraps around. With 3 images, successive calls give indexes 0, 1, 2, 0, 1,
                // and so on.
                currentIndex++;

                if (currentIndex >= imagePropertiesList.Count) {
                    currentIndex = 0;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets the position so that the next call to MoveNext starts at the first Image asset.
        /// </summary>
        public void Initalize() {
            // This does not touch the images or assetsLoaded. It only rewinds the position.
            currentIndex = -1;
        }

        /// <summary>
        /// Returns a ImageProperties object representing the current ImageProperties asset.
        /// </summary>
        public ImageProperties Current() {
            // Calling this before the first MoveNext, or after Initalize, gives a fresh default
            // ImageProperties instead of an entry from the list.
            if (currentIndex > -1) {
                return imagePropertiesList[currentIndex];
            }
            return new ImageProperties();
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Actions taken after background asset loading is complete.
        /// </summary>
        /// <param name="assetPathList"></param>
        private void AssetLoadedCallBack(String key, List<String> assetPathList) {
            // Neither the key nor the path list is used. The callback only records that loading
            // has completed.
            assetsLoaded = true;
        }
        #endregion Private Methods
	}
}

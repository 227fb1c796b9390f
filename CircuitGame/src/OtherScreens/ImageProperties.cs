/*
 * Holds one image's settings as a value: its asset name, the index it was last shown on, an ending
 * transition duration, and a scripted action and transition type. Each property only reads or
 * writes its backing field.
 */
using CircuitGame.HelperRoutines;

namespace CircuitGame.OtherScreens
{
    /// <summary>
    /// Being a struct, a copy read out of a collection must be stored back for property changes to
    /// stick.
    /// </summary>
    public struct ImageProperties
    {
        #region Properties
        public int indexLastShownOn { get { return _indexLastShownOn; } set { _indexLastShownOn = value; } }
        public string assetName { get { return _assetName; } set { _assetName = value; } }
        public double endingTransationDuration { get { return _endingTransationDuration; } set { _endingTransationDuration = value; } }
        public ImageActionEnum scriptedImageAction { get { return _scriptedImageAction; } set { _scriptedImageAction = value; } }
        public TransitionTypeEnum scriptedTransitionType { get { return _scriptedTransitionType; } set { _scriptedTransitionType = value; } }
        #endregion

        #region Local
        private int _indexLastShownOn;
        private string _assetName;
        private double _endingTransationDuration;
        private ImageActionEnum _scriptedImageAction;
        private TransitionTypeEnum _scriptedTransitionType;
        #endregion

    }
}

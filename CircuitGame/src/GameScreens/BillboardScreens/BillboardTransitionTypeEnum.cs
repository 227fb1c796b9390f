/*
 * Declares the transition kinds for billboard screens; None is 0, the default.
 */
namespace CircuitGame.GameScreens.BillboardScreens
{
    public enum BillboardTransitionTypeEnum
    {
        None, Video, ScanLine, VideoFirstScanLineOther
    }
}

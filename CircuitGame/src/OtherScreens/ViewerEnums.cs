/*
 * Declares the image viewer's pan and zoom actions, transition kinds and image order styles; each
 * starts at a 0 default, None or Scripted.
 */
using System;

namespace CircuitGame.OtherScreens
{
    public enum ImageActionEnum
    {
        None, PanRight, PanLeft, PanUp, PanDown, ZoomIn, ZoomOut
    }

    public enum TransitionTypeEnum
    {
        None,
        CrossFade,
        FadeOut,
        FadeIn,
        DissolveOut,
        DissolveIn,
        OverlayFadeIn,
        OverlayFadeOut
    }

    public enum ViewerImageStyleEnum
    {
        Scripted, Triggered, Random
    }
}

#region File Description
//-----------------------------------------------------------------------------
// PictureViewerComponent.cs
//
// Picture Viewer Component
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CircuitGame.HelperRoutines;
using BackgroundAssetLoader = CircuitGame.HelperRoutines.CommonFileRoutines.BackgroundAssetLoader;
#endregion

namespace CircuitGame.OtherScreens
{
    //Purposefully do not add interface IGameComponent - we don't want it to be picked up by ScreenManager
    public class PictureViewerComponent
    {
        /// <summary>
        /// The script that drives the Scripted and Triggered styles. StartScript sets it.
        /// ChooseNextImage, UpdateAction and the transition starters that read a per-entry duration
        /// call its MoveNext() or Current(), so those paths need a script to have been started.
        /// </summary>
        private ViewerScript currentViewerScript;

        /// <summary>
        /// Kept private so callers must choose a side. An instance built this way would hold no
        /// ScreenManager reference.
        /// </summary>
        private PictureViewerComponent()
        {}
        public PictureViewerComponent(Direction screenSide, ViewerImageStyleEnum currentViewerImageStyle)
            : this(screenSide, currentViewerImageStyle, null)
        {}
        /// <summary>
        /// screenManager is assigned before overlayTexture because the overlayTexture setter reads
        /// the viewport through it. Assigning screenSide runs RefreshFrameBounds, so the frame
        /// rectangle is already placed when the overlay is set. A null overlay leaves showOverlay
        /// false.
        /// </summary>
        public PictureViewerComponent(Direction screenSide, ViewerImageStyleEnum currentViewerImageStyle,
            Texture2D overlayTexture)
        {
            // Only the two horizontal sides are accepted. Any other Direction, including the
            // default None, throws before any state is set.
            if (screenSide != Direction.Left && screenSide != Direction.Right) throw new Exception("Can only place on Left or Right.");
            this.screenManager = ScreenManager.GetInstance();
            this.screenSide = screenSide;
            this.currentViewerImageStyle = currentViewerImageStyle;
            this.overlayTexture = overlayTexture;
        }
        /// <summary>
        /// Returns a new list on each call with three asset paths. Among them are the cover and
        /// dissolve textures that LoadContent fetches through BackgroundAssetLoader.GetTexture.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            List<string> assetNameList = new List<string>();

            assetNameList.Add("menus/main/main_menu_bg_frame");
            assetNameList.Add("Menus/TestCover3");
            assetNameList.Add("Menus/DissolvePattern2");

            return assetNameList;
        }

#region Properties
        private Direction _screenSide = Direction.None;
        /// <summary>
        /// Setting the side moves the frame at once. RefreshFrameBounds puts it at the left edge of
        /// the viewport or flush with the right edge.
        /// </summary>
        public Direction screenSide
        {
            get { return _screenSide; }
            set
            {
                _screenSide = value;
                RefreshFrameBounds();
            }
        }
        private bool _isPlaying = false;
        public bool isPlaying
        {
            get { return _isPlaying; }
            set
            {
                _isPlaying = value;
            }
        }
        private int _width = 600;
        /// <summary>
        /// Frame width in pixels, 600 by default. Each change rebuilds screenBoundsRect and the
        /// cover rectangle, and ChooseNextImage clamps the sampled width to it the next time an
        /// image is picked.
        /// </summary>
        public int width
        {
            get { return _width; }
            set
            {
                _width = value;
                RefreshFrameBounds();
            }
        }
        private int _height = 720;
        /// <summary>
        /// Frame height in pixels, 720 by default. As with width, each change re-runs
        /// RefreshFrameBounds, and ChooseNextImage clamps the sampled height to it.
        /// </summary>
        public int height
        {
            get { return _height; }
            set
            {
                _height = value;
                RefreshFrameBounds();
            }
        }
        private bool _showBounds = false;
        /// <summary>
        /// When true, Draw first fills screenBoundsRect with the one-pixel black test texture,
        /// which shows where the frame sits.
        /// </summary>
        public bool showBounds
        {
            get { return _showBounds; }
            set
            {
                _showBounds = value;
            }
        }
        private bool _showOverlay = false;
        public bool showOverlay
        {
            get { return _showOverlay; }
            set
            {
                _showOverlay = value;
            }
        }
        private Texture2D _overlayTexture = null;
        /// <summary>
        /// Assigning a texture turns showOverlay on and resets overlayRect to cover the whole
        /// viewport from the origin. Assigning null turns showOverlay off. RefreshFrameBounds
        /// re-assigns the current value, so any width, height or side change also overwrites a
        /// custom overlayRect and switches a non-null overlay back on.
        /// </summary>
        public Texture2D overlayTexture
        {
            get { return _overlayTexture; }
            set
            {
                _overlayTexture = value;
                if (value == null)
                {
                    this.showOverlay = false;
                    return;
                }
                this.showOverlay = true;
                _overlayRect.X = 0;
                _overlayRect.Y = 0;
                _overlayRect.Width = this.screenManager.GraphicsDevice.Viewport.Bounds.Width;
                _overlayRect.Height = this.screenManager.GraphicsDevice.Viewport.Bounds.Height;
            }
        }
        private Rectangle _overlayRect = Rectangle.Empty;
        /// <summary>
        /// Destination rectangle of the overlay draw. Only the overlayTexture setter sizes it
        /// automatically, always to the full viewport.
        /// </summary>
        public Rectangle overlayRect
        {
            get { return _overlayRect; }
            set
            {
                _overlayRect = value;
            }
        }

        // List of inital images
        List<ImageProperties> imagePropertiesList = new List<ImageProperties>();

        private ViewerImageStyleEnum _viewerPlayStyle = ViewerImageStyleEnum.Random;
        /// <summary>
        /// StartScript sets this together with currentViewerImageStyle. The image selection and
        /// transition logic branch on that public field, not on this property.
        /// </summary>
        public ViewerImageStyleEnum viewerPlayStyle
        {
            get { return _viewerPlayStyle; }
            set { _viewerPlayStyle = value; }
        }
        private bool _Enabled = true;
        /// <summary>
        /// When false, Update returns at once, which freezes panning, zooming and every timer.
        /// </summary>
        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }
        private bool _Visible = true;
        /// <summary>
        /// When false, Draw returns at once. Update keeps running, so motion and transitions still
        /// advance while hidden.
        /// </summary>
        public bool Visible
        {
            get { return _Visible; }
            set { _Visible = value; }
        }
        // Frame placement - this determines where the top of this frame starts
        private float _frameTop = 200;
        /// <summary>
        /// Pixel value used only by the vertical pans in ChooseNextImage. PanUp starts at minus
        /// half of it and subtracts one and a half times it from its destination. PanDown ends at
        /// it.
        /// </summary>
        public float frameTop
        {
            get { return _frameTop; }
            set { _frameTop = value; }
        }
        // This determines if any overlay will darken when transitioning happens
        private bool _fadeOverlayWithImage = false;
        /// <summary>
        /// Read on every frame of a FadeOut. TriggerFadeOutCurrentImage overwrites it on each call.
        /// </summary>
        public bool fadeOverlayWithImage
        {
            get { return _fadeOverlayWithImage; }
            set { _fadeOverlayWithImage = value; }
        }


#endregion

#region Events
        /// <summary>
        /// Raised from Update when the overlay timer of an OverlayFadeOut runs out.
        /// </summary>
        public event EventHandler OverlayFadedOutDone;
        /// <summary>
        /// Raised from Update during an OverlayFadeIn, at the moment the next image's fade-in is
        /// started. It is also raised if the overlay timer reaches zero while still in that state.
        /// </summary>
        public event EventHandler OverlayFadedInDone;
#endregion

#region Private Appendages

        // Display elements
        Texture2D testTexture;
        /// <summary>
        /// The image being shown and animated. It is null until the first ChooseNextImage, and
        /// Update and Draw do no picture work while it is null.
        /// </summary>
        Texture2D currentImage;
        /// <summary>
        /// During a CrossFade, the previous image. It keeps moving with its own action and is drawn
        /// underneath the new one.
        /// </summary>
        Texture2D transitioningImage;
        /// <summary>
        /// Drawn over screenBoundsCoverRect after the picture, in the non-dissolve path only, so it
        /// sits on top of the moving picture.
        /// </summary>
        Texture2D coverTexture;
        // Screen elements
        Rectangle screenBoundsRect = new Rectangle();
        /// <summary>
        /// screenBoundsRect extended 8 pixels to the left, as built by RefreshFrameBounds.
        /// </summary>
        Rectangle screenBoundsCoverRect = new Rectangle();
        /// <summary>
        /// The region of currentImage sampled into screenBoundsRect. Pans and zooms change its
        /// position and size on each update. ChooseNextImage and the zoom steps can give it a
        /// negative Y.
        /// </summary>
        Rectangle sourceRect = new Rectangle();
        /// <summary>
        /// A snapshot of sourceRect taken when a CrossFade begins. It is then advanced by the old
        /// image's own action.
        /// </summary>
        Rectangle transitioningSourceRect = new Rectangle();

        // random number generator
        Random rnd = new Random();

        // Effects
        Effect pictureEffect;

        // Action / Transition states
        bool isFadingOverlay;
        /// <summary>
        /// Motion of the current image. The value None stops UpdateAction, and it also stops Update
        /// from advancing any transition.
        /// </summary>
        ImageActionEnum currentImageAction;
        /// <summary>
        /// Copy of the previous image's action. It is applied to transitioningSourceRect while any
        /// transition is running.
        /// </summary>
        ImageActionEnum transitioningImageAction;
        /// <summary>
        /// State of the transition machine driven by Update. None means the current image only
        /// moves, and UpdateAction may then start a transition when the motion reaches its end.
        /// </summary>
        TransitionTypeEnum currentTransitionType = TransitionTypeEnum.None;

        // Other appendages
        ScreenManager screenManager;

        // Timers
        double transitionTimer;
        /// <summary>
        /// Defaults in seconds. FadeOut uses 2.0 and DissolveOut 4.0 unless the script entry gives
        /// a nonzero endingTransationDuration. CrossFade falls back to the 4.0 fade-in value, and
        /// FadeIn always uses 4.0.
        /// </summary>
        double defaultTransitionFadeOutDuration = 2.0;
        double defaultTransitionFadeInDuration = 4.0;
        double defaultTransitionDissolveDuration = 4.0;
        /// <summary>
        /// Separate countdown for the overlay. Update only decrements it while isFadingOverlay is
        /// true.
        /// </summary>
        double transitionTimerOverlay;
        
        /// <summary>
        /// Full length of the running image transition. Update divides the remaining
        /// transitionTimer by it to get a ratio that runs from 1 down to 0.
        /// </summary>
        double currentTransitionDuration;
        /// <summary>
        /// Full length of the running overlay fade. It is the divisor for transitionTimerOverlay in
        /// the same way.
        /// </summary>
        double currentTransitionDurationOverlay;

        // Variables that control animation
        float destinationValue;
        float transitionStep;
        /// <summary>
        /// Fractional pixel accumulators for the current image's pan. UpdateAction adds the speed
        /// on each call, moves sourceRect only by the whole-pixel part, and keeps the remainder for
        /// later calls.
        /// </summary>
        float currentPanXStep;
        float currentPanYStep;
        /// <summary>
        /// The same accumulators for the old image during a transition. BeginTransitionCrossFade
        /// copies them from the current ones.
        /// </summary>
        float transitioningPanXStep;
        float transitioningPanYStep;

        // constants
        private const float SPEED_PAN_HORIZ = 0.50f;
        /// <summary>
        /// Pan speeds are in pixels per Update call. At 0.50 the image moves one pixel every second
        /// call horizontally, and at 0.25 one pixel every fourth call vertically. SPEED_ZOOM is
        /// both the per-call growth or shrink of the zoom rectangle and the starting scale for
        /// ZoomOut.
        /// </summary>
        private const  float SPEED_PAN_VERT = 0.25f;
        private const float SPEED_ZOOM = 0.75f;
        

        // Alpha values and colors
        Color currentImageTint = Color.White;
        /// <summary>
        /// Draw tints are white with an alpha taken from a ratio, then premultiplied, because
        /// BlendState.AlphaBlend in XNA 4 works with premultiplied colour. The alpha factor fields
        /// carry the same ratio as a float for the effect's xAlphafactor parameter.
        /// </summary>
        Color currentOverlayTint = Color.White;
        Color transitioningImageTint = Color.White;
        float currentAlphaFactor = 1.0f;
        float currentOverlayAlphaFactor = 1.0f;
        float transitioningAlphaFactor = 1.0f;

        // Zoom Variables
        float currentZoomFactorWidth;
        /// <summary>
        /// Zoom aspect factors give the larger source side 1.0 and the other side its ratio to it.
        /// An exact 1.0 in the width factor makes UpdateAction drive the zoom by width. The running
        /// totals hold the rectangle size as floats so the 0.75 per-call change is not lost to
        /// integer truncation.
        /// </summary>
        float currentZoomFactorHeight;
        float transitioningZoomFactorWidth;
        float transitioningZoomFactorHeight;
        float currentRunningTotalWidth;
        float currentRunningTotalHeight;
        float currentRunningTotalAdjX;
        float currentRunningTotalAdjY;
        float transitioningRunningTotalWidth;
        float transitioningRunningTotalHeight;
        float transitioningRunningTotalAdjX;
        float transitioningRunningTotalAdjY;

        /// <summary>
        /// The style that ChooseNextImage and UpdateAction branch on. Random picks from
        /// imagePropertiesList and cross-fades on its own. Scripted follows the script and each
        /// entry's transition. Triggered follows the script but never starts a transition by
        /// itself.
        /// </summary>
        public ViewerImageStyleEnum currentViewerImageStyle = ViewerImageStyleEnum.Random;

#endregion

#region LoadContent and Update and Draw

        /// <summary>
        /// Must run before Draw. It creates the one-pixel black texture used for showBounds, takes
        /// the cover texture, and loads the picture effect with the dissolve pattern bound to
        /// DissolveTexture. Draw replaces the technique set here on every call.
        /// </summary>
        public void LoadContent()
        {
            testTexture = new Texture2D(ScreenManager.GetInstance().GraphicsDevice, 1, 1);
            testTexture.SetData<Color>(new Color[] { Color.Black });

            coverTexture = BackgroundAssetLoader.GetTexture("Menus/TestCover3");

            pictureEffect = screenManager.Content.Load<Effect>("effects/pictureEffect");
            pictureEffect.CurrentTechnique = pictureEffect.Techniques["Dissolve"];
            pictureEffect.Parameters["DissolveTexture"].SetValue(BackgroundAssetLoader.GetTexture("Menus/DissolvePattern2"));
        }

        /// <summary>
        /// Runs once per frame. It first advances the current image's motion. If a transition is
        /// running, it then subtracts the elapsed seconds from the timers, recomputes tints and
        /// alpha factors for that state, and moves to the next state when a timer reaches zero.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (!Enabled) return;

            // First of all, see if we need to update the current image
            if (currentImage != null && currentImageAction != ImageActionEnum.None)
            {
                UpdateAction();
                // Now we see if we need to update any transitioning
                if (currentTransitionType != TransitionTypeEnum.None)
                {
                    // Timers count down in seconds of game time. The overlay timer only runs while
                    // an overlay fade is active.
                    transitionTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                    if (this.isFadingOverlay) transitionTimerOverlay -= gameTime.ElapsedGameTime.TotalSeconds;
                    switch (currentTransitionType)
                    {
                        // No values are updated for DissolveIn here.
                        case TransitionTypeEnum.DissolveIn:
                            break;
                        case TransitionTypeEnum.CrossFade:
                            // The new image rises from transparent while the old one falls. For a
                            // 4 second fade with 3 seconds left, tratio is 0.75, so the new image
                            // gets alpha factor 0.25 and tint alpha 63, and the old one gets 0.75
                            // and 191. At zero the new image is left fully white and the state
                            // returns to None.
                            if (transitionTimer <= 0)
                            {
                                currentTransitionType = TransitionTypeEnum.None;
                                currentImageTint = Color.White;
                            }
                            else
                            {
                                float tratio = (float)(transitionTimer / currentTransitionDuration);

                                currentImageTint = Color.White;
                                transitioningImageTint = Color.White;
                                currentAlphaFactor = 1.0f - tratio;
                                transitioningAlphaFactor = tratio;
                                currentImageTint.A = (byte)(255f * (1.0f - tratio));
                                transitioningImageTint.A = (byte)(255f * (tratio));

                                currentImageTint = CommonGraphicRoutines.PreMultiplyAlpha(currentImageTint);
                                transitioningImageTint = CommonGraphicRoutines.PreMultiplyAlpha(transitioningImageTint);
                            }
                            break;
                        case TransitionTypeEnum.FadeOut:
                            // At the end, if the overlay is still fading, the state switches to
                            // OverlayFadeOut so the overlay can finish and raise
                            // OverlayFadedOutDone. Otherwise EndTransitionFadeOut moves on to the
                            // next image, but only in Scripted style.
                            if (transitionTimer <= 0)
                            {
                                currentTransitionType = TransitionTypeEnum.None;
                                currentImageTint = Color.White;
                                if (isFadingOverlay)
                                {
                                    currentTransitionType = TransitionTypeEnum.OverlayFadeOut;
                                }
                                else
                                {
                                    EndTransitionFadeOut();
                                }
                            }
                            else
                            {
                                //currentTransitionDuration is really the 1.0 == 0 and 2.0 == 2 seconds point,
                                //so.. we just invert... 
                                float ratio = (float)(transitionTimer / currentTransitionDuration);
                                // With fadeOverlayWithImage set, the overlay starts its own 0.5
                                // second fade once a quarter of the fade-out remains. With the
                                // default 2 second fade that point is 0.5 seconds before the end,
                                // so both reach zero together. The frame that starts the overlay
                                // fade does not change the overlay tint yet.
                                if (this.fadeOverlayWithImage && isFadingOverlay == false && ratio <= 0.25f)
                                {
                                    isFadingOverlay = true;
                                    currentTransitionDurationOverlay = 0.5;
                                    transitionTimerOverlay = currentTransitionDurationOverlay;
                                }
                                else if (fadeOverlayWithImage && isFadingOverlay)
                                {
                                    float oratio = (float)(transitionTimerOverlay / currentTransitionDurationOverlay);
                                    currentOverlayAlphaFactor = oratio;
                                    currentOverlayTint = Color.White;
                                    currentOverlayTint.A = (byte)(255f * (oratio));
                                    currentOverlayTint = CommonGraphicRoutines.PreMultiplyAlpha(currentOverlayTint);

                                }
                                else if (!fadeOverlayWithImage)
                                {
                                    // When the overlay is not meant to fade, it is held at full
                                    // white.
                                    currentOverlayTint = Color.White;
                                }
                                // The image alpha falls with the ratio. With 1.5 of 2 seconds
                                // left, the ratio is 0.75, which gives tint alpha 191.
                                currentAlphaFactor = ratio;
                                currentImageTint = Color.White;
                                currentImageTint.A = (byte)(255f * (ratio));
                                currentImageTint = CommonGraphicRoutines.PreMultiplyAlpha(currentImageTint);
                            }
                            break;
                        case TransitionTypeEnum.FadeIn:
                            // Are we done fading in?
                            if (transitionTimer <= 0)
                            {
                                // Clearing isFadingOverlay stops the overlay timer, so the next
                                // overlay fade starts fresh.
                                isFadingOverlay = false;
                                currentTransitionType = TransitionTypeEnum.None;
                                currentImageTint = Color.White;
                                EndTransitionFadeIn();
                            }
                            else
                            {
                                //currentTransitionDuration is really the 1.0 == 0 and 2.0 == 2 seconds point,
                                //so.. we just invert... 
                                float ratio = (float)(transitionTimer / currentTransitionDuration);
                                // Image alpha rises as 1 minus the ratio. An overlay fade-in
                                // handed over from OverlayFadeIn continues here on its own timer,
                                // and the overlay is held at full white once that timer is spent.
                                currentAlphaFactor = (1.0f - ratio);
                                currentImageTint = Color.White;
                                currentImageTint.A = (byte)(255f * (1.0f - ratio));
                                currentImageTint = CommonGraphicRoutines.PreMultiplyAlpha(currentImageTint);
                                if (isFadingOverlay)
                                {
                                    if (transitionTimerOverlay > 0)
                                    {
                                        float oratio = (float)(transitionTimerOverlay / currentTransitionDurationOverlay);
                                        currentOverlayAlphaFactor = (1.0f - oratio);
                                        currentOverlayTint = Color.White;
                                        currentOverlayTint.A = (byte)(255f * (1.0f - oratio));
                                        currentOverlayTint = CommonGraphicRoutines.PreMultiplyAlpha(currentOverlayTint);
                                    }
                                    else
                                        currentOverlayTint = Color.White;
                                }
                            }
                            break;
                        // A dissolve changes only the alpha factor, which Draw passes to the
                        // Dissolve technique; the tint stays as it was. When the timer reaches
                        // zero, the next image is faded in.
                        case TransitionTypeEnum.DissolveOut:
                            if (transitionTimer <= 0)
                            {
                                EndTransitionDissolveOut();
                            }
                            else
                            {
                                float ratio = (float)(transitionTimer / currentTransitionDuration);
                                currentAlphaFactor = ratio;
                            }
                            break;
                        // Overlay fade-in started by TriggerOverlayFadeIn. When the overlay timer
                        // falls to 45% of its length, the next image's fade-in begins and
                        // OverlayFadedInDone is raised. That moves the state to FadeIn, where the
                        // overlay keeps fading in. With a 2 second fade the hand-over comes after
                        // 1.1 seconds, leaving 0.9 seconds of overlay fade inside FadeIn.
                        case TransitionTypeEnum.OverlayFadeIn:
                            if (transitionTimerOverlay <= 0)
                            {
                                currentTransitionType = TransitionTypeEnum.None;
                                //Event - Fade is done...
                                if (this.OverlayFadedInDone != null) OverlayFadedInDone(this, null);
                            }
                            else
                            {
                                float ratio = (float)(transitionTimerOverlay / currentTransitionDurationOverlay);
                                if (ratio <= 0.45f)
                                {
                                    this.TriggerFadeInNextImage();
                                    //Event - Fade is done...
                                    if (this.OverlayFadedInDone != null) OverlayFadedInDone(this, null);
                                }
                                else
                                {
                                    // Before the hand-over the overlay alpha rises. At ratio 0.6
                                    // the alpha factor is 0.4 and the tint alpha is 102.
                                    this.currentOverlayAlphaFactor = 1.0f - ratio;
                                    this.currentOverlayTint = Color.White;
                                    this.currentOverlayTint.A = (byte)(255f * (1.0f - ratio));
                                    this.currentOverlayTint = CommonGraphicRoutines.PreMultiplyAlpha(currentOverlayTint);
                                }
                            }
                            break;
                        case TransitionTypeEnum.OverlayFadeOut:
                            // Ends the overlay fade-out with the overlay transparent, clears
                            // isFadingOverlay, and notifies listeners.
                            if (transitionTimerOverlay <= 0)
                            {
                                isFadingOverlay = false;
                                currentTransitionType = TransitionTypeEnum.None;
                                //Event - Fade is done...
                                if (this.OverlayFadedOutDone != null) this.OverlayFadedOutDone(this, null);
                            }
                            else
                            {
                                //currentTransitionDuration is really the 1.0 == 0 and 2.0 == 2 seconds point,
                                //so.. we just invert... 
                                float oratio = (float)(transitionTimerOverlay / currentTransitionDurationOverlay);
                                currentOverlayAlphaFactor = oratio;
                                currentOverlayTint = Color.White;
                                currentOverlayTint.A = (byte)(255f * (oratio));
                                currentOverlayTint = CommonGraphicRoutines.PreMultiplyAlpha(currentOverlayTint);
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Draws in this order: bounds, picture, cover, overlay. Each goes in its own SpriteBatch
        /// pass.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            if (!Visible) return;

            // Draw bounds for debugging
            if (showBounds)
            {
                // Draw Bounds
                screenManager.SpriteBatch.Begin();
                // The 1x1 black texture is stretched to the full frame rectangle.
                screenManager.SpriteBatch.Draw(testTexture, screenBoundsRect, Color.White);
                screenManager.SpriteBatch.End();
            }

            // Ok, Draw the current picture if we have one
            if (currentImage != null)
            {
                // Ok.. we cannot allow different effects between CrossFade and DissolveIn/Out, so, we need a special case for this..
                if (currentTransitionType == TransitionTypeEnum.DissolveIn || currentTransitionType == TransitionTypeEnum.DissolveOut)
                {
                    // Dissolve only works on Fade Out and DissolveIn, so no double transitions....
                    pictureEffect.CurrentTechnique = pictureEffect.Techniques["Dissolve"];
                    pictureEffect.Parameters["xAlphafactor"].SetValue(currentAlphaFactor);
                    // This dissolve path draws only the current image through the Dissolve
                    // technique and skips the cover. Immediate sort mode applies the effect with
                    // the parameter values set just before Begin.
                    screenManager.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, pictureEffect, Matrix.Identity);
                        screenManager.SpriteBatch.Draw(currentImage, screenBoundsRect, sourceRect, currentImageTint);
                    screenManager.SpriteBatch.End();
                }
                else
                {
                    // Effect technique used for rendering cross-fade transitions
                    pictureEffect.CurrentTechnique = pictureEffect.Techniques["CleanEdges"];
                    // In a cross-fade the old image is drawn first, underneath the new one.
                    // xAlphafactor is set on the shared effect before each Begin, so each image is
                    // drawn in its own batch with its own value.
                    if (currentTransitionType == TransitionTypeEnum.CrossFade)
                    {
                        pictureEffect.Parameters["xAlphafactor"].SetValue(transitioningAlphaFactor);
                        screenManager.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, pictureEffect, Matrix.Identity);
                            screenManager.SpriteBatch.Draw(transitioningImage, screenBoundsRect, transitioningSourceRect, transitioningImageTint);
                        screenManager.SpriteBatch.End();
                    }
                    pictureEffect.Parameters["xAlphafactor"].SetValue(currentAlphaFactor);
                    screenManager.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, pictureEffect, Matrix.Identity);
                        screenManager.SpriteBatch.Draw(currentImage, screenBoundsRect, sourceRect, currentImageTint);
                    screenManager.SpriteBatch.End();
                    // Now we are coming over the cover....
                    screenManager.SpriteBatch.Begin();
                    // The cover is drawn without the effect, on top of the picture.
                    screenManager.SpriteBatch.Draw(coverTexture, screenBoundsCoverRect, Color.White);
                    screenManager.SpriteBatch.End();
                }
            }

            // Overlay
            // overlayTexture needs to be flipped for right side but the position of the rectangle it is draw into works fine
            if (showOverlay)
            {
                screenManager.SpriteBatch.Begin();
                    // FlipHorizontally is applied when the component is on the Left side. On the
                    // Right side the texture is drawn as it is.
                    screenManager.SpriteBatch.Draw(overlayTexture, overlayRect, default(Rectangle?),
                        currentOverlayTint, 0, Vector2.Zero,
                        screenSide == Direction.Left ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0.0f);
                screenManager.SpriteBatch.End();
            }
            
        }
#endregion

#region Script Control
        /// <summary>
        /// Starts the script in Scripted style, so the transitions set in its entries run
        /// automatically.
        /// </summary>
        public bool StartScript(ViewerScript script)
        {
            return this.StartScript(script,ViewerImageStyleEnum.Scripted);
        }
        /// <summary>
        /// Accepts only a non-null script whose assets are loaded, and returns false otherwise,
        /// changing nothing except resetting the overlay tint to white. On success it sets both
        /// style fields and initialises the script. BeginTransitionFadeIn then calls MoveNext on
        /// the script and fades the chosen image in.
        /// </summary>
        public bool StartScript(ViewerScript script, ViewerImageStyleEnum scriptStyle)
        {
            this.currentOverlayTint = Color.White;
            if (script != null && script.assetsLoaded)
            {
                viewerPlayStyle = scriptStyle;
                this.currentViewerImageStyle = scriptStyle;
                currentViewerScript = script;
                isPlaying = true;
                currentViewerScript.Initalize();
                BeginTransitionFadeIn();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Until an image has been shown, this only resets the overlay tint. It restarts through
        /// the one-argument overload, so a Triggered script comes back in Scripted style.
        /// </summary>
        public void RestartScript()
        {
            if (currentImage != null) 
                this.StartScript(this.currentViewerScript);
            this.currentOverlayTint = Color.White;
        }
        /// <summary>
        /// Only sets state, replacing any running transition. The fade advances in Update, which
        /// needs a current image with an action.
        /// </summary>
        public void TriggerOverlayFadeIn(double fadeInDuration)
        {
            this.isFadingOverlay = true;
            transitionTimerOverlay = fadeInDuration;
            this.currentTransitionDurationOverlay = fadeInDuration;
            currentTransitionType = TransitionTypeEnum.OverlayFadeIn;
        }
        /// <summary>
        /// The stored flag decides whether the overlay fades out together with the image. The
        /// duration comes from the current script entry, so a script must be running.
        /// </summary>
        public void TriggerFadeOutCurrentImage(bool fadeOverlayWithImage)
        {
            this.fadeOverlayWithImage = fadeOverlayWithImage;
            BeginTransitionFadeOut();
        }
        /// <summary>
        /// Drops any running transition and fades in the next image, which ChooseNextImage selects
        /// first.
        /// </summary>
        public void TriggerFadeInNextImage()
        {
            currentTransitionType = TransitionTypeEnum.None;
            BeginTransitionFadeIn();
        }
        /// <summary>
        /// Switches images at once with no transition. The new image's motion starts from its
        /// initial source rectangle.
        /// </summary>
        public void TriggerNextImage()
        {
            ChooseNextImage();
        }

#endregion

#region Private Methods
        /// <summary>
        /// Appends an entry to the list that the Random style picks from.
        /// </summary>
        private void AddImage(string assetName, ImageActionEnum scriptedImageAction, TransitionTypeEnum scriptedTransitionType)
        {
            imagePropertiesList.Add(new ImageProperties() { assetName = assetName,
                scriptedImageAction = scriptedImageAction,
                scriptedTransitionType = scriptedTransitionType
            });
        }
        /// <summary>
        /// Picks the next image and action for the current style, then derives the starting source
        /// rectangle and destinationValue for that action. destinationValue is a pixel coordinate
        /// for pans and a ratio of source width to frame width for zooms.
        /// </summary>
        private void ChooseNextImage()
        {
            int numberOfImages;
            int n;
            ImageProperties imageInfo;

            switch (currentViewerImageStyle)
            {
                case ViewerImageStyleEnum.Random:
                    // #1 Select image and action - Step 1-2
                    numberOfImages = imagePropertiesList.Count;
                    // Picks a uniform index into imagePropertiesList. Any previous action other
                    // than PanLeft, including None, is followed by PanLeft.
                    n = rnd.Next(0, numberOfImages);

                    // Just to be rough and ready - flip between Right and Left random panning
                    if (currentImageAction == ImageActionEnum.PanLeft)
                    {
                        currentImageAction = ImageActionEnum.PanRight;
                    }
                    else
                    {
                        currentImageAction = ImageActionEnum.PanLeft;
                    }

                    // * Select a new texture here
                    currentImage = BackgroundAssetLoader.GetTexture(imagePropertiesList[n].assetName);
                    break;
                case ViewerImageStyleEnum.Scripted:
                case ViewerImageStyleEnum.Triggered:
                    // move to the next images in the script
                    if (currentViewerScript.MoveNext())
                    {
                        imageInfo = currentViewerScript.Current();
                        // Set the action
                        currentImageAction = imageInfo.scriptedImageAction;

                        // * Select a new texture here (script)
                        currentImage = BackgroundAssetLoader.GetOrLoadTexture(imageInfo.assetName);
                    }
                    break;
            }


            // #2 Decide how much we are going to zoom...
            int sourceX = 0;
            int sourceY = 0;
            int sourceWidth = 0;
            int sourceHeight = 0;

            // The sampled size is the frame size clamped to the image. A 1024x768 image in the
            // default 600x720 frame samples 600x720, which leaves a width difference of 424 and a
            // height difference of 48.
            if (currentImage.Width >= screenBoundsRect.Width)
                sourceWidth = screenBoundsRect.Width;
            else
                sourceWidth = currentImage.Width;

            if (currentImage.Height >= screenBoundsRect.Height)
                sourceHeight = screenBoundsRect.Height;
            else
                sourceHeight = currentImage.Height;

            int heightDifference = (currentImage.Height - sourceHeight);
            int widthDifference = (currentImage.Width - sourceWidth);

            currentPanXStep = 0;
            currentPanYStep = 0;

            switch (currentImageAction)
            {
                case ImageActionEnum.PanRight:
                    // With those numbers, PanRight starts at X 0 and Y -24, and ends when X
                    // reaches 1024 - 660 = 364.
                    sourceX = 0;
                    sourceY = -(heightDifference / 2);
                    destinationValue = currentImage.Width - (sourceWidth*1.10f);
                    break;
                case ImageActionEnum.PanLeft:
                    // With those numbers, PanLeft starts at X 424 and Y -24, and ends when X falls
                    // to 0.
                    sourceX = currentImage.Width - sourceWidth;
                    sourceY = -(heightDifference / 2);
                    destinationValue = 0;
                    break;
                case ImageActionEnum.PanUp:
                    // With the default frameTop of 200, PanUp starts at X 212 and Y -100, and ends
                    // at 768 - 360 - 300 = 108.
                    sourceX = widthDifference / 2;
                    sourceY = -((int)this.frameTop)/2;
                    destinationValue = currentImage.Height - (int)(sourceHeight * 0.5f) - (int)(this.frameTop * 1.5f);
                    break;
                case ImageActionEnum.PanDown:
                    // PanDown starts at the full height difference and ends at frameTop.
                    sourceX = widthDifference / 2;
                    sourceY =(currentImage.Height - sourceHeight);
                    destinationValue = this.frameTop;
                    break;
                case ImageActionEnum.ZoomIn:
                case ImageActionEnum.ZoomOut:
                    // Zooms start centred horizontally, with Y derived from the height difference
                    // in the same way as for the pans.
                    sourceX = widthDifference / 2;
                    sourceY = -(int)(heightDifference / 2);

                    // Calculate zoom factors based on the corner of the image we do not want to show...
                    // Allows use of CoverRect to always clean any overflow on the image
                    if (sourceWidth >= sourceHeight)
                    {
                        // Calculate startingFactorHeight
                        currentZoomFactorWidth = 1.0f;
                        currentZoomFactorHeight = ((float)sourceHeight / (float)sourceWidth);


                    }
                    else
                    {
                        // Calculate startingFactorHeight
                        currentZoomFactorWidth = (float)sourceWidth / (float)sourceHeight;
                        currentZoomFactorHeight = 1.0f;
                    }

                    // For the 600x720 example the width factor is 600/720 = 0.833 and the height
                    // factor is 1.0, so height drives the zoom. ZoomIn starts from 1.25 times the
                    // sampled size, 750x900, and shrinks. ZoomOut starts at 0.75 times, 450x540,
                    // and grows.
                    if (currentImageAction == ImageActionEnum.ZoomIn)
                    {
                        // we will try the opposite proportions...
                        sourceWidth = (int)(sourceWidth * 1.25f);
                        sourceHeight = (int)(sourceHeight * 1.25f);
                    }
                    else
                    {
                        // ZoomOut
                        sourceWidth = (int)(sourceWidth * SPEED_ZOOM);
                        sourceHeight = (int)(sourceHeight * SPEED_ZOOM);
                    }
                    break;
            }            

            sourceRect.X = sourceX;
            sourceRect.Y = sourceY;
            sourceRect.Width = sourceWidth;
            sourceRect.Height = sourceHeight;

            // For zooms the pixel destination is replaced by a width ratio. ZoomOut stops at 115%
            // of the frame width and ZoomIn at 85%.
            switch (currentImageAction)
            {
                case ImageActionEnum.ZoomOut:
                    destinationValue = 1.15f;
                    break;
                case ImageActionEnum.ZoomIn:
                    destinationValue = 0.85f;
                    break;
            }

            // The float running totals start from the integer rectangle. UpdateAction grows or
            // shrinks them from here.
            currentRunningTotalWidth = sourceRect.Width;
            currentRunningTotalHeight = sourceRect.Height;
        }
        /// <summary>
        /// Advances the current image one step. During a transition it then advances the old image.
        /// Otherwise, when the current motion has reached destinationValue, it starts the
        /// transition the style calls for.
        /// </summary>
        private void UpdateAction()
        {
            // so.. we have to figure out the pan state, pan, if we make it move one of the source rects, then we see
            // if we are done. Once we are done, replace these values we then need to fade them down
            // then we need to fade in with the next
            bool triggerTransition = false;

            switch (currentImageAction)
            {
                case ImageActionEnum.PanRight:
                    // The accumulator goes 0.5, then 1.0, so every second call moves the rectangle
                    // one pixel right and resets the remainder to 0. The action ends once X
                    // reaches destinationValue.
                    currentPanXStep += SPEED_PAN_HORIZ;
                    if (currentPanXStep >= 1)
                    {
                        int step = (int)currentPanXStep;
                        currentPanXStep -= step;
                        if (currentPanXStep < 0) currentPanXStep = 0;
                        sourceRect.X += step;
                        if (sourceRect.X >= destinationValue)
                        {
                            triggerTransition = true;
                        }
                    }
                    break;
                case ImageActionEnum.PanLeft:
                    // PanLeft mirrors this with a negative accumulator. At -1.0 the step is -1,
                    // and step minus accumulator resets it to 0; the clamp keeps it from turning
                    // positive.
                    currentPanXStep -= SPEED_PAN_HORIZ;
                    if (currentPanXStep <= -1)
                    {
                        int step = (int)currentPanXStep;                        
                        currentPanXStep = step - currentPanXStep;
                        if (currentPanXStep > 0) currentPanXStep = 0;
                        sourceRect.X += step;
                        if (sourceRect.X <= destinationValue)
                        {
                            triggerTransition = true;
                        }
                    }
                    break;
                case ImageActionEnum.PanUp:
                    // Vertical pans work the same way at 0.25, so Y moves one pixel every fourth
                    // call. PanUp raises Y toward destinationValue and PanDown lowers it.
                    currentPanYStep += SPEED_PAN_VERT;
                    if (currentPanYStep >= 1)
                    {
                        int step = (int)currentPanYStep;                 
                        currentPanYStep -= step;
                        if (currentPanYStep < 0) currentPanYStep = 0;
                        sourceRect.Y += step;
                        if (sourceRect.Y >= destinationValue)
                        {
                            triggerTransition = true;
                        }
                    }
                    break;
                case ImageActionEnum.PanDown:
                    currentPanYStep -= SPEED_PAN_VERT;
                    if (currentPanYStep <= -1)
                    {
                        int step = (int)currentPanYStep;               
                        currentPanYStep = step - currentPanYStep;
                        if(currentPanYStep > 0) currentPanYStep = 0;
                        sourceRect.Y += step;
                        if (sourceRect.Y <= destinationValue)
                        {
                            triggerTransition = true;
                        }
                    }
                    break;
                case ImageActionEnum.ZoomOut:
                    // ZoomOut grows the driving side by 0.75 per call, scales the other side by
                    // its factor, and re-centres the rectangle on the image. From the 450x540
                    // start, height drives, and the width reaches about 690 (1.15 of the 600
                    // frame) after about 384 calls.
                    if (this.currentZoomFactorWidth == 1.0f)
                    {
                        this.currentRunningTotalWidth += SPEED_ZOOM;
                        this.currentRunningTotalHeight = this.currentRunningTotalWidth * this.currentZoomFactorHeight;
                        this.currentRunningTotalAdjX += 0;
                        this.currentRunningTotalAdjY += (int)(SPEED_ZOOM * this.currentZoomFactorHeight);
                    }
                    else
                    {
                        this.currentRunningTotalHeight += SPEED_ZOOM;
                        this.currentRunningTotalWidth = this.currentRunningTotalHeight * this.currentZoomFactorWidth;
                        this.currentRunningTotalAdjX += (int)(SPEED_ZOOM * this.currentZoomFactorWidth);
                        this.currentRunningTotalAdjY += 0;
                    }
                    sourceRect.Width = (int)(currentRunningTotalWidth);
                    sourceRect.Height = (int)(currentRunningTotalHeight);

                    // Centring puts X at half the leftover width and Y at half the leftover
                    // height. Y becomes negative once the rectangle is taller than the image.
                    int wdiff = currentImage.Width - sourceRect.Width;
                    int hdiff = sourceRect.Height - currentImage.Height;

                    sourceRect.X = wdiff / 2;
                    sourceRect.Y = -hdiff / 2;

                    // Use percentages to determine if we are done...
                    float rWidth = (float)sourceRect.Width / (float)screenBoundsRect.Width;

                    if (rWidth >= destinationValue)
                    {
                        triggerTransition = true;
                    }
                    break;

                case ImageActionEnum.ZoomIn:
                    // ZoomIn shrinks the same way from 750x900. It ends when the width falls to
                    // 0.85 of the frame, 510 pixels, after about 384 calls.
                    if (this.currentZoomFactorWidth == 1.0f)
                    {
                        this.currentRunningTotalWidth -= SPEED_ZOOM;
                        this.currentRunningTotalHeight = this.currentRunningTotalWidth * this.currentZoomFactorHeight;
                        this.currentRunningTotalAdjX += 0;
                        this.currentRunningTotalAdjY += (int)(SPEED_ZOOM * this.currentZoomFactorHeight);
                    }
                    else
                    {
                        this.currentRunningTotalHeight -= SPEED_ZOOM;
                        this.currentRunningTotalWidth = this.currentRunningTotalHeight * this.currentZoomFactorWidth;
                        this.currentRunningTotalAdjX += (int)(SPEED_ZOOM * this.currentZoomFactorWidth);
                        this.currentRunningTotalAdjY += 0;
                    }
                    sourceRect.Width = (int)(currentRunningTotalWidth);
                    sourceRect.Height = (int)(currentRunningTotalHeight);

                    int wdiff2 = currentImage.Width - sourceRect.Width;
                    int hdiff2 = sourceRect.Height - currentImage.Height;

                    sourceRect.X = wdiff2 / 2;
                    sourceRect.Y = -hdiff2 / 2;

                    // Use percentages to determine if we are done...
                    float rWidth2 = (float)sourceRect.Width / (float)screenBoundsRect.Width;
                    if (rWidth2 <= destinationValue)
                    {
                        triggerTransition = true;
                    }
                    break;
            }


            // While transitioning, update the older one
            if (currentTransitionType != TransitionTypeEnum.None)
            {
                // While any transition runs, the transitioning fields are advanced with their own
                // action and no end check. The return then skips the end-of-motion check below, so
                // no new transition starts until the running one is over.
                switch (transitioningImageAction)
                {
                    case ImageActionEnum.PanRight:
                        transitioningPanXStep += SPEED_PAN_HORIZ;
                        if (transitioningPanXStep >= 1)
                        {
                            int step = (int)transitioningPanXStep;
                            transitioningPanXStep -= step;
                            if (transitioningPanXStep < 0) transitioningPanXStep = 0;
                            transitioningSourceRect.X += step;
                        }
                        break;
                    case ImageActionEnum.PanLeft:
                        transitioningPanXStep -= SPEED_PAN_HORIZ;
                        if (transitioningPanXStep <= -1)
                        {
                            int step = (int)transitioningPanXStep;                            
                            transitioningPanXStep = step - transitioningPanXStep;
                            if (transitioningPanXStep > 0) transitioningPanXStep = 0;
                            transitioningSourceRect.X += step;
                        }
                        break;
                    case ImageActionEnum.PanUp:
                        transitioningPanYStep += SPEED_PAN_VERT;
                        if (transitioningPanYStep >= 1)
                        {
                            int step = (int)transitioningPanYStep;
                            transitioningPanYStep -= step;
                            if (transitioningPanYStep < 0) this.transitioningPanYStep = 0;
                            transitioningSourceRect.Y += step;
                        }
                        break;
                    case ImageActionEnum.PanDown:
                        transitioningPanYStep -= SPEED_PAN_VERT;
                        if (transitioningPanYStep <= -1)
                        {
                            int step = (int)transitioningPanYStep;                 
                            transitioningPanYStep = step-transitioningPanYStep;
                            if (transitioningPanYStep > 0) transitioningPanYStep = 0;
                            transitioningSourceRect.Y += step;
                        }
                        break;
                    case ImageActionEnum.ZoomOut:
                        if (this.transitioningZoomFactorWidth == 1.0f)
                        {
                            this.transitioningRunningTotalWidth += SPEED_ZOOM;
                            this.transitioningRunningTotalHeight = this.transitioningRunningTotalWidth * this.transitioningZoomFactorHeight;
                            this.transitioningRunningTotalAdjX += 0;
                            this.transitioningRunningTotalAdjY += (int)(SPEED_ZOOM * this.transitioningZoomFactorHeight);
                        }
                        else
                        {
                            this.transitioningRunningTotalHeight += SPEED_ZOOM;
                            this.transitioningRunningTotalWidth = this.transitioningRunningTotalHeight * this.transitioningZoomFactorWidth;
                            this.transitioningRunningTotalAdjX += (int)(SPEED_ZOOM * this.transitioningZoomFactorWidth);
                            this.transitioningRunningTotalAdjY += 0;
                        }
                        transitioningSourceRect.Width = (int)(transitioningRunningTotalWidth);
                        transitioningSourceRect.Height = (int)(transitioningRunningTotalHeight);

                        int wdiff = transitioningImage.Width - transitioningSourceRect.Width;
                        int hdiff = transitioningSourceRect.Height - transitioningImage.Height;

                        transitioningSourceRect.X = wdiff / 2;
                        transitioningSourceRect.Y = -hdiff / 2;
                        break;

                    case ImageActionEnum.ZoomIn:
                        if (this.transitioningZoomFactorWidth == 1.0f)
                        {
                            this.transitioningRunningTotalWidth -= SPEED_ZOOM;
                            this.transitioningRunningTotalHeight = this.transitioningRunningTotalWidth * this.transitioningZoomFactorHeight;
                            this.transitioningRunningTotalAdjX += 0;
                            this.transitioningRunningTotalAdjY += (int)(SPEED_ZOOM * this.transitioningZoomFactorHeight);
                        }
                        else
                        {
                            this.transitioningRunningTotalHeight -= SPEED_ZOOM;
                            this.transitioningRunningTotalWidth = this.transitioningRunningTotalHeight * this.transitioningZoomFactorWidth;
                            this.transitioningRunningTotalAdjX += (int)(SPEED_ZOOM * this.transitioningZoomFactorWidth);
                            this.transitioningRunningTotalAdjY += 0;
                        }
                        transitioningSourceRect.Width = (int)(transitioningRunningTotalWidth);
                        transitioningSourceRect.Height = (int)(transitioningRunningTotalHeight);

                        int wdiff2 = transitioningImage.Width - transitioningSourceRect.Width;
                        int hdiff2 = transitioningSourceRect.Height - transitioningImage.Height;

                        transitioningSourceRect.X = wdiff2 / 2;
                        transitioningSourceRect.Y = -hdiff2 / 2;
                        break;
                }
                return;
            }
            // We need to see if we need to transition - currentImage changes, currentTransitionType doesn't
            if (triggerTransition && currentViewerImageStyle != ViewerImageStyleEnum.Triggered)
            {
                // Triggered style never starts a transition here; it waits for the Trigger
                // methods. Scripted style uses the current entry's scriptedTransitionType, where
                // FadeIn or an unlisted value starts nothing. Random always cross-fades.
                if (currentViewerImageStyle == ViewerImageStyleEnum.Scripted)
                {
                    ImageProperties imageInfo = currentViewerScript.Current();

                    switch (imageInfo.scriptedTransitionType)
                    {
                        case TransitionTypeEnum.DissolveOut:
                            BeginTransitionDissolveOut(); break;
                        case TransitionTypeEnum.FadeOut:
                            BeginTransitionFadeOut(); break;
                        case TransitionTypeEnum.CrossFade:
                            BeginTransitionCrossFade(); break;
                        case TransitionTypeEnum.FadeIn:
                            break;

                    }
                }
                else
                {
                    BeginTransitionCrossFade();
                }
            }
        }


        /// <summary>
        /// Copies the current image, its rectangle, motion state and zoom values into the
        /// transitioning fields, then lets ChooseNextImage replace the current ones. The copy must
        /// come first because ChooseNextImage overwrites all of these. Rectangle is a struct, so
        /// the saved rectangle stays independent.
        /// </summary>
        private void BeginTransitionCrossFade()
        {
            currentTransitionType = TransitionTypeEnum.CrossFade;
            if (currentImage != null)
            {
                currentTransitionType = TransitionTypeEnum.CrossFade;
                transitioningImage = currentImage;
                transitioningImageTint = Color.White;
                transitioningSourceRect = this.sourceRect;
                transitioningImageAction = currentImageAction;

                // Zoom adjustments..
                transitioningRunningTotalWidth = this.currentRunningTotalWidth;
                transitioningRunningTotalHeight = this.currentRunningTotalHeight;
                transitioningRunningTotalAdjX = this.currentRunningTotalAdjX;
                transitioningRunningTotalAdjY = this.currentRunningTotalAdjY;
                transitioningPanXStep = currentPanXStep;
                transitioningPanYStep = currentPanYStep;
                transitioningZoomFactorWidth = currentZoomFactorWidth;
                transitioningZoomFactorHeight = currentZoomFactorHeight;

                // Alpha variables
                this.currentAlphaFactor = 0.0f;
                this.transitioningAlphaFactor = 1.0f;

                //Step 1-2
                transitionStep = (float)defaultTransitionFadeOutDuration / .0166666668f;
                // Uses the current entry's endingTransationDuration, or 4 seconds when it is zero.
                // It is read before ChooseNextImage moves the script on, so it belongs to the
                // entry that is ending.
                currentTransitionDuration = (currentViewerScript.Current().endingTransationDuration == 0) ? defaultTransitionFadeInDuration : currentViewerScript.Current().endingTransationDuration;
                transitionTimer = currentTransitionDuration;
            }

            ChooseNextImage();
        }
        /// <summary>
        /// Starts the current image fading from full alpha. The duration is the current entry's
        /// nonzero endingTransationDuration, or the 2 second default.
        /// </summary>
        private void BeginTransitionFadeOut()
        {
            // Task 1 - Start the current image going to 0 alpha over a period
            currentTransitionType = TransitionTypeEnum.FadeOut;
            currentAlphaFactor = 1.0f;            
            this.currentTransitionDuration = (currentViewerScript.Current().endingTransationDuration == 0) ? defaultTransitionFadeOutDuration : currentViewerScript.Current().endingTransationDuration;
            transitionTimer = currentTransitionDuration;
        }
        private void EndTransitionFadeOut()
        {
            
            // Only Scripted style moves on to fading in the next image. In other styles the faded
            // image stays with no transition running.
            if (currentViewerImageStyle == ViewerImageStyleEnum.Scripted)
            {
                currentTransitionType = TransitionTypeEnum.None;
                this.BeginTransitionFadeIn();
            }

        }
        /// <summary>
        /// Chooses the next image first, so it starts transparent and rises to full alpha over a
        /// fixed 4 seconds with no per-entry override.
        /// </summary>
        private void BeginTransitionFadeIn()
        {
            
            // Task 3 - Start the current image going to 0 alpha over a period
            ChooseNextImage();
            currentTransitionType = TransitionTypeEnum.FadeIn;
            currentAlphaFactor = 0.0f;
            currentTransitionDuration = defaultTransitionFadeInDuration;
            transitionTimer = currentTransitionDuration;
        }
        private void EndTransitionFadeIn()
        {
            currentTransitionType = TransitionTypeEnum.None;
        }

        /// <summary>
        /// Uses the same duration rule as the fade-out, with a 4 second default.
        /// </summary>
        private void BeginTransitionDissolveOut()
        {
            currentTransitionType = TransitionTypeEnum.DissolveOut;
            currentAlphaFactor = 1.0f;
            currentTransitionDuration = (currentViewerScript.Current().endingTransationDuration == 0) ? defaultTransitionDissolveDuration : currentViewerScript.Current().endingTransationDuration;
            transitionTimer = currentTransitionDuration;
        }
        /// <summary>
        /// A dissolve is followed by a plain fade-in of the next image, not by a dissolve-in.
        /// </summary>
        private void EndTransitionDissolveOut()
        {
            currentTransitionType = TransitionTypeEnum.None;
            BeginTransitionFadeIn();
        }

        /// <summary>
        /// Places the frame at the top of the screen. X is 0 on the Left, and on the Right it is
        /// the viewport width minus the frame width, so a 600 wide frame in a 1280 wide viewport
        /// starts at X 680. The cover rectangle starts 8 pixels further left and is 8 pixels wider,
        /// covering 672 to 1280 in that example. Re-assigning overlayTexture at the end rebuilds
        /// the overlay rectangle.
        /// </summary>
        public void RefreshFrameBounds()
        {
            Vector2 topLeft = Vector2.Zero;

            int boundWidth = this.width;
            int boundHeight = this.height;

            if (screenSide == Direction.Right)
            {
                topLeft.X = (ScreenManager.GetInstance().graphics.GraphicsDevice.Viewport.Width - boundWidth);
            }

            screenBoundsRect = new Rectangle((int)topLeft.X, (int)topLeft.Y, boundWidth, boundHeight);

            // we add 8 pixels around the image for covering...
            this.screenBoundsCoverRect = this.screenBoundsRect;
            this.screenBoundsCoverRect.X = this.screenBoundsCoverRect.X - 8;
            this.screenBoundsCoverRect.Width = this.screenBoundsCoverRect.Width + 8;

            // Recalcuate any frame settings as needed...
            overlayTexture = overlayTexture;//just to force the rectangle...
        }
#endregion
    }


}

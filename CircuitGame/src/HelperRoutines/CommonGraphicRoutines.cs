/*
 * Sets the display mode and viewport for a game drawn at a fixed 1280x720, in windowed or
 * full-screen mode, and provides a colour premultiplication helper. Display options are read
 * through DataManagement. RefreshDisplayProperties and RefreshDisplayPropertiesFromData apply them
 * to the GraphicsDeviceManager and then end in one of two places: PostScreenModeChange, which
 * picks a full-screen mode and may fall back to windowed, or ConfigureViewport directly, which
 * centres the 1280x720 viewport on the display. Back buffer sizes are written and ApplyChanges is
 * called before ConfigureViewport reads the device state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace CircuitGame.HelperRoutines
{
    public static class CommonGraphicRoutines
    {
        /// <summary>
        /// The fixed game resolution, from which the viewport size and the default back buffer size
        /// are taken.
        /// </summary>
        public const int SCREEN_WIDTH = 1280;
        public const int SCREEN_HEIGHT = 720;
        //This funcitons as the import for texture premultiplication. Should be called in the TextureLoader Class      
        public static Color PreMultiplyAlpha(this Color SourceColorWithAlpha)
        {
            try
            {
                Color PreMultipliedColorWithAlpha = SourceColorWithAlpha;

                // A fully transparent pixel becomes Color.Transparent, whatever its RGB values.
                if (SourceColorWithAlpha.A == 0)
                {
                    PreMultipliedColorWithAlpha = Color.Transparent;
                }
                else
                {
                    // Each channel is scaled by A/255 and truncated, while alpha itself is kept: R
                    // = 200 with A = 128 gives 200 × 0.50196 = 100.39, stored as 100.
                    float Alpha_Divider = ((float)SourceColorWithAlpha.A / 255.0f);
                    PreMultipliedColorWithAlpha.R = (byte)((float)PreMultipliedColorWithAlpha.R * Alpha_Divider); 
                    PreMultipliedColorWithAlpha.G = (byte)((float)PreMultipliedColorWithAlpha.G * Alpha_Divider); 
                    PreMultipliedColorWithAlpha.B = (byte)((float)PreMultipliedColorWithAlpha.B * Alpha_Divider);
                }

                return PreMultipliedColorWithAlpha;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Called By the GraphicsOptions Menu, may use different graphicsDevice by call in the View (GraphicsOptionsContainer)
        /// </summary>
        public static bool RefreshDisplayProperties(ref GraphicsDeviceManager graphics, out bool failedOnFS)
        {
            // Passes forceKeepFS as false, so on a display with no mode of at least 1280x720 the
            // game switches to windowed and reports failedOnFS.
            return RefreshDisplayProperties(false, ref graphics, out failedOnFS);
        }

        /// <summary>
        /// Always resets the back buffer to the game resolution first, because PostScreenModeChange
        /// searches for a larger full-screen mode only when the back buffer is exactly 1280x720.
        /// </summary>
        public static bool RefreshDisplayProperties(bool forceKeepFS, ref GraphicsDeviceManager graphics, out bool failedOnFS)
        {
            failedOnFS = false;
            // Both the device's presentation parameters and the manager's preferred size are set
            // to the same values.
            graphics.GraphicsDevice.PresentationParameters.BackBufferWidth = SCREEN_WIDTH;
            graphics.GraphicsDevice.PresentationParameters.BackBufferHeight = SCREEN_HEIGHT;
            graphics.PreferredBackBufferWidth = SCREEN_WIDTH;
            graphics.PreferredBackBufferHeight = SCREEN_HEIGHT;
            graphics.IsFullScreen = DataManagement.GetGameOptionBool("fullScreenEnabled", false);
            graphics.ApplyChanges();
            return PostScreenModeChange(forceKeepFS, ref graphics, out failedOnFS);
        }

        public static bool RefreshDisplayPropertiesFromData(out bool failedOnFS)
        {
            failedOnFS = false;
            // Unlike the other entry points, this takes the manager from
            // ScreenManager.GetInstance() instead of from the caller.
            GraphicsDeviceManager graphics = ScreenManager.GetInstance().graphics;
            
            graphics.IsFullScreen = DataManagement.GetGameOptionBool("fullScreenEnabled", false);
            graphics.ApplyChanges();  
            if (graphics.IsFullScreen)
            {
                bool FullScreenUsesRecommended = DataManagement.GetGameOptionBool("fullScreenUsesRecommended", false);
                int fullScreenResolutionWidth = DataManagement.GetGameOptionInt("fullScreenResolutionWidth", 0);
                int fullScreenResolutionHeight = DataManagement.GetGameOptionInt("fullScreenResolutionHeight", 0);
                // A stored width or height of 0, which is also the default when the option is
                // unset, means there is no custom resolution, so the recommended path is used.
                if ((fullScreenResolutionWidth == 0) || (fullScreenResolutionHeight == 0))
                {
                    FullScreenUsesRecommended = true;
                }
                if (!FullScreenUsesRecommended)
                {
                    // Only an exact width-and-height match among the adapter's supported modes is
                    // accepted.
                    var displayMode = graphics.GraphicsDevice.Adapter.SupportedDisplayModes.GetEnumerator();
                    bool hasMatch = false;
                    while (displayMode.MoveNext())
                    {
                        if ((displayMode.Current.Width == fullScreenResolutionWidth) && (displayMode.Current.Height == fullScreenResolutionHeight))
                        {
                            hasMatch = true;
                            break;
                        }   
                    }
                    // With no match, the option is rewritten to use the recommended mode and
                    // saved, so the next start skips this search.
                    if (!hasMatch)
                    {
                        DataManagement.SetGameOption("fullScreenUsesRecommended", true);
                        DataManagement.Save(false);
                        FullScreenUsesRecommended = true;
                    }
                    else
                    {
                        graphics.GraphicsDevice.PresentationParameters.BackBufferWidth = fullScreenResolutionWidth;
                        graphics.GraphicsDevice.PresentationParameters.BackBufferHeight = fullScreenResolutionHeight;
                        graphics.PreferredBackBufferWidth = fullScreenResolutionWidth;
                        graphics.PreferredBackBufferHeight = fullScreenResolutionHeight;
                        graphics.ApplyChanges();
                        // A matched custom mode returns here without calling PostScreenModeChange,
                        // so the fallback to windowed does not apply.
                        ConfigureViewport(ref graphics);

                        return true;
                    }
                }
                
                if (FullScreenUsesRecommended)
                {
                        graphics.GraphicsDevice.PresentationParameters.BackBufferWidth = SCREEN_WIDTH;
                        graphics.GraphicsDevice.PresentationParameters.BackBufferHeight = SCREEN_HEIGHT;
                        graphics.PreferredBackBufferWidth = SCREEN_WIDTH;
                        graphics.PreferredBackBufferHeight = SCREEN_HEIGHT;      
                        graphics.ApplyChanges();                   

                        // forceKeepFS is true here, which keeps full screen even when no mode of
                        // at least 1280x720 exists; failedOnFS then stays false.
                        return PostScreenModeChange(true, ref graphics,out failedOnFS);
                }                
                return true;
            }           
            else//we're in windowed mode
            {
                // Windowed mode always uses the game resolution.
                graphics.GraphicsDevice.PresentationParameters.BackBufferWidth = SCREEN_WIDTH;
                graphics.GraphicsDevice.PresentationParameters.BackBufferHeight = SCREEN_HEIGHT;
                graphics.PreferredBackBufferWidth = SCREEN_WIDTH;
                graphics.PreferredBackBufferHeight = SCREEN_HEIGHT;                
                graphics.ApplyChanges();
                ConfigureViewport(ref graphics);
                return true;
            }
            
            
        }

        /// <summary>
        /// This is called when any screen mode property is changed. At a minumum, this will
        /// refresh the viewport.
        /// </summary>
        /// <param name="failedOnFS">Returns true if it fails via the full screen mode</param>
        public static bool PostScreenModeChange(bool forceKeepFS, ref GraphicsDeviceManager graphics, out bool failedOnFS)
        {
            // failedOnFS becomes true only in the branch below that turns full screen off.
            failedOnFS = false;
            if (graphics.IsFullScreen)
            {
                // A mode is searched for only while the back buffer equals the game resolution; the
                // viewport is not reconfigured otherwise.
                if ((graphics.GraphicsDevice.PresentationParameters.BackBufferWidth == SCREEN_WIDTH) &&
                  (graphics.GraphicsDevice.PresentationParameters.BackBufferHeight == SCREEN_HEIGHT))
                {
                    var displayMode = graphics.GraphicsDevice.Adapter.SupportedDisplayModes.GetEnumerator();
                    int itr = 0;
                    int systemSupportedModeIndex = -1;
                    int largestWidth = int.MinValue;
                    int largestHeight = int.MinValue;

                    int closestWidth = int.MinValue;
                    while (displayMode.MoveNext())
                    {
                        // A mode qualifies when it is at least 1280x720 and at least as large in
                        // both width and height as the best mode so far; a later equal mode
                        // replaces an earlier one. Given 1280x720, 1920x1080 and 1600x1200 in that
                        // order, 1920x1080 is kept, since 1600 is narrower.
                        if ((displayMode.Current.Width >= SCREEN_WIDTH) && (displayMode.Current.Height >= SCREEN_HEIGHT))
                        {
                            if ((displayMode.Current.Width >= largestWidth) && (displayMode.Current.Height >= largestHeight))
                            {
                                largestWidth = displayMode.Current.Width;
                                largestHeight = displayMode.Current.Height;
                                systemSupportedModeIndex = itr;
                            }
                        }
                        else if (systemSupportedModeIndex == -1)
                        {
                            if ((displayMode.Current.Width >= SCREEN_WIDTH)  && (displayMode.Current.Width >= closestWidth))
                            {
                                closestWidth = displayMode.Current.Width;
                            }
                        }
                        itr++;
                    }
                    //check for a systemSupportedModeIndex > -1
                    // if we have a best fit, then set it here, go fullscreen
                    if (systemSupportedModeIndex > -1)
                    {
                        // The index serves only as a found flag; the chosen width and height
                        // become the preferred back buffer.
                        graphics.PreferredBackBufferWidth = largestWidth;
                        graphics.PreferredBackBufferHeight = largestHeight;
                    }
                    else
                    {
                        graphics.PreferredBackBufferWidth = SCREEN_WIDTH;
                        graphics.PreferredBackBufferHeight = SCREEN_HEIGHT;
                        // Without a qualifying mode, full screen is abandoned unless forceKeepFS
                        // is set. The option is set to false in the current game data (no save is
                        // made here) and false is returned. The viewport is left as it was in both
                        // branches.
                        if (!forceKeepFS)
                        {
                            failedOnFS = true;
                            graphics.IsFullScreen = false;
                            DataManagement.CurrentGameData.Options.SetValue("fullScreenEnabled",false);
                            graphics.ApplyChanges();
                            return false;
                        }
                        else
                        {
                            graphics.ApplyChanges();
                            return true;
                        }

                    }
                    // The chosen size is applied before ConfigureViewport reads the device's
                    // display mode and back buffer.
                    graphics.ApplyChanges();                    
                    ConfigureViewport(ref graphics);
                }
            }
            else//we're windowed, do the same without altering the back buffer
            {
                // Windowed mode keeps the back buffer and only resets the viewport origin.
                ConfigureViewport(ref graphics);
            }
            return true;
        }



        /// <summary>
        /// This call ensures we are drawing to the middle of the screen when applicable
        /// </summary>
        private static void ConfigureViewport(ref GraphicsDeviceManager graphics)
        {
            // Viewport is a struct, so the changes are made on a copy and take effect only when it
            // is assigned back at the end.
            Viewport v = graphics.GraphicsDevice.Viewport;
            if (graphics.IsFullScreen)
            {
                v.Width = SCREEN_WIDTH;//these are the game screen resolution, keep this here
                v.Height = SCREEN_HEIGHT;
                // The 1280x720 viewport is centred in the display: on a 1920x1080 display, X = 960
                // - 640 = 320 and Y = 540 - 360 = 180.
                v.X = (graphics.GraphicsDevice.DisplayMode.Width / 2) - (v.Width / 2);
                v.Y = (graphics.GraphicsDevice.DisplayMode.Height / 2) - (v.Height / 2);
                // On a display smaller than the game resolution, the offset is negative. It is
                // moved to 0 and the lost amount is added to the size, which the next checks clamp
                // to the back buffer. A 1024-wide display gives X = -128 and a width of 1408,
                // which is then clamped to the back buffer width.
                if (v.X < 0)
                {
                    int Diff = -(v.X);
                    v.X = 0;
                    v.Width += Diff;
                }
                if (v.Y < 0)
                {
                    int Diff = -(v.Y);
                    v.Y = 0;
                    v.Height += Diff;
                }

                if (v.Width > graphics.GraphicsDevice.PresentationParameters.BackBufferWidth)
                {
                    v.Width = graphics.GraphicsDevice.PresentationParameters.BackBufferWidth;
                }
                if (v.Height > graphics.GraphicsDevice.PresentationParameters.BackBufferHeight)
                {
                    v.Height = graphics.GraphicsDevice.PresentationParameters.BackBufferHeight;
                }
            }
            else
            {
                // Windowed viewports start at the top-left and keep their current size.
                v.X = 0;
                v.Y = 0;
            }

            graphics.GraphicsDevice.Viewport = v;            
        }
    }
}

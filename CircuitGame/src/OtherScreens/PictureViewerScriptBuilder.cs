/*
 * Fills the two shared picture-viewer scripts, one for the main menu and one for the end credits,
 * with their images in display order. Both scripts are created when the class is first used, and
 * InitalizeScripts appends each image, its action and its closing transition to them. Nothing is
 * loaded here: a script queues its asset names for background loading only when CommitImages is
 * called on it. Because AddImage always appends, calling InitalizeScripts more than once would
 * repeat every image in both loops, so it should run once before either script is committed or
 * stepped through.
 */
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
	/// This is a static class that holds the ViewerScripts used by the main menu and the end credits
	/// and fills them with their scripted images.
	/// </summary>
    public static class PictureViewerScriptBuilder {
        #region Fields
        /// <summary>
        /// The name must be non-empty or the ViewerScript constructor throws. It is also the key
        /// under which CommitImages queues this script's assets with BackgroundAssetLoader, so it
        /// stays distinct from the credits script's name.
        /// </summary>
        public static ViewerScript MainMenuScript = new ViewerScript("MAINMENUSCRIPT");
        /// <summary>
        /// Holds the end-credits images, which are added after the menu images in InitalizeScripts;
        /// its name is its own background-loading key.
        /// </summary>
        public static ViewerScript CreditsScript = new ViewerScript("CREDITSSCRIPT");
        #endregion

        #region Public functions
        /// <summary>
        /// Configures animations for all screens. 
        /// </summary>
        public static void InitalizeScripts() {
            #region Main menu images
            // Adds each images and their parameters to the list of assets to load
            MainMenuScript.AddImage(@"Menus/main/attract_screen_images/attract_intro_01",
                                    ImageActionEnum.ZoomOut, TransitionTypeEnum.CrossFade);

            // The main menu entries use the three-argument AddImage overload, which stores an
            // ending transition duration of 0 for each image.
            MainMenuScript.AddImage(@"Menus/main/attract_screen_images/attract_intro_02",
                                    ImageActionEnum.ZoomIn, TransitionTypeEnum.FadeOut);

            MainMenuScript.AddImage(@"Menus/main/attract_screen_images/attract_intro_03", ImageActionEnum.PanRight,
                                    TransitionTypeEnum.FadeOut);

            MainMenuScript.AddImage(@"Menus/main/attract_screen_images/attract_hydrator_01",
                                    ImageActionEnum.ZoomIn, TransitionTypeEnum.CrossFade);
        
            MainMenuScript.AddImage(@"Menus/main/attract_screen_images/attract_sidewalk_01",
                                    ImageActionEnum.ZoomOut, TransitionTypeEnum.FadeOut);

            MainMenuScript.AddImage(@"Menus/main/attract_screen_images/attract_holo-suit_01",
                                    ImageActionEnum.PanLeft, TransitionTypeEnum.CrossFade);

            // The order of these calls, not the numbers in the asset names, sets the playback
            // order. MoveNext walks the list from first to last, so attract_intro_05 here is shown
            // before attract_intro_04 below.
            MainMenuScript.AddImage(@"Menus/main/attract_screen_images/attract_intro_05",
                                    ImageActionEnum.PanRight, TransitionTypeEnum.FadeOut);

            MainMenuScript.AddImage(@"Menus/main/attract_screen_images/attract_intro_04",
                                    ImageActionEnum.PanLeft, TransitionTypeEnum.CrossFade);

            MainMenuScript.AddImage(@"Menus/main/attract_screen_images/attract_holo-suit_02",
                                    ImageActionEnum.PanRight, TransitionTypeEnum.CrossFade);

            MainMenuScript.AddImage(@"Menus/main/attract_screen_images/attract_teleporter_01",
                                    ImageActionEnum.ZoomIn, TransitionTypeEnum.CrossFade);

            // This is the eleventh and last menu image. The next MoveNext after it wraps the index
            // back to 0, so the attract loop restarts at attract_intro_01.
            MainMenuScript.AddImage(@"Menus/main/attract_screen_images/attract_dog",
                                    ImageActionEnum.ZoomOut, TransitionTypeEnum.FadeOut);

            #endregion

            #region end_credits images
            // Each credits image passes an ending transition duration of 1.0 explicitly and ends
            // with FadeOut, where the menu images default to 0.
            CreditsScript.AddImage(@"Menus/EndCredits/end_credits_image_01",
                                    ImageActionEnum.PanRight, TransitionTypeEnum.FadeOut, 1.0);
            CreditsScript.AddImage(@"Menus/EndCredits/end_credits_image_02",
                                    ImageActionEnum.ZoomIn, TransitionTypeEnum.FadeOut, 1.0);
            CreditsScript.AddImage(@"Menus/EndCredits/end_credits_image_03",
                                    ImageActionEnum.ZoomOut, TransitionTypeEnum.FadeOut, 1.0);

            CreditsScript.AddImage(@"Menus/EndCredits/end_credits_image_04",
                                    ImageActionEnum.ZoomOut, TransitionTypeEnum.FadeOut, 1.0);
            CreditsScript.AddImage(@"Menus/EndCredits/end_credits_image_05",
                                    ImageActionEnum.PanRight, TransitionTypeEnum.FadeOut, 1.0);
            CreditsScript.AddImage(@"Menus/EndCredits/end_credits_image_06",
                                    ImageActionEnum.PanLeft, TransitionTypeEnum.FadeOut, 1.0);

            CreditsScript.AddImage(@"Menus/EndCredits/end_credits_image_07",
                                    ImageActionEnum.PanRight, TransitionTypeEnum.FadeOut, 1.0);
            CreditsScript.AddImage(@"Menus/EndCredits/end_credits_image_08",
                                    ImageActionEnum.ZoomOut, TransitionTypeEnum.FadeOut, 1.0);
            CreditsScript.AddImage(@"Menus/EndCredits/end_credits_image_09",
                                    ImageActionEnum.PanLeft, TransitionTypeEnum.FadeOut, 1.0);

            CreditsScript.AddImage(@"Menus/EndCredits/end_credits_image_10",
                                    ImageActionEnum.ZoomOut, TransitionTypeEnum.FadeOut, 1.0);
            CreditsScript.AddImage(@"Menus/EndCredits/end_credits_image_11",
                                    ImageActionEnum.PanRight, TransitionTypeEnum.FadeOut, 1.0);
            // This is the twelfth and final credits image. Like the menu script, the credits
            // script wraps to its first image on the next MoveNext.
            CreditsScript.AddImage(@"Menus/EndCredits/end_credits_image_12",
                                    ImageActionEnum.ZoomOut, TransitionTypeEnum.FadeOut, 1.0);
            #endregion
        }

        

        #endregion
    }
}

/*
 * Static helpers that give the UI fixed answers about the build: a videos flag that is always
 * true, constant company, provider and splash strings, and one routine that swaps which of two
 * grids is shown. None of the getters read settings or files, so every call returns the same
 * value.
 */
using System;
using System.Linq;
using System.Windows.Controls;

namespace TelveBex.Tools
{
    /// <summary>
    /// Static class that provides access to version related information of the application
    /// </summary>
    public static class VersionsMgr
    {
        /// <summary>
        /// Method enables the visual and hides the other of the forms for the custom names
        /// </summary>
        /// <param name="grGroupCustomName">Grid control which contains the form to make visible. (Custom names)</param>
        /// <param name="grGroupBramezaName">Grid control which contains the form to hide. (Default names)</param>
        public static void ShowHideGroupCustomUI(Grid grGroupCustomName, Grid grGroupBramezaName)
        {
            // Collapsed, unlike Hidden, releases the second grid's layout space, so the visible
            // grid can take its place.
            grGroupCustomName.Visibility = System.Windows.Visibility.Visible;

            grGroupBramezaName.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Method that indicates whether help videos are available
        /// </summary>
        /// <returns>Always true</returns>
        public static bool VideosAvailable()
        {
            // A fixed value, so nothing can switch the videos off at runtime.
            bool blnResult = true;

            return blnResult;
        }

       
        /// <summary>
        /// Method returns a company name
        /// </summary>
        /// <returns>String that represents a the company name</returns>
        public static string GetCompanyName()
        {
            return "";
        }

       
        /// <summary>
        /// Method returns string
        /// </summary>
        /// <returns>String that contains info of provider for Weblink</returns>
        public static string GetAboutProviderForWeblink()
        {
            return "";
        }

        /// <summary>
        /// Method return ruta from image to use like start up
        /// </summary>
        /// <returns>String that represents a image path of the Startup</returns>
        public static string GetSplashscreenImagePath()
        {
            // This is a fixed text rather than a built path, so callers that load it as an image
            // must cope with it not naming a file.
            return "Unknown";
        }
    }
}

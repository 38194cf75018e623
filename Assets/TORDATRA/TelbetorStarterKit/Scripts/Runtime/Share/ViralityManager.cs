namespace TORDATRA.TelbetorStarterKit
{
    using System.IO;
    using UnityEngine;

    /// <summary>
    /// Opens the game's social pages, shares the score and the last screenshot through the device, and counts the viral events.
    /// </summary>
    public class ViralityManager : SingletonMB<ViralityManager>
    {
        /// <summary>
        /// The names form the PlayerPrefs keys "VIRALITY_GameOver" and "VIRALITY_Share"; renaming a
        /// value starts its count again from zero.
        /// </summary>
        public enum DatasPlayerPrefs
        {
            GameOver,
            Share
        }

        #region Inspector properties
        [SerializeField] private string _facebookUrl = "https://www.facebook.com/TelbetorGames";
        [SerializeField] private string _instagramUrl = "https://www.instagram.com/telbetorgames";
        [SerializeField] private string _twitterUrl = "https://twitter.com/TelbetorGames";
        [SerializeField] private string _youTubeUrl = "https://www.youtube.com/@TelbetorGames";
        [SerializeField] private LocalizationKey _shareTextId = LocalizationKey.Share_Text;
        [SerializeField, Tooltip("File of the screenshot, in Application.persistentDataPath.")]
        private string _screenshotName = "screenshot.png";
        #endregion

        #region Public methods
        public void OpenFacebookPage()
        {
            Application.OpenURL(_facebookUrl);
        }

        public void OpenInstagramPage()
        {
            Application.OpenURL(_instagramUrl);
        }

        public void OpenTwitterPage()
        {
            Application.OpenURL(_twitterUrl);
        }

        public void OpenYouTubePage()
        {
            Application.OpenURL(_youTubeUrl);
        }

        /// <summary>Takes the screenshot that Share sends with the score.</summary>
        public void CaptureScreenshot()
        {
            // On a phone the file name is relative to Application.persistentDataPath.
            ScreenCapture.CaptureScreenshot(_screenshotName);
        }

        /// <summary>Opens the device's share sheet with the score, the store link and the last screenshot.</summary>
        public void Share(int score)
        {
            // Counted before the platform check, so a share is counted on every platform even
            // where no sheet opens.
            InscreaseData(DatasPlayerPrefs.Share);

            // The share sheet is built through Android Java calls; on other platforms nothing
            // opens.
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            // The localized text takes the score as its {0} placeholder.
            string text = string.Format(SingletonMB<LocalizationManager>.instance.GetLocalizedString(_shareTextId), score)
                + " https://play.google.com/store/apps/details?id=" + Application.identifier;
            string screenshotPath = Path.Combine(Application.persistentDataPath, _screenshotName);

            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
            intent.Call<AndroidJavaObject>("setAction", "android.intent.action.SEND");
            intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", text);
            // ScreenCapture writes the file at the end of the frame, so a capture in the same
            // frame may not be found yet; then only the text is shared.
            if (File.Exists(screenshotPath))
            {
                // A file:// URI throws FileUriExposedException from Android 7: share a content:// URI of the app's FileProvider
                AndroidJavaObject screenshotFile = new AndroidJavaObject("java.io.File", screenshotPath);
                // Needs AndroidX FileProvider in the build and a provider declared with the
                // authority "<identifier>.fileprovider", or getUriForFile throws.
                AndroidJavaClass fileProviderClass = new AndroidJavaClass("androidx.core.content.FileProvider");
                AndroidJavaObject screenshotUri = fileProviderClass.CallStatic<AndroidJavaObject>("getUriForFile", activity, Application.identifier + ".fileprovider", screenshotFile);
                intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.STREAM", screenshotUri);
                intent.Call<AndroidJavaObject>("addFlags", 1); // FLAG_GRANT_READ_URI_PERMISSION
                intent.Call<AndroidJavaObject>("setType", "image/png");
            }
            else
            {
                intent.Call<AndroidJavaObject>("setType", "text/plain");
            }

            // The chooser shows the app list every time instead of a remembered default app.
            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intent, "Share");
            activity.Call("startActivity", chooser);
        }

        /// <summary>Counts one more event of this kind (kept in PlayerPrefs).</summary>
        public void InscreaseData(DatasPlayerPrefs data)
        {
            string key = "VIRALITY_" + data;
            // Saved at once so the count survives the app being killed.
            PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
            PlayerPrefs.Save();
        }
        #endregion
    }
}

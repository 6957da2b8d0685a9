using System.Collections.Generic;
using Common.Port.NGUI;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Unity.View;
using UnityEngine;

/// <summary>
/// Used to decouple DialogueSetting to the application visual version.
/// </summary>
public partial class ApplicationViewMonoBehaviour
{
    /// <summary>
    /// Base popup view for game settings.
    /// <para>
    /// All its child objects implement a UI like the iOS settings e.g. its sound muting should be treated like the system sound settings of iOS.
    /// </para>
    /// <para>
    /// It also holds the current credit code of the user account and displays it.
    /// </para>
    /// </summary>
    public abstract class DialogueSettingBase : LifeViewMonoBehaviour.DialogueBase
    {
        #region PublicProperties

        /// <summary>
        /// The window contains settings like sound muting or code reset and buttons linking to other windows.
        /// </summary>
        public GameObject WindowOverview;

        /// <summary>
        /// The window to enter a new code and activate it.
        /// </summary>
        public GameObject WindowCodeInput;

        /// <summary>
        /// The window gets shown between the request for code activation to the response of the server.
        /// </summary>
        public GameObject WindowCodeInputWaiting;

        /// <summary>
        /// The window for a failed code activation.
        /// </summary>
        public GameObject WindowCodeInputFailed;

        /// <summary>
        /// The window contains buttons like "Ask a friend" to open some form of contact.
        /// </summary>
        public GameObject WindowSupportOptions;

        /// <summary>
        /// The window contains buttons like "Backup to server" to open some form of backup.
        /// </summary>
        public GameObject WindowBackupOptions;

        /// <summary>
        /// The window contains imprint for social sites.
        /// </summary>
        public GameObject WindowImprint;

        /// <summary>
        /// Setup components to build up imprint name.
        /// </summary>
        public GameObject[] ObjectsSetupImprint;

        #endregion
        
        #region PrivateProperties

        /// <summary>
        /// This all windows.
        /// </summary>
        readonly List<GameObject> windows = new List<GameObject>();

        // needed to work around a reposition problem if the container is a UIScrollView with an internal UIPanel
        IEnumerable<UnityUIHelper.ResetScrollViewHelper> resetScrollViewHelpers;

        #endregion

        #region PublicMethods

        /// <summary>
        /// Shows this component with data provided by given <see cref="UnityViewProxy"/>.
        /// </summary>
        /// <param name="facade">The facade to be shown.</param>
        public override void Load(UnityViewProxy facade)
        {
            // Scroll views are collected only once, on the first Show, and reused for every later
            // page switch.
            if (null == resetScrollViewHelpers)
            {
                resetScrollViewHelpers = UnityUIHelper.ResetScrollViewHelper.CollectScrollViews(gameObject, true);
            }

            base.Load(facade);

            // The window list is appended to on every Show and never cleared, so repeated showings
            // add the same windows again; page switching still behaves the same because each entry
            // is only set active or inactive.
            windows.Add(WindowOverview);
            windows.Add(WindowCodeInput);
            windows.Add(WindowCodeInputWaiting);
            windows.Add(WindowCodeInputFailed);
            windows.Add(WindowSupportOptions);
            windows.Add(WindowBackupOptions);
            windows.Add(WindowImprint);
            
            // Toggle and checkbox containers are looked up including inactive objects, so settings
            // on hidden pages are filled in too.
            UnityGameObjectHelper.Call<DialogueSettingToggleContainerBase>(gameObject, component => component.Load(facade), true);
            UnityGameObjectHelper.Call<DialogueSettingCheckboxContainerBase>(gameObject, component => component.Load(facade), true);

            ShowImplementation();

            // ShowImplementation runs before refreshIntentButton so the intent button reflects the
            // settled state.
            refreshIntentButton();
        }

        /// <summary>
        /// This overload only switches the imprint set-up objects on or off and does not show the
        /// dialogue.
        /// </summary>
        public void Show(UnityPopupSettingViewComponent.Setup data)
        {
            // use imprint set up pieces.
            foreach (var objectImprint in this.ObjectsSetupImprint)
            {
                objectImprint.SetActive(data.UseImprint);
            }
        }

        /// <summary>
        /// Closes this component and releases all resources.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
        }

        /// <summary>
        /// Open the standard overview page.
        /// </summary>
        public void ShowWindowOverview()
        {
            Show(WindowOverview);
        }

        /// <summary>
        /// Open the credit code input window.
        /// </summary>
        public void ShowWindowCodeInput()
        {
            // clear inputs before showing
            foreach (var input in UnityGameObjectHelper.FindComponentsRecursively<UIInput>(WindowCodeInput, true))
            {
                // Only the input labels are cleared, so the next code entry starts empty.
                input.label.text = string.Empty;
            }

            Show(WindowCodeInput);
        }

        /// <summary>
        /// Open the credit code waiting window showing a spinning graphic.
        /// <para>
        /// Is shown automatically after the code input, but is kept even if the settings dialogue is closed several times until the backend sends a response.
        /// </para>
        /// </summary>
        public void ShowWindowCodeInputWaiting()
        {
            // No inputs are cleared here; the waiting page only shows a spinner.
            Show(WindowCodeInputWaiting);
        }

        /// <summary>
        /// Open the standard support page.
        /// </summary>
        public void ShowWindowSupportOptions()
        {
            Show(WindowSupportOptions);
        }

        /// <summary>
        /// Open the standard backup page.
        /// </summary>
        public void ShowWindowBackupOptions()
        {
            Show(WindowBackupOptions);
        }

        /// <summary>
        /// Open the standard imprint page.
        /// </summary>
        public void ShowWindowImprint()
        {
            Show(WindowImprint);
        }

        /// <summary>
        /// Open the credit code input failed window.
        /// <para>
        /// Is shown after a wrong code input.
        /// </para>
        /// </summary>
        public void ShowWindowCodeInputFailed()
        {
            // clear inputs before showing
            foreach (var input in UnityGameObjectHelper.FindComponentsRecursively<UIInput>(WindowCodeInputFailed, true))
            {
                // The failed page's inputs are cleared as well, so a retry starts empty.
                input.label.text = string.Empty;
            }

            Show(WindowCodeInputFailed);
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Exactly one page stays active: the one passed in. Any window not in the list is left
        /// untouched.
        /// </summary>
        void Show(GameObject window)
        {
            foreach (GameObject gameObject in this.windows)
            {
                gameObject.SetActive(gameObject == window);
            }

            // Scroll views are reset after each page switch so newly active content is laid out
            // from the start.
            UnityUIHelper.ResetScrollViewHelper.ResetScrollViewHelpers(this.resetScrollViewHelpers);
        }

        #endregion
    }
}

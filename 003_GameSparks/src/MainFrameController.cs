/*
 * Builds the swipeable front-end menu. Each page scene is loaded additively, and its FrameContent
 * is moved into the active scene, added to the Swipie and the source scene unloaded. A stack of
 * settings entries, one per active page or popup, decides what shows. The top entry drives the top
 * panel and shelf fades, the background scene, swipe input and the active page's alpha. Page
 * changes replace the top entry. Popups push on show, pop without applying on dismiss, and apply
 * the new top only when their out animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using BrickWars.Analytics;

public class MainFrameController : MonoBehaviour
{
    [Header("Configuration")]
    [Tooltip("Our Swipie")]
    public Swipie m_Swipie;

    [Tooltip("Scene files containing menu pages")]
    public string[] m_MenuPageScenes;

    [Tooltip("GameObject used as the Content Root")]
    public GameObject m_ContentRoot;

    [Tooltip("GameObject that holds the top panel")]
    public GameObject m_TopPanel;

    [Tooltip("The index of the primary screen. Game will start with this screen having focus")]
    public int m_PrimaryScreenIndex;

    [Tooltip("This object is for visual reference when authoring, it will be de-activated on load in game play")]
    public GameObject m_LayoutReference;

    [Tooltip("Reference to the shelf controller")]
    public ShelfController m_ShelfController;

    [Tooltip("Object that contains the background scene")]
    public GameObject m_BackgroundScene;

    [Tooltip("Scenes are found in this directory")]
    public string m_ScenesRootDirectory = "FrontEnd";

    [Tooltip("Reference to the sound to play when sliding to a new page")]
    public ISound m_SlideToNewPageSound;

    [Header("Popups")]
    public PopupBase m_NotEnoughGemsPopup;
    public PopupBase m_NotEnoughCoinsPopup;
    [Tooltip("Error popup")]
    public ErrorMessagePopupController m_ErrorPopup;

    #region Settings Stack
    /// <summary>
    /// One stack entry: what to show while a given page or popup is on top. m_Popup is null for
    /// page entries.
    /// </summary>
    public class FrameMainSettings {
        public PopupBase m_Popup;
		public bool m_ShowTopBar;
		public bool m_ShowShelf;
        public bool m_ShowBackgroundScene;
        public bool m_SwipieEnabled;
        public float m_FrameTargetAlpha;

        /// <summary>
        /// Popup entries always turn swiping off. A full-screen popup sets the page's target alpha
        /// to 0, which also makes that page non-interactable through FrameContent.
        /// </summary>
        public static FrameMainSettings FromPopup(PopupBase popup, bool fullScreenPopup) {
            var settings = new FrameMainSettings();
            settings.m_Popup = popup;
            settings.m_ShowShelf = popup.m_ShowShelf;
            settings.m_ShowTopBar = popup.m_ShowTopBar;
            settings.m_ShowBackgroundScene = popup.m_ShowBackgroundScene;
            settings.m_SwipieEnabled = false;
            settings.m_FrameTargetAlpha = fullScreenPopup ? 0.0f : 1.0f;
            return settings;
        }

        /// <summary>
        /// Inverts the page's hide flags, so a page with m_HideShelf set gives m_ShowShelf false.
        /// Swiping is re-enabled and the page is fully visible.
        /// </summary>
        public static FrameMainSettings FromFrameContent(FrameContent content) {
            var settings = new FrameMainSettings();
            settings.m_Popup = null;
            settings.m_ShowShelf = !content.m_HideShelf;
            settings.m_ShowTopBar = !content.m_HideTopPanel;
            settings.m_ShowBackgroundScene = content.m_ShowBackgroundScene;
            settings.m_SwipieEnabled = true;
            settings.m_FrameTargetAlpha = 1.0f;
            return settings;
        }
    }

    /// <summary>
    /// DoNotApplyNow keeps the current visuals in place, e.g. while a popup animates out, until
    /// ApplySettings is called later.
    /// </summary>
    public enum PopSettingsOptions {
        ApplyNow,
        DoNotApplyNow
    }

    /// <summary>
    /// Only the top entry is ever applied. Entries below it are reapplied when the entries above
    /// them are popped with ApplyNow.
    /// </summary>
    private Stack<FrameMainSettings> m_SettingsStack = new Stack<FrameMainSettings>();
    #endregion

    public CanvasGroup m_RootCanvasGroup;
    #region Private Variables
    private CanvasGroup m_TopPanelCanvasGroup;
	private CanvasGroup m_ShelfCanvasGroup;
    /// <summary>
    /// Counts FrameContent objects moved out of loaded scenes, not scenes. It is compared with
    /// m_MenuPageScenes.Length to detect the end of loading.
    /// </summary>
    private int m_LoadedScreens;
	private bool m_ShowTopPanel;
	private bool m_ShowShelf;
    private bool m_ShowBackgroundScene;
    private static MainFrameController s_Instance;
    private FrontEndBackgroundCameraController m_BackgroundCameraController;

    #endregion

    #region Public getters
    /// <summary>
    /// Null until this object's Start has run.
    /// </summary>
    public static MainFrameController Instance {
        get {
            return s_Instance;
        }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// The slide sound plays only when the target really changes and a sound is set. The target is
    /// assigned in either case.
    /// </summary>
    public void UI_SlideToPage(int pageNum) {
        if (m_Swipie.TargetPage != pageNum && m_SlideToNewPageSound != null) {
            m_SlideToNewPageSound.Play(AudioManager.Instance, Vector3.zero);
        }
        m_Swipie.TargetPage = pageNum;
    }

    public void UI_ShowUnavailablePopup() {
    }

    public void UI_OnXPPressed() {
        BrickWars.Analytics.Events.ui_interact_topbar.Submit(BrickWars.Analytics.Events.ui_interact_topbar.location.xp);
    }

    public void UI_OnAddCoinsPressed() {
        BrickWars.Analytics.Events.ui_interact_topbar.Submit(BrickWars.Analytics.Events.ui_interact_topbar.location.coins);
    }

    public void UI_OnAddGemsPressed() {
        BrickWars.Analytics.Events.ui_interact_topbar.Submit(BrickWars.Analytics.Events.ui_interact_topbar.location.gems);
    }

    public void ShowErrorPopup(string errorMessage, System.Action onDismissed = null) {
        if (m_ErrorPopup != null) {
            m_ErrorPopup.Show(errorMessage, onDismissed);
        }
    }

    public void ShowNotEnoughCoins() {
        if (m_NotEnoughCoinsPopup != null) {
            m_NotEnoughCoinsPopup.ShowPopup();
        }
    }

    public void ShowNotEnoughGemsPopup() {
        if (m_NotEnoughGemsPopup != null) {
            m_NotEnoughGemsPopup.ShowPopup();
        }
    }
    #endregion

    /// <summary>
    /// The Swipie events are hooked up before any scene is loaded, so page changes made when
    /// loading finishes reach OnActivePageChanged.
    /// </summary>
    void Start() {
        s_Instance = this;
        m_TopPanelCanvasGroup = m_TopPanel.GetComponent<CanvasGroup>();
		m_ShelfCanvasGroup = m_ShelfController.GetComponent<CanvasGroup>();

        m_Swipie.OnActivePageChanged += OnActivePageChanged;
        m_Swipie.OnBeginPageChange += OnBeginChangingPage;
        m_LoadedScreens = 0;

        if (m_LayoutReference != null) {
			m_LayoutReference.SetActive(false);
		}

        // load our scenes in additively
        foreach (var scene in m_MenuPageScenes) {
            // With the default root directory, a scene entry "Shop" loads "FrontEnd/Shop".
            // Additive loads finish on later frames, and ContinueLoadingScreens picks them up from
            // Update.
            string sceneName = m_ScenesRootDirectory + "/" + scene;
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        }

        NewsManager.Instance.Refresh(null);
    }

    void Update() {
        ContinueLoadingScreens();
        FadeTopPanel();
		FadeShelf();
        UpdateInteractable();

        if (m_BackgroundScene.activeSelf != m_ShowBackgroundScene) {
            m_BackgroundScene.SetActive(m_ShowBackgroundScene);
        }

        FrontEndBackgroundCameraController bgCamController = BackgroundCameraController;
        if (bgCamController != null) {
            Vector3 camPos = bgCamController.transform.localPosition;
            // The camera's x follows the fractional swipe position. Page 2 sits at x = 0, and a
            // position of 3.5 gives 1.5 * m_MoveSpeed. Y and z are kept.
            camPos.x = (m_Swipie.CurrentPage - 2.0f) * bgCamController.m_MoveSpeed;
            bgCamController.transform.localPosition = camPos;
        }

        if (m_ShelfController != null) {
            m_ShelfController.HighlightButton(m_Swipie.CurrentPage);
        }
    }

    /// <summary>
    /// Input on the whole frame is blocked while the swipe position is more than 0.01 pages from
    /// the active page, that is, during a slide.
    /// </summary>
    void UpdateInteractable() {
        float currentPage = m_Swipie.CurrentPage;
        float activePage = m_Swipie.ActivePage;
        float dist = Mathf.Abs(currentPage - activePage);
        if (dist < 0.01f) {
            m_RootCanvasGroup.interactable = true;
        } else {
            m_RootCanvasGroup.interactable = false;
        }
    }

    #region Private methods
    /// <summary>
    /// Looks up the camera controller lazily. While none exists, the scene search repeats on every
    /// call.
    /// </summary>
    private FrontEndBackgroundCameraController BackgroundCameraController {
        get {
            if (m_BackgroundCameraController == null) {
                m_BackgroundCameraController = FindObjectOfType<FrontEndBackgroundCameraController>();
            }
            return m_BackgroundCameraController;
        }
    }

    private void FadeTopPanel() {
		if ( m_TopPanelCanvasGroup == null ) {
			return;
		}
		float targetAlpha = m_ShowTopPanel ? 1.0f : 0.0f;
		// At 4 alpha units per second, a full fade in or out takes 0.25 seconds.
		m_TopPanelCanvasGroup.alpha = Mathf.MoveTowards(m_TopPanelCanvasGroup.alpha, targetAlpha, 4.0f * Time.deltaTime);
        // The panel is deactivated only once its alpha reaches 0, so it stays visible through the
        // fade-out.
        m_TopPanel.gameObject.SetActive(m_TopPanelCanvasGroup.alpha > 0.0f);
	}

	private void FadeShelf() {
		if ( m_ShelfController == null ) {
			return;
		}
		float targetAlpha = m_ShowShelf ? 1.0f : 0.0f;
        m_ShelfCanvasGroup.alpha = Mathf.MoveTowards(m_ShelfCanvasGroup.alpha, targetAlpha, 4.0f * Time.deltaTime);
        m_ShelfController.gameObject.SetActive(m_ShelfCanvasGroup.alpha > 0.0f);
    }

    /// <summary>
    /// Pages without a FrameContent leave the stack as it is. Otherwise the current top entry is
    /// replaced by the new page's entry, and the entry below it is applied briefly on the way.
    /// </summary>
    private void OnActivePageChanged(int fromPage, int toPage) {
        FrameContent content = GetPageFrameContent(toPage);
        if (content == null) {
            return;
        }

        if (m_SettingsStack.Count > 0) {
            PopSettings(PopSettingsOptions.ApplyNow);
        }

        PushSettings(FrameMainSettings.FromFrameContent(content));
    }

    private void OnBeginChangingPage(int fromPage) {
    }
    #endregion

    private FrameContent GetPageFrameContent(int pageIndex) {
        Swipie.Page page = m_Swipie.GetPage(pageIndex);
        // Returns null when the index has no page, the page has no content, or the content has no
        // FrameContent.
        if (page == null || page.m_Content == null) {
            return null;
        }
        FrameContent content = page.m_Content.GetComponent<FrameContent>();
        return content;
    }

    private void ContinueLoadingScreens() {
        // Once every expected page has been found this does no work, so OnFinishedLoadingScreens
        // runs only on the frame the count is reached.
        if (m_LoadedScreens < m_MenuPageScenes.Length) {
            // move newly loaded screens into primary scene and add them to swipie
            int numScenes = SceneManager.sceneCount;
            for (int i = 0; i < numScenes; ++i) {
                var loadedScene = SceneManager.GetSceneAt(i);
                // The active scene is the one the pages are moved into, so it is skipped.
                if (!loadedScene.isLoaded || loadedScene == SceneManager.GetActiveScene()) {
                    continue;
                }
                foreach (var rootGO in loadedScene.GetRootGameObjects()) {
                    // Each FrameContent found under a root object is moved to the active scene
                    // before its source scene is unloaded. Otherwise it would be destroyed along
                    // with that scene.
                    var content = rootGO.GetComponentInChildren<FrameContent>();
                    if (content == null) {
                        continue;
                    }
					// move the content gameobject into the active scene so that it
					// no longer depends on the source scene
					SceneManager.MoveGameObjectToScene( content.gameObject, SceneManager.GetActiveScene() );

                    // add the page to swipie
                    m_Swipie.AddPage(content.gameObject, loadedScene.name, false, true);

                    // unload the scene we moved from
                    SceneManager.UnloadSceneAsync(loadedScene);

                    // increment loaded scene count
                    m_LoadedScreens++;
                }
            }

            // check if we're done
            if (m_LoadedScreens >= m_MenuPageScenes.Length) {
                // Snapping to the primary page makes the Swipie report the active page, which
                // pushes that page's settings.
                OnFinishedLoadingScreens();
            }
        }
    }

    private void OnFinishedLoadingScreens() {
        SnapToPage(m_PrimaryScreenIndex);
    }

    private void SnapToPage(int pageIndex) {
        m_Swipie.SnapToPage(pageIndex);
    }

    /// <summary>
    /// Only stores the targets. The fades and the background toggle take effect in the following
    /// Update calls.
    /// </summary>
    private void ApplySettings(FrameMainSettings settings) {
        m_ShowTopPanel = settings.m_ShowTopBar;
        m_ShowShelf = settings.m_ShowShelf;
        m_ShowBackgroundScene = settings.m_ShowBackgroundScene;
        m_Swipie.InputEnabled = settings.m_SwipieEnabled;

        // The alpha goes to whichever page is active at this moment, not to a page stored with the
        // entry.
        var content = GetPageFrameContent(m_Swipie.ActivePage);
        if (content != null) {
            content.TargetAlpha = settings.m_FrameTargetAlpha;
        }
    }

    public void PushSettings(FrameMainSettings settings) {
        // Only the top entry is checked, so the same popup shown twice in a row is logged and
        // ignored. The earlier settings stay applied.
        if (settings.m_Popup != null && m_SettingsStack.Count > 0 && m_SettingsStack.Peek().m_Popup == settings.m_Popup) {
            Debug.LogFormat("Popup {0} pushed to stack twice.", settings.m_Popup.name);
            return;
        }

        m_SettingsStack.Push(settings);

        ApplySettings(settings);
    }

    public void PopSettings(PopSettingsOptions options) {
        // The stack must not be empty here: Stack.Pop throws on an empty stack. If nothing is left
        // after the pop, nothing is applied.
        m_SettingsStack.Pop();

        if (m_SettingsStack.Count > 0 && options == PopSettingsOptions.ApplyNow) {
            ApplySettings(m_SettingsStack.Peek());
        }
    }

    public void OnPopupShown(PopupBase popup, bool fullScreenPopup) {
        // push popup onto the stack
        PushSettings(FrameMainSettings.FromPopup(popup, fullScreenPopup));
    }

    public void OnPopupDismissed(PopupBase popup, bool fullScreenPopup) {
        // Visuals stay as the popup left them until OnPopupAnimOutDone applies the new top entry.
        PopSettings(PopSettingsOptions.DoNotApplyNow);
    }

    public void OnPopupAnimOutDone(PopupBase popup, bool fullScreenPopup) {
        // Reapplies whatever is now on top: normally the page entry under the dismissed popup.
        if (m_SettingsStack.Count > 0) {
            ApplySettings(m_SettingsStack.Peek());
        }
    }

}

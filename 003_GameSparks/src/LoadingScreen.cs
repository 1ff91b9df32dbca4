/*
 * Persistent scene loader. TransitionToScene starts an asynchronous single-mode load and shows the
 * canvas. FixedUpdate then moves the bar using the larger of the real and simulated progress. When
 * loading finishes, a coroutine waits 10 frames and plays the "AnimateOut" tween if automatic
 * transition-out is set. It then runs the completion callback, waits 20 more frames and hides the
 * canvas. Instance returns the scene's loader or creates one so that coroutines have a host.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using DG.Tweening;

public class LoadingScreen : MonoBehaviour
{
	public delegate void TransitionComplete();

    public TextMeshProUGUI m_LoadingPercentText;
    public RectTransform m_LoadingBarRectTransform;
    public GameObject m_TransitionAnimationObject;

	AsyncOperation m_SceneLoader;
    public Canvas m_Canvas;
    CanvasGroup m_CanvasGroup;
	bool m_AutomaticTransitionOut;
	TransitionComplete m_OnTransitionComplete;
	float m_DummyProgress;

	static LoadingScreen s_Instance;

	#region Singleton
	public static LoadingScreen Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType<LoadingScreen>();

				// When the scene has no loader, a new GameObject carrying this component is
				// created, so Instance is never null.
				if (s_Instance == null)
				{
					// Hackjob because non-monobehaviours can't have coroutine
					s_Instance = new GameObject("SceneLoader_Editor", typeof(LoadingScreen)).GetComponent<LoadingScreen>();
				}
			}

			return s_Instance;
		}
	}
	#endregion

	public void TransitionToScene(string sceneName, bool autoTransitionOut = true, TransitionComplete onTransitionComplete = null)
	{
		ConnectionLog.Msg("TransitionToScene("+sceneName+", "+autoTransitionOut+")");

        m_DummyProgress = 0f;
        m_AutomaticTransitionOut = autoTransitionOut;
		m_OnTransitionComplete = onTransitionComplete;

		m_SceneLoader = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
		// The new scene activates as soon as loading completes; nothing holds it back.
		m_SceneLoader.allowSceneActivation = true;

        ShowLoadingScreen();
	}

    public void ShowLoadingScreen()
    {
        if (m_CanvasGroup != null)
            m_CanvasGroup.alpha = 1;

        if (m_Canvas != null)
            m_Canvas.enabled = true;
    }

    public void SetProgress(float progressFraction)
    {
        // The bar never shows less than the simulated progress, so it keeps moving while real
        // progress stalls.
        progressFraction = Mathf.Max(m_DummyProgress, progressFraction);

        if (m_LoadingBarRectTransform)
            m_LoadingBarRectTransform.localScale = new Vector2(progressFraction, m_LoadingBarRectTransform.localScale.y);

        if (m_LoadingPercentText)
            m_LoadingPercentText.text = string.Format("{0}%", (int)(progressFraction * 100));
    }

    private void Start()
	{
        if (m_TransitionAnimationObject != null)
        {
            m_CanvasGroup = m_TransitionAnimationObject.GetComponent<CanvasGroup>();
        }

		// DontDestroyOnLoad works only on root objects, so the loader is detached from its parent
		// first.
		transform.SetParent(null);
		DontDestroyOnLoad(gameObject);
	}

	private void FixedUpdate()
	{
		if (m_SceneLoader == null)
			return;

		float progress = m_SceneLoader.progress;

        // Simulated progress gains 0.15 per second of fixed time and is kept between real progress
        // and 0.95. For example, with a 0.02 s step it gains 0.003 per call and reaches 0.95 after
        // about 6.3 s of stalled loading.
        m_DummyProgress = Mathf.Clamp(m_DummyProgress + Time.fixedDeltaTime * 0.15f, progress, 0.95f);
        SetProgress(progress);

        if (m_SceneLoader.isDone)
		{
			// Cleared before starting the coroutine, so later FixedUpdate calls return early and
			// the coroutine starts only once.
			m_SceneLoader = null;

			StartCoroutine(DelayedTransitionOut());
		}
	}

	private IEnumerator DelayedTransitionOut()
	{
		int frameDelay = 10;

		while (frameDelay > 0)
		{
			yield return new WaitForEndOfFrame();
			frameDelay--;
		}

		if (m_TransitionAnimationObject != null && m_AutomaticTransitionOut)
		{
			CanvasGroup cg = m_TransitionAnimationObject.GetComponent<CanvasGroup>();

			// Alpha is reset to 1 so the out animation starts from fully visible.
			if (cg != null)
				cg.alpha = 1;

			const string k_Animate = "AnimateOut";
			DOTween.Restart(m_TransitionAnimationObject, k_Animate);
			DOTween.Play(m_TransitionAnimationObject, k_Animate);
		}

		// frame delay for DelayedObject to setup
		if (m_OnTransitionComplete != null)
			m_OnTransitionComplete();

		frameDelay = 20;

		while (frameDelay > 0)
		{
			yield return new WaitForEndOfFrame();
			frameDelay--;
		}

        // The canvas is hidden 20 frames after the callback, which leaves time for the out
        // animation.
        if (m_Canvas != null)
            m_Canvas.enabled = false;

		yield return null;
	}
}

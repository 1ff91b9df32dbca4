/*
 * Runs the startup sequence: connect and log in to GameSparks, refresh the config bundle, then
 * load the initial scene, while feeding combined progress to a LoadingScreen. The work is split
 * into LoadingJob objects with dependencies; a job with none begins in its constructor, and the
 * others begin on the first Update after all their dependencies are done and none failed. Update
 * ticks every job each frame, averages their progress and destroys this object when any job fails
 * or when all are done, in the latter case submitting load analytics and starting the loading
 * screen's scene transition. DontDestroyOnLoad keeps it alive across scene loads until then.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.SceneManagement;
using GameSparks.Core;
using GameSparks.Api.Responses;

public class StartupManager : MonoBehaviour
{
    /// <summary>
    /// Static so it outlives this object: the first startup doesn't call GS.Reconnect, and any
    /// later startup does.
    /// </summary>
    static bool s_didConnect = false;

    private static StartupManager s_Instance;

	public LoadingScreen m_LoadingScreen;
	public string m_InitialScene;

    private abstract class LoadingJob
    {
        /// <summary>
        /// Subclasses set m_IsDone or m_IsFailed, often from asynchronous callbacks; the base class
        /// only reads them.
        /// </summary>
        protected bool m_IsDone = false;
        protected bool m_IsFailed = false;
        protected bool m_IsStarted = false;

        protected List<LoadingJob> m_Depedencies = new List<LoadingJob>();
        protected string m_Name = "LoadingJob";

        /// <summary>
        /// Null dependencies are skipped. With none left, Begin runs inside this base constructor,
        /// when the subclass's field initializers have run but its constructor body has not.
        /// </summary>
        public LoadingJob(params LoadingJob[] depedencies)
        {
            foreach (LoadingJob depedency in depedencies)
            {
                if (depedency == null)
                {
                    continue;
                }
                m_Depedencies.Add(depedency);
            }

            if (m_Depedencies.Count == 0)
            {
                m_IsStarted = true;
                Begin();
            }
        }

        public float progress { get { return GetProgress(); } }
        public bool done { get { return m_IsDone; } }
        public bool failed { get { return m_IsFailed; } }
        public string name { get { return m_Name; } }

        protected abstract float GetProgress();
        protected abstract void Begin();
        protected abstract void OnUpdate();

        /// <summary>
        /// An unstarted job checks on each tick that every dependency is done and none failed, and
        /// calls Begin on the tick that check passes, so OnUpdate first runs on the next tick; if a
        /// dependency fails the job never starts.
        /// </summary>
        public void Update()
        {
            if (m_IsStarted)
            {
                OnUpdate();
            }
            else
            {
                bool canStart = true;
                if (m_Depedencies.Count > 0)
                {
                    foreach (LoadingJob depedency in m_Depedencies)
                    {
                        if (depedency.done == false || depedency.failed)
                        {
                            canStart = false;
                        }
                    }
                }
                if (canStart)
                {
                    // Dependencies are no longer consulted once the job has started.
                    m_Depedencies.Clear();
                    m_IsStarted = true;
                    Begin();
                }
            }
        }
    }

    private class LoadingJob_GameSparks : LoadingJob
    {
        private float m_TimeoutTimer;
        private bool m_TriedAuthenticate;
        private bool m_TriedLogin;

        /// <summary>
        /// Seconds GameSparks may stay unavailable before the job fails.
        /// </summary>
        public float m_ConnectTimeout = 15.0f;

        public LoadingJob_GameSparks() : base()
        {
        }

        protected override void Begin()
        {
            ConnectionLog.Msg("Begin LoadingJob_GameSparks");
            m_TriedAuthenticate = false;
            m_TriedLogin = false;
            m_TimeoutTimer = 0.0f;

            if (s_didConnect)
            {
                ConnectionLog.Msg("Trying GameSparks Reconnect...");
                GS.Reconnect();
                ConnectionLog.Msg("ok");
            }
            s_didConnect = true;
        }

        /// <summary>
        /// Available adds 0.25 and Authenticated another 0.5, so this job reports at most 0.75 even
        /// after it is done.
        /// </summary>
        protected override float GetProgress()
        {
            float result = 0.0f;
            if (GS.Available)
            {
                result += 0.25f;
            }
            if (GS.Authenticated)
            {
                result += 0.5f;
            }
            return result;
        }

        /// <summary>
        /// Each frame after starting: while GameSparks is unavailable it counts toward the timeout;
        /// once available and not authenticated it registers a guest player; once authenticated it
        /// sends the login. The Tried flags keep registration and login to one attempt each per
        /// run.
        /// </summary>
        protected override void OnUpdate()
        {
            if (m_IsFailed)
            {
                return;
            }
            if (!GS.Available)
            {
                // The timer is reset only in Begin, so within one run separate periods of
                // unavailability add up toward the timeout.
                m_TimeoutTimer += Time.deltaTime;
                if (m_TimeoutTimer > m_ConnectTimeout)
                {
                    ConnectionLog.Msg("LoadingJob_GameSparks timed out waiting for GameSparks to become available");
                    m_IsFailed = true;
                    Backend.Instance.OnError(null, "timeOutOnLoad");
                }
            }
            else if (GS.Authenticated == false && m_TriedAuthenticate == false)
            {
                ConnectionLog.Msg("Not authenticated, registering player...");
                m_TriedAuthenticate = true;
                Backend.Instance.RegisterPlayer(BrickWarsUser.GenerateGuestName());
            }
            else if (GS.Authenticated == true && m_TriedLogin == false)
            {
                m_TriedLogin = true;
                SendLogin();
            }
        }

        /// <summary>
        /// The first callback given to Login marks the job failed, the second runs on success and
        /// requests account details; the job is done when those details arrive, whether or not a
        /// Facebook link is found.
        /// </summary>
        private void SendLogin()
        {
            ConnectionLog.Msg("LoadingGameSparks SendLogin()");
            Backend.Instance.Login(() =>
            {
                ConnectionLog.Msg("LoadingGameSparks SendLogin() failed");
                m_IsFailed = true;

            }, () =>
            {
                ConnectionLog.Msg("LoadingGameSparks SendLogin() success");
                Backend.Instance.RequestUserDetails((AccountDetailsResponse response) =>
                {
                    // A "FB" entry among the external ids triggers a Facebook connection before
                    // the job finishes.
                    if (response.ExternalIds.ContainsKey("FB"))
                    {
                        ConnectionLog.Msg("Player has Facebook Id, connecting now...");
                        GameSparksManager.Instance.ConnectWithFacebook();
                    }
                    else
                    {
                        ConnectionLog.Msg("Player does NOT have Facebook id");
                    }

                    m_IsDone = true;
                });
            });
        }
    }

    private class LoadingJob_DownloadConfig : LoadingJob
    {
        private ConfigBundleUpdater m_ConfigBundleUpdater;
        private float m_Progress = 0.0f;

        public LoadingJob_DownloadConfig(params LoadingJob[] depends) : base(depends)
        {
        }

        /// <summary>
        /// Requests the latest config bundle; the progress callback feeds GetProgress, and any
        /// result other than Failed marks the job done.
        /// </summary>
        protected override void Begin()
        {
            ConnectionLog.Msg("Begin update ConfigBundle...");
            m_ConfigBundleUpdater = new ConfigBundleUpdater();

            m_ConfigBundleUpdater.RefreshConfigBundle(ConfigBundleUpdate.s_Latest, progressFrac =>
            {
                m_Progress = progressFrac;
            }, (ConfigBundleUpdater.BundleUpdateResult result) =>
            {
                ConnectionLog.Msg("Refresh config bundle completed with result: " + result);
                if (result == ConfigBundleUpdater.BundleUpdateResult.Failed)
                {
                    m_IsFailed = true;
                }
                else
                {
                    m_IsDone = true;
                }
            });
        }

        protected override float GetProgress()
        {
            return m_Progress;
        }

        /// <summary>
        /// All the work happens in the callbacks given to RefreshConfigBundle.
        /// </summary>
        protected override void OnUpdate()
        {
        }
    }

    private class LoadingJob_Scene : LoadingJob
    {
        private AsyncOperation m_SceneLoader;
        private string m_SceneName;

        public LoadingJob_Scene(string sceneName, params LoadingJob[] depends) : base(depends)
        {
            m_SceneName = sceneName;
            m_Name = "Load Scene " + sceneName;
        }

        /// <summary>
        /// Single mode replaces the loaded scenes; activation stays allowed because otherwise the
        /// operation stops short of isDone.
        /// </summary>
        protected override void Begin()
        {
            m_SceneLoader = SceneManager.LoadSceneAsync(m_SceneName, LoadSceneMode.Single);
            m_SceneLoader.allowSceneActivation = true;
        }

        protected override void OnUpdate()
        {
            if (m_SceneLoader == null)
            {
                return;
            }
            // Done follows the async operation; there is no failure path for a scene load.
            m_IsDone = m_SceneLoader.isDone;
        }

        protected override float GetProgress()
        {
            if (m_SceneLoader == null)
            {
                return 0.0f;
            }
            return m_SceneLoader.progress;
        }
    }

	private List<LoadingJob> m_LoadingJobs;

    void Start()
    {
        ConnectionLog.Msg("StartupManager.Start()");

        s_Instance = this;
        // DontDestroyOnLoad works only on root objects, so the object is detached from any parent
        // first.
        transform.SetParent(null);
        DontDestroyOnLoad(gameObject);

        // Uses whichever LoadingScreen is found in the scene, replacing any assigned one; with
        // none found, Update does nothing.
        m_LoadingScreen = FindObjectOfType<LoadingScreen>();

        StartLoading();
    }

    private BrickWars.Analytics.Events.timed_event_load_game m_LoadGameAnalytic;

    private void StartLoading()
    {
        // The timed analytics event starts before any job, so it measures the whole startup.
        m_LoadGameAnalytic = BrickWars.Analytics.Service.BeginTimedEvent<BrickWars.Analytics.Events.timed_event_load_game>();

        // The GameSparks job has no dependencies and begins right here; the config job waits for
        // it, and the scene job waits for both.
        LoadingJob gameSparksJob = new LoadingJob_GameSparks();
        LoadingJob downloadConfigJob = new LoadingJob_DownloadConfig(gameSparksJob);
        LoadingJob loadSceneJob = new LoadingJob_Scene(m_InitialScene, gameSparksJob, downloadConfigJob);

        m_LoadingJobs = new List<LoadingJob>();
        m_LoadingJobs.Add(gameSparksJob);
        m_LoadingJobs.Add(downloadConfigJob);
        m_LoadingJobs.Add(loadSceneJob);
    }

	void Update ()
	{
        if (m_LoadingScreen == null || m_LoadingJobs == null)
        {
            return;
        }

	    float overallProgress = 0.0f;
	    // A float count keeps the later average from being an integer division.
	    float jobCount = 0;
	    int jobsComplete = 0;
	    int jobsFailed = 0;

	    foreach (LoadingJob job in m_LoadingJobs)
	    {
	        // Progress is read before the job's Update, so it lags one frame, and each job weighs
	        // the same: e.g. GameSparks 0.75, config 0.5 and scene 0 give 1.25 / 3, about 0.42.
	        overallProgress += job.progress;
	        jobCount++;

            // Lets the completion message be logged only on the frame a job finishes.
            bool wasComplete = job.done;

	        job.Update();

	        if (job.failed)
	        {
                ConnectionLog.Msg("Startup Job Failed: " + job.name);
	            jobsFailed++;
	        }

	        if (job.done)
	        {
	            if (wasComplete == false)
	            {
	                ConnectionLog.Msg("Startup Job Complete: " + job.name);
	            }
	            jobsComplete++;
	        }
	    }

        float overallProgressFrac = overallProgress / jobCount;
        m_LoadingScreen.SetProgress(overallProgressFrac);

		// Any failure ends startup at once: this object is destroyed with no scene transition and
		// no analytics submitted.
		if (jobsFailed > 0)
		{
            ConnectionLog.Msg("Finished loading, with errors");
            Destroy(gameObject);
            s_Instance = null;
        }
        else if (jobsComplete == m_LoadingJobs.Count)
        {
            ConnectionLog.Msg("Finished loading");

            BrickWarsUser user = BrickWarsUser.GetLocalUser();
            int launchCount = user.GetApplicationLaunchCount();
            // A launch count of 0 reports first_time and any other count second_plus; the count is
            // then incremented, so the next launch reports second_plus.
            m_LoadGameAnalytic.Submit((launchCount == 0) ? BrickWars.Analytics.Events.timed_event_load_game.load_type.first_time : BrickWars.Analytics.Events.timed_event_load_game.load_type.second_plus);
            user.IncrementApplicationLaunchCount();

            m_LoadingScreen.SetProgress(1.0f);
            m_LoadingScreen.TransitionToScene(m_InitialScene, true);
            Destroy(gameObject);
        
            s_Instance = null;
        }
	}
}

/*
 * Engine is the static hub that drives the app's backend start-up, lifecycle and background work
 * by queuing tasks on TaskDispatcher. Start calls InitEngine to build fresh state and reconcile
 * caches with the current build, then queues either the first-install sequence or the cached-model
 * sequence, each paired with progress-bar steps. The engine later reports completion through
 * OnLoadingCompleted, which promotes _state to Started and routes the user off the loading screen.
 * Lifecycle hooks (resume, minimize, connection changes, updates) cancel, restart or reshape the
 * queue. Image helpers decide per image between a fast cache load and a network download, and all
 * of them read the model under the Model.Lock monitor.
 */
using System;
using System.Collections.Generic;
using System.Text;

using BackendLibrary.Backend;
using BackendLibrary.Backend.Blackbox;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.EngineFolder.Tasks;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Billing;
using BackendLibrary.Backend.ModelFolder.Geofencing;
using BackendLibrary.Backend.PaymentProcessing;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.UtilsFolder;

using System.Linq;

namespace BackendLibrary.Backend.EngineFolder
{
    /// <summary>
    /// Holds one instance reachable through Instance, but most lifecycle flags and scheduling
    /// helpers are static, so they are shared however many Engine objects exist.
    /// </summary>
    public class Engine
    {
        /// <summary>
        /// Assigned only by Initialize; every static helper that dereferences Instance needs
        /// Initialize to have succeeded first.
        /// </summary>
        private static Engine _instance;
        public static Engine Instance => _instance;
        /// <summary>
        /// Started is the only state outside IsRunning; Stopped is the only state in which Restart
        /// proceeds.
        /// </summary>
        public enum EngineState : int { Stopped , Initializing , Starting , Started}
        /// <summary>
        /// Public and mutable, written by InitEngine, Start, Stop and OnLoadingCompleted; IsRunning
        /// and IsInitialLoading derive all their answers from it.
        /// </summary>
        public static EngineState _state = EngineState.Stopped;
        /// <summary>
        /// Read from ApplicationInfoCache at each Start and set to true by OnLoadingCompleted after
        /// the initial-loading path; it separates the first-install flow from the cached flow.
        /// </summary>
        private static bool _isInitialLoadingCompleted = false;
        /// <summary>
        /// Set by Start to the inverse of the cached completion flag, so it stays true for the
        /// whole first session even after the initial loading finishes.
        /// </summary>
        private static bool _isFirstLaunch = true;

        /// <summary>
        /// Cleared by AddFeedbackRecord once feedback is recorded.
        /// </summary>
        public static Pending LastPending = null;
        public static bool IsOnValidationScreen = false;
        /// <summary>
        /// Milliseconds of server UTC time when Start was last called; OnLoadingCompleted subtracts
        /// it to measure loading time.
        /// </summary>
        public static long StartTimestamp = 0;
        public static string ModelHash = "";
        /// <summary>
        /// Rotated by SwitchImageServer through Model.ImageServers.
        /// </summary>
        public static ImageServer CurrentImageServer = null;

        public string FacebookLikeIosString;

        public static GeofencingModule GeofencingModule;

        public Model Model;
        public PersistenceFields PersistenceFields = null;
        public MessageCenter MessageCenter = null;
        public Analytics Analytics = null;
        public static NetworkState NetworkState;
        public PaymentProcessingModel PaymentProcessingModel;

        /// <summary>
        /// Creates the singleton; if the constructor throws, the error is logged and _instance
        /// keeps its previous value, which is null on the first call.
        /// </summary>
        public static void Initialize()
        {
            try
            {
                _instance = new Engine();
            }
            catch (Exception e)
            {
                LpLogger.LOG_E("Cant initialize Engine", e);
            }
        }

        /// <summary>
        /// True in Initializing, Starting and Started, so the engine counts as running as soon as
        /// InitEngine begins, not only once loading completes.
        /// </summary>
        public static bool IsRunning()
        {
            return _state == EngineState.Started || _state == EngineState.Starting || _state == EngineState.Initializing;
        }

        /// <summary>
        /// Replaces the model, persistence fields, message center and analytics with fresh objects
        /// and resets the network state, so calling it again drops any state held in memory.
        /// </summary>
        public void InitEngine()
        {
            _state = EngineState.Initializing;
            LpLogger.LOG_I("Trying to initialize Engine");

            Model = new Model();
            PersistenceFields = new PersistenceFields();
            MessageCenter = new MessageCenter();
            MessageCenter.IsMessageShowing = false;
            Analytics = new Analytics();
            NetworkState = Network.NetworkState.NormalConnection;

            // The dispatcher is started before any cache work below, so tasks queued later by
            // Start have a running dispatcher to land on.
            TaskDispatcher.Instance().Start();
            HintsCenter.Init();
            IsOnValidationScreen = false;

            // When the current build number is not recorded, the model, the build list and the
            // persistence fields are wiped and only this build is saved; the wipe therefore
            // happens once per new build and never again for the same build. The boolean from
            // PrintAllPreviousBuilds only chooses the log text.
            int thisBuild = LpBackend.Instance.PlatformConfiguration.BuildVersion;
            bool isUpdating = ApplicationInfoCache.PrintAllPreviousBuilds();
            if (!ApplicationInfoCache.HasBuild(thisBuild))
            {
                LpLogger.LOG_I(isUpdating ? "No such build in cache. It is update" : "No such build in cache at all. It is first installation");
                ModelCache.DeleteModel();
                ApplicationInfoCache.DeleteAllBuilds();
                PersistenceCache.DeletePersistenceFields();
                ApplicationInfoCache.SaveBuild(thisBuild);
            }

            // The cached fields are loaded when they exist; otherwise the freshly created defaults
            // are written so the next launch finds them.
            if (PersistenceCache.PersistenceFieldsExist())
            {
                PersistenceCache.LoadPersistenceFields();
                LpLogger.LOG_I("Loaded persistence fields from cache");
            }
            else
            {
                PersistenceCache.SavePersistenceFields();
                LpLogger.LOG_I("No persistence fields in cache were found. Current configuration was saved successfully");
            }
        }

        /// <summary>
        /// The timestamp and the initialization counter are updated before the running check, so a
        /// call made while the engine is already running still resets StartTimestamp and increments
        /// the counter but schedules nothing.
        /// </summary>
        public void Start()
        {
            StartTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow);
            try
            {
                ApplicationInfoCache.IncrementEngineInitializationCount();
                if (IsRunning())
                {
                    return;
                }

                InitEngine();
                // The completion flag must be read after InitEngine has reconciled caches with the
                // build and before the state check, because IsInitialLoading depends on both.
                _isInitialLoadingCompleted = ApplicationInfoCache.IsInitialLoadingCompleted();
                _isFirstLaunch = !_isInitialLoadingCompleted;
                _state = EngineState.Starting;
                LpLogger.LOG_I("Trying to start Engine");
                // First-install path: the bar advances 5, 10, 20, 30 as ping, registration and
                // texts are queued with their progress steps; the rest of the sequence comes from
                // the first-launch scheduling helpers.
                if (IsInitialLoading())
                {
                    LpLogger.LOG_W("Will perform first loading..");
                    LpBackend.Instance.Frontend.SetLoadingScreenProgressBarValue(5);
                    ScheduleTaskWithProgressbarValue(new SmartPingTask(true), 10);
                    ScheduleTaskWithProgressbarValue(new RegisterTask(), 20);
                    ScheduleTaskWithProgressbarValue(new GetI18NTask(true), 30);
                    ImagesCache.DeleteGarbage();
                }
                else
                {
                    LpLogger.LOG_I("Will perform common loading..");
                    LpBackend.Instance.Frontend.SetLoadingScreenProgressBarValue(10);
                    ScheduleTaskWithProgressbarValue(new LoadModelFromCacheTask(), 40);
                    ScheduleTaskWithProgressbarValue(new LoadImagesOnLoadingScreenTask(), 60);
                    ScheduleTaskWithProgressbarValue(new LoadI18NTask(), 70);
                    ScheduleTask(new SetProgressBarTask(100));
                    ScheduleTask(new EngineLoadingFinishedTask());
                    ScheduleTask(new SmartPingTask(false));
                    ScheduleTask(new SyncTask(false));
                    ScheduleTask(new RefreshMainScreenTask());
                    ScheduleTask(new SaveModelToCacheTask());
                    ScheduleTask(new SendLogsTask(true));
                    // Model.FacebookAccount is read immediately here, so it must already exist in
                    // the model created by InitEngine.
                    ScheduleTask(new DownloadSocialAccountUserInfoTask(Model.FacebookAccount));
                    ScheduleTask(new DownloadSocialAccountUserInfoTask(Model.VkontakteAccount));
                }
            }
            catch (Exception e)
            {
                FailEventsHandler.OnEngineInitializationFailed(e);
            }
        }

        /// <summary>
        /// Pending tasks are cancelled first, then one of three paths is taken: restart if the
        /// first install never finished, resume background work if fully started, otherwise stop
        /// and start the cached loading again.
        /// </summary>
        public void OnApplicationResumed()
        {
            try
            {
                TaskDispatcher.Instance().CancelTasks();
                if (IsInitialLoading())
                {
                    LpLogger.LOG_W("Application is resuming during initial loading. Engine will be restarted.");
                    Restart();
                }
                else if (_state == EngineState.Started)
                {
                    LpLogger.LOG_I("Application is resumed");
                    // Connection state is reset to normal on resume, so workers paused by
                    // SetConnectionType are not resumed here; only the stored value changes.
                    NetworkState = Network.NetworkState.NormalConnection;
                    ScheduleTask(new SmartPingTask(false));
                    ScheduleUberSync();
                    ScheduleSendLogs(false);
                    ScheduleTask(new DownloadSocialAccountUserInfoTask(Model.FacebookAccount));
                    ScheduleTask(new DownloadSocialAccountUserInfoTask(Model.VkontakteAccount));
                }
                else
                {
                    LpLogger.LOG_I("Application is resuming during common loading on loading screen. Engine will be restarted.");
                    Stop();
                    Start();
                }
            }
            catch (Exception)
            {
                // Failures on this path are reported as initial-loading failures whichever branch
                // threw.
                FailEventsHandler.OnFailedDuringInitialLoading();
            }
        }

        /// <summary>
        /// During the first install the engine is stopped, so _state becomes Stopped while the
        /// completion flag stays false and IsInitialLoading keeps returning true; the next resume
        /// then takes the Restart branch.
        /// </summary>
        public void OnApplicationMinimized()
        {
            TaskDispatcher.Instance().CancelTasks();
            if (IsInitialLoading())
            {
                Stop();
                LpLogger.LOG_W("Application was minimized during initial loading. Engine will be restarted at next launch.");
                return;
            }
            LpLogger.LOG_I("Application was minimized.");
        }

        /// <summary>
        /// Does nothing when already stopped; otherwise marks the state Stopped before stopping the
        /// dispatcher, then dumps logs and the black box and clears the hint flag.
        /// </summary>
        public void Stop()
        {
            if (!IsRunning())
            {
                LpLogger.LOG_W("Trying to stop Engine, but Engine is already stopped");
                return;
            }

            _state = EngineState.Stopped;
            LpLogger.LOG_I("Trying to stop Engine");
            TaskDispatcher.Instance().Stop();
            EngineUtils.DumpLogsAndBlackBox();
            HintsCenter.IsShowingHintNow = false;
        }

        /// <summary>
        /// Proceeds only from Stopped; any running state is logged as an error and ignored. The
        /// frontend is asked to restart before Start queues the loading tasks again.
        /// </summary>
        public void Restart()
        {
            if (IsRunning())
            {
                LpLogger.LOG_E("Trying to restart Engine, but Engine is already running: " + _state);
                return;
            }

            LpLogger.LOG_W("Engine will be restarting now");
            LpBackend.Instance.Frontend.RestartApplication();
            Start();
        }

        /// <summary>
        /// Called when loading finishes; if this was the first-install path, the completion flag is
        /// set in memory and persisted so later launches take the cached path.
        /// </summary>
        public void OnLoadingCompleted()
        {
            if (IsInitialLoading())
            {
                _isInitialLoadingCompleted = true;
                ApplicationInfoCache.SetInitialLoadingCompleted();
            }

            _state = EngineState.Started;

            // The successful-start counter is incremented before IsFirstLaunchInHistory runs
            // below, so a count of exactly 1 there means this is the first successful start.
            ApplicationInfoCache.IncrementEngineSuccessfullyStartsCount();

            Analytics.SET_VALUE(AnalyticsOption.AnalyticsValues.PublicClientId, Model.PublicId);
            Analytics.SET_VALUE(AnalyticsOption.AnalyticsValues.PartnerId, LpBackend.Instance.PlatformConfiguration.PartnerId);
            // Integer division truncates to whole seconds; a loading time of 75,400 ms gives 75,
            // which is above 60 and triggers the warning.
            long loadingTime = (LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) - StartTimestamp) / 1000;
            LpLogger.LOG_I("Engine was started in " + loadingTime + " seconds");
            LpLogger.LOG_I(Model.ToString());
            if (loadingTime > 60)
            {
                LpLogger.LOG_W("Engine was started in more than 1 minute");
            }
            LpLogger.LOG_I("Engine starts count: " +
                "initial = " + ApplicationInfoCache.GetEngineInitializationCount() + ", succesfully = " + ApplicationInfoCache.GetEngineSuccessfullyStartsCount());

            ScheduleLoadMainScreenImages();

            // On the first successful start with the restore-points feature active, the
            // restore-points message is shown and navigation is not continued here; otherwise
            // navigation continues immediately.
            if (IsFirstLaunchInHistory() && Model.IsFeatureActive("ask-restore-points-at-first-install"))
            {
                ApplicationMessage.CreateAskRestorePointsAtFirstInstallMessage();
            }
            else
            {
                ContinueLoadingCompletedMethod();
            }
        }

        /// <summary>
        /// Static and public, so the rest of the completion flow can also be run on its own; it
        /// either asks for a promo code first or goes straight to the slideshow or the normal
        /// navigation.
        /// </summary>
        public static void ContinueLoadingCompletedMethod()
        {
            if (NeedToAskPromoCode() && Instance.Model.PromoCodeEnabled)
            {
                // The callback sets both promo flags, the model one and the static one, saves the
                // model through the fast cache queue, and then takes the same
                // slideshow-or-navigate choice as the branch below.
                ApplicationMessage.CreateAskPromoCodeMessage(Instance.Model.TextToAskPromoCode, () =>
                {
                    Instance.Model.DoNotAskUserAboutPromoCodeAnymore = true;
                    DoNotAskUserAboutPromoCodeAnymore = true;
                    ScheduleSaveModelImmediately();
                    if (Instance.Model.IsFeatureActive("welcome-screen-slideshow") && IsFirstLaunchInHistory())
                    {
                        LpBackend.Instance.Frontend.ShowSlideshowScreen();
                    }
                    else
                    {
                        EngineUtils.NavigateFromLoadingScreen();
                    }
                });
            }
            else
            {
                if (Instance.Model.IsFeatureActive("welcome-screen-slideshow") && IsFirstLaunchInHistory())
                {
                    LpBackend.Instance.Frontend.ShowSlideshowScreen();
                }
                else
                {
                    EngineUtils.NavigateFromLoadingScreen();
                }
            }
        }

        /// <summary>
        /// 3,600,000 ms is one hour: an install 30 minutes old gives about 1,800,000 and passes to
        /// the flag check, while one 2 hours old gives 7,200,000 and returns false. The user is
        /// asked only if neither the model flag nor the static flag is set.
        /// </summary>
        private static bool NeedToAskPromoCode()
        {
            if (LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) - Instance.Model.FirstInstallTimestamp > 3600000L)
            {
                LpLogger.LOG_I("No need to ask promo-code because of too big diff in timestamps");
                return false;
            }

            LpLogger.LOG_I("Promo-code flags: Model = " + Instance.Model.DoNotAskUserAboutPromoCodeAnymore + " Engine = " + DoNotAskUserAboutPromoCodeAnymore);
            return !Instance.Model.DoNotAskUserAboutPromoCodeAnymore && !DoNotAskUserAboutPromoCodeAnymore;
        }

        /// <summary>
        /// Needs both the local count of successful starts to be exactly 1 and the server's
        /// first-launch flag to be set; a reinstall reported as not first by the server fails this
        /// check.
        /// </summary>
        public static bool IsFirstLaunchInHistory()
        {
            return ApplicationInfoCache.GetEngineSuccessfullyStartsCount() == 1 && Instance.Model.IsFirstLaunchFromServer;
        }

        /// <summary>
        /// Progress values 50 to 100 continue after the 30 reached by the first-install branch of
        /// Start, and the languages and cities helpers below fill in 30 and 40.
        /// </summary>
        public static void ScheduleFirstLaunchNecessaryTasks()
        {
            ScheduleTaskWithProgressbarValue(new GetPartnerInfoTask(true), 50);
            ScheduleTaskWithProgressbarValue(new SyncTask(true), 55);
            ScheduleTaskWithProgressbarValue(new SaveModelToCacheTask(), 60);
            ScheduleTaskWithProgressbarValue(new LoadImagesOnLoadingScreenTask(), 90);
            ScheduleTaskWithProgressbarValue(new EngineLoadingFinishedTask(), 100);
            ScheduleSendLogs(true);
        }

        /// <summary>
        /// Same chain as the first-launch helper (sync, save, images, loading finished, log
        /// sending) but without progress-bar steps or partner info.
        /// </summary>
        public static void ScheduleAfterSmsVerificationNecessaryTasks()
        {
            ScheduleTask(new SyncTask(true));
            ScheduleTask(new SaveModelToCacheTask());
            ScheduleTask(new LoadImagesOnLoadingScreenTask());
            ScheduleTask(new EngineLoadingFinishedTask());
            ScheduleSendLogs(true);
        }

        public static void ScheduleDownloadAvailableLanguagesTaskFirstLaunch()
        {
            ScheduleTaskWithProgressbarValue(new DownloadAvailableLanguagesTask(true), 30);
        }

        public static void ScheduleDownloadAvailableCitiesTaskFirstLaunch()
        {
            ScheduleTaskWithProgressbarValue(new DownloadAvailableCitiesTask(true), 40);
        }

        /// <summary>
        /// Sync, then refresh of the main screen, then saving the model, added in that order.
        /// </summary>
        public static void ScheduleUberSync(){
            ScheduleTask(new SyncTask(false));
            ScheduleTask(new RefreshMainScreenTask());
            ScheduleTask(new SaveModelToCacheTask());
        }

        /// <summary>
        /// Iteration 0 adds one high-priority SyncTask; iterations 1 and 2 each add the three-task
        /// ScheduleUberSync chain. Every iteration then appends SleepTask(5000), giving 3 syncs and
        /// 3 sleeps in total.
        /// </summary>
        public static void ScheduleThreeSyncWithSleep(){
            for (int i = 0; i < 3; i++) {
                if(i == 0){
                    ScheduleTaskImmediately(new SyncTask(false));                    
                }else{
                    ScheduleUberSync();
                }
                ScheduleTask(new SleepTask(5000));
            }
        }

        public static void ScheduleTask(Task task)
        {
            TaskDispatcher.Instance().AddTask(task);
        }

        /// <summary>
        /// The progress task is added right after the task it follows, so the bar is meant to move
        /// once that task is processed.
        /// </summary>
        public static void ScheduleTaskWithProgressbarValue(Task task, int percent)
        {
            ScheduleTask(task);
            ScheduleTask(new SetProgressBarTask(percent));
        }

        public static void ScheduleUpdateTexts()
        {
            ScheduleTask(new GetI18NTask(false));
        }

        public static void ScheduleUpdatePartnerInfo()
        {
            ScheduleTask(new GetPartnerInfoTask(false));
        }

        public static void ScheduleSync()
        {
            ScheduleTask(new SyncTask(false));
        }

        public static void ScheduleSendLogs(bool necessarySend)
        {
            ScheduleTask(new SendLogsTask(necessarySend));
        }

        public static void ScheduleSyncImmediately()
        {
            ScheduleTaskImmediately(new SyncTask(false));
        }

        /// <summary>
        /// Goes through AddHighPriorityTask instead of the normal queue that ScheduleTask uses.
        /// </summary>
        public static void ScheduleTaskImmediately(Task task)
        {
            TaskDispatcher.Instance().AddHighPriorityTask(task);
        }

        /// <summary>
        /// Uses the fast cache queue, which the image helpers also use for cache loads, instead of
        /// the normal task queue.
        /// </summary>
        public static void ScheduleSaveModelImmediately()
        {
            TaskDispatcher.Instance().AddFastCacheTask(new SaveModelToCacheTask());
        }

        public static void ScheduleLoadModelImmediately()
        {
            TaskDispatcher.Instance().AddFastCacheTask(new LoadModelFromCacheTask());
        }

        /// <summary>
        /// A cached image is loaded through the fast cache queue; a missing one is downloaded with
        /// a duplicate check so repeated calls for the same image can be filtered.
        /// </summary>
        public static void ScheduleLoadLpImage(LPImage image)
        {
            if (ImagesCache.ImageExists(image))
            {
                TaskDispatcher.Instance().AddFastCacheTask(new LoadImagesFromCacheTask(image));
            }
            else
            {
                TaskDispatcher.Instance().AddWithDuplicateCheck(new DownloadImageFromInetTask(image));
            }
        }

        /// <summary>
        /// Like ScheduleLoadLpImage, but the download goes to the high-priority queue through a
        /// call without the duplicate check.
        /// </summary>
        public static void ScheduleHighPriorityLoadLpImage(LPImage image)
        {
            if (ImagesCache.ImageExists(image))
            {
                TaskDispatcher.Instance().AddFastCacheTask(new LoadImagesFromCacheTask(image));
            }
            else
            {
                TaskDispatcher.Instance().AddHighPriorityTask(new DownloadImageFromInetTask(image));
            }
        }

        /// <summary>
        /// Images already loaded are skipped; cached ones are each added to the fast cache queue at
        /// once, while downloads are collected and handed over in one high-priority batch. The
        /// batch is submitted even when it is empty.
        /// </summary>
        public static void ScheduleHighPriorityLoadLpImages(List<LPImage> images)
        {
            List<Task> tasks = new List<Task>(images.Count);
            foreach (LPImage image in images)
            {
                if (!image.IsLoaded())
                {
                    if (ImagesCache.ImageExists(image))
                    {
                        TaskDispatcher.Instance().AddFastCacheTask(new LoadImagesFromCacheTask(image));
                    }
                    else
                    {
                        tasks.Add(new DownloadImageFromInetTask(image));
                    }
                }
            }
            TaskDispatcher.Instance().AddHighPriorityListOfTasks(tasks);
        }

        public static void ScheduleDownloadImageFromInetInBackground(LPImage image)
        {
            // Null, already loaded and already cached images are skipped, so only images that need
            // the network produce a download task.
            if (image == null || image.IsLoaded() || ImagesCache.ImageExists(image))
            {
                return;
            }
            TaskDispatcher.Instance().AddWithDuplicateCheck(new DownloadImageFromInetTask(image, false, null));
        }

        /// <summary>
        /// Takes Model.Lock so the section and card lists do not change while they are walked;
        /// Instance.Model is dereferenced without a null check, so the model must exist.
        /// </summary>
        public static void ScheduleLoadMainScreenImages()
        {
            lock (Model.Lock)
            {
                if (Instance.Model.SortedSections != null)
                {
                    foreach (Section section in Instance.Model.SortedSections)
                    {
                        if (section is ChildSection && (section as ChildSection).NeedToShowImage)
                        {
                            ScheduleLoadLpImage(section.HeaderImage);
                        }
                    }

                    foreach (ParentSection parentSection in Instance.Model.SortedSections.OfType<ParentSection>())
                    {
                        // Parents normally load at most CardsCountToShow previews, and Min keeps
                        // the index inside Cards: with 4 to show and 10 cards, 4 are loaded. A
                        // parent with any child sections loads all 10.
                        int cardsCount = Math.Min(parentSection.CardsCountToShow, parentSection.Cards.Count);
                        if (parentSection.ChildSections.Count > 0)
                        {
                            cardsCount = parentSection.Cards.Count;
                        }
                        for (int i = 0; i<cardsCount; i++)
                        {
                            ScheduleLoadLpImage(parentSection.Cards[i].PreviewImage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Order matters for bandwidth: section header images first, then every card preview across
        /// all sections, then every big image, and the same again for menu categories.
        /// </summary>
        public static void ScheduleDownloadAllMissingImagesInBackground()
        {
            lock (Model.Lock)
            {
                if (Instance.Model != null && Instance.Model.SortedSections!= null)
                {
                    foreach (var section in Instance.Model.SortedSections)
                    {
                        if (section is ChildSection && (section as ChildSection).NeedToShowImage)
                        {
                            Engine.ScheduleLoadLpImage(section.HeaderImage);
                        }
                    }
                    foreach (Section section in Instance.Model.SortedSections)
                    {
                        foreach (AbstractCard card in section.Cards)
                        {
                            ScheduleDownloadImageFromInetInBackground(card.PreviewImage);
                        }
                    }
                    foreach (Section section in Instance.Model.SortedSections)
                    {
                        foreach (AbstractCard card in section.Cards)
                        {
                            ScheduleDownloadImageFromInetInBackground(card.BigImage);
                        }
                    }
                }
                if (Instance.Model != null && Instance.Model.Menu != null)
                {
                    // Categories are re-sorted before SortedCategories is iterated, so the loops
                    // below walk the current order.
                    Instance.Model.Menu.SortCategories();
                    foreach (MenuCategory category in Instance.Model.Menu.Categories)
                    {
                        ScheduleDownloadImageFromInetInBackground(category.HeaderImage);
                    }
                    foreach (MenuCategory category in Instance.Model.Menu.SortedCategories)
                    {
                        foreach (AbstractCard card in category.Cards)
                        {
                            ScheduleDownloadImageFromInetInBackground(card.PreviewImage);
                        }
                    }
                    foreach (MenuCategory category in Instance.Model.Menu.SortedCategories)
                    {
                        foreach (AbstractCard card in category.Cards)
                        {
                            ScheduleDownloadImageFromInetInBackground(card.BigImage);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Header images of every menu category go into one high-priority batch; nothing is
        /// scheduled when the model has no menu.
        /// </summary>
        public static void ScheduleHighPriorityLoadMenuCategoriesImages()
        {
            lock (Model.Lock)
            {
                if (Instance.Model.Menu == null)
                {
                    return;
                }
                ScheduleHighPriorityLoadLpImages(Instance.Model.Menu.Categories.Select(category => category.HeaderImage).ToList());
            }
        }

        public static void ScheduleHighPriorityLoadGiftCertificateImages()
        {
            lock (Model.Lock)
            {
                if (Instance.Model.GiftCertificateImages == null)
                {
                    return;
                }
                // The model's list is sorted in place under the lock, so the images are submitted
                // in PriorityComparator order and the list stays sorted afterwards.
                Instance.Model.GiftCertificateImages.Sort(AbstractCard.PriorityComparator);
                ScheduleHighPriorityLoadLpImages(Instance.Model.GiftCertificateImages.Select(image => image.PreviewImage).ToList());
            }
        }

        /// <summary>
        /// The given category's previews are loaded only while the model has a menu; with a null
        /// menu the call does nothing even though a category was passed.
        /// </summary>
        public static void ScheduleLoadMenuCardsPreviewImages(MenuCategory category)
        {
            lock (Model.Lock)
            {
                if (Instance.Model.Menu == null)
                {
                    return;
                }
                ScheduleHighPriorityLoadLpImages(category.Cards.Select(card => card.PreviewImage).ToList());
            }
        }

        /// <summary>
        /// Unlike the other section helpers, this one performs no null checks on the section or its
        /// cards.
        /// </summary>
        public static void ScheduleHighPriorityLoadAbstractSectionPreviewImages(AbstractSection section)
        {
            lock (Model.Lock)
            {
                ScheduleHighPriorityLoadLpImages(section.Cards.Select(card => card.PreviewImage).ToList());
            }
        }

        public static void OnPoliteUpdateCame(UpdateInfo updateInfo) {
            LpLogger.LOG_I("Polite update from build " + LpBackend.Instance.PlatformConfiguration.BuildVersion +
                 " to build " + updateInfo.UpdateBuild + " came.");
            ApplicationMessage.CreatePoliteUpdateMessage(updateInfo);
        }

        /// <summary>
        /// The dispatcher is stopped before the force-update message is created, with no state
        /// change in the engine itself.
        /// </summary>
        public static void OnForceUpdateCame(UpdateInfo updateInfo) {
            TaskDispatcher.Instance().Stop();
            ApplicationMessage.CreateForceUpdateMessage(updateInfo);
        }

        /// <summary>
        /// Grades outside 1 to 5 are logged and discarded. A valid record clears LastPending, is
        /// added to the model under the lock, saved via the fast cache queue, and then pushed with
        /// a high-priority sync.
        /// </summary>
        public static void AddFeedbackRecord(string text, int grade, FeedbackType feedbackType, int ccid)
        {
            LpLogger.LOG_I("Trying to add feedback after BC. grade: " + grade + ", text:" + text);
            if(grade < 1 || grade > 5)
            {
                LpLogger.LOG_W("Wrong feedback after BC grade: " + grade);
                return;
            }

            FeedbackRecord feedbackRecord = new FeedbackRecord(ccid, text, grade, feedbackType);

            LastPending = null;
            LpLogger.LOG_I("Feedback after BC added and pending was deleted. grade: " + grade + ", text:" + text);

            lock (Model.Lock)
            {
                Instance.Model.FeedbackRecords.Add(feedbackRecord);
            }
            ScheduleSaveModelImmediately();
            ScheduleTaskImmediately(new SyncTask(false));
        }

        /// <summary>
        /// Accepts any string that Convert.ToInt32 parses to a non-negative value; text that fails
        /// to parse or overflows is caught and rejected. A null string converts to 0 and is
        /// therefore accepted.
        /// </summary>
        public static bool IsCorrectPromoCode(string enteredPromoCode)
        {
            try
            {
                if (Convert.ToInt32(enteredPromoCode) < 0)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static bool IsInitialLoadingCompleted()
        {
            return _isInitialLoadingCompleted;
        }

        public static bool IsFirstLaunch()
        {
            return _isFirstLaunch;
        }

        /// <summary>
        /// True in every state except Started, and only while the first install has not completed;
        /// after a minimize-triggered Stop it remains true because _state becomes Stopped.
        /// </summary>
        public static bool IsInitialLoading()
        {
            return (_state == EngineState.Starting || _state == EngineState.Initializing || _state == EngineState.Stopped) &&
                         !_isInitialLoadingCompleted;
        }

        /// <summary>
        /// Static snapshot of the lifecycle flags used for logging; it reports only state held by
        /// the static fields, not the model.
        /// </summary>
        public static string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("=================== CURRENT ENGINE ===================");
            stringBuilder.AppendLine(" - EngineState: " + _state);
            stringBuilder.AppendLine(" - IsFirstLaunch: " + IsFirstLaunch());
            stringBuilder.AppendLine(" - IsInitialLoading: " + IsInitialLoading());
            stringBuilder.AppendLine(" - IsInitialLoadingCompleted: " + IsInitialLoadingCompleted());
            stringBuilder.AppendLine("===================== END ENGINE =====================");
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Moves to the next server and wraps to the start: with 3 servers and the current one at
        /// index 2, index 0 is chosen. If the current server is null or not in the list, IndexOf
        /// gives -1 and the first server is picked; an empty list makes the indexer throw.
        /// </summary>
        public static void SwitchImageServer()
        {
            int idx = Instance.Model.ImageServers.IndexOf(Engine.CurrentImageServer);
            int newIdx = (idx + 1 < Instance.Model.ImageServers.Count ? (idx + 1) : 0);
            Engine.CurrentImageServer = Instance.Model.ImageServers[newIdx];
        }

        /// <summary>
        /// True only when there are no districts (null or empty) and at least one city.
        /// </summary>
        public bool IsOldMulticityFeature => (Model.Districts == null || Model.Districts.Count == 0) &&
                                             (Model.Cities != null && Model.Cities.Count != 0);

        /// <summary>
        /// Losing the connection pauses the internet workers and cancels the main worker's current
        /// task; any other state resumes the internet workers.
        /// </summary>
        public static void SetConnectionType(NetworkState state)
        {
            NetworkState = state;

            if (NetworkState == NetworkState.NoInternetConnection)
            {	
                TaskDispatcher.Instance().PauseInternetWorkers();
                TaskDispatcher.Instance().CancelCurrentTaskOfMainWorker();
            }
            else
            {
                TaskDispatcher.Instance().ResumeInternetWorkers();
            }
        }
		/// <summary>
		/// Process-wide copy of the model's promo flag; nothing in this class writes it to a cache,
		/// unlike the model flag that is saved with the model.
		/// </summary>
		public static bool DoNotAskUserAboutPromoCodeAnymore { get; set; }
        public static int TeaspoonSimpleCardsCountToValidateWithBonusCard { get; set; }
        public Billing Billing { get; set; }
    }

}

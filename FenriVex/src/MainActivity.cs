using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using GalviRen.Core.Download;
using GalviRen.Core.Math;
using GalviRen.Utility.Element;
using GalviRen.Utility.Scene;
using OpenTK.Graphics.ES20;
using ProgressChangedEventArgs = GalviRen.Core.Download.ProgressChangedEventArgs;

namespace FenriVex
{
    /// <summary>
    /// SingleTask keeps one instance, so links opened while it runs arrive through OnNewIntent
    /// instead of creating a new activity. The filters accept local .drive3d files and links with
    /// the drive3d scheme.
    /// </summary>
    [Activity(Label = "@string/ApplicationName", 
        Icon = "@drawable/icon", 
        LaunchMode = LaunchMode.SingleTask)]
    [IntentFilter(new string[] { "android.intent.action.VIEW" },
        Categories = new string[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" },
        DataScheme = "file", DataHost = "*", DataPathPattern = ".*\\\\.drive3d", DataMimeType = "*/*")]
    [IntentFilter(new string[] { "android.intent.action.VIEW" },
        Categories = new string[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" },
        DataScheme = "drive3d")]
    public class MainActivity : Activity
    {
        private SceneDownloader mDownloader;
        private Drive3DUtility mDrive3DConverter;
        private bool mIsDrive3DFile;
        private bool mIsSavable;
        private bool mIsSaveEnabled;
        private bool mIsDownloading;
        private string mUrl;

        public MainActivity()
        {
            mIsDrive3DFile = false;
            mIsSavable = false;
            mIsSaveEnabled = false;
            mIsDownloading = false;
        }

        /// <summary>
        /// Allows the activity to load a Scene from a URL
        /// </summary>
        /// <param name="download">URL of the Scene</param>
        /// <param name="isDrive3D">whether the scene is a drive3d file or not</param>
        public void LoadScene(SceneDownloader download, bool isDrive3D = false)
        {
            // Cancel any pre-existing Drive3D conversions
            if (mDrive3DConverter != null)
                mDrive3DConverter.Cancel();

            // Detach the previous downloader, whose late events would run against this one
            RemoveDownloadEvents();

            // Start the SceneLoad
            mDownloader = download;         // Cache the downloader
            // A new load makes any previous scene's save state meaningless, so save stays off
            // until the download completes.
            mIsSaveEnabled = false;         // Loading a new scene, should disable the save button
            mIsDownloading = true;          // We are currently downloading a model

            // http:, https:, or models on our server can be 'saved', so don't show the button at this time
            mIsSavable = (download.Url.StartsWith("http", StringComparison.OrdinalIgnoreCase) ||
                          !(download.Url.StartsWith("Models/", StringComparison.OrdinalIgnoreCase) ||
                            download.Url.StartsWith(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), StringComparison.OrdinalIgnoreCase)));
            // Menu invalidation must run on the UI thread because this method can be called from a
            // worker.
            this.RunOnUiThread(() => this.InvalidateOptionsMenu());        // Update the OptionsMenu

            // Set up download event handlers
            SetDownloadEvents(download);

            // Start the download process; iOS does this when the view is shown
            mIsDrive3DFile = isDrive3D;
            // Handlers are attached before Start so that no early completion or failure event is
            // missed.
            download.Start();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Allows the activity to load a Drive3D package.
        /// </summary>
        /// <param name="drive3DFile">URL of the drive3D file</param>
        public void LoadScene(string drive3DFile)
        {
            // First make sure we only have one downloader active
            if (mDrive3DConverter == null)
                mDrive3DConverter = new Drive3DUtility();
            else
                mDrive3DConverter.Cancel();

            // Set our drive3d related variables
            mIsDrive3DFile = true;          // Yup, the file trying to be loaded is a drive3d package file
            // Packages are always savable; save stays off only until mIsSaveEnabled is set after
            // conversion.
            mIsSavable = true;              // Determines whether the save button should be enabled, I'm setting true because old behavior before refactoring was true.
            mIsSaveEnabled = false;         // Disable the save button until conversion is complete, no use saving a scene that's already in drive3d format
            mIsDownloading = true;          // Yup, we're downloading!

            // Update the Options menu
            this.RunOnUiThread(() => this.InvalidateOptionsMenu());

            // Remove any events from the converter and the previous scene downloader, don't want to keep a history of downloads
            RemoveDrive3DDownloaderEvents();
            RemoveDownloadEvents();

            // Add the events to the converter, downloading and conversion progress
            SetDrive3DDownloaderEvents(mDrive3DConverter);

            // Prepare the download panel for display, the other events will update progress bar and textview
            this.RunOnUiThread(() =>
            {
                LinearLayout panel = FindViewById<LinearLayout>(Resource.Id.downloadPanel);
                ProgressBar pBar = FindViewById<ProgressBar>(Resource.Id.progressBar1);
                TextView text = FindViewById<TextView>(Resource.Id.textView1);

                // Make downlaod panel visible, set some initial values
                panel.Visibility = ViewStates.Visible;
                // Progress starts at zero because the panel may still show values from an earlier
                // load.
                pBar.Progress = 0;
                text.Text = "";
            });

            // Start downloading the drive3d file.
            mDrive3DConverter.GetDrive3DStreamAsync(drive3DFile);
        }

        /// <summary>
        /// Allows the activity to load a new scene while the activity is open
        /// </summary>
        /// <param name="intent">The new intent to give the activity</param>
        protected override void OnNewIntent(Intent intent)
        {
            // Give the activity its new intent
            base.OnNewIntent(intent);

            // Get the ThorView
            ThorView view = (ThorView)FindViewById(Resource.Id.ThorView);

            // Without this the view has no surface when the activity resumes and the new scene
            // would not appear.
            view.LoadOnResume = true;   // Tell the doggum thing to auto load after resume or else we get no surface!

            // First check if the action is for loading a scene
            string action = intent.Action;

            // Determine how to open the new scene, whether from a URL string or
            // from a drive3d formatted string
            if (!String.IsNullOrEmpty(action) &&
                action.Equals(Intent.ActionView))
            {
                // A drive3d link carries the address in the data string; otherwise the scene comes
                // from the "Scene" extra.
                if (!string.IsNullOrEmpty(intent.DataString))
                {
                    // URL was passed to the view
                    string data = intent.DataString;
                    // The false argument is passed the same way as in OnCreate; only a restart of
                    // an unfinished package load passes true.
                    view.OpenUrl(GetURLFromIntentData(data), false);
                }
                else
                {
                    // No URL passed so pull a scene from the extra intents
                    view.OpenUrl(intent.GetStringExtra("Scene"), false);
                }
            }
        }

        /// <summary>
        /// Used to create the activity
        /// </summary>
        /// <param name="bundle">Bundle</param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Prevents the weird issue where OnCreate fires after launching application from Recent Apps after process death.
            if ((Intent.Flags & ActivityFlags.BroughtToFront) != 0)
            {
                // When relaunched from Recent Apps after the process died, this instance is closed
                // so a second copy is not built over the task.
                Finish();
                return;
            }

            // Set the main layout
            SetContentView(Resource.Layout.Main);

            // Hide the download panel
            ((LinearLayout)FindViewById(Resource.Id.downloadPanel)).Visibility = ViewStates.Invisible;

            // Get a reference to the view
            ThorView view = (ThorView)FindViewById(Resource.Id.ThorView);

            // Determine how to open the new scene, whether from a URL string or
            // from a drive3d formatted string
            String action = Intent.Action;
            // Only VIEW intents open a scene; a plain launch shows the empty view.
            if (!String.IsNullOrEmpty(action) &&
                action.Equals(Intent.ActionView))
            {
                if (!string.IsNullOrEmpty(Intent.DataString))
                {
                    // URL was passed to the view
                    string data = Intent.DataString;
                    view.OpenUrl(GetURLFromIntentData(data), false);
                }
                else
                {
                    // No URL passed so pull a scene from the extra intents
                    view.OpenUrl(Intent.GetStringExtra("Scene"), false);
                }
            }

            // Due to this being created again from a configuration change we need
            // to restore the settings
            LastConfig reload = LastNonConfigurationInstance as LastConfig;
            // Non-null only when the activity is rebuilt after a configuration change such as
            // rotation; it carries live downloaders over from the old instance.
            if (reload != null)
            {
                // Restore the downloaders and Scene information
                view.Scene = reload.Setup;
                mDownloader = reload.Downloader;
                mDrive3DConverter = reload.Drive3DDownloader;
                mIsSavable = reload.IsSavable;
                mIsSaveEnabled = reload.IsSaveEnabled;
                mIsDrive3DFile = reload.FileIsDrive3DFile;
                mIsDownloading = reload.IsDownloading;

                // Update the Options menu to reflect correct states
                InvalidateOptionsMenu();

                // Continue downloading if model was still downloading
                if (reload.IsDownloading)
                {
                    // A package load is restarted from its resource location because OnPause
                    // removed the converter's handlers; a plain download only needs its handlers
                    // reattached.
                    if (reload.FileIsDrive3DFile)
                    {
                        if (mDrive3DConverter != null)
                            view.OpenUrl(mDrive3DConverter.ResourceLocation, true);
                    }
                    else if (mDownloader != null)
                        SetDownloadEvents(mDownloader);
                }
            }
        }

        /// <summary>
        /// Called when the OS demands our application pause
        /// </summary>
        protected override void OnPause()
        {
            // Pause the ThorView data
            FindViewById<ThorView>(Resource.Id.ThorView).Pause();

            // Remove events from converter; this is ok because the 
            // pending datastream is copied off and saved right before
            // this thing attempts to process it; which should only 
            // occur if we've got the entire thing anyways.
            RemoveDrive3DDownloaderEvents();

            // Continue with the pause process
            base.OnPause();
        }

        /// <summary>
        /// Detaches this activity from a downloader that outlives it, such as one kept for the
        /// next instance after a configuration change, which attaches its own handlers.
        /// </summary>
        protected override void OnDestroy()
        {
            RemoveDownloadEvents();

            base.OnDestroy();
        }

        protected override void OnResume()
        {
            // Resume the OpenGLView
            this.FindViewById<ThorView>(Resource.Id.ThorView).Resume();

            // Get the download panel
            LinearLayout panel = this.FindViewById<LinearLayout>(Resource.Id.downloadPanel);

            // Hide the panel
            panel.Visibility = ViewStates.Invisible;

            // Call the OnResume
            base.OnResume();
        }

        /// <summary>
        /// Called by OnDestroy to save important information before a
        /// configuration change
        /// </summary>
        /// <returns>The configuration information that needs to be saved</returns>
        public override Java.Lang.Object OnRetainNonConfigurationInstance()
        {
            // Everything needed to continue an unfinished load after the activity is rebuilt; the
            // live downloader objects are carried over with it.
            return new LastConfig
                                {
                                    Downloader = mDownloader,
                                    Drive3DDownloader = mDrive3DConverter,
                                    IsDownloading = mIsDownloading,
                                    FileIsDrive3DFile = mIsDrive3DFile,
                                    IsSavable = mIsSavable,
                                    IsSaveEnabled = mIsSaveEnabled,
                                    Setup = FindViewById<ThorView>(Resource.Id.ThorView).Scene
                                };
        }

        /// <summary>
        /// Called at the very beginning of the options menu process to inflate
        /// the menu first
        /// </summary>
        /// <param name="menu">The options menu</param>
        /// <returns>True to create the menu, false to not.</returns>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Must be a new intent to clear the top, otherwise
            // our stupid activity launches doesn't do it correctly
            Intent modelIntent = new Intent(BaseContext, typeof(ModelListActivity));
            // NewTask with ClearTop reuses an existing model list instead of stacking another copy
            // on top.
            modelIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            modelIntent.SetAction(Intent.ActionView);

            // Inflate the options menu
            MenuInflater.Inflate(Resource.Menu.ActionMenu, menu);

            // Get a reference to the models list and finally set the corrrect 
            // action on press
            IMenuItem models = menu.FindItem(Resource.Id.menu_models);
            models.SetIntent(modelIntent);

            // Get a reference to the save button and determine if it should be active or not
            IMenuItem save = menu.FindItem(Resource.Id.menu_save);
            // Save needs both a finished load (enabled) and a source that can be saved (savable).
            save.SetEnabled(mIsSaveEnabled && mIsSavable);

            return true;
        }

        /// <summary>
        /// Called first when the menu needs to be prepared before it can be inflated
        /// </summary>
        /// <param name="menu">The options menu</param>
        /// <returns>True to prepare the menu, false to not.</returns>
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            // Capture a reference to the save button so it's state can be set
            IMenuItem save = menu.FindItem(Resource.Id.menu_save);
            // The save state is refreshed here because it changes after the menu is first created.
            save.SetEnabled(mIsSaveEnabled && mIsSavable);

            // Call the default preparation process
            return base.OnPrepareOptionsMenu(menu);
        }

        /// <summary>
        /// Called when an optionsmenu button is touched
        /// </summary>
        /// <param name="featureId">The menu id</param>
        /// <param name="item">The menu item that was selected</param>
        /// <returns>true if it handles the event, false if it does not</returns>
        public override bool OnMenuItemSelected(int featureId, IMenuItem item)
        {
            // Check the menu item and do something if it's the Save button,
            // otherwise just call the base class version of the OnMenuItemSelected
            if (item.ItemId == Resource.Id.menu_save)
            {
                ThorView thorView = (ThorView)FindViewById(Resource.Id.ThorView);
                // The view releases its GL context after each frame; the thumbnail is read from it.
                thorView.MakeCurrent();
                Save();
                return true;
            }
            return base.OnMenuItemSelected(featureId, item);
        }

        /// <summary>
        /// This is called just before the Options Menu appears
        /// </summary>
        /// <param name="featureId">The ID of the feature</param>
        /// <param name="menu">A Reference to the menu</param>
        /// <returns>true if it shows the menu, false to not show the menu</returns>
        public override bool OnMenuOpened(int featureId, IMenu menu)
        {
            // Feature id 0 is the options menu panel.
            if (featureId == 0) // Options Menu
            {
                // Capture a reference to the save button so it's state can be set
                IMenuItem save = menu.FindItem(Resource.Id.menu_save);
                save.SetEnabled(mIsSaveEnabled && mIsSavable);
            }

            return base.OnMenuOpened(featureId, menu);
        }

        /// <summary>
        /// Called when the Scene File has finished downloading
        /// </summary>
        /// <param name="sender">The Drive3D converter that was used to convert the downloaded data back into a scene package.</param>
        /// <param name="e">The event args, contains whether or not the transaction was successful, failed, cancelled, etc.</param>
        private void mDrive3DConverter_Drive3DFileDownloaded(object sender, Drive3DFileDownloadCompleteEventArgs e)
        {
            // Do some UI updates.
            RunOnUiThread(() =>
            {
                ProgressBar pBar = FindViewById<ProgressBar>(Resource.Id.progressBar1);
                TextView text = FindViewById<TextView>(Resource.Id.textView1);

                // Turn off save button and update options menu if file download was unsuccessful
                if (e.IsCancelled || e.IsError)
                {
                    // Any failure or cancel leaves save disabled.
                    mIsSaveEnabled = false;
                    InvalidateOptionsMenu();
                }
                else // Reset the download panel's text and progress bar
                {
                    text.Text = string.Empty;
                    pBar.Progress = 0;
                }
            });

            // Continue with the converison process, unless there was some sort of issue with download
            if (e.IsCancelled || e.IsError)
            {
                // Set again off the UI thread so the early return below cannot start conversion on
                // a failed result.
                mIsSaveEnabled = false;
                RunOnUiThread(() => InvalidateOptionsMenu());
                return;
            }

            // Convert it!
            mDrive3DConverter.Convert(e.Result);
        }

        /// <summary>
        /// Called when the Drive3D converter has finished converting the drive3d file into a 'standard' drive3d 
        /// scene representation.
        /// </summary>
        /// <param name="sender">The Drive3D converter that was used to convert the downloaded data back into a scene package.</param>
        /// <param name="e">Nothing...</param>
        private void mDrive3DConverter_Drive3DFileConverted(object sender, EventArgs e)
        {
            // Hide the download panel and, finish the final UI updates
            RunOnUiThread(() =>
            {
                LinearLayout panel = FindViewById<LinearLayout>(Resource.Id.downloadPanel);
                panel.Visibility = ViewStates.Invisible;
            });

            // Load up a URL, remove the downloader events, update the saveEnabled and the mIsDownloading variables.
            mUrl = Path.Combine(mDrive3DConverter.BaseDirectory, "Scene.Scene.js");     // Drive3D package, always uses the scene.scene.js extension, so hack around it for the view.

            // Update options menu
            RunOnUiThread(() =>
            {
                // Handlers are removed on the UI thread so they do not stay attached and react to
                // a later load.
                RemoveDrive3DDownloaderEvents();    // We're all done, remove the events so they don't 'linger'
                mIsSaveEnabled = true;              // Save should be enabled
                InvalidateOptionsMenu();            // Update control state.
            });

            // Downloader is complete, so we are not downloading anymore
            mIsDownloading = false;

            // Load the scene in the THOR view
            ThorView view = (ThorView)FindViewById(Resource.Id.ThorView);
            RunOnUiThread(() => view.LoadScene(mUrl));
        }

        /// <summary>
        /// Called whenever the progress of the Drive3D file downloader has changed.
        /// </summary>
        /// <param name="sender">The Drive3D converter that was used to convert the downloaded data back into a scene package.</param>
        /// <param name="e">The progress of the download and, any additional progress information that our downloader may provide, like miliseconds throttled.</param>
        private void mDrive3DConverter_Drive3DDownloadProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Update the progress panel
            RunOnUiThread(() =>
            {
                ProgressBar pBar = FindViewById<ProgressBar>(Resource.Id.progressBar1);
                TextView text = FindViewById<TextView>(Resource.Id.textView1);

                // Set some text and update the progress bar
                text.Text = "Downloading model...";
                text.Visibility = ViewStates.Visible;       // Make sure it shows always.
                // Progress is a fraction from 0 to 1, scaled to the bar's 0 to 100 range; 0.42
                // shows as 42.
                pBar.Progress = (int)(e.Progress * 100);
            });
        }

        /// <summary>
        /// Called whenever the progress of the Drive3D converter has changed
        /// </summary>
        /// <param name="sender">The Drive3D converter that was used to convert the downloaded data back into a scene package.</param>
        /// <param name="e">The progress and current/total file information for the converter.</param>
        private void mDrive3DConverter_Drive3DConversionProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Update the progress bar and textview
            RunOnUiThread(() =>
            {
                ProgressBar pBar = FindViewById<ProgressBar>(Resource.Id.progressBar1);
                TextView text = FindViewById<TextView>(Resource.Id.textView1);

                pBar.Progress = (int)(e.Progress * 100);
                // Current and Total count the files extracted so far; for example "Extracting
                // Files (3/10)...".
                text.Text = string.Format("Extracting Files ({0}/{1})...", e.Current, e.Total);
            });
        }

        #region Scene File Downloader Related Methods

        /// <summary>
        /// Sets the events for handling the downloader
        /// </summary>
        /// <param name="download">The newly available downloading object</param>
        private void SetDownloadEvents(SceneDownloader download)
        {
            // Handlers are attached on the UI thread together with the panel reset, so progress
            // updates start from a cleared bar.
            RunOnUiThread(() =>
            {
                // Capture references to the download panel, progress bar, and textview
                LinearLayout panel = FindViewById<LinearLayout>(Resource.Id.downloadPanel);
                ProgressBar pBar = FindViewById<ProgressBar>(Resource.Id.progressBar1);

                // Reinitialize the view
                pBar.Progress = 0;
                panel.Visibility = ViewStates.Visible;

                // Add download success handlers
                download.SceneDownloaded += OnSceneDownload;
                // Every part type shares one progress handler, which recomputes the totals across
                // all parts.
                download.ModelDownloaded += UpdateProgress;
                download.NormalsDownloaded += UpdateProgress;
                download.TextureCoordinatesDownloaded += UpdateProgress;
                download.TextureDownloaded += UpdateProgress;

                // Add failure handlers
                download.SceneDownloadFailed += OnDownloadFailed;
                // A failure of any part aborts the whole load through the same handler.
                download.ModelDownloadFailed += OnDownloadFailed;
                download.NormalsDownloadFailed += OnDownloadFailed;
                download.TextureCoordinatesDownloadFailed += OnDownloadFailed;
                download.TextureDownloadFailed += OnDownloadFailed;
            });
        }

        /// <summary>
        /// Removes the special events added for handling the downloaders' status
        /// </summary>
        private void RemoveDownloadEvents()
        {
            // Nothing to detach before the first scene load
            if (mDownloader == null)
                return;

            // No longer need success handlers
            mDownloader.SceneDownloaded -= OnSceneDownload;
            // Each removal must mirror an addition in SetDownloadEvents, or a retained downloader
            // keeps calling into this activity.
            mDownloader.ModelDownloaded -= UpdateProgress;
            mDownloader.NormalsDownloaded -= UpdateProgress;
            mDownloader.TextureCoordinatesDownloaded -= UpdateProgress;
            mDownloader.TextureDownloaded -= UpdateProgress;

            // No longer need failure handlers
            mDownloader.SceneDownloadFailed -= OnDownloadFailed;
            mDownloader.ModelDownloadFailed -= OnDownloadFailed;
            mDownloader.NormalsDownloadFailed -= OnDownloadFailed;
            mDownloader.TextureCoordinatesDownloadFailed -= OnDownloadFailed;
            mDownloader.TextureDownloadFailed -= OnDownloadFailed;
        }

        /// <summary>
        /// Attaches the Drive 3D converter's download and conversion progress handlers and the converter's complete handlers.
        /// </summary>
        /// <param name="utility">The converter whose handlers are attached.</param>
        private void SetDrive3DDownloaderEvents(Drive3DUtility utility)
        {
            Log.Debug("ANDROID_APPLICATION_LAWL", "Adding event handlers");
            RunOnUiThread(() =>
            {
                // Capture references to the download panel, progress bar, and textview
                LinearLayout panel = FindViewById<LinearLayout>(Resource.Id.downloadPanel);
                ProgressBar pBar = FindViewById<ProgressBar>(Resource.Id.progressBar1);

                // Make downlaod panel visible, set some initial values
                pBar.Progress = 0;
                panel.Visibility = ViewStates.Visible;

                // Initialize necessary handlers and whatnot
                if (mDrive3DConverter != null)
                {
                    // Handlers are attached only when a converter already exists, so the null
                    // check uses the field before the passed converter replaces it.
                    mDrive3DConverter = utility;
                    if (utility == null)
                        return;
                    mDrive3DConverter.Drive3DConversionProgressChanged +=
                        mDrive3DConverter_Drive3DConversionProgressChanged;
                    mDrive3DConverter.Drive3DDownloadProgressChanged += mDrive3DConverter_Drive3DDownloadProgressChanged;
                    mDrive3DConverter.Drive3DFileConverted += mDrive3DConverter_Drive3DFileConverted;
                    mDrive3DConverter.Drive3DFileDownloaded += mDrive3DConverter_Drive3DFileDownloaded;
                }
            });
        }

        /// <summary>
        /// Removes the handlers associated with the Drive3D converter from the converter object.
        /// </summary>
        private void RemoveDrive3DDownloaderEvents()
        {
            if (mDrive3DConverter == null)
                return;

            // Cancel all current ops before removing events
            mDrive3DConverter.Cancel();

            // Cancelling first stops work in progress before its events are detached.
            Log.Debug("ANDROID_APP_THINGU", "Removing Events!");

            // Remove the special handlers added by this downloader
            mDrive3DConverter.Drive3DConversionProgressChanged -= mDrive3DConverter_Drive3DConversionProgressChanged;
            mDrive3DConverter.Drive3DDownloadProgressChanged -= mDrive3DConverter_Drive3DDownloadProgressChanged;
            mDrive3DConverter.Drive3DFileConverted -= mDrive3DConverter_Drive3DFileConverted;
            mDrive3DConverter.Drive3DFileDownloaded -= mDrive3DConverter_Drive3DFileDownloaded;
        }

        /// <summary>
        /// Called when a failure to download a model to the downloader occurs
        /// </summary>
        /// <param name="sender">The object that invoked the event</param>
        /// <param name="e">Used for on select event arg types</param>
        private void OnDownloadFailed(object sender, EventArgs e)
        {
            // Remove the download related events
            RemoveDownloadEvents();

            // Notify the user the model failed to load and cancel the process
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            // A dialog is used because a failed download leaves a blank view with no other
            // indication.
            builder.SetTitle("QuadeFen 3D");
            builder.SetIcon(Android.Resource.Drawable.IcDialogAlert);
            builder.SetMessage("The model failed to download, please try again.");
            builder.SetPositiveButton("OK", (s, e2) =>
            {
                // Manually hide the download panel and reset the THORView
                LinearLayout panel = FindViewById<LinearLayout>(Resource.Id.downloadPanel);
                panel.Visibility = ViewStates.Invisible;

                ThorView view = (ThorView)FindViewById(Resource.Id.ThorView);
                // Resetting clears the partly loaded scene before another load is attempted.
                view.Reset();
            });
            builder.Show();
        }

        /// <summary>
        /// Called when a scene file has been downloaded
        /// </summary>
        /// <param name="sender">The object that invoked the event</param>
        /// <param name="e">Used for on select event arg types</param>
        private void OnSceneDownload(object sender, EventArgs e)
        {
            // Zoom the scene to fit the view
            ThorView view = (ThorView)FindViewById(Resource.Id.ThorView);
            // The scene is fitted once its description has arrived, before its parts finish
            // loading.
            view.ZoomToFit();

            // Do a progress update
            UpdateProgress(sender, e);
        }

        /// <summary>
        /// Updates the progress bar when a model has been downloaded
        /// </summary>
        /// <param name="sender">The object that invoked the event</param>
        /// <param name="e">Used for on select event arg types</param>
        private void UpdateProgress(object sender, EventArgs e)
        {
            // Update the progress on the UI thread as it is the only one that cares
            RunOnUiThread(() =>
            {
                // Capture references to the download panel, progress bar, and textview
                LinearLayout panel = FindViewById<LinearLayout>(Resource.Id.downloadPanel);
                ProgressBar pBar = FindViewById<ProgressBar>(Resource.Id.progressBar1);
                TextView text = FindViewById<TextView>(Resource.Id.textView1);

                // Calculate the total models that need to be downloaded as well as the ones that have been
                // downloaded and update the UI with it
                int total = mDownloader.TotalModels + mDownloader.ExpectedNormals + mDownloader.ExpectedTextureCoordinates +
                            mDownloader.ExpectedTextures;
                int progress = mDownloader.DownloadedModels + mDownloader.DownloadedNormals +
                               mDownloader.DownloadedTextureCoordinates + mDownloader.DownloadedTextures;

                // Update the text
                text.Text = string.Format(@"Models {0}/{1}", mDownloader.DownloadedModels, mDownloader.TotalModels);
                // The text counts models only and is hidden once all models are in, even if other
                // parts are still loading.
                text.Visibility = mDownloader.DownloadedModels == mDownloader.TotalModels
                                      ? ViewStates.Invisible
                                      : ViewStates.Visible;

                // Update the progress bar
                pBar.Progress = progress;
                // When total and progress are both zero, as when nothing needs loading, the branch
                // below finishes at once.
                pBar.Max = total;

                // Remove the panel and clean up if the progress is all done
                if (total == progress)
                {
                    panel.Visibility = ViewStates.Invisible;
                    // Completion is handled only here; removing the handlers keeps a late event
                    // from running it again.
                    RemoveDownloadEvents();     // We're done, do some clean up.
                    mIsSaveEnabled = true;      // Enable the ability to save a local copy
                    mIsDownloading = false;     // We're not downloading anymore!
                    InvalidateOptionsMenu();
                }
                else // Just show the download update panel
                    panel.Visibility = ViewStates.Visible;
            });
        }

        #endregion Scene File Downloader Related Methods

        /// <summary>
        /// Strips the scheme, drive3d: or file://, from the data passed with an intent
        /// </summary>
        /// <param name="intentData">The data string of the intent</param>
        /// <returns>A string representation of the URL</returns>
        private string GetURLFromIntentData(string intentData)
        {
            // A drive3d link keeps the address after "drive3d:"; a file URI becomes its absolute
            // path, so file:///tmp/a.drive3d gives /tmp/a.drive3d.
            if (intentData.StartsWith(@"file://", StringComparison.OrdinalIgnoreCase))
                return intentData.Remove(0, @"file://".Length);
            return intentData.Remove(0, @"drive3d:".Length);
        }

        /// <summary>
        /// Saves the scene that is currently loaded in the THORView object
        /// </summary>
        private void Save()
        {
            ThorView thorView = (ThorView)FindViewById(Resource.Id.ThorView);
            // Save the scene to the desired path in XML or Drive 3D format depending on what we opened
            int width = thorView.Width;
            // The view's pixel size is passed to the saver, which receives width and height of the
            // rendered area.
            int height = thorView.Height;
            // Disable the save button afterwards in either case
            if (mIsDrive3DFile)
                mIsSavable = !mDrive3DConverter.Save(width, height);
            else
                mIsSavable = !mDownloader.Save(width, height);
            InvalidateOptionsMenu();
        }

        /// <summary>
        /// Used to preserve information when a configuration change occurs,
        /// since the activity will be recreated after a configuration change
        /// </summary>
        internal class LastConfig : Java.Lang.Object
        {
            // The InteractiveScene to reload on change
            public StandardSceneSetup Setup;      // The QuadeFen 3D setup utility (basically the data layer)
            /// <summary>
            /// Carried over after a configuration change so a download in progress continues in the
            /// new activity.
            /// </summary>
            public SceneDownloader Downloader;    // The downloader used to download the XML formatted scene.
            public Drive3DUtility Drive3DDownloader;    // The Drive3D downloader and converter used to retrieve and download the drive3d scene package file.

            // The state of the download
            public bool IsDownloading;
            /// <summary>
            /// Decides on restore whether to reopen the package or reattach to the scene
            /// downloader.
            /// </summary>
            public bool FileIsDrive3DFile;
            public bool IsSavable;
            public bool IsSaveEnabled;
        }
    }
}

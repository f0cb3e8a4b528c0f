/*
 * Lists models and routes a tap to the right screen. Each time the activity resumes, it rebuilds
 * the list from user folders under the documents directory and from the bundled Models assets, and
 * hands both groups to a fresh ModelListAdapter. A long press offers deletion of user models only.
 * A tap opens a web link, the in-app WebView, or MainActivity with the chosen scene.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Environment = Android.OS.Environment;
using Uri = Android.Net.Uri;
#endregion

namespace FenriVex
{
	/// <summary>
	/// Activity to show a list of models
	/// </summary>
	[Activity(Label = "@string/ApplicationName",LaunchMode = Android.Content.PM.LaunchMode.SingleTop, Icon = "@drawable/icon")]
    public class ModelListActivity : ListActivity
    {
        /// <summary>
        /// Holds the last scene URL picked here; it is static so ThorView.ResumeCode can read it
        /// without an intent.
        /// </summary>
        public static string ChosenModel = string.Empty;
        protected override void OnResume()
        {
            base.OnResume();

            List<IListViewGroupItem> sampleItemList = new List<IListViewGroupItem>();

            string[] sampleModels = Assets.List("Models");

            var groups = new List<ListViewGroup>();

            var userItemList = new List<IListViewGroupItem>();

            // User models live in a DWContent folder under the personal documents path; a missing
            // or empty folder skips the scan.
            string userContentDirectory = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "DWContent");
            var bHasUserContent = Directory.Exists(userContentDirectory) && Directory.GetDirectories(userContentDirectory).Length > 0;
            if (bHasUserContent)
            {
                GetUserContent(userContentDirectory, userItemList);
            }

            // Always appended last in the user group, so it shows even with no user models; the
            // webview: prefix routes it to the WebView activity in OnListItemClick.
            userItemList.Add(new HorizontalTextViewGroupItem("Get more content...", string.Empty, "webview:") { IsDeletable = false });

            groups.Add(new ListViewGroup("Your Models", userItemList));

            foreach (string item in sampleModels)
            {
                // Paths are asset-relative, e.g. item Car gives Models/Car/Img.PNG and
                // Models/Car/Data/Scene.Scene.js; the adapter opens them as assets because they
                // don't start with the documents path.
                sampleItemList.Add(new ImageTextViewGroupItem(item, "Models/" + item + "/Img.PNG", "Models/" + item + "/Data/Scene.Scene.js") { IsDeletable = false });
            }

            groups.Add(new ListViewGroup("Sample models", sampleItemList));

            // The previous list's adapter releases its images.
            if (ListAdapter != null)
                ListAdapter.Dispose();
            ListAdapter = new ModelListAdapter(this.ApplicationContext, groups.ToArray());

            RegisterForContextMenu(ListView);
        }

        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            var aInfo = (AdapterView.AdapterContextMenuInfo)menuInfo;

            // Returning before any item is added leaves no menu for sample models or the Get more
            // content row.
            if (!((ModelListAdapter)ListAdapter).IsItemDeletable(aInfo.Position))
            { return; }

            menu.SetHeaderTitle("Available Actions");
            menu.Add(0, 0, 0, "Delete");

            base.OnCreateContextMenu(menu, v, menuInfo);
        }

        public override bool OnContextItemSelected(IMenuItem item)
        {
            // Delete is the only item ever added, so any selection deletes the pressed row's
            // folder and removes the row.
            var aInfo = (AdapterView.AdapterContextMenuInfo)item.MenuInfo;

            ((ModelListAdapter)ListAdapter).DeleteItem(aInfo.Position);

            return base.OnContextItemSelected(item);
        }

        /// <summary>
        /// Each subfolder becomes a deletable row titled by its folder name, expecting Img.png
        /// beside a Data/Scene.Scene.js scene file.
        /// </summary>
        private void GetUserContent(string userContentDirectory, List<IListViewGroupItem> userContentList)
        {
            var directories = Directory.GetDirectories(userContentDirectory);

            foreach (var directory in directories)
            {
                var title = Path.GetFileName(directory);
                var scene = Path.Combine(directory, "Data/Scene.Scene.js");
                var img = Path.Combine(directory, "Img.png");

                userContentList.Add(new ImageTextViewGroupItem(title, img, scene));
            }
        }

        protected override void OnListItemClick(ListView l, View v, int position, long id)
        {
            IListViewGroupItem modelInfo = ((ModelListAdapter)l.Adapter).GetModelInfo(position);

            string url = modelInfo.Url;

            SetResult(Result.Ok);

            Intent intent = null;
            // Checks run in order: an http prefix in any case (so https too) opens the system
            // viewer, webview: opens the local WebView activity, and anything else is taken as a
            // scene path passed to MainActivity as the Scene extra. An empty URL starts nothing.
            if (!string.IsNullOrEmpty(url))
            {
                if (url.ToLower().StartsWith("http"))
                {
                    intent = new Intent(Intent.ActionView, Uri.Parse(url));
                }
                else if (url.StartsWith("webview:", StringComparison.OrdinalIgnoreCase))
                {
                    intent = new Intent(Intent.ActionView);
                    intent.SetClass(BaseContext, typeof(WebView));
                }
                else
                {
                    ChosenModel = url;

                    intent = new Intent(Intent.ActionView);
                    intent.PutExtra("Scene", url);
                    intent.SetClass(BaseContext, typeof(MainActivity));
                }

                if (intent != null)
                { StartActivity(intent); }
            }
        }

        protected override void OnDestroy()
        {
            ListAdapter.Dispose();
            ListAdapter = null;

            base.OnDestroy();
        }
    }
}

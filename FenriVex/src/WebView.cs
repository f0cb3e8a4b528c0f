/*
 * Shows the bundled HTML/default.htm page and hands every link the user follows to whatever app
 * handles it. OnCreate builds the WebView, installs the redirecting client and loads the page.
 * OnNewIntent reloads the page because SingleTop delivers repeat launches to the existing
 * instance.
 */
#region Using Directives
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
#endregion

namespace FenriVex
{
    /// <summary>
    /// Custom webview control that can open drive3d files as embedded files in the local android access
    /// </summary>
    [Activity(Label = "@string/ApplicationName",LaunchMode = Android.Content.PM.LaunchMode.SingleTop, Icon = "@drawable/icon")]
    public class WebView : Activity
    {
        #region Object Fields
        private Android.Webkit.WebView mWebView;
        #endregion

        #region Overriden Methods - Activity
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The WebView is built on the base context rather than the activity, so the client
            // below must add NewTask when it starts activities from that context.
            mWebView = new Android.Webkit.WebView(this.BaseContext);
            mWebView.SetWebViewClient(new DWWebViewClient());
            SetContentView(mWebView);

            LoadFile();
        }

        protected override void OnDestroy()
        {
            if (mWebView!=null) { mWebView.Dispose(); }
            base.OnDestroy();
        }
        #endregion

        #region Instance Methods
        public void LoadFile()
        {
            string fileName = "HTML/default.htm";

            mWebView.LoadUrl(string.Format("file:///android_asset/{0}", fileName));
        }
        #endregion

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            LoadFile();
        }

        #region Private Classes
        private class DWWebViewClient : WebViewClient
        {
            public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, string url)
            {
                Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                intent.SetFlags(ActivityFlags.NewTask);
                view.Context.StartActivity(intent);

                // Returning true stops the WebView from loading the URL itself, so the page never
                // navigates away.
                return true;
            }
        }
        #endregion
    }
}

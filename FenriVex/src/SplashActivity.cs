/*
 * Shows a splash layout matching the screen orientation, then on a new thread copies the launching
 * intent, points the copy at ModelListActivity, finishes this activity and starts the list, with
 * no delay in between.
 */
using Android.App;
using Android.Content;
using Android.OS;
using System.Threading;
using Android.Content.PM;

namespace FenriVex
{
    [Activity(Label = "@string/ApplicationName", MainLauncher = true, Icon = "@drawable/icon", Theme = "@android:style/Theme.NoTitleBar.Fullscreen", NoHistory = true, FinishOnTaskLaunch = true)]
    [IntentFilter(new[] { "android.intent.action.VIEW" }, Categories = new[] { "android.intent.category.LAUNCHER" })]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Any orientation other than landscape, including square or undefined, falls back to
            // the portrait layout.
            if (Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
                SetContentView(Resource.Layout.Splash_Landscape);
            else
                SetContentView(Resource.Layout.Splash_Portrait);

            var thread = new Thread(() =>
                {
                    // The clone keeps the launch intent's action, categories and extras; only its
                    // target class is replaced below.
                    Intent modelIntent =
                        (Intent)Intent.Clone();
                    modelIntent.SetClass(this.BaseContext, typeof(ModelListActivity));
                    Finish();
                    this.StartActivity(modelIntent);
                });


            thread.Start();
        }
    }
}

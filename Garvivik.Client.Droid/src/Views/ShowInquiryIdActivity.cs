/*
 * A plain exported AppCompat activity that shows the user's inquiry ID with a copy button. The ID
 * is read from the default shared preferences and, when it is missing there, from backup storage.
 * Without an ID a placeholder is shown and the copy button is hidden. Both back and up navigation
 * simply finish the activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;
using AndroidX.AppCompat.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Content.Res;
using Android.Widget;
using Android.Text;
using AndroidX.AppCompat.Widget;
using Android.Views;
using AndroidX.Preference;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// 問い合わせ番号確認
    /// </summary>
    [Activity(Name = "jp.co.garvivik.ShowInquiryIdActivity",Label = "@string/view_miscellaneous_show_inquiry_id",
    WindowSoftInputMode = SoftInput.AdjustResize,
    ScreenOrientation = ScreenOrientation.Portrait, Exported=true)]
    [UsedImplicitly]
    public class ShowInquiryIdActivity : AppCompatActivity
    {
        private TextView InquiryId => this.FindViewById<TextView>(Resource.Id.InquiryId);
        private Button CopyButton => this.FindViewById<Button>(Resource.Id.CopyButton);

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.view_confirm_edit_request);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            this.SetSupportActionBar(toolbar);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            this.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_toolbar);
            // The navigation icon and title are forced to black, independent of any theme.
            toolbar.NavigationIcon.SetTintList(ColorStateList.ValueOf(Color.Black));
            toolbar.SetTitleTextColor((int)Color.Black);
            var inquiryId = GetInquiryId();
            if (inquiryId != null)
            {
                InquiryId.Text = "ID: " + inquiryId;
                CopyButton.Visibility = ViewStates.Visible;
                CopyButton.Click += (s, e) =>
                {
                    // If no clipboard manager is available, the copy button is hidden instead of
                    // failing.
                    var clipboard = Android.Text.ClipboardManager.FromContext(this);
                    if (clipboard != null)
                    {
                        clipboard.Text = inquiryId;
                        // The null-conditional Show skips the toast when MakeText returns null.
                        Toast.MakeText(this, Resource.String.view_confirm_edit_request_copied, ToastLength.Short)?.Show();
                    }
                    else
                    {
                        CopyButton.Visibility = ViewStates.Gone;
                    }
                };
            }
            else
            {
                // The same ID prefix is kept, followed by a placeholder, and the button is hidden
                // because there is nothing to copy.
                InquiryId.Text = "ID: (未登録)";
                CopyButton.Visibility = ViewStates.Gone;
            }
        }

        public override bool OnSupportNavigateUp()
        {
            OnBackPressed();
            // OnBackPressed has already finished the activity, so false skips the default up
            // handling.
            return false;
        }

        //  戻るボタン処理
        public override void OnBackPressed()
        {
            this.Finish();
        }

        private string GetInquiryId(){
            // The preference key is the enum member's name, and null is returned when it is
            // absent.
            var id = PreferenceManager.GetDefaultSharedPreferences(this).GetString(PreferencesStorage.Key.UserClientId.ToString(), null);
            if (id == null){
                // The fallback takes the second item of the stored authentication, and the
                // null-conditional access stops at a missing authentication, leaving the ID null
                // so OnCreate shows the placeholder.
                id = (new BackupStorage(this)
                        .GetAuthenticationOrNull()
                        ?.Item2)
                    .SelectMany(x => UserClientId.UnsafeGetValue(x).ToString());
            }
            return id;
        }
    }
}

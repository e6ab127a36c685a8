/*
 * Defines the dialog used for in-app messages. Its arguments carry the image URI, the button
 * titles with their action strings, and a request code. Its result carries a request code and a
 * cancel flag, so the caller can match the result to the message that opened the dialog.
 */
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using AndroidX.Annotations;
using AndroidX.AppCompat.App;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views;

public class InAppMessagingDialog : GarvivikDialogBase<InAppMessagingDialog.Args, InAppMessagingDialog.Result>
{
    [LayoutRes]
    protected virtual int LayoutResource => Resource.Layout.dialog_inappmessaging;

    public sealed class Args : DialogArgs<Result>
    {
        public required string ImageUri { get; init; }
        public required string PositiveButtonTitle { get; init; }
        public required string PositiveButtonTitleAction { get; init; }
        /// <summary>
        /// The negative button title and action are nullable because a card may have no secondary
        /// action.
        /// </summary>
        public required string? NegativeButtonTitle { get; init; }
        public required string? NegativeButtonTitleAction { get; init; }
        public required int RequestCode { get; init; }
    }

    public class Result : DialogResult
    {
        /// <summary>
        /// True when the dialog was dismissed instead of a button being pressed.
        /// </summary>
        public required bool IsCanceled { get; init; }
        public required int RequestCode { get; init; }
    }

    private class HeaderImageOutlineProvider : Android.Views.ViewOutlineProvider
    {
    }
}

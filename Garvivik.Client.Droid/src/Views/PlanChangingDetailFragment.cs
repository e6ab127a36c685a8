/*
 * Shows a bundled HTML notice about a subscription plan change, picked by the transition kind in
 * the fragment arguments. The constructor subscribes to the resume signal, and that subscription
 * ends with the fragment's lifetime. On each resume it finds the web view, enables JavaScript and
 * loads the asset page whose file name matches the DetailKind. The view model is a shared empty
 * instance, so initialization and view setup do nothing.
 */
using System;
using Android.Views;
using AndroidX.WebKit;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
	[UsedImplicitly]
	public class PlanChangingDetailFragment : ViewModelFragmentBase<
		PlanChangingDetailFragment.Args,
		EmptyViewModel>
	{

		public enum DetailKind
		{
			BasicToFree,
			PremiumToFree,
			PremiumToBasic,
		}

		public class Args : FragmentArgs<PlanChangingDetailFragment>
		{
			/// <summary>
			/// MessagePack key index 0, so Kind is stored as the first member when the arguments
			/// are serialized.
			/// </summary>
			[Key(0)]
			public DetailKind Kind { get; set; }

			public Args(DetailKind kind)
			{
				Kind = kind;
			}
		}

		protected override bool RequireReloadOnResumed => false;

		protected override int LayoutResource => Resource.Layout.ViewPlanChangingDetail;

		protected override bool RequireApplicationStarted => true;

		[AndroidX.Annotations.StringRes]
		public int TitleResourceId => Resource.String.page_title_about_subscription;

		public PlanChangingDetailFragment()
		{
			OnResumeAsObservable
				.SubscribeWeakWithLogging(x =>
				{
					// The lookup runs on every resume, when the fragment's root view already
					// exists.
					var webView = View.FindById<Android.Webkit.WebView>(Resource.Id.webView);
					webView.SetWebViewClient(new WebViewClientCompat());
					webView.Settings.JavaScriptEnabled = true;
					webView.LoadUrl("file:///android_asset/PlanChangingDetail/" + getFileName(TypedArguments.Kind) + ".html");
				})
				.AddTo(LifetimeCleanable);

			string getFileName(DetailKind kind)
			{
				switch (kind)
				{
					case DetailKind.BasicToFree: return "notice_for_basic_to_free";
					case DetailKind.PremiumToFree: return "notice_for_premium_to_free";
					case DetailKind.PremiumToBasic: return "notice_for_premium_to_basic";
					// Any value outside the three members, such as an integer cast to DetailKind,
					// throws inside the resume handler.
					default: throw new NotSupportedException();
				}
			}
		}

		/// <summary>
		/// Returns the shared singleton rather than a new instance.
		/// </summary>
		protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle)
			=> EmptyViewModel.Instance;

		protected override void InitializeViewModel(EmptyViewModel viewModel, Args args)
		{
		}

		protected override void SetupView(EmptyViewModel viewModel, View view)
		{
		}
	}
}

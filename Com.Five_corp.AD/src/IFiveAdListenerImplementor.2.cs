/*
 * Adapts managed event handlers to the Java listener interface. The Java peer created in the
 * constructor receives the twelve listener callbacks. Each callback wraps the ad object, and for
 * errors also the error code, in its EventArgs type. It then invokes the matching public handler
 * field, using the sender captured at construction. Handlers left null are skipped, and __IsEmpty
 * lets the owner tell when no handler is set.
 */
using System;
using Android.Runtime;

namespace Com.Five_corp.AD
{
	/// <summary>
	/// The Java class registered under this name is the peer whose callbacks arrive in the methods
	/// below.
	/// </summary>
	[global::Android.Runtime.Register ("mono/com/five_corp/ad/FiveAdListenerImplementor")]
	internal sealed class IFiveAdListenerImplementor : global::Java.Lang.Object, global::Com.Five_corp.AD.IFiveAdListener {
		/// <summary>
		/// Passed as the sender of every raised event, so subscribers see the owning object rather
		/// than this implementor.
		/// </summary>
		object sender;
		/// <summary>
		/// Construction has two phases: StartCreateInstance allocates the Java object for the "()V"
		/// constructor and hands its local reference to the base, which takes ownership of it.
		/// </summary>
		public IFiveAdListenerImplementor (object sender) : base (
			global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/five_corp/ad/FiveAdListenerImplementor", "()V"),
			JniHandleOwnership.TransferLocalRef)
		{
			// FinishCreateInstance runs the Java no-argument constructor on the handle the base
			// now holds; sender is assigned only after this.
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}

		public EventHandler<FiveAdClickEventArgs> OnFiveAdClickHandler;
		public void OnFiveAdClick (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			// The field is copied into a local before the null test, so a handler cleared by
			// another thread between the test and the call cannot cause a NullReferenceException.
			EventHandler<FiveAdClickEventArgs> handler = OnFiveAdClickHandler;
			if (handler != null)
				handler (this.sender, new FiveAdClickEventArgs (p0));
		}
		
		public EventHandler<FiveAdCloseEventArgs> OnFiveAdCloseHandler;
		public void OnFiveAdClose (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			EventHandler<FiveAdCloseEventArgs> handler = OnFiveAdCloseHandler;
			if (handler != null)
				handler (this.sender, new FiveAdCloseEventArgs (p0));
		}

		public EventHandler<FiveAdErrorEventArgs> OnFiveAdErrorHandler;
		/// <summary>
		/// This is the only callback with two arguments: the error code is passed into
		/// FiveAdErrorEventArgs together with the ad.
		/// </summary>
		public void OnFiveAdError (global::Com.Five_corp.AD.IFiveAdInterface p0, global::Com.Five_corp.AD.FiveAdListenerErrorCode p1)
		{
			EventHandler<FiveAdErrorEventArgs> handler = OnFiveAdErrorHandler;
			if (handler != null)
				handler (this.sender, new FiveAdErrorEventArgs (p0, p1));
		}
		
		public EventHandler<FiveAdImpressionImageEventArgs> OnFiveAdImpressionImageHandler;
		public void OnFiveAdImpressionImage (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			EventHandler<FiveAdImpressionImageEventArgs> handler = OnFiveAdImpressionImageHandler;
			if (handler != null)
				handler (this.sender, new FiveAdImpressionImageEventArgs (p0));
		}
		
		public EventHandler<FiveAdLoadEventArgs> OnFiveAdLoadHandler;
		public void OnFiveAdLoad (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			EventHandler<FiveAdLoadEventArgs> handler = OnFiveAdLoadHandler;
			if (handler != null)
				handler (this.sender, new FiveAdLoadEventArgs (p0));
		}
		

		public EventHandler<FiveAdPauseEventArgs> OnFiveAdPauseHandler;
		public void OnFiveAdPause (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			EventHandler<FiveAdPauseEventArgs> handler = OnFiveAdPauseHandler;
			if (handler != null)
				handler (this.sender, new FiveAdPauseEventArgs (p0));
		}
		
		public EventHandler<FiveAdRecoverEventArgs> OnFiveAdRecoverHandler;
		public void OnFiveAdRecover (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			EventHandler<FiveAdRecoverEventArgs> handler = OnFiveAdRecoverHandler;
			if (handler != null)
				handler (this.sender, new FiveAdRecoverEventArgs (p0));
		}
		
		public EventHandler<FiveAdReplayEventArgs> OnFiveAdReplayHandler;
		public void OnFiveAdReplay (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			EventHandler<FiveAdReplayEventArgs> handler = OnFiveAdReplayHandler;
			if (handler != null)
				handler (this.sender, new FiveAdReplayEventArgs (p0));
		}
		
		public EventHandler<FiveAdResumeEventArgs> OnFiveAdResumeHandler;
		public void OnFiveAdResume (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			EventHandler<FiveAdResumeEventArgs> handler = OnFiveAdResumeHandler;
			if (handler != null)
				handler (this.sender, new FiveAdResumeEventArgs (p0));
		}
		

		public EventHandler<FiveAdStallEventArgs> OnFiveAdStallHandler;
		public void OnFiveAdStall (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			EventHandler<FiveAdStallEventArgs> handler = OnFiveAdStallHandler;
			if (handler != null)
				handler (this.sender, new FiveAdStallEventArgs (p0));
		}
		
		public EventHandler<FiveAdStartEventArgs> OnFiveAdStartHandler;
		public void OnFiveAdStart (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			EventHandler<FiveAdStartEventArgs> handler = OnFiveAdStartHandler;
			if (handler != null)
				handler (this.sender, new FiveAdStartEventArgs (p0));
		}
		
		public EventHandler<FiveAdViewThroughEventArgs> OnFiveAdViewThroughHandler;
		public void OnFiveAdViewThrough (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			EventHandler<FiveAdViewThroughEventArgs> handler = OnFiveAdViewThroughHandler;
			if (handler != null)
				handler (this.sender, new FiveAdViewThroughEventArgs (p0));
		}

		/// <summary>
		/// Returns true only when all twelve handler fields are null, for example after every
		/// subscriber has removed its delegate; a single remaining handler makes it false.
		/// </summary>
		internal static bool __IsEmpty (IFiveAdListenerImplementor value)
		{
			return value.OnFiveAdClickHandler == null && value.OnFiveAdCloseHandler == null && value.OnFiveAdErrorHandler == null && value.OnFiveAdImpressionImageHandler == null && value.OnFiveAdLoadHandler == null && value.OnFiveAdPauseHandler == null && value.OnFiveAdRecoverHandler == null && value.OnFiveAdReplayHandler == null && value.OnFiveAdResumeHandler == null && value.OnFiveAdStallHandler == null && value.OnFiveAdStartHandler == null && value.OnFiveAdViewThroughHandler == null;
		}
	}
}

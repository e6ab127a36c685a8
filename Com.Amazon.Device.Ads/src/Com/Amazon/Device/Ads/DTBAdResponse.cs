using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.Amazon.Device.Ads
{
	/// <summary>
	/// Represents an Amazon ad response.
	/// </summary>
	/// <remarks>
	/// <para>Represents an Amazon ad response, as returned by a call to <see cref="M:Com.Amazon.Device.Ads.DTBAg.OnPubAdReceived(Com.Amazon.Device.Ads.DTBAdResponse)" />.</para>
	/// <para>If multiple slots are sent in a single ad request, the number of bids/ad responses will be equal to the
	///     number of ad slots. However, the bids may be the same or not, depending on if they refer to the same slot.
	///     This kind of information is related to the ad size (width and height) and ad type (interstitial and display)
	///     parameters sent in the method <see cref="M:Com.Amazon.Device.Ads.DTBAdNetwork.NewAdLoaderForSlotGroup(Java.Lang.String[],Com.Amazon.Device.Ads.IAmazonSlotGroupLoaderCallback)" /> and can be retrieved
	///     using the method <see cref="M:Com.Amazon.Device.Ads.DTBAdResponse.GetDTBAdAt(System.Int32)" />.</para>
	/// </remarks>
	[global::Android.Runtime.Register("com/amazon/device/ads/DTBAdResponse", DoNotGenerateAcw = true)]
	public sealed class DTBAdResponse : global::Java.Lang.Object
	{
		/// <summary>
		/// The Java class name must match the SDK class exactly. Every call below looks up its
		/// method in this table by a "name.signature" key, so a wrong name or signature fails only
		/// when that member is first used at runtime.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers("com/amazon/device/ads/DTBAdResponse", typeof (DTBAdResponse));

		/// <summary>
		/// This is the raw JNI handle of the Java class, taken from the peer table. The new
		/// modifier hides the inherited member of the same name, so code in this type gets this
		/// class.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType tell the binding runtime which Java class and managed
		/// type this wrapper stands for. Both must name the same class as _members.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		protected override global::System.Type ThresholdType {
			get {
				return _members.ManagedPeerType;
			}
		}

		/// <summary>
		/// The runtime uses this to wrap a Java object that already exists; it never creates one.
		/// There is no public constructor, so instances come only from the Java side.
		/// </summary>
		internal DTBAdResponse (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Gets the number of ads contained in the ad response.
		/// </summary>
		/// <remarks>
		/// <para>Gets the number of ads contained in the ad response.</para>
		/// <para>If multiple slots are sent in a single ad request, the number of bids/ad responses will be equal to the
		///     number of ad slots. However, the bids may be the same or not, depending on if they refer to the same slot.
		///     This kind of information is related to the ad size (width and height) and ad type (interstitial and display)
		///     parameters sent in the method <see cref="M:Com.Amazon.Device.Ads.DTBAdNetwork.NewAdLoaderForSlotGroup(Java.Lang.String[],Com.Amazon.Device.Ads.IAmazonSlotGroupLoaderCallback)" /> and can be retrieved
		///     using the method <see cref="M:Com.Amazon.Device.Ads.DTBAdResponse.GetDTBAdAt(System.Int32)" />.</para>
		/// </remarks>
		public unsafe int AdCount {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdResponse']/method[@name='getAdCount' and count(parameter)=0]"
			[Register ("getAdCount", "()I", "")]
			get {
				try {
					// The count is whatever the Java object reports through the "()I" signature.
					// The remarks above tie it to the number of requested slots.
					int __rm = _members.InstanceMethods.InvokeAbstractInt32Method ("getAdCount.()I", this, null);
					return __rm;
				} finally {
				}
			}
		}

		/// <summary>
		/// Gets the unique ID of the bid.
		/// </summary>
		/// <remarks>
		/// <para>Gets the unique ID of the bid. It will be set only for ad responses where we are sending back bid price or pricepoints.</para>
		/// </remarks>
		public unsafe string? BidId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdResponse']/method[@name='getBidId' and count(parameter)=0]"
			[Register ("getBidId", "()Ljava/lang/String;", "")]
			get {
				try {
					global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("getBidId.()Ljava/lang/String;", this, null);
					// TransferLocalRef gives the conversion ownership of the local reference, so
					// the caller must not release it again.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Gets the DTBAdSize for each ad in the response.
		/// </summary>
		/// <remarks>
		/// <para>Gets the list of size and ad type for each ad in the response.</para>
		/// </remarks>
		public unsafe global::System.Collections.Generic.IList<global::Com.Amazon.Device.Ads.DTBAdSize>? DTBAds {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdResponse']/method[@name='getDTBAds' and count(parameter)=0]"
			[Register ("getDTBAds", "()Ljava/util/List;", "")]
			get {
				try {
					global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("getDTBAds.()Ljava/util/List;", this, null);
					// Elements come back typed as DTBAdSize peers, one per ad, matching the list
					// described in the remarks.
					return global::Android.Runtime.JavaList<global::Com.Amazon.Device.Ads.DTBAdSize>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Map of queryance string to be added to GAM display ad request in case (i.e. they are in the bid).
		/// </summary>
		/// <remarks>
		/// <para>Map of queryance string to be added to GAM display ad request in case (i.e. they are in the bid).</para>
		/// </remarks>
		public unsafe global::System.Collections.Generic.IDictionary<string, global::System.Collections.Generic.IList<string>>? DefaultDisplayAdsRequestCustomParams {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdResponse']/method[@name='getDefaultDisplayAdsRequestCustomParams' and count(parameter)=0]"
			[Register ("getDefaultDisplayAdsRequestCustomParams", "()Ljava/util/Map;", "")]
			get {
				try {
					global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("getDefaultDisplayAdsRequestCustomParams.()Ljava/util/Map;", this, null);
					// Each key maps to a list of values here. DefaultVideoAdsRequestCustomParams
					// maps each key to a single string, so code reading both maps cannot treat
					// them alike.
					return global::Android.Runtime.JavaDictionary<string, global::System.Collections.Generic.IList<string>>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Gets the default pricepoints for this response.
		/// </summary>
		/// <remarks>
		/// <para>Gets the default pricepoints for this response.</para>
		/// </remarks>
		public unsafe string? DefaultPricePoints {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdResponse']/method[@name='getDefaultPricePoints' and count(parameter)=0]"
			[Register ("getDefaultPricePoints", "()Ljava/lang/String;", "")]
			get {
				try {
					global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("getDefaultPricePoints.()Ljava/lang/String;", this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Map of queryance string to be added to GAM dynamic price video ad request in case (i.e. they are in the bid).
		/// </summary>
		/// <remarks>
		/// <para>Map of queryance string to be added to GAM dynamic price video ad request in case (i.e. they are in the bid).</para>
		/// </remarks>
		public unsafe global::System.Collections.Generic.IDictionary<string, string>? DefaultVideoAdsRequestCustomParams {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdResponse']/method[@name='getDefaultVideoAdsRequestCustomParams' and count(parameter)=0]"
			[Register ("getDefaultVideoAdsRequestCustomParams", "()Ljava/util/Map;", "")]
			get {
				try {
					global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("getDefaultVideoAdsRequestCustomParams.()Ljava/util/Map;", this, null);
					// There is a single value per key in this map, unlike the display map, which
					// holds a list per key.
					return global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Get the host being used by the network for this response.
		/// </summary>
		/// <remarks>
		/// <para>Get the host being used by the network for this response.</para>
		/// </remarks>
		public unsafe string? Host {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdResponse']/method[@name='getHost' and count(parameter)=0]"
			[Register ("getHost", "()Ljava/lang/String;", "")]
			get {
				try {
					global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("getHost.()Ljava/lang/String;", this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Gets the impression URL.
		/// </summary>
		/// <remarks>
		/// <para>Gets the impression URL.</para>
		/// </remarks>
		public unsafe string? ImpressionUrl {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdResponse']/method[@name='getImpressionUrl' and count(parameter)=0]"
			[Register ("getImpressionUrl", "()Ljava/lang/String;", "")]
			get {
				try {
					global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("getImpressionUrl.()Ljava/lang/String;", this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Gets the keywords used for MoPub.
		/// </summary>
		/// <remarks>
		/// <para>Gets the keywords used for MoPub.</para>
		/// </remarks>
		public unsafe string? MoPubKeywords {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdResponse']/method[@name='getMoPubKeywords' and count(parameter)=0]"
			[Register ("getMoPubKeywords", "()Ljava/lang/String;", "")]
			get {
				try {
					global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("getMoPubKeywords.()Ljava/lang/String;", this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Gets the keywords used for MoPub.
		/// </summary>
		/// <remarks>
		/// <para>Gets the keywords used for MoPub.</para>
		/// </remarks>
		public unsafe string? MoPubServerlessKeywords {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdResponse']/method[@name='getMoPubServerlessKeywords' and count(parameter)=0]"
			[Register ("getMoPubServerlessKeywords", "()Ljava/lang/String;", "")]
			get {
				try {
					global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("getMoPubServerlessKeywords.()Ljava/lang/String;", this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Gets the data that can be used to render the ad.
		/// </summary>
		/// <remarks>
		/// <para>Gets a Bundle object containing the data that can be used for rendering the ad.</para>
		/// <para>Please note that this method returns the bundle for an ad with size 0 x 0 (parameter width and/or height is zero) and/or adtype interstitial.
		///     If you want to get the rendering bundle for a specific ad use the method <see cref="M:Com.Amazon.Device.Ads.DTBAdResponse.GetRenderingBundle(System.Boolean)" />.</para>
		/// </remarks>
		public unsafe global::Android.OS.Bundle? RenderingBundle {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdResponse']/method[@name='getRenderingBundle' and count(parameter)=0]"
			[Register ("getRenderingBundle", "()Landroid/os/Bundle;", "")]
			get {
				try {
					global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("getRenderingBundle.()Landroid/os/Bundle;", this, null);
					// This parameterless getter reaches a different Java method from
					// GetRenderingBundle(bool). Only the "()Landroid/os/Bundle;" signature tells
					// them apart.
					return global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Gets the rendering map.
		/// </summary>
		/// <remarks>
		/// <para>Gets the HashMap object containing the data that can be used for rendering the ad.</para>
		/// </remarks>
		public unsafe global::System.Collections.Generic.IDictionary<string, global::Java.Lang.Object>? RenderingMap {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdResponse']/method[@name='getRenderingMap' and count(parameter)=0]"
			[Register ("getRenderingMap", "()Ljava/util/HashMap;", "")]
			get {
				try {
					global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("getRenderingMap.()Ljava/util/HashMap;", this, null);
					// The Java method is declared to return HashMap, so the signature must name
					// java/util/HashMap rather than java/util/Map. Values stay as Java.Lang.Object
					// and need casting by the caller.
					return global::Android.Runtime.JavaDictionary<string, global::Java.Lang.Object>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Set by the SDK when a <see cref="M:Com.Amazon.Device.Ads.DTBAdResponse.GetPricePoints(Com.Amazon.Device.Ads.DTBAdSize)" /> or <see cref="M:Com.Amazon.Device.Ads.DTBAdResponse.GetRenderingBundle(System.Boolean)" /> call is made.
		/// </summary>
		/// <remarks>
		/// <para>Returns whether this ad response is a video ad response or not.</para>
		/// </remarks>
		unsafe bool Video {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdResponse']/method[@name='isVideo' and count(parameter)=0]"
			[Register ("isVideo", "()Z", "")]
			get {
				// Video has no access modifier, so it is private, and only code inside this sealed
				// class can read or set it.
				try {
					bool __rm = _members.InstanceMethods.InvokeAbstractBooleanMethod ("isVideo.()Z", this, null);
					return __rm;
				} finally {
				}
			}
			[Register ("setVideo", "(Z)V", "")] set {
				try {
					// One JNI argument slot is reserved on the stack, and the bool is passed as a
					// Java boolean.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (value);
					_members.InstanceMethods.InvokeAbstractVoidMethod ("setVideo.(Z)V", this, __args);
				} finally {
				}
			}
		}

		/// <summary>
		/// Returns the Amazon pricepoints based on the given ad size and ad type.
		/// </summary>
		/// <remarks>
		/// <para>Returns the Amazon pricepoints based on the given ad size and ad type.</para>
		/// </remarks>
		/// <param name="adSize">No summary available in metadata.</param>
		/// <returns>No summary available in metadata.</returns>
		[Register ("getPricePoints", "(Lcom/amazon/device/ads/DTBAdSize;)Ljava/lang/String;", "")]
		public unsafe string? GetPricePoints (global::Com.Amazon.Device.Ads.DTBAdSize? adSize)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null size is passed to Java as a null reference rather than being rejected
				// here. What the Java method returns for it is up to the SDK.
				__args [0] = new JniArgumentValue (adSize == null ? IntPtr.Zero : ((global::Java.Lang.Object) adSize).Handle);
				global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("getPricePoints.(Lcom/amazon/device/ads/DTBAdSize;)Ljava/lang/String;", this, __args);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// This keeps adSize reachable until the Java call returns, so its peer cannot be
				// collected and its handle released while Java still uses it.
				global::System.GC.KeepAlive (adSize);
			}
		}

		/// <summary>
		/// Gets a Bundle containing information to pass to the mediation network or SDK.
		/// </summary>
		/// <remarks>
		/// <para>Returns a Bundle with the data to be passed to the mediation service.</para>
		/// </remarks>
		/// <param name="isSmartBanner">True if this is for a smart banner.</param>
		/// <returns>No summary available in metadata.</returns>
		[Register ("getRenderingBundle", "(Z)Landroid/os/Bundle;", "")]
		public unsafe global::Android.OS.Bundle? GetRenderingBundle (bool isSmartBanner)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (isSmartBanner);
				// The three GetRenderingBundle overloads are told apart only by JNI signature:
				// "(Z)", "(ZLjava/lang/String;)" and "(Ljava/lang/String;)" each reach a different
				// Java method.
				global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("getRenderingBundle.(Z)Landroid/os/Bundle;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		/// <summary>
		/// Gets a Bundle containing information to pass to the mediation network or SDK.
		/// </summary>
		/// <remarks>
		/// <para>Returns a Bundle with the data to be passed to the mediation service.</para>
		/// </remarks>
		/// <param name="isSmartBanner">No summary available in metadata.</param>
		/// <param name="fetchManagerLabel">No summary available in metadata.</param>
		/// <returns>No summary available in metadata.</returns>
		[Register ("getRenderingBundle", "(ZLjava/lang/String;)Landroid/os/Bundle;", "")]
		public unsafe global::Android.OS.Bundle? GetRenderingBundle (bool isSmartBanner, string? fetchManagerLabel)
		{
			// NewString creates a local reference to a new Java string, and a null label becomes a
			// Java null.
			IntPtr native_fetchManagerLabel = JNIEnv.NewString (fetchManagerLabel);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (isSmartBanner);
				__args [1] = new JniArgumentValue (native_fetchManagerLabel);
				global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("getRenderingBundle.(ZLjava/lang/String;)Landroid/os/Bundle;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// The release sits in finally so the local reference is freed even when the Java
				// call throws. Local references are limited within a JNI frame.
				JNIEnv.DeleteLocalRef (native_fetchManagerLabel);
			}
		}

		/// <summary>
		/// Gets a Bundle containing information to pass to the mediation network or SDK.
		/// </summary>
		/// <remarks>
		/// <para>Returns a Bundle with the data to be passed to the mediation service, this method is not deprecated because OTHER mediation networks might need it: for direct integrating with AMAZON SDK please take a look at the method <see cref="M:Com.Amazon.Device.Ads.DTBAdResponse.GetRenderingBundle(System.Boolean)" />.</para>
		/// </remarks>
		/// <param name="fetchManagerLabel">No summary available in metadata.</param>
		/// <returns>No summary available in metadata.</returns>
		[Register ("getRenderingBundle", "(Ljava/lang/String;)Landroid/os/Bundle;", "")]
		public unsafe global::Android.OS.Bundle? GetRenderingBundle (string? fetchManagerLabel)
		{
			IntPtr native_fetchManagerLabel = JNIEnv.NewString (fetchManagerLabel);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_fetchManagerLabel);
				global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("getRenderingBundle.(Ljava/lang/String;)Landroid/os/Bundle;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// The string is released the same way as in the two-argument overload, because
				// Java no longer needs it once the call returns.
				JNIEnv.DeleteLocalRef (native_fetchManagerLabel);
			}
		}
	}
}

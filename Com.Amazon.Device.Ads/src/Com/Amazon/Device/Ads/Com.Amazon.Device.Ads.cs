/*
 * Exposes a Java registration class and its nested types to C# by forwarding each managed call
 * across JNI. Each bound member puts its arguments into a stack-allocated JniArgumentValue array.
 * It then asks the shared _members table to invoke the Java member named by a "name.signature"
 * key, and turns any returned local reference into a managed string, collection or peer object
 * while taking over that reference. Java strings, arrays and lists built as arguments are released
 * in finally blocks, and managed wrapper arguments are kept alive until the call returns. The two
 * nested enum classes read their constants from Java static fields, and SlotGroup also registers
 * callbacks so that Java calls to its methods reach overrides in managed subclasses.
 */
using Android.Runtime;
using Java.Interop;
using System;
using System.Collections.Generic;

namespace Com.Amazon.Device.Ads {
	
	// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']"
	[global::Android.Runtime.Register ("com/amazon/device/ads/AdRegistration", DoNotGenerateAcw=true)]
	public class AdRegistration : global::Java.Lang.Object {
		/// <summary>
		/// Raw JNI class handle of the bound Java class, read from the same member table that every
		/// call in this class resolves against.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Gives the base Java.Lang.Object this class's member table, so that inherited instance
		/// operations look up members on the right Java class.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Lookup table for every JNI call in this class: method and field IDs are resolved through
		/// it by the "name.signature" keys in each __id, and it pairs the Java class path with the
		/// managed type.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/amazon/device/ads/AdRegistration", typeof (AdRegistration));

		/// <summary>
		/// Together with ThresholdType, tells the base class which Java class and managed type this
		/// binding stands for, so the runtime can compare them with an instance's actual type.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap an existing Java reference; transfer says whether the new
		/// wrapper takes over that reference or only borrows it.
		/// </summary>
		protected AdRegistration (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='getAdProviders' and count(parameter)=0]"
		public static unsafe global::System.Collections.Generic.ICollection<global::Com.Amazon.Device.Ads.IAdProvider> AdProviders {
			// The JNI signature "()Ljava/util/Set;" means the Java getter takes no arguments and
			// returns a java.util.Set.
			[Register ("getAdProviders", "()Ljava/util/Set;", "")]
			get {
				// The key joins the Java method name and its JNI signature with a dot; _members
				// uses both parts to find the exact Java method.
				const string __id = "getAdProviders.()Ljava/util/Set;";
				try {
					// A null argument pointer is passed because the Java method takes no
					// parameters; the result is a JNI local reference.
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
					// TransferLocalRef hands the local reference to the new managed collection, so
					// it is released through the wrapper rather than left in the current JNI
					// frame.
					return global::Android.Runtime.JavaSet<global::Com.Amazon.Device.Ads.IAdProvider>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='getAppKey' and count(parameter)=0]"
		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='setAppKey' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		public static unsafe string AppKey {
			// Getter and setter are separate Java methods, so each accessor carries its own
			// registration and key.
			[Register ("getAppKey", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getAppKey.()Ljava/lang/String;";
				try {
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
					// Copies the Java string into a managed string; TransferLocalRef makes this
					// call release the local reference afterwards.
					return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
			[Register ("setAppKey", "(Ljava/lang/String;)V", "")]
			set {
				const string __id = "setAppKey.(Ljava/lang/String;)V";
				// The Java string is created before the try, so if creating it fails, the finally
				// block has no reference to delete.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					// stackalloc keeps the one-slot argument array on the stack; it only needs to
					// live for the call below.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					// Static void call: the Java setter gets the string handle as its only
					// argument.
					_members.StaticMethods.InvokeVoidMethod (__id, __args);
				} finally {
					// Runs whether the Java setter returns or throws, so the temporary Java string
					// never outlives the call.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='getEventDistributer' and count(parameter)=0]"
		public static unsafe global::Com.Amazon.Device.Ads.EventDistributor EventDistributer {
			[Register ("getEventDistributer", "()Lcom/amazon/device/ads/EventDistributor;", "")]
			get {
				const string __id = "getEventDistributer.()Lcom/amazon/device/ads/EventDistributor;";
				try {
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
					// GetObject maps the returned reference to a managed EventDistributor peer and
					// takes over the local reference.
					return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.EventDistributor> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='isConsentStatusUnknown' and count(parameter)=0]"
		public static unsafe bool IsConsentStatusUnknown {
			[Register ("isConsentStatusUnknown", "()Z", "")]
			get {
				const string __id = "isConsentStatusUnknown.()Z";
				try {
					// A Java boolean comes back as a plain bool, so there is no reference to
					// release and the finally block has nothing to do.
					var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='isInitialized' and count(parameter)=0]"
		public static unsafe bool IsInitialized {
			// "()Z" marks a Java method with no parameters that returns a boolean.
			[Register ("isInitialized", "()Z", "")]
			get {
				const string __id = "isInitialized.()Z";
				try {
					var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='isLocationEnabled' and count(parameter)=0]"
		public static unsafe bool IsLocationEnabled {
			[Register ("isLocationEnabled", "()Z", "")]
			get {
				const string __id = "isLocationEnabled.()Z";
				try {
					// Each read asks Java again; the value is not cached on the managed side.
					var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='isTestMode' and count(parameter)=0]"
		public static unsafe bool IsTestMode {
			[Register ("isTestMode", "()Z", "")]
			get {
				const string __id = "isTestMode.()Z";
				try {
					// Same no-argument boolean call as the other Is properties, keyed by its own
					// name.
					var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='getMRAIDPolicy' and count(parameter)=0]"
		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='setMRAIDPolicy' and count(parameter)=1 and parameter[1][@type='com.amazon.device.ads.MRAIDPolicy']]"
		public static unsafe global::Com.Amazon.Device.Ads.MRAIDPolicy MRAIDPolicy {
			[Register ("getMRAIDPolicy", "()Lcom/amazon/device/ads/MRAIDPolicy;", "")]
			get {
				const string __id = "getMRAIDPolicy.()Lcom/amazon/device/ads/MRAIDPolicy;";
				try {
					// Reads the current policy object from Java as a local reference.
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
					// Converts that reference to a managed MRAIDPolicy peer, taking ownership of
					// the local reference.
					return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.MRAIDPolicy> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
			[Register ("setMRAIDPolicy", "(Lcom/amazon/device/ads/MRAIDPolicy;)V", "")]
			set {
				const string __id = "setMRAIDPolicy.(Lcom/amazon/device/ads/MRAIDPolicy;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null policy is sent as a zero handle, which Java receives as null;
					// otherwise the managed peer's raw handle is passed.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.StaticMethods.InvokeVoidMethod (__id, __args);
				} finally {
					// Only the raw handle crosses into Java, so KeepAlive stops the managed
					// wrapper, and with it its Java reference, from being collected before the
					// call finishes.
					GC.KeepAlive (value);
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='getProprietaryProviderKeys' and count(parameter)=0]"
		public static unsafe global::System.Collections.Generic.IList<string> ProprietaryProviderKeys {
			[Register ("getProprietaryProviderKeys", "()Ljava/util/List;", "")]
			get {
				const string __id = "getProprietaryProviderKeys.()Ljava/util/List;";
				try {
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
					// JavaList<string> turns the returned java.util.List reference into an
					// IList<string>, taking the local reference.
					return global::Android.Runtime.JavaList<string>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='getVersion' and count(parameter)=0]"
		public static unsafe string Version {
			[Register ("getVersion", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getVersion.()Ljava/lang/String;";
				try {
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
					// Same string conversion as the AppKey getter: the Java string is copied out
					// and its local reference released.
					return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='addProvider' and count(parameter)=1 and parameter[1][@type='com.amazon.device.ads.AdProvider']]"
		[Register ("addProvider", "(Lcom/amazon/device/ads/AdProvider;)V", "")]
		public static unsafe void AddProvider (global::Com.Amazon.Device.Ads.IAdProvider provider)
		{
			const string __id = "addProvider.(Lcom/amazon/device/ads/AdProvider;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The cast requires the provider to derive from Java.Lang.Object; a managed type
				// that only implements the interface would throw InvalidCastException here.
				__args [0] = new JniArgumentValue ((provider == null) ? IntPtr.Zero : ((global::Java.Lang.Object) provider).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// Keeps the provider's managed peer reachable until the Java call has used its
				// handle.
				GC.KeepAlive (provider);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='addSlotGroup' and count(parameter)=1 and parameter[1][@type='com.amazon.device.ads.AdRegistration.SlotGroup']]"
		[Register ("addSlotGroup", "(Lcom/amazon/device/ads/AdRegistration$SlotGroup;)V", "")]
		public static unsafe void AddSlotGroup (global::Com.Amazon.Device.Ads.AdRegistration.SlotGroup sg)
		{
			const string __id = "addSlotGroup.(Lcom/amazon/device/ads/AdRegistration$SlotGroup;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The nested SlotGroup is passed by its handle, so it must already exist on the
				// Java side, as the SlotGroup(string) constructor ensures.
				__args [0] = new JniArgumentValue ((sg == null) ? IntPtr.Zero : ((global::Java.Lang.Object) sg).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (sg);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='enableLogging' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("enableLogging", "(Z)V", "")]
		public static unsafe void EnableLogging (bool enable)
		{
			const string __id = "enableLogging.(Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The bool is encoded as a JNI boolean, matching the "Z" in the signature.
				__args [0] = new JniArgumentValue (enable);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='enableLogging' and count(parameter)=2 and parameter[1][@type='boolean'] and parameter[2][@type='com.amazon.device.ads.DTBLogLevel']]"
		[Register ("enableLogging", "(ZLcom/amazon/device/ads/DTBLogLevel;)V", "")]
		public static unsafe void EnableLogging (bool enable, global::Com.Amazon.Device.Ads.DTBLogLevel logLevel)
		{
			// This overload uses its own key because JNI tells overloads apart only by signature;
			// "(ZL...DTBLogLevel;)V" takes a boolean and then a level object.
			const string __id = "enableLogging.(ZLcom/amazon/device/ads/DTBLogLevel;)V";
			try {
				// Two slots, filled in the order the signature declares: the boolean first, then
				// the level handle.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (enable);
				__args [1] = new JniArgumentValue ((logLevel == null) ? IntPtr.Zero : ((global::Java.Lang.Object) logLevel).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// Only the level needs keeping alive; the boolean is a value copied into the
				// argument slot.
				GC.KeepAlive (logLevel);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='enableTesting' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("enableTesting", "(Z)V", "")]
		public static unsafe void EnableTesting (bool isTesting)
		{
			const string __id = "enableTesting.(Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Forwards the flag unchanged to the Java static method.
				__args [0] = new JniArgumentValue (isTesting);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='getInstance' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='android.content.Context']]"
		[Register ("getInstance", "(Ljava/lang/String;Landroid/content/Context;)Lcom/amazon/device/ads/AdRegistration;", "")]
		public static unsafe global::Com.Amazon.Device.Ads.AdRegistration GetInstance (string appKey, global::Android.Content.Context context)
		{
			const string __id = "getInstance.(Ljava/lang/String;Landroid/content/Context;)Lcom/amazon/device/ads/AdRegistration;";
			// The app key becomes a Java string local reference that lives only until the finally
			// block.
			IntPtr native_appKey = JNIEnv.NewString (appKey);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_appKey);
				// A null context is passed as a zero handle; otherwise its raw handle goes second,
				// matching the Context position in the signature.
				__args [1] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// GetObject maps the returned reference to a managed AdRegistration, reusing a
				// peer already registered for that Java object where one exists.
				return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdRegistration> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Both clean-up steps run even if the Java call throws: the string reference is
				// deleted and the context is kept alive up to this point.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_appKey);
				GC.KeepAlive (context);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='getSlotGroup' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getSlotGroup", "(Ljava/lang/String;)Lcom/amazon/device/ads/AdRegistration$SlotGroup;", "")]
		public static unsafe global::Com.Amazon.Device.Ads.AdRegistration.SlotGroup GetSlotGroup (string name)
		{
			const string __id = "getSlotGroup.(Ljava/lang/String;)Lcom/amazon/device/ads/AdRegistration$SlotGroup;";
			// The lookup name is sent to Java as a temporary string reference.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// The returned group, or whatever Java returns for an unknown name, is mapped to a
				// managed SlotGroup peer.
				return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdRegistration.SlotGroup> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Frees the temporary name string after the lookup, on success or failure.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='resetNonIAB' and count(parameter)=0]"
		[Register ("resetNonIAB", "()V", "")]
		public static unsafe void ResetNonIAB ()
		{
			const string __id = "resetNonIAB.()V";
			try {
				// No arguments, so null stands in for the argument array.
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='setCMPFlavor' and count(parameter)=1 and parameter[1][@type='com.amazon.device.ads.AdRegistration.CMPFlavor']]"
		[Register ("setCMPFlavor", "(Lcom/amazon/device/ads/AdRegistration$CMPFlavor;)V", "")]
		public static unsafe void SetCMPFlavor (global::Com.Amazon.Device.Ads.AdRegistration.CMPFlavor cFlavor)
		{
			const string __id = "setCMPFlavor.(Lcom/amazon/device/ads/AdRegistration$CMPFlavor;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The enum constant is passed as its peer's handle, as with any other Java object;
				// a null flavor becomes a zero handle.
				__args [0] = new JniArgumentValue ((cFlavor == null) ? IntPtr.Zero : ((global::Java.Lang.Object) cFlavor).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (cFlavor);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='setConsentStatus' and count(parameter)=1 and parameter[1][@type='com.amazon.device.ads.AdRegistration.ConsentStatus']]"
		[Register ("setConsentStatus", "(Lcom/amazon/device/ads/AdRegistration$ConsentStatus;)V", "")]
		public static unsafe void SetConsentStatus (global::Com.Amazon.Device.Ads.AdRegistration.ConsentStatus consentStatus)
		{
			const string __id = "setConsentStatus.(Lcom/amazon/device/ads/AdRegistration$ConsentStatus;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Same handle passing as SetCMPFlavor, with a ConsentStatus constant.
				__args [0] = new JniArgumentValue ((consentStatus == null) ? IntPtr.Zero : ((global::Java.Lang.Object) consentStatus).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// Keeps the ConsentStatus peer alive until Java has read the handle.
				GC.KeepAlive (consentStatus);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='setContext' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("setContext", "(Landroid/content/Context;)V", "")]
		public static unsafe void SetContext (global::Android.Content.Context context)
		{
			const string __id = "setContext.(Landroid/content/Context;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The Android context is passed by handle; null becomes a zero handle.
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (context);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='setMRAIDSupportedVersions' and count(parameter)=1 and parameter[1][@type='java.lang.String[]']]"
		[Register ("setMRAIDSupportedVersions", "([Ljava/lang/String;)V", "")]
		public static unsafe void SetMRAIDSupportedVersions (string[] versions)
		{
			const string __id = "setMRAIDSupportedVersions.([Ljava/lang/String;)V";
			// NewArray builds a Java String[] local reference holding the managed strings; it is
			// made before the try so that a failure here skips the clean-up.
			IntPtr native_versions = JNIEnv.NewArray (versions);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_versions);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// The copy-back and release are skipped when the caller passed null, since no Java
				// array was built from it.
				if (versions != null) {
					// Writes the Java array's elements back into the managed array, so any element
					// the Java method replaced is visible to the caller afterwards; the local
					// reference is deleted only after this copy.
					JNIEnv.CopyArray (native_versions, versions);
					JNIEnv.DeleteLocalRef (native_versions);
				}
				// Keeps the managed array reachable until the copy-back has finished.
				GC.KeepAlive (versions);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='setServerlessMarkers' and count(parameter)=1 and parameter[1][@type='java.lang.String[]']]"
		[Register ("setServerlessMarkers", "([Ljava/lang/String;)V", "")]
		public static unsafe void SetServerlessMarkers (string[] markers)
		{
			const string __id = "setServerlessMarkers.([Ljava/lang/String;)V";
			// Same array round trip as SetMRAIDSupportedVersions: build a Java String[] from the
			// markers, call, copy back, release.
			IntPtr native_markers = JNIEnv.NewArray (markers);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_markers);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				if (markers != null) {
					// Elements changed by the Java side are copied into the caller's markers array
					// before the reference is dropped.
					JNIEnv.CopyArray (native_markers, markers);
					JNIEnv.DeleteLocalRef (native_markers);
				}
				GC.KeepAlive (markers);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='setVendorList' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;java.lang.Integer&gt;']]"
		[Register ("setVendorList", "(Ljava/util/List;)V", "")]
		public static unsafe void SetVendorList (global::System.Collections.Generic.IList<global::Java.Lang.Integer> vendorList)
		{
			const string __id = "setVendorList.(Ljava/util/List;)V";
			// ToLocalJniHandle turns the managed list of Java Integer objects into a
			// java.util.List local reference for the call.
			IntPtr native_vendorList = global::Android.Runtime.JavaList<global::Java.Lang.Integer>.ToLocalJniHandle (vendorList);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_vendorList);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// The list reference is deleted in finally, and the managed list is kept alive
				// until then.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_vendorList);
				GC.KeepAlive (vendorList);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration']/method[@name='useGeoLocation' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("useGeoLocation", "(Z)V", "")]
		public static unsafe void UseGeoLocation (bool isLocationEnabled)
		{
			const string __id = "useGeoLocation.(Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The flag is passed straight through as a JNI boolean.
				__args [0] = new JniArgumentValue (isLocationEnabled);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
			}
		}
		
		// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.CMPFlavor']"
		[global::Android.Runtime.Register ("com/amazon/device/ads/AdRegistration$CMPFlavor", DoNotGenerateAcw=true)]
		public sealed class CMPFlavor : global::Java.Lang.Enum {

			// Metadata.xml XPath field reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.CMPFlavor']/field[@name='CMP_NOT_DEFINED']"
			[Register ("CMP_NOT_DEFINED")]
		public static global::Com.Amazon.Device.Ads.AdRegistration.CMPFlavor CmpNotDefined {
				// Each read fetches the Java static field again through this nested class's own
				// _members and maps it to a managed peer; Java enum constants are single objects,
				// so repeated reads refer to the same Java constant.
				get {
					// Field keys are "NAME.type signature" with no parentheses, which separates
					// them from method keys.
					const string __id = "CMP_NOT_DEFINED.Lcom/amazon/device/ads/AdRegistration$CMPFlavor;";

					// GetObjectValue reads a static object field and returns a local reference to
					// the constant.
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdRegistration.CMPFlavor> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.CMPFlavor']/field[@name='GOOGLE_CMP']"
			[Register ("GOOGLE_CMP")]
		public static global::Com.Amazon.Device.Ads.AdRegistration.CMPFlavor GoogleCmp {
				// Same static-field read as CmpNotDefined, for another constant of the Java enum.
				get {
					const string __id = "GOOGLE_CMP.Lcom/amazon/device/ads/AdRegistration$CMPFlavor;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdRegistration.CMPFlavor> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.CMPFlavor']/field[@name='MOPUB_CMP']"
			[Register ("MOPUB_CMP")]
		public static global::Com.Amazon.Device.Ads.AdRegistration.CMPFlavor MopubCmp {
				// Reads a third constant; this type exposes these three constant properties.
				get {
					const string __id = "MOPUB_CMP.Lcom/amazon/device/ads/AdRegistration$CMPFlavor;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdRegistration.CMPFlavor> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// new hides the class_ref inherited from Java.Lang.Enum, so this returns the nested
			/// enum's own class handle.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// A separate member table for the nested Java class, named with "$" as in Java's
			/// binary name for nested classes.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/amazon/device/ads/AdRegistration$CMPFlavor", typeof (AdRegistration.CMPFlavor));

			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Internal, so only this assembly can wrap an existing Java constant; there is no
			/// public way to create new values.
			/// </summary>
			internal CMPFlavor (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.CMPFlavor']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/amazon/device/ads/AdRegistration$CMPFlavor;", "")]
			public static unsafe global::Com.Amazon.Device.Ads.AdRegistration.CMPFlavor ValueOf (string name)
			{
				// Java's valueOf returns the constant whose declared name matches exactly; for an
				// unknown name the Java method throws, and the error reaches the caller through
				// this call.
				const string __id = "valueOf.(Ljava/lang/String;)Lcom/amazon/device/ads/AdRegistration$CMPFlavor;";
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdRegistration.CMPFlavor> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// The temporary name string is deleted whether the lookup succeeds or throws.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.CMPFlavor']/method[@name='values' and count(parameter)=0]"
			[Register ("values", "()[Lcom/amazon/device/ads/AdRegistration$CMPFlavor;", "")]
			public static unsafe global::Com.Amazon.Device.Ads.AdRegistration.CMPFlavor[] Values ()
			{
				const string __id = "values.()[Lcom/amazon/device/ads/AdRegistration$CMPFlavor;";
				try {
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
					// GetArray converts the returned Java array into a managed array whose element
					// type is given by the third argument, taking the local reference; the cast
					// narrows the general Array result.
					return (global::Com.Amazon.Device.Ads.AdRegistration.CMPFlavor[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Amazon.Device.Ads.AdRegistration.CMPFlavor));
				} finally {
				}
			}
			
		}
		
		// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.ConsentStatus']"
		[global::Android.Runtime.Register ("com/amazon/device/ads/AdRegistration$ConsentStatus", DoNotGenerateAcw=true)]
		public sealed class ConsentStatus : global::Java.Lang.Enum {

			// Metadata.xml XPath field reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.ConsentStatus']/field[@name='CONSENT_NOT_DEFINED']"
			[Register ("CONSENT_NOT_DEFINED")]
		public static global::Com.Amazon.Device.Ads.AdRegistration.ConsentStatus ConsentNotDefined {
				// ConsentStatus mirrors CMPFlavor: each constant property reads its Java static
				// field on demand.
				get {
					const string __id = "CONSENT_NOT_DEFINED.Lcom/amazon/device/ads/AdRegistration$ConsentStatus;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					// Maps the field's local reference to a ConsentStatus peer and takes ownership
					// of it.
					return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdRegistration.ConsentStatus> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.ConsentStatus']/field[@name='EXPLICIT_NO']"
			[Register ("EXPLICIT_NO")]
		public static global::Com.Amazon.Device.Ads.AdRegistration.ConsentStatus ExplicitNo {
				get {
					const string __id = "EXPLICIT_NO.Lcom/amazon/device/ads/AdRegistration$ConsentStatus;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdRegistration.ConsentStatus> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.ConsentStatus']/field[@name='EXPLICIT_YES']"
			[Register ("EXPLICIT_YES")]
		public static global::Com.Amazon.Device.Ads.AdRegistration.ConsentStatus ExplicitYes {
				get {
					const string __id = "EXPLICIT_YES.Lcom/amazon/device/ads/AdRegistration$ConsentStatus;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdRegistration.ConsentStatus> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.ConsentStatus']/field[@name='UNKNOWN']"
			[Register ("UNKNOWN")]
		public static global::Com.Amazon.Device.Ads.AdRegistration.ConsentStatus Unknown {
				// A constant named UNKNOWN, read like the others; it is a different member from
				// the outer IsConsentStatusUnknown query.
				get {
					const string __id = "UNKNOWN.Lcom/amazon/device/ads/AdRegistration$ConsentStatus;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdRegistration.ConsentStatus> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Hides the Enum base's class_ref with this nested enum's own class handle.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Member table for the "$ConsentStatus" nested Java class, used by the constant
			/// properties and by ValueOf and Values.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/amazon/device/ads/AdRegistration$ConsentStatus", typeof (AdRegistration.ConsentStatus));

			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps existing constants only; managed code cannot create new ones.
			/// </summary>
			internal ConsentStatus (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.ConsentStatus']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/amazon/device/ads/AdRegistration$ConsentStatus;", "")]
			public static unsafe global::Com.Amazon.Device.Ads.AdRegistration.ConsentStatus ValueOf (string name)
			{
				const string __id = "valueOf.(Ljava/lang/String;)Lcom/amazon/device/ads/AdRegistration$ConsentStatus;";
				// The name is sent as a temporary Java string; Java rejects names that match no
				// declared constant.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdRegistration.ConsentStatus> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.ConsentStatus']/method[@name='values' and count(parameter)=0]"
			[Register ("values", "()[Lcom/amazon/device/ads/AdRegistration$ConsentStatus;", "")]
			public static unsafe global::Com.Amazon.Device.Ads.AdRegistration.ConsentStatus[] Values ()
			{
				const string __id = "values.()[Lcom/amazon/device/ads/AdRegistration$ConsentStatus;";
				try {
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
					// Returns the constants as a managed array in the order Java's values() gives
					// them.
					return (global::Com.Amazon.Device.Ads.AdRegistration.ConsentStatus[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Amazon.Device.Ads.AdRegistration.ConsentStatus));
				} finally {
				}
			}
			
		}
		
		// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.SlotGroup']"
		[global::Android.Runtime.Register ("com/amazon/device/ads/AdRegistration$SlotGroup", DoNotGenerateAcw=true)]
		public class SlotGroup : global::Java.Lang.Object {
			/// <summary>
			/// Class handle of the nested Java class, separate from the outer class's handle.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Instance calls and construction for SlotGroup go through this table rather than the
			/// outer class's.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/amazon/device/ads/AdRegistration$SlotGroup", typeof (AdRegistration.SlotGroup));

			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Runtime entry point for wrapping a SlotGroup that already exists in Java.
			/// </summary>
			protected SlotGroup (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Cached delegate that Java's native addSlot binding calls into; it stays null until
			/// first requested.
			/// </summary>
			static Delegate cb_addSlot_Lcom_amazon_device_ads_DTBAdSize_;
#pragma warning disable 0169
			/// <summary>
			/// Named as the third Register argument on AddSlot, so the runtime calls it when
			/// registering natives for a managed subclass; the delegate is created once and then
			/// reused.
			/// </summary>
			static Delegate GetAddSlot_Lcom_amazon_device_ads_DTBAdSize_Handler ()
			{
				if (cb_addSlot_Lcom_amazon_device_ads_DTBAdSize_ == null)
					cb_addSlot_Lcom_amazon_device_ads_DTBAdSize_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_AddSlot_Lcom_amazon_device_ads_DTBAdSize_);
				return cb_addSlot_Lcom_amazon_device_ads_DTBAdSize_;
			}

			/// <summary>
			/// Entry from Java into managed code: converts the raw this and argument handles to
			/// managed objects, then calls the virtual AddSlot so that a managed override runs.
			/// </summary>
			static void n_AddSlot_Lcom_amazon_device_ads_DTBAdSize_ (IntPtr jnienv, IntPtr native__this, IntPtr native_size)
			{
				// DoNotTransfer borrows the reference, because the calling Java frame still owns
				// it.
				global::Com.Amazon.Device.Ads.AdRegistration.SlotGroup __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdRegistration.SlotGroup> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Com.Amazon.Device.Ads.DTBAdSize? size = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdSize> (native_size, JniHandleOwnership.DoNotTransfer);
				__this.AddSlot (size);
			}
#pragma warning restore 0169

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.SlotGroup']/constructor[@name='AdRegistration.SlotGroup' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register (".ctor", "(Ljava/lang/String;)V", "")]
			public unsafe SlotGroup (string name) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// A non-zero handle means the runtime already made this peer for a Java object
				// created first, so a second Java object must not be made.
				if (Handle != IntPtr.Zero)
					return;

				// The name becomes a temporary Java string for the Java constructor's one String
				// parameter.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					// StartCreateInstance allocates the Java object for GetType(), so a managed
					// subclass gets its own Java class rather than the plain nested one.
					var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;)V", GetType (), __args);
					// The handle is set before FinishCreateInstance runs the Java constructor, so
					// callbacks the constructor makes into overridden methods can find this peer.
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;)V", this, __args);
				} finally {
					// The name string is freed once construction ends, even if it fails.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.SlotGroup']/method[@name='addSlot' and count(parameter)=1 and parameter[1][@type='com.amazon.device.ads.DTBAdSize']]"
			[Register ("addSlot", "(Lcom/amazon/device/ads/DTBAdSize;)V", "GetAddSlot_Lcom_amazon_device_ads_DTBAdSize_Handler")]
			public virtual unsafe void AddSlot (global::Com.Amazon.Device.Ads.DTBAdSize? size)
			{
				const string __id = "addSlot.(Lcom/amazon/device/ads/DTBAdSize;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((size == null) ? IntPtr.Zero : ((global::Java.Lang.Object) size).Handle);
					// For the plain bound type this is a virtual Java call; for a managed subclass
					// it calls this class's Java method non-virtually, so an override that calls
					// base.AddSlot reaches the Java code instead of looping back into itself.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps the size argument's peer alive until the Java call is done with its
					// handle.
					GC.KeepAlive (size);
				}
			}

			static Delegate cb_getSizeByBannerType_Lcom_amazon_device_ads_DTBBannerType_;
#pragma warning disable 0169
			static Delegate GetGetSizeByBannerType_Lcom_amazon_device_ads_DTBBannerType_Handler ()
			{
				// The delegate is built on first request and reused on every later registration.
				if (cb_getSizeByBannerType_Lcom_amazon_device_ads_DTBBannerType_ == null)
					cb_getSizeByBannerType_Lcom_amazon_device_ads_DTBBannerType_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetSizeByBannerType_Lcom_amazon_device_ads_DTBBannerType_);
				return cb_getSizeByBannerType_Lcom_amazon_device_ads_DTBBannerType_;
			}

			/// <summary>
			/// Java-to-managed callback for getSizeByBannerType: borrows both references, calls the
			/// virtual method, and returns its result as a handle.
			/// </summary>
			static IntPtr n_GetSizeByBannerType_Lcom_amazon_device_ads_DTBBannerType_ (IntPtr jnienv, IntPtr native__this, IntPtr native_type)
			{
				global::Com.Amazon.Device.Ads.AdRegistration.SlotGroup __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdRegistration.SlotGroup> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Com.Amazon.Device.Ads.DTBBannerType? type = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBBannerType> (native_type, JniHandleOwnership.DoNotTransfer);
				// ToLocalJniHandle makes a new local reference to the managed result, which Java
				// receives as the method's return value.
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.GetSizeByBannerType (type));
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.SlotGroup']/method[@name='getSizeByBannerType' and count(parameter)=1 and parameter[1][@type='com.amazon.device.ads.DTBBannerType']]"
			[Register ("getSizeByBannerType", "(Lcom/amazon/device/ads/DTBBannerType;)Lcom/amazon/device/ads/DTBAdSize;", "GetGetSizeByBannerType_Lcom_amazon_device_ads_DTBBannerType_Handler")]
			public virtual unsafe global::Com.Amazon.Device.Ads.DTBAdSize GetSizeByBannerType (global::Com.Amazon.Device.Ads.DTBBannerType? type)
			{
				const string __id = "getSizeByBannerType.(Lcom/amazon/device/ads/DTBBannerType;)Lcom/amazon/device/ads/DTBAdSize;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((type == null) ? IntPtr.Zero : ((global::Java.Lang.Object) type).Handle);
					// Virtual or non-virtual dispatch is chosen as in AddSlot; the result is a
					// local reference to a DTBAdSize.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					// Wraps the returned size as a managed peer, taking the local reference.
					return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdSize> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					GC.KeepAlive (type);
				}
			}

			static Delegate cb_getSizeBySlotType_Lcom_amazon_device_ads_DTBSlotType_;
#pragma warning disable 0169
			static Delegate GetGetSizeBySlotType_Lcom_amazon_device_ads_DTBSlotType_Handler ()
			{
				// Lazy creation of the slot-type callback delegate, cached in the field above.
				if (cb_getSizeBySlotType_Lcom_amazon_device_ads_DTBSlotType_ == null)
					cb_getSizeBySlotType_Lcom_amazon_device_ads_DTBSlotType_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetSizeBySlotType_Lcom_amazon_device_ads_DTBSlotType_);
				return cb_getSizeBySlotType_Lcom_amazon_device_ads_DTBSlotType_;
			}

			/// <summary>
			/// Same callback pattern as the banner-type lookup, taking a DTBSlotType argument
			/// instead.
			/// </summary>
			static IntPtr n_GetSizeBySlotType_Lcom_amazon_device_ads_DTBSlotType_ (IntPtr jnienv, IntPtr native__this, IntPtr native_type)
			{
				global::Com.Amazon.Device.Ads.AdRegistration.SlotGroup __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdRegistration.SlotGroup> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Com.Amazon.Device.Ads.DTBSlotType? type = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBSlotType> (native_type, JniHandleOwnership.DoNotTransfer);
				// The override's result is handed back to Java as a fresh local reference.
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.GetSizeBySlotType (type));
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.SlotGroup']/method[@name='getSizeBySlotType' and count(parameter)=1 and parameter[1][@type='com.amazon.device.ads.DTBSlotType']]"
			[Register ("getSizeBySlotType", "(Lcom/amazon/device/ads/DTBSlotType;)Lcom/amazon/device/ads/DTBAdSize;", "GetGetSizeBySlotType_Lcom_amazon_device_ads_DTBSlotType_Handler")]
			public virtual unsafe global::Com.Amazon.Device.Ads.DTBAdSize GetSizeBySlotType (global::Com.Amazon.Device.Ads.DTBSlotType? type)
			{
				const string __id = "getSizeBySlotType.(Lcom/amazon/device/ads/DTBSlotType;)Lcom/amazon/device/ads/DTBAdSize;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((type == null) ? IntPtr.Zero : ((global::Java.Lang.Object) type).Handle);
					// Asks Java for the size that matches the slot type; the result comes back as
					// a local reference.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdSize> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Only the type argument needs keeping alive; this is held by the method call
					// itself.
					GC.KeepAlive (type);
				}
			}

			static Delegate cb_getSizeByWidthAndHeight_II;
#pragma warning disable 0169
			static Delegate GetGetSizeByWidthAndHeight_IIHandler ()
			{
				// Creates the width-and-height callback delegate once and caches it.
				if (cb_getSizeByWidthAndHeight_II == null)
					cb_getSizeByWidthAndHeight_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_L) n_GetSizeByWidthAndHeight_II);
				return cb_getSizeByWidthAndHeight_II;
			}

			/// <summary>
			/// Width and height arrive from Java as plain ints, so only the this handle needs
			/// converting.
			/// </summary>
			static IntPtr n_GetSizeByWidthAndHeight_II (IntPtr jnienv, IntPtr native__this, int width, int height)
			{
				global::Com.Amazon.Device.Ads.AdRegistration.SlotGroup __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdRegistration.SlotGroup> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Converts the override's result straight into the returned local reference.
				return JNIEnv.ToLocalJniHandle (__this.GetSizeByWidthAndHeight (width, height));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.SlotGroup']/method[@name='getSizeByWidthAndHeight' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
			[Register ("getSizeByWidthAndHeight", "(II)Lcom/amazon/device/ads/DTBAdSize;", "GetGetSizeByWidthAndHeight_IIHandler")]
			public virtual unsafe global::Com.Amazon.Device.Ads.DTBAdSize GetSizeByWidthAndHeight (int width, int height)
			{
				const string __id = "getSizeByWidthAndHeight.(II)Lcom/amazon/device/ads/DTBAdSize;";
				try {
					// Two int slots, width then height, matching the "(II)" in the signature.
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					__args [0] = new JniArgumentValue (width);
					__args [1] = new JniArgumentValue (height);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					// The returned size reference is wrapped and its local reference taken over.
					return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdSize> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			static Delegate cb_getSizeByWidthHeightType_IILcom_amazon_device_ads_AdType_;
#pragma warning disable 0169
			static Delegate GetGetSizeByWidthHeightType_IILcom_amazon_device_ads_AdType_Handler ()
			{
				// Builds and caches the callback delegate for the three-argument lookup.
				if (cb_getSizeByWidthHeightType_IILcom_amazon_device_ads_AdType_ == null)
					cb_getSizeByWidthHeightType_IILcom_amazon_device_ads_AdType_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIIL_L) n_GetSizeByWidthHeightType_IILcom_amazon_device_ads_AdType_);
				return cb_getSizeByWidthHeightType_IILcom_amazon_device_ads_AdType_;
			}

			/// <summary>
			/// Java callback with two ints and an AdType reference: only the reference arguments go
			/// through GetObject.
			/// </summary>
			static IntPtr n_GetSizeByWidthHeightType_IILcom_amazon_device_ads_AdType_ (IntPtr jnienv, IntPtr native__this, int width, int height, IntPtr native_type)
			{
				global::Com.Amazon.Device.Ads.AdRegistration.SlotGroup __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdRegistration.SlotGroup> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Com.Amazon.Device.Ads.AdType? type = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdType> (native_type, JniHandleOwnership.DoNotTransfer);
				// Calls the virtual lookup, so a subclass override decides the size, and returns
				// it as a new local reference.
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.GetSizeByWidthHeightType (width, height, type));
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdRegistration.SlotGroup']/method[@name='getSizeByWidthHeightType' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='com.amazon.device.ads.AdType']]"
			[Register ("getSizeByWidthHeightType", "(IILcom/amazon/device/ads/AdType;)Lcom/amazon/device/ads/DTBAdSize;", "GetGetSizeByWidthHeightType_IILcom_amazon_device_ads_AdType_Handler")]
			public virtual unsafe global::Com.Amazon.Device.Ads.DTBAdSize GetSizeByWidthHeightType (int width, int height, global::Com.Amazon.Device.Ads.AdType? type)
			{
				const string __id = "getSizeByWidthHeightType.(IILcom/amazon/device/ads/AdType;)Lcom/amazon/device/ads/DTBAdSize;";
				try {
					// Three slots, in signature order: width, height, then the ad type handle.
					JniArgumentValue* __args = stackalloc JniArgumentValue [3];
					__args [0] = new JniArgumentValue (width);
					__args [1] = new JniArgumentValue (height);
					// A null type is sent as a zero handle, which Java receives as null.
					__args [2] = new JniArgumentValue ((type == null) ? IntPtr.Zero : ((global::Java.Lang.Object) type).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdSize> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps the type's managed peer alive until the Java lookup returns.
					GC.KeepAlive (type);
				}
			}

		}
		
	}
}

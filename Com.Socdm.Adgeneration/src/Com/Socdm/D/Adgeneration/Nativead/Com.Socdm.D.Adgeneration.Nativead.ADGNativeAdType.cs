/*
 * Exposes a Java enum of native ad types to managed code. Each named value is read from the Java
 * class's static field on every access and then wrapped. ValueOf maps a name to a value through
 * Java, and Values returns all constants as a managed array. The constructor is internal, so
 * instances come only from these lookups.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Socdm.D.Adgeneration.Nativead {

	/// <java-name>com/socdm/d/adgeneration/nativead/ADGNativeAdType</java-name>
	[global::Android.Runtime.Register ("com/socdm/d/adgeneration/nativead/ADGNativeAdType", DoNotGenerateAcw=true)]
	public sealed class ADGNativeAdType : global::Java.Lang.Enum {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/socdm/d/adgeneration/nativead/ADGNativeAdType", typeof (ADGNativeAdType));

		[Register ("AmebaJointAlliance")]
		public static Com.Socdm.D.Adgeneration.Nativead.ADGNativeAdType AmebaJointAlliance {
			get {
				// Each access fetches the static field anew, and the wrapper takes ownership of
				// the local reference and releases it.
				return GetObject<Com.Socdm.D.Adgeneration.Nativead.ADGNativeAdType>(_members.StaticFields.GetObjectValue ("AmebaJointAlliance.Lcom/socdm/d/adgeneration/nativead/ADGNativeAdType;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("Default")]
		public static Com.Socdm.D.Adgeneration.Nativead.ADGNativeAdType Default {
			get {
				return GetObject<Com.Socdm.D.Adgeneration.Nativead.ADGNativeAdType>(_members.StaticFields.GetObjectValue ("Default.Lcom/socdm/d/adgeneration/nativead/ADGNativeAdType;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("GunosyAds")]
		public static Com.Socdm.D.Adgeneration.Nativead.ADGNativeAdType GunosyAds {
			get {
				return GetObject<Com.Socdm.D.Adgeneration.Nativead.ADGNativeAdType>(_members.StaticFields.GetObjectValue ("GunosyAds.Lcom/socdm/d/adgeneration/nativead/ADGNativeAdType;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("Undefined")]
		public static Com.Socdm.D.Adgeneration.Nativead.ADGNativeAdType Undefined {
			get {
				return GetObject<Com.Socdm.D.Adgeneration.Nativead.ADGNativeAdType>(_members.StaticFields.GetObjectValue ("Undefined.Lcom/socdm/d/adgeneration/nativead/ADGNativeAdType;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		internal static nint class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Tells the runtime which Java class and managed type this wrapper stands for when it
		/// chooses how to dispatch calls.
		/// </summary>
		protected override nint ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Internal so that managed code cannot create values; wrappers are made only around
		/// existing Java enum constants.
		/// </summary>
		internal ADGNativeAdType (nint javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <java-name>valueOf</java-name>
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/socdm/d/adgeneration/nativead/ADGNativeAdType;", "")]
		public static unsafe Com.Socdm.D.Adgeneration.Nativead.ADGNativeAdType ValueOf (string p0)
		{
			const string __id = "valueOf.(Ljava/lang/String;)Lcom/socdm/d/adgeneration/nativead/ADGNativeAdType;";
			// The name is copied into a Java string whose local reference is freed in the finally
			// block, whether or not the call throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				// A name that matches no constant makes the Java valueOf throw, and this surfaces
				// as a Java exception in managed code.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return GetObject<Com.Socdm.D.Adgeneration.Nativead.ADGNativeAdType> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <java-name>values</java-name>
		[Register ("values", "()[Lcom/socdm/d/adgeneration/nativead/ADGNativeAdType;", "")]
		public static unsafe Com.Socdm.D.Adgeneration.Nativead.ADGNativeAdType[] Values ()
		{
			const string __id = "values.()[Lcom/socdm/d/adgeneration/nativead/ADGNativeAdType;";
			var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
			// Converts the returned Java array into a managed array of wrappers and releases the
			// array's local reference.
			return (Com.Socdm.D.Adgeneration.Nativead.ADGNativeAdType[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (Com.Socdm.D.Adgeneration.Nativead.ADGNativeAdType));
		}
	}
}

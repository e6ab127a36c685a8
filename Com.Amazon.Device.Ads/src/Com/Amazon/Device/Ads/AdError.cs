/*
 * Gives .NET code read access to a Java AdError object. Every member goes through the shared
 * _members table, which finds Java methods and static fields by name and JNI signature. Code calls
 * getCode and wraps the result in the nested ErrorCode class. ErrorCode is itself a Java enum, and
 * its constants InternalError and NoFill are read from static fields. Message calls getMessage and
 * copies the result into a .NET string. The only constructor is internal and wraps a Java handle
 * that already exists.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Amazon.Device.Ads {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdError']"
	[global::Android.Runtime.Register ("com/amazon/device/ads/AdError", DoNotGenerateAcw=true)]
	public sealed class AdError : global::Java.Lang.Object {
		/// <summary>
		/// Static, so all instances share it. It binds the JNI class name to this managed type, so
		/// every call in this class resolves against the right Java class.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/amazon/device/ads/AdError", typeof (AdError));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType give the binding runtime the Java class handle and the
		/// managed type behind _members.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// The runtime calls this to wrap a Java reference it already holds. The transfer value
		/// says whether the wrapper takes over that reference.
		/// </summary>
		internal AdError (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdError']/method[@name='getCode' and count(parameter)=0]"
		public unsafe global::Com.Amazon.Device.Ads.AdError.ErrorCode Code {
			[Register ("getCode", "()Lcom/amazon/device/ads/AdError$ErrorCode;", "")]
			get {
				const string __id = "getCode.()Lcom/amazon/device/ads/AdError$ErrorCode;";
				// The call is nonvirtual because AdError is sealed, so the Java method is called
				// directly. It takes no arguments, hence null.
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				// The call returns a local JNI reference. TransferLocalRef lets GetObject find or
				// create the ErrorCode wrapper and then release that local reference.
				return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdError.ErrorCode> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdError']/method[@name='getMessage' and count(parameter)=0]"
		public unsafe string Message {
			[Register ("getMessage", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getMessage.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				// GetString copies the Java string into a .NET string and releases the local
				// reference.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdError.ErrorCode']"
		[global::Android.Runtime.Register ("com/amazon/device/ads/AdError$ErrorCode", DoNotGenerateAcw=true)]
		public sealed class ErrorCode : global::Java.Lang.Enum {
			/// <summary>
			/// The nested enum has its own table, keyed by its JNI name with the $ separator Java
			/// uses for nested classes.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/amazon/device/ads/AdError$ErrorCode", typeof (ErrorCode));

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			internal ErrorCode (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			[global::Android.Runtime.Register ("INTERNAL_ERROR")]
			public static global::Com.Amazon.Device.Ads.AdError.ErrorCode InternalError {
				get {
					const string __id = "INTERNAL_ERROR.Lcom/amazon/device/ads/AdError$ErrorCode;";
					// The Java static field is read again on every get, and GetObject returns a
					// wrapper for the enum constant. The ! asserts that the field is never null.
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdError.ErrorCode> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

			[global::Android.Runtime.Register ("NO_FILL")]
			public static global::Com.Amazon.Device.Ads.AdError.ErrorCode NoFill {
				get {
					const string __id = "NO_FILL.Lcom/amazon/device/ads/AdError$ErrorCode;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdError.ErrorCode> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}
		}
	}
}

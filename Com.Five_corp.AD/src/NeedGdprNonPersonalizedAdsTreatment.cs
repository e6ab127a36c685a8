/*
 * Wraps a Java enum class, exposing its FALSE, TRUE and UNSPECIFIED constants as static
 * properties. It also exposes valueOf, values, a static array field and an int value field. Static
 * lookups cache their JNI field IDs on first use but fetch a fresh reference on every read.
 * Instance field access and method calls go through the shared _members table, keyed by name and
 * JNI signature. The public constructor builds a new Java object from three ints unless a handle
 * is already present.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Five_corp.AD
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.five_corp.ad']/class[@name='NeedGdprNonPersonalizedAdsTreatment']"
	[global::Android.Runtime.Register ("com/five_corp/ad/NeedGdprNonPersonalizedAdsTreatment", DoNotGenerateAcw=true)]
	public sealed class NeedGdprNonPersonalizedAdsTreatment : global::Java.Lang.Enum {
		/// <summary>
		/// Starts at zero and holds the JNI field ID once False is first read; later reads skip the
		/// lookup.
		/// </summary>
		static IntPtr FALSE_jfieldId;

		[Register ("FALSE")]
		public static global::Com.Five_corp.AD.NeedGdprNonPersonalizedAdsTreatment False {
			get {
				if (FALSE_jfieldId == IntPtr.Zero)
					FALSE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "FALSE", "Lcom/five_corp/ad/NeedGdprNonPersonalizedAdsTreatment;");
				// Returns a new local reference to the constant, and the wrapper created below
				// takes ownership of it through TransferLocalRef.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, FALSE_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.NeedGdprNonPersonalizedAdsTreatment> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Same lazy caching as FALSE_jfieldId, for the TRUE constant.
		/// </summary>
		static IntPtr TRUE_jfieldId;

		[Register ("TRUE")]
		public static global::Com.Five_corp.AD.NeedGdprNonPersonalizedAdsTreatment True {
			get {
				if (TRUE_jfieldId == IntPtr.Zero)
					TRUE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRUE", "Lcom/five_corp/ad/NeedGdprNonPersonalizedAdsTreatment;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TRUE_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.NeedGdprNonPersonalizedAdsTreatment> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Same lazy caching, for the UNSPECIFIED constant.
		/// </summary>
		static IntPtr UNSPECIFIED_jfieldId;

		[Register ("UNSPECIFIED")]
		public static global::Com.Five_corp.AD.NeedGdprNonPersonalizedAdsTreatment Unspecified {
			get {
				if (UNSPECIFIED_jfieldId == IntPtr.Zero)
					UNSPECIFIED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "UNSPECIFIED", "Lcom/five_corp/ad/NeedGdprNonPersonalizedAdsTreatment;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, UNSPECIFIED_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.NeedGdprNonPersonalizedAdsTreatment> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Class handle for the static field lookups. It comes from _members, so no separate global
		/// reference is held here.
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
		/// Reports this binding's Java class, taken from _members, as the threshold class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Cached ID for the static field named a; zero until the A getter first runs.
		/// </summary>
		static IntPtr a_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='NeedGdprNonPersonalizedAdsTreatment']/field[@name='a']"
		[Register ("a")]
		public static global::System.Collections.Generic.IList<global::Com.Five_corp.AD.NeedGdprNonPersonalizedAdsTreatment> A {
			get {
				if (a_jfieldId == IntPtr.Zero)
					a_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "a", "[Lcom/five_corp/ad/NeedGdprNonPersonalizedAdsTreatment;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, a_jfieldId);
				// FromJniHandle wraps the array as an IList of this type and takes over the local
				// reference.
				return global::Android.Runtime.JavaArray<global::Com.Five_corp.AD.NeedGdprNonPersonalizedAdsTreatment>.FromJniHandle (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='NeedGdprNonPersonalizedAdsTreatment']/field[@name='value']"
		[Register ("value")]
		public int Value {
			get {
				const string __id = "value.I";
				int __ret = _members.InstanceFields.GetInt32Value (__id, this);
				return __ret;
			}
			set {
				const string __id = "value.I";
				try {
					// Writes directly into the Java object's field; the managed side keeps no copy
					// of the value.
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		/// <summary>
		/// Wrapper constructor for a Java object that already exists; the ownership choice is
		/// passed on to the base.
		/// </summary>
		internal NeedGdprNonPersonalizedAdsTreatment (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Maps this managed type to its Java class; all the lookups above go through this shared
		/// table.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/five_corp/ad/NeedGdprNonPersonalizedAdsTreatment", typeof (NeedGdprNonPersonalizedAdsTreatment));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.five_corp.ad']/class[@name='NeedGdprNonPersonalizedAdsTreatment']/constructor[@name='NeedGdprNonPersonalizedAdsTreatment' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register (".ctor", "(III)V", "")]
		public unsafe NeedGdprNonPersonalizedAdsTreatment (int p0, int p1, int p2) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already non-zero means a Java object is bound, so construction
			// stops and creates no duplicate.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				// The Java object is allocated first and bound with SetHandle;
				// FinishCreateInstance then runs the three-int constructor on it.
				var __r = _members.InstanceMethods.StartCreateInstance ("(III)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(III)V", this, __args);
			} finally {
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/class[@name='NeedGdprNonPersonalizedAdsTreatment']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/five_corp/ad/NeedGdprNonPersonalizedAdsTreatment;", "")]
		public static unsafe global::Com.Five_corp.AD.NeedGdprNonPersonalizedAdsTreatment ValueOf (string p0)
		{
			// The name is copied into a Java string local reference, and finally frees it even
			// when the call throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				// The key is the method name and its full JNI signature, which _members uses to
				// find the static method.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/five_corp/ad/NeedGdprNonPersonalizedAdsTreatment;", __args);
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.NeedGdprNonPersonalizedAdsTreatment> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/class[@name='NeedGdprNonPersonalizedAdsTreatment']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/five_corp/ad/NeedGdprNonPersonalizedAdsTreatment;", "")]
		public static unsafe global::Com.Five_corp.AD.NeedGdprNonPersonalizedAdsTreatment[] Values ()
		{
			const string __id = "values.()[Lcom/five_corp/ad/NeedGdprNonPersonalizedAdsTreatment;";
			try {
				// No arguments are needed, so null is passed; JNIEnv.GetArray copies the Java
				// array into a managed array and takes over the returned reference.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				return (global::Com.Five_corp.AD.NeedGdprNonPersonalizedAdsTreatment[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Five_corp.AD.NeedGdprNonPersonalizedAdsTreatment));
			} finally {
			}
		}

	}
}

/*
 * Managed peer of a Java enum class with TRUE, FALSE and UNSPECIFIED constants. Every static
 * member resolves its Java field or method lazily through class_ref or the shared _members, reads
 * it through JNI and wraps the returned local reference as a managed peer. Reads and writes of the
 * int value field on an instance also go through _members. The three-int constructor creates a
 * Java instance only when the wrapper has no handle yet.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.Five_corp.AD
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.five_corp.ad']/class[@name='NeedChildDirectedTreatment']"
	[global::Android.Runtime.Register ("com/five_corp/ad/NeedChildDirectedTreatment", DoNotGenerateAcw=true)]
	public sealed class NeedChildDirectedTreatment : global::Java.Lang.Enum {

		/// <summary>
		/// Cached JNI field ID; zero means it has not been looked up yet, and the first read of
		/// False fills it in.
		/// </summary>
		static IntPtr FALSE_jfieldId;

		[Register ("FALSE")]
		public static global::Com.Five_corp.AD.NeedChildDirectedTreatment False {
			get {
				if (FALSE_jfieldId == IntPtr.Zero)
					FALSE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "FALSE", "Lcom/five_corp/ad/NeedChildDirectedTreatment;");
				// Every access reads the static field again and returns a wrapper for it;
				// TransferLocalRef hands the fresh local reference to that wrapper.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, FALSE_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.NeedChildDirectedTreatment> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr TRUE_jfieldId;

		[Register ("TRUE")]
		public static global::Com.Five_corp.AD.NeedChildDirectedTreatment True {
			get {
				if (TRUE_jfieldId == IntPtr.Zero)
					TRUE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRUE", "Lcom/five_corp/ad/NeedChildDirectedTreatment;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TRUE_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.NeedChildDirectedTreatment> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr UNSPECIFIED_jfieldId;

		[Register ("UNSPECIFIED")]
		public static global::Com.Five_corp.AD.NeedChildDirectedTreatment Unspecified {
			get {
				if (UNSPECIFIED_jfieldId == IntPtr.Zero)
					UNSPECIFIED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "UNSPECIFIED", "Lcom/five_corp/ad/NeedChildDirectedTreatment;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, UNSPECIFIED_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.NeedChildDirectedTreatment> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Used by every static accessor in this class, and resolved through _members, which is
		/// declared further down.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Cached ID for the static field named a, resolved the same way as the constant IDs above.
		/// </summary>
		static IntPtr a_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='NeedChildDirectedTreatment']/field[@name='a']"
		[Register ("a")]
		public static global::System.Collections.Generic.IList<global::Com.Five_corp.AD.NeedChildDirectedTreatment> A {
			get {
				if (a_jfieldId == IntPtr.Zero)
					a_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "a", "[Lcom/five_corp/ad/NeedChildDirectedTreatment;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, a_jfieldId);
				// JavaArray.FromJniHandle wraps the array as an IList and takes over the local
				// reference.
				return global::Android.Runtime.JavaArray<global::Com.Five_corp.AD.NeedChildDirectedTreatment>.FromJniHandle (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='NeedChildDirectedTreatment']/field[@name='value']"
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
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		/// <summary>
		/// Used to wrap a Java object that already exists; transfer tells the base whether it takes
		/// ownership of the reference.
		/// </summary>
		internal NeedChildDirectedTreatment (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Binds the Java class name to this managed type; every field and method lookup in this
		/// class goes through it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/five_corp/ad/NeedChildDirectedTreatment", typeof (NeedChildDirectedTreatment));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.five_corp.ad']/class[@name='NeedChildDirectedTreatment']/constructor[@name='NeedChildDirectedTreatment' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register (".ctor", "(III)V", "")]
		public unsafe NeedChildDirectedTreatment (int p0, int p1, int p2) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a handle is already set, the wrapper is bound to a Java object, so no second
			// instance is created.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				// StartCreateInstance allocates the Java object, SetHandle binds it to this
				// wrapper, and FinishCreateInstance then runs the "(III)V" constructor with the
				// same three ints.
				var __r = _members.InstanceMethods.StartCreateInstance ("(III)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(III)V", this, __args);
			} finally {
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/class[@name='NeedChildDirectedTreatment']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/five_corp/ad/NeedChildDirectedTreatment;", "")]
		public static unsafe global::Com.Five_corp.AD.NeedChildDirectedTreatment ValueOf (string p0)
		{
			// The argument becomes a Java string local reference, which is freed in finally
			// whether valueOf returns or throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/five_corp/ad/NeedChildDirectedTreatment;", __args);
				// The result is wrapped as the matching peer; under Java enum rules, a name that
				// matches no constant makes the Java call throw.
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.NeedChildDirectedTreatment> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/class[@name='NeedChildDirectedTreatment']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/five_corp/ad/NeedChildDirectedTreatment;", "")]
		public static unsafe global::Com.Five_corp.AD.NeedChildDirectedTreatment[] Values ()
		{
			const string __id = "values.()[Lcom/five_corp/ad/NeedChildDirectedTreatment;";
			try {
				// values() takes no arguments, so null is passed; the returned Java array is
				// copied into a managed array of this type.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				return (global::Com.Five_corp.AD.NeedChildDirectedTreatment[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Five_corp.AD.NeedChildDirectedTreatment));
			} finally {
			}
		}

	}
}

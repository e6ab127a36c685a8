/*
 * Wraps a Java enum of age ratings so C# code can read its constants and call its static helpers.
 * Each constant getter reads a static Java field through the shared _members table and wraps the
 * returned reference, taking ownership of it. ValueOf and Values call the Java enum's standard
 * static methods. Value reads or writes an int field on the Java object each time it is used. New
 * instances are either bound to an existing Java handle or created through a three-int constructor
 * in two steps.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.Five_corp.AD {

	[global::Android.Runtime.Register ("com/five_corp/ad/FiveAdAgeRating", DoNotGenerateAcw=true)]
	public sealed class FiveAdAgeRating : global::Java.Lang.Enum {

			/// <summary>
			/// Every lookup below resolves through this table, which is bound to the Java class by
			/// its JNI name. A mismatch would make every field and method lookup fail.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/five_corp/ad/FiveAdAgeRating", typeof (FiveAdAgeRating));

		[Register ("AGE_13_AND_OVER")]
		public static global::Com.Five_corp.AD.FiveAdAgeRating Age13AndOver {
			get  { 
				// The field id is the constant's name plus its JNI type. GetObject wraps the local
				// reference and takes it over, so the caller has nothing to release.
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdAgeRating> (_members.StaticFields.GetObjectValue ("AGE_13_AND_OVER.Lcom/five_corp/ad/FiveAdAgeRating;").Handle, JniHandleOwnership.TransferLocalRef); 
			}
		}

		[Register ("AGE_15_AND_OVER")]
		public static global::Com.Five_corp.AD.FiveAdAgeRating Age15AndOver {
			get  { 
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdAgeRating> (_members.StaticFields.GetObjectValue ("AGE_15_AND_OVER.Lcom/five_corp/ad/FiveAdAgeRating;").Handle, JniHandleOwnership.TransferLocalRef); 
			}
		}

		[Register ("AGE_18_AND_OVER")]
		public static global::Com.Five_corp.AD.FiveAdAgeRating Age18AndOver {
			get  { 
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdAgeRating> (_members.StaticFields.GetObjectValue ("AGE_18_AND_OVER.Lcom/five_corp/ad/FiveAdAgeRating;").Handle, JniHandleOwnership.TransferLocalRef); 
			}
		}

		[Register ("ALL_AGE")]
		public static global::Com.Five_corp.AD.FiveAdAgeRating AllAge {
			get  { 
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdAgeRating> (_members.StaticFields.GetObjectValue ("ALL_AGE.Lcom/five_corp/ad/FiveAdAgeRating;").Handle, JniHandleOwnership.TransferLocalRef); 
			}
		}

		[Register ("UNSPECIFIED")]
		public static global::Com.Five_corp.AD.FiveAdAgeRating Unspecified {
			get  { 
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdAgeRating> (_members.StaticFields.GetObjectValue ("UNSPECIFIED.Lcom/five_corp/ad/FiveAdAgeRating;").Handle, JniHandleOwnership.TransferLocalRef); 
			}
		}

		[Register ("a")]
		public static global::System.Collections.Generic.IList<global::Com.Five_corp.AD.FiveAdAgeRating> A {
			// Reads the static field a, which is typed as an array of this enum, and wraps the
			// array handle as an IList.
			get { return JavaArray<global::Com.Five_corp.AD.FiveAdAgeRating>.FromJniHandle (_members.StaticFields.GetObjectValue ("a.[Lcom/five_corp/ad/FiveAdAgeRating;").Handle, JniHandleOwnership.TransferLocalRef); }
		}

		[Register ("value")]
		public int Value {
			get {
				const string __id = "value.I";
				// The int field "value.I" is read from the Java object on every access. The setter
				// writes it back straight away, and the managed side keeps no copy.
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
		/// Binds this wrapper to a Java object that already exists. The transfer argument decides
		/// whether the wrapper takes over the reference.
		/// </summary>
		internal FiveAdAgeRating (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register (".ctor", "(III)V", "")]
		public unsafe FiveAdAgeRating (int p0, int p1, int p2)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a Java object is already bound to this wrapper, the constructor returns early so
			// that a second object is not created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				// Two-step creation. The Java object is made for the actual runtime type and bound
				// through SetHandle before FinishCreateInstance runs the (III)V constructor with
				// the same arguments.
				var __r = _members.InstanceMethods.StartCreateInstance ("(III)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(III)V", this, __args);
			} finally {
			}
		}

		[Register ("valueOf", "(Ljava/lang/String;)Lcom/five_corp/ad/FiveAdAgeRating;", "")]
		public static unsafe global::Com.Five_corp.AD.FiveAdAgeRating ValueOf (string p0)
		{
			// The managed string is copied into a new Java string. The finally block deletes that
			// local reference once valueOf returns or throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/five_corp/ad/FiveAdAgeRating;", __args);
				return global::Java.Lang.Object.GetObject<Com.Five_corp.AD.FiveAdAgeRating> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		[Register ("values", "()[Lcom/five_corp/ad/FiveAdAgeRating;", "")]
		public static unsafe global::Com.Five_corp.AD.FiveAdAgeRating[] Values ()
		{
			try {
				var __rm = _members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/five_corp/ad/FiveAdAgeRating;", null);
				// values() returns a Java array. GetArray converts it to a managed array of
				// wrappers and releases the local reference.
				return (global::Com.Five_corp.AD.FiveAdAgeRating[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (Com.Five_corp.AD.FiveAdAgeRating));
			} finally {
			}
		}

	}
}

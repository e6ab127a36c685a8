/*
 * Exposes a Java enum to C# as a managed wrapper. Every member reads a Java field or calls a Java
 * method through the shared _members table, which is bound to the Java class by its JNI name.
 * Static getters turn the enum constants and the results of values, valueOf and get into managed
 * objects. Each returned local reference is handed to the wrapper (TransferLocalRef), so callers
 * never free it. Instances come either from an existing Java handle through the internal
 * constructor, or from the three-int constructor, which creates the Java object in two steps.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.Five_corp.AD {

	[global::Android.Runtime.Register ("com/five_corp/ad/CreativeType", DoNotGenerateAcw=true)]
	public sealed class CreativeType : global::Java.Lang.Enum {

			/// <summary>
			/// All field lookups, method calls and the class handle below resolve through this one
			/// table, so its JNI class name must match the Java class exactly or every lookup
			/// fails.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/five_corp/ad/CreativeType", typeof (CreativeType));

		[Register ("IMAGE")]
		public static global::Com.Five_corp.AD.CreativeType Image {
			get  { 
				// A field id is the Java field name, a dot, then its JNI type signature. GetObject
				// wraps the returned local reference and takes ownership of it, so no
				// DeleteLocalRef is needed here.
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.CreativeType> (_members.StaticFields.GetObjectValue ("IMAGE.Lcom/five_corp/ad/CreativeType;").Handle, JniHandleOwnership.TransferLocalRef); 
			}
		}

		[Register ("MOVIE")]
		public static global::Com.Five_corp.AD.CreativeType Movie {
			get  { 
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.CreativeType> (_members.StaticFields.GetObjectValue ("MOVIE.Lcom/five_corp/ad/CreativeType;").Handle, JniHandleOwnership.TransferLocalRef); 
			}
		}

		[Register ("NOT_LOADED")]
		public static global::Com.Five_corp.AD.CreativeType NotLoaded {
			get  { 
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.CreativeType> (_members.StaticFields.GetObjectValue ("NOT_LOADED.Lcom/five_corp/ad/CreativeType;").Handle, JniHandleOwnership.TransferLocalRef); 
			}
		}

		[Register ("a")]
		public static global::System.Collections.Generic.IList<global::Com.Five_corp.AD.CreativeType> A {
			// Reads the static field a, whose signature marks it as an array of this enum, and
			// wraps the array handle as an IList.
			get { return JavaArray<global::Com.Five_corp.AD.CreativeType>.FromJniHandle (_members.StaticFields.GetObjectValue ("a.[Lcom/five_corp/ad/CreativeType;").Handle, JniHandleOwnership.TransferLocalRef); }
		}

		[Register ("value")]
		public int Value {
			get {
				const string __id = "value.I";
				// The id "value.I" names an int instance field. Each get and set goes to the Java
				// object directly, and the managed side keeps no copy of the value.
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
		/// Wraps a Java object that already exists. The transfer argument decides whether this
		/// wrapper takes over the JNI reference or leaves it with the caller.
		/// </summary>
		internal CreativeType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register (".ctor", "(III)V", "")]
		public unsafe CreativeType (int p0, int p1, int p2)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a Java object is already bound to this wrapper, the constructor returns early so
			// that a second Java object is not created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				// Creation runs in two steps. StartCreateInstance makes the Java object for the
				// actual runtime type. SetHandle then registers the wrapper. Finally,
				// FinishCreateInstance runs the (III)V constructor with the same three ints.
				var __r = _members.InstanceMethods.StartCreateInstance ("(III)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(III)V", this, __args);
			} finally {
			}
		}

		[Register ("get", "(I)Lcom/five_corp/ad/CreativeType;", "")]
		public static unsafe global::Com.Five_corp.AD.CreativeType Get (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Calls the static Java get(int) and wraps whatever object it returns. The meaning
				// of the int is decided entirely on the Java side.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("get.(I)Lcom/five_corp/ad/CreativeType;", __args);
				return global::Java.Lang.Object.GetObject<Com.Five_corp.AD.CreativeType> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		[Register ("valueOf", "(Ljava/lang/String;)Lcom/five_corp/ad/CreativeType;", "")]
		public static unsafe global::Com.Five_corp.AD.CreativeType ValueOf (string p0)
		{
			// The C# string is copied into a new Java string. Its local reference is deleted in
			// the finally block whether valueOf returns or throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/five_corp/ad/CreativeType;", __args);
				return global::Java.Lang.Object.GetObject<Com.Five_corp.AD.CreativeType> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		[Register ("values", "()[Lcom/five_corp/ad/CreativeType;", "")]
		public static unsafe global::Com.Five_corp.AD.CreativeType[] Values ()
		{
			try {
				var __rm = _members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/five_corp/ad/CreativeType;", null);
				// The call passes null because values() takes no arguments. GetArray turns the
				// returned Java array into a managed array of wrappers and releases the local
				// reference.
				return (global::Com.Five_corp.AD.CreativeType[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (Com.Five_corp.AD.CreativeType));
			} finally {
			}
		}

	}
}

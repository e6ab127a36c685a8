/*
 * Exposes the Java enum com.five_corp.ad.FiveAdState to C# through JNI, using the same binding
 * pattern as FiveAdFormat. The five state properties and A read Java static fields on every access
 * and wrap the returned references, while ToInt, ValueOf and Values call Java methods. All of them
 * resolve through the shared _members table bound to the Java class name. The public constructor
 * creates a new Java object from a string and an int, then releases its temporary Java string.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.Five_corp.AD {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdState']"
	[global::Android.Runtime.Register ("com/five_corp/ad/FiveAdState", DoNotGenerateAcw=true)]
	public sealed class FiveAdState : global::Java.Lang.Enum {
	

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdState']/field[@name='CLOSED']"
		[Register ("CLOSED")]
		public static global::Com.Five_corp.AD.FiveAdState Closed {
			// Reads the Java static field CLOSED on every access and hands its local reference to
			// the wrapper. The other constants below repeat this with their own field names.
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdState> (_members.StaticFields.GetObjectValue ("CLOSED.Lcom/five_corp/ad/FiveAdState;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdState']/field[@name='ERROR']"
		[Register ("ERROR")]
		public static global::Com.Five_corp.AD.FiveAdState Error {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdState> (_members.StaticFields.GetObjectValue ("ERROR.Lcom/five_corp/ad/FiveAdState;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdState']/field[@name='LOADED']"
		[Register ("LOADED")]
		public static global::Com.Five_corp.AD.FiveAdState Loaded {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdState> (_members.StaticFields.GetObjectValue ("LOADED.Lcom/five_corp/ad/FiveAdState;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdState']/field[@name='LOADING']"
		[Register ("LOADING")]
		public static global::Com.Five_corp.AD.FiveAdState Loading {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdState> (_members.StaticFields.GetObjectValue ("LOADING.Lcom/five_corp/ad/FiveAdState;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdState']/field[@name='NOT_LOADED']"
		[Register ("NOT_LOADED")]
		public static global::Com.Five_corp.AD.FiveAdState NotLoaded {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdState> (_members.StaticFields.GetObjectValue ("NOT_LOADED.Lcom/five_corp/ad/FiveAdState;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdState']/field[@name='a']"
		[Register ("a")]
		public static global::System.Collections.Generic.IList<global::Com.Five_corp.AD.FiveAdState> A {
			get {
				// The '[' in the descriptor marks field a as a Java array of FiveAdState, which
				// FromJniHandle exposes as an IList of wrappers.
				return global::Android.Runtime.JavaArray<global::Com.Five_corp.AD.FiveAdState>.FromJniHandle (_members.StaticFields.GetObjectValue ("a.[Lcom/five_corp/ad/FiveAdState;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}
		/// <summary>
		/// class_ref, ThresholdClass and ThresholdType all come from _members, so they always name
		/// the same Java class and managed type.
		/// </summary>
		internal static new IntPtr class_ref {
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
		/// Wraps an existing Java reference, with transfer deciding who owns it.
		/// </summary>
		internal FiveAdState (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdState']/constructor[@name='FiveAdState' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int']]"
		[Register (".ctor", "(Ljava/lang/String;I)V", "")]
		public unsafe FiveAdState (string p0, int p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero Handle here means a Java object is already attached, so no second one is
			// created.
			if (Handle != IntPtr.Zero)
				return;

			// The Java string must exist before the argument buffer is filled, because its
			// reference is the first argument of the (String, int) constructor. It is deleted in
			// the finally block even if creation throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (p1);
				// Start allocates the Java object, SetHandle attaches and owns its local
				// reference, and Finish runs the constructor on it. Finish needs the handle to be
				// set first.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;I)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;I)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdState']/method[@name='toInt' and count(parameter)=0]"
		[Register ("toInt", "()I", "")]
		public unsafe int ToInt ()
		{
			try {
				// Invoked as an abstract method, so the call dispatches on the Java object's
				// runtime class rather than binding to one specific implementation.
				int __ret = _members.InstanceMethods.InvokeAbstractInt32Method ("toInt.()I", this, null);
				return __ret;
			} finally {
			}
		}

		/// <summary>
		/// Shared JNI member table for com/five_corp/ad/FiveAdState, through which every member of
		/// this class is resolved.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members =
			new XAPeerMembers ("com/five_corp/ad/FiveAdState", typeof (FiveAdState));
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdState']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/five_corp/ad/FiveAdState;", "")]
		public static unsafe global::Com.Five_corp.AD.FiveAdState ValueOf (string p0)
		{
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				// Calls the Java static valueOf with the converted name. The finally block frees
				// that Java string even when the call throws.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/five_corp/ad/FiveAdState;", __args);
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdState> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdState']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/five_corp/ad/FiveAdState;", "")]
		public static unsafe global::Com.Five_corp.AD.FiveAdState[] Values ()
		{
			try {
				var __rm = _members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/five_corp/ad/FiveAdState;", null);
				// Converts the returned Java array into a managed FiveAdState array and takes
				// ownership of the local reference.
				return (global::Com.Five_corp.AD.FiveAdState[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Five_corp.AD.FiveAdState));
			} finally {
			}
		}

	}
}

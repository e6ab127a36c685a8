/*
 * Exposes the Java enum com.five_corp.ad.FiveAdFormat to C# through JNI. Each static property
 * reads a Java static field on every access and wraps the returned local reference in a managed
 * peer. Get, ValueOf and Values call the matching Java static methods. Every lookup goes through
 * the shared _members table, which is bound to the Java class name and this managed type. RawValue
 * reads and writes the Java int field on the wrapped object directly, and new instances are built
 * through a start, attach, finish sequence in the int constructor.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.Five_corp.AD {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdFormat']"
	[global::Android.Runtime.Register ("com/five_corp/ad/FiveAdFormat", DoNotGenerateAcw=true)]
	public sealed class FiveAdFormat : global::Java.Lang.Enum {
	

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdFormat']/field[@name='BOUNCE']"
		[Register ("BOUNCE")]
		public static global::Com.Five_corp.AD.FiveAdFormat Bounce {
			// Each read fetches the named Java static field through JNI, where the part after the
			// dot is the field's JNI type descriptor. Nothing is cached on the C# side, so
			// repeated reads repeat the lookup, and every enum-constant property below follows
			// this pattern.
			get {
				// TransferLocalRef hands the local reference returned by the field read to the
				// wrapper, which then takes over releasing it.
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdFormat> (_members.StaticFields.GetObjectValue ("BOUNCE.Lcom/five_corp/ad/FiveAdFormat;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdFormat']/field[@name='CUSTOM_LAYOUT']"
		[Register ("CUSTOM_LAYOUT")]
		public static global::Com.Five_corp.AD.FiveAdFormat CustomLayout {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdFormat> (_members.StaticFields.GetObjectValue ("CUSTOM_LAYOUT.Lcom/five_corp/ad/FiveAdFormat;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdFormat']/field[@name='INTERSTITIAL_LANDSCAPE']"
		[Register ("INTERSTITIAL_LANDSCAPE")]
		public static global::Com.Five_corp.AD.FiveAdFormat InterstitialLandscape {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdFormat> (_members.StaticFields.GetObjectValue ("INTERSTITIAL_LANDSCAPE.Lcom/five_corp/ad/FiveAdFormat;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdFormat']/field[@name='INTERSTITIAL_PORTRAIT']"
		[Register ("INTERSTITIAL_PORTRAIT")]
		public static global::Com.Five_corp.AD.FiveAdFormat InterstitialPortrait {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdFormat> (_members.StaticFields.GetObjectValue ("INTERSTITIAL_PORTRAIT.Lcom/five_corp/ad/FiveAdFormat;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdFormat']/field[@name='IN_FEED']"
		[Register ("IN_FEED")]
		public static global::Com.Five_corp.AD.FiveAdFormat InFeed {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdFormat> (_members.StaticFields.GetObjectValue ("IN_FEED.Lcom/five_corp/ad/FiveAdFormat;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdFormat']/field[@name='VIDEO_REWARD']"
		[Register ("VIDEO_REWARD")]
		public static global::Com.Five_corp.AD.FiveAdFormat VideoReward {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdFormat> (_members.StaticFields.GetObjectValue ("VIDEO_REWARD.Lcom/five_corp/ad/FiveAdFormat;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdFormat']/field[@name='W300_H250']"
		[Register ("W300_H250")]
		public static global::Com.Five_corp.AD.FiveAdFormat W300H250 {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdFormat> (_members.StaticFields.GetObjectValue ("W300_H250.Lcom/five_corp/ad/FiveAdFormat;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdFormat']/field[@name='W320_H180']"
		[Register ("W320_H180")]
		public static global::Com.Five_corp.AD.FiveAdFormat W320H180 {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdFormat> (_members.StaticFields.GetObjectValue ("W320_H180.Lcom/five_corp/ad/FiveAdFormat;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdFormat']/field[@name='a']"
		[Register ("a")]
		public static global::System.Collections.Generic.IList<global::Com.Five_corp.AD.FiveAdFormat> A {
			get {
				// The descriptor starts with '[' because field a holds a Java array of
				// FiveAdFormat. FromJniHandle exposes that array reference as an IList of wrappers
				// rather than as a single object.
				return global::Android.Runtime.JavaArray<global::Com.Five_corp.AD.FiveAdFormat>.FromJniHandle (_members.StaticFields.GetObjectValue ("a.[Lcom/five_corp/ad/FiveAdFormat;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdFormat']/field[@name='rawValue']"
		[Register ("rawValue")]
		public int RawValue {
			get {
				// Reads the Java int field rawValue from the object this wrapper points to. The
				// ".I" suffix is the JNI descriptor for int.
				int __ret = _members.InstanceFields.GetInt32Value ("rawValue.I", this);
				return __ret;
			}
			set {
				try {
					// Writes straight into the Java object's field, so Java code sees the new
					// value on its next read. No managed copy is kept, because the property has no
					// backing field.
					_members.InstanceFields.SetValue ("rawValue.I", this, value);
				} finally {
				}
			}
		}
		/// <summary>
		/// Handle of the Java class this wrapper binds to, taken from _members. The new keyword
		/// hides the inherited member of the same name.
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
		/// ThresholdClass and ThresholdType tell the base binding which Java class and managed type
		/// this wrapper represents, and both are drawn from _members.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java reference, with transfer deciding whether the wrapper takes
		/// ownership of it.
		/// </summary>
		internal FiveAdFormat (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdFormat']/constructor[@name='FiveAdFormat' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register (".ctor", "(III)V", "")]
		public unsafe FiveAdFormat (int p0, int p1, int p2) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base constructor is given IntPtr.Zero, so a nonzero Handle here means a Java
			// object is already attached and a second one must not be created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				// StartCreateInstance allocates the Java object for the (III)V constructor.
				// SetHandle then attaches that local reference to this wrapper and owns it, and
				// FinishCreateInstance runs the Java constructor on the now-attached object with
				// the same three ints. Finish depends on the handle being set, so this order must
				// stay.
				var __r = _members.InstanceMethods.StartCreateInstance ("(III)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(III)V", this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Shared per-class JNI member table bound to the Java class name and this managed type.
		/// Every field read, method call and constructor in this class resolves through it.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members =
			new XAPeerMembers ("com/five_corp/ad/FiveAdFormat", typeof (FiveAdFormat));
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdFormat']/method[@name='get' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("get", "(I)Lcom/five_corp/ad/FiveAdFormat;", "")]
		public static unsafe global::Com.Five_corp.AD.FiveAdFormat Get (int p0)
		{
			try {
				// One-slot stack buffer that holds the int argument for the call to the Java
				// static get(int).
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("get.(I)Lcom/five_corp/ad/FiveAdFormat;", __args);
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdFormat> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdFormat']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/five_corp/ad/FiveAdFormat;", "")]
		public static unsafe global::Com.Five_corp.AD.FiveAdFormat ValueOf (string p0)
		{
			// The C# string becomes a Java string local reference before the call. The finally
			// block deletes it whether the call returns or throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/five_corp/ad/FiveAdFormat;", __args);
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdFormat> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdFormat']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/five_corp/ad/FiveAdFormat;", "")]
		public static unsafe global::Com.Five_corp.AD.FiveAdFormat[] Values ()
		{
			try {
				// values takes no arguments, so null is passed in place of an argument buffer.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/five_corp/ad/FiveAdFormat;", null);
				// GetArray converts the returned Java array into a managed FiveAdFormat array and
				// takes ownership of the local reference.
				return (global::Com.Five_corp.AD.FiveAdFormat[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Five_corp.AD.FiveAdFormat));
			} finally {
			}
		}

	}
}

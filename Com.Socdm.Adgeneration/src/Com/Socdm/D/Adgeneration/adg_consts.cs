/*
 * Exposes a set of Java constant classes to C# through JNI: a string value read from a static Java
 * method and three nested Java enums whose constants are read as static Java fields. Each type
 * keeps one static JniPeerMembers object bound to its Java class name. Every property and method
 * looks up its Java member through that object by name and signature, calls across JNI and wraps
 * the returned local reference as a managed string, peer object or array. Nothing is cached on the
 * managed side, so each access crosses into the Java VM again.
 */
using System;
using Android.Runtime;
using Java.Interop;
namespace Com.Socdm.D.Adgeneration {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts']"
	[global::Android.Runtime.RegisterAttribute ("com/socdm/d/adgeneration/ADGConsts", DoNotGenerateAcw=true)]
	public partial class ADGConsts : global::Java.Lang.Object {

		/// <summary>
		/// Raw JNI class handle for ADGConsts, taken from the shared _members; `new` hides the
		/// inherited member of the same name so code that uses this type gets this class rather
		/// than the base class.
		/// </summary>
		internal new static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Hands the base Java.Lang.Object the per-class member table, so any member resolved
		/// through the base is looked up on this Java class and not on java.lang.Object.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType report the bound Java class and its managed type; the
		/// base Java.Lang.Object logic compares them with an instance's runtime type when it
		/// decides how to dispatch calls.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object; the transfer value decides whether the wrapper takes
		/// ownership of the passed reference or leaves it with the caller.
		/// </summary>
		protected ADGConsts (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts']/constructor[@name='ADGConsts' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe ADGConsts ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means a Java object is already attached to this instance, so
			// creating a second Java object here would leave the first one unused.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Creation has three steps, and their order matters: allocate the Java object for
				// the runtime type, attach its handle to this wrapper, then run the no-argument
				// Java constructor ("()V") on it.
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				// TransferLocalRef makes the wrapper own the local reference from the allocation,
				// so it must not be freed separately afterwards.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// Runs only after SetHandle, because the Java constructor is invoked on the object
				// this wrapper already holds.
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts']/field[@name='WEBVIEW_BASE_URL']"
		public static unsafe string WebViewBaseUrl {
			// The Register attribute maps this getter to the Java static method getWebViewBaseUrl,
			// which takes no arguments and returns java.lang.String.
			[Register ("getWebViewBaseUrl", "()Ljava/lang/String;", "")]
			get {
				try {
					// The lookup key is the method name, a dot, then its JNI signature; null is
					// passed because the static method takes no arguments.
					var __rm = _members.StaticMethods.InvokeObjectMethod ("getWebViewBaseUrl.()Ljava/lang/String;", null);
					// Copies the Java string into a managed string; TransferLocalRef means the
					// call also releases the local reference, so nothing is left to free here.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Static readonly initializers run before any static member of the type is used, so every
		/// getter above can depend on this table even though it is declared after them.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/socdm/d/adgeneration/ADGConsts", typeof (ADGConsts));



// Metadata.xml XPath class reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGErrorCode']"
[global::Android.Runtime.RegisterAttribute ("com/socdm/d/adgeneration/ADGConsts$ADGErrorCode", DoNotGenerateAcw=true)]
	public sealed partial class ADGErrorCode : global::Java.Lang.Enum {


		// Metadata.xml XPath field reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGErrorCode']/field[@name='COMMUNICATION_ERROR']"
		[Register ("COMMUNICATION_ERROR")]
		public static global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode CommunicationError {
			// Each constant is read from the Java static field with the same name; the key
			// "NAME.Ldescriptor;" gives the field name and its JNI type descriptor, and GetObject
			// returns a managed ADGErrorCode peer for that field's value.
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode> (_members.StaticFields.GetObjectValue ("COMMUNICATION_ERROR.Lcom/socdm/d/adgeneration/ADGConsts$ADGErrorCode;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGErrorCode']/field[@name='EXCEED_LIMIT']"
		[Register ("EXCEED_LIMIT")]
		public static global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode ExceedLimit {
			// Same pattern as the other constants: a fresh JNI static-field read on every access,
			// with ownership of the local reference handed to GetObject.
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode> (_members.StaticFields.GetObjectValue ("EXCEED_LIMIT.Lcom/socdm/d/adgeneration/ADGConsts$ADGErrorCode;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGErrorCode']/field[@name='NEED_CONNECTION']"
		[Register ("NEED_CONNECTION")]
		public static global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode NeedConnection {
			// Field name and descriptor must match the Java enum exactly; a mismatch is only found
			// when the property is read at run time, not at build time.
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode> (_members.StaticFields.GetObjectValue ("NEED_CONNECTION.Lcom/socdm/d/adgeneration/ADGConsts$ADGErrorCode;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGErrorCode']/field[@name='NO_AD']"
		[Register ("NO_AD")]
		public static global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode NoAd {
			// Each read creates or fetches a peer through GetObject instead of reading a cached
			// value, so compare constants by equality rather than by reference unless peer
			// identity is known to hold.
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode> (_members.StaticFields.GetObjectValue ("NO_AD.Lcom/socdm/d/adgeneration/ADGConsts$ADGErrorCode;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGErrorCode']/field[@name='RECEIVED_FILLER']"
		[Register ("RECEIVED_FILLER")]
		public static global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode ReceivedFiller {
			// Reads the RECEIVED_FILLER constant the same way as the others, through a
			// static-field lookup by name and descriptor.
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode> (_members.StaticFields.GetObjectValue ("RECEIVED_FILLER.Lcom/socdm/d/adgeneration/ADGConsts$ADGErrorCode;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGErrorCode']/field[@name='TEMPLATE_FAILED']"
		[Register ("TEMPLATE_FAILED")]
		public static global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode TemplateFailed {
			// Reads the TEMPLATE_FAILED constant through the same static-field lookup.
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode> (_members.StaticFields.GetObjectValue ("TEMPLATE_FAILED.Lcom/socdm/d/adgeneration/ADGConsts$ADGErrorCode;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGErrorCode']/field[@name='UNKNOWN']"
		[Register ("UNKNOWN")]
		public static global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode Unknown {
			// Reads the UNKNOWN constant through the same static-field lookup, like every other
			// constant in this enum.
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode> (_members.StaticFields.GetObjectValue ("UNKNOWN.Lcom/socdm/d/adgeneration/ADGConsts$ADGErrorCode;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Member table for the nested enum; the '$' in the class name is the JNI form of a nested
		/// Java class, here ADGErrorCode inside ADGConsts.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/socdm/d/adgeneration/ADGConsts$ADGErrorCode", typeof (ADGErrorCode));

		/// <summary>
		/// JNI handle of the nested enum class; like the outer class, it hides the inherited member
		/// with `new`.
		/// </summary>
		internal new static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Points dispatch checks at the enum's own Java class and managed type instead of those of
		/// Java.Lang.Enum.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// The constructor is internal and only wraps an existing reference, so managed code gets
		/// constants from the static properties, ValueOf or Values and cannot create new enum
		/// values.
		/// </summary>
		internal ADGErrorCode (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGErrorCode']/method[@name='toString' and count(parameter)=0]"
		[Register ("toString", "()Ljava/lang/String;", "")]
		public sealed override unsafe string ToString ()
		{
			try {
				// The call is nonvirtual, so the toString defined on this Java enum class runs on
				// this object directly, without going through Java's virtual lookup.
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod ("toString.()Ljava/lang/String;", this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGErrorCode']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/socdm/d/adgeneration/ADGConsts$ADGErrorCode;", "")]
		public static unsafe global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode ValueOf (string p0)
		{
			// Builds a Java string from the managed argument; this local reference belongs to the
			// method and is released in finally, whether the call returns or throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				// A single JNI argument slot on the stack carries the Java string handle into the
				// static call.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				// Java's Enum.valueOf matches the exact constant name and throws
				// IllegalArgumentException for any other name, and that error surfaces here as an
				// exception.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/socdm/d/adgeneration/ADGConsts$ADGErrorCode;", __args);
				// The returned enum reference is handed to GetObject, which takes ownership of it
				// and returns the managed peer.
				return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Frees the argument string's local reference; without this, repeated calls would
				// keep adding to the JNI local reference table.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGErrorCode']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/socdm/d/adgeneration/ADGConsts$ADGErrorCode;", "")]
		public static unsafe global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode[] Values ()
		{
			// Java's values() returns a new array that holds every constant, in declaration order.
			try {
				var __rm = _members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/socdm/d/adgeneration/ADGConsts$ADGErrorCode;", null);
				// GetArray turns the Java array into a managed array of ADGErrorCode peers and
				// takes ownership of the array's local reference.
				return (global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode));
			} finally {
			}
		}

	}



// Metadata.xml XPath class reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGHeaderBiddingParamKeys']"
[global::Android.Runtime.RegisterAttribute ("com/socdm/d/adgeneration/ADGConsts$ADGHeaderBiddingParamKeys", DoNotGenerateAcw=true)]
	public sealed partial class ADGHeaderBiddingParamKeys : global::Java.Lang.Enum {


		// Metadata.xml XPath field reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGHeaderBiddingParamKeys']/field[@name='AMZN_BIDID']"
		[Register ("AMZN_BIDID")]
		public static global::Com.Socdm.D.Adgeneration.ADGConsts.ADGHeaderBiddingParamKeys AmznBidid {
			// Constants of this enum use the same static-field pattern, keyed by name and this
			// enum's own descriptor.
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGHeaderBiddingParamKeys> (_members.StaticFields.GetObjectValue ("AMZN_BIDID.Lcom/socdm/d/adgeneration/ADGConsts$ADGHeaderBiddingParamKeys;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGHeaderBiddingParamKeys']/field[@name='AMZN_HOSTNAME']"
		[Register ("AMZN_HOSTNAME")]
		public static global::Com.Socdm.D.Adgeneration.ADGConsts.ADGHeaderBiddingParamKeys AmznHostname {
			// Reads the AMZN_HOSTNAME constant the same way as the other constants of this enum.
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGHeaderBiddingParamKeys> (_members.StaticFields.GetObjectValue ("AMZN_HOSTNAME.Lcom/socdm/d/adgeneration/ADGConsts$ADGHeaderBiddingParamKeys;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGHeaderBiddingParamKeys']/field[@name='AMZN_SLOTS']"
		[Register ("AMZN_SLOTS")]
		public static global::Com.Socdm.D.Adgeneration.ADGConsts.ADGHeaderBiddingParamKeys AmznSlots {
			// Reads the AMZN_SLOTS constant, the last of the three constants exposed for this
			// enum.
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGHeaderBiddingParamKeys> (_members.StaticFields.GetObjectValue ("AMZN_SLOTS.Lcom/socdm/d/adgeneration/ADGConsts$ADGHeaderBiddingParamKeys;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Member table for the second nested enum; all of its lookups below resolve against this
		/// Java class name.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/socdm/d/adgeneration/ADGConsts$ADGHeaderBiddingParamKeys", typeof (ADGHeaderBiddingParamKeys));

		/// <summary>
		/// JNI handle for this enum class, hiding the inherited member with `new` in the same way
		/// as the other types.
		/// </summary>
		internal new static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Reports this enum's own Java class and managed type for the base class's dispatch
		/// checks.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Internal wrapping constructor; instances come only from Java-side references.
		/// </summary>
		internal ADGHeaderBiddingParamKeys (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGHeaderBiddingParamKeys']/method[@name='toString' and count(parameter)=0]"
		[Register ("toString", "()Ljava/lang/String;", "")]
		public sealed override unsafe string ToString ()
		{
			try {
				// Nonvirtual call to this enum class's toString, with the resulting local string
				// reference released by GetString.
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod ("toString.()Ljava/lang/String;", this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGHeaderBiddingParamKeys']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/socdm/d/adgeneration/ADGConsts$ADGHeaderBiddingParamKeys;", "")]
		public static unsafe global::Com.Socdm.D.Adgeneration.ADGConsts.ADGHeaderBiddingParamKeys ValueOf (string p0)
		{
			// The argument string's local reference is deleted in finally, so it is freed even
			// when valueOf throws for an unknown name.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				// Static valueOf looked up by name and full JNI signature, which takes a String
				// and returns this nested enum type.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/socdm/d/adgeneration/ADGConsts$ADGHeaderBiddingParamKeys;", __args);
				return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGHeaderBiddingParamKeys> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Releases the argument string; the result reference was already handed to
				// GetObject.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGHeaderBiddingParamKeys']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/socdm/d/adgeneration/ADGConsts$ADGHeaderBiddingParamKeys;", "")]
		public static unsafe global::Com.Socdm.D.Adgeneration.ADGConsts.ADGHeaderBiddingParamKeys[] Values ()
		{
			try {
				// Fetches all constants in declaration order, and GetArray converts them to
				// managed peers.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/socdm/d/adgeneration/ADGConsts$ADGHeaderBiddingParamKeys;", null);
				return (global::Com.Socdm.D.Adgeneration.ADGConsts.ADGHeaderBiddingParamKeys[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Socdm.D.Adgeneration.ADGConsts.ADGHeaderBiddingParamKeys));
			} finally {
			}
		}

	}



// Metadata.xml XPath class reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGMiddleware']"
[global::Android.Runtime.RegisterAttribute ("com/socdm/d/adgeneration/ADGConsts$ADGMiddleware", DoNotGenerateAcw=true)]
	public sealed partial class ADGMiddleware : global::Java.Lang.Enum {


		// Metadata.xml XPath field reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGMiddleware']/field[@name='COCOS2DX']"
		[Register ("COCOS2DX")]
		public static global::Com.Socdm.D.Adgeneration.ADGConsts.ADGMiddleware Cocos2dx {
			// Constants of the third enum follow the same pattern as the others: a static-field
			// read by name and descriptor on every access.
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGMiddleware> (_members.StaticFields.GetObjectValue ("COCOS2DX.Lcom/socdm/d/adgeneration/ADGConsts$ADGMiddleware;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGMiddleware']/field[@name='NONE']"
		[Register ("NONE")]
		public static global::Com.Socdm.D.Adgeneration.ADGConsts.ADGMiddleware None {
			// Reads the NONE constant through the same static-field lookup.
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGMiddleware> (_members.StaticFields.GetObjectValue ("NONE.Lcom/socdm/d/adgeneration/ADGConsts$ADGMiddleware;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGMiddleware']/field[@name='OTHER']"
		[Register ("OTHER")]
		public static global::Com.Socdm.D.Adgeneration.ADGConsts.ADGMiddleware Other {
			// Reads the OTHER constant through the same static-field lookup.
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGMiddleware> (_members.StaticFields.GetObjectValue ("OTHER.Lcom/socdm/d/adgeneration/ADGConsts$ADGMiddleware;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGMiddleware']/field[@name='TITANIUM']"
		[Register ("TITANIUM")]
		public static global::Com.Socdm.D.Adgeneration.ADGConsts.ADGMiddleware Titanium {
			// Reads the TITANIUM constant through the same static-field lookup.
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGMiddleware> (_members.StaticFields.GetObjectValue ("TITANIUM.Lcom/socdm/d/adgeneration/ADGConsts$ADGMiddleware;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGMiddleware']/field[@name='UNITY']"
		[Register ("UNITY")]
		public static global::Com.Socdm.D.Adgeneration.ADGConsts.ADGMiddleware Unity {
			// Reads the UNITY constant through the same static-field lookup.
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGMiddleware> (_members.StaticFields.GetObjectValue ("UNITY.Lcom/socdm/d/adgeneration/ADGConsts$ADGMiddleware;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Member table for the third nested enum; it sits inside ADGConsts, as the '$' in the JNI
		/// name shows.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/socdm/d/adgeneration/ADGConsts$ADGMiddleware", typeof (ADGMiddleware));

		/// <summary>
		/// JNI class handle for this enum, hiding the inherited member with `new`.
		/// </summary>
		internal new static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Reports this enum's Java class and managed type for the base class's dispatch checks.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Internal so that values of this enum are only obtained from Java references.
		/// </summary>
		internal ADGMiddleware (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGMiddleware']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/socdm/d/adgeneration/ADGConsts$ADGMiddleware;", "")]
		public static unsafe global::Com.Socdm.D.Adgeneration.ADGConsts.ADGMiddleware ValueOf (string p0)
		{
			// This enum exposes no ToString binding here, so the only lookups are valueOf and
			// values; the argument string is freed in finally.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				// Static valueOf is resolved by name and its full JNI signature on this enum's
				// Java class.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/socdm/d/adgeneration/ADGConsts$ADGMiddleware;", __args);
				return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGMiddleware> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Deleting the local reference here keeps each call from leaving a JNI local
				// reference behind.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADGConsts.ADGMiddleware']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/socdm/d/adgeneration/ADGConsts$ADGMiddleware;", "")]
		public static unsafe global::Com.Socdm.D.Adgeneration.ADGConsts.ADGMiddleware[] Values ()
		{
			try {
				// Returns a new managed array of every constant in declaration order, converted by
				// GetArray.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/socdm/d/adgeneration/ADGConsts$ADGMiddleware;", null);
				return (global::Com.Socdm.D.Adgeneration.ADGConsts.ADGMiddleware[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Socdm.D.Adgeneration.ADGConsts.ADGMiddleware));
			} finally {
			}
		}

	}

	}
}

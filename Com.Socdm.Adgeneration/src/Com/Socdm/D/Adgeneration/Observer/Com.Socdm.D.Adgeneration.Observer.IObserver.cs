using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Socdm.D.Adgeneration.Observer {
	/// <java-name>com/socdm/d/adgeneration/observer/Observer</java-name>
	[global::Android.Runtime.Register ("com/socdm/d/adgeneration/observer/Observer", "", "Com.Socdm.D.Adgeneration.Observer.IObserverInvoker")]
	public interface IObserver : IJavaObject, IDisposable, IJavaPeerable {

		/// <java-name>onMessage</java-name>
		[global::Android.Runtime.Register ("onMessage", "(Lcom/socdm/d/adgeneration/observer/ADGMessage;)V", "GetOnMessage_Lcom_socdm_d_adgeneration_observer_ADGMessage_Handler:Com.Socdm.D.Adgeneration.Observer.IObserverInvoker, Garvivik.Client.Droid.AdGeneration")]
		void OnMessage (global::Com.Socdm.D.Adgeneration.Observer.ADGMessage p0);

	}

}

using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Socdm.D.Adgeneration.Observer {
	/// <java-name>com/socdm/d/adgeneration/observer/Subject</java-name>
	[global::Android.Runtime.Register ("com/socdm/d/adgeneration/observer/Subject", "", "Com.Socdm.D.Adgeneration.Observer.ISubjectInvoker")]
	public interface ISubject : IJavaObject, IDisposable, IJavaPeerable {

		/// <java-name>addObserver</java-name>
		[global::Android.Runtime.Register ("addObserver", "(Lcom/socdm/d/adgeneration/observer/Observer;)V", "GetAddObserver_Lcom_socdm_d_adgeneration_observer_Observer_Handler:Com.Socdm.D.Adgeneration.Observer.ISubjectInvoker, Garvivik.Client.Droid.AdGeneration")]
		void AddObserver (global::Com.Socdm.D.Adgeneration.Observer.IObserver p0);

		/// <java-name>deleteObserver</java-name>
		[global::Android.Runtime.Register ("deleteObserver", "(Lcom/socdm/d/adgeneration/observer/Observer;)V", "GetDeleteObserver_Lcom_socdm_d_adgeneration_observer_Observer_Handler:Com.Socdm.D.Adgeneration.Observer.ISubjectInvoker, Garvivik.Client.Droid.AdGeneration")]
		void DeleteObserver (global::Com.Socdm.D.Adgeneration.Observer.IObserver p0);

		/// <java-name>sendMessage</java-name>
		[global::Android.Runtime.Register ("sendMessage", "(Lcom/socdm/d/adgeneration/observer/ADGMessage;)V", "GetSendMessage_Lcom_socdm_d_adgeneration_observer_ADGMessage_Handler:Com.Socdm.D.Adgeneration.Observer.ISubjectInvoker, Garvivik.Client.Droid.AdGeneration")]
		void SendMessage (global::Com.Socdm.D.Adgeneration.Observer.ADGMessage p0);

	}

}

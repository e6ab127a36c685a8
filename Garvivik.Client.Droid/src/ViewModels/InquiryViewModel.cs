/*
 * Holds the e-mail address and inquiry kind for an inquiry screen and sends the inquiry through
 * the logic layer's Inquiry procedure. InitializeAsync seeds the state with the address the model
 * reports and the requested kind. PrepareCoreAsync keeps that object as the single state that
 * GetSerializableData hands back. Address edits update that object, and SendAsync validates the
 * address before sending it with the stored kind.
 */
using System.Threading.Tasks;
using Android.Content;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using LogicsInquiry = Garvivik.Client.Logics.Procedures.Miscellaneous.Inquiry;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class InquiryViewModel : MessagePackViewModelBase<InquiryViewModel.SerializableData>
    {
        private SerializableData _serializableData;

        /// <summary>
        /// Read from preferences storage on every access, so it shows whatever inquiry ID is stored
        /// at that moment.
        /// </summary>
        public string Title => $"ID: {GarvivikApplication.Current.PreferencesStorage.GetString(Client.Infrastructures.PreferencesStorage.Key.InquiryId)}";

        /// <summary>
        /// Empty until the state is prepared.
        /// </summary>
        public string EmailAddress => _serializableData?.EmailAddress ?? "";

        private readonly LogicsInquiry _model = new LogicsInquiry();

        public InquiryViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }

        public Task InitializeAsync(InquiryKind inquiryKind)
        {
            return PrepareAsync(new SerializableData
            {
                EmailAddress = _model.GetEmailAddress(),
                InquiryKind = inquiryKind
            });
        }

        protected override SerializableData GetSerializableData()
        {
            // Asking for the state before preparation throws the exception from
            // GetSaveStateBeforePreparedException instead of returning empty data.
            return _serializableData ?? throw GetSaveStateBeforePreparedException();
        }

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            _serializableData = data;
            return Task.CompletedTask;
        }

        public void UpdateEmailAddress(string emailAddress)
        {
            // Edits made before preparation are dropped.
            if(_serializableData == null)
            {
                return;
            }
            _serializableData.EmailAddress = emailAddress;
        }

        public Task<LogicResult> SendAsync(string emailAddress, global::Android.Content.ISharedPreferences sharedPreferences)
        {
            return Task.Run(async () =>
            {

                // The address is stored before validation, so an invalid entry is still kept in
                // the state.
                if (_serializableData != null)
                {
                    _serializableData.EmailAddress = emailAddress;
                }

                // An invalid address returns a failure with a localized message and never reaches
                // the model.
                if (!InputValidator.IsEmailAddressValid(emailAddress).IsSucceeded)
                {
                    return LogicResult.Failure(GetResourceString(Resource.String.Inquiry_EmailAddressIsInvalid));
                }

                var result = await _model.SendAsync(emailAddress, _serializableData.InquiryKind);

                return result;
            });
        }

        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public string EmailAddress { get; set; }
            [Key(1)]
            public InquiryKind InquiryKind { get; set; }
        }
    }
}

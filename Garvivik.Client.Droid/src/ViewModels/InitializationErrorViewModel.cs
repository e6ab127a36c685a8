/*
 * Backs the screen shown when initialization fails, which takes an email address and sends a data
 * deletion request. The address lives in SerializableData. PrepareCoreAsync stores that object,
 * and GetSerializableData returns it for saving view state or throws if preparation has not run.
 * UpdateEmailAddress and SendAsync write into the same object, so a typed address survives a save
 * and restore of view state.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Garvivik.Client.Droid.Infrastructures;
using static Garvivik.Client.Infrastructures.PreferencesStorage;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class InitializationErrorViewModel : MessagePackViewModelBase<InitializationErrorViewModel.SerializableData>
    {
        private SerializableData _serializableData;

        /// <summary>
        /// Reads as an empty string until preparation has stored data.
        /// </summary>
        public string EmailAddress => _serializableData?.EmailAddress ?? "";

        public InitializationErrorViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
        }

        public Task InitializeAsync()
        {
            return PrepareAsync(new SerializableData { EmailAddress = "" });
        }

        protected override SerializableData GetSerializableData()
        {
            return _serializableData ?? throw GetSaveStateBeforePreparedException();
        }

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            _serializableData = data;
            return Task.CompletedTask;
        }

        public void UpdateEmailAddress(string emailAddress)
        {
            // Updates before preparation are dropped instead of creating data.
            if (_serializableData == null)
            {
                return;
            }

            _serializableData.EmailAddress = emailAddress;
        }

        public Task<LogicResult> SendAsync(string emailAddress, ISharedPreferences sharedPreferences)
        {
            // The address is stored before validation, so even an invalid entry is kept for
            // restoring the screen.
            return Task.Run(async () =>
            {
                if (_serializableData != null)
                {
                    _serializableData.EmailAddress = emailAddress;
                }

                if (!InputValidator.IsEmailAddressValid(emailAddress).IsSucceeded)
                {
                    return LogicResult.Failure(GetResourceString(Resource.String.PrivacyPolicy_InvalidEmailAddress));
                }

                // A missing preference yields an empty string; the extra ?? also turns a null from
                // GetString into an empty string.
                var lastOperationHistories = sharedPreferences.GetString(Key.InquiryId.ToString(), "") ?? "";
                var result = await Inquiry.SendAsync(emailAddress, Shared.InquiryKind.RequestDataDeletion, null, lastOperationHistories);

                return result;
            });
        }

        [MessagePackObject(false)]
        public class SerializableData
        {
            [Key(0)]
            public string EmailAddress { get; set; }
        }
    }
}

/*
 * Backs a screen where a user whose data migration failed can send an inquiry with an email
 * address. The failed MigrationStatus.Error is the only saved state. InitializeAsync or a state
 * restore hands it to PrepareCoreAsync, and GetSerializableData returns that same object. The
 * email typed on screen is written into that Error, so it survives a save and restore. SendAsync
 * validates it before posting the inquiry on a worker thread.
 */
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Migration.FromV1;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Shared.Logics;
using MessagePack;
using Garvivik.Client.Droid.Diagnostics;

namespace Garvivik.Client.Droid.ViewModels
{
    public class DataMigrationInquiryViewModel : MessagePackViewModelBase<DataMigrationInquiryViewModel.SerializableData>
    {
        private SerializableData? _serializableData;

        /// <summary>
        /// Read from preferences on every access rather than kept in the view model state.
        /// </summary>
        public string Title => "ID: " + GarvivikApplication.Current.PreferencesStorage.GetString(PreferencesStorage.Key.InquiryId);
        /// <summary>
        /// Empty until the view model has been prepared.
        /// </summary>
        public string EmailAddress => _serializableData?.Error.EmailAddress ?? "";

        public DataMigrationInquiryViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
        }

        public Task InitializeAsync(MigrationStatus.Error error)
            => PrepareAsync(new SerializableData { Error = error });

        protected override SerializableData GetSerializableData()
            => _serializableData ?? throw GetSaveStateBeforePreparedException();

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            _serializableData = data;
            return Task.CompletedTask;
        }

        public void UpdateEmailAddress(string emailAddress)
        {
            // Before preparation there is nowhere to keep the address, so the call is ignored.
            if (_serializableData == null) return;
            _serializableData.Error.EmailAddress = emailAddress;
        }

        public LogicResult ValidateEmailAddress(string emailAddress)
        {
            if (!InputValidator.IsEmailAddressValid(emailAddress).IsSucceeded) {
                return LogicResult.Failure(GetResourceString(Resource.String.InquiryEmailAddressInvalidMessage));
            }

            return LogicResult.Success();
        }

        public Task<LogicResult> SendAsync(string emailAddress)
        {
            UpdateEmailAddress(emailAddress);
            // Requires preparation: unlike UpdateEmailAddress, this line throws synchronously when
            // there is no data yet, before any task starts.
            var error = _serializableData!.Error;
            return Task.Run(async () => {
                try {
                    // Checks the stored value, which UpdateEmailAddress just set to emailAddress,
                    // so an invalid address returns a failure without any network call.
                    var validateResult = ValidateEmailAddress(error.EmailAddress);
                    if (!validateResult.IsSucceeded) {
                        return validateResult;
                    }
                    var client = new GarvivikApiClient(null).V1ToV4Migration;
                    var request = new Shared.Requests.Migration.Android.AndroidV1ToV4MigrationInquiryRequest {
                        UserId = error.UserId,
                        UserClientId = error.UserClientId,
                        EmailAddress = error.EmailAddress,
                        SessionId = error.SessionId,
                    };
                    await client.MakeInquiryAsync(request);
                }
                catch (System.Exception e) {
                    Logger.Error(e, "問い合わせの送信に失敗しました。");
                    // Any exception, including one from the request, is logged and turned into a
                    // failed result, so the returned task does not fault.
                    return LogicResult.FromException(e);
                }

                return LogicResult.Success();
            });
        }

        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)] public MigrationStatus.Error Error { get; set; } = default!;
        }
    }
}

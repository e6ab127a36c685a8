/*
 * Wraps a PasscodeInput model for the passcode screen, exposing its state, typed digits and
 * completion stream, and turning the state and failure flag into the text the view shows.
 * InitializeAsync passes data holding only the mode to the base PrepareAsync, which runs
 * PrepareCoreAsync. After recreation, the base class restores the saved data and prepares again.
 * GetSerializableData and the forwarding methods read _model, so they rely on a preparation having
 * run first.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Procedures.Common;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Disposables;
using MessagePack;
using DomainResources = Garvivik.Client.Droid.Resource.String;
using Resources = Garvivik.Client.Droid.Resource.String;

namespace Garvivik.Client.Droid.ViewModels
{
    /// <summary>
    /// Saves mode, step, typed digits and the temporary passcode, so a half-finished entry survives
    /// recreation.
    /// </summary>
    public class PasscodeViewModel : MessagePackViewModelBase<PasscodeViewModel.SerializableData>
    {
        /// <summary>
        /// Replaced on each preparation. State, Input and Completed read the current model each
        /// time they are accessed, so a subscriber that took a stream earlier keeps the old model's
        /// stream.
        /// </summary>
        private PasscodeInput _model;
        public IReadOnlyReactiveProperty<PasscodeInput.InputState> State => _model.State;
        public IReadOnlyReactiveProperty<string> Input => _model.Input;
        public IObservable<string> Completed => _model.Completed;
        /// <summary>
        /// Holds the title, the description and whether a failure occurred. It keeps its default
        /// value until the CombineLatest subscription in PrepareCoreAsync first sets it.
        /// </summary>
        private readonly ReactiveProperty<(string title, string description, bool hasFatalError)> _displayText;
        public IReadOnlyReactiveProperty<(string title, string description, bool hasFatalError)> DisplayText => _displayText;

        public PasscodeViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
            _displayText = new ReactiveProperty<(string title, string description, bool hasFatalError)>();
        }

        /// <summary>
        /// For a fresh entry only Mode is set, so Reset receives the default state and null input
        /// and passcode.
        /// </summary>
        public Task InitializeAsync(PasscodeInput.InputMode mode) => PrepareAsync(new SerializableData
        {
            Mode = mode
        });

        protected override SerializableData GetSerializableData()
        {
            // These four values are exactly what PrepareCoreAsync passes back to Create and Reset
            // after recreation.
            return new SerializableData
            {
                Mode = _model.Mode,
                State = _model.State.Value,
                Input = _model.Input.Value,
                Passcode = _model.TemporaryPasscode
            };
        }

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            // A new model is made on every preparation and added to Disposables, so it lasts as
            // long as this view model.
            _model = PasscodeInput.Create(data.Mode).AddTo(Disposables);
            // Puts the new model back at the saved step, with the saved digits and temporary
            // passcode.
            _model.Reset(data.State, data.Input, data.Passcode);

            // In this mode the screen closes itself as soon as the passcode becomes disabled.
            if (_model.Mode == PasscodeInput.InputMode.Verify)
            {
                // Runs before the subscription below, so a disable it causes does not reach
                // ForceEscape through that subscription.
                new Passcode().DisablePasscodeIfNotEligible(false);
                GarvivikApplication.Current.UserContext.IsPasscodeEnabled
                    .Where(x => !x)
                    .Subscribe(_ => _model.ForceEscape()).AddTo(Disposables);
            }

            // CombineLatest emits only after both State and HasFailed have a value, and a failure
            // message takes priority over the step text.
            _model.State
                .CombineLatest(_model.HasFailed, (x, y) => (state: x, hasFailed: y))
                .Subscribe(x =>
                {
                    var context = Android.App.Application.Context;
                    var defaultTitle = context.GetString(Resources.LogInPasscode);
                    if (x.hasFailed)
                    {
                        _displayText.Value = (defaultTitle, context.GetString(Resources.LogInFailureOccurred), true);
                        return;
                    }

                    // States not listed here leave _displayText unchanged. For example, state
                    // VerifyInput with hasFailed false gives (LogInPasscode, PasscodeInputAgain,
                    // false).
                    switch (x.state)
                    {
                        case PasscodeInput.InputState.VerifyCurrent:
                        case PasscodeInput.InputState.Input:
                            _displayText.Value = (defaultTitle, context.GetString(Resources.PasscodeInputCurrent), false);
                            break;
                        case PasscodeInput.InputState.VerifyInput:
                            _displayText.Value = (defaultTitle, context.GetString(Resources.PasscodeInputAgain), false);
                            break;
                        case PasscodeInput.InputState.Completed:
                            // Only the finished step replaces the title, using the success text.
                            _displayText.Value = (context.GetString(DomainResources.CommonDecisionSucceeded), context.GetString(Resources.PasscodeInputCompleted), false);
                            break;
                    }
                }).AddTo(Disposables);
            // All setup above is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }

        /// <summary>
        /// These forward to whichever model the latest preparation created.
        /// </summary>
        public void Enter(int number) => _model.Enter(number);
        public void Erase() => _model.Erase();
        public void ForceEscape() => _model.ForceEscape();
        public bool IsBiometricLockPreferred() => _model.IsBiometricLockPreferred();

        /// <summary>
        /// The Key numbers fix each field's slot in the MessagePack array, so renumbering them
        /// would read already-saved bundles into the wrong fields.
        /// </summary>
        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public PasscodeInput.InputMode Mode { get; set; }
            [Key(1)]
            public PasscodeInput.InputState State { get; set; }
            [Key(2)]
            public string Input { get; set; }
            [Key(3)]
            public string Passcode { get; set; }
        }
    }
}

/*
 * Drives a four-digit passcode keypad through a small state machine. In Verify mode it checks the
 * stored passcode. In Enable mode it sets a new passcode after optionally checking the current
 * one, and the new one must be entered twice. Callers get an instance from Create, feed digits
 * through Enter and Erase, and observe State, Input, HasFailed and Completed. When Input reaches
 * four characters, the base class waits 0.2 seconds, checks the input and hands the result to the
 * subclass's OnInputCompleted. Complete then sets the Completed state and publishes the passcode,
 * which runs the subclass's OnCompleted.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Client.Logics.Procedures.Common;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;

namespace Garvivik.Client.Logics.Domains
{
    public abstract class PasscodeInput : IDisposable
    {
        public enum InputMode
        {
            Verify = 1,
            Enable = 2
        }

        public enum InputState
        {
            VerifyCurrent = 1,
            Input = 2,
            VerifyInput = 3,
            Completed = 4
        }

        /// <summary>
        /// Owns the reactive properties, the subject and every subscription, including those added
        /// by subclasses, so one Dispose tears all of them down.
        /// </summary>
        private readonly CompositeDisposable _disposables;

        private readonly ReactiveProperty<InputState> _state;
        private readonly ReactiveProperty<string> _input;
        private readonly ReactiveProperty<bool> _hasFailed;
        private readonly Subject<string> _completed;

        /// <summary>
        /// While set, it takes precedence over the stored passcode in VerifyPasscode and
        /// HasPasscode. Enable uses it to hold the first entry of a new passcode so the second
        /// entry can be compared against it.
        /// </summary>
        public string TemporaryPasscode { get; private set; }


        public IReadOnlyReactiveProperty<InputState> State => _state;

        public IReadOnlyReactiveProperty<string> Input => _input;

        public IReadOnlyReactiveProperty<bool> HasFailed => _hasFailed;

        public IObservable<string> Completed => _completed.AsObservable();


        protected PasscodeInput()
        {
            _disposables = new CompositeDisposable();
            // The initial value 0 is not a named InputState; each subclass constructor calls Reset
            // to replace it.
            _state = new ReactiveProperty<InputState>(default(InputState)).AddTo(_disposables);
            _input = new ReactiveProperty<string>("").AddTo(_disposables);
            _hasFailed = new ReactiveProperty<bool>(false).AddTo(_disposables);
            _completed = new Subject<string>().AddTo(_disposables);

            // The check runs after the delay, so it reads TemporaryPasscode and the stored
            // preference as they are at that moment, not as they were when the fourth digit was
            // typed. isRight is null when no passcode exists at all.
            _input.Where(x => x.Length == 4)
                .Delay(TimeSpan.FromSeconds(0.2))
                .Select(x => (x, HasPasscode() ? (bool?) VerifyPasscode(x) : null))
                .Subscribe(x => OnInputCompleted(x.Item1, x.Item2))
                .AddTo(_disposables);

            Completed.Subscribe(OnCompleted)
                .AddTo(_disposables);
        }

        public static PasscodeInput Create(InputMode mode) =>
            mode switch {
                InputMode.Verify => new Verify(),
                InputMode.Enable => new Enable(),
                _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, null)
            };


        public void Dispose()
        {
            _disposables.Dispose();
        }

        /// <summary>
        /// For example, with TemporaryPasscode set to "1234", an input of "1234" counts as right
        /// even if a different passcode is stored.
        /// </summary>
        private bool VerifyPasscode(string input) =>
            input == (TemporaryPasscode ?? GarvivikApplication.Current.PreferencesStorage.GetString(PreferencesStorage.Key.Passcode));

        private bool HasPasscode() =>
            TemporaryPasscode != null || GarvivikApplication.Current.PreferencesStorage.GetString(PreferencesStorage.Key.Passcode) != null;

        protected abstract void OnCompleted(string passcode);

        protected abstract void OnInputCompleted(string input, bool? isRight);


        public abstract InputMode Mode { get; }

        /// <summary>
        /// Digits outside 0 to 9 and any digit past the fourth are ignored. The digit is appended
        /// as text, so "12" followed by 3 gives "123".
        /// </summary>
        public void Enter(int number)
        {
            if (_input.Value.Length >= 4)
            {
                return;
            }

            if (0 > number || number > 9)
            {
                return;
            }

            SetInput(_input.Value + number);
        }

        /// <summary>
        /// Completes with an empty passcode first, then fills Input with four characters. By the
        /// time the delayed check runs, State is already Completed, so OnInputCompleted in either
        /// subclass does nothing.
        /// </summary>
        public void ForceEscape()
        {
            Complete("");
            SetInput("****");
        }

        public void Erase()
        {
            if (_input.Value.Length <= 0)
            {
                return;
            }

            SetInput(_input.Value.Substring(0, _input.Value.Length - 1));
        }

        private void EraseAll()
        {
            SetInput("");
        }

        public abstract void Reset(InputState state = default(InputState), string input = null, string passcode = null);

        private void SetState(InputState value)
        {
            _state.Value = value;
        }

        private void SetInput(string value)
        {
            _input.Value = value;
        }

        private void SetFailed(bool value)
        {
            _hasFailed.Value = value;
        }

        private void Complete(string passcode)
        {
            SetState(InputState.Completed);
            _completed.OnNext(passcode);
        }


        private sealed class Verify : PasscodeInput
        {
            public Verify() : base() {
                // When passcodes get turned off, the state jumps to Completed without publishing
                // Completed, so OnCompleted does not run on this path.
                GarvivikApplication.Current.UserContext.IsPasscodeEnabled.Where(x => !x)
                    .Subscribe(_ => SetState(InputState.Completed))
                    .AddTo(_disposables);

                Reset();
            }


            public override InputMode Mode => InputMode.Verify;

            /// <summary>
            /// Verify always starts at VerifyCurrent and clears TemporaryPasscode; it does not use
            /// the state and passcode arguments.
            /// </summary>
            public override void Reset(InputState state = default(InputState), string input = null, string passcode = null)
            {
                SetState(InputState.VerifyCurrent);
                SetInput(input ?? "");
                
                TemporaryPasscode = null;
            }

            /// <summary>
            /// A null isRight, meaning no passcode exists, is handled like a wrong entry: HasFailed
            /// turns on and the input is cleared for another try.
            /// </summary>
            protected override void OnInputCompleted(string input, bool? isRight)
            {
                if (State.Value == InputState.Completed)
                {
                    return;
                }

                if (isRight == true)
                {
                    Complete(input);
                    return;
                }

                SetFailed(true);
                EraseAll();
            }

            protected override void OnCompleted(string passcode)
            {
                var procedure = new Passcode();
                procedure.DisablePasscodeIfNotEligible(false);
            }
        }

        private sealed class Enable : PasscodeInput
        {
            public Enable() : base()
            {
                Reset();
            }


            public override InputMode Mode => InputMode.Enable;

            public override void Reset(InputState state = default(InputState), string input = null, string passcode = null)
            {
                // With no state given, this picks VerifyCurrent when a passcode already exists and
                // Input otherwise. The passcode argument seeds TemporaryPasscode, which
                // VerifyPasscode then compares against.
                SetState(state == default(InputState)
                          ? HasPasscode() ? InputState.VerifyCurrent : InputState.Input
                          : state);
                SetInput(input ?? "");

                TemporaryPasscode = passcode;
            }

            /// <summary>
            /// isRight is ignored in the Input state. In VerifyInput it reflects a comparison with
            /// the first entry. Entering 1234 then 1234 completes with 1234. Entering 1234 then
            /// 1243 drops the first entry and returns to Input with HasFailed on.
            /// </summary>
            protected override void OnInputCompleted(string input, bool? isRight)
            {
                switch (State.Value)
                {
                    // 今のパスコードを入力する
                    case InputState.VerifyCurrent:
                        if (isRight == true)
                        {
                            // パスコードが正しければ新しいパスコードを入力させる
                            SetState(InputState.Input);
                            SetFailed(false);
                            EraseAll();
                        }
                        else
                        {
                            // パスコードが正しく無ければエラー演出
                            SetFailed(true);
                            EraseAll();
                        }

                        break;
                    // 新しいパスコードを1回目
                    case InputState.Input:
                        // 仮にパスコードとして保持して確認を開始する
                        TemporaryPasscode = input;

                        SetState(InputState.VerifyInput);
                        SetFailed(false);
                        EraseAll();
                        break;
                    // 新しいパスコードを2回目
                    case InputState.VerifyInput:
                        if (isRight == true)
                        {
                            // 入力が同じだったらそのままパスコードとして使う
                            Complete(input);
                        }
                        else
                        {
                            // 違ったら未入力の状態からやり直し
                            TemporaryPasscode = null;
                            SetState(InputState.Input);
                            SetFailed(true);
                            EraseAll();
                        }

                        break;
                    case InputState.Completed:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// After ForceEscape, the published passcode is empty, and it reaches EnablePasscode as
            /// is.
            /// </summary>
            protected override void OnCompleted(string passcode)
            {
                var procedure = new Passcode();
                procedure.DisablePasscodeIfNotEligible(false);
                procedure.EnablePasscode(passcode);
            }
        }


        /// <summary>
        /// True only in Verify mode with the biometric lock status set to Enabled, so Enable mode
        /// never prefers biometrics.
        /// </summary>
        public bool IsBiometricLockPreferred() => Mode == InputMode.Verify && GarvivikApplication.Current.UserContext.UserClientPreference.BiometricLockStatus.Value == BiometricLockStatus.Enabled;
    }
}

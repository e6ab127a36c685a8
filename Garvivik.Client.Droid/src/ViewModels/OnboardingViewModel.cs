/*
 * Steps the user through platform onboarding one step at a time. Each preparation reads the
 * current step from PlatformOnboarding, and only the IsNextBlock flag is saved and restored.
 * Moving to the next step or showing the current one again clears the block and then reloads.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Logics;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class OnboardingViewModel : MessagePackViewModelBase<OnboardingViewModel.SerializableData>
    {
        public PlatformOnboardingSteps CurrentStep { get; private set; }

        public bool IsNextBlock { get; private set; }

        private readonly PlatformOnboarding _model = new PlatformOnboarding();

        public OnboardingViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }

        /// <summary>
        /// Returns true only when incomplete steps exist, this is the first call in the view, and
        /// the current step is not None. When either of the first two checks fails, the step lookup
        /// is skipped.
        /// </summary>
        public static Task<bool> GetIsOnboardingNeededAsync(bool isFirstCallInView)
        {
            return Task.Run(async () =>
            {
                var model = new PlatformOnboarding();
                var result = model.HasIncompleteSteps && isFirstCallInView;

                if (result)
                {
                    var step = await model.GetCurrentStepAsync();
                    result = step != PlatformOnboardingSteps.None;
                }

                return result;
            });
        }

        [MessagePackObject]
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
        public class SerializableData
        {
            [Key(0)]
            public bool IsNextBlock { get; set; }
        }

        protected override SerializableData GetSerializableData()
        {
            return new SerializableData
            {
                IsNextBlock = IsNextBlock,
            };
        }

        public Task InitializeAsync()
        {
            return PrepareAsync(new SerializableData { IsNextBlock = false, });
        }

        protected override async Task PrepareCoreAsync(SerializableData data)
        {
            CurrentStep = await _model.GetCurrentStepAsync();
            IsNextBlock = data.IsNextBlock;
        }

        /// <summary>
        /// The step is marked complete only when it matches CurrentStep, so completing an older or
        /// already-passed step again does not advance anything.
        /// </summary>
        public Task MoveToNextStepAsync(PlatformOnboardingSteps completedStep)
        {
            ReleaseBlockNext();

            if (CurrentStep == completedStep)
            {
                _model.SetStepCompleted(CurrentStep);
            }

            return ReloadAsync();
        }

        public Task DisplayCurrentStepAsync()
        {
            ReleaseBlockNext();
            return ReloadAsync();
        }

        public Task UpdateShowOSCalendarAsync(bool showOSCalendar)
        {
            return Task.Run(() =>
            {
                _model.UpdateShowOSCalendar(showOSCalendar);
            });
        }

        /// <summary>
        /// Holds the user on the current step; the flag is kept across a state save and is cleared
        /// by MoveToNextStepAsync or DisplayCurrentStepAsync.
        /// </summary>
        public void BlockNext()
        {
            IsNextBlock = true;
        }

        private void ReleaseBlockNext()
        {
            IsNextBlock = false;
        }
    }
}

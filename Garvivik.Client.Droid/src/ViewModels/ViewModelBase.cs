/*
 * Implements the shared life cycle of Android view models. It hooks into the owning lifecycle's
 * save and restore events and stores state under a key built from the lifecycle key and the
 * concrete type name. It serializes preparation runs behind a one-slot semaphore and sets Prepared
 * when a run completes. Subclasses supply the data to save, its encoding and the preparation
 * logic. ReloadAsync feeds the current saved data back into preparation, but only after the first
 * preparation has finished.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using AndroidX.Annotations;
using Android.OS;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Disposables;

namespace Garvivik.Client.Droid.ViewModels
{
    public abstract class ViewModelBase<TSerializable> : IViewModel
    {
        private readonly string _key;
        private readonly IStringResourceResolver _stringResourceResolver;
        protected abstract TSerializable GetSerializableData();
        protected abstract byte[] Serialize(TSerializable data);
        protected abstract TSerializable Deserialize(byte[] serializedData);
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected abstract Task PrepareCoreAsync(TSerializable data);

        public IReadOnlyReactiveProperty<bool> Prepared => _prepared;
        protected IProfilerSession ProfilerSession { get; }
        protected CompositeDisposable Disposables { get; } = new CompositeDisposable();
        private readonly SemaphoreSlim _preparationLock = new SemaphoreSlim(1, 1);
        private readonly ReactiveProperty<bool> _prepared = new ReactiveProperty<bool>(false);

        protected ViewModelBase(IViewStateLifecycle lifecycle)
        {
            // For example, a lifecycle key of "main" and a NoteListViewModel produce the bundle
            // key "main.NoteListViewModel".
            _key = lifecycle.StateHolderKey + "." + GetType().Name;
            _stringResourceResolver = lifecycle;
            ProfilerSession = lifecycle.ProfilerSession;
            // These subscriptions are added to Disposables, so disposing the view model stops it
            // from reacting to later save and restore events.
            lifecycle.SaveInstanceState.Subscribe(SaveState).AddTo(Disposables);
            lifecycle.RestoreInstanceState.Subscribe(RestoreState).AddTo(Disposables);
        }

        public virtual Task ReloadAsync()
        {
            // Before the first successful preparation there is no data to rebuild from, so the
            // reload is skipped instead of preparing from defaults.
            if (!Prepared.Value)
            {
                return Task.CompletedTask;
            }
            return PrepareAsync(GetSerializableData());
        }

        protected async Task PrepareAsync(TSerializable data)
        {
            // Only one preparation runs at a time. A restore and a reload that overlap are run one
            // after the other, in the order they acquire the semaphore.
            await _preparationLock.WaitAsync();
            try
            {
                using (ProfilerSession?.Profile(GetType().Name + ".PrepareCoreAsync", PlatformProfilerCategory.CustomViewLifecycle))
                {
                    // Because ConfigureAwait(false) is used, NotifyPrepared may run on a
                    // thread-pool thread rather than the caller's thread.
                    await PrepareCoreAsync(data).ConfigureAwait(false);
                }

                // Is skipped when PrepareCoreAsync throws, so Prepared keeps its previous value.
                // The finally block still releases the semaphore.
                NotifyPrepared();
            }
            finally
            {
                _preparationLock.Release();
            }
        }

        /// <summary>
        /// Forces a notification even when Prepared is already true, so each successful reload
        /// signals subscribers again.
        /// </summary>
        protected void NotifyPrepared() => _prepared.SetValueAndForceNotify(true);

        protected string GetResourceString([StringRes] int stringResourceId) => _stringResourceResolver.Resolve(stringResourceId);

        private void SaveState(Bundle bundle)
        {
            TSerializable data;
            try
            {
                // A subclass can signal "nothing to save yet" by throwing the exception from
                // GetSaveStateBeforePreparedException. The bundle is then left without this view
                // model's key.
                data = GetSerializableData();
            }
            catch (SaveStateBeforePreparedException e)
            {
                // GetSerializableData is called before PrepareAsync, do nothing
                Logger.Warn(Logger.StringifyException(null, e));
                return;
            }
            bundle.PutByteArray(_key, Serialize(data));
        }

        public bool ContainsRestoreState(Bundle bundle) => bundle != null && bundle.ContainsKey(_key);

        private void RestoreState(Bundle bundle)
        {
            if (!bundle.ContainsKey(_key))
            {
                return;
            }

             var serializedData = bundle.GetByteArray(_key);
             if (serializedData == null)
             {
                 return;
             }

             // Starts preparation without awaiting it, because the restore callback returns void.
             // Prepared turns true once it completes.
             PrepareAsync(Deserialize(serializedData)).Forget();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Ends the lifecycle subscriptions and everything subclasses added to Disposables.
                Disposables.Dispose();
            }
        }

        protected static Exception GetSaveStateBeforePreparedException()
        {
            return new SaveStateBeforePreparedException($"{nameof(GetSerializableData)} is called before {nameof(PrepareAsync)}.");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private class SaveStateBeforePreparedException : Exception
        {
            public SaveStateBeforePreparedException(string message) : base(message)
            {
            }
        }
    }
}

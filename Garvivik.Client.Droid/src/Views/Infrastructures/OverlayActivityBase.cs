/*
 * Base for overlay screens that keeps a queue of waiting overlay requests, so no screen is lost
 * when overlays compete. A screen's queue is the PendingArgs it arrived with plus the requests
 * queued while it is shown. TransitToOverlay either queues a lower-priority request, or hands the
 * whole queue and the current screen's own args to a higher-priority one and finishes. Finish
 * starts the highest-priority queued request and passes the rest along with it, and the local
 * queue survives recreation through the saved instance state.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Serialization.MessagePack;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    /// <summary>
    /// オーバーレイ画面を表す抽象クラスです。
    /// </summary>
    /// <typeparam name="TActivityArgs"><see cref="ActivityArgs"/> の型。</typeparam>
    /// <typeparam name="TViewModel"><see cref="ViewModel"/> の型。</typeparam>
    /// <remarks>
    /// オーバーレイ画面には他のオーバーレイ画面と重なったとき、重要度の高い画面のみ表示させる、画面遷移を失って閉じてはいけないなどの制約が課されています。
    /// 従ってオーバーレイ画面へ遷移する場合は <see cref="TransitToOverlay"/> メソッドを使用して画面を遷移しなければなりません。
    /// </remarks>
    public abstract class OverlayActivityBase<TActivityArgs, TViewModel> : ViewModelActivityBase<TActivityArgs, TViewModel>
        where TActivityArgs : OverlayActivityArgs
        where TViewModel : ViewModels.IViewModel
    {
        /// <summary>
        /// Bundle key under which the local queue is saved and restored.
        /// </summary>
        private const string _pendingArgsKey = "_pendingArgsKey";

        #region External fields

        /// <summary>
        /// Requests queued while this screen is shown; null until the first one is added or
        /// restored.
        /// </summary>
        private ReadOnlyAbstractList<OverlayActivityArgs> _pendingArgs;

        #endregion

        #region Protected methods

        protected sealed override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);

            if(!savedInstanceState.ContainsKey(_pendingArgsKey))
            {
                return;
            }

            var pendingArgs = savedInstanceState.Get<ReadOnlyAbstractList<OverlayActivityArgs>>(_pendingArgsKey);

            // Restored entries are appended after anything already queued, so earlier additions
            // stay first.
            _pendingArgs = (_pendingArgs ?? Enumerable.Empty<OverlayActivityArgs>()).Concat(pendingArgs).ToReadOnlyAbstractList();
        }

        protected sealed override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Only the local queue is stored; Arguments.PendingArgs is not written here.
            if(_pendingArgs != null)
            {
                outState.Put(_pendingArgsKey, _pendingArgs);
            }
        }

        // この Activity 自身の Arguments をさらに遷移先の Intent の PendingArgs へ格納する。
        // そうすることで誤って前画面に戻ったときでもこの画面が終了すれば自動的に前画面へ戻る。
        /// <inheritdoc/>
        public sealed override bool TransitToOverlay(OverlayActivityArgs args)
        {
            var currentArgs = Arguments ?? throw new System.NullReferenceException($"{nameof(Arguments)} が null です。");

            // An equal-priority request is dropped rather than queued.
            if(args.Priority == Arguments.Priority)
            {
                return false; // すでに同じ Activity が表示されている。
            }

            // 既存の Activity のほうが優先される場合、現在の画面を終了せず待機する。
            if(args.Priority < Arguments.Priority)
            {
                // The lower-priority request is kept so that Finish can start it later.
                AddPendingArgs(args);

                return false;
            }

            if(args.PendingArgs == null)
            {
                // This screen's queues and then the current screen's args go last in the queue, so
                // it comes back once the new screen and its own queue are done.
                args.PendingArgs = GetPendingArgs().Concat(new OverlayActivityArgs[] { currentArgs }).ToReadOnlyAbstractList();
            }
            else
            {
                // A queue already carried by args, such as one built by MergeByPriority, stays in
                // front, followed by this screen's queue and then its own args.
                args.PendingArgs = args.PendingArgs.Concat(GetPendingArgs()).Concat(new OverlayActivityArgs[] { currentArgs }).ToReadOnlyAbstractList();
            }

            var intent = args.ToIntent(this);

            if(args is IOutsider outsider)
            {
                var permission = CanTransitToOutsider(new OutsiderTransitionArgs(outsider, args, null));

                // At this point args.PendingArgs has already been set, but no screen is finished
                // or started.
                if(permission == OutsiderTransitionPermission.Ignore)
                {
                    return false;
                }
            }

            // The base Finish is used because the queue has already moved to the new screen, so
            // no queued screen is started here.
            base.Finish();

            StartActivity(intent);

            return true;
        }

        /// <summary>
        /// Builds a new list with the inherited queue first and the local queue second, so callers
        /// can remove entries without altering either source.
        /// </summary>
        private List<OverlayActivityArgs> GetPendingArgs()
        {
            var result = new List<OverlayActivityArgs>();

            var pendingArgs = Arguments?.PendingArgs;

            if(pendingArgs != null)
            {
                result.AddRange(pendingArgs);
            }

            if(_pendingArgs != null)
            {
                result.AddRange(_pendingArgs);
            }

            return result;
        }

        private void AddPendingArgs(OverlayActivityArgs args)
        {
            _pendingArgs = (_pendingArgs ?? Enumerable.Empty<OverlayActivityArgs>()).Concat(new[] { args }).ToReadOnlyAbstractList();
        }

        // 現在の画面を閉じて画面遷移を失う場合、待機可能な PendingArgs から重要達の高いものを取り出して画面遷移する。
        // そうすることで必要な画面が欠落することなく安全に終了できる。
        /// <inheritdoc/>>
        public override void Finish()
        {
            base.Finish();

            var pendingArgsList = GetPendingArgs();

            if(pendingArgsList.Any())
            {
                // The stable sort picks the earliest entry among equal priorities, so inherited
                // entries win ties over locally queued ones.
                var args = pendingArgsList.OrderByDescending(x => x.Priority).First();

                pendingArgsList.Remove(args);

                // The rest of the queue travels with the started screen, so a started screen of
                // this type can continue the chain when it finishes.
                args.PendingArgs = pendingArgsList.ToReadOnlyAbstractList();

                var intent = args.ToIntent(this);

                if(args is IOutsider outsider)
                {
                    var permission = CanTransitToOutsider(new OutsiderTransitionArgs(outsider, args, null));

                    if(permission == OutsiderTransitionPermission.Ignore)
                    {
                        return;
                    }
                }

                // NoAnimation suppresses the transition animation, so the queued screen appears in
                // place of the finishing one.
                intent.AddFlags(ActivityFlags.NoAnimation);

                StartActivity(intent);
            }
        }

        #endregion
    }
}

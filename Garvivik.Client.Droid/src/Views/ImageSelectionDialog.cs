/*
 * Provides a two-item action sheet in which choosing index 0 opens ImagePickerActivity and index 1
 * opens InAppCameraActivity, with a caller-supplied parameter carried along. RegisterResultAction
 * wires three handlers on an IViewResultHandler. The sheet's Result launches the chosen activity
 * with the parameter serialized into its intent, and the picker and camera results deserialize
 * that parameter and pass it, together with the files, to onFileSelected. The non-generic subclass
 * fixes the parameter to Unit for callers that need none.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared.Linq;
using MessagePack;
using Java.Lang;
using Boolean = System.Boolean;

namespace Garvivik.Client.Droid.Views
{
    public class ImageSelectionDialog<TParameter> : ActionSheetDialog<TParameter>
    {
        public static ImageSelectionDialog<TParameter> Create(TParameter parameter)
        {
            return Create<ImageSelectionDialog<TParameter>>(parameter);
        }

        /// <summary>
        /// A protected generic factory lets subclasses reuse the same two items while producing
        /// their own type; the item texts are resolved from the application context at creation
        /// time.
        /// </summary>
        protected static TDialog Create<TDialog>(TParameter parameter)
            where TDialog : ImageSelectionDialog<TParameter>, new()
        {
            string[] items =
            {
                Application.Context.GetString(2131755307),
                Application.Context.GetString(2131755308),
            };
            return Create<TDialog, Result>(parameter, default, true, items);
        }

        public static void RegisterResultAction(IViewResultHandler resultHandler, Func<TParameter, IReadOnlyList<PickedAttachmentFile>, Task> onFileSelected)
        {
            resultHandler.RegisterOnViewResult<Result>(x =>
            {
                // A cancelled sheet launches nothing, and any index other than 0 or 1 falls
                // through the switch without effect.
                if (x.IsCanceled)
                {
                    return;
                }

                // The parameter travels serialized through the launched activity and returns in
                // SerializedParameters, which is how the later handlers get it back.
                var serializedParameter = BundleSerializer.Serialize(x.Parameter);

                switch (x.SelectedIndex)
                {
                    case 0:
                    {
                        var intent = ImagePickerActivity.CreateIntent(Application.Context, serializedParameter);
                        resultHandler.StartActivityForResult(intent);
                        break;
                    }

                    case 1:
                    {
                        var intent = InAppCameraActivity.CreateIntent(Application.Context, serializedParameter);
                        resultHandler.StartActivityForResult(intent);
                        break;
                    }
                }
            });

            resultHandler.RegisterOnViewResult<ImagePickerResult>(async x =>
            {
                if (x.IsCanceled)
                {
                    return;
                }

                // Cancelled or empty picks are dropped, so onFileSelected only receives a
                // non-empty list from the picker.
                if (x.Files.IsEmpty())
                {
                    return;
                }

                var parameter = BundleSerializer.Deserialize<TParameter>(x.SerializedParameters)!;
                await onFileSelected(parameter, x.Files);
            });

            resultHandler.RegisterOnViewResult<InAppCameraResult>(async x =>
            {
                if (x.IsCanceled)
                {
                    return;
                }

                // A default File counts as no capture; otherwise the single file is wrapped in a
                // one-element array.
                if (x.File == default)
                {
                    return;
                }

                var parameter = BundleSerializer.Deserialize<TParameter>(x.SerializedParameters)!;
                await onFileSelected(parameter, new[] { x.File });
            });
        }

        /// <summary>
        /// Gives this dialog its own result type for RegisterOnViewResult&lt;Result&gt; to match;
        /// it is distinct for each TParameter because it is nested in the generic class.
        /// </summary>
        [MessagePackObject]
        public class Result : AnonymousResult
        {
            public Result() { }
        }
    }

    public class ImageSelectionDialog : ImageSelectionDialog<System.Reactive.Unit>
    {
        public static new ImageSelectionDialog Create()
        {
            return Create<ImageSelectionDialog>(default);
        }

        public static void RegisterResultAction(IViewResultHandler resultHandler, Func<IReadOnlyList<PickedAttachmentFile>, Task> onFileSelected)
        {
            // Adapts the parameterless callback by discarding the Unit parameter.
            RegisterResultAction(resultHandler, (_, x) => onFileSelected(x));
        }
    }
}

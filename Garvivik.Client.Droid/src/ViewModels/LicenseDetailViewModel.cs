/*
 * Shows the full text of one bundled license. The chosen LicenseFileInfo is the saved state.
 * PrepareCoreAsync stores it, then reads the asset at its path as UTF-8 into LicenseText on a
 * background task. LicenseName reads from the saved data and is empty before preparation.
 * LicenseText stays empty until the read completes.
 */
using System;
using System.Threading.Tasks;
using Android.Content.Res;
using Garvivik.Client.Droid.Infrastructures;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class LicenseDetailViewModel : MessagePackViewModelBase<LicenseDetailViewModel.SerializableData>
    {
        /// <summary>
        /// Resolved at preparation time rather than construction, and the selector may return null.
        /// </summary>
        private readonly Func<AssetManager> _assetManagerSelector;
        private SerializableData _serializableData;

        public string LicenseName => _serializableData?.LicenseFile.LicenseName ?? "";

        public string LicenseText { get; private set; } = "";

        public LicenseDetailViewModel(IViewStateLifecycle lifecycle, Func<AssetManager> assetManagerSelector)
            : base(lifecycle)
        {
            _assetManagerSelector = assetManagerSelector;
        }

        public Task InitializeAsync(LicenseViewModel.LicenseFileInfo licenseFile)
        {
            return PrepareAsync(new SerializableData
            {
                LicenseFile = licenseFile,
            });
        }

        protected override SerializableData GetSerializableData()
        {
            return _serializableData ?? throw GetSaveStateBeforePreparedException();
        }

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            _serializableData = data;

            var assetManager = _assetManagerSelector();
            // Without an asset manager the name is still available, but LicenseText stays empty.
            if (assetManager == null)
            {
                return Task.CompletedTask;
            }

            return Task.Run(async () =>
            {
                // Both the stream and the reader are disposed when the task ends. LicenseText is
                // assigned only after the whole file has been read, so it never holds partial
                // text.
                await using var instream = assetManager.Open(_serializableData.LicenseFile.AssetPath);
                using var sr = new System.IO.StreamReader(instream, System.Text.Encoding.UTF8);
                var text = await sr.ReadToEndAsync();

                LicenseText = text;
            });
        }

        [MessagePackObject(false)]
        public class SerializableData
        {
            [Key(0)]
            public LicenseViewModel.LicenseFileInfo LicenseFile { get; set; }
        }
    }
}

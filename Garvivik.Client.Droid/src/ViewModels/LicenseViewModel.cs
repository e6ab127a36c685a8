/*
 * Lists the license files bundled in the app's assets under the License folder. There is no saved
 * state, so each preparation lists the folder again. Every file becomes a LicenseFileInfo holding
 * its asset path and its name without extension, and the list is sorted by that name.
 * LicenseFileInfo carries MessagePack keys because LicenseDetailViewModel keeps one as its saved
 * state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Android.Content.Res;
using Garvivik.Client.Droid.Infrastructures;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class LicenseViewModel : MessagePackViewModelBase<Unit>
    {
        private const string LicenseDirectoryName = "License";

        private readonly Func<AssetManager> _assetManagerSelector;

        public IReadOnlyList<LicenseFileInfo> LicenseFiles { get; private set; } = Array.Empty<LicenseFileInfo>();

        public LicenseViewModel(IViewStateLifecycle lifecycle, Func<AssetManager> assetManagerSelector)
            : base(lifecycle)
        {
            _assetManagerSelector = assetManagerSelector;
        }

        public Task InitializeAsync()
        {
            return PrepareAsync(Unit.Default);
        }

        protected override Unit GetSerializableData()
        {
            return Unit.Default;
        }

        protected override Task PrepareCoreAsync(Unit data)
        {
            // Reset first, so a later preparation that finds no asset manager or folder leaves an
            // empty list instead of the old one.
            LicenseFiles = Array.Empty<LicenseFileInfo>();

            var files = _assetManagerSelector()?.List(LicenseDirectoryName);
            if (files == null)
            {
                return Task.CompletedTask;
            }

            // For example, an entry "MIT.txt" gives AssetPath "License/MIT.txt" and LicenseName
            // "MIT", and the entries are ordered by LicenseName.
            LicenseFiles = files
                .Select(x => new LicenseFileInfo { AssetPath = $"{LicenseDirectoryName}/{x}", LicenseName = Path.GetFileNameWithoutExtension(x) })
                .OrderBy(x => x.LicenseName)
                .ToArray();

            return Task.CompletedTask;
        }

        [MessagePackObject(false)]
        public class LicenseFileInfo
        {
            [Key(0)]
            public string AssetPath { get; set; }

            [Key(1)]
            public string LicenseName { get; set; }
        }
    }
}

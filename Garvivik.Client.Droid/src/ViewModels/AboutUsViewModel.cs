/*
 * Loads the member list for an about screen from Android app assets in the AboutUs folder. Asset
 * files are grouped by name without extension, and a group becomes a member only if it has a .json
 * file, which is deserialized into a MemberBundle; a matching .png is attached as an optional
 * image path. The result is sorted by JoinedAt. The serializable state is Unit, so nothing about
 * this screen is saved, and Members stays an empty array until PrepareCoreAsync runs with an
 * AssetManager available.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Android.Content.Res;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Serialization;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class AboutUsViewModel : MessagePackViewModelBase<Unit>
    {
        private const string _aboutUsDirectoryName = "AboutUs";

        private readonly Func<AssetManager> _assetManagerSelector;

        public IReadOnlyList<MemberBundle> Members { get; private set; } = Array.Empty<MemberBundle>();

        public AboutUsViewModel(IViewStateLifecycle lifecycle, Func<AssetManager> assetManagerSelector)
            : base(lifecycle)
        {
            _assetManagerSelector = assetManagerSelector;
        }

        protected override Unit GetSerializableData()
            => Unit.Default;

        public Task InitializeAsync()
        {
            return PrepareAsync(Unit.Default);
        }

        protected override Task PrepareCoreAsync(Unit _)
        {
            var assetManager = _assetManagerSelector();
            // With no AssetManager the method returns at once and Members keeps its current value,
            // which starts as an empty array.
            if (assetManager is null)
            {
                return Task.CompletedTask;
            }

            // AssetManager.List gives names inside the folder, so "alice.json" and "alice.png"
            // share the key "alice" and form one member, while a lone "bob.png" yields null and is
            // dropped by WhereNotNull.
            Members = assetManager.List(_aboutUsDirectoryName)
                .GroupBy(x => Path.GetFileNameWithoutExtension(x), (key, paths) =>
                {
                    var pathArray = paths.ToArray();

                    // The extension check is case-sensitive, so ".JSON" does not match, and if a
                    // group has several matches the first one wins.
                    var jsonPath = pathArray.FirstOrDefault(x => Path.GetExtension(x) == ".json");
                    if (jsonPath == null)
                    {
                        return null;
                    }

                    var imagePath = pathArray.FirstOrDefault(x => Path.GetExtension(x) == ".png");

                    // The folder prefix is added back because List returned bare names, and Open
                    // needs the path from the assets root.
                    var item = Serializer.Deserialize<MemberBundle>(assetManager.Open($"{_aboutUsDirectoryName}/{jsonPath}"));

                    item.ImagePath = imagePath is null ? null : $"{_aboutUsDirectoryName}/{imagePath}";

                    return item;
                })
                .WhereNotNull()
                .OrderBy(x => x.JoinedAt)
                .ToArray();

            return Task.CompletedTask;
        }

        public class MemberBundle
        {
            public string DisplayName { get; set; }
            public string KnownAs { get; set; }
            public string Url { get; set; }
            public string ImagePath { get; set; }
            public DateTimeOffset JoinedAt { get; set; }
        }
    }
}

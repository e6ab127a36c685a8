/*
 * Marks the argument types of the main screen's tab contents and maps each content kind to default
 * arguments. The MessagePack union entries let the interface be serialized along with its concrete
 * type. The number tied to each type must therefore stay fixed for stored data to read back.
 */
using System;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Views.Helpers;
using MessagePack;
using Object = Java.Lang.Object;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    /// <summary>
    /// MainActivityに表示されるコンテンツの引数を返すメソッドを持つクラスのインターフェイスです
    /// </summary>
    [Union(0, typeof(CalendarFragment.Args))]
    [Union(1, typeof(ProjectListFragment.Args))]
    [Union(2, typeof(DiaryNoteFragment.Args))]
    [Union(3, typeof(MiscellaneousFragment.Args))]
    public interface IInitialContentFragmentArgs
    {
        [IgnoreMember]
        MainTabContentKind ContentKind { get; }

        public static IInitialContentFragmentArgs GetDefaultArgsFrom(MainTabContentKind kind)
        {
            switch(kind)
            {
                case MainTabContentKind.Calendar:
                    return new CalendarFragment.Args();
                case MainTabContentKind.ToDo:
                    return new ProjectListFragment.Args();
                case MainTabContentKind.DiaryNote:
                    return new DiaryNoteFragment.Args();
                case MainTabContentKind.Miscellaneous:
                    return new MiscellaneousFragment.Args();
                default:
                    // Any kind not listed here throws InvalidOperationException, whose message is
                    // only the parameter name.
                    throw new InvalidOperationException(nameof(kind));
            }
        }
    }
}

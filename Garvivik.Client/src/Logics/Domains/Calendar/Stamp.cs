using System;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// カレンダーに配置されるスタンプの基底クラスです。
    /// </summary>
    public abstract class Stamp : ICalendarItem
    {
        /// <summary>
        /// 元々の配置日を取得します。
        /// </summary>
        public abstract UserDate OriginDate { get; }


        /// <summary>
        /// スタンプのデータを識別する ID を取得します。
        /// スタンプ自体ではなくスタンプの <em>データプロパティ</em> を識別する ID なので、データプロパティの更新に伴って変更されます。
        /// </summary>
        public abstract StampId StampId { get; }


        /// <summary>
        /// 配置位置を取得します。
        /// </summary>
        public abstract StampPosition Position { get; }

        /// <summary>
        /// 配置日時を取得します。
        /// </summary>
        public abstract JstClientDateTime PlacedAt { get; }

        /// <summary>
        /// 当該項目を削除する際に削除確認が必要であるかを取得します。
        /// </summary>
        public abstract bool RequireDeleteConfirmation { get; }

        /// <summary>
        /// 当該項目を削除する際に選択できる <see cref="RoutineApplicableScope"/> の集合を取得します。
        /// </summary>
        public abstract RoutineApplicableScopeOptions DeleteOptions { get; }


        /// <summary>
        /// A stamp occupies exactly one day, its origin date, as a one-day term.
        /// </summary>
        UserTerm ICalendarItem.CalendarTerm => new UserTerm(OriginDate, OriginDate);


        /// <summary>
        /// このオブジェクトが表す配置済みスタンプの ID を取得します。
        /// <see cref="StampId"/> はスタンプのデータ構造を識別するためのもので、またコールドビューではスタンプ ID とスタンプを一対一に対応させたいため、型が異なっています。
        /// </summary>
        /// <returns>配置済みスタンプの ID。</returns>
        public abstract StampIdKey GetId();


        /// <summary>
        /// このオブジェクトが表すスタンプを削除します。
        /// </summary>
        /// <exception cref="GarvivikTemporaryException">ナビゲーションで戻れません</exception>
        /// <exception cref="GarvivikDataNotFoundException">
        /// 保存情報が見当たらない。
        /// <see cref="StampIdKey.Id"/> と <see cref="StampIdKey.Type"/> に基づいて片方のデータを探したが、見つからなかった。
        /// （予定・スタンプの対応関係を取得できない場合は例外を投げず return する）
        /// または、<see cref="Routine.GetItemOrNull"/> が null を返した。
        /// </exception>
        /// <exception cref="GarvivikObjectDisposedException">編集中のスタンプが片付けられている</exception>
        /// <exception cref="GarvivikNotFoundException">編集対象データが見当たらない</exception>
        /// <seealso cref="DeleteOptions"/>
        public abstract void Delete(RoutineApplicableScope scope);


        /// <summary>
        /// 引数 <paramref name="targetDate"/> に当該スタンプを移動する場合に選択すべき
        /// <see cref="RoutineApplicableScope"/> のオプションを取得します。
        /// </summary>
        /// <param name="targetDate">移動先の表示日付。</param>
        /// <returns>
        /// 当該スタンプを引数 <paramref name="targetDate"/> に移動する場合に選択すべき
        /// <see cref="RoutineApplicableScope"/> のオプション。
        /// </returns>
        /// <exception cref="GarvivikDataNotFoundException">
        /// 保存情報が見当たらない.
        /// <see cref="Routine.GetItemOrNull"/> が null を返した.
        /// </exception>
        /// <exception cref="GarvivikLogicException">
        /// 変更対象が存在しない.
        /// </exception>
        public abstract RoutineApplicableScopeOptions GetMoveOptions(UserDate targetDate);

        /// <summary>
        /// 当該スタンプを引数 <paramref name="targetDate"/> 及び引数 <paramref name="position"/> に移動します。
        /// <para>
        /// 移動先が、現在編集中の「今日のスタンプ」であれば、現在編集中のスタンプが対象となります。
        /// </para>
        /// <para>
        /// 移動先が現在表示されていない日付である場合は、表示こそされずスタンプ編集すら走らないものの、
        /// Garvivikアプリ全体としてはしっかりDBがアップデートされます。
        /// つまり、現在表示しているホーム・カレンダー・コールドビューなどの各画面に違いはなく、
        /// 様々なGarvivik機能に対する一分の齟齬もありません。
        /// したがって、外部カレンダー読み込みを絡めても起動中とその直後の再起動後で齟齬がありません。
        /// </para>
        /// </summary>
        /// <exception cref="GarvivikDataNotFoundException">
        /// 保存情報が見当たらない.
        /// </exception>
        /// <exception cref="GarvivikLogicException">
        /// 編集不可能なルーティンである.
        /// 変更場所の指定が間違っている.
        /// なにもデータが存在しない.
        /// 保存情報が見当たらない.
        /// </exception>
        public abstract void Move(UserDate targetDate, StampPosition position, RoutineApplicableScope scope);


        /// <summary>
        /// 配置済みスタンプを ID で検索します。
        /// </summary>
        /// <param name="stampIdKey">配置済みスタンプの ID。</param>
        /// <returns>引数 <paramref name="stampIdKey"/> に対応する配置済みスタンプ、もしくは見つからなければ null。</returns>
        /// <exception cref="GarvivikDataNotFoundException">
        /// 保存情報が見当たらない.
        /// <see cref="Routine.GetItemOrNull"/> が null を返した.
        /// </exception>
        /// <exception cref="GarvivikLogicException">
        /// 変更対象が存在しない.
        /// </exception>
        [CanBeNull]
        public static Stamp GetOrNull(StampIdKey stampIdKey)
        {
            // Each key type is resolved from its own source. Standalone and schedule stamps go
            // through the calendar object pool, while routine stamps go through
            // Routine.GetItemOrNull.
            switch (stampIdKey.Type)
            {
                case StampType.Standalone:
                    return StandaloneStamp.GetOrNull(stampIdKey.Id.Cast(ClientObjectId.StandaloneStamp), GarvivikApplication.Current.Calendar.Objects);

                case StampType.Schedule:
                    // A schedule not implementing IStampSchedule yields null rather than an
                    // exception.
                    return (Schedule.GetOrNull(stampIdKey.Id.Cast(ClientObjectId.Schedule), GarvivikApplication.Current.Calendar.Objects) as IStampSchedule)?.Stamp;

                case StampType.NormalRoutineItem:
                    // Only normal routines pass the repeat order. Anomaly items are found by id
                    // alone.
                    return (Routine.GetItemOrNull(stampIdKey.Id.Cast(ClientObjectId.Routine), stampIdKey.RepeatOrder) as IStampSchedule)?.Stamp;

                case StampType.AnomalyRoutineItem:
                    return (Routine.GetItemOrNull(stampIdKey.Id.Cast(ClientObjectId.AnomalyRoutine)) as IStampSchedule)?.Stamp;

                // Unknown types give null, the same as not found.
                default:
                    return null;
            }
        }
    }
}

using System;
using Android.Views;
using AndroidX.Annotations;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    /// <summary>
    /// ビューの拡張メソッドを提供します。
    /// </summary>
    public static class ViewExtensions
    {
        public static View FindById(this View view, [IdRes]int id) => view.FindById<View>(id);

        /// <summary>
        /// 指定した ID のビューを検索します。
        /// </summary>
        /// <typeparam name="T">取得するビューの種類。
        /// XML上で ID を指定した要素が明らかに <typeparamref name="T"/> ではない場合はキャストエラーとなります。</typeparam>
        /// <param name="view">取得先のビュー。</param>
        /// <param name="id">ビューの ID。</param>
        /// <returns>指定した ID のビュー。見つからない場合は例外をスローします。</returns>
        public static T FindById<T>(this View view, [IdRes]int id) where T : View
        {
            // The cast to T happens inside FindViewById, so a view of the wrong type fails there,
            // not with the null check below.
            var viewById = view.FindViewById<T>(id);
            if(viewById == null)
            {
                // A missing ID fails here with the ID and the type in the message, instead of a
                // null reference showing up later.
                throw new InvalidOperationException($"ID {id} の {typeof(T).Name} が見つかりませんでした。");
            }
            return viewById;
        }
    }
}

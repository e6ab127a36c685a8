/*
 * Pairs an item with a selection flag that can change; the item itself is fixed.
 */
namespace Garvivik.Client.Logics
{
    public class SelectionItem<T>
    {
        public T Data { get; }
        public bool IsSelected { get; set; }

        public SelectionItem(T data, bool isSelected)
        {
            Data = data;
            IsSelected = isSelected;
        }
    }
}

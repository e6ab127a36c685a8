namespace Garvivik.Client.Droid.ViewModels
{
    /// <summary>
    /// One row of the to-do list widget (a project header or a task); the widget service picks the
    /// row layout by the concrete type.
    /// </summary>
    public interface IWidgetTodoItem
    {
    }
}

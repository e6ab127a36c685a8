/*
 * Carries a single flag telling whether a draw request is urgent.
 */
namespace Garvivik.Client.Droid.Views
{
    #region Garvivik.Views.DrawRequestArgs

    public readonly struct DrawRequestArgs
    {
        public bool IsUrgent { get; }

        public DrawRequestArgs(bool isUrgent)
        {
            IsUrgent = isUrgent;
        }
    }

    #endregion
}

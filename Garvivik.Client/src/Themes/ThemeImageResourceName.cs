/*
 * Names the image resources a theme can provide. These cover backgrounds, calendar and
 * navigation-bar foreground pieces, the footer, an on and off image for each tab, the create tab
 * and the passcode indicators.
 */
namespace Garvivik.Client.Themes
{
    /// <summary>
    /// 備考: テーマ画像ファイル名をそのまま小文字に直して使っています。
    /// </summary>
    public enum ThemeImageResourceName
    {
        background,
        calendar_background,
        calendar_foreground_left,
        calendar_foreground_center,
        calendar_foreground_right,
        navbar_foreground_left,
        navbar_foreground_right,
        footer_background,
        /// <summary>
        /// The tab images come in on and off pairs, except tab_create and tab_background, which
        /// have one image each.
        /// </summary>
        tab_calendar_on,
        tab_calendar_off,
        tab_todo_off,
        tab_todo_on,
        tab_note_off,
        tab_note_on,
        tab_other_off,
        tab_other_on,
        tab_create,
        tab_background,
        /// <summary>
        /// There are four passcode positions, each with an off and on image.
        /// </summary>
        passcode_01_off,
        passcode_01_on,
        passcode_02_off,
        passcode_02_on,
        passcode_03_off,
        passcode_03_on,
        passcode_04_off,
        passcode_04_on
    }
}

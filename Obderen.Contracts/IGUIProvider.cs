/*
 * Contract for showing license, system, scrolling and plain message boxes, each with an optional
 * topmost flag.
 */
namespace Obderen.Contracts
{
    public interface IGUIProvider
    {
        void ShowLicenseMsgBox(string key, bool topmost);
        void ShowScrollMsgBox(ScrollMsgType type, string title, string header, string text, bool topmost);
        void ShowSystemMsgBox(string key, string message, bool topmost);
        void ShowMessageBox(string message);
        void ShowMessageBox(string message, string txt, ScrollMsgType type);
    }

    /// <summary>
    /// Picks the box variant for ShowScrollMsgBox and for the three-argument ShowMessageBox
    /// overload.
    /// </summary>
    public enum ScrollMsgType
    {
        Standard, YesNo, Error, Info
    };
}

/*
 * Supplies the status bar height as an int through one method.
 */
namespace ZalriLia.App.Interfaces
{
    public interface IStatusBar
    {
        int GetHeight();
    }
}

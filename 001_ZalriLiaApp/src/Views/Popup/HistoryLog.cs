using Xamarin.Forms;

namespace ZalriLia.App.Views.Popup
{
    /// <summary>
    /// One row of HistoryViewPopUp: a title, an optional value, their colour and the columns the title spans.
    /// </summary>
    public class HistoryLog
    {
        public Color HistoryColor { get; set; }
        public string HistoryTitle { get; set; }
        public string HistoryDescription { get; set; }
        public int Columns { get; set; } = 1;
    }
}

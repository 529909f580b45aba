/*
 * Collects shared UI helpers: screen sizes stored by the app, the status bar height from a
 * platform service, a Grid extension that places a view by row and column, and resource string
 * lookup by key.
 */
using System;
using System.Resources;
using ZalriLia.App.Interfaces;
using ZalriLia.App.ViewModels;
using ZalriLia.App.Views.Devices;
using ZalriLia.App.Views.Devices.V2;
using Syncfusion.SfGauge.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalriLia.App.Helpers
{
    /// <summary>
    /// Platform hook for dismissing the on-screen keyboard.
    /// </summary>
    public interface IGUIHelper
    {
        void HideKeyboard();
    }

    public static class UIHelper
    {
        #region Size Properties

        /// <summary>
        /// Null until some other code stores the measured size.
        /// </summary>
        public static double? ScreenWidth { get; set; }
        public static double? ScreenHeight { get; set; }

        public static int NavigationBarHeight
        {
            get
            {
                // Resolves the platform IStatusBar service on every read.
                return DependencyService.Get<IStatusBar>().GetHeight();
            }
        }

        #endregion

        #region Common Methods

        /// <summary>
        /// Add child view into Grid with grid row and column
        /// </summary>
        /// <param name="grid">Grid</param>
        /// <param name="view">View</param>
        /// <param name="row">row of Grid</param>
        /// <param name="column">column of Grid</param>
        /// <param name="rowspan">row span</param>
        /// <param name="columnspan">column span</param>
        public static void AddChild(this Grid grid, View view, int row, int column, int rowspan = 1, int columnspan = 1)
        {
            // All arguments are checked before the view is touched, so a bad value leaves both the
            // grid and the view unchanged.
            if (row < 0) throw new ArgumentOutOfRangeException("row");
            if (column < 0) throw new ArgumentOutOfRangeException("column");
            if (rowspan <= 0) throw new ArgumentOutOfRangeException("rowspan");
            if (columnspan <= 0) throw new ArgumentOutOfRangeException("columnspan");
            if (view == null) throw new ArgumentNullException("view");

            Grid.SetRow(view, row);
            Grid.SetRowSpan(view, rowspan);
            Grid.SetColumn(view, column);
            Grid.SetColumnSpan(view, columnspan);
            grid.Children.Add(view);
        }

        #endregion

        public static string GetResourceTitle(string key)
        {
            try
            {
                // A new ResourceManager is built on every call; a key that is missing returns null
                // rather than throwing.
                ResourceManager resMgr = new ResourceManager(typeof(Resx.AppResources));


                return resMgr.GetString(key);
            }
            catch
            {
                // Any exception yields the key in brackets, for example "[lblAlarm]".
                return $"[{key}]";
            }
        }

        /// <summary>
        /// Same lookup against any resource type, but with no catch, so exceptions reach the
        /// caller.
        /// </summary>
        public static string GetResourceTitle<T>(string key)
        {
            ResourceManager resMgr = new ResourceManager(typeof(T));

            return resMgr.GetString(key);
        }

        #region Internal use only

        /// <summary>
        /// Holds the selected device detail page; it is mainly 
        /// for handling back button behaviors
        /// </summary>
        internal static DeviceDetailPage CurrentDeviceView { get; set; } 
        
        #endregion
    }
}

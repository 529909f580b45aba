// Stand-in for Syncfusion.SfPullToRefresh.XForms: only the event data type that a handler names.
using System;

namespace Syncfusion.SfPullToRefresh.XForms
{
    public class PullingEventArgs : EventArgs
    {
    }
}

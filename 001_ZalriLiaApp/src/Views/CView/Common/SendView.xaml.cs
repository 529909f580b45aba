/*
 * Shows a spinning, growing arc as a countdown while waiting for a device reply over MQTT.
 * StartAsync steps once per second, growing the arc, changing its color and updating the timer
 * label. Meanwhile a Device timer calls runAngle every frequency milliseconds to rotate the arc
 * and repaint the canvas. Both share OnGoing, which ends the timer once StartAsync returns, and
 * exitRequest, which a tap sets only after the label shows a number.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels;
using ZalriLia.Lib;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZalriLia.App.Views.CView.Common
{
    public partial class SendView : ContentView
    {
        public bool OnGoing { get; set; } = false;
        private byte counter;
        private SKPaint outlinePaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            StrokeWidth = 30,
            Color = SKColors.Transparent
        };
        private SKPaint arcPaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            StrokeWidth = 30,
            Color = SKColors.Green,
            StrokeCap = SKStrokeCap.Round
        };
        private float sweepAngle = 60, startAngle;
        private int seconds = 70;
        private int frequency = 30;

        private Color Green => Color.FromHex(AppTheme.StandByColorHex);
        private Color Yellow => Color.FromHex(AppTheme.WarningsColorHex);
        private Color Red => Color.FromHex(AppTheme.AlarmColorHex);

        public SendView(string title = null)
        {
            InitializeComponent();

            lblTimer.FontSize = AppViewModel.BigChartValueSizeStatic * 0.5;
            lblTitle.FontSize = AppViewModel.BigChartValueSizeStatic * 0.8;
            lblTitle.Text = title;
            exitRequest = false;
        }

        public async Task<bool> StartAsync()
        {
            // A second call during a run returns false at once, so only one countdown runs at a
            // time.
            if (OnGoing) return false;
            try
            {
                arcPaint.Color = Green.ToSKColor();
                OnGoing = true;
                // A tap that stopped an earlier run must not end this one.
                exitRequest = false;
                Device.StartTimer(TimeSpan.FromMilliseconds(frequency), runAngle);

                // Integer division: 300 / 70 gives 4, so over 70 steps the sweep grows by 280
                // degrees, from 60 to 340.
                var tick = 300 / seconds;

                for (int i = seconds; i > 0; i--)
                {
                    // Checked before each delay, so a reply or a tap ends the wait within about a
                    // second; true means a reply or a stop by the user, false means a lost
                    // connection or a timeout.
                    if (MqttHelper.DeviceResponse.HasValue || exitRequest) //se ricevo evento 
                    {
                        return true;
                    }

                    if (!MqttHelper.IsConnected)
                    {
                        return false;
                    }

                    await Task.Delay(TimeSpan.FromSeconds(1));

                    // With seconds at 70 the arc stays green for steps 70 to 50, turns yellow for
                    // 49 to 11 and red for 10 to 1.
                    if (i < 50 && i > 10)
                    {
                        arcPaint.Color = Yellow.ToSKColor();
                    }

                    if (i <= 10)
                    {
                        arcPaint.Color = Red.ToSKColor();
                    }

                    sweepAngle += tick;
                    // The label stays empty for the first steps and then shows 59 down to 1; taps
                    // are ignored until it has text.
                    if (i < 60)
                    {
                        lblTimer.Text = String.Format("{0:00}", i);
                    }

                    timerIsVisible = !String.IsNullOrWhiteSpace(lblTimer.Text);
                }

                return false;
            }
            finally
            {
                // Clearing OnGoing here makes runAngle return false, which stops the repeating
                // timer.
                OnGoing = false;
            }
        }

        bool runAngle()
        {
            if (startAngle >= 360)
            {
                startAngle = 0;
            }
            else
            {
                // 360 / 30 gives 12 degrees per tick, one full turn every 30 ticks.
                startAngle += (360 / frequency);
            }
            canvasView.InvalidateSurface();
            return OnGoing;
        }

        bool timerIsVisible { get; set; }

        bool exitRequest { get; set; }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            surface.Canvas.GetLocalClipBounds(out SKRect info);

            // The circle's diameter is 70% of the width, centred in the clip bounds.
            float size = info.Width * 0.7f;

            float yC = (info.Height - size) / 2;
            float xC = (info.Width - size) / 2;

            canvas.Clear();

            SKRect container = new SKRect(xC, yC, size + xC, size + yC);

            // outlinePaint is transparent, so this ring draws nothing visible.
            canvas.DrawOval(container, outlinePaint);

            using (SKPath path = new SKPath())
            {
                path.AddArc(container, startAngle, sweepAngle);
                canvas.DrawPath(path, arcPaint);
            }
        }

        private void onTap(object sender, EventArgs e)
        {
            if(timerIsVisible)
            {
                exitRequest = true;
            }
        }
    }
}

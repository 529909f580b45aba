/*
 * Skia canvas view that draws an SVG embedded as a manifest resource, scaled to fit, centered and
 * optionally recolored with one tint. Changes to Source, TintColor or AssemblyName, a new binding
 * context, a new size or a call to Redraw all invalidate the surface. Each repaint reloads and
 * parses the resource from scratch.
 */
using System;
using System.IO;
using System.Reflection;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace ZalriLia.App.Svg;

public class SvgImage : SKCanvasView
{
    public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof (string), typeof (SvgImage), propertyChanged: OnPropertyChanged);
    public static readonly BindableProperty TintColorProperty = BindableProperty.Create("TintColor", typeof (Color), typeof (SvgImage), Color.Transparent, propertyChanged: OnPropertyChanged);
    public static readonly BindableProperty AssemblyNameProperty = BindableProperty.Create("AssemblyName", typeof (string), typeof (SvgImage), propertyChanged: OnPropertyChanged);

    public string Source
    {
        get => (string) GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    public Color TintColor
    {
        get => (Color) GetValue(TintColorProperty);
        set => SetValue(TintColorProperty, value);
    }

    public string AssemblyName
    {
        get => (string) GetValue(AssemblyNameProperty);
        set => SetValue(AssemblyNameProperty, value);
    }

    /// <summary>
    /// Shared change callback for all three bindable properties; it only schedules a repaint.
    /// </summary>
    private static void OnPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        (bindable as SvgImage)?.InvalidateSurface();
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        InvalidateSurface();
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        InvalidateSurface();
    }

    public void Redraw()
    {
        InvalidateSurface();
    }

    protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
    {
        base.OnPaintSurface(e);
        try
        {
            var canvas = e.Surface.Canvas;
            canvas.Clear();
            // By default, resources are looked up in the assembly that contains this class, with
            // its simple name as the resource prefix.
            Assembly currentAssembly = Assembly.GetAssembly(typeof(SvgImage));
            string resourceRootName = currentAssembly.GetName().Name;
            // The canvas is cleared before this check, so an empty Source leaves the view blank.
            if (string.IsNullOrEmpty(Source))
            {
                return;
            }

            if (!string.IsNullOrEmpty(AssemblyName))
            {
                currentAssembly = Assembly.Load(AssemblyName);
                resourceRootName = AssemblyName;
            }

            // The resource name is the prefix, a dot and Source, so AssemblyName "Icons" and
            // Source "Images.logo.svg" give "Icons.Images.logo.svg".
            using (Stream resource = currentAssembly.GetManifestResourceStream(resourceRootName + "." + Source))
            {
                // -1 is the Xamarin.Forms value for an unset size request, so an unsized view
                // takes the main page's size.
                if (HeightRequest == -1)
                {
                    HeightRequest = Application.Current.MainPage.Height;
                }

                if (WidthRequest == -1)
                {
                    WidthRequest = Application.Current.MainPage.Width;
                }

                var svg = new SKSvg();
                svg.Load(resource);

                SKImageInfo info = e.Info;
                canvas.Translate(info.Width / 2f, info.Height / 2f);

                SKRect size = svg .ViewBox;
                // The view box is overwritten here, so scaling uses the SVG's canvas size.
                size = new SKRect(0, 0, svg.CanvasSize.Width, svg.CanvasSize.Height);

                // Uniform fit: a 200x100 pixel surface and a 50x50 SVG give ratios 4 and 2, so
                // ratio 2 draws a 100x100 image.
                float xRatio = info.Width / size.Width;
                float yRatio = info.Height / size.Height;
                float ratio = Math.Min(xRatio, yRatio);

                canvas.Scale(ratio);
                // The origin is already at the surface center and the canvas is scaled, so
                // shifting by the SVG's midpoint puts its center on the surface center.
                canvas.Translate(-size.MidX, -size.MidY);

                if (TintColor != Color.Transparent)
                {
                    using (var paint = new SKPaint())
                    {
                        // SrcIn keeps the tint only where the picture has coverage, so every drawn
                        // shape takes the tint color with its own alpha.
                        paint.ColorFilter = SKColorFilter.CreateBlendMode(TintColor.ToSKColor(), SKBlendMode.SrcIn);
                        canvas.DrawPicture(svg.Picture, paint);
                    }
                }
                else
                {
                    canvas.DrawPicture(svg.Picture, null);
                }
            }
        }
        catch (Exception ex)
        {
            // Failures such as a missing resource or malformed SVG are only logged, and the
            // surface stays cleared.
            Console.WriteLine("OnPaintSurface Exception: " + ex);
        }
    }
}

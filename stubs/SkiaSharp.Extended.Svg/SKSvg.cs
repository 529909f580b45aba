// Stand-in for SkiaSharp.Extended.Svg: SKSvg handing on to Svg.Skia; the canvas size and view box
// are the loaded picture's bounds.
using System.IO;

namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        private readonly global::Svg.Skia.SKSvg _Svg = new global::Svg.Skia.SKSvg();

        public SKPicture Picture => _Svg.Picture;

        public SKSize CanvasSize => Picture?.CullRect.Size ?? SKSize.Empty;

        public SKRect ViewBox => Picture?.CullRect ?? SKRect.Empty;

        public SKPicture Load(Stream stream)
        {
            return _Svg.Load(stream);
        }
    }
}

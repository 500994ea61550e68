// Part of the plain stand-in for Android, which can't be had here: drawables, what views show as images and
// backgrounds. Nothing is drawn; each keeps what the app sets on it. A drawable made from a resource carries the
// resource's name, the stand-in's record of which image a view shows.
using System.Collections.Generic;

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        /// <summary>
        /// Gets the name of the resource the drawable was made from (e.g. "green_connect"), or null.
        /// </summary>
        public string ResourceName { get; internal set; }

        /// <summary>
        /// Gets or sets the opacity, 0 (hidden) to 255.
        /// </summary>
        public int Alpha { get; set; } = 255;

        public void SetAlpha(int alpha) => Alpha = alpha;
    }

    /// <summary>
    /// A shape filled with a colour and edged with a stroke.
    /// </summary>
    public class GradientDrawable : Drawable
    {
        public Color Color { get; private set; }

        public ShapeType Shape { get; private set; }

        public int Width { get; private set; } = -1;

        public int Height { get; private set; } = -1;

        public int StrokeWidth { get; private set; }

        public Color StrokeColor { get; private set; }

        public void SetColor(Color argb) => Color = argb;

        public void SetShape(ShapeType shape) => Shape = shape;

        public void SetSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public void SetStroke(int width, Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }
    }

    /// <summary>
    /// Drawables stacked in layers, each found by its layer id (a layer-list resource's item ids).
    /// </summary>
    public class LayerDrawable : Drawable
    {
        private readonly List<(int Id, Drawable Drawable)> _layers = new List<(int, Drawable)>();

        internal LayerDrawable()
        {
        }

        public Drawable FindDrawableByLayerId(int id) => _layers.Find(l => l.Id == id).Drawable;

        internal void AddLayer(int id, Drawable drawable) => _layers.Add((id, drawable));
    }

    /// <summary>
    /// A shape drawn with a paint, of an intrinsic size.
    /// </summary>
    public class ShapeDrawable : Drawable
    {
        public Paint Paint { get; } = new Paint();

        public int IntrinsicWidth { get; private set; } = -1;

        public int IntrinsicHeight { get; private set; } = -1;

        public void SetIntrinsicWidth(int width) => IntrinsicWidth = width;

        public void SetIntrinsicHeight(int height) => IntrinsicHeight = height;
    }

    /// <summary>
    /// The shapes of a <see cref="GradientDrawable"/>.
    /// </summary>
    public enum ShapeType
    {
        Oval = 1
    }
}

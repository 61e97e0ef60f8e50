// Stand-in for OpenSilver's controls (see Core.cs): the panels, content holders, text and
// tooltip elements the library builds, with their attached Grid and Canvas positions.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum GridUnitType { Auto, Pixel, Star }

    public record struct GridLength(double Value, GridUnitType GridUnitType);

    public class RowDefinition { public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star); }
    public class ColumnDefinition { public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star); }

    /// <summary>The children of a panel: each added child gets its parent and, if shown, Loaded.</summary>
    public class UIElementCollection : Collection<UIElement>
    {
        readonly UIElement owner;

        internal UIElementCollection(UIElement owner) { this.owner = owner; }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            // Re-parents an element that already has a parent without a check; OpenSilver throws
            // when a child is added while it belongs to another element.
            owner.Adopt(item);
        }

        protected override void RemoveItem(int index)
        {
            UIElement.Release(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (UIElement item in this) UIElement.Release(item);
            base.ClearItems();
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }

        public UIElementCollection Children { get; }
        public Brush Background { get => GetLocal<Brush>(null); set => SetLocal(value); }

        internal override IEnumerable<UIElement> VisualChildren() => Children;
    }

    public class Grid : Panel
    {
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static void SetRow(UIElement element, int value) => element.SetLocal(value, "Grid.Row");
        public static void SetColumn(UIElement element, int value) => element.SetLocal(value, "Grid.Column");
        public static void SetRowSpan(UIElement element, int value) => element.SetLocal(value, "Grid.RowSpan");
        public static void SetColumnSpan(UIElement element, int value) => element.SetLocal(value, "Grid.ColumnSpan");
        public static int GetRow(UIElement element) => element.GetLocal(0, "Grid.Row");
        public static int GetColumn(UIElement element) => element.GetLocal(0, "Grid.Column");
    }

    public class Canvas : Panel
    {
        public static void SetLeft(UIElement element, double length) => element.SetLocal(length, "Canvas.Left");
        public static double GetLeft(UIElement element) => element.GetLocal(0d, "Canvas.Left");
    }

    public class Border : FrameworkElement
    {
        public UIElement Child
        {
            get => GetLocal<UIElement>(null);
            set { Release(Child); SetLocal(value); Adopt(value); }
        }
        public Thickness BorderThickness { get => GetLocal(new Thickness(0)); set => SetLocal(value); }
        public Brush BorderBrush { get => GetLocal<Brush>(null); set => SetLocal(value); }

        internal override IEnumerable<UIElement> VisualChildren() { if (Child != null) yield return Child; }
    }

    public class Control : FrameworkElement
    {
        public Brush Background { get => GetLocal<Brush>(null); set => SetLocal(value); }
        public Brush Foreground { get => GetLocal<Brush>(null); set => SetLocal(value); }
        public double FontSize { get => GetLocal(11d); set => SetLocal(value); }
        public FontFamily FontFamily { get => GetLocal<FontFamily>(null); set => SetLocal(value); }
    }

    public class ContentControl : Control
    {
        public object Content
        {
            get => GetLocal<object>(null);
            set { Release(Content as UIElement); SetLocal(value); Adopt(value as UIElement); }
        }

        internal override IEnumerable<UIElement> VisualChildren() { if (Content is UIElement child) yield return child; }
    }

    public class UserControl : Control
    {
        public UIElement Content
        {
            get => GetLocal<UIElement>(null);
            set { Release(Content); SetLocal(value); Adopt(value); }
        }

        internal override IEnumerable<UIElement> VisualChildren() { if (Content != null) yield return Content; }
    }

    public class Label : ContentControl { }

    public class TextBlock : FrameworkElement
    {
        public string Text { get => GetLocal(""); set => SetLocal(value); }
        public FontFamily FontFamily { get => GetLocal<FontFamily>(null); set => SetLocal(value); }
        public double FontSize { get => GetLocal(11d); set => SetLocal(value); }
        public FontWeight FontWeight { get => GetLocal(FontWeights.Normal); set => SetLocal(value); }
        public Brush Foreground { get => GetLocal<Brush>(null); set => SetLocal(value); }
    }

    public class ToolTip : ContentControl
    {
        /// <summary>
        /// Setting IsOpen here only stores the flag; in OpenSilver it opens or closes the tooltip's
        /// popup.
        /// </summary>
        public bool IsOpen { get => GetLocal(false); set => SetLocal(value); }
        public UIElement PlacementTarget { get => GetLocal<UIElement>(null); set => SetLocal(value); }
        public PlacementMode Placement { get => GetLocal(PlacementMode.Mouse); set => SetLocal(value); }
    }

    public static class ToolTipService
    {
        /// <summary>
        /// Stores the value in the element's ToolTip local value, where print reads it; OpenSilver
        /// sets the attached ToolTipService.ToolTip property instead.
        /// </summary>
        public static void SetToolTip(DependencyObject element, object value) => ((FrameworkElement)element).ToolTip = value;
    }
}

namespace System.Windows.Controls.Primitives
{
    public enum PlacementMode { Bottom, Right, Mouse, Left, Top }
}

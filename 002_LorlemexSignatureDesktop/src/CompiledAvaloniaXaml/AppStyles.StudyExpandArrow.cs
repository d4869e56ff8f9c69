using global::System;
using global::Avalonia;
using Path = global::Avalonia.Controls.Shapes.Path;
using global::Avalonia.Layout;
using global::Avalonia.Markup.Xaml.MarkupExtensions;
using global::Avalonia.Media;
#nullable disable
namespace CompiledAvaloniaXaml
{
    public partial class AppXaml
    {
        /// <summary>
        /// The two templates of the sidebar's study-expand-arrow (see AddAppStyles): a chevron pointing down
        /// while its ToggleButton is unchecked (the section can be expanded) and pointing up while it
        /// is checked. The chevron takes the sidebar text colour.
        /// </summary>
        private class StudyExpandArrowTemplates
        {
            public static object BuildChevronDown(IServiceProvider serviceProvider) => Chevron(serviceProvider, "M1,1 L6,6 L11,1");

            public static object BuildChevronUp(IServiceProvider serviceProvider) => Chevron(serviceProvider, "M1,6 L6,1 L11,6");

            private static Path Chevron(IServiceProvider serviceProvider, string data) => new Path
            {
                Data = Geometry.Parse(data),
                Stroke = (IBrush)new StaticResourceExtension("Neutral/500").ProvideValue(serviceProvider),
                StrokeThickness = 1.5,
                Width = 12,
                Height = 7,
                Margin = new Thickness(4, 0, 4, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
        }
    }
}

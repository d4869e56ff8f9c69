/*
 * Builds the app's shared style sheet in code by appending Style objects to the given Styles
 * collection. Each style picks its targets with a selector built from control type, style class,
 * pseudo-class, element name or template part. Every brush and converter is fetched through the
 * local Resource helper while the styles are built, so the service provider must be able to
 * resolve each key at that moment. Two brushes and the TextTip helper are shared by many rules.
 * Several rules read flags from the target control's data context through bindings and converters.
 */
using global::System;
using global::System.ComponentModel;
using global::Avalonia;
using global::Avalonia.Collections;
using global::Avalonia.Controls;
using global::Avalonia.Controls.Presenters;
using global::Avalonia.Controls.Primitives;
using global::Avalonia.Controls.Shapes;
using global::Avalonia.Data;
using global::Avalonia.Data.Converters;
using global::Avalonia.Input;
using global::Avalonia.Layout;
using global::Avalonia.Markup.Xaml.MarkupExtensions;
using global::Avalonia.Markup.Xaml.Templates;
using global::Avalonia.Markup.Xaml.XamlIl.Runtime;
using global::Avalonia.Media;
using global::Avalonia.Media.Immutable;
using global::Avalonia.Styling;
using global::Lorlemex.Verity.Controls;
#nullable disable
namespace CompiledAvaloniaXaml
{
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class AppXaml
    {
        /// <summary>
        /// Runs all its work inside the constructor calls. Nothing is cached between calls, so
        /// calling it twice on one collection appends a second full set of rules. The unsafe
        /// modifier is needed only because the expand-arrow templates pass their builder methods as
        /// function pointers.
        /// </summary>
        public static unsafe void AddAppStyles(global::System.IServiceProvider serviceProvider, global::Avalonia.Styling.Styles rootInstance)
        {
            // Wraps a StaticResourceExtension, so each key is looked up once, at the moment the
            // style is built, through serviceProvider. A later change to that resource is not seen
            // by these setters. Each call allocates a fresh extension, and lookups are not shared
            // between rules using the same key.
            object Resource(string key) => new StaticResourceExtension(key).ProvideValue(serviceProvider);

            // Returns a new Binding on every call, so each tooltip setter owns its own binding
            // object. RelativeSource Self means the binding resolves against the control the
            // setter is applied to, not its data context. A TextBlock styled this way shows its
            // own Text as the tip, which matters where text trimming hides the end of the string.
            Binding TextTip() => new Binding("Text")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.Self)
            };

            // Shared by every rule that blanks a background or fill. An immutable brush can be
            // held by many controls at once, so one instance serves the sidebar, DataGrid,
            // HoverEffect and pressed-state rules.
            var transparent = new ImmutableSolidColorBrush(Colors.Transparent);
            // A single immutable brush is used by the HoverEffect pointer-over rule. Immutable
            // brushes can be reused across many controls.
            var hoverBrush = new ImmutableSolidColorBrush(0xFF00FFFF);

            // Buttons with the sidebar-expanded class lose all padding, margin and border and get
            // a transparent background. The nested rules then style the Border and TextBlock
            // placed inside the button's content, not the button's own template. A descendant
            // Border therefore becomes a 2-unit left-edge bar with 5 units of padding after it.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Button)), "sidebar-expanded"),
                Setters =
                {
                    new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(0, 0, 0, 0) },
                    new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(0, 0, 0, 0) },
                    new Setter { Property = TemplatedControl.BorderThicknessProperty, Value = new Thickness(0, 0, 0, 0) },
                    new Setter { Property = TemplatedControl.BackgroundProperty, Value = transparent }
                },
                Children =
                {
                    new Style
                    {
                        // Nesting(null) stands for the enclosing selector, so this matches any
                        // Border below a sidebar-expanded Button. A Border that a template creates
                        // also matches, because Descendant walks the visual tree.
                        Selector = Selectors.OfType(Selectors.Descendant(Selectors.Nesting(null)), typeof(Border)),
                        Setters =
                        {
                            new Setter { Property = Border.BorderBrushProperty, Value = Resource("Alpha/400") },
                            new Setter { Property = Border.BorderThicknessProperty, Value = new Thickness(2, 0, 0, 0) },
                            new Setter { Property = Decorator.PaddingProperty, Value = new Thickness(5, 0, 0, 0) }
                        }
                    },
                    new Style
                    {
                        Selector = Selectors.OfType(Selectors.Descendant(Selectors.Nesting(null)), typeof(TextBlock)),
                        Setters =
                        {
                            new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(4, 4, 4, 4) },
                            new Setter { Property = TextBlock.ForegroundProperty, Value = Resource("Neutral/500") }
                        }
                    },
                    new Style
                    {
                        Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":pointerover")), typeof(ContentPresenter)), "PART_ContentPresenter"),
                        Setters =
                        {
                            new Setter { Property = ContentPresenter.BackgroundProperty, Value = transparent }
                        }
                    },
                    new Style
                    {
                        Selector = Selectors.Or(
                            Selectors.Class(Selectors.Nesting(null), ":pressed"),
                            Selectors.Class(Selectors.Nesting(null), "pressed")),
                        Children =
                        {
                            new Style
                            {
                                // Nested under the pressed rule, so it matches only the button's
                                // own ContentPresenter named PART_ContentPresenter inside its
                                // template. It only applies while the button is pressed or has the
                                // pressed class. The background stays transparent instead of
                                // showing the default pressed fill. The Or selector above accepts
                                // both the real :pressed pseudo-class and a plain pressed class,
                                // so code can keep a button looking pressed by adding the class.
                                Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(ContentPresenter)), "PART_ContentPresenter"),
                                Setters =
                                {
                                    new Setter { Property = ContentPresenter.BackgroundProperty, Value = transparent }
                                }
                            },
                            new Style
                            {
                                Selector = Selectors.OfType(Selectors.Descendant(Selectors.Nesting(null)), typeof(TextBlock)),
                                Setters =
                                {
                                    new Setter { Property = TextBlock.ForegroundProperty, Value = Resource("Black") }
                                }
                            },
                            new Style
                            {
                                Selector = Selectors.OfType(Selectors.Descendant(Selectors.Nesting(null)), typeof(Border)),
                                Setters =
                                {
                                    new Setter { Property = Border.BorderBrushProperty, Value = Resource("Blue/400") }
                                }
                            }
                        }
                    }
                }
            });

            // Applies to every ToggleButton. Only its nested rules set values, and both target a
            // descendant ContentControl with the study-expand-arrow class.
            rootInstance.Add(new Style
            {
                Selector = Selectors.OfType(null, typeof(ToggleButton)),
                Children =
                {
                    new Style
                    {
                        // Unchecked state: gives the arrow control a chevron-down template. When
                        // the toggle is checked, both this rule and the next one match. The next
                        // rule wins because it is added later, so the two must stay in this order.
                        Selector = Selectors.Class(Selectors.OfType(Selectors.Descendant(Selectors.Nesting(null)), typeof(ContentControl)), "study-expand-arrow"),
                        Setters =
                        {
                            new Setter
                            {
                                // Replacing the whole Template, rather than a content or icon
                                // property, means the arrow control's own template is discarded
                                // while this rule applies.
                                Property = TemplatedControl.TemplateProperty,
                                Value = new ControlTemplate
                                {
                                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)&StudyExpandArrowTemplates.BuildChevronDown, serviceProvider)
                                }
                            }
                        }
                    },
                    new Style
                    {
                        Selector = Selectors.Class(Selectors.OfType(Selectors.Descendant(Selectors.Class(Selectors.Nesting(null), ":checked")), typeof(ContentControl)), "study-expand-arrow"),
                        Setters =
                        {
                            new Setter
                            {
                                // Checked state: same shape as the rule above, but built by
                                // BuildChevronUp. It overrides the chevron-down template only
                                // because it comes second in this collection.
                                Property = TemplatedControl.TemplateProperty,
                                Value = new ControlTemplate
                                {
                                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)&StudyExpandArrowTemplates.BuildChevronUp, serviceProvider)
                                }
                            }
                        }
                    }
                }
            });

            // A Border with the QcView class gets an asymmetric frame. The margin is 2 left, 10
            // top, 48 right and 0 bottom. The padding is 56 left and 38 top with nothing on the
            // right or bottom, so the content starts well inside the top-left corner.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Border)), "QcView"),
                Setters =
                {
                    new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(2, 10, 48, 0) },
                    new Setter { Property = Decorator.PaddingProperty, Value = new Thickness(56, 38, 0, 0) },
                    new Setter { Property = Border.BorderThicknessProperty, Value = new Thickness(1, 1, 1, 1) },
                    new Setter { Property = Border.CornerRadiusProperty, Value = new CornerRadius(8, 8, 8, 8) },
                    new Setter { Property = Border.BackgroundProperty, Value = Resource("Alpha/100") },
                    new Setter { Property = Border.BorderBrushProperty, Value = Resource("Alpha/200") }
                }
            });

            // Overlay borders use the Alpha/600 background with the same 1-unit border and 8-unit
            // corner radius as QcView. The 10-unit padding on all sides keeps content clear of the
            // rounded corners.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Border)), "Overlay"),
                Setters =
                {
                    new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(8, 10, 10, 10) },
                    new Setter { Property = Decorator.PaddingProperty, Value = new Thickness(10, 10, 10, 10) },
                    new Setter { Property = Border.BackgroundProperty, Value = Resource("Alpha/600") },
                    new Setter { Property = Border.BorderBrushProperty, Value = Resource("Alpha/200") },
                    new Setter { Property = Border.BorderThicknessProperty, Value = new Thickness(1, 1, 1, 1) },
                    new Setter { Property = Border.CornerRadiusProperty, Value = new CornerRadius(8, 8, 8, 8) }
                }
            });

            // Centered in both directions, so the border sizes to its content plus 40 units of
            // padding left and right and 24 top and bottom, instead of stretching across its
            // parent. It uses the Background resource, so the panel is filled, unlike a
            // transparent container.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Border)), "overlay-content"),
                Setters =
                {
                    new Setter { Property = Layoutable.HorizontalAlignmentProperty, Value = HorizontalAlignment.Center },
                    new Setter { Property = Layoutable.VerticalAlignmentProperty, Value = VerticalAlignment.Center },
                    new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(8, 10, 10, 10) },
                    new Setter { Property = Decorator.PaddingProperty, Value = new Thickness(40, 24, 40, 24) },
                    new Setter { Property = Border.BackgroundProperty, Value = Resource("Background") },
                    new Setter { Property = Border.BorderBrushProperty, Value = Resource("Alpha/200") },
                    new Setter { Property = Border.BorderThicknessProperty, Value = new Thickness(1, 1, 1, 1) },
                    new Setter { Property = Border.CornerRadiusProperty, Value = new CornerRadius(8, 8, 8, 8) }
                }
            });

            // Matches only when the selected style class is on the cell. This is a plain class,
            // not the :selected pseudo-class, so something in code must add or remove it.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(DataGridCell)), "selected"),
                Setters =
                {
                    new Setter { Property = TemplatedControl.BackgroundProperty, Value = Resource("Blue/100") },
                    new Setter { Property = TemplatedControl.ForegroundProperty, Value = Resource("Blue/400") }
                }
            });

            // Scoped to DataGrids with the no-hover class. While one of their rows is under the
            // pointer, every Rectangle in that row's template gets the shared transparent fill.
            // DataGrids without the class keep their normal row hover look.
            rootInstance.Add(new Style
            {
                Selector = Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(Selectors.Descendant(Selectors.Class(Selectors.OfType(null, typeof(DataGrid)), "no-hover")), typeof(DataGridRow)), ":pointerover")), typeof(Rectangle)),
                Setters =
                {
                    new Setter { Property = Shape.FillProperty, Value = transparent }
                }
            });

            // Borders with the HoverEffect class stay transparent until the pointer is over them.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Border)), "HoverEffect"),
                Setters =
                {
                    new Setter { Property = Border.BackgroundProperty, Value = transparent }
                }
            });

            // Matches the same borders as the rule above, plus the :pointerover pseudo-class. Both
            // rules match while hovering and both set Background, so this one wins only by being
            // added after the transparent rule. Swapping their order would hide the hover color.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.Class(Selectors.OfType(null, typeof(Border)), ":pointerover"), "HoverEffect"),
                Setters =
                {
                    new Setter { Property = Border.BackgroundProperty, Value = hoverBrush }
                }
            });

            // Layout half of the status badge. The color comes from a separate status-green,
            // status-gold or status-red class, so a badge needs both classes. IsHitTestVisible
            // false stops the button receiving pointer input, so it cannot be clicked or show
            // hover or pressed states.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Button)), "status"),
                Setters =
                {
                    new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(10, 2, 10, 2) },
                    new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(0, 0, 0, 0) },
                    new Setter { Property = TemplatedControl.BorderThicknessProperty, Value = new Thickness(0, 0, 0, 0) },
                    new Setter { Property = TemplatedControl.CornerRadiusProperty, Value = new CornerRadius(10, 10, 10, 10) },
                    new Setter { Property = InputElement.IsHitTestVisibleProperty, Value = false }
                }
            });

            // Color only. It sets no padding or shape, so it relies on the status class rule for
            // those.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Button)), "status-green"),
                Setters =
                {
                    new Setter { Property = TemplatedControl.BackgroundProperty, Value = Resource("Green/100") },
                    new Setter { Property = TemplatedControl.ForegroundProperty, Value = Resource("Green/400") }
                }
            });

            // Same pattern as status-green, with Gold/100 behind Gold/600 text.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Button)), "status-gold"),
                Setters =
                {
                    new Setter { Property = TemplatedControl.BackgroundProperty, Value = Resource("Gold/100") },
                    new Setter { Property = TemplatedControl.ForegroundProperty, Value = Resource("Gold/600") }
                }
            });

            // Same pattern as the other status colors, with Red/100 behind Red/200 text.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Button)), "status-red"),
                Setters =
                {
                    new Setter { Property = TemplatedControl.BackgroundProperty, Value = Resource("Red/100") },
                    new Setter { Property = TemplatedControl.ForegroundProperty, Value = Resource("Red/200") }
                }
            });

            // Gives a TextBlock with the status-red class the same text color as the red status
            // badge.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(TextBlock)), "status-red"),
                Setters =
                {
                    new Setter { Property = TextBlock.ForegroundProperty, Value = Resource("Red/200") }
                }
            });

            // Applies only to menu flyout presenters that carry the limited-height class; the cap
            // is 500 units.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(MenuFlyoutPresenter)), "limited-height"),
                Setters =
                {
                    new Setter { Property = Layoutable.MaxHeightProperty, Value = 500d }
                }
            });

            // Used with the dropPanelLine rectangle below. It draws a filled Alpha/100 panel with
            // 16-unit corner radii in both directions.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Rectangle)), "dropPanelBackground"),
                Setters =
                {
                    new Setter { Property = Shape.FillProperty, Value = Resource("Alpha/100") },
                    new Setter { Property = Rectangle.RadiusXProperty, Value = 16d },
                    new Setter { Property = Rectangle.RadiusYProperty, Value = 16d }
                }
            });

            // Dashed outline drawn over the drop panel. The 8-unit margin insets it from its
            // bounds. Its 8-unit radius equals the background's 16 minus that 8-unit inset, so if
            // both rectangles share the same bounds the corners run parallel. Dash entries scale
            // with the stroke thickness, so at thickness 1 the pattern is 5 units drawn and 5
            // units skipped.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Rectangle)), "dropPanelLine"),
                Setters =
                {
                    new Setter { Property = Shape.StrokeProperty, Value = Resource("Neutral/500") },
                    new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(8, 8, 8, 8) },
                    new Setter { Property = Rectangle.RadiusXProperty, Value = 8d },
                    new Setter { Property = Rectangle.RadiusYProperty, Value = 8d },
                    new Setter { Property = Shape.StrokeDashArrayProperty, Value = new AvaloniaList<double> { 5d, 5d } },
                    new Setter { Property = Shape.StrokeThicknessProperty, Value = 1d }
                }
            });

            // Fixed 80 by 40 cell. The 13-unit top and bottom padding leaves 40 − 26 = 14 units of
            // height for text. Longer text is cut with an ellipsis, and the full string is still
            // reachable through the self-bound tooltip. Focusable false keeps these headers out of
            // keyboard focus.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(TextBlock)), "plate-header"),
                Setters =
                {
                    new Setter { Property = Layoutable.WidthProperty, Value = 80d },
                    new Setter { Property = Layoutable.HeightProperty, Value = 40d },
                    new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(4, 4, 4, 4) },
                    new Setter { Property = TextBlock.PaddingProperty, Value = new Thickness(2, 13, 2, 13) },
                    new Setter { Property = TextBlock.TextTrimmingProperty, Value = TextTrimming.CharacterEllipsis },
                    new Setter { Property = ToolTip.TipProperty, Value = TextTip() },
                    new Setter { Property = InputElement.FocusableProperty, Value = false }
                }
            });

            // A row-header TextBlock is 140 units wide with no margin. The row-header Button rule
            // below reaches the same outer width: 132 + 4 + 4 = 140.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(TextBlock)), "row-header"),
                Setters =
                {
                    new Setter { Property = Layoutable.WidthProperty, Value = 140d },
                    new Setter { Property = Layoutable.HeightProperty, Value = 20d },
                    new Setter { Property = TextBlock.PaddingProperty, Value = new Thickness(10, 2, 2, 2) }
                }
            });

            // Right-aligned text in a 100-unit width. The 16-unit right padding keeps digits off
            // the edge. Trimmed values keep their full text in the self-bound tooltip. This width
            // matches the 100 of the column-header button and the 92 + 4 + 4 = 100 of a data
            // button.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(TextBlock)), "data"),
                Setters =
                {
                    new Setter { Property = Layoutable.WidthProperty, Value = 100d },
                    new Setter { Property = Layoutable.HeightProperty, Value = 20d },
                    new Setter { Property = TextBlock.PaddingProperty, Value = new Thickness(0, 0, 16, 0) },
                    new Setter { Property = TextBlock.TextAlignmentProperty, Value = TextAlignment.Right },
                    new Setter { Property = TextBlock.TextTrimmingProperty, Value = TextTrimming.CharacterEllipsis },
                    new Setter { Property = ToolTip.TipProperty, Value = TextTip() }
                }
            });

            // The same class name as the TextBlock rule above, but a separate rule, since each
            // selector also requires its control type. Its 132-unit width plus 4-unit margins on
            // each side gives an outer width of 140.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Button)), "row-header"),
                Setters =
                {
                    new Setter { Property = Layoutable.WidthProperty, Value = 132d },
                    new Setter { Property = Layoutable.HeightProperty, Value = 40d },
                    new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(4, 4, 4, 4) },
                    new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(10, 2, 2, 2) },
                    new Setter { Property = InputElement.FocusableProperty, Value = false }
                }
            });

            // Column headers are 100 units wide and cannot take focus. The nested rule pushes any
            // TextBlock inside the header to the right and centers it vertically, lining it up
            // with right-aligned data below.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Button)), "column-header"),
                Setters =
                {
                    new Setter { Property = Layoutable.WidthProperty, Value = 100d },
                    new Setter { Property = InputElement.FocusableProperty, Value = false },
                    new Setter { Property = TemplatedControl.ForegroundProperty, Value = Resource("Blue/600") }
                },
                Children =
                {
                    new Style
                    {
                        // Alignment is set on the descendant TextBlock rather than through the
                        // button's content alignment. This only has an effect when the header's
                        // content contains a TextBlock.
                        Selector = Selectors.OfType(Selectors.Descendant(Selectors.Nesting(null)), typeof(TextBlock)),
                        Setters =
                        {
                            new Setter { Property = Layoutable.HorizontalAlignmentProperty, Value = HorizontalAlignment.Right },
                            new Setter { Property = Layoutable.VerticalAlignmentProperty, Value = VerticalAlignment.Center }
                        }
                    }
                }
            });

            // Data buttons are 92 by 40 with 4-unit margins, so each takes 100 by 48 of layout
            // space. Like column headers, their TextBlock content is pushed right and vertically
            // centered.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Button)), "data"),
                Setters =
                {
                    new Setter { Property = Layoutable.WidthProperty, Value = 92d },
                    new Setter { Property = Layoutable.HeightProperty, Value = 40d },
                    new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(4, 4, 4, 4) }
                },
                Children =
                {
                    new Style
                    {
                        // Matches any TextBlock under the data button, including one created
                        // inside its template.
                        Selector = Selectors.OfType(Selectors.Descendant(Selectors.Nesting(null)), typeof(TextBlock)),
                        Setters =
                        {
                            new Setter { Property = Layoutable.HorizontalAlignmentProperty, Value = HorizontalAlignment.Right },
                            new Setter { Property = Layoutable.VerticalAlignmentProperty, Value = VerticalAlignment.Center }
                        }
                    }
                }
            });

            // Cell buttons stretch to fill their slot. They carry a 2-unit border whose brush is
            // bound to IsManualFailed on the button's data context. The resource
            // ManualFailToBorderBrushConverter must implement IValueConverter, or the cast fails
            // while this rule is being built.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Button)), "cell"),
                Setters =
                {
                    new Setter { Property = Layoutable.HorizontalAlignmentProperty, Value = HorizontalAlignment.Stretch },
                    new Setter { Property = Layoutable.VerticalAlignmentProperty, Value = VerticalAlignment.Stretch },
                    new Setter { Property = TemplatedControl.BorderThicknessProperty, Value = new Thickness(2, 2, 2, 2) },
                    new Setter
                    {
                        Property = TemplatedControl.BorderBrushProperty,
                        Value = new Binding("IsManualFailed")
                        {
                            Converter = (IValueConverter)Resource("ManualFailToBorderBrushConverter")
                        }
                    }
                },
                Children =
                {
                    new Style
                    {
                        // Text inside a cell is trimmed with an ellipsis and exposes its full text
                        // through the self-bound tooltip. ShowOnDisabled lets that tooltip appear
                        // even when the cell button is disabled.
                        Selector = Selectors.OfType(Selectors.Descendant(Selectors.Nesting(null)), typeof(TextBlock)),
                        Setters =
                        {
                            new Setter { Property = TextBlock.TextTrimmingProperty, Value = TextTrimming.CharacterEllipsis },
                            new Setter { Property = ToolTip.ShowOnDisabledProperty, Value = true },
                            new Setter { Property = ToolTip.TipProperty, Value = TextTip() }
                        }
                    },
                    new Style
                    {
                        Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":disabled")), typeof(ContentPresenter)), "PART_ContentPresenter"),
                        Setters =
                        {
                            new Setter
                            {
                                // While the cell is disabled, the template's PART_ContentPresenter
                                // background comes from IsAutoFailed on the data context, through
                                // AutoFailedBackgroundConverter. The binding is declared on a
                                // ContentPresenter inside the template.
                                Property = ContentPresenter.BackgroundProperty,
                                Value = new Binding("IsAutoFailed")
                                {
                                    Converter = (IValueConverter)Resource("AutoFailedBackgroundConverter")
                                }
                            }
                        }
                    },
                    new Style
                    {
                        Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":pointerover")), typeof(ContentPresenter)), "PART_ContentPresenter"),
                        Setters =
                        {
                            new Setter { Property = ContentPresenter.BackgroundProperty, Value = Resource("Blue/400") },
                            new Setter { Property = ContentPresenter.ForegroundProperty, Value = Resource("White") }
                        }
                    }
                }
            });

            // Foreground and background are both computed from several data-context flags. A
            // MultiBinding hands its converter the values in the order the bindings are listed.
            // Here the order is IsSelected, IsAutoFailed and, for the background, IsManualFailed
            // and IsWarned. Reordering or inserting bindings changes what each converter index
            // receives.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Button)), "assay"),
                Setters =
                {
                    new Setter
                    {
                        // The foreground takes IsSelected and IsAutoFailed only. It uses the same
                        // AutoFailedForegroundConverter as the sample rule, so changing that
                        // converter's expected input count affects both rules.
                        Property = TemplatedControl.ForegroundProperty,
                        Value = new MultiBinding
                        {
                            Converter = (IMultiValueConverter)Resource("AutoFailedForegroundConverter"),
                            Bindings =
                            {
                                new Binding("IsSelected"),
                                new Binding("IsAutoFailed")
                            }
                        }
                    },
                    new Setter
                    {
                        Property = TemplatedControl.BackgroundProperty,
                        Value = new MultiBinding
                        {
                            Converter = (IMultiValueConverter)Resource("AssayBackgroundConverter"),
                            Bindings =
                            {
                                new Binding("IsSelected"),
                                new Binding("IsAutoFailed"),
                                new Binding("IsManualFailed"),
                                new Binding("IsWarned")
                            }
                        }
                    }
                }
            });

            // Same layout of bindings as the assay rule. The background MultiBinding adds
            // SampleType as a fifth value after the four flags and goes to
            // SampleBackgroundConverter instead.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Button)), "sample"),
                Setters =
                {
                    new Setter
                    {
                        // Identical foreground binding to the assay rule: IsSelected then
                        // IsAutoFailed into AutoFailedForegroundConverter.
                        Property = TemplatedControl.ForegroundProperty,
                        Value = new MultiBinding
                        {
                            Converter = (IMultiValueConverter)Resource("AutoFailedForegroundConverter"),
                            Bindings =
                            {
                                new Binding("IsSelected"),
                                new Binding("IsAutoFailed")
                            }
                        }
                    },
                    new Setter
                    {
                        Property = TemplatedControl.BackgroundProperty,
                        Value = new MultiBinding
                        {
                            Converter = (IMultiValueConverter)Resource("SampleBackgroundConverter"),
                            Bindings =
                            {
                                new Binding("IsSelected"),
                                new Binding("IsAutoFailed"),
                                new Binding("IsManualFailed"),
                                new Binding("IsWarned"),
                                new Binding("SampleType")
                            }
                        }
                    }
                }
            });

            // The data-point foreground takes four flags in the order IsSelected, IsAutoFailed,
            // IsManualFailed, IsMissing. The background takes those four plus IsOutOfBounds as a
            // fifth. Each goes to its own DataPoint converter, which reads the values by this
            // position.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Button)), "data-point"),
                Setters =
                {
                    new Setter
                    {
                        // The foreground reads four inputs, and the IsOutOfBounds flag feeds only
                        // the background, so out-of-bounds points can change fill without changing
                        // text color.
                        Property = TemplatedControl.ForegroundProperty,
                        Value = new MultiBinding
                        {
                            Converter = (IMultiValueConverter)Resource("DataPointForegroundConverter"),
                            Bindings =
                            {
                                new Binding("IsSelected"),
                                new Binding("IsAutoFailed"),
                                new Binding("IsManualFailed"),
                                new Binding("IsMissing")
                            }
                        }
                    },
                    new Setter
                    {
                        Property = TemplatedControl.BackgroundProperty,
                        Value = new MultiBinding
                        {
                            Converter = (IMultiValueConverter)Resource("DataPointBackgroundConverter"),
                            Bindings =
                            {
                                new Binding("IsSelected"),
                                new Binding("IsAutoFailed"),
                                new Binding("IsManualFailed"),
                                new Binding("IsMissing"),
                                new Binding("IsOutOfBounds")
                            }
                        }
                    }
                }
            });

            // Matches the ContentPresenters that are direct children of an ItemsControl with the
            // spreadsheet-alternating class. NthChild(2, 0) selects positions 2n, that is the 2nd,
            // 4th, 6th and so on, counted from 1. Those rows get Alpha/100.
            rootInstance.Add(new Style
            {
                Selector = Selectors.NthChild(Selectors.OfType(Selectors.Child(Selectors.Class(Selectors.OfType(null, typeof(ItemsControl)), "spreadsheet-alternating")), typeof(ContentPresenter)), 2, 0),
                Setters =
                {
                    new Setter { Property = ContentPresenter.BackgroundProperty, Value = Resource("Alpha/100") }
                }
            });

            // NthChild(2, 1) selects positions 2n + 1, that is the 1st, 3rd, 5th and so on.
            // Together with the rule above, every child gets exactly one of the two backgrounds. A
            // lone item, at position 1, gets Background.
            rootInstance.Add(new Style
            {
                Selector = Selectors.NthChild(Selectors.OfType(Selectors.Child(Selectors.Class(Selectors.OfType(null, typeof(ItemsControl)), "spreadsheet-alternating")), typeof(ContentPresenter)), 2, 1),
                Setters =
                {
                    new Setter { Property = ContentPresenter.BackgroundProperty, Value = Resource("Background") }
                }
            });

            // Help-text banners are capped at 150 units high and do not take keyboard focus.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(CustomBanner)), "help-text"),
                Setters =
                {
                    new Setter { Property = Layoutable.MaxHeightProperty, Value = 150d },
                    new Setter { Property = InputElement.FocusableProperty, Value = false }
                }
            });

            // Reaches into a help-text banner and rounds any Border with the toast-neutral class
            // to a 4-unit radius. Banners without the help-text class are not affected.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(Selectors.Descendant(Selectors.Class(Selectors.OfType(null, typeof(CustomBanner)), "help-text")), typeof(Border)), "toast-neutral"),
                Setters =
                {
                    new Setter { Property = Border.CornerRadiusProperty, Value = new CornerRadius(4, 4, 4, 4) }
                }
            });

            // Inside help-text banners, the ContentControl with the toastIcon class is pinned to
            // the top with a 16-unit margin on every side. A multi-line message keeps its icon at
            // the first line instead of centered.
            rootInstance.Add(new Style
            {
                Selector = Selectors.Class(Selectors.OfType(Selectors.Descendant(Selectors.Class(Selectors.OfType(null, typeof(CustomBanner)), "help-text")), typeof(ContentControl)), "toastIcon"),
                Setters =
                {
                    new Setter { Property = Layoutable.VerticalAlignmentProperty, Value = VerticalAlignment.Top },
                    new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(16, 16, 16, 16) }
                }
            });
        }
    }
}

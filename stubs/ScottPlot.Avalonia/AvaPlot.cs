// Stand-in for ScottPlot.Avalonia's AvaPlot: the served ScottPlot.Avalonia 5.1.59 needs Avalonia 12, which this
// program cannot load. This Avalonia 11 control hosts a ScottPlot 5.1.59 core Plot, renders it with Skia into a
// WriteableBitmap drawn in Render (again on every size change and Refresh()), and feeds mouse input to the core's
// UserInputProcessor so its default pan/zoom responses (and IsEnabled / DoubleLeftClickBenchmark) work.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Threading;
using ScottPlot.Interactivity;
using ScottPlot.Interactivity.UserActions;
using SkiaSharp;

namespace ScottPlot.Avalonia;

public class AvaPlot : Control, IPlotControl
{
    private WriteableBitmap? _bitmap;

    public AvaPlot()
    {
        ClipToBounds = true;
        Plot = new Plot();
        Multiplot = new Multiplot(Plot);
        UserInputProcessor = new UserInputProcessor(this);
    }

    public Plot Plot { get; private set; }
    public IMultiplot Multiplot { get; set; }
    public UserInputProcessor UserInputProcessor { get; }
    public IPlotMenu? Menu { get; set; }
    public GRContext? GRContext => null;
    public float DisplayScale { get; set; } = 1;

    public void Refresh()
    {
        if (Dispatcher.UIThread.CheckAccess()) InvalidateVisual();
        else Dispatcher.UIThread.Post(InvalidateVisual);
    }

    public void Reset() => Reset(new Plot());

    public void Reset(Plot plot)
    {
        Plot.Dispose();
        Plot = plot;
        Multiplot = new Multiplot(plot);
        Refresh();
    }

    public void ShowContextMenu(Pixel position) { }

    public float DetectDisplayScale() => 1; // the plot is drawn in logical pixels; Render scales to the device.

    public void SetCursor(ScottPlot.Cursor cursor) =>
        Cursor = new global::Avalonia.Input.Cursor(Enum.Parse<StandardCursorType>(cursor.ToString()));

    public override void Render(DrawingContext context)
    {
        double scaling = TopLevel.GetTopLevel(this)?.RenderScaling ?? 1;
        int width = (int)Math.Ceiling(Bounds.Width * scaling), height = (int)Math.Ceiling(Bounds.Height * scaling);
        if (width < 1 || height < 1) return;

        if (_bitmap is null || _bitmap.PixelSize.Width != width || _bitmap.PixelSize.Height != height)
        {
            _bitmap?.Dispose();
            _bitmap = new WriteableBitmap(new global::Avalonia.PixelSize(width, height), new Vector(96 * scaling, 96 * scaling),
                global::Avalonia.Platform.PixelFormat.Bgra8888, AlphaFormat.Premul);
        }

        using (var buffer = _bitmap.Lock())
        {
            var info = new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Premul);
            using var surface = SKSurface.Create(info, buffer.Address, buffer.RowBytes);
            surface.Canvas.Clear(SKColors.Transparent);
            surface.Canvas.Scale((float)scaling);
            Multiplot.Render(surface.Canvas, new PixelRect(new PixelSize((float)Bounds.Width, (float)Bounds.Height)));
            surface.Canvas.Flush();
        }

        context.DrawImage(_bitmap, new Rect(Bounds.Size));
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        var pixel = ToPixel(e);
        var kind = e.GetCurrentPoint(this).Properties.PointerUpdateKind;
        UserInputProcessor.Process(kind switch
        {
            PointerUpdateKind.RightButtonPressed => new RightMouseDown(pixel),
            PointerUpdateKind.MiddleButtonPressed => new MiddleMouseDown(pixel),
            _ => new LeftMouseDown(pixel),
        });
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        var pixel = ToPixel(e);
        UserInputProcessor.Process(e.InitialPressMouseButton switch
        {
            global::Avalonia.Input.MouseButton.Right => new RightMouseUp(pixel),
            global::Avalonia.Input.MouseButton.Middle => new MiddleMouseUp(pixel),
            _ => new LeftMouseUp(pixel),
        });
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        UserInputProcessor.Process(new MouseMove(ToPixel(e)));
    }

    protected override void OnPointerWheelChanged(PointerWheelEventArgs e)
    {
        base.OnPointerWheelChanged(e);
        var pixel = ToPixel(e);
        UserInputProcessor.Process(e.Delta.Y > 0 ? new MouseWheelUp(pixel) : new MouseWheelDown(pixel));
    }

    private Pixel ToPixel(PointerEventArgs e)
    {
        var p = e.GetPosition(this);
        return new Pixel((float)p.X, (float)p.Y);
    }
}

using Lorlemex.Signature.Desktop.ViewModels;

namespace Lorlemex.Signature.Desktop.Controls;

/// <summary>
/// 底部 StatusBar 視圖控件，提供程式版本號、當前 normalization 方法等資訊的顯示
/// </summary>
public partial class BottomBarView : MainViewComponent
{
    /// <summary>
    /// 建構子，初始化 BottomBarView 並設定 DataContext
    /// </summary>
    public BottomBarView()
    {
        // Set before InitializeComponent so the Version and NormalizationMethodName reflection
        // bindings resolve against this view model when loading.
        DataContext = App.GetService<BottomBarViewModel>();
        InitializeComponent();
    }
}

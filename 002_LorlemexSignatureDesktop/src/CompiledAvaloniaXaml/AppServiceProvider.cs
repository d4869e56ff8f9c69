using global::System;
using global::System.Collections.Generic;
using global::Avalonia;
using global::Avalonia.Markup.Xaml;
using global::Avalonia.Markup.Xaml.XamlIl.Runtime;
namespace CompiledAvaloniaXaml
{
    /// <summary>
    /// The service provider the compiled style and help-text code (AppXaml) gets in place of the XAML
    /// loader's: StaticResource keys resolve through the application (its resources, then its
    /// styles, where the Verity theme's brushes are), and deferred templates take the application
    /// as their root.
    /// </summary>
    public sealed class AppServiceProvider(Application application) : IServiceProvider, IAvaloniaXamlIlParentStackProvider, IRootObjectProvider
    {
        public IEnumerable<object> Parents => [application];

        public object RootObject => application;

        public object IntermediateRootObject => application;

        public object? GetService(Type serviceType) =>
            serviceType == typeof(IAvaloniaXamlIlParentStackProvider) || serviceType == typeof(IRootObjectProvider) ? this : null;
    }
}

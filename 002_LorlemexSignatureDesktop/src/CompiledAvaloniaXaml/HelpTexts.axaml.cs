using global::System;
using global::Avalonia.Controls;
using global::Avalonia.Markup.Xaml.XamlIl.Runtime;
#nullable disable
namespace CompiledAvaloniaXaml
{
    public partial class mn
    {
        /// <summary>
        /// Adds the help texts that exist only as compiled builders (SampleQcHelpText, built by
        /// XamlClosure_13) to a dictionary. Each lookup builds a new control, because one control can
        /// only be shown in one view at a time.
        /// </summary>
        public static unsafe void AddHelpTexts(IServiceProvider serviceProvider, ResourceDictionary rootInstance)
        {
            rootInstance.AddNotSharedDeferred("SampleQcHelpText",
                XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)&XamlClosure_13.Build_1, serviceProvider));
        }
    }
}

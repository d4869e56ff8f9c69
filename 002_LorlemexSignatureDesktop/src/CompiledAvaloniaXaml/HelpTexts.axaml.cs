using global::System;
using global::Avalonia.Controls;
using global::Avalonia.Markup.Xaml.XamlIl.Runtime;
#nullable disable
namespace CompiledAvaloniaXaml
{
    public partial class AppXaml
    {
        /// <summary>
        /// Adds the help texts that exist only as compiled builders (SampleQcHelpText) to a
        /// dictionary. Each lookup builds a new control, because one control can only be shown in
        /// one view at a time.
        /// </summary>
        public static unsafe void AddHelpTexts(IServiceProvider serviceProvider, ResourceDictionary rootInstance)
        {
            rootInstance.AddNotSharedDeferred("SampleQcHelpText",
                XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)&SampleQcHelpText.Build, serviceProvider));
        }
    }
}

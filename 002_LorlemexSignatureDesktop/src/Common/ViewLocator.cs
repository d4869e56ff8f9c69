/*
 * Maps view models to views by naming convention for Avalonia data templates.
 */
using System;

using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Lorlemex.Signature.Desktop.ViewModels;

namespace Lorlemex.Signature.Desktop.Common;

/// <summary>
/// Given a view model, returns the corresponding view if possible.
/// </summary>
public class ViewLocator : IDataTemplate
{
    public Control Build(object data)
    {
        // Every "ViewModel" in the assembly-qualified name is replaced, namespace included:
        // Lorlemex.Signature.Desktop.ViewModels.LauncherViewModel becomes
        // Lorlemex.Signature.Desktop.Views.LauncherView.
        string name = data.GetType()!.AssemblyQualifiedName!.Replace("ViewModel", "View");
        var type = Type.GetType(name);

        if (type != null)
        {
            // The view needs a public parameterless constructor; when Type.GetType finds nothing,
            // a TextBlock shows the name that was searched.
            return (Control)Activator.CreateInstance(type)!;
        }

        return new TextBlock { Text = "Not Found: " + name };
    }

    /// <summary>
    /// Accepts view models from either of the two ViewModelBase hierarchies.
    /// </summary>
    public bool Match(object data) => data is ViewModelBase or Verity.Controls.Plots.ViewModelBase;
}

/*
 * Base control whose GetDataContext casts DataContext to T, throwing InvalidOperationException on
 * null and InvalidCastException on another type.
 */
using System;

using Avalonia.Controls;

namespace Lorlemex.Signature.Desktop.Views;

public abstract class ViewBase : UserControl
{
    protected T GetDataContext<T>()
    {
        if (DataContext is null)
        {
            throw new InvalidOperationException(nameof(DataContext));
        }

        return (T)DataContext;
    }
}

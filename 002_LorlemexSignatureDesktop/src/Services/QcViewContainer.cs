/*
 * Holds the lazily created view model for one QC view, plus a public IsDirty flag; constructing it
 * with a view marks it dirty.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Desktop.ViewModels;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Lorlemex.Signature.Desktop.Services;

public partial class QcViewContainer : ObservableRecipient
{
    public bool IsDirty;

    [NotNull]
    [ObservableProperty]
    private Lazy<IApplicationView?>? _view;
    public QcViewContainer()
    {

    }
    public QcViewContainer(Lazy<IApplicationView?> view) : this()
    {
        View = view;
        IsDirty = true;
    }
}

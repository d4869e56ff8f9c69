/*
 * Base view model with an instance id and a dirty flag that triggers Refresh when the view gains
 * focus.
 */
using System.Threading.Tasks;

namespace Lorlemex.Signature.Desktop.ViewModels;

public abstract class ViewModelBase : ObservableRecipientWithValidation
{
    #region Public Fields

    public Guid InstanceId = Guid.NewGuid();

    #endregion

    #region Internal Fields

    /// <summary>
    /// Starts true so the first focus runs Refresh.
    /// </summary>
    internal bool IsDirty = true;

    #endregion

    #region Public Properties

    private bool _hasFocus;

    public bool HasFocus
    {
        get => _hasFocus; 
        set
        {
            _hasFocus = value;
            // Refresh runs only on gaining focus while dirty. The flag is then cleared, so later
            // focus changes do nothing until IsDirty is set again.
            if (_hasFocus && IsDirty)
            {
                Refresh();
                IsDirty = false;
            }
        }
    }

    #endregion

    #region Internal Methods

    internal virtual Task Refresh() => Task.CompletedTask;

    #endregion
}

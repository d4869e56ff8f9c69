using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Verity.Controls;

namespace Lorlemex.Signature.Desktop.Views;

public partial class OnBoardingNewProject_Step1View : ViewBase
{
    public OnBoardingNewProject_Step1View()
    {
        DataContextChanged += OnDataContextChanged;
        InitializeComponent();
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        if (IsInitialized && DataContext is not null)
        {
            InitProjectTypeStatus();
            // Restores the highlight for a type already chosen, e.g. when returning to this step
            // with an existing project.
            ProductType productType = ((OnBoardingNewProject_Step1ViewModel)DataContext).SelectedProjectType;
            if (productType != ProductType.None)
            {
                UpdateSelectedButton(SelectedButton(productType));
            }

            return;
        }

        if (IsInitialized == false)
        {
            // The view is not built yet, so named controls cannot be found; the handler reruns
            // once Initialized fires. Repeated calls while uninitialized keep a single subscription.
            Initialized -= OnInitializedRerun;
            Initialized += OnInitializedRerun;
            return;
        }
    }

    private void OnInitializedRerun(object? sender, EventArgs e)
    {
        Initialized -= OnInitializedRerun;
        OnDataContextChanged(this, e);
    }

    private void InitProjectTypeStatus()
    {
        // Step 1: Determine which product types are available.
        var availablePanelTypes = ((OnBoardingNewProject_Step1ViewModel)DataContext).AvailablePanelTypes();
        foreach (ProductType productType in availablePanelTypes)
        {
            // Step 1a: Find a View for the product to be enabled.
            var border = this.FindControl<Border>($"{productType}");
            EnableProjectType(border);
        }
    }

    /// <summary>
    /// Enabling the product type for the user.
    /// </summary>
    /// <param name="border">A Border control for a certain ProductType.</param>
    private void EnableProjectType(Border border)
    {
        // Step 1: Enable the Product Type.
        border.Classes.Remove("disabled");
        // The "productype" class drives the pointer-over and selected styles; borders that keep
        // "disabled" stay white on hover and never get a click handler.
        border.Classes.Add("productype");

        // Step 2: Enable the button for the Product Type.
        var button = (Button)border.GetLogicalChildren()
            .Where(c => c.GetType() == typeof(Button))
            .First();
        button.Classes.Remove("disabled");
        // The handler is removed before it is added, so repeated initialization keeps a single
        // subscription.
        button.Click -= UpdateSelectedProjectTypeUi;
        button.Click += UpdateSelectedProjectTypeUi;
        button.Classes.Add("productype");

        // Step 3: Enable the Icon for the Product Type.
        var stackPanel = button.GetLogicalChildren()
            .Where(c => c.GetType() == typeof(StackPanel))
            .First();
        // Relies on the icon being the first child of the StackPanel; the cast throws if another
        // control comes first.
        var icon = (IconBase)stackPanel.GetLogicalChildren().First();
        if (icon is not null)
        {
            icon.Opacity = 1;
        }

        // Step 4: Enable the text for the Product Type.
        var textBlock = (TextBlock)stackPanel.GetLogicalChildren()
            .Where(c => c.GetType() == typeof(TextBlock))
            .First();
        textBlock.Classes.Remove("disabled");
        textBlock.Classes.Add("productype");
    }

    private Button SelectedButton(ProductType type)
    {
        // Any product type without a button here, including Unassigned, throws.
        return type switch
        {
            ProductType.Flex => FlexButton,
            ProductType.Focus => FocusButton,
            ProductType.Target48 => Target48Button,
            ProductType.Target96 => Target96Button,
            _ => throw new NotImplementedException(),
        };
    }

    private ProductType GetProductType(Button button)
    {
        // Keys are the x:Name values of the buttons in the XAML; renaming a button there breaks
        // this mapping.
        return button.Name switch
        {
            "FlexButton" => ProductType.Flex,
            "FocusButton" => ProductType.Focus,
            "Target48Button" => ProductType.Target48,
            "Target96Button" => ProductType.Target96,
            _ => throw new NotImplementedException(),
        };
    }

    /// <summary>
    /// Button click for back.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The routed event args.</param>
    private async void Back(object sender, RoutedEventArgs e)
    {
        // The top level is expected to be an OnBoardingView; the cast throws otherwise.
        var onBoardingView = (OnBoardingView)TopLevel.GetTopLevel(this);

        // Step 1: Ask the user if they want to go back to welcome view (and discard changes in the current view).
        if (await onBoardingView!.IsDiscardProjectCancellationRequested())
        {
            // The user cancelled the "go back => discard" action.
            return;
        }

        // Step 2: Go back to the welcome view.
        var toastMessage = new ToastMessage(
            "Project creation cancelled.",
            AlertType.Information);
        // Going back discards the unsaved project, so the toast reports it as cancelled.
        onBoardingView.GoToWelcomeWindow(toastMessage);
    }

    /// <summary>
    /// The event handler for clicking a button with a different Product Type 
    /// than the current selection.
    /// </summary>
    /// <param name="sender">The calling Button.</param>
    /// <param name="e">The RoutedEventArgs.</param>
    private async void UpdateSelectedProjectTypeUi(object? sender, RoutedEventArgs e)
    {
        var currentWindow = (OnBoardingView)TopLevel.GetTopLevel(this);

        // Step 0a: Check whether a project has been created.
        var projectCreated = currentWindow.IsProjectCreated();

        // Step 0b: If the project has been created, ask the user if they wish to 
        // re-initiate all workflow list steps.
        if (projectCreated == true)
        {
            // The flag is reused: after this call true means the user declined the type change.
            projectCreated = await currentWindow.IsProductTypeChangeCancellationRequested();
        }

        if (projectCreated == true)
        {
            // Step 1: The change is cancelled.
            return;
        }

        // Step 2: Project created has been Cancelled, or the creation of a Project has not yet been created.
        // Step 2a: Update the Product Type on the ViewModel.
        ((OnBoardingNewProject_Step1ViewModel)DataContext!).ProjectTypeClicked(GetProductType((Button)sender!));

        // Step 2b: Update the Product Type View.
        UpdateSelectedButton(sender);
    }

    private static void UpdateSelectedButton(object? sender)
    {
        // Step 1: Validate sender.
        var senderButton = (Button)sender!;
        // Buttons of unavailable products keep the "disabled" class, so a stored type whose
        // product is no longer available is not highlighted.
        if (senderButton.Classes.Contains("disabled"))
        {
            // Disabled product clicked - Do Nothing.
            return;
        }

        // Step 2: Clear previous selected product type button.
        RemoveClassFromAllButtons(senderButton);

        // Step 2: Enable the selection of the corresponding product type button.
        senderButton.Classes.Add("selected");

        // Step 3: Highlight the selected button's "parent" border.
        ((Border)senderButton.Parent!).Classes.Add("selected");
    }

    private static void RemoveClassFromAllButtons(Button button)
    {
        // Step 1: Find the current product type selection(-s) and remove highlighting.
        foreach (Border border in button.Parent!.Parent!
            .GetLogicalChildren()
            .Where(c => c.GetType() == typeof(Border)))
        {
            // Step 1a: Remove highlighted selected product type border;
            border.Classes.Remove("selected");

            // If a selected selected prodcut type button has been in color, turn to default white color.
            if (border.Child.GetType() == typeof(Button))
            {
                ((Button)border.Child).Classes.Remove("selected");
            }
        }
    }
}

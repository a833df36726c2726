using CommunityToolkit.Mvvm.Input;
using EmbeddedUI.Services;
using Microsoft.Extensions.Localization;

namespace EmbeddedUI.ViewModels;

/// <summary>The view model for the 'Help' page.</summary>
public class HelpPageViewModel
{
    /// <summary>The route for this view model.</summary>
    public const string Route = "page:help";

    private readonly INavigationService _navigationService;

    /// <summary>The constructor of the HelpPageViewModel class.</summary>
    public HelpPageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer)
    {
        _navigationService = navigationService;
        // All texts are resolved once here, so a culture change after construction is not
        // reflected.
        ButtonCloseText = stringLocalizer.GetString("Button_Close");
        Title = stringLocalizer.GetString("HelpPage_Title");
        Message = stringLocalizer.GetString("HelpPage_CommandLineArguments");
        CloseCommand = new RelayCommand(Close);
    }

    /// <summary>Gets the localized text for the button.</summary>
    public LocalizedString ButtonCloseText { get; }

    /// <summary>Gets the localized value.</summary>
    public LocalizedString Title { get; }

    /// <summary>Gets the localized value.</summary>
    public LocalizedString Message { get; }

    /// <summary>Gets the close command.</summary>
    public IRelayCommand CloseCommand { get; }

    /// <summary>
    /// Closes the whole wizard rather than navigating back to the page that opened help.
    /// </summary>
    private void Close() { _navigationService.Close(); }
}

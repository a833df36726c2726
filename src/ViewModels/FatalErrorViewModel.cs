using CommunityToolkit.Mvvm.Input;
using EmbeddedUI.Services;
using Microsoft.Extensions.Localization;

namespace EmbeddedUI.ViewModels;

/// <summary>The view model for the 'Fatal Error' page.</summary>
public class FatalErrorViewModel
{
    /// <summary>The route for this view model.</summary>
    public const string Route = "page:fatalerror";

    private readonly INavigationService _navigationService;

    /// <summary>
    /// Creates a new instance of a <see cref="FatalErrorViewModel"/>.
    /// Passing the last captured error message to the view.
    /// </summary>
    public FatalErrorViewModel(INavigationService navigationService, IStringLocalizerFactory stringLocalizerFactory, SetupApplicationInfo applicationInfo)
    {
        _navigationService = navigationService;

        // The factory is given empty base name and location, so every key below resolves against
        // the same default resource set.
        var stringLocalizer = stringLocalizerFactory.Create(string.Empty, string.Empty);

        // Cleanup runs get their own error title, and the message body is the same in both cases.
        Title = applicationInfo.IsCleanup ? stringLocalizer.GetString("FinishPage_CleanUpError") : stringLocalizer.GetString("FinishError_Title");
        // Built directly rather than looked up. The name is the key and the value is the captured
        // error text, flagged as not found so it is never treated as a translated resource.
        ErrorMessage = new LocalizedString("FinishError_Message", applicationInfo.LastError, resourceNotFound: true);
        ButtonCloseText = stringLocalizer["Button_Close"];
        CloseCommand = new RelayCommand(Close);
    }

    /// <summary>Gets the localized value.</summary>
    public LocalizedString Title { get; }

    /// <summary>Gets the localized value.</summary>
    public LocalizedString ErrorMessage { get; }

    /// <summary>Gets the localized value.</summary>
    public LocalizedString ButtonCloseText { get; }

    /// <summary>Gets the close command.</summary>
    public IRelayCommand CloseCommand { get; }

    /// <summary>
    /// Closing is the only way out of this page, and no navigation back is offered.
    /// </summary>
    private void Close() { _navigationService.Close(); }
}

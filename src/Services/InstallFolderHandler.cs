/*
 * Keeps the current install folder, starting at a folder named after the product under Program
 * Files, and passes every assigned folder to the installer as the InstallFolder property. Validate
 * only asks the injected validator and never touches Path. Assigning Path stores and forwards the
 * value without validating it.
 */
using EmbeddedUI.Models;
using Microsoft.Extensions.Logging;
using System;

namespace EmbeddedUI.Services
{
    /// <summary>
    /// Holds the install folder for the whole wizard and hands each new folder on to the
    /// installer.
    /// </summary>
    public class InstallFolderHandler : IInstallFolderHandler, IReadOnlyInstallFolder
    {
        private readonly IInstallFolderValidator _validator;
        private readonly SetInstallerProperty _setInstallerProperty;
        private readonly ILogger<InstallFolderHandler> _logger;
        private string _path;

        public InstallFolderHandler(IInstallFolderValidator validator, SetInstallerProperty setInstallerProperty, SetupApplicationInfo applicationInfo, ILogger<InstallFolderHandler> logger)
        {
            _validator = validator;
            _setInstallerProperty = setInstallerProperty;
            _logger = logger;
            // The default is not sent to the installer; only an assignment through Path calls
            // setInstallerProperty.
            _path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), applicationInfo.ProductName);
        }

        public string Path
        {
            get => _path;
            set
            {
                _logger.LogDebug("Install folder is '{0}'.", value);
                _path = value;
                // Each assignment calls the installer, even when the value is unchanged.
                _setInstallerProperty("InstallFolder", value);
            }
        }

        public ValidationResult Validate(string path) => _validator.ValidatePath(path);
    }
}

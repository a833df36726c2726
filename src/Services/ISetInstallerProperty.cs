/*
 * Delegate that sets a named installer property to a string value.
 */
namespace EmbeddedUI.Services
{
    public delegate void SetInstallerProperty(string property, string value);
}

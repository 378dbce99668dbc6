/*
 * Creates an option module from an implementation type name.
 */
using Renrador.Mobile.Core.OptionModules;

namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface IOptionModuleManager
    {
        IOptionModule Create(string implementationType);
    }
}

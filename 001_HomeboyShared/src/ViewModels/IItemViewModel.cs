/*
 * Marks a bindable view model with a fixed ID and a renameable name.
 */
using System.ComponentModel;

namespace Homeboy.Shared.ViewModels
{
    public interface IItemViewModel : INotifyPropertyChanged
    {
        string ID { get; }
        string Name { get; set; }
    }
}

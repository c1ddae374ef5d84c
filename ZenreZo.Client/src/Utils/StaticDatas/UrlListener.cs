using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;

namespace ZenreZo.Client.Utils.StaticDatas;

/// <summary>
/// Re-renders the layout after each navigation, so the shell follows the selected park.
/// </summary>
public class UrlListener : ComponentBase, IDisposable
{
    [Inject] private NavigationManager NavManager { get; set; } = null!;
    [CascadingParameter] public MainLayout? mainLayout { get; set; }

    protected override void OnInitialized() => NavManager.LocationChanged += OnLocationChanged;

    private void OnLocationChanged(object? sender, LocationChangedEventArgs e) => mainLayout?.ChangedState();

    public void Dispose() => NavManager.LocationChanged -= OnLocationChanged;
}

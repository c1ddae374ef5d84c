namespace ZenreZo.Client.Utils.StaticDatas;

/// <summary>
/// The park the main admin has opened.
/// </summary>
public static class StaticDatas
{
    public static string SelectedPark { get; private set; } = "";

    public static void SetPark(string park) => SelectedPark = park ?? "";

    public static void RemovePark() => SelectedPark = "";
}

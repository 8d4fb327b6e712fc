namespace NorviMex.Tools.UI
{
    /// <summary>The widget an entry of the in-game menu is shown with.</summary>
    public enum ImmersiveUI_IngameEventType
    {
        Button,
        Toggle,
        Slider,
        Text,
        Dropdown,
        Custom
    }
}

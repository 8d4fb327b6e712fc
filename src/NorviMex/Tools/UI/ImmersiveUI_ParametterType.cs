namespace NorviMex.Tools.UI
{
    /// <summary>The widget an option of the main menu is shown with.</summary>
    public enum ImmersiveUI_ParametterType
    {
        Toggle,
        Slider,
        TextField,
        Dropdown,
        Custom
    }
}

/// <summary>
/// Contract for objects that report and can switch an activated state.
/// </summary>
public interface IActivable
{
    bool IsActivated();
    void Activate();
    void Deactivate();
}

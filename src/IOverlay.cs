/// <summary>
/// Marks a popup that ViewManager shows over the current one without tracking it.
/// </summary>
public interface IOverlay
{
}

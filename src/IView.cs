/// <summary>
/// View contract matching IPopup: show, hide, active check and back handling.
/// </summary>
public interface IView
{
	void Show();
	void Hide();
	bool isActive();
	void Back();
}

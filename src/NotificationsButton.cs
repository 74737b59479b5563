/// <summary>
/// Toggle tied to ApplicationController.IsNotificationsEnabled, reading and writing that property
/// and subscribing OnStateChanged to OnNotificationStateChanged.
/// </summary>
public class NotificationsButton : ToggleButton
{
    public override bool GetState()
    {
        return Singleton<ApplicationController>.inst.IsNotificationsEnabled;
    }

    protected override void SetState(bool value)
    {
        Singleton<ApplicationController>.inst.IsNotificationsEnabled = value;
    }

    protected override void SubscribeStateChangedEvent()
    {
        Singleton<ApplicationController>.inst.OnNotificationStateChanged += OnStateChanged;
    }
}

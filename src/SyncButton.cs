/// <summary>
/// Binds the toggle to SyncController's sync flag: it reads and sets IsSyncEnabled and redraws the
/// switch when OnSyncStateChanged fires.
/// </summary>
public class SyncButton : ToggleButton
{
    public override bool GetState()
    {
        return Singleton<SyncController>.inst.IsSyncEnabled;
    }

    protected override void SetState(bool value)
    {
        Singleton<SyncController>.inst.IsSyncEnabled = value;
    }

    protected override void SubscribeStateChangedEvent()
    {
        Singleton<SyncController>.inst.OnSyncStateChanged += OnStateChanged;
    }
}

/// <summary>
/// Binds the toggle to AudioController's sound setting: it reads and writes the "sound" on/off
/// state and follows its change event to move the switch.
/// </summary>
public class SoundButton : ToggleButton
{
    public override bool GetState()
    {
        return Singleton<AudioController>.inst.GetOn("sound");
    }

    protected override void SetState(bool value)
    {
        Singleton<AudioController>.inst.OnOffSound(value);
    }

    protected override void SubscribeStateChangedEvent()
    {
        Singleton<AudioController>.inst.OnSounsStateChanged += OnStateChanged;
    }
}

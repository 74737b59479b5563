/// <summary>
/// Toggle tied to music: state is read from AudioController's "music" flag, set through OnOffMusic,
/// and tracked via OnMusicStateChanged.
/// </summary>
public class MusicButton : ToggleButton
{
	public override bool GetState()
    {
        return Singleton<AudioController>.inst.GetOn("music");
    }

    protected override void SetState(bool value)
    {
        Singleton<AudioController>.inst.OnOffMusic(value);
    }

    protected override void SubscribeStateChangedEvent()
    {
        Singleton<AudioController>.inst.OnMusicStateChanged += OnStateChanged;
    }
}

/// <summary>
/// The game's sound: the music playing (the board's own, musicSoundEventId, until another fades
/// in) and short stingers. The device's speaker is not here, so it keeps what it plays.
/// </summary>
public class SVSoundManager : SVSingletonBehaviour<SVSoundManager>
{
	public string musicSoundEventId
	{
		get { return "sndMusicMain"; }
	}

	public string PlayingMusic { get; private set; }

	public string LastStinger { get; private set; }

	public void FadeMusic(string soundEventId, float fadeRate)
	{
		PlayingMusic = soundEventId;
	}

	public void PlayStingerSoundEvent(string soundEventId, ProtoSoundGroup[] groups, float volume, float duration, bool loop = false, System.Action onComplete = null)
	{
		LastStinger = soundEventId;
		if (onComplete != null)
		{
			onComplete();
		}
	}
}

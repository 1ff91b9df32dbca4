using System.Collections;

/// <summary>
/// Where sounds get their audio sources from and run their fades and retriggers (AudioManager in
/// the game).
/// </summary>
public interface IAudioSourceProvider
{
	// A free source, or null when every source is busy.
	OwnedAudioSource GetAudioSource();

	ICoroutineWrapper StartCoroutine(IEnumerator routine);
	void StopCoroutine(ICoroutineWrapper coroutine);
}

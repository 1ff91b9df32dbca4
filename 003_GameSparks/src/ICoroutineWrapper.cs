/// <summary>
/// A handle to a running coroutine, handed out by IAudioSourceProvider.StartCoroutine and given
/// back to its StopCoroutine, so sound code can stop what it started without holding engine types.
/// </summary>
public interface ICoroutineWrapper
{
}

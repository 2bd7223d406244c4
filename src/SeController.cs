/*
 * Plays the game's sound effects through the AudioSource on the same GameObject. Awake caches that
 * source, and each named Play method passes one inspector-assigned clip to PlaySe. PlaySe hands
 * the clip to PlayOneShot, so several effects can sound at once on one source. Calls must come
 * after Awake, since the source is fetched there.
 */
using UnityEngine;

/// <summary>
/// 効果音をまとめて鳴らすクラス。各効果音はAudioSourceから一度だけ鳴らす。
/// </summary>
public class SeController : MonoBehaviour
{
    /// <summary>
    /// Set once in Awake. It stays null if the GameObject has no AudioSource, and then every PlaySe
    /// call throws a NullReferenceException.
    /// </summary>
    private AudioSource audioS;

    public AudioClip putSe;
    public AudioClip rotateSe;
    public AudioClip preEraseSe;
    public AudioClip eraseSe;
    public AudioClip breakobstSe;
    public AudioClip dynamiteSe;
    public AudioClip changeSe;
    public AudioClip moveSe;
    public AudioClip fallSe;
    public AudioClip exchangeSe;
    public AudioClip starSe;
    public AudioClip finishSe;
    public AudioClip failSe;
    public AudioClip damageSe;
    public AudioClip allEraseSe;

    private void Awake()
    {
        audioS = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Public so callers can play any clip that has no matching field. Each named method below just
    /// forwards its own clip here.
    /// </summary>
    public void PlaySe(AudioClip clip)
    {
        audioS.PlayOneShot(clip);
    }

    public void PlayPutSe()
    {
        PlaySe(putSe);
    }

    public void PlayRotateSe()
    {
        PlaySe(rotateSe);
    }

    public void PlayPreEraseSe()
    {
        PlaySe(preEraseSe);
    }

    public void PlayEraseSe()
    {
        PlaySe(eraseSe);
    }

    public void PlayBreakobstSe()
    {
        PlaySe(breakobstSe);
    }

    public void PlayDynamiteSe()
    {
        PlaySe(dynamiteSe);
    }

    public void PlayChangeSe()
    {
        PlaySe(changeSe);
    }

    public void PlayMoveSe()
    {
        PlaySe(moveSe);
    }

    public void PlayFallSe()
    {
        PlaySe(fallSe);
    }

    public void PlayExchangeSe()
    {
        PlaySe(exchangeSe);
    }

    public void PlayStarSe()
    {
        PlaySe(starSe);
    }

    public void PlayFinishSe()
    {
        PlaySe(finishSe);
    }

    public void PlayFailSe()
    {
        PlaySe(failSe);
    }

    public void PlayDamageSe()
    {
        PlaySe(damageSe);
    }

    public void PlayAllEraseSe()
    {
        PlaySe(allEraseSe);
    }
}

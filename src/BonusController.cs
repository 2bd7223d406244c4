/*
 * Plays either of two assigned clips as overlapping one-shots through the AudioSource found on the
 * same object in Start.
 */
using UnityEngine;

public class BonusController : MonoBehaviour
{
    private AudioSource audioS;

    public AudioClip bonusSe;
    public AudioClip bonusSe2;

    private void Start()
    {
        audioS = GetComponent<AudioSource>();
    }

    public void PlayBonusSe()
    {
        audioS.PlayOneShot(bonusSe);
    }

    public void PlayBonusTransSe()
    {
        audioS.PlayOneShot(bonusSe2);
    }
}

/*
 * Plays the assigned particle system, including its child systems, along with the all-erase sound
 * effect.
 */
using UnityEngine;

public class AllEraseEffect : MonoBehaviour
{
    public ParticleSystem ps;

    private SeController seC;

    private void Awake()
    {
        seC = FindObjectOfType<SeController>();
    }

    public void playPs()
    {
        ps.Play(true);
        seC.PlayAllEraseSe();
    }
}

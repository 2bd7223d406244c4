/*
 * Plays the jump sound clip through the scene's SeController whenever Jump is called.
 */
using UnityEngine;

public class NekoAnim : MonoBehaviour
{
	public AudioClip jumpClip;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

	public void Jump()
	{
		FindObjectOfType<SeController>().PlaySe(jumpClip);
	}
}

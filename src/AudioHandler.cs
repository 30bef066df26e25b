/*
 * Plays the button press and release clips as one-shots on one shared AudioSource through a static
 * Instance; Awake on a later copy destroys only that copy's component, not its GameObject.
 */
using UnityEngine;

public class AudioHandler : MonoBehaviour
{
    public static AudioHandler Instance { get; private set; }

    [SerializeField] AudioSource audioSource;
    [SerializeField] AudioClip buttonDownClip;
    [SerializeField] AudioClip buttonUpClip;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    public void PlayButtonDown()
    {
        audioSource.PlayOneShot(buttonDownClip);
    }

    public void PlayButtonUp()
    {
        audioSource.PlayOneShot(buttonUpClip);
    }
}

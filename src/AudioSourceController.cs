/*
 * Every frame, keeps the sibling AudioSource enabled exactly when the SFX controller reports sound
 * effects on; without a controller it leaves the source alone.
 */
using UnityEngine;

public class AudioSourceController : MonoBehaviour
{
    private AudioSource audioSource;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    void Start()
    {
    }

    void Update()
    {
        if ((SFXControllerScript.instance != null) && (audioSource.enabled != SFXControllerScript.instance.SFXEnabled()))
        {
            audioSource.enabled = SFXControllerScript.instance.SFXEnabled();
        }
    }
}

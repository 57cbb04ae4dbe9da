/*
 * Passes a clip to the shared SFX controller at this component's volume, and does nothing if the
 * clip or the controller is missing.
 */
using UnityEngine;

public class AnimatorAudioController : MonoBehaviour
{
    public float volume = 1.0f;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void PlaySound(AudioClip audio)
    {
        if ((SFXControllerScript.instance != null) && (audio != null))
        {
            SFXControllerScript.instance.PlaySound(audio, volume);
        }
    }
}

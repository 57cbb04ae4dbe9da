/*
 * A grid token that, when a ball enters its trigger, plays its sound, tells the scene's grid
 * controller it was collected and releases its grid entity.
 */
using UnityEngine;

public class CollectibleTokenScript : MonoBehaviour
{
    public GridEntityScript entity { get; private set; }
    public AudioClip collectSound;

    void Awake()
    {
        entity = GetComponent<GridEntityScript>();
    }

    void Start()
    {

    }

    void Update()
    {

    }

    void OnTriggerEnter(Collider collider)
    {
        BallScript ball = collider.gameObject.GetComponent<BallScript>();
        if (ball)
        {
            SFXControllerScript.instance.PlaySound(collectSound, 0.5f);
            GameSceneScript.instance.gridController.CollectedToken();

            entity.Release();  //remove token
        }
    }
}

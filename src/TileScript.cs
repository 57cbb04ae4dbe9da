/*
 * Runs a destructible grid tile that loses one health point per collision and is eliminated at
 * zero or below. OnCollisionEnter only lowers health and sets a flag, and the next Update turns
 * that flag into feedback: health text, every scale and colour animator, a new tint, and an impact
 * sound unless the grid controller forbids it. Reset readies a reused tile by zeroing its motion,
 * choosing a rotation and setting its health.
 */
using UnityEngine;
using UnityEngine.UI;

public class TileScript : MonoBehaviour {
	
	public AudioClip[] impactSound;
	public AudioClip[] explodeSound;
	
	public GameObject objectToFade;
	
	public int healthMultiplier = 1;
	public float minRotVelocity = 0.2f;
	
	public bool randomAxis = false;
	
	public Color colourHard = Color.white;
	public Color colourEasy = Color.white;
	
	/// <summary>
	/// Reset stores healthIn times healthMultiplier and each collision removes one, so healthIn 3
	/// with multiplier 2 takes six hits.
	/// </summary>
	public int health { get; private set; }
	
	public GridEntityScript entity { get; private set; }
	
	
	private Rigidbody rBody;
	Text text = null;
	
	private ScaleAnimatorScript[] scaleAnimators;
	private ColourAnimatorScript[] colourAnimators;
	
	private Material material;
	
	private bool impactLastFrame = false;
	
	// Use this for initialization
	void Awake () {
		entity = GetComponent<GridEntityScript>();
		text = GetComponentInChildren<Text>();
		rBody = GetComponent<Rigidbody>();
		scaleAnimators = GetComponentsInChildren<ScaleAnimatorScript>();
		colourAnimators = GetComponentsInChildren<ColourAnimatorScript>();
		
		if(objectToFade) {
			material = objectToFade.GetComponent<MeshRenderer>().material;
		} else {
			material = GetComponentInChildren<MeshRenderer>().material;
		}
	}
	
	void Start()
	{
		
	}
	
	void Update()
	{
		switch(entity.type)
		{
			case GridEntityScript.EType.SpinnerTile :
				// Spinners slower than minRotVelocity about y get that much extra spin in their
				// current direction, or in a random one when stopped.
				if(Mathf.Abs(rBody.angularVelocity.y) < minRotVelocity) { 
					float angDir = 0.0f;
					
					if(rBody.angularVelocity.y == 0) {
						angDir = Random.Range(0.0f, 1.0f) > 0.5f ? minRotVelocity : -minRotVelocity;
					} else if(rBody.angularVelocity.y > 0) {
						angDir = minRotVelocity;
					} else {
						angDir = -minRotVelocity;
					}
					
					rBody.AddRelativeTorque(Vector3.up*angDir, ForceMode.VelocityChange);
				}
				break;
		}
		
		if(impactLastFrame)
		{
			// Only positive health is shown, so the killing hit leaves the old number.
			if(health > 0) {
				text.text = health.ToString();
			}
		
			// Animate
			System.Array.ForEach(scaleAnimators, item => item.Play());
			System.Array.ForEach(colourAnimators, item => item.Play());

			UpdateColour();
			
			// Sound effects
			
			// Don't play sound if some other tile is being eliminated
			if(GameSceneScript.instance.gridController.CanPlayImpact()) {
				SFXControllerScript.instance.PlaySound(impactSound, 0.4f);
			}
			
			// Several collisions between frames each cost health but set one flag, giving one
			// round of feedback.
			impactLastFrame = false;
		}
	}
	

	void OnCollisionEnter(Collision collision)
	{
		health -= 1;
		impactLastFrame = true;
		
		// Destroy
		if(health <= 0) {
			Eliminate();
		}
	}
	
	public void Eliminate()
	{
		SFXControllerScript.instance.PlaySound(explodeSound, 0.4f);
		
		GameSceneScript.instance.TileEliminated(this);
		
		GameObject effect = GameSceneScript.instance.gridController.destructionEffectPool.GetFreeObject(false);
		// With no free pooled object the effect is skipped, but the tile is still released.
		if(effect)
		{
			OneShotEffectScript ose = effect.GetComponent<OneShotEffectScript>();
			ose.transform.position = transform.position;
			ose.GetControlledMaterial().SetColor("_Colour", material.GetColor("_Colour"));
			ose.Play();
			ose.fromPool = GameSceneScript.instance.gridController.destructionEffectPool;
		}
		
		entity.Release();
	}
	
	public void UpdateColour()
	{
		int minHealth = GameSceneScript.instance.gridController.GetMinHealth();
		int maxHealth = GameSceneScript.instance.gridController.GetMaxHealth();
		float range = maxHealth - minHealth;
		
		// The range is clamped to at least 10, so the branch below always runs: min 2 and max 5
		// give 10, not 3.
		range = Mathf.Max(range, 10.0f);
		
		float t = 1.0f;
		if(range > 0.0f) {
			// Integer division recovers unscaled health: health 6, multiplier 2 and max 5 give (5
			// - 3) / 10 = 0.2, near colourHard; Color.Lerp clamps t to 0..1.
			t = (maxHealth - health / healthMultiplier) / range;
		}
		
		Color bCol = Color.Lerp(colourHard, colourEasy, t);
		material.SetColor("_Colour", bCol);
	}
	
	public void Reset(GridScript fromGrid, ObjectPoolScript fromPool, int healthIn)
	{
		entity.Reset(fromGrid, fromPool);
		
		impactLastFrame = false;
		
		System.Array.ForEach(scaleAnimators, item => item.Stop());
		System.Array.ForEach(colourAnimators, item => item.Stop());
		
		if(rBody) {
			rBody.velocity = Vector3.zero;
			rBody.angularVelocity = Vector3.zero;
		}
		
		// set rotation
		if(entity.type == GridEntityScript.EType.SpinnerTile) {
			transform.localRotation = Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), Vector3.up);
		}
		else if(randomAxis) {
			transform.localRotation = Quaternion.LookRotation(Vector3Ext.RandomAxisVector(true, false, true));
		} else {
			transform.localRotation = Quaternion.identity;
		}
		
		
		health = healthIn*healthMultiplier;
		UpdateColour();
		text.text = health.ToString();
	}

}

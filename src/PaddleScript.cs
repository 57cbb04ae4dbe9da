/*
 * Slides a paddle along a line as wide as the grid and drives its Animator through a small state
 * machine. ResetPosition sets the two endpoints and centres the paddle. SetPosition and SetTDest
 * only set a target fraction, which each Update approaches at moveSpeed per second before placing
 * the paddle between the endpoints. SetState runs ExitState, applies the entry effects, then
 * records the state.
 */
using UnityEngine;
using UnityEngine.UI;

public class PaddleScript : MonoBehaviour {

	public Text textDisplay;
	
	public enum EState {
		Idle,
		Appear,
		Fire,
		Moving
	}
	
	private Animator animator;
	private EState state = EState.Idle;
	
	private Vector3 leftPos;
	private Vector3 rightPos;
	private float posT;
	private float destT;
	
	
	public float moveSpeed = 1.0f;
	
	void Awake() {
		animator = GetComponentInChildren<Animator>(true);
	}
	
	// Use this for initialization
	void Start () {
		SetState(EState.Idle);
	}
	
	// Update is called once per frame
	void Update () {
		
		UpdateState();
	}
	
	public void SetState(EState newState) {
		ExitState();
		switch(newState) {
			
		case EState.Appear:
			// Appear acts only on an inactive paddle; on a visible one it merely records the
			// state.
			if(!gameObject.activeSelf) {
				gameObject.SetActive(true);
				SetExclusiveTrigger("Appear");
			}
			break;
			
		case EState.Fire:
			SetExclusiveTrigger("Fire");
			break;
			
		case EState.Moving:
			break;
			
		case EState.Idle:
			gameObject.SetActive(false);
			break;
		}
		
		state = newState;
	}
	
	void UpdateState() {
		switch(state) {
			
		case EState.Idle:
		case EState.Appear:
		case EState.Fire:
		case EState.Moving:
			
			// Example: posT 0.5, destT 1, moveSpeed 1 and a 0.1 s frame give 0.6.
			posT = Mathf.MoveTowards(posT, destT, Time.deltaTime * moveSpeed);
			UpdatePosition();
			break;
		}
	}
	
	void ExitState() {
		switch(state) {
			case EState.Moving:
				break;
		}
	}
	
	/// <summary>
	/// Clearing both triggers keeps a stale pending one from firing after the requested one.
	/// </summary>
	void SetExclusiveTrigger(string trigger) {
		animator.ResetTrigger("Appear");
		animator.ResetTrigger("Fire");
		animator.SetTrigger(trigger);
	}
	
	void UpdatePosition(bool force = false) {
		
		Vector3 newPos = Vector3.Lerp(leftPos, rightPos, posT);
		transform.localPosition = newPos;
	}
	
	public bool IsMoving() {
		return destT != posT;
	}
	
	public void SetText(string textIn) {
		textDisplay.text = textIn;
	}
	
	public void ResetPosition(Vector3 destPositionIn)
	{
		float gridWidth = GameSceneScript.instance.gridController.grid.cellSize.x * GameSceneScript.instance.gridController.grid.numCells.x;
		float half = gridWidth * 0.5f;
		leftPos = destPositionIn + Vector3.left*half;
		rightPos = destPositionIn + Vector3.right*half;
		posT = 0.5f;
		SetTDest(posT);
		UpdatePosition(true);
	}
	
	public void SetPosition(Vector3 position)
	{
		// InverseLerp clamps, so an x beyond either endpoint pins the target to that end.
		float newT = Mathf.InverseLerp(leftPos.x, rightPos.x, position.x);
		SetTDest(newT);
	}
	
	public void SetTDest(float newT) {
		destT = newT;
	}
	
	public EState GetState() {
		return state;
	}
	
}

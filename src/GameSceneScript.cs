using UnityEngine;

/// <summary>
/// The game scene's controller and the game's start: the title waits for a press, then play goes
/// on until a tile reaches the bottom row; a rewarded video may buy one continue.
/// </summary>
public class GameSceneScript : MonoBehaviour {

	public static GameSceneScript instance { get; private set; }

	public enum EState {
		Title,
		Normal,
		End,
	}

	///One item per ball model, in the order of BallScript.models
	public enum EShopItem {
		Plain,
		Striped,
	}

	public GridControllerScript gridController;
	public int rowsToHardest = 100;								//Rows until Difficulty reaches 1

	private EState state = EState.Title;
	private int tilesBroken = 0;
	private bool gameOverPending = false;						//Game-over dialog waits for the continue dialog to close

	private void Awake() {
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
	}

	private void Start() {
		NewGame();
	}

	private void Update() {
		switch (state) {
			case EState.Title:
				if (Input.GetMouseButtonDown(0)) {
					tilesBroken = 0;
					GameControllerScript.instance.continueUsed = false;
					SetState(EState.Normal);
				}
				break;

			case EState.End:
				if (gameOverPending && AlertPanelScript.instance.state == AlertPanelScript.EState.Off) {
					gameOverPending = false;
					ShowGameOver();
				}
				break;
		}
	}

	public EState GetState() {
		return state;
	}

	public void SetState(EState newState) {
		state = newState;
	}

	///0 on the first row, 1 from rowsToHardest rows on
	public float Difficulty() {
		return Mathf.Clamp01((gridController.newTileHealth - gridController.startTileHealth) / (float)rowsToHardest);
	}

	public void SetGameOver() {
		state = EState.End;
		if (GameControllerScript.instance.IsContinueAllowed()) {
			AlertPanelScript.instance.Alert("CONTINUE?", "Watch a video to clear the lowest rows", ContinueWithVideo, DeclineContinue);
		} else {
			ShowGameOver();
		}
	}

	public void ResetContinue() {
		GameControllerScript.instance.continueUsed = false;
	}

	public void GenerateToken(Vector3 position, string label) {
		GameControllerScript.instance.AwardTokens(1, label);
	}

	public void TileEliminated(TileScript tile) {
		if (state == EState.Normal) {
			tilesBroken++;
		}
	}

	private void ContinueWithVideo() {
		AdControllerScript.instance.DisplayVideoAd(AdControllerScript.ERewardType.Continue);
	}

	///The panel fades off after this returns, so the game-over dialog follows once it is off
	private void DeclineContinue() {
		GameControllerScript.instance.continueUsed = true;
		gameOverPending = true;
	}

	private void ShowGameOver() {
		AlertPanelScript.instance.Alert("GAME OVER", "Row " + (gridController.newTileHealth - 1) + ", " + tilesBroken + " tiles broken", NewGame, null);
	}

	///Back to the title with a fresh grid
	private void NewGame() {
		state = EState.Title;
		gridController.Reset();
	}
}

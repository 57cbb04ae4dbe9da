using UnityEngine;

/// <summary>
/// The player's token total and the one continue a game may buy with a rewarded video.
/// </summary>
public class GameControllerScript : MonoBehaviour {

	public static GameControllerScript instance { get; private set; }

	public int tokens { get; private set; }
	public bool continueUsed { get; set; }						//Set by a continue, taken or declined; cleared by a new game and every 100th row

	private void Awake() {
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
	}

	public void AwardTokens(int amount, string label) {
		tokens += amount;
	}

	///Back to play, with the lowest rows cleared
	public void ContinueGame() {
		continueUsed = true;
		GameSceneScript.instance.SetState(GameSceneScript.EState.Normal);
		GameSceneScript.instance.gridController.ContinueGame();
	}

	public bool IsContinueAllowed() {
		return !continueUsed && AdControllerScript.instance.VideoAdReady();
	}
}

/// <summary>
/// Noof closes EIAPProducts and ESound, so its value equals the number of entries before it.
/// </summary>
public enum EIAPProducts
{
	Invalid = -1,
	NoAds = 0,
	
	Noof,
}

public enum ESound
{
	Click = 0,
	CollectToken,
	Noof,
}

public enum EMusic
{
	None = 0,
	TitleMusic,
	IngameMusic,
	StartupMusic,
}

public enum EGameState
{
	Invalid,
	Loading,
	Title,
	Ingame,
	LevelEnd,
	Shop,
	
	DramemexGames,
}

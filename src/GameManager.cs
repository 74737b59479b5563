/// <summary>
/// The circle game's entry and exit; its rounds are not part of this project.
/// </summary>
public class GameManager
{
	public static readonly GameManager Instance = new GameManager();

	public Level Level { get; private set; }

	public void EnterMainMenu()
	{
		Level = new Level();
	}

	public void HandleBack()
	{
		Singleton<CircleView>.inst.ToMainMenu();
	}
}

public class Level
{
	public Character Character = new Character();
}

public class Character
{
	public int Score;
}

/// <summary>
/// Modes handed to SpriteMake.SetActivity.
/// </summary>
public class UI_Type
{
	public class MakeSpriteMode
	{
		// Starts the painting anew, the case 0 of SpriteMake.SetActivityDelay.
		public const int BEGINING_3 = 0;
	}
}

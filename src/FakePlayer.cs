/// <summary>
/// Tutorial ghost of the player: it follows the player's angle and ring on the side it is given.
/// </summary>
public class FakePlayer : RingObject
{
	public void SetVisible(bool visible)
	{
		VisualBlock.SetActive(visible);
	}

	public override void UpdateRAObject()
	{
		AbstractPlayer player = Singleton<GameManager>.Instance.Player;
		if (player.ParentRing != ParentRing)
		{
			player.ParentRing.AttachToRing(this, false);
		}
		AnglePosition = player.AnglePosition;
		base.UpdateRAObject();
	}
}

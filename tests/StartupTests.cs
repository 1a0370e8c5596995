using UnityEngine;
using Xunit;

public class StartupTests
{
	[Fact]
	public void NewPlayerReachesTheMainMenuWithItsRooms()
	{
		Play play = new Play();
		play.ToMainMenu();
		string screen = play.Show();
		Assert.Equal(Singleton<InfoController>.Instance.GameInfo.Rooms.Length, Object.FindObjectsOfType<ScrollRoom>().Length);
		Assert.Contains("MainMenu", screen);
	}
}

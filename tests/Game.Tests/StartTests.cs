using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void J03_LogInFillsThePlayersState()
	{
		LogIn();
		Assert.True(NetworkRoutine.isInited);
		Assert.Equal(20000, Data.gold);
	}
}

// The player's state (Data): the rules the jobs rest on.
using MiniJSON2;
using Xunit;

public class DataTests : GameTest
{
	[Fact]
	public void LevelFromExpAtTheTablesEdges()
	{
		// exps[i] finishes level i + 1; the last level (exps.Length) keeps what is above it
		Data.exps = new[] { 100, 200, 300 };

		Data.SetPlayerLevel(0);
		Assert.Equal(1, Data.playerCurLevel);
		Assert.Equal(0, Data.PlayerCurExp);
		Data.SetPlayerLevel(99);
		Assert.Equal(1, Data.playerCurLevel);
		Assert.Equal(99, Data.PlayerCurExp);
		Data.SetPlayerLevel(100);
		Assert.Equal(2, Data.playerCurLevel);
		Assert.Equal(0, Data.PlayerCurExp);
		Data.SetPlayerLevel(299);
		Assert.Equal(2, Data.playerCurLevel);
		Assert.Equal(199, Data.PlayerCurExp);
		Data.SetPlayerLevel(300);
		Assert.Equal(3, Data.playerCurLevel);
		Assert.Equal(0, Data.PlayerCurExp);
		Data.SetPlayerLevel(5000);
		Assert.Equal(3, Data.playerCurLevel);
		Assert.Equal(4700, Data.PlayerCurExp);
	}

	[Fact]
	public void SignInKeysApplied()
	{
		server.State["Sign_num"] = 3;
		server.State["Is_signed"] = 1;
		LogIn();
		Assert.Equal(3, Data.Sign_num);
		Assert.True(Data.IsSigned);
		Assert.Equal(new[] { 4000, 500, 4001, 10, 4000, 1000, 3001, 1, 4000, 2000, 4001, 20, 4000, 5000 }, Data.signArr);

		// a reply with only some of the keys changes only those
		Data.ResolveSignInfo(new JSON { serialized = "{\"Sign_num\":4}" });
		Assert.Equal(4, Data.Sign_num);
		Assert.True(Data.IsSigned);
		Assert.Equal(14, Data.signArr.Length);
	}
}

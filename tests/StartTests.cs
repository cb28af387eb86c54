/*
 * Starts the whole game through Program.Main and checks that it returns 0, reaches the Tutorial,
 * reloads the cleared GameData tables, stores a server address, and that the shipped tables load.
 */
using GameDefination;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartRunsFromLogoToTutorial()
    {
        ClearGameData();
        Assert.Equal(0, Program.Main());
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        Assert.NotEmpty(GameData.Item);
        Assert.Equal("game-server.example", PlayerPrefs.GetString("ServerIp"));
    }

    [Fact]
    public void GameDataLoadsTheShippedTables()
    {
        Assert.Equal("炸彈", GameData.Item[1].name);
        Assert.NotEmpty(GameData.Spell);
        Assert.NotEmpty(GameData.Role);
        Assert.NotEmpty(GameData.ItemUseCondition);
    }
}

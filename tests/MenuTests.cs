using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void TitleMovesOnToWorldSelectWithOnePanelPerCave()
    {
        TestGame.Boot();
        TestGame.Do("wait 3", "press Return", "wait 1.5");
        Assert.Equal(UIController.State.InWorldSelect, UIController.GetInstance().currentState);
        int caves = WorldsInfo.Load().caves.Count(c => !CaveInfo.IsDevOnly(c.type) && c.name != "EventDungeon");
        Assert.Equal(caves, Object.FindObjectsOfType(typeof(WorldPanel)).Length);
        Assert.Contains("\"Japanese Garden\"", TestGame.Do("show"));
        Assert.Empty(Engine.Errors);
    }
}

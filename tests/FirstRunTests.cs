using UnityEngine;
using Xunit;

public class FirstRunTests
{
    [Fact]
    public void FirstRunSeedsStatsPricesAndVolumesAndAnUpgradeDoublesItsPrice()
    {
        TestGame.Fresh();
        Controller.Init();

        Assert.Equal(800, Controller.GetStrength());
        Assert.Equal(Controller.attackStartingValue, Controller.GetAttack());
        Assert.Equal(100, Controller.GetStrengthUpgradePrice());
        Assert.Equal(100, Controller.GetAttackUpgradePrice());
        Assert.Equal(0.8f, Controller.GetMusicValue());
        Assert.Equal(1f, Controller.GetSFXValue());

        Controller.UpdateStrength();

        Assert.Equal(820, Controller.GetStrength());
        Assert.Equal(200, Controller.GetStrengthUpgradePrice());
    }

    [Fact]
    public void InstantiatedPrefabStartsAndUpdatesInTheFrameLoop()
    {
        TestGame.Fresh();
        GameObject prefab = new GameObject("Effect").MakePrefab();
        prefab.AddComponent<destroyMe>().deathtimer = 1f;
        prefab.AddComponent<DestroyObject>().destroyDelay = 5f;
        prefab.GetComponent<DestroyObject>().destroyCallbackDelay = 0.5f;

        GameObject effect = Object.Instantiate(prefab);
        bool called = false;
        effect.GetComponent<DestroyObject>().onDestroyObject = () => called = true;

        Engine.Step(0.6f);
        Assert.True(called);
        Assert.True(effect);

        Engine.Step(0.6f);
        Assert.False(effect);
        Assert.True(prefab);
        Assert.Empty(Engine.Errors);
    }
}

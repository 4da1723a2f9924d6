/*
 * Checks the defaults that a fresh install's first Controller.Init stores: strength, attack, both
 * upgrade prices, music and SFX volume.
 */
using Xunit;

public class FirstRunTests
{
    [Fact]
    public void FirstRunSeedsStatsPricesAndVolumes()
    {
        TestGame.Fresh();
        Controller.Init();

        Assert.Equal(800, Controller.GetStrength());
        Assert.Equal(Controller.attackStartingValue, Controller.GetAttack());
        Assert.Equal(100, Controller.GetStrengthUpgradePrice());
        Assert.Equal(100, Controller.GetAttackUpgradePrice());
        Assert.Equal(0.8f, Controller.GetMusicValue());
        Assert.Equal(1f, Controller.GetSFXValue());
    }
}

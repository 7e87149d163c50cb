// The player's death and respawn at the checkpoint, and the cheat menu's buttons, in a room as BossCutsceneTests
// builds it.
using UnityEngine;
using Xunit;
using static Build;

public class DeathCheatTests : GameTest
{
    // A player's death plays the death scene (the HUD hides, the death popup counts it; a second call while it plays
    // counts but starts no other; half his bolts, rounded down, are lost), then the room is loaded again and the player
    // stands at the last checkpoint with full life, the lost bolts in a ball where he died. Touching it pays them back,
    // bolt by bolt.
    [Fact]
    public void APlayerWhoDiesRespawnsAtTheCheckpoint()
    {
        var p = BossCutsceneTests.Room();
        p.currentPlayerStats.playerMoney = 85;
        var checkpoint = Obj("Checkpoint");
        checkpoint.transform.position = new Vector3(4, 2, 0);
        checkpoint.AddComponent<CheckpointTrigger>().CreateCheckpoint();
        p.currentLife = 0;
        p.myCharacter.StartCoroutine("PlayerDeath");
        Seconds(1);
        p.myCharacter.StartCoroutine("PlayerDeath");
        Seconds(3.8f);
        Assert.Single(Object.FindObjectsOfType<DeathPopup>());
        Assert.Equal(2, PlayerKit.Data.totalDeaths);
        Assert.True(p.myCharacter.dead);
        Assert.False(GlobalGameManager.instance.inGameHUD.activeSelf);
        Seconds(2);
        Assert.Equal(43, p.currentPlayerStats.playerMoney);
        Assert.Null(StubEngine.LastException);
        Seconds(8);
        var again = PlayersManager.instance.playerObjects[0];
        Assert.NotSame(p, again);
        Assert.Equal(new Vector3(4, 2, 0), again.transform.position);
        Assert.Equal(7, again.currentLife);
        Assert.False(PlayerInfo.cutscene);
        Assert.True(GlobalGameManager.instance.inGameHUD.activeSelf);
        Assert.Equal(62f, LifeBarsManager.instance.lifeBarList[0].barFill.sizeDelta.x);
        Assert.Equal(43, again.currentPlayerStats.playerMoney);
        var ball = LevelController.instance.parafusoBall;
        Assert.True(ball.gameObject.activeSelf);
        Assert.Equal(42, ball.value);
        StubEngine.LastException = null; // the new player's walk animation, which has no sprite sheets here, has thrown
        ball.ItemCollected(again);
        Seconds(4);
        Assert.Equal(85, again.currentPlayerStats.playerMoney);
        Assert.Null(StubEngine.LastException);
    }

    // Infinite money fills the wallet and the HUD's bolt counter shows it at once; invincibility makes hits do no
    // damage, and a second click turns it off again, the popup saying so.
    [Fact]
    public void CheatsFillTheWalletAndToggleInvincibility()
    {
        var p = BossCutsceneTests.Room();
        var menu = Obj("CheatMenu");
        Obj("InfiniteMoney", menu.transform).AddComponent<InfiniteMoneyCheat>().OnClick();
        Assert.Equal(999999, PlayerKit.Data.currentStats.playerMoney);
        Assert.Equal("999999", BoltHUDController.instance.boltConterLabel.text);
        var invincibility = Obj("Invincibility", menu.transform).AddComponent<InvincibilityCheat>();
        invincibility.OnClick();
        Assert.Equal(0, p.ApplyChipAndCogsToDamage(3));
        invincibility.OnClick();
        Assert.Equal(3, p.ApplyChipAndCogsToDamage(3));
        var popups = PopupManager.instance.currentPopups;
        Assert.Equal(3, popups.Count);
        Assert.NotEqual(popups[1].GetComponent<MessagePopup>().questionLabel.text, popups[2].GetComponent<MessagePopup>().questionLabel.text);
    }
}

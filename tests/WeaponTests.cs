using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using static Play;

public class WeaponTests
{
    [Fact]
    public void PistolBulletDamagesTheZombieItHits()
    {
        NewGame();
        Player.position = GameObject.Find("PistolPickup").transform.position;
        Frames(3);
        Assert.Equal(WeaponType.Pistol, GSM.playerState.weapon.CurrentWeaponType);
        Assert.Equal(12, GSM.playerState.inventory.GetAmmo(WeaponType.Pistol));

        var zombie = Find<Health>("Zombie1");
        zombie.transform.position = Player.position + new Vector3(0, 0, 5);
        Aim(zombie.transform.position);
        Mouse.current.leftButton.Press();
        Frames(20);
        Mouse.current.leftButton.Release();
        Frames();
        Assert.Equal(75, zombie.currentHealth);
        Assert.Equal(11, GSM.playerState.inventory.GetAmmo(WeaponType.Pistol));
    }
}

/*
 * Checks the rules behind the player actions: one part per group and fitted lists kept per weapon,
 * how popups handle coins and ads, fire rates and empty clicks, and mutually exclusive toggles. It
 * also covers the lock records in the default save and the basic UI components the scene is built
 * from.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The rules and branches that the jobs rest on.
public class RuleTests : SceneTest
{
    /// <summary>
    /// Saved part ids fitted on weapon choose, in the order they were fitted.
    /// </summary>
    List<int> Fitted(int choose) => Save.partEquipLis[choose].numEquipPart;

    [Fact]
    public void OnePartPerGroupIdZeroTakesAllOffAndEachWeaponKeepsItsOwn()
    {
        Setting.Inst.OnLockAllItem();
        // Parts 1 and 2 share a group, so 2 replaces 1, while 5 fits beside it.
        Do("click show_edit", "click part 1", "click part 2", "click part 5");
        Assert.Equal(new[] { 2, 5 }, Fitted(0));
        Assert.Equal(2, Game.numEquipLaser.Value);
        Assert.True(Game.isMagazine.Value);
        // Weapon 1 starts with nothing fitted, and weapon 0's list survives the switch.
        Start(1);
        Assert.Empty(Fitted(1));
        Assert.Equal(new[] { 2, 5 }, Fitted(0));
        Start(0);
        // Part 0 takes every part off and clears the magazine flag.
        Do("click show_edit", "click part 0");
        Assert.Empty(Fitted(0));
        Assert.False(Game.isMagazine.Value);
    }

    [Fact]
    public void AdLockedPartOpensByAnAdAndAClosedPopupDropsItsOffer()
    {
        Assert.Contains("popup: Watch an ad to unlock?", Do("click show_edit", "click part 8", "state"));
        // The closed popup's offer is dropped, so this OK answers part 2's coin-shortage popup and
        // grants 50 coins, and part 8 stays locked.
        Do("click close", "click part 2", "click ok");
        Assert.True(Setting.Inst.GetSaveLockValue("part8", 0));
        Do("click part 8", "click ok");
        Assert.False(Setting.Inst.GetSaveLockValue("part8", 0));
        // Unlocking by ad costs nothing, so the 50 coins remain.
        Assert.Equal(50, Setting.Inst.COIN.Value);
    }

    [Fact]
    public void ClosedBuyPopupKeepsTheCoins()
    {
        Setting.Inst.COIN.Value = 100;
        Do("click show_edit", "click part 2", "click close");
        Assert.Equal(100, Setting.Inst.COIN.Value);
        // The state line still lists part 2 with its 40-coin price, so it is still unbought.
        Assert.Contains("2 40 coins", Do("state"));
    }

    [Fact]
    public void PistolFiresOncePerPullWhileAnAutomaticFiresWhileHeld()
    {
        // A pistol held for a whole second still fires only once: 12 − 1.
        Do("down shot", "wait 1", "up shot", "wait 0.3");
        Assert.Equal("11/12", Ammo);
        Start(1);
        // Weapon 1 fires while held: six rounds in half a second, 30 − 6 = 24.
        Do("down shot", "wait 0.5", "up shot", "wait 0.3");
        Assert.Equal("24/30", Ammo);
    }

    [Fact]
    public void EmptyWeaponClicks()
    {
        Start(2);
        // Five seconds of holding empties all 30 rounds, after which the trigger only clicks.
        var output = Do("down shot", "wait 5", "up shot", "wait 0.3");
        Assert.Equal("0/30", Ammo);
        Assert.Contains("Sound: atch_mag_empty", output);
        // The shot sound is printed once per round, exactly 30 times.
        Assert.Equal(30, output.Split('\n').Count(l => l == "Sound: wp_03_shot"));
    }

    [Fact]
    public void SilencerChangesShotSoundAndMuzzle()
    {
        Start(1);
        Setting.Inst.OnLockAllItem();
        // Part 7 is a silencer on weapon 1.
        var output = Do("click show_edit", "click part 7", "click hide_edit", "down pad", "wait 0.3", "up pad", "wait 0.3");
        Assert.Contains("Sound: smg_silencer", output);
        // The silencer plays the third muzzle effect instead of the first.
        Assert.True(Game.currentWeapon.particleList[2].isPlaying);
        Assert.False(Game.currentWeapon.particleList[0].isPlaying);
    }

    [Fact]
    public void PadPressWithThePartsPanelOpenDoesNotFire()
    {
        Do("click show_edit", "down pad", "wait 0.3", "up pad", "wait 0.3");
        // With the parts panel open, the pad press fires nothing.
        Assert.Equal("12/12", Ammo);
    }

    [Fact]
    public void ExtendedMagazineReloadsToAmmoPlus()
    {
        Setting.Inst.OnLockAllItem();
        Do("click show_edit", "click part 5", "click hide_edit", "click shot", "wait 0.3");
        // With part 5 fitted, the standard magazine mesh is hidden.
        Assert.False(Game.currentWeapon.magazineObj.GetComponent<MeshRenderer>().enabled);
        Do("click reload_edit", "wait 2");
        // The extended magazine refills to 20 instead of 12.
        Assert.Equal("20/20", Ammo);
    }

    [Fact]
    public void LaserAndLightExcludeEachOther()
    {
        Setting.Inst.OnLockAllItem();
        Do("click show_edit", "click part 2", "click laser", "click light");
        // Part 2's laser group entry carries the laser beam at index 0 and the light at index 1.
        var laser = Game.currentWeapon.partsList.First(p => p.groupPart == GameMode.GroupPart.laser && p.id == 1);
        Assert.False(laser.dopObjList[0].gameObject.activeSelf);
        // Turning the light on switches the laser off.
        Assert.True(laser.dopObjList[1].gameObject.activeSelf);
        Do("click laser");
        Assert.True(laser.dopObjList[0].gameObject.activeSelf);
        // Turning the laser on again switches the light off.
        Assert.False(laser.dopObjList[1].gameObject.activeSelf);
    }

    [Fact]
    public void TargetLightsTurnRedWhenTheWeaponIsEmpty()
    {
        Do("click mode_fire", "wait 1");
        // Twelve single shots empty the pistol; each short wait lets its shot finish.
        for (var i = 0; i < 12; i++) Do("click shot", "wait 0.2");
        Do("wait 0.5");
        var target = Game.touchPadWeapon.targetMesh[0];
        // With the weapon empty, the target's material and halo light both take colour index 0.
        Assert.Equal(Game.touchPadWeapon.materialLightColor[0], target.material.color);
        Assert.Equal(Game.touchPadWeapon.haloLightColor[0], target.GetComponent<Light>().color);
    }

    [Fact]
    public void DefaultSaveLocksEachPartForEightWeaponsAndASavedOneLoadsBack()
    {
        var locked = Setting.Inst.db.lockList.Count(l => l.cost != 0);
        // The default save holds one lock record for each priced item on each of 8 weapons.
        Assert.Equal(locked * 8, Save.itemLockList.Count);
        // A record's key joins the weapon index and the item name, so "7part2" is part 2 on weapon
        // 7.
        Assert.Contains(Save.itemLockList, l => l.nameObjId == "7part2" && l.isLock);
        Setting.Inst.OnLockAllItem();
        Start(0);
        // The restart reloads the save, so the unlocks from OnLockAllItem persist.
        Assert.DoesNotContain(Save.itemLockList, l => l.isLock);
    }

    [Fact]
    public void UnknownNamesAreReported()
    {
        var account = ScriptableObject.CreateInstance<AccountBase>();
        account.accountName = "nobody";
        // An unknown account name logs an error and returns a fallback code.
        Assert.Contains("Error: ", Capture(() => Assert.Equal("JalsaZo", account.GetAccounts().code)));
        // An unknown item gets a cost of 0, with a warning.
        Assert.Contains("Warning: ", Capture(() => Assert.Equal(0, Setting.Inst.GetCostValue("skin", 3))));
        // An unknown button name returns null and logs an error.
        Assert.Contains("Error: ", Capture(() => Assert.Null(VButton.GetButton("nothing"))));
    }

    [Fact]
    public void CameraAndLightPreferencesExcludeEachOther()
    {
        VPreferences.cameraEnabled.Value = true;
        // Turning the camera on turns the light off, and turning the light on turns the camera off
        // and saves it.
        Assert.False(VPreferences.lightEnabled.Value);
        VPreferences.lightEnabled.Value = true;
        Assert.False(VPreferences.cameraEnabled.Value);
        Assert.Equal(0, PlayerPrefs.GetInt("CameraEnabled"));
    }

    [Fact]
    public void ButtonStatesShowBySpriteOrColour()
    {
        var button = new GameObject("b", typeof(Image), typeof(VButton)).GetComponent<VButton>();
        button.isAutoChangeState = true;
        // Without sprites, a state change shows as a colour change.
        Do("click b");
        Assert.Equal(1, button.state.Value);
        Assert.Equal(2, button.image.color.r);
        var sprites = new[] { new Sprite(), new Sprite() };
        button.sprites.AddRange(sprites);
        // Once sprites are added, the next toggle brings back state 0 and its first sprite.
        Do("click b");
        Assert.Equal(0, button.state.Value);
        Assert.Same(sprites[0], button.image.sprite);
    }

    [Fact]
    public void TextValueFormats()
    {
        var text = new GameObject("t", typeof(Text), typeof(VTextValue)).GetComponent<VTextValue>();
        text.nameText = "t";
        text.value.Value = 2.4f;
        // The default format rounds 2.4 to "2".
        Assert.Equal("2", text.GetComponent<Text>().text);
        text.enabled = false;
        // Re-enabling the component redraws the same text.
        text.enabled = true;
        Assert.Equal("2", text.GetComponent<Text>().text);
        text.format = VTextValue.FormatValue.f;
        text.value.Value = 1;
        // Format f shows two decimal places.
        Assert.Equal("1.00", text.GetComponent<Text>().text);
        // A string value replaces the number as the shown text.
        VTextValue.FindText("t").valueString.Value = "ok";
        Assert.Equal("ok", text.GetComponent<Text>().text);
    }

    [Fact]
    public void ItemFindsItsPartsByChildName()
    {
        // The popup holds the only VItem in the scene.
        var item = Resources.FindObjectsOfTypeAll<VItem>().Single();
        Assert.NotNull(item.GetBtn("ok"));
        Assert.NotNull(item.GetText("text"));
        // GetRect with no name finds nothing on this item.
        Assert.Null(item.GetRect());
        // A missing child logs a line and returns null.
        Assert.Contains("Log: ", Capture(() => Assert.Null(item.GetImage("missing"))));
        var go = item.gameObject;
        item.DestroyItem();
        Frames.Run(1);
        // The item is destroyed one frame later, and a destroyed Unity object compares as false.
        Assert.False(go);
    }

    [Fact]
    public void AnimatorSetDefaultReturnsToTheFirstState()
    {
        // Half a second lets the panel reach state 1, where its position is zero.
        VUIAnimator.SetState("parts", 1);
        Frames.Seconds(0.5f);
        var panel = Object.FindObjectOfType<VUIAnimator>();
        Assert.Equal(Vector2.zero, panel.rectTrans.anchoredPosition);
        // SetDefault jumps straight to state 0 with no tween.
        VUIAnimator.SetDefault("parts");
        Assert.Equal(panel.stateList[0].pos, panel.rectTrans.anchoredPosition);
        Assert.Equal(0, panel.state.Value);

        // A second animator with the name "parts" is built inactive, so the calls below drive it
        // together with the panel.
        var go = new GameObject("scaled", typeof(RectTransform));
        go.SetActive(false);
        go.AddComponent<Image>();
        var scaled = go.AddComponent<VUIAnimator>();
        scaled.nameAnimator = "parts";
        scaled.stateList.Add(new VUIAnimator.State(0.3f, Vector2.one * -1, Vector3.zero, default, Ease.Linear, false, Vector3.zero));
        // In the second state the object is active and scaled to one; the first state has it
        // inactive, offset by −1 and scaled to zero.
        scaled.stateList.Add(new VUIAnimator.State(0.3f, Vector2.zero, Vector3.one, default, Ease.Linear, true, Vector3.zero));
        VUIAnimator.SetDefault("parts");
        VUIAnimator.SetState("parts", 1);
        Frames.Seconds(0.5f);
        VUIAnimator.SetState("parts", 0);
        Frames.Seconds(0.5f);
        // Returning to state 0 applies its inactive flag once the tween ends.
        Assert.False(go.activeSelf);
        VUIAnimator.SetState("parts", 2);
        // State 2 is past this animator's two states, and its scale stays at zero.
        Assert.Equal(Vector3.zero, scaled.rectTrans.localScale);
    }
}

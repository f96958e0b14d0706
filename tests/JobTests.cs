/*
 * Checks each player-facing action by sending the host's text commands to a freshly loaded gun
 * scene. The checks cover scene objects, saved data and the printed sound and ad lines. The "wait"
 * commands give animations and timed shots time to finish before the asserts.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// One short test a job of shared/JOBS.md, in its order.
public class JobTests : SceneTest
{
    [Fact]
    public void StartShowsTheChosenWeaponWithItsSavedPartsInEditMode()
    {
        // Weapon 2 fits a part and escape saves it; the second Start is captured so the music and
        // ad lines from loading show up.
        Start(2);
        Do("click show_edit", "click part 3", "key escape");
        var output = Capture(() => Start(2));
        // Only the chosen weapon's object stays active.
        Assert.Equal(new[] { "weapon_rifl" }, Game.weaponList.Where(w => w.gameObject.activeSelf).Select(w => w.name));
        // Clicking "part 3" fitted the part with id 2, and the restart shows it again from the
        // save.
        Assert.True(Game.currentWeapon.partsList.First(p => p.id == 2).mainObj.activeSelf);
        Assert.True(Game.isEditMode.Value);
        Assert.Contains("Sound: fon", output);
        Assert.Contains("Ad: an interstitial would show", output);
    }

    [Fact]
    public void PartsPanelShowsThisWeaponsPartsAndMarksTheFittedOnes()
    {
        Do("click show_edit", "click part 1");
        var panel = Object.FindObjectOfType<VUIAnimator>();
        Assert.Equal(1, panel.state.Value);
        // Of the 11 part items, weapon 0 shows six; only index 1, the one just clicked, is marked
        // as fitted.
        Assert.Equal(new[] { 0, 1, 2, 5, 6, 8 }, Enumerable.Range(0, 11).Where(i => Game.partItemList[i].gameObject.activeInHierarchy));
        Assert.Equal(new[] { 1 }, Enumerable.Range(0, 11).Where(i => Game.partItemList[i].selectImage.gameObject.activeSelf));
        // Half a second lets the hide animation finish, after which the panel deactivates.
        Do("click hide_edit", "wait 0.5");
        Assert.Equal(0, panel.state.Value);
        Assert.False(panel.gameObject.activeSelf);
    }

    [Fact]
    public void FreePartIsFittedAndTakenOffAgain()
    {
        // The silencer object is found before any click, so the asserts follow the weapon's own
        // part.
        var silencer = Game.currentWeapon.partsList.First(p => p.groupPart == GameMode.GroupPart.silencer).mainObj;
        // Unlocking everything makes the click fit the part directly, with no buy popup.
        Setting.Inst.OnLockAllItem();
        Do("click show_edit", "click part 6");
        Assert.True(silencer.activeSelf);
        Assert.Equal(1, Game.numEquipSilencer.Value);
        Do("click part 6");
        Assert.False(silencer.activeSelf);
        // A second click on the fitted part takes it off, leaving weapon 0's saved list empty.
        Assert.Empty(Save.partEquipLis[0].numEquipPart);
    }

    [Fact]
    public void CoinLockedPartIsEarnedByAnAdThenBought()
    {
        // With 0 coins, part 2's price of 40 opens the shortage popup.
        Assert.Contains("popup: Not enough coins: 0/40", Do("click show_edit", "click part 2", "state"));
        Do("click ok");
        // Watching the ad grants 50 coins: 0 + 50.
        Assert.Equal(50, Setting.Inst.COIN.Value);
        Assert.Contains("popup: Buy for 40 coins?", Do("click part 2", "state"));
        Do("click ok");
        // Buying takes the price off: 50 − 40 = 10, and weapon 0's "part2" lock is cleared.
        Assert.Equal(10, Setting.Inst.COIN.Value);
        Assert.False(Setting.Inst.GetSaveLockValue("part2", 0));
        Assert.Contains("2 open", Do("state"));
    }

    [Fact]
    public void PressOnThePadFiresOneRound()
    {
        var output = Do("down pad", "wait 0.2");
        // After 0.2 s of holding, the trigger value has reached 1.
        Assert.Equal(1, Game.triggerPush.Value);
        Do("up pad", "wait 0.3");
        // One shot takes the pistol from 12 to 11.
        Assert.Equal("11/12", Ammo);
        Assert.Contains("Sound: wp_01_shot", output);
        Assert.True(Game.currentWeapon.particleList[0].isPlaying);
        // The ejected shell is the only rigidbody in the scene.
        var shell = Object.FindObjectsOfType<Rigidbody>().Single();
        Assert.True(shell.transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void ReloadDropsTheMagazineAndRefills()
    {
        // One shot is fired first, so the reload has a round to refill.
        Do("click shot", "wait 0.3");
        var output = Do("click reload_edit", "wait 0.5");
        // While the reload runs, its button ignores raycasts, so a second press cannot start
        // another reload.
        Assert.False(VButton.GetButton("reload_edit").image.raycastTarget);
        Assert.Contains("magazine(Clone)", Object.FindObjectsOfType<Rigidbody>().Select(r => r.name));
        output += Do("wait 1");
        Assert.Equal("12/12", Ammo);
        Assert.True(VButton.GetButton("reload_edit").image.raycastTarget);
        // Substring(7) strips the "Sound: " prefix, and the three pistol reload sounds must come
        // in this order.
        Assert.Equal(new[] { "pist_magout", "pist_magin", "pist_slider" }, output.Split('\n').Where(l => l.StartsWith("Sound: pist")).Select(l => l.Substring(7)));
    }

    [Fact]
    public void LaserButtonTurnsTheBeamOnAndOff()
    {
        var beam = Game.currentWeapon.partsList.First(p => p.id == 0).dopObjList[0].gameObject;
        // Fitting part 1 adds the laser button to the button list.
        Assert.Contains("buttons: shot laser ", Do("click show_edit", "click part 1", "state"));
        Do("click laser");
        Assert.True(beam.activeSelf);
        Do("click laser");
        Assert.False(beam.activeSelf);
    }

    [Fact]
    public void FireModeShotsLeaveDecalsOnTheTargetAndTheWall()
    {
        Do("click mode_fire", "wait 1");
        // In fire mode the first canvas group fades out, the second one shows and the twirl effect
        // turns off.
        Assert.Equal(0, Game.modeCanvasGroup[0].alpha);
        Assert.Equal(1, Game.modeCanvasGroup[1].alpha);
        Assert.False(Game.twirl.enabled);
        Assert.Equal(Game.currentWeapon.fireModeCamPositon, Game.mainWeaponTrans.position);
        Do("click shot", "wait 0.2", "drag pad 200 0", "wait 0.2");
        // A drag of 200 on the pad moves the ray caster to x 2.
        Assert.Equal(2, Game.touchPadWeapon.rayCasterTrans.localPosition.x);
        Assert.True(Game.touchPadWeapon.laserPointTrans.localScale.x < 0.7f);
        Do("click shot", "wait 0.2");
        // One shot before the drag and one after it leave exactly one target decal and one wall
        // decal.
        Assert.Equal(new[] { "decal_target(Clone)", "decal_wall(Clone)" }, GameObject.FindGameObjectsWithTag("decal").Select(d => d.name));
    }

    [Fact]
    public void AimZoomsInAndBack()
    {
        var touchPadWeapon = Game.touchPadWeapon;
        // Part 8 is ad-locked, so everything is unlocked first.
        Setting.Inst.OnLockAllItem();
        Do("click show_edit", "click part 8", "click mode_fire", "wait 1", "click aim", "wait 1");
        Assert.Equal(touchPadWeapon.fieldOfViewAim, touchPadWeapon.camWeapon.fieldOfView);
        // While aiming, the camera sits 0.05 above the ray caster, compared to 4 decimal places.
        Assert.Equal(touchPadWeapon.rayCasterTrans.position.y + 0.05f, touchPadWeapon.camWeapon.transform.position.y, 4);
        Assert.True(Game.currentWeapon.aimCanvasObj.activeSelf);
        Do("click aim", "wait 1");
        Assert.Equal(touchPadWeapon.fieldOfView, touchPadWeapon.camWeapon.fieldOfView);
        Assert.False(Game.currentWeapon.aimCanvasObj.activeSelf);
    }

    [Fact]
    public void TargetButtonRemovesTheDecals()
    {
        Do("click mode_fire", "wait 1", "click shot", "wait 0.2");
        // Output is captured only from the target click, so the swap sound is traced to that
        // click.
        var output = Do("click target", "wait 0.1");
        Assert.Empty(GameObject.FindGameObjectsWithTag("decal"));
        Assert.Contains("Sound: target_swap", output);
    }

    [Fact]
    public void EscapeLeavesForTheMenuSavingProgress()
    {
        Do("click show_edit", "click part 1", "key escape");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        // No audio source outlives the return to the menu.
        Assert.Null(Object.FindObjectOfType<AudioSource>());
        // The saved JSON keeps weapon 0's fitted part 1.
        Assert.Contains("\"numEquipPart\":[1]", PlayerPrefs.GetString("data"));
    }

    [Fact]
    public void CoinsOutliveARestart()
    {
        Setting.Inst.COIN.Value = 70;
        // Pausing writes the save, so the coins are in PlayerPrefs before the restart reads them
        // back.
        Application.Pause(true);
        Assert.Contains("\"coin\":70", PlayerPrefs.GetString("data"));
        Start(0);
        Assert.Equal(70, Setting.Inst.COIN.Value);
    }

    [Fact]
    public void SoundSwitchTurnsTheSoundOff()
    {
        Do("click switch_sound");
        Assert.False(VPreferences.soundEnabled.Value);
        Assert.Equal(0, PlayerPrefs.GetInt("SoundEnabled"));
        // The switch dims to half its colour while the sound is off.
        Assert.Equal(0.5f, Object.FindObjectsOfType<VButtonSwitch>().First(s => s.type == VButtonSwitch.ButtonType.sound).GetComponent<Image>().color.r);
        // With sound off, a shot prints no sound lines.
        Assert.DoesNotContain("Sound:", Do("click shot"));
    }

    [Fact]
    public void AccountIsFoundByItsName()
    {
        var account = ScriptableObject.CreateInstance<AccountBase>();
        account.accountName = "SelteMex";
        Assert.Equal("com.seltemex.*", account.GetAccounts().value[0]);
    }

    [Fact]
    public void ButtonClickIsSentAsOnClick()
    {
        VButton clicked = null;
        // The using statement disposes the subscription, so later tests do not write to this
        // local.
        using var subscription = VButton.onClick.Subscribe(b => clicked = b);
        Do("click show_edit");
        Assert.Equal("show_edit", clicked.nameObject);
    }
}

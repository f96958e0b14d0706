/*
 * Runs a weapon viewer scene with an edit mode, for fitting parts and inspecting the gun, and a
 * fire mode for shooting at targets. OnEnable picks the weapon chosen in Setting, applies its
 * saved parts and then wires every UI button, touch pad and reactive flag to handlers in Rx. Input
 * moves triggerPush from 0 to 1; reaching 1 calls TriggerDown, which fires Shot once or on a
 * timer. Shot and Reload wait for named animator events to spawn shells and magazines, play sounds
 * and refill ammo. The saved part list is stored as indices into partList, and IsEquipPart and the
 * Check methods turn that list into the flags that show laser, light, scope and magazine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using UniRx.Triggers;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Object = UnityEngine.Object;
public class GameMode : MonoBehaviour
{
    [Header("Контроллеры")]
    public TouchPad touchPad;
    public TouchPadWeapon touchPadWeapon;
    [Header("Ресурсы и объекты")]
    public List<Part> partList;
    public List<Weapon> weaponList;
    public List<PartItem> partItemList;
    public GameObject shellObj;
    public Transform mainWeaponTrans;
    public CanvasGroup[] modeCanvasGroup;
    [Header("Параметры")]
    public Weapon currentWeapon;
    /// <summary>
    /// Rounds left in the current magazine; Shot lowers it by one, and Reload or a magazine change
    /// sets it back to full capacity.
    /// </summary>
    public IntReactiveProperty ammo;
    /// <summary>
    /// Trigger travel from 0 (released) to 1 (fully pulled); the ramp in Rx clamps it to this range
    /// and the value 1 starts TriggerDown.
    /// </summary>
    public FloatReactiveProperty triggerPush;

    [Header("Триггеры и состояния")] 
    public BoolReactiveProperty isEditMode;
    /// <summary>
    /// 0 means no silencer, 1 means silencer part id 0 and 2 means id 1; Shot uses it to pick the
    /// sound and the index into particleList, so particleList needs three entries.
    /// </summary>
    public IntReactiveProperty numEquipSilencer;
    /// <summary>
    /// 0 means no laser part, 1 the first and 2 the second laser part for this weapon type, as set
    /// by CheckLaser.
    /// </summary>
    public IntReactiveProperty numEquipLaser;
    public IntReactiveProperty numEquipScope;
    public BoolReactiveProperty isLaser;
    public BoolReactiveProperty isLight;
    /// <summary>
    /// False while a reload animation runs; Shot does nothing but the empty sound until the
    /// "reload" animation event sets it back.
    /// </summary>
    public BoolReactiveProperty isCanReload;
    public BoolReactiveProperty isMagazine;
    public BoolReactiveProperty isTrigger;
    public BoolReactiveProperty isEditPart;
    [Header("Режим стрельбы")]
    public List<Transform> startPositionTransList;
    public Twirl twirl;
    Tween twirlTween;
    /// <summary>
    /// disAnimator holds the animation-event subscriptions of one reload, and disShot holds one
    /// automatic-fire burst; each is cleared before it is reused.
    /// </summary>
    CompositeDisposable dis;
    CompositeDisposable disAnimator;
    CompositeDisposable disShot;
    [Header("Настройки")]
    [Tooltip("Время нажатия на крючок до удара курка")]
    public float timePushTrigger = 0.05f;
    [Tooltip("Время удара курка")]
    public float timeBitHammer = 0.05f;
    private void OnEnable()
    {
        dis = new CompositeDisposable();
        disAnimator = new CompositeDisposable();
        disShot = new CompositeDisposable();
        // Any scene other than build index 0 runs ManyScene to initialize the shared settings and
        // handle Escape.
        if (SceneManager.GetActiveScene().buildIndex != 0)
        {
            ManyScene();
        }
        // SetStart has to run before Rx: the subscriptions in Rx get the current value at once and
        // read currentWeapon, and isEditMode is already true when Rx skips its first value.
        SetStart();
        
        Rx();
        Application.targetFrameRate = 60;
    }

    private void Rx()
    {
        VButton.onClick.Where(x=>x.nameObject == "back_gamemode").TakeUntilDisable(gameObject).Subscribe(_ =>
        {
            SceneManager.LoadSceneAsync(0);
        });
        VUIAnimator.SetDefault("parts");
        VButton.onClick.Where(x=>x.nameObject == "show_edit").TakeUntilDisable(this).Subscribe(x =>
        {
            VUIAnimator.SetState("parts",1);
            isEditPart.Value = true;
            ShowPartPad();
            isTrigger.Value = false;
        });
        VButton.onClick.Where(x=>x.nameObject == "hide_edit").TakeUntilDisable(this).Subscribe(x =>
        {
            VUIAnimator.SetState("parts",0);
            isEditPart.Value = false;
        });
        VButton.onClick.Where(x=>x.nameObject == "reload_edit").TakeUntilDisable(this).Subscribe(_ =>
        {
            Reload();
            isTrigger.Value = false;
        });
        VButton.onClick.Where(x=>x.nameObject == "laser").TakeUntilDisable(this).Subscribe(_ =>
        {
            isLaser.Value = !isLaser.Value;
            // Laser and light are mutually exclusive: turning the laser on forces the light off,
            // while turning the laser off leaves the light as it was.
            isLight.Value = isLight.Value && !isLaser.Value;
        });
        VButton.onClick.Where(x=>x.nameObject == "light").TakeUntilDisable(this).Subscribe(_ =>
        {
            isLight.Value = !isLight.Value;
            // Same rule in reverse: if the laser is on and light is pressed, light becomes true
            // and laser becomes true && !true, which is false.
            isLaser.Value = isLaser.Value && !isLight.Value;
        });
       
        VButton.onClick.Where(x=>x.nameObject == "mode_fire").TakeUntilDisable(this).Subscribe(x =>
        {
            VUIAnimator.SetState("parts",0);
            isEditPart.Value = false;
            // Setting isEditMode to false makes the subscription at the end of Rx call
            // ChangeMode(false).
            isEditMode.Value = false;
            isTrigger.Value = false;
            AdmobController.Instance.SceneLoading();
        });
        VButton.onClick.Where(x=>x.nameObject == "mode_edit").TakeUntilDisable(this).Subscribe(x =>
        {
            isEditMode.Value = true;
            isTrigger.Value = false;
            AdmobController.Instance.SceneLoading();
        });
        VButton.onClick.Where(x=>x.nameObject == "target").TakeUntilDisable(this).Subscribe(x =>
        {
            ResetTarget();
            VSound.Play("target_swap");
        });
        VButtonLock.onClickLockButton.Where(x=>x.nameObject == "part").TakeUntilDisable(this).Subscribe(x =>
        {
            DataSave ds = Setting.Inst.ds;
            // Id 0 is the clear-all item: it empties the saved part list of the chosen weapon.
            if (x.id == 0)
            {
                ds.partEquipLis[Setting.Inst.gb.choose].numEquipPart.Clear();
                VSound.Play("atch_mount_02");
            }
            else
            {
                // Picking a part that is already equipped takes it off again.
                if (ds.partEquipLis[Setting.Inst.gb.choose].numEquipPart.Any(v => v == x.id))
                {
                    ds.partEquipLis[Setting.Inst.gb.choose].numEquipPart.Remove(x.id);
                    VSound.Play("atch_mount_02");
                }
                else
                {
                    // Allows one part per group: every partList index that shares the picked
                    // part's group is removed first. For example, if lasers sit at indices 1 and 2
                    // and 1 is equipped, picking 2 removes 1 and then adds 2.
                    List<int> delList = new List<int>();
                    List<Part> partCheckList = partList.Where(v => v.groupPart == partList[x.id].groupPart).ToList();
                    for (int i = 0; i < partCheckList.Count; i++)
                    {
                        delList.Add(partList.IndexOf(partCheckList[i]));
                    }
                   
                    for (int i = 0; i < delList.Count ; i++)
                    {
                        if (ds.partEquipLis[Setting.Inst.gb.choose].numEquipPart.Any(v => v == delList[i]))
                        {
                            ds.partEquipLis[Setting.Inst.gb.choose].numEquipPart.Remove(delList[i]);
                        }
                    }

                    ds.partEquipLis[Setting.Inst.gb.choose].numEquipPart.Add(x.id);
                    VSound.Play("atch_mount_01");
                }
            }

            // Refreshes the selection marks and then the visible parts and their flags from the
            // updated saved list.
            ShowPartPad();
            EquipParts();
        });
        // Shows the ammo as "left/capacity", for example "7/15", where capacity is ammoPlus when
        // the magazine part is on.
        ammo.TakeUntilDisable(this).Subscribe(x => VTextValue.FindText("ammo_edit").valueString.Value = x + "/" + (isMagazine.Value ? currentWeapon.ammoPlus : currentWeapon.ammo));
       
        TouchPad.onDownPointer.TakeUntilDisable(this).Where(e=>!isEditPart.Value).Subscribe(e =>
        {
            isTrigger.Value = true;
        });
        TouchPad.onUpPointer.TakeUntilDisable(this).Where(e=>!isEditPart.Value).Subscribe(e =>
        {
            isTrigger.Value = false;
        });
            
        VButton.GetButton("shot").image.OnPointerDownAsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            isTrigger.Value = true;
            triggerPush.Value = 1;
        });
        // The one-frame delay lets the value 1 set on pointer down take effect before the release
        // starts lowering the trigger.
        VButton.GetButton("shot").image.OnPointerUpAsObservable().TakeUntilDisable(this).DelayFrame(1).Subscribe(_ =>
        {
            isTrigger.Value = false;
        });
        CompositeDisposable disTrigger = new CompositeDisposable();
        // Each change of isTrigger cancels the ramp that is running and starts one in the new
        // direction, so pressing and releasing quickly never leaves two ramps fighting.
        isTrigger.TakeUntilDisable(this).Subscribe( b =>
        {
            disTrigger.Clear();
            if (b)
            {
                // Every 10 ms the value rises by 1/(timePushTrigger/0.01). With the default 0.05
                // that is 0.2 per step, so StartWith makes the first step at once and the fifth
                // reaches 1, about 40 ms later; TakeWhile then ends the ramp.
                Observable.Interval(TimeSpan.FromSeconds(0.01f)).TakeUntilDisable(this).StartWith(0).TakeWhile(_ => triggerPush.Value != 1)
                    .Subscribe(_ =>
                    {
                        if (timePushTrigger != 0)
                        {
                            triggerPush.Value = Mathf.Clamp01(triggerPush.Value + 1 / (timePushTrigger / 0.01f));
                        }
                        else
                        {
                            triggerPush.Value = 1;
                        }
                    }).AddTo(disTrigger);
            }
            else
            {
                 // The release ramp mirrors the press ramp and lowers the value to 0 at the same
                 // rate; a timePushTrigger of 0 jumps straight to 0.
                 Observable.Interval(TimeSpan.FromSeconds(0.01f)).TakeUntilDisable(this).StartWith(0).TakeWhile(_ => triggerPush.Value != 0)
                    .Subscribe(_ =>
                    {
                        if (timePushTrigger != 0)
                        {
                            triggerPush.Value = Mathf.Clamp01(triggerPush.Value - 1 / (timePushTrigger / 0.01f));
                        }
                        else
                        {
                            triggerPush.Value = 0;
                        }
                    }).AddTo(disTrigger);
            }
        });
        triggerPush.TakeUntilDisable(this).Subscribe(x =>
        {
            VStateAnimator.SetStateValue("trigger",x);
            // Only the exact value 1 fires, which Clamp01 reaches at the top of the ramp and the
            // shot button sets directly.
            if (x == 1)
            {
                TriggerDown();
            }
        });
        isCanReload.TakeUntilDisable(this).Subscribe(b =>
        {
            VButton.GetButton("reload_edit").image.raycastTarget = b;
        });
        isLaser.TakeUntilDisable(this).Subscribe(b =>
        {
            VButton.GetButton("laser").state.Value = b?1:0;
            // Pistols use laser part ids 0 and 1, while other weapons use 2 and 3; all of them
            // have their first extra object hidden before the equipped one is shown.
            for (int i = currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol ? 0 : 2; i < (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol ? 2 : 4); i++)
            {
                GetPartWeapon(GroupPart.laser, i).dopObjList[0].gameObject.SetActive(false);
            }

            if (numEquipLaser.Value == 0)
            {
                return;
            }
            // Maps numEquipLaser to a part id, for example a rifle with the second laser gives 2 -
            // 1 + 2 = 3.
            GetPartWeapon(GroupPart.laser,numEquipLaser.Value > 0?numEquipLaser.Value-1 + (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol ? 0 : 2):0).dopObjList[0].gameObject.SetActive(b);
        });
        isLight.TakeUntilDisable(this).Subscribe(b =>
        {
            VButton.GetButton("light").state.Value = b?1:0;
            for (int i = currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol ? 0 : 2; i < (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol ? 2 : 4); i++)
            {
                // The second extra object is only touched on laser parts that have one.
                Weapon.Parts part = GetPartWeapon(GroupPart.laser, i);
                if (part.dopObjList.Count > 1)
                {
                    part.dopObjList[1].gameObject.SetActive(false);
                }
            }

            if (numEquipLaser.Value == 0)
            {
                return;
            }
            Weapon.Parts partLaser = GetPartWeapon(GroupPart.laser,numEquipLaser.Value > 0?numEquipLaser.Value-1 + (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol ? 0 : 2):0);
            if (partLaser.dopObjList.Count>1)
            {
                partLaser.dopObjList[1].gameObject.SetActive(b);
            }
        });
        isMagazine.TakeUntilDisable(this).Subscribe(b =>
        {
            // With the magazine part on, the weapon's own magazine mesh is hidden, and ammo is
            // refilled to the capacity that now applies.
            currentWeapon.magazineObj.GetComponent<MeshRenderer>().enabled = !b;
            ammo.Value = isMagazine.Value ? currentWeapon.ammoPlus : currentWeapon.ammo;
        });
        isEditPart.TakeUntilDisable(this).Subscribe(b =>
        {
            touchPad.isOffset = b;
            if (b)
            {
                touchPad.GoStart(true);
            }
            else
            {
                touchPad.GoStart(false);
            }
        });
        numEquipLaser.TakeUntilDisable(this).Subscribe(x =>
        {
            // Forcing a notify re-runs the laser and light handlers above, so their objects follow
            // the newly equipped laser part even when the flags did not change.
            isLaser.SetValueAndForceNotify(isLaser.Value);
            isLight.SetValueAndForceNotify(isLight.Value);
            // The laser button shows for the first laser part, or for any laser part on a pistol;
            // the light button shows only for the second part.
            VButton.GetButton("laser").gameObject.SetActive(x == 1 || (x > 1 && currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol));
            VButton.GetButton("light").gameObject.SetActive(x == 2);
        });
        // Skip(1) ignores the value already present when subscribing, so ChangeMode runs only on
        // real mode switches.
        isEditMode.Skip(1).TakeUntilDisable(this).Subscribe(ChangeMode);
        
        // While a reload runs in edit mode, the weapon's local rotation is reset after each
        // frame's animation.
        Observable.EveryLateUpdate().Where(_=>isEditMode.Value&&!isCanReload.Value).TakeUntilDisable(this).Subscribe(_ =>
        {
            currentWeapon.transform.localRotation = Quaternion.identity;
        });
    }

    void TriggerDown()
    {
        // A pistol fires once per pull: the hammer animates and the shot follows after
        // timeBitHammer in edit mode, or at once in fire mode.
        if (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol)
        {
            VStateAnimator.SetStateValue("hammer",1);
            VStateAnimator.PlayAnima("hammer",timeBitHammer,1,0,Ease.Linear,true);
            Observable.Timer(TimeSpan.FromSeconds(isEditMode.Value?timeBitHammer:0)).Subscribe(_ =>
            {
                Shot();
            });
        }
        else
        {
            disShot.Clear();
            // Automatic fire: the first shot comes at once, then one every timeShot while the
            // trigger stays at 1. Take(ammo+1) caps the burst, so with 30 rounds at most 31 calls
            // are made and the last one only plays the empty sound.
            Observable.Interval(TimeSpan.FromSeconds(currentWeapon.timeShot)).StartWith(0).Delay(TimeSpan.FromSeconds(isEditMode.Value?timeBitHammer:0)).TakeWhile(_=>triggerPush.Value ==1).Take(ammo.Value+1).TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    Shot();
                }).AddTo(disShot);
        }
    }
    void Shot()
    {
        if (currentWeapon.typeWeapon != Weapon.TypeWeapon.pistol)
        {
            VStateAnimator.PlayAnima("hammer",timeBitHammer,1,0,Ease.Linear,true);
        }
        // A shot needs a round and no reload running; otherwise only the empty-magazine sound
        // plays.
        if (ammo.Value>0&&isCanReload.Value)
        {
            // Hits are ray cast only in fire mode; in edit mode the shot is visual and audio only.
            if (!isEditMode.Value)
            {
                touchPadWeapon.RayShot();
            }

            if (numEquipSilencer.Value == 0)
            {
                // The sound name is built from the weapon index, for example choose 2 gives
                // "wp_03_shot"; the last argument gets a random value between 0.8 and 1.2 on each
                // shot.
                VSound.Play("wp_0" + (Setting.Inst.gb.choose+1) + "_shot", false, true, true, UnityEngine.Random.Range(0.8f, 1.2f));
            }
            else
            {
                if (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol)
                {
                    VSound.Play("pist_silencer", false, true, true, UnityEngine.Random.Range(0.8f, 1.2f));
                }
                if (currentWeapon.typeWeapon == Weapon.TypeWeapon.smg)
                {
                    VSound.Play("smg_silencer", false, true, true, UnityEngine.Random.Range(0.8f, 1.2f));
                }
                if (currentWeapon.typeWeapon == Weapon.TypeWeapon.rifl)
                {
                    VSound.Play("rif_silencer", false, true, true, UnityEngine.Random.Range(0.8f, 1.2f));
                }
            }
            
            currentWeapon.animator.SetTrigger("isShot");
            // Waits for the next "shell" event from the shot animation to eject a single casing.
            VAnimatorEvent.eventAnima.TakeUntilDisable(this).Where(s=>s=="shell").Take(1).Subscribe(_ =>
            {
                SpawnShell();
            });
            VStateAnimator.PlayAnima("hammer",timeBitHammer*2,0,1,Ease.Linear,true);
            currentWeapon.particleList[numEquipSilencer.Value].Play();
            ammo.Value -= 1;
        }
        else
        {
            VSound.Play("atch_mag_empty", false, true, true, UnityEngine.Random.Range(0.8f, 1.2f));
        }
    }
    void Reload()
    {
        // Drops any event subscriptions left from an earlier reload, so a new reload does not
        // react twice to the same events.
        disAnimator.Clear();
        isCanReload.Value = false;
        currentWeapon.animator.SetTrigger("isReload");
        VStateAnimator.SetStateValue("hammer",0);

        VAnimatorEvent.eventAnima.TakeUntilDisable(this).Where(s=>s=="magazine").Take(1).Subscribe(_ =>
        {
            
            // Drops a copy of the magazine at the magazine's place with a random spin and removes
            // it after 2 seconds.
            GameObject mag = VLab.spawnObj(currentWeapon.magazineObj,currentWeapon.magazineObj.transform);
            mag.transform.SetParent(null);
            Rigidbody rig = mag.AddComponent<Rigidbody>();

            rig.angularVelocity = Vector3.up * UnityEngine.Random.Range(-5F, 5F) + Vector3.right * UnityEngine.Random.Range(-5F, 5F) + Vector3.forward * UnityEngine.Random.Range(-5F, 5F);
            Destroy(mag,2);
        }).AddTo(disAnimator);
        if (currentWeapon.isHammer)
        {
            VAnimatorEvent.eventAnima.TakeUntilDisable(this).Where(s=>s=="hammer").Take(1).Subscribe(_ =>
            {
                VStateAnimator.PlayAnima("hammer",timeBitHammer*2,0,1,Ease.Linear,true);
            }).AddTo(disAnimator);
        }
        // The "reload" event is the point where ammo is refilled and shooting is allowed again.
        VAnimatorEvent.eventAnima.TakeUntilDisable(this).Where(s=>s=="reload").Take(1).Subscribe(_ =>
        {
            ammo.Value = isMagazine.Value?currentWeapon.ammoPlus:currentWeapon.ammo;
            isCanReload.Value = true;
        }).AddTo(disAnimator);
        VAnimatorEvent.eventAnima.TakeUntilDisable(this).Where(s=>s=="magout").Take(1).Subscribe(_ =>
        {
            if (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol)
            {
                VSound.Play("pist_magout");
            }
            if (currentWeapon.typeWeapon == Weapon.TypeWeapon.smg)
            {
                VSound.Play("smg_magout");
            }
            if (currentWeapon.typeWeapon == Weapon.TypeWeapon.rifl)
            {
                VSound.Play("rif_magout");
            }
        }).AddTo(disAnimator);
        VAnimatorEvent.eventAnima.TakeUntilDisable(this).Where(s=>s=="magin").Take(1).Subscribe(_ =>
        {
            if (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol)
            {
                VSound.Play("pist_magin");
            }
            if (currentWeapon.typeWeapon == Weapon.TypeWeapon.smg)
            {
                VSound.Play("smg_magin");
            }
            if (currentWeapon.typeWeapon == Weapon.TypeWeapon.rifl)
            {
                VSound.Play("rif_magin");
            }
        }).AddTo(disAnimator);
        VAnimatorEvent.eventAnima.TakeUntilDisable(this).Where(s=>s=="slider").Take(1).Subscribe(_ =>
        {
            if (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol)
            {
                VSound.Play("pist_slider");
            }
            if (currentWeapon.typeWeapon == Weapon.TypeWeapon.smg)
            {
                VSound.Play("smg_slider");
            }
            if (currentWeapon.typeWeapon == Weapon.TypeWeapon.rifl)
            {
                VSound.Play("rif_slider");
            }
        }).AddTo(disAnimator);
    }

    void SpawnShell()
    {
        // Spawns a casing at the weapon's shell point, shows the pistol or rifle model inside it,
        // throws it with random velocity and spin, and destroys it after 5 seconds.
        GameObject shell = VLab.spawnObj(shellObj, currentWeapon.shellPath);
        shell.transform.SetParent(null);
        if (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol)
        {
            VLab.findChildObj(shell.transform,"shell_handgun_2").SetActive(true);
        }
        else
        {
            VLab.findChildObj(shell.transform,"shell_rifle_2").SetActive(true);
        }

        Rigidbody rig = shell.GetComponent<Rigidbody>();
        if (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol)
        {
            rig.velocity = Vector3.up * UnityEngine.Random.Range(25F, 50F) + Vector3.right * UnityEngine.Random.Range(0f, 20F) + Vector3.back * UnityEngine.Random.Range(-5F, 0F);
        }
        else
        {
            // Weapon index 3 ejects its casings to the left, and the other long guns eject them to
            // the right.
            if (Setting.Inst.gb.choose == 3)
            {
                rig.velocity = Vector3.up * UnityEngine.Random.Range(-10f, 10F) + Vector3.left * UnityEngine.Random.Range(25F, 50F) + Vector3.back * UnityEngine.Random.Range(-10f, 10F);
            }
            else
            {
                rig.velocity = Vector3.up * UnityEngine.Random.Range(-10f, 10F) + Vector3.right * UnityEngine.Random.Range(25F, 50F) + Vector3.back * UnityEngine.Random.Range(-10f, 10F);
            }
        }
        rig.angularVelocity = new Vector3(UnityEngine.Random.Range(-10f, 10F), UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-10f, 10F));
        Destroy(shell,5);
    }

    void SetStart()
    {
        // Uses the saved choice as an index into weaponList and activates only that weapon.
        currentWeapon = weaponList[Setting.Inst.gb.choose];
        foreach (var weapon in weaponList)
        {
            weapon.gameObject.SetActive(weapon == currentWeapon);
        }
        touchPadWeapon.gameObject.SetActive(false);
        VSound.Play("fon", true, true, true, 1);
        EquipParts();
        isCanReload.Value = true;
        isLaser.Value = false;
        isLight.Value = false;
        isEditMode.Value = true;
        // Starts in edit mode: the fire-mode panel, modeCanvasGroup[1], is hidden at once and
        // blocks no input.
        modeCanvasGroup[1].blocksRaycasts = false;
        modeCanvasGroup[1].DOFade(0, 0);
        VStateAnimator.PlayAnima("hammer",timeBitHammer*2,0,1,Ease.Linear,true);
        mainWeaponTrans.rotation = Quaternion.identity;
        touchPad.SetZoom(touchPad.defaultZoom);
        touchPad.Orbit(0, 0);
    }

    /// <summary>
    /// Updates the part buttons: items missing on the current weapon are hidden, and the rest are
    /// switched off and on again so their enable handlers run with the new chooseID. The mark on an
    /// item shows when its index is in the saved list, which assumes partItemList and partList use
    /// the same order.
    /// </summary>
    public void ShowPartPad()
    {
        DataSave ds = Setting.Inst.ds;
        for (var i = 0; i < partItemList.Count; i++)
        {
            if (i == 0)
            {
                // Item 0 is the clear-all button and never gets a selection mark.
                partItemList[i].selectImage.gameObject.SetActive(false);
                continue;
            }
            if (!currentWeapon.partsList.Any(x => x.groupPart == partItemList[i].groupPart&&x.id == partItemList[i].id))
            {
                partItemList[i].gameObject.SetActive(false);
            }
            else
            {
                partItemList[i].GetComponent<VButtonLock>().chooseID = Setting.Inst.gb.choose;
                partItemList[i].gameObject.SetActive(false);
                partItemList[i].gameObject.SetActive(true);
            }
            partItemList[i].selectImage.gameObject.SetActive(ds.partEquipLis[Setting.Inst.gb.choose].numEquipPart.Any(x => x == i));
        }
    }

    /// <summary>
    /// Shows each part model of the current weapon that is in the saved list, then updates the
    /// silencer, laser, magazine and scope state from it.
    /// </summary>
    public void EquipParts()
    {
        foreach (var part in currentWeapon.partsList)
        {
            part.mainObj.SetActive(IsEquipPart(part.groupPart, part.id));
        }

        CheckSilencer();
        CheckLaser();
        CheckMagazine();
        CheckScope();
    }

    bool IsEquipPart(GroupPart groupPart,int id)
    {
        DataSave ds = Setting.Inst.ds;
        // Looks up where this group and id sit in partList and checks whether that index is saved;
        // a pair missing from partList gives -1 and so counts as not equipped.
        return ds.partEquipLis[Setting.Inst.gb.choose].numEquipPart.Any(v=>v==partList.FindIndex(x=>x.groupPart == groupPart && x.id == id));
    }

    private void OnDisable()
    {
        disAnimator.Clear();
        dis.Clear();
        // Saves progress on every disable, which also covers leaving the scene.
        Setting.Inst.SaveProgress();
        VSound.DestroyAllSounds();
    }

    void CheckSilencer()
    {
        // Silencer id 0 wins if both are saved; force-notify makes listeners run even when the
        // value is the same.
        if (IsEquipPart(GroupPart.silencer,0))
        {
            numEquipSilencer.SetValueAndForceNotify(1);
        }else if (IsEquipPart(GroupPart.silencer,1))
        {
            numEquipSilencer.SetValueAndForceNotify(2);
        }
        else
        {
            numEquipSilencer.SetValueAndForceNotify(0);
        }
    }

    void CheckLaser()
    {
        // Checks the first laser part of this weapon type (id 0 for pistols, 2 otherwise) before
        // the second (id 1 or 3).
        if (IsEquipPart(GroupPart.laser,currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol?0:2))
        {
            numEquipLaser.SetValueAndForceNotify(1);
        }else if (IsEquipPart(GroupPart.laser,1+(currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol?0:2)))
        {
            numEquipLaser.SetValueAndForceNotify(2);
        }
        else
        {
            numEquipLaser.SetValueAndForceNotify(0);
        }

    }

    void CheckMagazine()
    {
        isMagazine.Value = IsEquipPart(GroupPart.magazine, 0);
    }

    void CheckScope()
    {
        int num = 0;
        // If both scopes are saved, id 1 wins because it is checked last.
        if (IsEquipPart(GroupPart.scope,0))
        {
            num = 1;
        }
        if (IsEquipPart(GroupPart.scope,1))
        {
            num = 2;
        }
        // The extra objects of each scope part on the weapon show only while no scope is equipped.
        for (int i = 0; i < 2; i++)
        {
            if (!currentWeapon.partsList.Any(x=>x.groupPart == GroupPart.scope && x.id == i))
            {
                continue;
            }
            foreach (var obj in GetPartWeapon(GroupPart.scope,i).dopObjList)
            {
                obj.gameObject.SetActive(num == 0);
            }
        }
        numEquipScope.Value = num;
    }

    Weapon.Parts GetPartWeapon(GroupPart groupPart,int id)
    {
        return currentWeapon.partsList.FirstOrDefault(x=>x.groupPart == groupPart&&x.id == id);
    }

    /// <summary>
    /// Plays a 0.5 s twirl image effect from 0 to 360 degrees, killing any twirl still running, and
    /// moves the weapon to the edit start point or the weapon's fire-mode camera position. It also
    /// swaps the active touch pad and fades the two mode panels, with only the visible one taking
    /// input.
    /// </summary>
    void ChangeMode(bool isEdit)
    {
        float timeAnima = 0.5f;
        twirl.enabled = true;
        if (twirlTween != null)
        {
            twirlTween.Kill();
        }
        twirlTween = DOVirtual.Float(0, 360, timeAnima, x=>
        {
            twirl.angle = x;
        }).SetEase(Ease.Linear).OnComplete(()=>
        {
            twirl.enabled = false;
        });
        if (isEdit)
        {
            mainWeaponTrans.DOMove(startPositionTransList[isEdit?0:1].position,timeAnima);
        }
        else
        {
            mainWeaponTrans.DOMove(currentWeapon.fireModeCamPositon,timeAnima);
        }
        mainWeaponTrans.DORotateQuaternion(Quaternion.identity,timeAnima);
        touchPadWeapon.gameObject.SetActive(!isEdit);
        touchPad.gameObject.SetActive(isEdit);
        modeCanvasGroup[0].blocksRaycasts = isEdit;
        modeCanvasGroup[0].DOFade(isEdit?1:0,timeAnima);
        modeCanvasGroup[1].blocksRaycasts = !isEdit;
        modeCanvasGroup[1].DOFade(isEdit?0:1,timeAnima);
    }

    public void ResetTarget()
    {
        // Clears bullet marks by destroying every object tagged "decal".
        GameObject[] targets = GameObject.FindGameObjectsWithTag("decal");
        for (int i = 0; i < targets.Length; i++)
        {
            Destroy(targets[i]);
        }
    }

    /// <summary>
    /// Sets up shared settings when the scene was opened directly, not from scene 0, and makes
    /// Escape load scene 0.
    /// </summary>
    void ManyScene()
    {
        Setting.Inst.Init();
        AdmobController.Instance.SceneLoading();
        Observable.EveryUpdate().TakeUntilDisable(gameObject).Subscribe(_ =>
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                SceneManager.LoadSceneAsync(0);
            }
        });
    }
    /// <summary>
    /// Part category; Part entries, weapon parts and part buttons are matched by this group
    /// together with an id.
    /// </summary>
    public enum GroupPart
    {
        none,
        laser,
        magazine,
        silencer,
        scope,
        grip
    }
    [Serializable]
    public struct Part
    {
        public GroupPart groupPart;
        public int id;
        public string enName;
        public string ruName;
    }
}

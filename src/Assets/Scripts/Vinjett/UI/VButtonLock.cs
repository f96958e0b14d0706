/*
 * Adds a purchase lock to VButton. On enable it reruns the base wiring, reads the price from
 * Setting, and derives numLock, which SetView turns into a lock image or a coin badge with the
 * price. Clicks that match this button's name and id on the shared onClick stream open a
 * VAdsPopup. From there the player can watch an ad to unlock, spend coins, or, when short of
 * coins, earn some. Confirming through eventOk clears the saved lock and sets numLock to 0. Clicks
 * on an unlocked button go out on onClickLockButton. A chooseID of 0 or above selects the save
 * calls that take the extra chooseID argument.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/*
Компонент Кнопки  для кнопок с блокировками
_________________________________________

*/
public class VButtonLock : VButton
{
    [Header("Закрытая кнопка")]
    [Header("Объекты")]
    public Image lockImage; // Закрывающая картинка

    public GameObject coinObj;

    public Text costText;

    [Header("Настройки")]
    public bool isScene;

    public static Subject < VButtonLock > onClickLockButton = new Subject<VButtonLock>();
    
    /// <summary>
    /// Overwritten from Setting on every enable: -1 is unlocked by an ad, a positive value is a
    /// coin price, and 0 is open.
    /// </summary>
    [Tooltip("0-Открыто -1-Закрыто рекламой 2-Закрыто монетой")]
    public int cost;

    public int typeButton;

    /// <summary>
    /// Negative uses the save calls without a chooseID argument.
    /// </summary>
    public int chooseID = -1;

    [HideInInspector]
    public IntReactiveProperty numLock;

    private void OnEnable()
    {
        // Unity calls this class's OnEnable instead of VButton's, so the base wiring has to be run
        // here explicitly.
        SetOnEnable();

        // Must come before the subscription below, because it replays numLock at once and SetView
        // prints cost.
        cost = Setting.Inst.GetCostValue(nameObject, id);
        
        // Runs SetView immediately with the current value and again on every change.
        numLock.TakeUntilDisable(gameObject).Subscribe(x => { SetView(); });

        if (chooseID < 0)
        {
            // Example: if the save says unlocked, or cost is 0, the result is 0; if locked, cost
            // 50 gives 2 and cost -1 gives 1.
            numLock.Value = (cost == 0 || !Setting.Inst.GetSaveLockValue(nameObject + id))
                ? 0
                : (cost > 0 ? 2 : 1);

            // onClick only fires from the base when isAutoChangeState is off or the object has no
            // Image, so locking depends on that setting.
            onClick.TakeUntilDisable(gameObject)
                .Where(x => x.nameObject == nameObject && x.id == id).Subscribe(__ =>
                {
                    if (Setting.Inst.GetSaveLockValue(nameObject + id))
                    {
                        // Only typeButton 0 opens popups; other types do nothing while locked.
                        if (typeButton == 0)
                        {
                            if (cost == -1)
                            {
                                VAdsPopup.Init(3, 0, 0, 0);

                                // Take(1) handles only the first OK, and AddTo ties the
                                // subscription to the popup's disposables.
                                VAdsPopup.eventOk.Take(1).Subscribe(_ =>
                                {
                                    Setting.Inst.OnLockSaveItem(nameObject+ id, false);
                                    numLock.Value = 0;
                                }).AddTo(VAdsPopup.disPopup);
                            }

                            else if (Setting.Inst.COIN.Value >= cost)
                            {
                                // There are enough coins, so on OK the cost is deducted before the
                                // item is unlocked.
                                VAdsPopup.Init(2, 0, cost, 0);

                                VAdsPopup.eventOk.Take(1).Subscribe(_ =>
                                {
                                    Setting.Inst.COIN.Value -= cost;
                                    Setting.Inst.OnLockSaveItem(nameObject + id, false);
                                    numLock.Value = 0;
                                }).AddTo(VAdsPopup.disPopup);
                            }
                            else
                            {
                                // There are not enough coins, so OK grants coinForAds and saves
                                // progress, but the button stays locked until it is clicked again.
                                VAdsPopup.Init(1, Setting.Inst.db.coinForAds, cost,
                                    Setting.Inst.COIN.Value);

                                VAdsPopup.eventOk.Take(1).Subscribe(_ =>
                                {
                                    Setting.Inst.COIN.Value += Setting.Inst.db.coinForAds;
                                    Setting.Inst.SaveProgress();
                                }).AddTo(VAdsPopup.disPopup);
                            }
                        }
                    }
                    else
                    {
                        // An unlocked button reports its click on this separate stream.
                        onClickLockButton.OnNext(this);
                    }
                });
        }
        else
        {
            // Same derivation and flow as above, but the saved lock is also keyed by chooseID.
            numLock.Value =
                (cost == 0 || !Setting.Inst.GetSaveLockValue(nameObject + id, chooseID)) 
                    ? 0
                    : (cost > 0 ? 2 : 1);

            onClick.TakeUntilDisable(gameObject)
                .Where(x => x.nameObject == nameObject && x.id == id).Subscribe(__ =>
                {
                    if (Setting.Inst.GetSaveLockValue(nameObject + id, chooseID))
                    {
                        if (typeButton == 0)
                        {
                            if (cost == -1)
                            {
                                VAdsPopup.Init(3, 0, 0, 0);

                                VAdsPopup.eventOk.Take(1).Subscribe(_ =>
                                {
                                    Setting.Inst.OnLockSaveItem(nameObject + id, false, chooseID);
                                    numLock.Value = 0;
                                }).AddTo(VAdsPopup.disPopup);
                            }

                            else if (Setting.Inst.COIN.Value >= cost)
                            {
                                VAdsPopup.Init(2, 0, cost, 0);

                                VAdsPopup.eventOk.Take(1).Subscribe(_ =>
                                {
                                    Setting.Inst.COIN.Value -= cost;
                                    Setting.Inst.OnLockSaveItem(nameObject + id, false, chooseID);
                                    numLock.Value = 0;
                                }).AddTo(VAdsPopup.disPopup);
                            }
                            else
                            {
                                VAdsPopup.Init(1, Setting.Inst.db.coinForAds, cost,
                                    Setting.Inst.COIN.Value);

                                VAdsPopup.eventOk.Take(1).Subscribe(_ =>
                                {
                                    Setting.Inst.COIN.Value += Setting.Inst.db.coinForAds;
                                    Setting.Inst.SaveProgress();
                                }).AddTo(VAdsPopup.disPopup);
                            }
                        }
                    }
                    else
                    {
                        onClickLockButton.OnNext(this);
                    }
                });
        }
    }

    /// <summary>
    /// Only typeButton 0 has visuals. The price text is refreshed even when the button is open.
    /// </summary>
    public void SetView()
    {
        if (typeButton == 0)
        {
            if (lockImage != null)
            {
                lockImage.gameObject.SetActive(numLock.Value == 1);
            }

            if (coinObj != null)
            {
                coinObj.gameObject.SetActive(numLock.Value == 2);
            }

            if (costText != null)
            {
                costText.text = cost.ToString();
            }
        }
    }
}

/*
 * Drives one shared popup for a coin shortage, a purchase or an ad unlock, and reports its OK
 * button through a static subject. Init finds the popup even while it is inactive, activates it
 * and fills in the text. Activation runs OnEnable, which wires the buttons. Close then clears
 * disPopup and hides the popup.
 */
using System.Linq;
using UniRx;
using UnityEngine;

/*
Окно покупки или разблокировки за рекламу
_________________________________________

1 - мало монет: монеты за рекламу
2 - покупка за монеты
3 - разблокировка за рекламу
*/
public class VAdsPopup : MonoBehaviour
{
    public static Subject<Unit> eventOk = new Subject<Unit>();

    /// <summary>
    /// Callers keep their eventOk subscriptions here, so clearing it on Close or on the next Init
    /// drops the offer of a popup that was closed or replaced.
    /// </summary>
    public static CompositeDisposable disPopup = new CompositeDisposable();

    private void OnEnable()
    {
        var item = GetComponent<VItem>();
        item.GetBtn("ok").OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            // The OK event fires before Close clears disPopup, so the current offer's handler
            // still runs.
            eventOk.OnNext(Unit.Default);
            Close();
        });
        // TakeUntilDisable ends both button subscriptions when the popup hides, so each opening
        // wires them only once.
        item.GetBtn("close").OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => Close());
    }

    private void Close()
    {
        disPopup.Clear();
        gameObject.SetActive(false);
    }

    public static void Init(int type, int coinForAds, int cost, int coin)
    {
        var popup = Resources.FindObjectsOfTypeAll<VAdsPopup>().FirstOrDefault();
        disPopup.Clear();
        popup.gameObject.SetActive(true);
        // Any type other than 1 or 2 falls through to the ad-unlock text.
        popup.GetComponent<VItem>().GetText("text").text =
            type == 1 ? "Not enough coins: " + coin + "/" + cost + ". Watch an ad for " + coinForAds + " coins?" :
            type == 2 ? "Buy for " + cost + " coins?" :
            "Watch an ad to unlock?";
    }
}

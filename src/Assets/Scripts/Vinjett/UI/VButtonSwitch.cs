/*
 * Binds a Button to one of four VPreferences flags chosen by type. A click plays a sound and flips
 * the flag, and the flag sets the button's look. The subscriptions go into dis, which is created
 * on enable and cleared on disable, so each enable wires them afresh.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/*
Компонент для типовой кнопки-переключателя настроек
_________________________________________

*/
public class VButtonSwitch : MonoBehaviour
{
    public enum ButtonType
    {
        sound,camera,vibro,light
    }
    public ButtonType type;

    public List<Sprite> spriteList;

    private Button btn;
    
    private CompositeDisposable dis;

    private void OnEnable()
    {
        dis = new CompositeDisposable();

        btn = GetComponent<Button>();

        if (type == ButtonType.sound)
        {
            rxBtn(VPreferences.soundEnabled);
        }
        else if (type == ButtonType.camera)
        {
            rxBtn(VPreferences.cameraEnabled);
        }
        else  if (type == ButtonType.vibro)
        {
            rxBtn(VPreferences.vibrationEnabled);
        }
        else  if (type == ButtonType.light)
        {
            rxBtn(VPreferences.lightEnabled);
        }
        
    }

    private void rxBtn(BoolReactiveProperty typeEnable)
    {        
        btn.OnClickAsObservable().Subscribe(_ =>
        {
            VSound.Click();
            typeEnable.Value = !typeEnable.Value;
        }).AddTo(dis);
        
        // Fires at once with the current value. With two or more sprites, sprite 1 means on; with
        // fewer, an off flag dims the image to half gray.
        typeEnable.Subscribe(b =>
        {
            if(spriteList.Count > 1){
            btn.image.sprite=  spriteList[b ? 1 : 0];
            }else{
            btn.image.color = new Color(b? 1:0.5F,b? 1:0.5F, b? 1:0.5F);
            }
        }).AddTo(dis);
    }

    private void OnDisable()
    {
        dis.Clear();
    }
}

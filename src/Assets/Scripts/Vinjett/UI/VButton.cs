/*
 * Sends a UI button's clicks to one static stream shared by every instance and, when the object
 * has an Image, drives its look from an integer state. SetOnEnable runs on each enable. It finds
 * the Image, or a Button if there is none, and subscribes to state to swap sprites or tint the
 * image. It also subscribes to clicks, which play a per-state sound and then either publish on
 * onClick or advance the state. All of these subscriptions end on disable through
 * TakeUntilDisable. GetButton finds an instance by name and id and caches it in the static list.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

/*
Компонент Кнопки  для текстовых кнопок
_________________________________________

*/
public class VButton : MonoBehaviour
{
    [Header("Настройки")]

    public string nameObject; // название кнопки

    public int id; // id кнопки

    public bool isAutoChangeState;
    
    public IntReactiveProperty state; // активное состояние кнопки

    /// <summary>
    /// Shared by all instances, so listeners must filter by nameObject and id, as VButtonLock does.
    /// </summary>
    public static Subject<VButton> onClick = new Subject<VButton>();

    public static List<VButton> listObject = new List<VButton>();

    public List<string> soundNames;

    [Header("Ресурсы")]
    public List<Sprite> sprites; // Спрайт кнопки

    [HideInInspector]
    public Image image; // Отображение кнопки

    [HideInInspector]
    public Button btn;

    private UnityEngine.Color startColor;

    private void OnEnable()
    {
        SetOnEnable();
    }
    
    public void SetOnEnable()
    {
        // Components are looked up only once, and startColor records the first Image color so that
        // later tints always scale from it.
        if (image == null)
        {
            image = GetComponent<Image>();
            if (image)
            {
                startColor = image.color;
            }
            else
            {
                btn = GetComponent<Button>();
            }
        }

        if (image != null)
        {
            state.TakeUntilDisable(gameObject).Subscribe(x =>
            {
                if (sprites.Count > x)
                {
                    image.sprite = sprites[x];
                }
                else
                {
                    // Example: state 1 gives ratio 0.5, so each channel is doubled, while state 0
                    // keeps the original color; the three-argument Color constructor sets alpha to
                    // 1.
                    float ratio = 1F / (1 + x);
                    // The tint is skipped when a VUIAnimator sits on the same object, which leaves
                    // that animator in control of the color.
                    if (GetComponent<VUIAnimator>() == null)
                        image.color = new UnityEngine.Color(startColor.r / ratio, startColor.g / ratio,
                            startColor.b / ratio);
                }
            });

            image.OnPointerClickAsObservable().TakeUntilDisable(gameObject).Subscribe(_ =>
            {
                // A "-" entry makes that state silent, and an empty entry falls back to the
                // default tap clip.
                if (soundNames.Count > state.Value && soundNames[state.Value] != "-")
                {
                    var nameSe = soundNames.Count <= state.Value || soundNames[state.Value] == string.Empty ? VSound.TAP_CLIP_NAME : soundNames[state.Value];
                    VSound.Play(nameSe, false, true, true, 1F);
                }

                // With auto change on, a click only cycles the state and is not published on
                // onClick.
                if (isAutoChangeState == false)
                {
                    onClick.OnNext(this);
                }
                else
                {
                    NextState();
                }
            });
        }
        else
        {
            // Without an Image there are no state visuals, and every click is published.
            btn.OnPointerClickAsObservable().TakeUntilDisable(gameObject).Subscribe(_ =>
            {
                if (soundNames.Count > state.Value && soundNames[state.Value]!="-")
                {
                    var nameSe = soundNames.Count <= state.Value || soundNames[state.Value] == string.Empty ? VSound.TAP_CLIP_NAME : soundNames[state.Value];
                    VSound.Play(nameSe, false, true, true, 1F);
                }
                onClick.OnNext(this);
            });
        }
    }
    
    public void NextState()
    {
        // Example with 3 sprites: 0→1→2→0. State 0 always moves to 1, even with fewer than two
        // sprites.
        if (state.Value + 1 >= sprites.Count && state.Value != 0)
        {
            state.Value = 0;
        }
        else
        {
            state.Value++;
        }
    }
    
    public static VButton GetButton(string nameObject, int id = 0)
    {
        // The cache is checked first. On a miss, every loaded VButton, inactive ones included, is
        // scanned and a hit is cached; otherwise an error is logged and null is returned.
        var objFind = listObject.FirstOrDefault(x => x.nameObject == nameObject && x.id == id);

        if (objFind == null)
        {
            var _listObject = Resources.FindObjectsOfTypeAll<VButton>();
            objFind = _listObject.FirstOrDefault(x => x.nameObject == nameObject && x.id == id);
            if (objFind != null)
            {
                listObject.Add(objFind);
            }
            else
            {
                Debug.LogError("Кнопки с именем <b>" + nameObject + "</b> не существует");
            }
        }

        return objFind;
    }
}

/*
 * Indexes the RectTransform, Image, Text and Button of an object and all its children, inactive
 * ones included, into res. Entries are keyed by child name, with "self" for the root, so parts can
 * be fetched by name. The isTake flags choose which component kinds are looked up. isActive
 * follows the enabled state, and each change stamps lastUseTime unless isNotDestroy is set.
 * DestroyItem announces the item on the static destroyEvent before destroying it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/*
Компонент для Игровых объектов. Позволяет управлять объектом и поиска его компонентов.
_________________________________________

Ключевые компоненты у объекта:

. Позиция (RectTransform);
. Имиджа (Image);
. Текст (Text);
. Кнопка (Button).

(Компоненты можно брать из дочерних компонентов и работать с ним в UI)
*/
public class VItem : MonoBehaviour
{
    /// <summary>
    /// Shared by all items and emitted just before Destroy is called on the object.
    /// </summary>
    public static Subject<VItem> destroyEvent = new Subject<VItem>();

    [Header("Настройки")]
    public string nameItem;

    public bool isTakeRect = true;

    public bool isTakeImage;

    public bool isTakeText;

    public bool isTakeBtn;

    [HideInInspector]
    public int numberTypeItem;
    
    public bool isFixed;

    public bool isUseScreenControl;

    public bool isNotDestroy;
    
    [Header("Парметры")]
    
    public BoolReactiveProperty isActive;

    public bool isEngaged;

    [HideInInspector]
    public float lastUseTime;

    [Header("Ресурсы")]

    public List<Res> res;

    private void Awake()
    {
        TakeRes();

        // Subscribing replays the current value, so lastUseTime is also stamped here in Awake.
        // isNotDestroy is checked again on every change.
        isActive.Where(b => !isNotDestroy).Subscribe(_ => { lastUseTime = Time.time; }).AddTo(this);
    }
    
    public void TakeRes()
    {
        // Clearing first means that repeated calls rebuild the list instead of duplicating
        // entries.
        res.Clear();
        var childs = GetComponentsInChildren<Transform>(true);
        
        for (var i = 0; i < childs.Length; i++)
        {
                // Every transform gets an entry whenever any flag is set, and fields for kinds
                // that were not requested or not found stay null.
                RectTransform _rect=null;
                Image _image=null;
                Text _txt=null;
                Button _btn=null;

                if (isTakeRect)
                {
                     _rect = childs[i].GetComponent<RectTransform>();
                }

                if (isTakeImage)
                {
                     _image = childs[i].GetComponent<Image>();
                }

                if (isTakeText)
                {
                    _txt = childs[i].GetComponent<Text>();
                }

                if (isTakeBtn)
                {
                    _btn = childs[i].GetComponent<Button>();
                }

                // With all flags off, res stays empty, so every getter rescans and still finds
                // nothing.
                if (isTakeRect||isTakeImage||isTakeText||isTakeBtn)
                {
                    // Names need not be unique. Duplicate child names produce several entries, and
                    // the getters return the first one in the list.
                    res.Add(
                        new Res(
                            childs[i].gameObject == gameObject ? "self" : childs[i].name,_rect,_image,_txt,_btn)
                    );
                }
            }
        }

    private void OnEnable()
    {
        isActive.Value = true;
    }

    private void OnDisable()
    {
        isActive.Value = false;
    }
    
    public void DestroyItem()
    {
        destroyEvent.OnNext(this);
        Destroy(gameObject);    
    }
    
    /// <summary>
    /// The index is built lazily when empty. A missing name, or an entry without a RectTransform,
    /// logs a message and returns null; for example, GetRect() with no argument returns the root's
    /// RectTransform.
    /// </summary>
    public RectTransform GetRect(string nameObject = "self")
    {
        if (res.Count == 0)
        {
            TakeRes();
        }

        var objFind =
            res.FirstOrDefault(x => x.nameObject == nameObject);

        if (objFind == null)
        {
            Debug.Log("Не найден объект <color=#ff4444><b>" + nameObject + "</b></color>");
            return null;
        }

        if (objFind.rect == null)
        {
            Debug.Log("Не найден <color=#ffff44>RectTransform</color> у объекта <color=#ff4444><b>" + nameObject +
                      "</b></color>");
            return null;
        }

        return objFind.rect;
    }
    
    /// <summary>
    /// Same lookup as GetRect. Images are indexed only when isTakeImage is set, so otherwise this
    /// logs and returns null.
    /// </summary>
    public Image GetImage(string nameObject = "self")
    {
        if (res.Count == 0)
        {
            TakeRes();
        }

        var objFind =
            res.FirstOrDefault(x => x.nameObject == nameObject);

        if (objFind == null)
        {
            Debug.Log("Не найден объект <color=#ff4444><b>" + nameObject + "</b></color>");
            return null;
        }

        if (objFind.image == null)
        {
            Debug.Log("Не найден <color=#ffff44>Image</color> у объекта <color=#ff4444><b>" + nameObject + "</b></color>");
            return null;
        }

        return objFind.image;
    }
    
    /// <summary>
    /// Same lookup; Text is indexed only when isTakeText is set.
    /// </summary>
    public Text GetText(string nameObject = "self")
    {
        if (res.Count == 0)
        {
            TakeRes();
        }

        var objFind =
            res.FirstOrDefault(x => x.nameObject == nameObject);

        if (objFind == null)
        {
            Debug.Log("Не найден объект <color=#ff4444><b>" + nameObject + "</b></color>");
            return null;
        }

        if (objFind.txt == null)
        {
            Debug.Log("Не найден <color=#ffff44>Text</color> у объекта <color=#ff4444><b>" + nameObject + "</b></color>");
            return null;
        }

        return objFind.txt;
    }
    
    /// <summary>
    /// Same lookup; Buttons are indexed only when isTakeBtn is set.
    /// </summary>
    public Button GetBtn(string nameObject = "self")
    {
        if (res.Count == 0)
        {
            TakeRes();
        }

        var objFind =
            res.FirstOrDefault(x => x.nameObject == nameObject);

        if (objFind == null)
        {
            Debug.Log("Не найден объект <color=#ff4444><b>" + nameObject + "</b></color>");
            return null;
        }

        if (objFind.btn == null)
        {
            Debug.Log("Не найден <color=#ffff44>Button</color> у объекта <color=#ff4444><b>" + nameObject + "</b></color>");
            return null;
        }

        return objFind.btn;
    }
        
    [Serializable]
    public class Res
    {
        public string nameObject;
        public RectTransform rect;
        public Image image;
        public Text txt;
        public Button btn;

        public Res(string nameObject, RectTransform rect, Image image, Text txt,Button btn)
        {
            this.nameObject = nameObject;
            this.rect = rect;
            this.image = image;
            this.txt = txt;
            this.btn = btn;
        }
    }
}

using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/*
Конструктор для выводы различных значений на UI в текстовом формате. Позволяет не писать конструкцию text.text =XXX; и использовать ее через установку значения переменной.
_________________________________________

. Формат для 0 знаков после запятой
. Формат для чисел с плавающей запятой 
. Формат для строки


int money=52; 

text.text= "money:"+money.ToString();

(в компонент text)

FindText("Coin").value.Value= money; 

(через скрипт)
*/
public class VTextValue : MonoBehaviour
{
    public enum FormatValue
    {
        i,f,s
    };

    public string nameText;
    public FloatReactiveProperty value;
    public StringReactiveProperty valueString;
    public FormatValue format;

    private Text text;

    private CompositeDisposable dis;
    
    private void OnEnable()
    {
        dis = new CompositeDisposable();
        text = GetComponent<Text>();

        // Both properties replay on subscribe, so the text is rewritten on every enable. Example:
        // 2.4 shows "2" as i and "2.40" as f.
        value.Subscribe(x =>
        {
            if (format == FormatValue.i)
                text.text = x.ToString("0");

            if (format == FormatValue.f)
                text.text = x.ToString("F");

            if (format == FormatValue.s)
                text.text = x.ToString();
        }).AddTo(dis);
        
        // The replay is skipped only for an empty string, so an unset string keeps the number
        // shown; a set one runs second and wins.
        valueString.Skip(string.IsNullOrEmpty(valueString.Value) ? 1 : 0).Subscribe(x => { text.text = valueString.Value; }).AddTo(dis);
    }

    private void OnDisable()
    {
        dis.Clear();
    }
    
    public static VTextValue FindText(string nameText)
    {
        var lis = Resources.FindObjectsOfTypeAll<VTextValue>();

        var text = lis.FirstOrDefault(x => x.nameText == nameText);

        return text;
    }
}

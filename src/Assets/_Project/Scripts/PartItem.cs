/*
 * Holds a panel item's part group, id and selection image.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartItem : MonoBehaviour
{
    public GameMode.GroupPart groupPart;
    public int id;
    public Image selectImage;
}

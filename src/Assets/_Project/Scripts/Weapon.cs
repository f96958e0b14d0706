/*
 * Data only: one weapon's ammo and shot settings, its fittable parts (each with a main object and
 * extra transforms), references to its animated and visual pieces, and fire-mode camera positions
 * with aim offsets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public enum TypeWeapon
    {
        pistol,
        smg,
        rifl
    }

    [Serializable]
    public class Parts
    {
        public GameMode.GroupPart groupPart;
        public int id;
        public GameObject mainObj;
        public List<Transform> dopObjList;
    }

    [Header("Параметры")]
    public TypeWeapon typeWeapon;
    public int ammo;
    public int ammoPlus;
    public float timeShot;
    public bool isHammer;
    [Header("Обвес")]
    public List<Parts> partsList;
    [Header("Объекты")]
    public Animator animator;
    public GameObject magazineObj;
    public Transform shellPath;
    public List<ParticleSystem> particleList;
    public GameObject aimCanvasObj;
    [Header("Режим стрельбы")]
    public Vector3 fireModeCamPositon;
    public Vector3 fireModeCamAimPositon;
    public Vector3[] offsetCamAim;
    public Vector3[] offsetAim;
}

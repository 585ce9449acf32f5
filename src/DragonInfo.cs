/*
 * Per-dragon data that DragonList searches by ID; ID defaults to -1.
 */
using UnityEngine;

public class DragonInfo : MonoBehaviour
{
    public string AssetName;
    public string Name;
    public GameObject DeathFX;
    public string Lore;
    public PackedSprite Image;
    public int ID = -1;
    public float DestroyTime = 1f;
}

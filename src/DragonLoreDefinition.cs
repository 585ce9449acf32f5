/*
 * Plain holder for a dragon name, lore text and sprite.
 */
using UnityEngine;

public class DragonLoreDefinition : MonoBehaviour
{
    public string DragonName;
    public string Lore;
    public PackedSprite Image;
}

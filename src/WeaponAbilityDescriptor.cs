/*
 * Holds inspector references to one ability slot's check mark, lock label, overlay and texts.
 */
using UnityEngine;

public class WeaponAbilityDescriptor : MonoBehaviour
{
	public PackedSprite CheckMark;
	public SpriteText LevelLock;
	
	public GameObject DisabledOverlay;
	
	public SpriteText Affect;
	public SpriteText AbilityName;
}

/*
 * Holds one achievement row's widgets, which AchievementDef fills while skipping any left null.
 */
using UnityEngine;

public class AchievementItem : MonoBehaviour
{
	public SpriteText Name;
	public SpriteText Description;
	public SpriteText Reward;
	public SpriteText Completion;
	
	public PackedSprite IconPlaceholder;
	public PackedSprite DisabledState;
}

/*
 * Holds one world's data: its name, the enemies drawn for its normal, miniboss and boss stages, a
 * background that MapList activates only while this world is current, and the tablet colors.
 */
using UnityEngine;

public class MapInfo : MonoBehaviour
{
    public string       MapName;
    public DragonInfo[] Mobs;
    /// <summary>
    /// MapList takes index 0 at stage 4 and index 1 at stage 8.
    /// </summary>
    public DragonInfo[] Minibosses;
    public DragonInfo   Boss;
    public GameObject   Background;

    // Colors of the map tablet while this map is shown
    public Color        TabletLineColor;
    public Color        TabletEnemyGemColor;
    public Color        TabletMinibossGemColor;
    public Color        TabletBossGemColor;
    public Color        TabletDisabledEnemyGemColor;
    public Color        TabletDisabledMinibossGemColor;
    public Color        TabletDisabledBossGemColor;
    public Color        TabletCurrentIndicatorColor;
    public Material     TabletStoneMaterial;
}

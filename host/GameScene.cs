// The game scene, built in code by GameScene.Battlefield.cs and GameScene.Menus.cs.
public static partial class GameScene {
    public static void Build() {
        global::Build.Clear();
        Battlefield();
        HelperAndAchievements();
        WeaponPanels();
        Menus();
        LinkWeaponPanels();
        LinkMenus();
    }
}

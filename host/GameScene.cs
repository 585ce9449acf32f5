// The game scene, built in code by the parts in GameScene.Part1.cs and GameScene.Part2.cs.
public static partial class GameScene {
    public static void Build() {
        global::Build.Clear();
        Part1();
        Part2();
        Part3();
        Part4();
        Link1();
        Link2();
    }
}

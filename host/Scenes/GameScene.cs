// Placeholder until the GameScene builder is written.
public static class GameScene { public static void Build() { } }

// Placeholder until the LastBattleScene builder is written.
public static class LastBattleScene { public static void Build() { } }

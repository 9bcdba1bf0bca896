// Placeholder until the ending scene builders are written.
public static class EndingScenes { public static void BuildGood() { } public static void BuildBad() { } }

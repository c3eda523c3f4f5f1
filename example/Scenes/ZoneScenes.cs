public static class ZoneScenes { public static void Register() { } }

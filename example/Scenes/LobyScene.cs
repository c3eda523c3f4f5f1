public static class LobyScene { public static void Register() { } }

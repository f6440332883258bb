public static class Settings
{
    // off: the trainer asks for the standard entries only
    public static bool holding_includeSDE = false;
}

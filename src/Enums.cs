/// <summary>
/// 游戏中用到的枚举
/// </summary>
public static class Enums
{
    // Chinese is the zero value: an unknown saved language leaves it.
    public enum Language
    {
        Chinese,
        English,
        Japanese
    }

    // None comes first, so the first SetGameState(Scanning) is a real change.
    public enum GameState
    {
        None,
        Scanning,
        Playing
    }

    public enum TollBarState
    {
        Show,
        Hide
    }

    public enum ScreenState
    {
        Vertical,
        Horizontal
    }
}

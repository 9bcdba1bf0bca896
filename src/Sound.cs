/// <summary>
/// Indexes into SoundManager.fxList for the effects named here. They follow the highest index the
/// scripts use as a literal (62), so the fx list must hold at least 67 clips.
/// </summary>
public class Sound
{
    public const int SWORD_PULL = 63;
    public const int THIEF_TELEPORT = 64;
    public const int TROLL_CHAINS_BREAK = 65;
    public const int TROLL_SPIT = 66;
}

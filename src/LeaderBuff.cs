/// <summary>
/// Plain data holder pairing two public integers, type and power, with no validation and zero
/// defaults.
/// </summary>
public class LeaderBuff
{
    public int type;
    public int power;
}

/// <summary>
/// Plain data holder of three public integers and two public floats, unvalidated, each defaulting
/// to zero.
/// </summary>
public class EnchantBuff
{
    public int rate;
    public float duTime;

    public float powerRate;
    public int count;
    public int ccType;
}

/*
 * Adds a chest's card count and minimum and maximum gold to the shared in-app product record. Each
 * field defaults to zero and is set and read through its own get/set pair.
 */
using NordaVel.Structs;

public class InAppChestInfo : InAppProductInfo
{
    private int cardCount;
    private int minGoldRange;
    private int maxGoldRange;


    public void setCardCount(int value_)
    {
        this.cardCount = value_;
    }
    public int getCardCount()
    {
        return this.cardCount;
    }
    public void setminGoldRange(int value_)
    {
        this.minGoldRange = value_;
    }
    public int getminGoldRange()
    {
        return this.minGoldRange;
    }

    public void setmaxGoldRange(int value_)
    {
        this.maxGoldRange = value_;
    }
    public int getmaxGoldRange()
    {
        return this.maxGoldRange;
    }
}

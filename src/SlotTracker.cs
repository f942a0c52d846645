/// <summary>
/// Holds one int per slot and reports when every slot agrees. Record and RecordWithTag store a
/// value (RecordWithTag also stores a tag), then compare each slot with slot 0; if all match, they
/// reset the slots to -1 and return true. Example with size 2: Record(0, 5) gives 5, -1 and false;
/// Record(1, 5) then returns true and leaves -1, -1. Initialize must run first. Clear leaves
/// slotTags as they are, and HasAnyValue treats any value above -1 as set.
/// </summary>
public sealed class SlotTracker
{
    private int count;
    private int[] slots;
    public int[] slotTags;

    public void Initialize(int size)
    {
        this.slots = new int[size];
        this.slotTags = new int[size];
        this.count = size;
        this.Clear();
    }

    public void Clear()
    {
        for (int i = 0; i < this.count; i++)
        {
            this.slots[i] = -1;
        }
    }

    public bool Record(int slot, int value)
    {
        this.slots[slot] = value;
        int index = 1;
        while (index < this.count)
        {
            if (this.slots[0] != this.slots[index])
            {
                break;
            }
            index++;
        }
        if (index >= this.count)
        {
            this.Clear();
            return true;
        }
        return false;
    }

    public bool RecordWithTag(int slot, int value, int tag)
    {
        this.slots[slot] = value;
        this.slotTags[slot] = tag;
        int index = 1;
        while (index < this.count)
        {
            if (this.slots[0] != this.slots[index])
            {
                break;
            }
            index++;
        }
        if (index >= this.count)
        {
            this.Clear();
            return true;
        }
        return false;
    }

    public bool HasAnyValue()
    {
        for (int i = 0; i < this.count; i++)
        {
            if (this.slots[i] > -1)
            {
                return true;
            }
        }
        return false;
    }
}

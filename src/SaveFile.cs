using System.Collections.Generic;
using System.IO;

/// <summary>
/// The companion program's saves: a file with the resumable state and a folder of save slots
/// (one sub-folder a slot).
/// </summary>
internal sealed class SaveFile
{
    /// <summary>Extra arguments handed on to the companion.</summary>
    public string ExtraArguments = string.Empty;
    /// <summary>The slot names ListSlots found.</summary>
    public List<string> Slots = new List<string>();
    private string state = string.Empty;
    private string name = string.Empty;
    private string folder = string.Empty;

    /// <summary>
    /// Reads a save; false when it is missing.
    /// </summary>
    public bool Read(string path)
    {
        if (!File.Exists(path))
        {
            return false;
        }
        this.state = File.ReadAllText(path);
        return true;
    }

    /// <summary>
    /// 0: whether the save read holds a state to resume; 1: whether the folder holds a slot.
    /// </summary>
    public bool Holds(int what)
    {
        if (what == 0)
        {
            return this.state.Trim() != string.Empty;
        }
        return Directory.Exists(this.folder) && Directory.GetDirectories(this.folder).Length > 0;
    }

    /// <summary>
    /// Marks the slot as the one to resume in the folder.
    /// </summary>
    public bool MarkResumeSlot(string target, string slot)
    {
        if (!Directory.Exists(target))
        {
            return false;
        }
        File.WriteAllText(Path.Combine(target, this.name), slot);
        return true;
    }

    /// <summary>
    /// The file name and folder the saves are kept under.
    /// </summary>
    public void SetLocation(string fileName, string saveFolder)
    {
        this.name = fileName;
        this.folder = saveFolder;
    }

    /// <summary>
    /// Whether the slot exists in the folder.
    /// </summary>
    public bool SlotExists(string slot)
    {
        return slot != string.Empty && Directory.Exists(Path.Combine(this.folder, slot));
    }

    /// <summary>
    /// Copies a file of the folder to the target.
    /// </summary>
    public bool CopyFile(string fileName, string target)
    {
        string source = Path.Combine(this.folder, fileName);
        if (!File.Exists(source))
        {
            return false;
        }
        File.Copy(source, target, true);
        return true;
    }

    /// <summary>
    /// Lists the slots of the folder into Slots, the given one first when it is there.
    /// </summary>
    public void ListSlots(string slot)
    {
        this.Slots.Clear();
        if (!Directory.Exists(this.folder))
        {
            return;
        }
        foreach (string path in Directory.GetDirectories(this.folder))
        {
            string found = Path.GetFileName(path);
            if (found == slot)
            {
                this.Slots.Insert(0, found);
            }
            else
            {
                this.Slots.Add(found);
            }
        }
    }
}

using System.Collections.Generic;

/// <summary>
/// The known items and their saved counts.
/// </summary>
public class ItemManager
{
    public static ItemManager instance = new ItemManager();

    public List<Item> items = new List<Item>();

    /// <summary>
    /// Null for an unknown id.
    /// </summary>
    public Item GetItem(int id)
    {
        return items.Find(item => item.id == id);
    }

    public void AddItem(int id, int count)
    {
        PlayerUtils.Save("ITEM_" + id, PlayerUtils.GetInt("ITEM_" + id) + count);
    }
}

public class Item
{
    public int id;
    public string name;
}

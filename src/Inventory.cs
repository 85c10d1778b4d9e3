/*
 * Holds items in stack slots and lets them move by drag and drop. An ItemSlot keeps one item and
 * its count: Add fills up to maxStack, Split takes from it, and Swap and OnDrop exchange two
 * slots' contents. InventoryController marks itself current on Awake, refills its slots from
 * SaveSystem.items on Start, tracks the selected hotbar slot from number keys, and copies every
 * slot into itemsToSave for SaveSystem.Save.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Voxel_World_Gen
{
    [System.Serializable]
    public class Item
    {
        public string name;
        public int maxStack = 64;
    }

    public class ItemQuantitySlots
    {
        public Item item;

        public ItemQuantitySlots(Item item)
        {
            this.item = item;
        }
    }

    [System.Serializable]
    public class ItemNameAndQuantity
    {
        public string name;
        public int quantity;

        /// <summary>
        /// The JSON serializer uses this constructor to make entries when it reads a save.
        /// </summary>
        public ItemNameAndQuantity()
        {

        }

        public ItemNameAndQuantity(string name, int quantity)
        {
            this.name = name;
            this.quantity = quantity;
        }
    }

    public class ItemSlot : MonoBehaviour, IDropHandler
    {
        public Item item;
        public int quantity;

        public virtual void Fill(Item I, int quan)
        {
            item = I;
            quantity = quan;
        }

        // Returns what did not fit under the item's maxStack.
        public virtual int Add(int quan)
        {
            // Worked: with maxStack 64 and quantity 60, Add(10) adds 4, leaves 64 and returns 6;
            // item must not be null.
            int added = Mathf.Min(quan, item.maxStack - quantity);
            quantity += added;
            return quan - added;
        }

        // Takes up to request off the stack and returns what it took.
        public virtual int Split(int request)
        {
            int taken = Mathf.Min(request, quantity);
            quantity -= taken;
            // An emptied slot drops its item, so quantity 5 and Split(8) returns 5 and leaves an
            // empty slot.
            if (quantity == 0)
            {
                item = null;
            }
            return taken;
        }

        // The other slot is set through its own Fill or Clear, so a chest or furnace slot keeps
        // its block's data.
        public virtual void Swap(ItemSlot toSwap)
        {
            // The other slot's contents are read first because its Fill or Clear overwrites them;
            // this slot is then set directly, not through its own Fill.
            Item I = toSwap.item;
            int quan = toSwap.quantity;
            if (item != null)
            {
                toSwap.Fill(item, quantity);
            }
            else
            {
                toSwap.Clear();
            }
            item = I;
            quantity = quan;
        }

        public virtual void Clear()
        {
            item = null;
            quantity = 0;
        }

        public void OnDrop(PointerEventData eventData)
        {
            // The dragged object must carry an ItemSlot; without one, Swap reads from null and
            // throws.
            Swap(eventData.pointerDrag.GetComponent<ItemSlot>());
        }
    }

    public class InventoryController : MonoBehaviour
    {
        public static InventoryController current;
        public List<Item> items = new List<Item>();
        public Dictionary<string, ItemQuantitySlots> itemByName = new Dictionary<string, ItemQuantitySlots>();
        // Every slot; the hotbar is one of its children.
        public Transform content;
        public Transform hotbar;
        public int selected;
        public List<ItemNameAndQuantity> itemsToSave = new List<ItemNameAndQuantity>();

        public ItemSlot HotbarSelectedSlot
        {
            get { return hotbar.GetChild(selected).GetComponent<ItemSlot>(); }
        }

        void Awake()
        {
            current = this;
        }

        // Runs after the player's Start, which fills itemByName.
        void Start()
        {
            // Without a loaded save, the slots keep what the scene put in them.
            if (!World.current.saveLoad || SaveSystem.items == null)
            {
                return;
            }
            ItemSlot[] slots = content.GetComponentsInChildren<ItemSlot>();
            // Saved entries go to slots by position in child order, stopping at the shorter list;
            // a name missing from itemByName throws.
            for (int i = 0; i < slots.Length && i < SaveSystem.items.Count; i++)
            {
                if (SaveSystem.items[i].name != null)
                {
                    slots[i].Fill(itemByName[SaveSystem.items[i].name].item, SaveSystem.items[i].quantity);
                }
                else
                {
                    slots[i].Clear();
                }
            }
        }

        void Update()
        {
            for (int i = 0; i < 9; i++)
            {
                // Alpha1 to Alpha9 are consecutive in KeyCode, so Alpha(i+1) selects slot i; of
                // several pressed in one frame, the highest wins.
                if (Input.GetKeyDown(KeyCode.Alpha1 + i))
                {
                    selected = i;
                }
            }
        }

        public void UpdateItemsToSave()
        {
            // SaveSystem.Save writes this list as it stands, so it must be refreshed first; empty
            // slots go in with a null name, in the order Start reads them back.
            itemsToSave.Clear();
            foreach (ItemSlot slot in content.GetComponentsInChildren<ItemSlot>())
            {
                itemsToSave.Add(new ItemNameAndQuantity(slot.item != null ? slot.item.name : null, slot.quantity));
            }
        }
    }
}
